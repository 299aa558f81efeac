/*
 * Shows a timed speed-up window for the animal unit picked by the raycast picker. It shows the
 * unit's icon and the icon of the product it puts out, and counts down the seconds left with a
 * progress bar and label. OpenWindow must run first: it passes startTime and finishTime to
 * Initialization, which sets the price, icons, timer and ad button. The player can pay through
 * Click, which checks stock and then runs the finishing coroutine. Or the player can watch a
 * rewarded video, which cuts the time by the unit's crafted value or finishes the unit. Server
 * time syncs refresh the countdown while the window is open, and CloseWindow unsubscribes.
 */
using System.Collections;
using System.Text;
using UnityAds;
using UnityEngine;

public class SpeedWindowAnimal : Window
{
	public UILabel speedPrice;
	public UILabel speedUnitName;
	public UILabel leftTimeLabel;
	public UILabel disappearTimeTitleLabel;
	public UILabel disappearTimeLabel;
	public UILabel speedLabel;
	public UISprite progressBar;
	public UI2DSprite fromIcon;
	public UI2DSprite toIcon;
	/// <summary>
	/// Drag thresholds are given as fractions of the screen, and Start turns them into pixels. For
	/// example, 0.1 on a 1000-pixel-wide screen becomes 100.
	/// </summary>
	public Vector2 delta;
	public GameObject rightSprite;
	public GameObject clickButton;
	public GameObject adSpeedButton;
	public UILabel adSpeedLabel;
	private int startTime;
	private int finishTime;
	private int leftTime;
	private int speedPriceCount;
	private int productSid;
	private float allTime;
	private Unit pickedUnit;
	private int pickedUnitSid;
	private const int BoostTimePercent = 100;

	private void Initialization(int startTime, int finishTime)
	{
		pickedUnit = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>();
		pickedUnitSid = pickedUnit.sid;
		this.startTime = startTime;
		this.finishTime = finishTime;
		// The price is 1 when the whole duration is up to 3600 seconds and 2 above that. For
		// example, 3000 seconds gives 1 and 4000 gives 2.
		speedPriceCount = (finishTime - startTime <= 3600 ? 1 : 2);
        SetMultiWordLable();
        // SetView and SetMultiWordLable rely on pickedUnit and pickedUnitSid being set above.
        SetView();
		allTime = (float)(finishTime - startTime);
		leftTime = finishTime - UnixTime.instance.GetNowTime();
		// allTime is a float, so this division is fractional. With 600 of 1200 seconds left, the
		// bar fills to 0.5.
		progressBar.fillAmount = 1f - leftTime / allTime;
		StartCoroutine("Tick");
		SetLocales();
		CheckAds();
		UpdateWindow();
	}

	private void CheckAds()
	{
		AdsManager instance = AdsManager.Instance;

		// The ad button shows only when all three checks pass. Otherwise it is hidden and the
		// click button slides back to x -2.
		if (instance.IsReady("rewardedVideo") && instance.CanSpeedUPByLimit() && instance.CanSpeedUpByTime(leftTime))
		{
			NGUITools.SetActive(adSpeedButton, true);
			iTween.MoveTo(clickButton, iTween.Hash("x", -82.5, "islocal", true, "time", 2f));
		}
		else
		{
			NGUITools.SetActive(adSpeedButton, false);
			iTween.MoveTo(clickButton, iTween.Hash("x", -2, "islocal", true, "time", 2f));
		}
	}

	private void SetLocales()
	{
		disappearTimeTitleLabel.text = Lang.localeDictionary["flash:1403797940774"];
		speedLabel.text = Lang.localeDictionary["flash:1382952380104"];
		speedPrice.text = speedPriceCount.ToString();
		leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		adSpeedLabel.text = Lang.localeDictionary["flash:1382952380104"];
	}

	private void SetView()
	{
		fromIcon.sprite2D = SpriteManager.instance.GetSprite(pickedUnitSid);
		fromIcon.GetComponent<ClickTipOnCollider>().Initialization(gameObject, pickedUnitSid, false, false, null);
		SpriteManager.MakeSpritePerfect(fromIcon, 94, 94);
		// Shows the unit's capacity minus one.
		disappearTimeLabel.text = (pickedUnit.capacity - 1).ToString();
		FillProductSid();
		toIcon.sprite2D = SpriteManager.instance.GetSprite(productSid);
		toIcon.GetComponent<ClickTipOnCollider>().Initialization(gameObject, productSid, false, false, null);
		SpriteManager.MakeSpritePerfect(toIcon, 80, 80);
	}

	private void FillProductSid()
	{
		// The picked unit must be an Animal, since the as cast gives null otherwise.
		Animal animal = (object)pickedUnit as Animal;
		productSid = animal.GetOutSid();
	}

	private IEnumerator Tick()
	{
		// Clamping to one second makes the loop run at least once, so the window closes after one
		// tick even when time has already run out.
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
			progressBar.fillAmount = 1f - leftTime / allTime;
			leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		}
		CloseWindow();
	}

	private void Start()
	{
		delta.x *= Screen.width;
		delta.y *= Screen.height;
	}

	private void OnDrag(Vector2 delta)
	{
		// Closes once the total drag on either axis reaches its pixel threshold. A zero threshold
		// closes on any drag.
		Vector2 vector = new Vector2(System.Math.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x, System.Math.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y);
		if (vector.x >= 0 || vector.y >= 0)
		{
			CloseWindow();
		}
	}

	private void OnClick()
	{
		CloseWindow();
	}

	public override void Click()
	{
		SoundManager.Instance.PlaySingle("Click");
		CheckGems();
	}

	private void SetMultiWordLable()
	{
		string title = Lang.GetTitle(pickedUnitSid);
		if (title.Contains(" ") || title.Contains("\n"))
		{
			speedUnitName.overflowMethod = UILabel.Overflow.ResizeFreely;
			StringBuilder stringBuilder = new StringBuilder(title);
			// Only the first space becomes a newline, splitting the title over two lines. A title
			// with only newlines stays as it is but still gets the two-line style.
			int num = title.IndexOf(" ");
			if (num >= 0)
			{
				stringBuilder[num] = '\n';
			}
			title = stringBuilder.ToString();
			speedUnitName.maxLineCount = 2;
			speedUnitName.fontSize = 31;
			speedUnitName.spacingY = -27;
			speedUnitName.text = title;
		}
		else
		{
			speedUnitName.fontSize = 50;
			speedUnitName.maxLineCount = 1;
			speedUnitName.text = title;
			speedUnitName.spacingY = 0;
			speedUnitName.overflowMethod = UILabel.Overflow.ResizeFreely;
		}
	}

	private void UpdateWindow()
	{
		iTween.ScaleTo(progressBar.transform.parent.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.1));
		iTween.ScaleTo(leftTimeLabel.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.1));
		NGUITools.SetActive(progressBar.transform.parent.gameObject, true);
		NGUITools.SetActive(leftTimeLabel.gameObject, true);
		NGUITools.SetActive(clickButton, true);
	}

	public void ClickOnWatchAddButton()
	{
		SoundManager.Instance.PlaySingle("Click");
		AdsManager.Instance.ShowAds("rewardedVideo", SpeedUpByPercent);
	}

	private void SpeedUpByPercent(bool success)
	{
		if (!success) return;
		StatisticsCollector.AddToAdsStatistic(pickedUnitSid, 1, AdsActionType.SpeedUp);

		var animal = ((Animal)pickedUnit);
		// The ad cuts the unit's crafted value, in seconds. For example, with crafted 300 and 900
		// seconds left, 600 remain. With 300 or fewer seconds left, the unit finishes outright.
		float reduceTime = pickedUnit.unitData.crafted*1f;

		if (leftTime > reduceTime)
		{
			leftTime -= (int)reduceTime;
			finishTime -= (int)reduceTime;
			animal.ConfirmedSpeedUpByPercent((int)reduceTime, startTime);
		}
		else
		{
			SpeedUpByAds();
			CloseWindow();
		}
	}

	public void SppedUpByAdvertisement()
	{
		pickedUnit.FinishWork();
		StartCoroutine(DelayedClose());
	}

	private void SpeedUp()
	{
		// Shows the negative price as a spend hint, then takes speedPriceCount of material 3 with
		// the stat record before finishing the unit.
		PurchaseTip.InitHint(speedPrice.transform.parent, speedPriceCount * -1, false);

		StatData data = new StatData
		{
			StatType = StatisticType.objects,
			Controller = pickedUnit.type,
			Action = "speedUp",
			Sid = pickedUnit.sid.ToString()
		};

		Stock.instance.Take(3, speedPriceCount, data);
		pickedUnit.FinishWork();
		StartCoroutine(DelayedClose());
	}

	private void SpeedUpByAds()
	{
		PurchaseTip.InitHint(speedPrice.transform.parent, speedPriceCount * -1, false);
		pickedUnit.FinishWork();
		StartCoroutine(DelayedClose());
	}

	private IEnumerator afterSpeedUpCoro()
	{
		float endTime = finishTime;
		NGUITools.SetActive(clickButton, false);
		StartCoroutine(Tick());
		float currentFilledAmount = (endTime - leftTime) / endTime / 10f;
		// A price above 1000 asks for confirmation first. Otherwise SpeedUp spends at once.
		if (speedPriceCount > 1000)
		{
			WindowManager.instance.helper.OpenConfirmWindow(3, speedPriceCount, SpeedUp);
		}
		else
		{
			SpeedUp();
		}
		float maxTimeToWait = 0.4f;
		// The wait shrinks from 0.4 seconds as currentFilledAmount grows.
		float timeToWait = maxTimeToWait - maxTimeToWait * currentFilledAmount;
		while (timeToWait >= 0)
		{
			timeToWait -= Time.deltaTime;
			// Animates the bar from its current fill up to full over the wait.
			progressBar.fillAmount = 1 - timeToWait / maxTimeToWait;
			yield return null;
		}
		iTween.PunchScale(rightSprite, new Vector3(1.3f, 1.3f, 1.3f), 1f);
		iTween.ScaleTo(progressBar.transform.parent.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5));
		iTween.ScaleTo(leftTimeLabel.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5));
		yield return new WaitForSeconds(0.3f);
		NGUITools.SetActive(progressBar.transform.parent.gameObject, false);
		NGUITools.SetActive(leftTimeLabel.gameObject, false);
		UpdateWindow();
		CloseWindow();
	}

	private IEnumerator DelayedClose()
	{
		yield return new WaitForSeconds(0.5f);
		CloseWindow();
	}

	private void CheckGems()
	{
		// With too little of material 3, the purchase window opens and nothing is spent.
		if (Stock.instance.GetMaterialCount(3) < speedPriceCount)
		{
			WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.Normal, null);
		}
		else
		{
			StartCoroutine(afterSpeedUpCoro());
		}
	}

	public override void RefreshTime()
	{
		CheckAds();
		allTime = finishTime - startTime;
		leftTime = finishTime - UnixTime.instance.GetNowTime();
		// Clamping to one second keeps the label off zero and lets the running Tick close the
		// window on its next step.
		if (leftTime <= 0)
		{
			leftTime = 1;
		}
		leftTimeLabel.text = TimeConverter.timeToString(leftTime);
		progressBar.fillAmount = 1 - leftTime / allTime;
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		// contentParams must hold int values under startTime and finishTime, while the base call
		// receives null.
		Initialization((int)contentParams["startTime"], (int)contentParams["finishTime"]);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
		// Lets server time syncs correct the countdown. CloseWindow removes this handler.
		UnixTime.OnServerTimeSync += RefreshTime;
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		// Restores full scale in case the opening scale tween was cut short.
		if (transform.localScale.x < 1f)
		{
			transform.localScale = new Vector3(1f, 1f, 1f);
		}
		UnixTime.OnServerTimeSync -= RefreshTime;
	}
}
