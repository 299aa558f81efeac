/*
 * Drives the top bar shown while visiting a friend. It displays coin, gem, experience and energy
 * counts from Stock, the friend's name, level and photo, and guest action counts with a guest
 * energy bar. Start seeds labels and baselines, starts the friend info loader and the anchor
 * cache, and subscribes Refresh to Stock.OnStockUpdate; OnDestroy removes that subscription.
 * Refresh animates changed resources through RefreshIter over two seconds, with gams_cor keeping
 * one animation per sid, and rewrites the guest action labels on every call. Several
 * UserInterfacePanel members do nothing here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomLogger;
using LitJson;
using UnityEngine;

/// <summary>
/// Lazily found singleton that TopPanelBridge selects for the friend world.
/// </summary>
public class TopPanelFriends : MonoBehaviour, UserInterfacePanel 
{
	private static TopPanelFriends _instance;
	[SerializeField] private SalesPresenter salesPresenter;
	
	[SerializeField] private GameObject coinsAnchor;
	[SerializeField] private GameObject gemsAnchor;
	[SerializeField] private GameObject expAnchor;
	[SerializeField] private GameObject energyAnchor;
	[SerializeField] private GameObject homeAnchor;
	[SerializeField] private GameObject friendPanel;
	[SerializeField] private GameObject stopWorkButton;
	[SerializeField] private GameObject freeGuestsActions;
	[SerializeField] private GameObject homeButton;
	[SerializeField] private UILabel friendsLabel;
	[SerializeField] private UILabel homeButtonLabel;
	[SerializeField] private UILabel stopButtonLabel;
	[SerializeField] private UILabel expLabel;
	[SerializeField] private UILabel energyLabel;
	[SerializeField] private UILabel guestEnergyLabel;
	[SerializeField] private UILabel coinsLabel;
	[SerializeField] private UILabel gemsLabel;
	[SerializeField] private UILabel userLevel;
	[SerializeField] private UILabel guestActionsLabel;
	[SerializeField] private UILabel friendLevelLabel;
	[SerializeField] private UILabel friendNameLabel;
	[SerializeField] private UITexture friendPhoto;
	[SerializeField] private UISprite expProgressBar;
	[SerializeField] private UISprite energyProgressBar;
	[SerializeField] private UISprite guestEnergyProgressBar;
	[SerializeField] private PurchaseTip purchaseTip;
	[SerializeField] private ClickTipOnCollider guestActionTip;
	[SerializeField] private ClickTipOnCollider freeGuestActionTip;
	[SerializeField] private GameObject[] bottomGroupObjects;
	
	/// <summary>
	/// World anchors cached by FillPositions; sids without an anchor of their own map to the home
	/// anchor.
	/// </summary>
	private Vector3 coinsPos;
	private Vector3 gemsPos;
	private Vector3 expPos;
	private Vector3 energyPos;
	private Vector3 homePos;
	// pixel positions
	private Vector3 coinsPixelPos;
	private Vector3 gemsPixelPos;
	private Vector3 expPixelPos;
	private Vector3 energyPixelPos;
	private Vector3 homePixelPos;

	/// <summary>
	/// Baselines that Refresh animates from; the limit fields start at zero because InitRefresh
	/// does not set them.
	/// </summary>
	private int gemsOld;
	private int coinsOld;
	private int expOld;
	private int expLimitOld;
	private int energyOld;
	private int energyLimitOld;

	/// <summary>
	/// Keyed by sid; addGamCoroutine stops and replaces the previous entry, and RefreshIter removes
	/// its own entry when it ends.
	/// </summary>
	private readonly Dictionary<int, IEnumerator> gams_cor = new Dictionary<int, IEnumerator>();

	private Camera uiCamera;

	private Tip arrowTip;

	public static UserInterfacePanel GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType<TopPanelFriends>();
		}
		return _instance;
	}

	protected IEnumerator Start()
	{
		uiCamera = UICamera.mainCamera;
		InitRefresh();
		StartSettings();
		StartCoroutine(FillPositions());
		Stock.OnStockUpdate += Refresh;

		// Guest action tips are set up only in the friend world. The Refresh call goes through
		// TopPanelBridge, so it reaches whichever panel SwitchPanel last chose.
		if (WorldManager.instance.IsFriendWorld)
		{
			guestActionTip.Initialization(gameObject, Information.GIFT_ACTION_SID_WHITE);
			freeGuestActionTip.Initialization(gameObject, Information.GIFT_ACTION_SID);
            TopPanelBridge.UIPanel.Refresh();
		}
		
		yield return null;
        WindowManager.instance.AddWindowToQueue(WindowUtility.emptyLoaderWindow, WindowPriority.OverOtherWindows);
	}

	private void StartSettings()
	{
		homeButtonLabel.text = Lang.localeDictionary["flash:1382952379764"];
		stopButtonLabel.text = Lang.localeDictionary["flash:1396963190624"];
		friendsLabel.text = Lang.localeDictionary["flash:1479833898741"];
		// Runs as a coroutine because the photo download is awaited with yield.
		StartCoroutine(UpdateFriendInfo());
	}

	private IEnumerator UpdateFriendInfo()
	{
		JsonData user = FriendData.instance.GetFriendData();
		// The level is read from the nested data.json.user object of the friend payload.
		JsonData friendData = user["data"]["json"]["user"];
		friendNameLabel.text = Locale.Concat("flash:1396867993836", FriendData.instance.name);
		friendLevelLabel.text = friendData["level"].ToString();
		// This user id gets the offline sprite and no photo download.
		if (FriendData.instance.userId == "1")
		{
			friendPhoto.mainTexture = UniversalFriendManager.instance.offlineFriendSprite;
			yield break;
		}

		// Downloads the photo only when a link exists; on failure the error is logged and the
		// current texture stays.
		if (!string.IsNullOrEmpty(FriendData.instance.photoLink))
		{
			string photoLink = null;
			photoLink = FriendData.instance.photoLink;
			WWW www = new WWW(photoLink);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				friendPhoto.mainTexture = www.texture;
			}
			else
			{
				DebugLogger.Log(this, www.error, LogColor.Error);
			}
		}
	}
	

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
		
		expProgressBar.fillAmount = (float) (Stock.instance.GetMaterialCount(Information.ExperienceSid) - User.instance.prevNeedExp) / (User.instance.needExp - User.instance.prevNeedExp);
		
		energyProgressBar.fillAmount = (float) Stock.instance.GetMaterialCount(Information.EnergySid) / Stock.instance.energyLimit;
		
		// Guest energy fill: 3 white gift actions plus 2 free ones against a limit of 10 gives
		// 0.5.
		guestEnergyProgressBar.fillAmount = (float)GetCurrentGuestEnergy / Stock.instance.guestActionsLimit;
	}
	
	/// <summary>
	/// Stops any animation still running for id before recording the new one, so only the newest
	/// writes to that label.
	/// </summary>
	private void addGamCoroutine(int id, IEnumerator cor)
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
	/// fin_value. With the 2 s used here there are 40 ticks, so a change of 400 moves 10 per tick,
	/// while a change of 30 gives an integer step of 0 and the label jumps straight to the final
	/// value.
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

		// The final write removes any remainder left by the integer step.
		action.Invoke(fin_value);

		if (gams_cor.ContainsKey(id))
		{
			gams_cor.Remove(id);
		}
	}
	
	public IEnumerator FillPositions()
	{
		// Read once after two seconds; before that, GetPosition returns Vector3.zero.
		yield return new WaitForSeconds(2f);
		coinsPos = coinsAnchor.transform.position;
		gemsPos = gemsAnchor.transform.position;
		expPos = expAnchor.transform.position;
		energyPos = energyAnchor.transform.position;
		homePos = homeAnchor.transform.position;
		
		coinsPixelPos = uiCamera.WorldToScreenPoint(coinsAnchor.transform.position);
		gemsPixelPos = uiCamera.WorldToScreenPoint(gemsAnchor.transform.position);
		expPixelPos = uiCamera.WorldToScreenPoint(expAnchor.transform.position);
		energyPixelPos = uiCamera.WorldToScreenPoint(energyAnchor.transform.position);
		homePixelPos = uiCamera.WorldToScreenPoint(homeAnchor.transform.position);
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
		// Same pattern for each resource: animate if the count changed since the stored value,
		// then store the current count.
		int delta = coins - coinsOld;
		if (delta != 0)
		{
			IEnumerator iterator = RefreshIter(Information.MoneySid, coins, coinsOld, delta, 2f,
				value => { coinsLabel.text = value.ToString(); });
			addGamCoroutine(Information.MoneySid, iterator);
			StartCoroutine(iterator);
		}

		coinsOld = coins;

		// EXP
		{
			int exp = Stock.instance.GetMaterialCount(Information.ExperienceSid);
			delta = exp - expOld;
				
			if (delta != 0)
			{
				IEnumerator iterator = RefreshIter(Information.ExperienceSid, exp, expOld, delta, 2f, value =>
				{
					expLabel.text = value + "/" + User.instance.needExp;
					expProgressBar.fillAmount = (float)(value - User.instance.prevNeedExp) / (User.instance.needExp - User.instance.prevNeedExp);
				});
				addGamCoroutine(Information.ExperienceSid, iterator);
				StartCoroutine(iterator);
			}

			expOld = exp;

			int expLimit = User.instance.needExp;
			// A changed experience requirement redraws the label and bar at once from expOld.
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
				IEnumerator iterator = RefreshIter(Information.EnergySid, energy, energyOld, delta, 2f, value =>
				{
					energyLabel.text = value + "/" + Stock.instance.energyLimit;
					
					energyProgressBar.fillAmount = (float) value / Stock.instance.energyLimit;
				});
				addGamCoroutine(Information.EnergySid, iterator);
				StartCoroutine(iterator);
			}

			energyOld = energy;
		}

		int energyLimit = Stock.instance.energyLimit;
		// A changed energy limit updates only the label text.
		delta = energyLimit - energyLimitOld;
		
		if (delta != 0)
		{
			energyLabel.text = energyOld + "/" + Stock.instance.energyLimit;
		}

		energyLimitOld = energyLimit;
		
		// GEMS
		{
			int gems = Stock.instance.GetMaterialCount(Information.GemsSid);
			delta = gems - gemsOld;
		
			if (delta != 0)
			{
				IEnumerator iterator = RefreshIter(Information.GemsSid, gems, gemsOld, delta, 2f,
					value => { gemsLabel.text = value.ToString(); });
				addGamCoroutine(Information.GemsSid, iterator);
				StartCoroutine(iterator);
			}

			gemsOld = gems;
		}

		// Guest action text is rewritten on every Refresh, not only when it changes.
		guestActionsLabel.text = "x" + Stock.instance.GetMaterialCount(Information.GIFT_ACTION_SID_WHITE);

		// The free actions label is left as it is while GuestActionsInformer.isStilNotTomorrow is
		// set.
		if (!GuestActionsInformer.isStilNotTomorrow)
		{
			freeGuestsActions.GetComponentInChildren<UILabel>().text = "x" + Stock.instance.freeGuestAction;
		}

		guestEnergyLabel.text = GetCurrentGuestEnergy + "/" + Stock.instance.guestActionsLimit;
		guestEnergyProgressBar.fillAmount = (float)GetCurrentGuestEnergy / Stock.instance.guestActionsLimit;

		userLevel.text = User.instance.userLevel.ToString();
	}

	/// <summary>
	/// Guest energy is white gift actions plus free guest actions: 3 + 2 gives 5, shown as "5/10"
	/// with a limit of 10.
	/// </summary>
	private int GetCurrentGuestEnergy => Stock.instance.GetMaterialCount(Information.GIFT_ACTION_SID_WHITE) + Stock.instance.freeGuestAction;

	public void GuestActionsButtonClick()
	{
		WindowManager.instance.helper.OpenPurchaseWindow(Information.GIFT_ACTION_SID_WHITE);
	}

	/// <summary>
	/// Turning it on schedules StopShine after four seconds, removes any arrow already under the
	/// home button so only one is shown, and places a new arrow; turning it off destroys the arrow
	/// stored in arrowTip.
	/// </summary>
	public void HomeButtonLightning(bool on)
	{
		if (on)
		{
			InvokeProxy.Invoke(this, StopShine, 4f);

			if (homeButton.GetComponentInChildren<ArrowUITip>() != null)
			{
				Destroy(homeButton.GetComponentInChildren<ArrowUITip>().gameObject);
			}

			arrowTip = Tip.PutTipUI(homeButton, TipsController.instance.ArrowUIPrefab, "parSize", new Vector2(200f, 100f), "dir", ArrowUITip.Direction.Top);
		}
		else
		{
			if (arrowTip.gameObject != null)
			{
				Destroy(arrowTip.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Hides by alpha, so the object stays active and keeps its coroutines and event subscription.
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
	/// Any sid other than the four resources resolves to the home anchor.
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
			default:
				return homePos;
		}
	}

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
			default:
				return homePixelPos;
		}
	}

	/// <summary>
	/// Interface members that have nothing to do in the friend view.
	/// </summary>
	public void RemoveStockBuildingsCounter()
	{
		
	}

	public void CheckAchLabel(int count)
	{
		
	}
	
	public void CheckCollectionsCounter(int count)
	{
		
	}

	public void SetWorkersCount(string text)
	{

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
	/// Removes the Refresh subscription added in Start.
	/// </summary>
	private void OnDestroy()
	{
		Stock.OnStockUpdate -= Refresh;
	}
}
