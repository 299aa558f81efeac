/*
 * Shows how long a picked unit's timed process has left, and lets the player finish it at once by
 * spending material 3 or shorten it by watching a rewarded ad. OpenWindow reads startTime and
 * finishTime, and Initialization lays the window out by unit type, computes leftTime and allTime,
 * starts the Tick countdown and sets the ad button. The main button runs Click, then CheckGems,
 * afterSpeedUpCoro, SpeedUp and finally DelayedClose; the ad button runs ClickOnWatchAddButton,
 * then ShowAds and SpeedUpByPercent. RefreshTime is subscribed to server time sync while the
 * window is open and removed again in CloseWindow.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
public class SpeedWindowExtended : Window
{
	public GameObject clickButton;
	public GameObject adButton;

	private int startTime;
	private int finishTime;
	/// <summary>
	/// Seconds remaining: set from the server clock, counted down by Tick, cut by ad speed-ups and
	/// recomputed by RefreshTime.
	/// </summary>
	private int leftTime;
	private bool needAdd;
	/// <summary>
	/// Price in material 3: 1 when the whole span is at most 3600 seconds, otherwise 2.
	/// </summary>
	private int speedPriceCount;
	private int productSid;
	/// <summary>
	/// Denominator of the progress fill, so the bar shows 1 - leftTime/allTime.
	/// </summary>
	private float allTime;
	private Unit pickedUnit;
	private int pickedUnitSid;

	private const int BoostTimePercent = 100; // value in percent

	[SerializeField]
	private UILabel adButtonLabel;
	public UILabel speedPrice;

	public UILabel speedUnitName;
	public UILabel leftTimeLabel;
	public UILabel disappearTimeTitleLabel;
	public UILabel disappearTimeLabel;
	public UILabel speedLabel;

	public UISprite backSprite;
	public UISprite backInnerSprite;
	public GameObject rightSprite;
	public UISprite progressBar;

	public UI2DSprite fromIcon;
	public UI2DSprite toIcon;

	private GameDataModel.StorageData unitInfo;

	/// <summary>
	/// Set in the inspector as fractions of the screen; Start turns it into pixels, and OnDrag uses
	/// it as the drag distance that closes the window.
	/// </summary>
	public Vector2 delta;
	public UILabel adSpeedLabel;

	private void Initialization(int startTime, int finishTime)
	{
		// The unit comes from the last raycast pick, so it must be read before anything else here
		// uses pickedUnit.
		pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
		pickedUnitSid = pickedUnit.sid;
		this.startTime = startTime;
		this.finishTime = finishTime;
		unitInfo = GameData.GetModel<GameDataModel.StorageDataModel>().GetData(pickedUnit.sid);
		NGUITools.SetActive(clickButton, true);
		UpdateWindow();
		// Computed before SetLocales, which displays it. Example: start 1000 and finish 4000 give
		// a span of 3000, so the price is 1; a finish of 5000 gives 4000, so the price is 2.
		speedPriceCount = (finishTime - startTime <= 3600) ? 1 : 2;
		SetMultiWordLable();
		// The type string picks the layout; any other type logs a warning and keeps the prefab
		// layout.
		if (pickedUnit.type == "tree")
		{
			SwitchForTrees();
		}
		else if (pickedUnit.type == "golden" || pickedUnit.type == "walkgolden" ||
		         pickedUnit.type == "tribute" ||
		         pickedUnit.type == "bfloors" || pickedUnit.type == "hfloors" ||
		         pickedUnit.type == "caves")
		{
			SwitchForGoldenAndWalken();
		}
		else
		{
			Debug.LogWarning("Speed window: NOT my UNIT");
		}


		// Can be zero or negative when the process has already ended; Tick raises it to 1.
		leftTime = finishTime - UnixTime.instance.GetNowTime();

		// Golden, WalkenGolden and Tribute measure progress against their configured UnitInfo.Time
		// instead of the start–finish span. Example: Time 600 and leftTime 150 give a fill of
		// 0.75.
		if (pickedUnit is Golden)
		{
			Golden curUnit = pickedUnit as Golden;
			allTime = curUnit.UnitInfo.Time;
		}
		else if (pickedUnit is WalkenGolden)
		{
			WalkenGolden curUnit = pickedUnit as WalkenGolden;
			allTime = curUnit.UnitInfo.Time;
		}
		else if (pickedUnit is Tribute)
		{
			Tribute curUnit = pickedUnit as Tribute;
			allTime = curUnit.UnitInfo.Time;
		}
		else
		{
			allTime = finishTime - startTime;
		}

		progressBar.fillAmount = 1 - ((float) leftTime/allTime);

		StartCoroutine("Tick");

		SetLocales();

        // Must run after leftTime is set, because CanSpeedUpByTime checks it.
        CheckAds();


		// Runs last, so when the storage data gives SpeedUp 0 it overrides the button states set
		// above: both buttons are hidden, and capacity picks one of two background sizes.
		if (unitInfo.SpeedUp == 0)
		{
			if (pickedUnit.capacity == 0)
			{
				NGUITools.SetActive(adButton, false);
				NGUITools.SetActive(clickButton, false);

				backSprite.SetDimensions(306, 210);
				backSprite.transform.localPosition = new Vector3(0, 120, 0);
			}
			else
			{
				NGUITools.SetActive(adButton, false);
				NGUITools.SetActive(clickButton, false);

				backSprite.SetDimensions(338, 255);
				backSprite.transform.localPosition = new Vector3(0, 85, 0);
			}
		}
	}

    /// <summary>
    /// The ad button shows only when a rewarded video is ready, both manager limits allow it, and
    /// the unit type is not in the listed array. The click button slides over 2 s to make room, or
    /// slides back.
    /// </summary>
    private void CheckAds()
    {
       string[] acceptAds = new[] {"tribute", "bfloors", "hfloors"};
		var manager = UnityAds.AdsManager.Instance;
        if (manager.IsReady("rewardedVideo") && manager.CanSpeedUPByLimit() && 
	          manager.CanSpeedUpByTime(leftTime) && !acceptAds.Contains(pickedUnit.type))
        {
            NGUITools.SetActive(adButton, true);

            iTween.MoveTo(clickButton, iTween.Hash("x", -69, "islocal", true, "time", 2f));
        }
        else
        {
            NGUITools.SetActive(adButton, false);

            iTween.MoveTo(clickButton, iTween.Hash("x", -1.4, "islocal", true, "time", 2f));
        }
    }

	/// <summary>
	/// Three labels share one locale key; the price and remaining time are shown as plain text.
	/// </summary>
	private void SetLocales()
	{
		speedLabel.text = Lang.localeDictionary["flash:1382952380104"];
		speedPrice.text = speedPriceCount.ToString();
		leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		adSpeedLabel.text = Lang.localeDictionary["flash:1382952380104"];
		disappearTimeTitleLabel.text = Lang.localeDictionary["flash:1505140319223"];
		adButtonLabel.text = Lang.localeDictionary["flash:1382952380104"];
	}

	/// <summary>
	/// The left icon shows the tree itself and the right icon shows what it yields; capacity goes
	/// into the disappear-time label, which is switched on.
	/// </summary>
	private void SwitchForTrees()
	{
		fromIcon.sprite2D = SpriteManager.instance.GetSprite(pickedUnitSid);
		fromIcon.GetComponent<ClickTipOnCollider>().Initialization(gameObject, pickedUnitSid, false, false);
		SpriteManager.MakeSpritePerfect(fromIcon, 94, 94);
		disappearTimeLabel.text = pickedUnit.capacity.ToString();

		FillProductSid();

		toIcon.sprite2D = SpriteManager.instance.GetSprite(productSid);
		toIcon.GetComponent<ClickTipOnCollider>().Initialization(gameObject, productSid, false, false);
		SpriteManager.MakeSpritePerfect(toIcon, 80, 80);

		backSprite.SetDimensions(305, 359);
		backSprite.transform.parent.localPosition = new Vector3(0, 60, 0);
		backSprite.transform.localPosition = new Vector3(0, 48, 0);
		backSprite.ResizeCollider();

		
		backInnerSprite.alpha = 255;
		NGUITools.SetActive(disappearTimeTitleLabel.gameObject, true);
		NGUITools.SetActive(disappearTimeLabel.gameObject, true);
	}

	/// <summary>
	/// Only "tree" units are cast to FoodPlant; for other types productSid keeps its earlier value.
	/// </summary>
	private void FillProductSid()
	{
		if (pickedUnit.type == "tree")
		{
			var tmpPlant = pickedUnit as FoodPlant;
			productSid = tmpPlant.GetOutSid();
		}
	}

	/// <summary>
	/// Finds the unit's reward and shows it in the right icon, then picks one of two layouts by
	/// capacity and type.
	/// </summary>
	private void SwitchForGoldenAndWalken()
	{
		if (pickedUnit is Golden)
		{
			needAdd = pickedUnit.GetComponent<Golden>().needAdditional;
		}

		fromIcon.sprite2D = SpriteManager.instance.GetSprite(pickedUnitSid);
		fromIcon.GetComponent<ClickTipOnCollider>().Initialization(gameObject, pickedUnitSid, false, false);
		SpriteManager.MakeSpritePerfect(fromIcon, 94, 94);
		string tr = string.Empty;
		if (pickedUnit.type == "golden")
		{
			var data = GameData.GetModel<GameDataModel.GoldenDataModel>().GetGolden(pickedUnitSid);
			// For golden and walkgolden a non-empty Shake key is used in place of Treasure.
			tr = data.Shake != string.Empty ? data.Shake : data.Treasure;
		}
		else if (pickedUnit.type == "walkgolden")
		{
			var data = GameData.GetModel<GameDataModel.WalkGoldenDataModel>().GetWalkGolden(pickedUnitSid);
			tr = data.Shake != string.Empty ? data.Shake : data.Treasure;

		}
		else if (pickedUnit.type == "tribute")
		{
			var data = GameData.GetModel<GameDataModel.TributeDataModel>().GetTribute(pickedUnitSid);
			tr = data.Treasure;
		}
		else if (pickedUnit.type == "bfloors")
		{
			var data = GameData.GetModel<GameDataModel.BFloorsDataModel>().GetData(pickedUnitSid);
			tr = data.Treasure;
		}
		else if (pickedUnit.type == "hfloors")
		{
			var data = GameData.GetModel<GameDataModel.HFloorsDataModel>().GetData(pickedUnitSid);
			tr = data.Treasure;
		}

		var list = new Dictionary<int, int>();
		// Caves skip treasure generation and use a fixed single entry.
		if (pickedUnit.type == "caves" || pickedUnit.type == "Caves")
		{
			list = new Dictionary<int, int>();
			list.Add(923, 1);

		}
		else
		{
			Treasures.instance.Generate(tr, needAdd, ref list, Treasures.TreasureType.SIMPLE);
		}
		int collectionId = 0;
		bool isGems = false;
		// collectionId ends as the last key in the list, and isGems is set if any key is 3.
		// Example: {5:2, 3:1} sets isGems and shows sprite 3.
		foreach (KeyValuePair<int, int> kvp in list)
		{
			collectionId = kvp.Key;
			if (collectionId == 3)
			{
				isGems = true;
			}

		}
		// When material 3 is among the rewards, the click button is hidden.
		if (isGems)
		{
			NGUITools.SetActive(clickButton, false);
			toIcon.sprite2D = SpriteManager.instance.GetSprite(3);
			toIcon.GetComponent<ClickTipOnCollider>().Initialization(gameObject, 3, false, false);
        }

		else
		{
			// A material with a non-zero Collection shows that collection's sprite; otherwise its
			// own id is used.
			int mat = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(collectionId).Collection;
			if (mat != 0)
			{
				int sprId = mat;
				toIcon.sprite2D = SpriteManager.instance.GetSprite(sprId);
				toIcon.GetComponent<ClickTipOnCollider>().Initialization(gameObject, sprId, false, false);
			}
			else
			{
				toIcon.sprite2D = SpriteManager.instance.GetSprite(collectionId);
				toIcon.GetComponent<ClickTipOnCollider>().Initialization(gameObject, collectionId, false, false);
			}
		}

		SpriteManager.MakeSpritePerfect(toIcon, 80, 80);


		// The compact layout hides the disappear-time labels and lifts both buttons to y -8.3; the
		// other layout shows capacity and puts the buttons at y -60.
		if (pickedUnit.capacity == 0 || pickedUnit.type == "bfloors" || pickedUnit.type == "hfloors")
		{
			backSprite.SetDimensions(307, 298);
			backSprite.transform.parent.localPosition = new Vector3(0, 5, 0);
			backSprite.transform.localPosition = new Vector3(0, 70, 0);
			backSprite.ResizeCollider();

			backInnerSprite.alpha = 0;
			NGUITools.SetActive(disappearTimeTitleLabel.gameObject, false);
			NGUITools.SetActive(disappearTimeLabel.gameObject, false);

			clickButton.transform.localPosition = new Vector3(-69f, -8.3f);
			adButton.transform.localPosition = new Vector3(69f, -8.3f);
		}
		else
		{
			disappearTimeLabel.text = pickedUnit.capacity.ToString();
			backSprite.SetDimensions(338, 340);
			backSprite.transform.parent.localPosition = new Vector3(0, 5, 0);
			backSprite.transform.localPosition = new Vector3(0, 40, 0);
			backSprite.ResizeCollider();

			backInnerSprite.alpha = 255;
			NGUITools.SetActive(disappearTimeTitleLabel.gameObject, true);
			NGUITools.SetActive(disappearTimeLabel.gameObject, true);

			clickButton.transform.localPosition = new Vector3(-69f, -60f);
			adButton.transform.localPosition = new Vector3(69f, -60f);
		}

		

	}

	/// <summary>
	/// Counts leftTime down once per second and updates the bar and label, then closes the window
	/// at zero.
	/// </summary>
	IEnumerator Tick()
	{
		// Raising it to 1 makes the loop run at least once, so an expired timer closes after about
		// one second.
		if (leftTime < 1)
		{
			leftTime = 1;
		}

		while (leftTime > 0)
		{
			yield return new WaitForSeconds(1f);

			leftTime--;

			if (leftTime < 0)
			{
				leftTime = 0;
			}

			progressBar.fillAmount = 1 - ((float)leftTime / allTime);

			leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		}

		CloseWindow();
	}

	private void Start()
	{
		// Example: delta.x 0.05 on a screen 1000 pixels wide gives a 50 pixel threshold.
		delta.x *= Screen.width;
		delta.y *= Screen.height;
	}

	private void OnDrag(Vector2 delta)
	{
		// The parameter hides the field, so the threshold is read through this.delta. A total drag
		// of 60 pixels on x against 50 gives 10, which is at least 0, so the window closes.
		Vector2 absDelta = new Vector2(Math.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x, Math.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y);

		if (absDelta.x >= 0 || absDelta.y >= 0)
		{
			CloseWindow(false);
		}
	}

	/// <summary>
	/// Any click that reaches this object closes the window without cascading.
	/// </summary>
	private void OnClick()
	{
		CloseWindow(false);
	}

	public override void Click()
	{
		SoundManager.Instance.PlaySingle("Click");
		CheckGems();
	}

	public void ClickOnWatchAddButton()
	{
		SoundManager.Instance.PlaySingle("Click");

		// SpeedUpByPercent gets a success flag when the ad ends.
		UnityAds.AdsManager.Instance.ShowAds("rewardedVideo", SpeedUpByPercent);
	}

	/// <summary>
	/// A failed ad does nothing. For each supported unit class it subtracts one full UnitInfo.Time
	/// from leftTime and finishTime and passes the seconds to the unit. When that much time or less
	/// is left, the unit is finished outright instead. Example: Time 600 with leftTime 1000 leaves
	/// 400, while leftTime 500 finishes the unit. Any other class only logs an error.
	/// </summary>
	private void SpeedUpByPercent(bool success)
	{
		if (!success) return;

	    StatisticsCollector.AddToAdsStatistic(pickedUnitSid, 1, AdsActionType.SpeedUp);

		if (pickedUnit is Golden)
		{
			var curUnit = (Golden)pickedUnit;

			float finishTimeSubtractor = 1f * curUnit.UnitInfo.Time;
			if (leftTime > finishTimeSubtractor)
			{
				leftTime -= (int)finishTimeSubtractor;
				finishTime -= (int)finishTimeSubtractor;
				curUnit.ConfirmedSpeedUpByPercent((int)finishTimeSubtractor);
			}
			else
			{
				SpeedUpByAds(); // skip to finish because we speed up more 
				CloseWindow(false);
			}


		}
		else if (pickedUnit is WalkenGolden)
		{
			var curUnit = (WalkenGolden)pickedUnit;
			float finishTimeSubtractor = 1f * curUnit.UnitInfo.Time;
			if (leftTime > finishTimeSubtractor)
			{
				leftTime -= (int)finishTimeSubtractor;
				finishTime -= (int)finishTimeSubtractor;
				curUnit.ConfirmedSpeedUpByPercent((int)finishTimeSubtractor);
			}
			else
			{
				SpeedUpByAds(); // skip to finish because we speed up more 
				CloseWindow(false);
			}
		}
		else if (pickedUnit is FoodPlant)
		{
			var curUnit = (FoodPlant)pickedUnit;
			float finishTimeSubtractor = 1f * curUnit.UnitInfo.Time;
			if (leftTime > finishTimeSubtractor)
			{
				leftTime -= (int)finishTimeSubtractor;
				finishTime -= (int)finishTimeSubtractor;
				curUnit.ConfirmedSpeedUpByPercent((int)finishTimeSubtractor);
			}
			else
			{
				SpeedUpByAds(); // skip to finish because we speed up more 
				CloseWindow(false);
			}
		}
		else if (pickedUnit is CavesUnit)
		{
			var curUnit = (CavesUnit) pickedUnit;
			float finishTimeSubtractor = 1f * curUnit.UnitInfo.Time;
			if (leftTime > finishTimeSubtractor)
			{
				leftTime -= (int)finishTimeSubtractor;
				finishTime -= (int)finishTimeSubtractor;
				curUnit.ConfirmedSpeedUpByPercent((int)finishTimeSubtractor);
			}
			else
			{
				SpeedUpByAds(); // skip to finish because we speed up more 
				CloseWindow(false);
			}
		}
		else
		{
			Debug.LogError("Picked unit is not defined");
		}
	}

	/// <summary>
	/// A title with a space or newline gets two lines at font size 31 with tight spacing; otherwise
	/// it gets one line at size 50. The final block decides the position: y 300 for FoodPlant and
	/// 226 otherwise.
	/// </summary>
	private void SetMultiWordLable()
	{
		string label = Lang.GetTitle(pickedUnitSid);
		if (label.Contains(" ") || label.Contains("\n"))
		{
			speedUnitName.gameObject.transform.localPosition = new Vector3(speedUnitName.gameObject.transform.localPosition.x, 250, speedUnitName.gameObject.transform.localPosition.z);
			speedUnitName.overflowMethod = UILabel.Overflow.ResizeFreely;
			speedUnitName.overflowWidth = 250;
			speedUnitName.maxLineCount = 2;
			speedUnitName.fontSize = 31;
			speedUnitName.spacingY = -27;
			speedUnitName.text = label;
		}
		else
		{
			speedUnitName.gameObject.transform.localPosition = new Vector3(speedUnitName.gameObject.transform.localPosition.x, 250, speedUnitName.gameObject.transform.localPosition.z);
			speedUnitName.fontSize = 50;
			speedUnitName.maxLineCount = 1;
			speedUnitName.text = label;
			speedUnitName.spacingY = 0;
			speedUnitName.overflowMethod = UILabel.Overflow.ResizeFreely;

		}

		if (pickedUnit is FoodPlant)
		{
			speedUnitName.gameObject.transform.localPosition = new Vector3(0, 300, 0);
		}

		else
		{
			speedUnitName.gameObject.transform.localPosition = new Vector3(0, 226, 0);
		}	
	}

	/// <summary>
	/// Brings back the bar and time label at full scale and turns the click button and its collider
	/// back on, undoing what afterSpeedUpCoro hides and shrinks.
	/// </summary>
	private void UpdateWindow()
	{
		iTween.ScaleTo(progressBar.transform.parent.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.1));
		iTween.ScaleTo(leftTimeLabel.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.1));
		NGUITools.SetActive(progressBar.transform.parent.gameObject, true);
		NGUITools.SetActive(leftTimeLabel.gameObject, true);
		NGUITools.SetActive(clickButton, true);
		clickButton.GetComponent<BoxCollider>().enabled = true;
	}

	/// <summary>
	/// Disabling the collider blocks repeat clicks while the charge, FinishWork and the delayed
	/// close go ahead.
	/// </summary>
	private void SpeedUp()
	{
		PurchaseTip.InitHint(clickButton.transform, speedPriceCount * -1, false);

		clickButton.GetComponent<BoxCollider>().enabled = false;
		StatData statData = new StatData
		{
			StatType = StatisticType.objects,
			Controller = pickedUnit.type,
			Action = "speedUp",
			Sid = pickedUnit.sid.ToString()
		};
		// Takes speedPriceCount of material 3 and passes the statistics record with it.
		Stock.instance.Take(3, speedPriceCount, statData);
		pickedUnit.FinishWork();

		StartCoroutine(DelayedClose());

	}

	/// <summary>
	/// Finishes the unit like SpeedUp, but takes nothing from Stock.
	/// </summary>
	private void SpeedUpByAds()
	{

		PurchaseTip.InitHint(clickButton.transform, speedPriceCount * -1, false);

		clickButton.GetComponent<BoxCollider>().enabled = false;
		pickedUnit.FinishWork();
		StartCoroutine(DelayedClose());


	}

	/// <summary>
	/// Hides both buttons, charges the player, then fills the bar within at most 0.4 s, pulses the
	/// check sprite, shrinks the bar and label and closes.
	/// </summary>
	private IEnumerator afterSpeedUpCoro()
	{
		float endTime = finishTime;
		NGUITools.SetActive(clickButton, false);
		NGUITools.SetActive(adButton, false);
		StartCoroutine(Tick());
		// Example: finishTime 1,000,000 and leftTime 1000 give about 0.0999, so the fill lasts
		// about 0.36 s.
		float currentFilledAmount = ((endTime - leftTime) / endTime) / 10;

		// Prices above 1000 ask for confirmation first, and SpeedUp runs only if the player
		// confirms.
		if (speedPriceCount > 1000)
		{
			WindowManager.instance.helper.OpenConfirmWindow(3, speedPriceCount, SpeedUp);
		}
		else
		{
			SpeedUp();
		}

		float maxTimeToWait = 0.4f;
		float timeToWait = maxTimeToWait - (maxTimeToWait * currentFilledAmount);

		while (timeToWait >= 0)
		{
			timeToWait -= Time.deltaTime;

			progressBar.fillAmount = 1 - (timeToWait / maxTimeToWait);

			yield return null;	    
		}

		iTween.PunchScale(rightSprite, new Vector3(1.3f, 1.3f, 1.3f), 1f);
		iTween.ScaleTo(progressBar.transform.parent.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5));
		iTween.ScaleTo(leftTimeLabel.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5));
		// Waits long enough for most of the 0.5 s shrink before the objects are deactivated.
		yield return new WaitForSeconds(0.3f);

		NGUITools.SetActive(progressBar.transform.parent.gameObject, false);
		NGUITools.SetActive(leftTimeLabel.gameObject, false);
		UpdateWindow();
		CloseWindow(false);
	}

	/// <summary>
	/// The half-second wait lets the price hint show; the collider is turned back on before closing
	/// so the button works when the window opens again.
	/// </summary>
	private IEnumerator DelayedClose()
	{
		yield return new WaitForSeconds(0.5f);
		clickButton.GetComponent<BoxCollider>().enabled = true;
		CloseWindow(false);
	}

	/// <summary>
	/// Too little of material 3 opens the purchase window for it instead of speeding up.
	/// </summary>
	private void CheckGems()
	{
		if (Stock.instance.GetMaterialCount(3) < speedPriceCount)
		{
			WindowManager.instance.helper.OpenPurchaseWindow(3);
		}
		else
		{
			StartCoroutine(afterSpeedUpCoro());
		}
	}

	/// <summary>
	/// Runs on each server time sync. Unlike Initialization, it always uses finishTime - startTime
	/// as the full span. leftTime is kept at 1 or more, and the ad button is rechecked only when
	/// SpeedUp is non-zero, so buttons hidden for SpeedUp 0 stay hidden.
	/// </summary>
	public override void RefreshTime() {

        if (unitInfo.SpeedUp != 0)
            CheckAds();

		allTime = finishTime - startTime;

		leftTime = finishTime - UnixTime.instance.GetNowTime();
		if (leftTime <= 0)
		{
			leftTime = 1;
		}
		leftTimeLabel.text = TimeConverter.timeToString(leftTime);

		progressBar.fillAmount = 1 - ((float) leftTime/(float) allTime);
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);

		// contentParams must hold int values under "startTime" and "finishTime"; base.OpenWindow
		// gets null instead.
		Initialization((int)contentParams["startTime"], (int)contentParams["finishTime"]);

		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));

		// Paired with the removal in CloseWindow, so each open adds exactly one handler.
		UnixTime.OnServerTimeSync += RefreshTime;
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);

		// If the window closes while the opening ScaleFrom is still below full size, the scale is
		// reset to 1, because a later ScaleFrom animates up to whatever the current scale is.
		if (transform.localScale.x < 1)
		{
			transform.localScale = new Vector3(1f,1f,1f);
		}
		UnixTime.OnServerTimeSync -= RefreshTime;
	}
}
