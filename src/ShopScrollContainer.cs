/*
 * Holds an array of the ShopItem cells for a scroll list.
 */
using UnityEngine;

public class ShopScrollContainer : MonoBehaviour
{
    public ShopItem[] ShopItems;
}
