using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ship hold and stock side by side: items are dragged between the two containers, and the hold
/// keeps at most the backpack limit. The hold's content is SceneGameData.shipSidAndCount.
/// </summary>
public class ShipWindow : Window
{
	public GameObject shipItemPrefab;

	/// <summary>
	/// Container of the stock items; an item that cannot go to the hold is dropped back here.
	/// </summary>
	public GameObject stockDropContainer;

	public GameObject shipDropContainer;

	public UILabel holdCountLabel;

	/// <summary>
	/// The item being moved, set by ShipDragDropItem on a drop.
	/// </summary>
	[HideInInspector]
	public GameObject draggedObject;

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		Initialization(true);
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		ClearObjects();
		draggedObject = null;
		base.CloseWindow(CascadeClose);
		if (transform.localScale.x < 1f)
		{
			transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Fills both containers; materials that are currencies stay out of the stock list.
	/// </summary>
	public void Initialization(bool withAnimation)
	{
		ClearObjects();
		draggedObject = null;

		foreach (KeyValuePair<int, int> item in Stock.instance.GetStock())
		{
			if (item.Value > 0 && !Stock.IsCurrency(item.Key))
			{
				AddItem(stockDropContainer, item.Key, item.Value);
			}
		}
		foreach (KeyValuePair<int, int> item in SceneGameData.instance.shipSidAndCount.GetDictionary())
		{
			if (item.Value > 0)
			{
				AddItem(shipDropContainer, item.Key, item.Value);
			}
		}

		stockDropContainer.GetComponent<UIGrid>().Reposition();
		shipDropContainer.GetComponent<UIGrid>().Reposition();
		holdCountLabel.text = Stock.instance.backPackValue + "/" + Stock.instance.backPackLimit;

		if (withAnimation)
		{
			iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f));
		}
	}

	private void AddItem(GameObject container, int sid, int count)
	{
		GameObject itemObj = NGUITools.AddChild(container, shipItemPrefab);
		ShipItem item = itemObj.GetComponent<ShipItem>();
		item.sid = sid;
		item.count = count;
		objectsToClear.Add(itemObj);
	}

	public bool IsHoldEmpty()
	{
		return SceneGameData.instance.shipSidAndCount.GetDictionary().All(item => item.Value <= 0);
	}

	/// <summary>
	/// Moves what the stock holds of count, at most up to the backpack limit.
	/// </summary>
	public void AddToShipHoldFromStock(int sid, int count)
	{
		count = Mathf.Min(count, Stock.instance.GetMaterialCount(sid), Stock.instance.backPackLimit - Stock.instance.backPackValue);
		if (count > 0 && Stock.instance.Take(sid, count))
		{
			SceneGameData.instance.shipSidAndCount.Add(sid, count);
			Stock.instance.backPackValue += count;
		}
		Initialization(false);
	}

	public void AddToStockFromShipHold(int sid, int count)
	{
		Dictionary<int, int> hold = SceneGameData.instance.shipSidAndCount.GetDictionary();
		count = Mathf.Min(count, hold.ContainsKey(sid) ? hold[sid] : 0);
		if (count > 0 && Stock.instance.Add(sid, count))
		{
			SceneGameData.instance.shipSidAndCount.Add(sid, -count);
			Stock.instance.backPackValue -= count;
		}
		Initialization(false);
	}

	/// <summary>
	/// Puts the dragged item back in the list it belongs to after the move dialog closes.
	/// </summary>
	public void ReturnItem()
	{
		if (draggedObject == null)
		{
			return;
		}
		Initialization(false);
	}

	/// <summary>
	/// Highlights the material the player was sent for: in the stock list when it is to be loaded,
	/// otherwise in the hold.
	/// </summary>
	public void OnHelp(int sid, bool loadToShip)
	{
		GameObject container = loadToShip ? stockDropContainer : shipDropContainer;
		foreach (ShipItem item in container.GetComponentsInChildren<ShipItem>())
		{
			if (item.sid == sid && item.glowControl != null)
			{
				item.glowControl.IsVisible = true;
			}
		}
	}
}
