/*
 * Window exposing its pressable production items by key, their count, and scroll view.
 */
using UnityEngine;

public interface IProductableWindow
{
    IPressableItem ProdItem(int key);
    int ProdItemsCount { get; }
    UIScrollView ScrollView { get; }
}
