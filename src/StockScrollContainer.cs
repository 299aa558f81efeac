/*
 * Holds the inspector-assigned array of StockItem slots for a scroll list.
 */
using UnityEngine;

public class StockScrollContainer : MonoBehaviour
{
    public StockItem[] StockItems;
}
