/*
 * One row in the save-sync window, showing a save's name, level, gems, coins and date and letting
 * the player pick it. Initialization fills the labels and colours the button by whether the save's
 * version is valid. Choose then either records this row's device id in GameSyncWindow and moves
 * the highlight here, or queues a message window. Start wires the tooltips and looks up the window
 * that Choose and MakeShine rely on.
 */
using System.Collections;
using UnityEngine;

public class SyncItem : MonoBehaviour
{
    public UILabel name;
    public UILabel level;
    public UILabel gemsCount;
    public UILabel coinsCount;
    public UILabel buttonLabel;
    public GameObject shine;
    public UILabel timeLabel;

    public UISprite buttonBack;

    public UISprite back;
    public ClickTipOnCollider gemsTip;
    public ClickTipOnCollider coinsTip;
    public ClickTipOnCollider expTip;

    private string deviceId;
    private bool isValidVersion;
    private GameSyncWindow gameSyncWindow;

    private void Start()
    {
        gameSyncWindow = WindowManager.instance.GetWindow(WindowUtility.gameSyncWindow) as GameSyncWindow;
        timeLabel.GetComponent<ClickTipOnCollider>().InitializationPhoto(gameSyncWindow.gameObject,"Date");
        gemsTip.Initialization(gemsCount.gameObject,(int)SpecialItemType.Gems,false,false);
        coinsTip.Initialization(coinsCount.gameObject,(int)SpecialItemType.Coins, false, false);
        expTip.Initialization(level.gameObject,(int) SpecialItemType.Exp,false,false);
    }

    public void Initialization(int level, int exp, int coinsCount, int gemsCount, string name, int time,
        string deviceId, bool validVersion)
    {
        buttonLabel.text = Lang.localeDictionary["flash:1382952379978"];

        this.name.text = name;
        this.level.text = level.ToString();
        this.gemsCount.text = gemsCount.ToString();
        this.coinsCount.text = coinsCount.ToString();
        isValidVersion = validVersion;
        timeLabel.text = time.ToString();
        this.deviceId = deviceId;
        // A time of 0 shows a localized placeholder. Otherwise the Unix time is shown as
        // year/month/day without zero padding.
        if (time == 0)
        {
            back.spriteName = "PaperBacking";
            timeLabel.text = Lang.localeDictionary["flash:1482919009899"];  
        }
        else
        {
            back.spriteName = "PaperBacking";
            var date = UnixTime.instance.DateTimeFromUnixTime(time);
            timeLabel.text = date.Year + "/" + date.Month + "/" + date.Day;
        }
        SetItemValidOrNot();
    }

    /// <summary>
    /// Valid saves get the yellow button sprite and invalid ones the gray one, with a matching
    /// label outline colour. The UIButton's normal sprite is set too so its state changes keep that
    /// look.
    /// </summary>
    void SetItemValidOrNot()
    {
        if (isValidVersion)
        {
            buttonBack.spriteName = "YellowBttn64";
            buttonBack.GetComponentInParent<UIButton>().normalSprite = "YellowBttn64";
            buttonLabel.effectColor = new Color32(159, 99, 0, 255);
        }
        else
        {
            buttonBack.spriteName = "GrayBttn64";
            buttonBack.GetComponentInParent<UIButton>().normalSprite = "GrayBttn64";
            buttonLabel.effectColor = new Color32(135, 135, 135, 255);
        }
    }

    public void Choose()
    {
        SoundManager.Instance.PlaySingle("Click");
        if (isValidVersion)
        {
            gameSyncWindow.choosedItemId = deviceId;
            MakeShine();
        }
        else
        {
            var h = new Hashtable();

            h.Add("title", Lang.localeDictionary["flash:1382952379725"]);
            h.Add("message", Lang.localeDictionary["flash:1478012605529"]);
            h.Add("incomeSprite", string.Empty);

            WindowManager.instance.AddWindowToQueue(WindowUtility.simpleWindow, WindowPriority.Normal, h);
        }
    }

    /// <summary>
    /// Turns off the shine on every SyncItem under the window's grid, this one included, then
    /// lights this one, so only the last chosen row is highlighted.
    /// </summary>
    void MakeShine()
    {
        var items = gameSyncWindow.grid.GetComponentsInChildren<SyncItem>();
        foreach (var item in items)
        {
            NGUITools.SetActive(item.shine, false);
        }
        NGUITools.SetActive(shine, true);
    }
}
