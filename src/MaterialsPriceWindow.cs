/*
 * Shows the materials a step needs, with their counts, and charges them from the stock once the
 * player holds enough of each. OpenWindow reads the labels, the material map and the sid from its
 * parameters, then builds one item per material. Each item's BuyEvent calls CheckForComplete
 * again, so buying a missing material can turn the button from gray to yellow. NextButton takes
 * every amount from Stock, raises MaterialsTakenEvent with the sid and closes the window.
 * CloseWindow unhooks and destroys the items it created.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MaterialsPriceWindow: Window
{
	[SerializeField] protected UILabel titleLabel;
	[SerializeField] protected UILabel descriptionLabel;

	[SerializeField] protected UISprite nextButtonSprite;
	[SerializeField] protected UILabel nextButtonLabel;
	

	/// <summary>
	/// Maps material sid to required count; it is replaced by the "materials" parameter on each
	/// open.
	/// </summary>
	protected Dictionary<int, int> materials = new Dictionary<int, int>();
	
	/// <summary>
	/// Items built by InitItems; set to null after CloseWindow destroys them.
	/// </summary>
	protected List<MaterialsPriceItem> itemsList;

	[SerializeField] private GameObject itemPrefab;
	[SerializeField] private NGUIScrollArrow ScrollArrows;

	/// <summary>
	/// Result of the latest CheckForComplete; NextButton does nothing while it is false.
	/// </summary>
	private bool canComplete;

	public int sid
	{
		get;
		private set;
	}

	/// <summary>
	/// Raised with the window's sid after all materials have been taken.
	/// </summary>
	public static event Action<int> MaterialsTakenEvent;

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		// Default texts, overridden below when the caller passes "title", "desc" or "ok".
		titleLabel.text = Lang.localeDictionary["flash:1520844030873"];
		descriptionLabel.text = Lang.localeDictionary["flash:1520845379711"];
		nextButtonLabel.text = Lang.localeDictionary["flash:1506503472388"];

		if(contentParams.ContainsKey("title"))
			titleLabel.text = (string)contentParams["title"];
		if(contentParams.ContainsKey("desc"))
			descriptionLabel.text = (string)contentParams["desc"];
		if(contentParams.ContainsKey("ok"))
			nextButtonLabel.text = (string)contentParams["ok"];

		// "materials" and "sid" are required; the casts expect a Dictionary<int, int> and a boxed
		// int.
		materials = (Dictionary<int, int>)contentParams["materials"];
		sid = (int)contentParams["sid"];

		Initialization();
	}

	protected void Initialization()
	{
		// Items must exist before the button state is computed and before the arrow count is read
		// from itemsList.
		InitItems();
		CheckForComplete();
		ScrollArrows.Count = itemsList.Count;
	}

	protected void InitItems()
	{
		itemsList = new List<MaterialsPriceItem>();

		foreach (KeyValuePair<int, int> keyValuePair in materials)
		{
			MaterialsPriceItem item = NGUITools.AddChild(grid,itemPrefab).GetComponent<MaterialsPriceItem>();
			item.Initialization(keyValuePair.Key, keyValuePair.Value);
			// A purchase through an item re-runs the completeness check so the button updates
			// without reopening.
			item.BuyEvent += CheckForComplete;
			itemsList.Add(item);
		}

		grid.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Counts materials whose stock is at least the required amount. For example, with {10:3, 11:5}
	/// and stock 10→4, 11→2, count is 1 &lt; 2, so the button stays gray. An empty map gives 0
	/// &gt;= 0, so it counts as complete.
	/// </summary>
	public void CheckForComplete()
	{
		int count = 0;
		foreach (KeyValuePair<int, int> keyValuePair in materials)
		{
			if (Stock.instance.GetMaterialCount(keyValuePair.Key) >= keyValuePair.Value)
			    count++;
		}

		canComplete = count >= materials.Count;

		nextButtonSprite.spriteName = canComplete ? YELLOW_BUTTON : GRAY_BUTTON;

	}
	public void NextButton()
	{
		if(!canComplete)
			return;
		
		// Each material is taken in its full required amount, in the dictionary's enumeration
		// order.
		foreach (KeyValuePair<int, int> keyValuePair in materials)
		{
			Debug.Log("Take before "+keyValuePair.Key+": "+Stock.instance.GetMaterialCount(keyValuePair.Key));
			Stock.instance.Take(keyValuePair.Key, keyValuePair.Value);
			Debug.Log("Take after "+keyValuePair.Key+": "+Stock.instance.GetMaterialCount(keyValuePair.Key));
		}
		
		MaterialsTakenEvent?.Invoke(sid);
		
		CloseWindow();

	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		// Guards against a second close, after which itemsList is already null.
		if (itemsList != null)
		{
			foreach (MaterialsPriceItem item in itemsList)
			{
				// Unsubscribing first keeps a destroyed item from calling back into this window.
				item.BuyEvent -= CheckForComplete;
				NGUITools.SetActive(item.gameObject, false);
				Destroy(item.gameObject);
			}

			itemsList = null;
		}

		base.CloseWindow(CascadeClose);
	}

}
