/*
 * Drives the main-world top bar. It shows coin, gem, experience and energy counts plus the user
 * level, animates changes toward new totals, counts stock objects newly placed on the grid, and
 * reports anchor positions that other code can aim at by sid. Start seeds the labels and baselines
 * from Stock and User, subscribes Refresh to Stock.OnStockUpdate and later caches anchor
 * positions; OnDestroy removes the subscription. Each Refresh compares current counts with the
 * stored *Old values and starts one RefreshIter coroutine per changed resource, tracked in
 * gams_cor so that a newer change stops the older animation. TopPanelBridge picks which panel
 * implementation is current for a world state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lazily found singleton, returned by GetInstance, which TopPanelBridge uses for the main and
/// tutorial worlds.
/// </summary>
public class TopPanel : MonoBehaviour, UserInterfacePanel 
{
	private static TopPanel _instance;
	[SerializeField] private SalesPresenter salesPresenter;
	
	[SerializeField] private GameObject coinsAnchor;
	[SerializeField] private GameObject gemsAnchor;
	[SerializeField] private GameObject expAnchor;
	[SerializeField] private GameObject energyAnchor;
	[SerializeField] private GameObject prestigeAnchor;
	[SerializeField] private GameObject stockAnchor;
	[SerializeField] private GameObject collectionsAnchor;
	[SerializeField] private GameObject friendPanel; // friends button
	[SerializeField] private GameObject stopWorkButton;
	[SerializeField] private PurchaseTip purchaseTip;
	[SerializeField] private UISprite expProgressBar;
	[SerializeField] private UISprite energyProgressBar;
	[SerializeField] private UILabel stopButtonLabel;
	[SerializeField] private UILabel friendsLabel;
	[SerializeField] private UILabel collectionsLabel;
	[SerializeField] private UILabel mapLabel;
	[SerializeField] private UILabel stockLabel;
	[SerializeField] private UILabel shopLabel;
	[SerializeField] private UILabel collectionsCounterLabel;
	[SerializeField] private UILabel stockCountLabel;
	[SerializeField] private UILabel expLabel;
	[SerializeField] private UILabel energyLabel;
	[SerializeField] private UILabel coinsLabel;
	[SerializeField] private UILabel gemsLabel;
	[SerializeField] private UILabel workerLabel;
	[SerializeField] private UILabel userLevel;
	[SerializeField] private GameObject[] bottomGroupObjects;
	
	/// <summary>
	/// World-space anchor positions, filled by FillPositions after its two-second delay; until then
	/// they hold Vector3.zero.
	/// </summary>
	private Vector3 coinsPos;
	private Vector3 gemsPos;
	private Vector3 expPos;
	private Vector3 energyPos;
	private Vector3 stockPos;
	private Vector3 collectionsPos;
	private Vector3 prestigePos;
	// pixel positions
	private Vector3 coinsPixelPos;
	/// <summary>
	/// Screen-space counterparts of the anchors, taken through the UI camera at the same moment as
	/// the world positions.
	/// </summary>
	private Vector3 gemsPixelPos;
	private Vector3 expPixelPos;
	private Vector3 energyPixelPos;
	private Vector3 stockPixelPos;
	private Vector3 collectionsPixelPos;
	private Vector3 prestigePixelPos;

	/// <summary>
	/// Last values the panel has shown; Refresh animates from these to the current Stock counts and
	/// then overwrites them. expLimitOld and energyLimitOld are not set in InitRefresh, so they
	/// start at zero.
	/// </summary>
	private int gemsOld;
	private int coinsOld;
	private int expOld;
	private int expLimitOld;
	private int energyOld;
	private int energyLimitOld;

	/// <summary>
	/// Running counter animation per sid; AddGamCoroutine stops the previous entry before storing a
	/// new one, and RefreshIter removes its own entry when it finishes.
	/// </summary>
	private readonly Dictionary<int, IEnumerator> gams_cor = new Dictionary<int, IEnumerator>();

	private Camera uiCamera;

	private Tip arrowTip;

	private bool panelOpened;
	
	/// <summary>
	/// Baseline of placed counts per sid, used to detect increases; replaced by the latest Stock
	/// snapshot when the counter is positive and when the counter is cleared.
	/// </summary>
	private Dictionary<int, int> placedStockList = new Dictionary<int, int>(); // key: sid value: count on the grid
	/// <summary>
	/// Static, so GetNewPlacedBuildings can be read without an instance; rebuilt on every
	/// UpdateStockBuildingsCounter call, so it holds only the increases found by the latest call.
	/// </summary>
	private static Dictionary<int, int> newPlaced = new Dictionary<int, int>(); // key: sid, value: count

	/// <summary>
	/// Last count passed to CheckIfThisIsNewAchieve, which reports true only when the new count is
	/// larger.
	/// </summary>
	private int tempAchCount = 0;

	/// <summary>
	/// Caches the first TopPanel found in the scene; returns null if there is none.
	/// </summary>
	public static UserInterfacePanel GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType<TopPanel>();
		}
		return _instance;
	}

	protected IEnumerator Start()
	{
		uiCamera = UICamera.mainCamera;
		// Baselines are set before Refresh is subscribed, so the first Refresh animates only
		// changes made after this point.
		InitRefresh();
		SetupStartSettings();
		// Runs alongside the rest of Start; positions become valid only after its delay.
		StartCoroutine(FillPositions());
		Stock.OnStockUpdate += Refresh;
		yield return null;
		WindowManager.instance.AddWindowToQueue(WindowUtility.emptyLoaderWindow, WindowPriority.OverOtherWindows);
	}

	private void SetupStartSettings()
	{
		friendsLabel.text = Lang.localeDictionary["flash:1479833898741"];
		collectionsLabel.text = Lang.localeDictionary["flash:1382952379800"];
		mapLabel.text = Lang.localeDictionary["flash:1396961967928"];
		stopButtonLabel.text = Lang.localeDictionary["flash:1396963190624"];
		stockLabel.text = Lang.localeDictionary["flash:1382952379767"];

		if (shopLabel != null)
		{
			shopLabel.text = Lang.localeDictionary["flash:1382952379765"];
		}

		UpdateStockBuildingsCounter();
	}

	private bool CheckIfThisIsNewAchieve(int count)
	{
		bool toReturn = tempAchCount < count;
		tempAchCount = count;
		return toReturn;
	}

	public void UpdateStockBuildingsCounter()
	{
		newPlaced = new Dictionary<int, int>();

		Dictionary<int, int> planted = Stock.instance.GetPlacedObjects();
		
		// The counter builds on what the label already shows: empty text counts as zero, and any
		// other text must parse as an integer.
		int stockCount = string.IsNullOrEmpty(stockCountLabel.text) ? 0 : int.Parse(stockCountLabel.text);

		// Only increases count; a sid whose count fell or stayed the same adds nothing. Example:
		// baseline {5:2}, planted {5:3, 7:1} and an empty label give stockCount 2 and newPlaced
		// {5:1, 7:1}.
		foreach (KeyValuePair<int, int> item in planted)
		{
			if (placedStockList.ContainsKey(item.Key))
			{
				int oldAmount = placedStockList[item.Key];
				int newAmount = item.Value;
				if (newAmount > oldAmount)
				{
					int diff = newAmount - oldAmount;
					stockCount += diff;
					newPlaced.Add(item.Key, diff);
				}
			}
			else
			{
				int count = item.Value;
				stockCount += count;
				newPlaced.Add(item.Key, count);
			}
		}

		// While the counter is zero the baseline is kept, so counts that fell and then rose back
		// to the old level add nothing.
		if (stockCount > 0)
		{
			placedStockList = planted;
		}

		// The badge is the label's parent object, shown only while the count is positive.
		NGUITools.SetActive(stockCountLabel.transform.parent.gameObject, stockCount > 0);

		stockCountLabel.text = stockCount.ToString();
	}
	
	/// <summary>
	/// Clears the badge and takes the current placed counts as the new baseline, so later calls
	/// count only placements made after this one.
	/// </summary>
	public void RemoveStockBuildingsCounter()
	{
		placedStockList = Stock.instance.GetPlacedObjects();
		NGUITools.SetActive(stockCountLabel.transform.parent.gameObject, false);
		stockCountLabel.text = string.Empty;
		// Clears the shared dictionary in place, which also empties any reference a caller got
		// earlier from GetNewPlacedBuildings.
		newPlaced.Clear();
	}

	/// <summary>
	/// Returns the shared static dictionary itself, which the next update call replaces.
	/// </summary>
	public static Dictionary<int, int> GetNewPlacedBuildings()
	{
		return newPlaced;
	}

	/// <summary>
	/// Writes current values straight to the labels without animation and sets the baselines that
	/// Refresh compares against.
	/// </summary>
	public void InitRefresh()
	{
		coinsOld = Stock.instance.GetMaterialCount(Information.MoneySid);
		coinsLabel.text = Stock.instance.GetMaterialCount(Information.MoneySid).ToString();
		
		expOld = Stock.instance.GetMaterialCount(Information.ExperienceSid);
		expLabel.text = Stock.instance.GetMaterialCount(Information.ExperienceSid) + "/" + User.instance.needExp;
		
		energyOld = Stock.instance.GetMaterialCount(Information.EnergySid);
		energyLabel.text = Stock.instance.GetMaterialCount(Information.EnergySid) + "/" + Stock.instance.energyLimit;

		gemsOld = Stock.instance.GetMaterialCount(Information.GemsSid);
		gemsLabel.text = Stock.instance.GetMaterialCount(Information.GemsSid).ToString();
		
		userLevel.text = User.instance.userLevel.ToString();
		
		placedStockList = Stock.instance.GetPlacedObjects(); // set initial list of planted in stock
		
		// Fill is progress within the current level: with prevNeedExp 100, needExp 300 and
		// experience 200, (200 - 100) / (300 - 100) gives 0.5.
		expProgressBar.fillAmount = (float) (Stock.instance.GetMaterialCount(Information.ExperienceSid) - User.instance.prevNeedExp) / (User.instance.needExp - User.instance.prevNeedExp);
		
		// Fraction of the energy limit; 30 of 60 gives 0.5.
		energyProgressBar.fillAmount = (float) Stock.instance.GetMaterialCount(Information.EnergySid) / Stock.instance.energyLimit;
	}
	
	/// <summary>
	/// Registers cor as the animation for id, stopping one still running for that id so that only
	/// the newest animation keeps writing that label.
	/// </summary>
	private void AddGamCoroutine(int id, IEnumerator cor)
	{
		if (gams_cor.ContainsKey(id))
		{
			IEnumerator prev_cor = gams_cor[id];
			StopCoroutine(prev_cor);
			gams_cor.Remove(id);
			gams_cor.Add(id, cor);
		}
		else
		{
			gams_cor.Add(id, cor);
		}
	}
	
	/// <summary>
	/// Steps from start_value by delta divided by the number of 0.05 s ticks in time, then writes
	/// fin_value. Because the step uses integer division, a change smaller than the tick count
	/// gives a step of zero, and the label jumps straight to the final value.
	/// </summary>
	private IEnumerator RefreshIter(int id, int fin_value, int start_value, int delta, float time, Action<int> action)
	{
		yield return null;
		int value = start_value;
		int inc = delta;
		int temp = (int) (time / 0.05f);
		if (temp > 0)
		{
			inc /= temp;
		}

		float t = 0;
		if (Mathf.Abs(inc) > 0)
		{
			while (t < time)
			{
				value += inc;
				action.Invoke((int) Mathf.Floor(value));
				yield return new WaitForSeconds(0.05f);
				t += 0.05f;
			}
		}

		// Snaps to the exact target and covers any remainder left by the integer steps.
		action.Invoke(fin_value);

		// Frees the slot, so the next change for this sid starts without stopping anything.
		if (gams_cor.ContainsKey(id))
		{
			gams_cor.Remove(id);
		}
	}
	
	public IEnumerator FillPositions()
	{
		// Positions are read once, after a two-second delay, and are not updated afterwards.
		yield return new WaitForSeconds(2f);
		coinsPos = coinsAnchor.transform.position;
		gemsPos = gemsAnchor.transform.position;
		expPos = expAnchor.transform.position;
		energyPos = energyAnchor.transform.position;
		stockPos = stockAnchor.transform.position;
		collectionsPos = collectionsAnchor.transform.position;
		prestigePos = prestigeAnchor.transform.position;
		
		coinsPixelPos = uiCamera.WorldToScreenPoint(coinsAnchor.transform.position);
		gemsPixelPos = uiCamera.WorldToScreenPoint(gemsAnchor.transform.position);
		expPixelPos = uiCamera.WorldToScreenPoint(expAnchor.transform.position);
		energyPixelPos = uiCamera.WorldToScreenPoint(energyAnchor.transform.position);
		stockPixelPos = uiCamera.WorldToScreenPoint(stockAnchor.transform.position);
		collectionsPixelPos = uiCamera.WorldToScreenPoint(collectionsAnchor.transform.position);
		prestigePixelPos = uiCamera.WorldToScreenPoint(prestigeAnchor.transform.position);
	}

	private void StopShine()
	{
		HomeButtonLightning(false);
	}
	
	public GameObject[] GetBottomGroupObjectsList()
	{
		return bottomGroupObjects;
	}
	
	
	// на самом деле здесь не только экспа, 
	// но и количество статистических предметов, которые отображаются в топовой панели
	public void Refresh()
	{
		// COINS
		int coins = Stock.instance.GetMaterialCount(Information.MoneySid);
		// Each resource block follows the same pattern: take the change since the stored value,
		// start an animation if it is non-zero, then store the new value so the next call measures
		// from it.
		int delta = coins - coinsOld;
		if (delta != 0)
		{
			IEnumerator iterator = RefreshIter(Information.MoneySid, coins, coinsOld, delta, 0.7f,
				value => { coinsLabel.text = value.ToString(); });
			AddGamCoroutine(Information.MoneySid, iterator);
			StartCoroutine(iterator);
		}

		coinsOld = coins;

		// EXP
		{
			int exp = Stock.instance.GetMaterialCount(Information.ExperienceSid);
			delta = exp - expOld;
				
			if (delta != 0)
			{
				IEnumerator iterator = RefreshIter(Information.ExperienceSid, exp, expOld, delta, 0.7f, value =>
				{
					expLabel.text = value + "/" + User.instance.needExp;
					expProgressBar.fillAmount = (float)(value - User.instance.prevNeedExp) / (User.instance.needExp - User.instance.prevNeedExp);
				});
				AddGamCoroutine(Information.ExperienceSid, iterator);
				StartCoroutine(iterator);
			}

			expOld = exp;

			int expLimit = User.instance.needExp;
			// When the experience requirement changes, the label and bar are redrawn at once from
			// expOld with the new needExp and prevNeedExp.
			delta = expLimit - expLimitOld;
			if (delta != 0)
			{
				expLabel.text = expOld + "/" + User.instance.needExp;
				expProgressBar.fillAmount = (float)(expOld - User.instance.prevNeedExp) / (User.instance.needExp - User.instance.prevNeedExp);
			}

			expLimitOld = expLimit;
		}

		// ENERGY
		{
			int energy = Stock.instance.GetMaterialCount(Information.EnergySid);
			delta = energy - energyOld;
			
			if (delta != 0)
			{
				IEnumerator iterator = RefreshIter(Information.EnergySid, energy, energyOld, delta, 0.7f, value =>
				{
					energyLabel.text = value + "/" + Stock.instance.energyLimit;
					
					energyProgressBar.fillAmount = (float) value / Stock.instance.energyLimit;
				});
				AddGamCoroutine(Information.EnergySid, iterator);
				StartCoroutine(iterator);
			}

			energyOld = energy;
		}

		// A changed energy limit refreshes only the label text; the bar updates on the next energy
		// change.
		int energyLimit = Stock.instance.energyLimit;
		delta = energyLimit - energyLimitOld;
		
		if (delta != 0)
		{
			energyLabel.text = energyOld + "/" + Stock.instance.energyLimit;
		}

		energyLimitOld = energyLimit;
		
		// The energy text takes the colour given here when energy is exactly zero and turns white
		// otherwise.
		if (Stock.instance.GetMaterialCount(Information.EnergySid) == 0)
		{
			energyLabel.color = Colors.HexToColor("EA2222FF");
		}
		else
		{
			energyLabel.color = Color.white;
		}

		// GEMS
		{
			int gems = Stock.instance.GetMaterialCount(Information.GemsSid);
			delta = gems - gemsOld;
		
			if (delta != 0)
			{
				IEnumerator iterator = RefreshIter(Information.GemsSid, gems, gemsOld, delta, 0.7f,
					value => { gemsLabel.text = value.ToString(); });
				AddGamCoroutine(Information.GemsSid, iterator);
				StartCoroutine(iterator);
			}

			gemsOld = gems;
		}

		userLevel.text = User.instance.userLevel.ToString();

		// Each refresh also recounts newly placed stock objects for the badge.
		UpdateStockBuildingsCounter();
	}

	public void HomeButtonLightning(bool on)
	{
	}
	
	/// <summary>
	/// Hides by alpha only, so the GameObject stays active and its coroutines and Refresh
	/// subscription keep running.
	/// </summary>
	public void Show(bool isVisible = true)
	{
		UIPanel panel = GetComponent<UIPanel>();
		panel.alpha = isVisible ? 1 : 0;
	}

	public void SetActiveStopButton(bool isActive)
	{
		stopWorkButton.SetActive(isActive);
	}

	/// <summary>
	/// Target for items sent to the bar: the five listed sids have their own anchors; any other sid
	/// goes to the collections anchor if it is a collection material and to the stock anchor
	/// otherwise.
	/// </summary>
	public Vector3 GetPosition(int sid)
	{
		switch (sid)
		{
			case Information.MoneySid:
				return coinsPos;
			case Information.ExperienceSid:
				return expPos;
			case Information.GemsSid:
				return gemsPos;
			case Information.EnergySid:
				return energyPos;
			case Information.Prestige:
				return prestigePos;
			default:
				return IsCollection(sid) ? collectionsPos : stockPos;
		}
	}

	/// <summary>
	/// Same mapping as GetPosition, in screen pixels.
	/// </summary>
	public Vector3 GetPixelPosition(int sid)
	{
		switch (sid)
		{
			case Information.MoneySid:
				return coinsPixelPos;
			case Information.ExperienceSid:
				return expPixelPos;
			case Information.GemsSid:
				return gemsPixelPos;
			case Information.EnergySid:
				return energyPixelPos;
			case Information.Prestige:
				return prestigePixelPos;
			default:
				return IsCollection(sid) ? collectionsPixelPos : stockPixelPos;
		}
	}

	/// <summary>
	/// A sid is a collection only if the materials model contains it and its Collection value is
	/// non-zero; unknown sids are treated as stock.
	/// </summary>
	private static bool IsCollection(int sid)
	{
		if (!GameData.GetModel<GameDataModel.MaterialsDataModel>().Contains(sid))
			return false;

		GameDataModel.MaterialsData materialsData = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);

		return !materialsData.Collection.Equals(0);
	}
	
	/// <summary>
	/// Shows the collections badge for any non-zero count and writes the number.
	/// </summary>
	public void CheckCollectionsCounter(int count)
	{
		NGUITools.SetActive(collectionsCounterLabel.transform.parent.gameObject, !count.Equals(0));

		collectionsCounterLabel.text = count.ToString();
	}

	public void SetWorkersCount(string text)
	{
		workerLabel.text = text;
	}
	
	public GameObject GetTopPanelGameObject()
	{
		return gameObject;
	}

	public GameObject GetStopButton()
	{
		return stopWorkButton;
	}

	public SalesPresenter GetSalesPresenter()
	{
		return salesPresenter;
	}

	public PurchaseTip GetPurchaseTip()
	{
		return purchaseTip;
	}
	
	/// <summary>
	/// Unsubscribes the handler added in Start, so the static event no longer calls into this
	/// destroyed panel.
	/// </summary>
	private void OnDestroy()
	{
		Stock.OnStockUpdate -= Refresh;
	}
}

/// <summary>
/// Holds the current top panel. UIPanel is null until SwitchPanel first runs. Friend and treasure
/// worlds get their own panels; main, tutorial and any other state use TopPanel.
/// </summary>
public static class TopPanelBridge
{
	public static UserInterfacePanel UIPanel { get; private set; }
	
	public static void SwitchPanel(WorldState worldState)
	{
		switch (worldState)
		{
			case WorldState.MAIN_WORLD:
			case WorldState.TUTORIAL:
				UIPanel = TopPanel.GetInstance();
				break;
			case WorldState.FRIEND_WORLD:
				UIPanel = TopPanelFriends.GetInstance();
				break;
			case WorldState.TREASURE_WORLD:
				UIPanel = TopPanelTreasure.GetInstance();
				break;
			default:
				UIPanel = TopPanel.GetInstance();
				break;
		}
	}
}
