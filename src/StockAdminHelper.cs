/*
 * Inspector context-menu commands that add, remove, count or highlight StockItemSid in the Stock
 * singleton, using ItemsCount for amounts.
 */
using UnityEngine;

[AddComponentMenu("Stock/Stock Admin Helper")]
public class StockAdminHelper : MonoBehaviour {

	public int StockItemSid;
	public int ItemsCount = 1;

	[ContextMenu("Add item to stock")]
	public void AddItemToStock() {
		Stock.instance.Add (StockItemSid, ItemsCount);
	}

	[ContextMenu("Remove item from Stock")]
	public void RemoveItemFromStock() {
		Stock.instance.RemoveFromStock (StockItemSid, ItemsCount);
	}

	[ContextMenu("Hightlight stock item")]
	public void HightlightStockItem() {
		WindowManager.instance.AddWindowToQueue (WindowUtility.stockWindow, WindowPriority.Normal, null);
		// The window is fetched right after it is queued, and the highlight is applied to the
		// returned instance.
		StockWindow win = WindowManager.instance.GetWindow <StockWindow>(WindowUtility.stockWindow);
		win.HighlightItem (StockItemSid, GameDataType.All);
	}

	[ContextMenu("Get items count")]
	public void GetItemStockCount() {
		Debug.Log ("На складе хранится " + (Stock.instance.GetMaterialCount (StockItemSid)) + " элементов с sid " + StockItemSid);
	}
}
