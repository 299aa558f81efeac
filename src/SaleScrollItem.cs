/*
 * Scroll entry for one promotion or bigsale offer. Start looks up the offer in SalesManager and
 * computes the seconds left from the offer's start time. It then picks the background, label
 * alignment and icon from the action type and first item id, and starts a per-second countdown.
 * When the countdown runs out, the entry removes itself from the sales presenter. While enabled,
 * it recomputes the time on each server time sync, and clicking queues the super bank window on
 * its special section.
 */
using System.Collections;
using System.Linq;
using GameDataModel;
using TimeExtensions;
using UnityEngine;

public class SaleScrollItem : MonoBehaviour, ISortable
{
	[SerializeField]
	private UISprite mainBack;
	[SerializeField]
	private UI2DSprite itemSprite;
	[SerializeField]
	private UILabel label;

	public int numberInScroll;

	public string sid;

	public string actType;

	public int leftTime;

	private int materialSid;

	private ActionType _actionType;

	private bool needShowTime;

	private bool timeToString;

	public int SortOrder { get; set; }

	/// <summary>
	/// Must run before Start, which reads sid and actType to find the promo. sid is the bare action
	/// id, without the "_type" suffix used in _offers keys.
	/// </summary>
	public void Initialize(string sid, string type)
	{
		Debug.Log("Add Action: " + sid + ", type: " + type);
		actType = type;
		this.sid = sid;
	}

	private void Start()
    {
        label.text = Lang.localeDictionary["flash:1382952379793"];
        label.alignment = NGUIText.Alignment.Center;

        ActionData promo = SalesManager.Instance.GetPromo(sid);
        _actionType = promo.type;
		// Bigsale offers take their duration from the bigsale data and all others from the promo.
		// The value is in hours.
		int duration = actType == "bigsale" ? SalesManager.Instance.GetBigsale(sid).duration : (int)promo.duration;
		if (SalesManager.Instance._offers.ContainsKey(sid + "_" + actType))
		{
			// Seconds left are start time plus duration in seconds minus now. For example, a start
			// of 1000, 1 hour and now 2800 give 1000 + 3600 − 2800 = 1800. Without a matching
			// offer, leftTime keeps its current value.
			leftTime = SalesManager.Instance._offers[sid + "_" + actType].startTime + TimeExtensions.TimeExtensions.HoursToSeconds(duration) - UnixTime.instance.GetNowTime();
		}
		switch (_actionType.ToString())
		{
		case "Promo":
			mainBack.spriteName = "SaleLabel";
			needShowTime = true;
			// Remaining times of 24 hours or more are centred, and shorter ones are left-aligned.
			label.alignment = ((TimeExtensions.TimeExtensions.ToHours(leftTime) >= 24) ? NGUIText.Alignment.Center : NGUIText.Alignment.Left);
			break;
		case "Unique":
			mainBack.spriteName = "SaleLabel";
			needShowTime = true;
			label.alignment = ((TimeExtensions.TimeExtensions.ToHours(leftTime) >= 24) ? NGUIText.Alignment.Center : NGUIText.Alignment.Left);
			break;
		case "Cross":
			// Cross offers get no background label and never set needShowTime, so their countdown
			// runs without changing the label text.
			mainBack.spriteName = string.Empty;
			break;
		case "Premium":
			mainBack.spriteName = "SaleLabel";
			needShowTime = true;
			label.alignment = ((TimeExtensions.TimeExtensions.ToHours(leftTime) < 24) ? NGUIText.Alignment.Left : NGUIText.Alignment.Center);
			break;
		}
		// The icon is chosen by the first item id in the promo's items. Ids not listed in the
		// switch fall back to SpriteManager.GetSprite.
		materialSid = promo.items.Keys.First();
		Sprite sprite;
		switch (materialSid)
		{
		case 2:
			sprite = SpriteManager.instance.GetShopSpriteByName("w_coins_4");
			break;
		case 3:
			if (_actionType == ActionType.Cross)
			{
				ActionData promo2 = SalesManager.Instance.GetPromo(sid);
				sprite = SpriteManager.instance.GetShopSpriteByName(promo2.SaleIco);
			}
			else
			{
				sprite = SpriteManager.instance.GetShopSpriteByName("bax_4");
			}
			break;
		case 4:
			sprite = SpriteManager.instance.GetShopSpriteByName("energy3");
			break;
		case 6:
			sprite = SpriteManager.instance.GetShopSpriteByName("food1");
			break;
		default:
			sprite = SpriteManager.instance.GetSprite(materialSid);
			break;
		}
		if (sprite == null)
		{
			Debug.LogError("preview sprite not found");
		}
		itemSprite.sprite2D = sprite;
		SpriteManager.MakeSpritePerfect(itemSprite, 74, 74);
		if (NeedTimer())
		{
            StartCoroutine(Tick());
        }
        else
		{
			label.text = Lang.localeDictionary["flash:1382952379793"];
		}
	}

	private bool NeedTimer()
	{
		if (sid == "3")
		{
			return false;
		}
		return true;
	}

	public void OnClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		System.Collections.Hashtable options = new System.Collections.Hashtable
		{
			{
				"promoId",
				sid
			},
			{ "type", actType }
		};
		options.Add("section", SuperBank.BankTabsList.Special);
		WindowManager.instance.AddWindowToQueue(WindowUtility.superBankWindow, WindowPriority.Normal, options);
	}

	private IEnumerator Tick()
	{
        while (leftTime > 0)
		{
			if (needShowTime)
			{
				// The timeToString flag selects between the full time format and the day format.
				label.text = (timeToString ? TimeConverter.timeToString(leftTime) : TimeConverter.timeToDays(leftTime));
			}
			leftTime--;
			yield return new WaitForSeconds(1f);
		}
		// Reached only once the countdown hits zero, so an expired entry removes itself from the
		// scroll.
		TopPanelBridge.UIPanel.GetSalesPresenter().DeleteSaleScrollItem(this);
	}

    private void OnPress(bool isDown)
    {
        if (!InterfaceManager.instance.isHide)
        {
            App.instance.EnableDisableCamera(isDown, false, false);
        }
    }

    /// <summary>
    /// Follows corrected server time. If the offer is no longer in _offers, leftTime keeps its
    /// value.
    /// </summary>
    private void RefreshTime()
	{
		ActionData promo = SalesManager.Instance.GetPromo(sid);
		int duration = (int)promo.duration;
		if (SalesManager.Instance._offers.ContainsKey(sid + "_" + actType))
		{
			leftTime = SalesManager.Instance._offers[sid + "_" + actType].startTime + TimeExtensions.TimeExtensions.HoursToSeconds(duration) - UnixTime.instance.GetNowTime();
		}
	}

	private void OnEnable()
	{
		// The handler is attached only while enabled. OnDisable detaches it so that a disabled or
		// destroyed item is not refreshed.
		UnixTime.OnServerTimeSync += RefreshTime;
	}

	private void OnDisable()
	{
		UnixTime.OnServerTimeSync -= RefreshTime;
	}
}
