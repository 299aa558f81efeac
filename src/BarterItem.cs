/*
 * Shows one barter offer and performs the trade. Only the first entry of the data's Items (what is
 * paid) and of its Outs (what is received) is used, passed to the want and offer child views. Init
 * must run first: it stores the data and subscribes Refresh to Stock updates, and OnDisable
 * removes that subscription. Exchange checks the stock again, moves the materials through Stock,
 * reports a quest action and spawns a flying item; when the stock is short it pulses the want
 * item's buttons instead.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class BarterItem : MonoBehaviour
{
	public BarterWantItem WantItem;
	public BarterOffersItem OffersItem;
	public UIButton ExchangeButton;
	public UISprite ExchangeButtonSprite;
	public UILabel ExchangeButtonLabel;
	public UISprite Arrow;
	public GameObject backShine;
	public TweenAlpha backShineAlphaTween;
	/// <summary>
	/// Set only by Init; every other method reads it without a null check.
	/// </summary>
	GameDataModel.BarterData _itemData;
	public void Init(GameDataModel.BarterData itemData)
	{
		ExchangeButtonLabel.text = Lang.localeDictionary["flash:1393580181245"];
		this._itemData = itemData;
		NGUITools.SetActive(this.backShine, false);
		Refresh();
		Stock.OnStockUpdate += Refresh;
	}
	/// <summary>
	/// Redraws both child views and recolors the button on every Stock update while subscribed.
	/// </summary>
	void Refresh()
	{
		WantItem.Init(_itemData.Items.First().Key, _itemData.Items.First().Value);
		OffersItem.Init(_itemData.Outs.First().Key, _itemData.Outs.First().Value);
		// Enough stock gives the yellow button and a full arrow, so needing 5 with exactly 5 in
		// stock counts as enough.
		if (_itemData.Items.First().Value <= Stock.instance.GetMaterialCount(_itemData.Items.First().Key))
		{
			ExchangeButtonSprite.spriteName = "YellowBttn64";
			ExchangeButton.normalSprite = "YellowBttn64";
			Arrow.alpha = 1f;
		}
		else
		{
			ExchangeButtonSprite.spriteName = "GrayBttn64";
			ExchangeButton.normalSprite = "GrayBttn64";
			Arrow.alpha = 0.5f;
		}
	}
	//On Exchange
	public void Exchange()
	{
		SoundManager.Instance.PlaySingle("Click");
		// Same comparison as Refresh, inverted, so a gray button never trades.
		if (_itemData.Items.First().Value > Stock.instance.GetMaterialCount(_itemData.Items.First().Key))
		{
			ScaleButton();
			return;
		}
		
		// The cost is taken before the reward is added, and only after the stock check above has
		// passed.
		Stock.instance.Take(_itemData.Items.First().Key, _itemData.Items.First().Value);
		Stock.instance.Add(_itemData.Outs.First().Key, _itemData.Outs.First().Value);
		
		QuestManager.instance.CheckAction("barter", "exchange", _itemData.Outs.First().Key, 1, 0.5f);
		MakeFly();
	}
	void MakeFly()
	{
		Vector3 sourceScale = new Vector3 (1.6f, 1.6f, 1.6f);
		
		OverDepthItems.instance.SetActive(true);
		GameObject a = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
		a.transform.position = transform.position;
		a.transform.localScale = sourceScale;
		
		int rand = 0;
		// The sign passed to boom depends on which side of x = -100 the spawn point lies: left of
		// it gives 1, otherwise -1.
		if (a.transform.position.x < -100f)
		{
			rand = 1;
		}
		else
		{
			rand = -1;
		}
		
		a.GetComponent<CollectedItem>().sid = _itemData.Outs.First().Key;
		a.GetComponent<CollectedItem>().achievement = true;
		
		NGUITools.SetActive(a.GetComponent<CollectedItem>().shine, true);
		
		CollectedItem ci = a.GetComponent<CollectedItem>();
		ci.StartCoroutine(ci.boom(true, Vector3.zero, 1.5f, rand));
		OverDepthItems.instance.LastObjectSpawned(a);
	}

	/// <summary>
	/// Waits 0.6 seconds, then shows the back shine and replays its alpha tween from the start.
	/// </summary>
	public IEnumerator ShineItem()
	{
		yield return new WaitForSeconds(0.6f);
		NGUITools.SetActive(backShine, true);
		backShineAlphaTween.ResetToBeginning();
		backShineAlphaTween.PlayForward();
		yield break;
	}

	public void DisableGlow()
	{
		NGUITools.SetActive(backShine, false);
	}
	void OnEnable()
	{

	}	
	void OnDisable()
	{
		Stock.OnStockUpdate -= this.Refresh;
		NGUITools.SetActive(backShine, false);
	}

	public void ScaleButton()
	{
		WantItem.btnSubstrate.gameObject.SetActive(true);
		WantItem.btnSubstrate.PlayForward();
		WantItem.btnSubstrate.ResetToBeginning();
		
		WantItem.searchButtonSubstrate.gameObject.SetActive(true);
		WantItem.searchButtonSubstrate.PlayForward();
		WantItem.searchButtonSubstrate.ResetToBeginning();
	}
}
