/*
 * Builds the help window's content: title and button labels, a UIPool of item prefabs made once,
 * and one pooled item per HelpInfoItemData placed into the grid, followed by a delayed layout
 * pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HelpInfoWindowView : MonoBehaviour
{
	public GameObject helpInfoItem;

	UIPool pool;

	[SerializeField]
	GameObject grid;
	[SerializeField]
	UILabel title;
	[SerializeField]
	UILabel buttonLabel;

	/// <summary>
	/// Kept from the last UpdateView so DelayedReposition can decide on dragging by the step count.
	/// </summary>
	List<HelpInfoItemData> helpInfoItems;

	public void UpdateView (HelpInfoWindowModel data)
	{
		helpInfoItems = data.helpInfoItems;

		foreach (HelpInfoItemData helpInfoData in data.helpInfoItems)
		{
			UpdateWindowItem(helpInfoData);
		}
		pool.ResetPool();
		StartCoroutine(DelayedReposition());
	}
	

	public void UpdateTitle (string _title)
	{
		title.text = _title;
	}

	public void UpdateButton (string _title)
	{
		buttonLabel.text = _title;
	}

	/// <summary>
	/// Makes the pool only on the first call, seeded with one helpInfoItem; later opens reuse it.
	/// </summary>
	public void CreatePool ()
	{
		if (pool != null) {
			return;
		}
		pool = new UIPool ();
		pool.CreatePool (helpInfoItem, 1);
	}

	void UpdateWindowItem(HelpInfoItemData item)
	{
		// Each step takes an item from the pool, fills it from its data, then moves it under the
		// grid.
		HelpInfoItemController helpInfoController = pool.Get<HelpInfoItemController>();
		helpInfoController.Initialize (item);
		
		helpInfoController.UpdateItem ();
		helpInfoController.transform.SetParent( grid.transform);
	}

	/// <summary>
	/// Waits 0.1 seconds, then lays out the grid and resets the scroll view. With more than one
	/// step, dragging stays enabled even when the content fits; with one step, dragging is off
	/// whenever the content fits.
	/// </summary>
	IEnumerator DelayedReposition()
	{
		yield return new WaitForSeconds (0.1f);
		grid.GetComponent<UIGrid> ().Reposition ();
		UIScrollView scroll = grid.GetComponentInParent<UIScrollView> ();
		scroll.ResetPosition ();
		if (helpInfoItems.Count > 1)
		{
			scroll.disableDragIfFits = false;
		}
		else
		{
			scroll.disableDragIfFits = true;
		}
	}
}
