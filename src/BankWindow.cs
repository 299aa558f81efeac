/*
 * Builds and runs the bank store. Start fills a real-money grid, a coins grid and a fixed number
 * of set offers from BankItemDataModel. OpenWindow picks the tab from the "currency" parameter and
 * then checks for a bonus period: first a level bonus lasting Duration hours from a saved start
 * time, else a date range for users up to CLevel. An active period shows a timer driven by
 * UpdateTimer, which closes the window at zero. RefreshTime corrects that timer on server time
 * sync until HideSection unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[IAP]
public class BankWindow : Window, SuperBank.IBankSection
{
    public GameObject bankItem;
    public GameObject realsGrid;
    public GameObject coinsGrid;
    public Transform reals;
    public Transform coins;
    public UIButton RealTab, CoinTab;
    public UISprite RealTabSprite, CoinTabSprite;
    public Transform RealTabIcon, CoinTabIcon;

    public GameObject annuityButton;

    /// <summary>
    /// Raised on tab switches with true for the real-money tab and false for the coins tab.
    /// </summary>
    public static event Action<bool> OnFocusUpdate;

    /// <summary>
    /// Static, so the bonus state is shared by every instance and outlives this window.
    /// </summary>
    public static bool showBonus = false;
    public GameObject timer;
    public UILabel timerLabel;
    public UILabel timerTitle;
    /// <summary>
    /// Seconds remaining and the absolute end time they are derived from.
    /// </summary>
    int leftTime;
    int endTime;

    [Header("Sets")]
    public Transform setsGrid;
    public GameObject setsItem;
    public Sprite[] setsIcons;
    public const int SETS_COUNT = 2;

    private bool firstTime = true;

    public event Action<int, int> OnScroll;
    static Func<GameDataModel.BankItemData, int> sidSelector;

    // Use this for initialization
    void Start() 
    {
        GameDataModel.BankItemDataModel bankItemData = GameData.GetModel<GameDataModel.BankItemDataModel>();
        List<GameDataModel.BankItemData> setsData = new List<GameDataModel.BankItemData>();
        foreach (GameDataModel.BankItemData item in bankItemData._BankItemData)
        {
            if (item.Type.Equals("Sets"))
            {
                setsData.Add(item); continue;
            }

            // Every type other than Sets and Reals lands in the coins grid.
            GameObject grid = item.Type.Equals("Reals") ? realsGrid : coinsGrid;
            var newBankItem1 = NGUITools.AddChild(grid, bankItem);
            var bankItemInst1 = newBankItem1.GetComponent<BankItem>();
            bankItemInst1.Initialize(item);
        }

        coinsGrid.GetComponent<UIGrid>().Reposition();
        realsGrid.GetComponent<UIGrid>().Reposition();

        setsData = setsData.OrderBy(x => x.Sid).ToList(); // нужно чтобы наборы были по порядку как в админке
        // With fewer than SETS_COUNT sets the method logs and skips the sets strip; the grids
        // above are already built by then.
        if (setsData.Count < SETS_COUNT)
        {
            Debug.LogError("You need enable \"Sets\" in admin storage");
            return;
        }
        for (int i = 0; i < SETS_COUNT; i++)
        {
            GameObject item = Instantiate(setsItem, setsGrid);
            BankItem bankItem = item.GetComponent<BankItem>();
            item.name = "item_" + (i+1);
            // Each set takes two icons in a row: set 0 uses icons 0 and 1, and set 1 uses 2 and 3,
            // so setsIcons needs 2 * SETS_COUNT entries.
            bankItem.sprite.sprite2D = setsIcons[i * 2];
            bankItem.sprite2.sprite2D = setsIcons[i * 2 + 1];
            bankItem.Initialize(setsData[i]);
        }
    }

    void OnEnable()
    {
        // Rewinds and replays the annuity button tween each time the window is enabled.
        TweenPosition tp = annuityButton.GetComponent<TweenPosition>();
        tp.ResetToBeginning();
        tp.PlayForward();
    }

    public void TabCoinClick()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");

        NGUITools.SetActive(realsGrid, false);
        NGUITools.SetActive(coinsGrid, true);

        // The shown tab's button is disabled and its sprite scaled to 1.1 so it reads as selected.
        CoinTab.isEnabled = false;
        RealTab.isEnabled = true;

        CoinTabSprite.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
        RealTabSprite.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        if (OnFocusUpdate != null)
            OnFocusUpdate(false);
        SetLocales();
    }

    public void TabRealClick()
    {
        SoundManager.Instance.PlaySingle("ArrowClick");

        NGUITools.SetActive(realsGrid, true);
        NGUITools.SetActive(coinsGrid, false);

        CoinTab.isEnabled = true;
        RealTab.isEnabled = false;

        CoinTabSprite.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        RealTabSprite.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1f);

        if (OnFocusUpdate != null)
            OnFocusUpdate(true);
        SetLocales();
    }

    public void OnAnnuityClick()
    {
        CloseWindow();
        WindowManager.instance.AddWindowToQueue(WindowUtility.annuityWindow);
    }

    void OpenBank(String currency)
    {
        // Only the exact string Coins opens the coins tab; any other value, including a missing
        // one, opens the real-money tab.
        if (currency == "Coins")
        {
            TabCoinClick();
        } else
        {
            TabRealClick();
        }
        CheckBonuseLevels();
        SetLocales();
    }

    public override void RefreshTime()
    {
        base.RefreshTime();
        // Recomputed from the absolute end time so the per-second countdown follows server time.
        leftTime = endTime - UnixTime.instance.GetNowTime();
    }
    
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        OpenBank((string)contentParams["currency"]);
        UnixTime.OnServerTimeSync += RefreshTime;
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        HideSection();
    }

    public void HideSection()
    {
        StopCoroutine("UpdateTimer");
        ClearObjects();
        UnixTime.OnServerTimeSync -= RefreshTime;
    }

    public bool IsThinDown { get { return true; } }

    void CheckBonuseLevels()
    {
        GameDataModel.MoneyData md = GameData.GetModel<GameDataModel.MoneyDataModels>().GetMoney("Android");
        int duration = md.Duration;
        int now = UnixTime.instance.GetNowTime();
        bool enabled = md.Enabled;
        // The stored value must be a boxed int for this cast to succeed.
        int timeWhenLevelsBegins = (int)SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.TimeWhenBonusLevelTake);
        bool buyModel = false;

        //Чекаем бонусы уровней
        endTime = timeWhenLevelsBegins + (duration * 3600); // Thу duration is in hours. But timestamp is in seconds

        // Example: a start of 1000 and a Duration of 2 give endTime 1000 + 7200 = 8200. The timer
        // shows while the bonus is enabled and now is below that.
        if (enabled && now < endTime)
        {
            buyModel = true;
            leftTime = endTime - UnixTime.instance.GetNowTime();
        }

        // Если не активны бонусы уровней, значит либо их время еще не наступило, либо следующие
        if (buyModel)
        {
            NGUITools.SetActive(timer, true);
            StartCoroutine(UpdateTimer());
            showBonus = true;
        } else
        {            
            NGUITools.SetActive(timer, false);
            showBonus = false;
            CheckBonuseTime();
        }
    }

    void CheckBonuseTime()
    {
        GameDataModel.MoneyData md = GameData.GetModel<GameDataModel.MoneyDataModels>().GetMoney("Android");
        int cLevel = md.CLevel;
        // The date-range bonus applies only to users whose level is at most CLevel. For other
        // users the timer stays hidden, as CheckBonuseLevels left it.
        if (cLevel < User.instance.userLevel) return;

        int date_from = md.DateFrom;
        int date_to = md.DateTo;
        int now = UnixTime.instance.GetNowTime();

        // Both bounds are exclusive, so no bonus shows at exactly DateFrom or DateTo.
        if ((now > date_from) && (now < date_to))
        {
            endTime = date_to;
            leftTime = endTime - UnixTime.instance.GetNowTime();
            NGUITools.SetActive(timer, true);
            StartCoroutine(UpdateTimer());
            showBonus = true;
        } else
        {
            NGUITools.SetActive(timer, false);
            showBonus = false;
        }
    }

    void SetLocales()
    {
        timerTitle.text = Lang.localeDictionary["flash:1505140319223"];
    }

    IEnumerator UpdateTimer()
    {
        // Counts down locally once a second. When leftTime reaches zero, or starts at or below
        // zero, the bonus flag is cleared, the timer hidden and the window closed.
        while (leftTime > 0)
        {
            leftTime--;
            timerLabel.text = TimeConverter.timeToString(leftTime);
            yield return new WaitForSeconds(1f);
        }

        showBonus = false;

        NGUITools.SetActive(timer, false);

        CloseWindow();
    }
}
