using System;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Subscription offers ("annuities") and the spending bar. A bought offer pays its bonus at once
/// and a daily bonus once a day until its days run out; every gem spent fills the bar, whose
/// borders give rewards. The state is kept in the PlayerPrefs key "Annuity".
/// </summary>
public class AnnuityManager : MonoBehaviour
{
    private const string PREFS_KEY = "Annuity";
    private const int SECONDS_IN_DAY = 86400;

    private static AnnuityManager _instance;

    private AnnuityState state;

    /// <summary>
    /// Finds the scene instance or creates a bare GameObject with one, so this never returns null.
    /// </summary>
    public static AnnuityManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AnnuityManager>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("AnnuityManager").AddComponent<AnnuityManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Active offers by id, with their times measured at answerTime.
    /// </summary>
    public Dictionary<int, ActiveAnnuity> activeActions = new Dictionary<int, ActiveAnnuity>();

    public event EventHandler GetActiveActionsEvent;

    /// <summary>
    /// True once the active offers have been read.
    /// </summary>
    public bool IsReady { get; private set; }

    private void Awake()
    {
        _instance = this;
        LoadState();
        Stock.OnHardSpendWithCount += OnHardSpend;
    }

    private void Start()
    {
        GetActiveActions();
    }

    private void OnDestroy()
    {
        Stock.OnHardSpendWithCount -= OnHardSpend;
    }

    #region Offers

    public AnnuityData GetActualLeft()
    {
        return GetActual(AnnuityPos.Left);
    }

    public AnnuityData GetActualRight()
    {
        return GetActual(AnnuityPos.Right);
    }

    public AnnuityData GetActual(AnnuityPos pos)
    {
        var model = GameData.GetModel<AnnuityDataModel>();
        return pos == AnnuityPos.Left ? model.GetLeft() : model.GetRight();
    }

    /// <summary>
    /// An Active discount applies to prolonging a running offer, a Passive one to buying it anew,
    /// Any to both.
    /// </summary>
    public bool HaveDiscount(AnnuityPos pos)
    {
        AnnuityData data = GetActual(pos);
        if (data == null || !data.discountActive || data.discount <= 0)
        {
            return false;
        }

        switch (data.discountType)
        {
            case AnnuityDiscountType.Any:
                return true;
            case AnnuityDiscountType.Active:
                return data.IsAcitve;
            case AnnuityDiscountType.Passive:
                return !data.IsAcitve;
            default:
                return false;
        }
    }

    public float PriceRatio(AnnuityPos pos)
    {
        if (!HaveDiscount(pos))
        {
            return 1f;
        }
        return (100f - GetActual(pos).discount) / 100f;
    }

    public bool CanProlongation(AnnuityPos pos)
    {
        return GetActual(pos) != null;
    }

    /// <summary>
    /// Takes the price in gems and grants the bonus; buying a running offer adds its days to it.
    /// </summary>
    public void Buy(int id)
    {
        AnnuityData data = GameData.GetModel<AnnuityDataModel>().GetById(id);
        if (data == null)
        {
            return;
        }

        int price = Mathf.CeilToInt(data.price * PriceRatio(data.position));
        StatData statData = new StatData() { StatType = StatisticType.actions, Controller = "annuity", Action = "buy" };
        if (!Stock.instance.Take(Stock.GEMS, price, statData))
        {
            return;
        }

        Stock.instance.AddAll(ToDictionary(data.bonus));

        int now = UnixTime.instance.GetNowTime();
        SavedAnnuity saved = state.annuities.FirstOrDefault(a => a.id == id && a.endTime > now);
        if (saved != null)
        {
            saved.endTime += data.days * SECONDS_IN_DAY;
        }
        else
        {
            state.annuities.RemoveAll(a => a.id == id);
            state.annuities.Add(new SavedAnnuity { id = id, endTime = now + data.days * SECONDS_IN_DAY, nextRewardTime = now });
        }

        SaveState();
        GetActiveActions();
    }

    /// <summary>
    /// Rebuilds the active offers from the saved ones, dropping those whose days are over.
    /// </summary>
    public void GetActiveActions()
    {
        int now = UnixTime.instance.GetNowTime();
        state.annuities.RemoveAll(a => a.endTime <= now);

        activeActions = new Dictionary<int, ActiveAnnuity>();
        List<AnnuityData> offers = GameData.GetModel<AnnuityDataModel>().GetList() ?? new List<AnnuityData>();
        foreach (SavedAnnuity saved in state.annuities)
        {
            AnnuityData data = offers.FirstOrDefault(a => a.id == saved.id);
            if (data == null)
            {
                continue;
            }
            activeActions[saved.id] = new ActiveAnnuity
            {
                id = saved.id,
                position = data.position,
                answerTime = now,
                timeLeft = saved.endTime - now,
                canTake = saved.nextRewardTime <= now,
                nextDay = saved.nextRewardTime - now
            };
        }

        SaveState();
        IsReady = true;
        if (GetActiveActionsEvent != null)
        {
            GetActiveActionsEvent(this, EventArgs.Empty);
        }
    }

    public void TimeToTake(int id)
    {
        if (activeActions.ContainsKey(id))
        {
            activeActions[id].canTake = true;
        }
    }

    public bool CanGetReward(int id)
    {
        return activeActions.ContainsKey(id) && activeActions[id].canTake;
    }

    /// <summary>
    /// Grants the daily bonus; the next one comes a day later.
    /// </summary>
    public void GetDailyReward(int id)
    {
        if (!CanGetReward(id))
        {
            return;
        }

        AnnuityData data = GameData.GetModel<AnnuityDataModel>().GetById(id);
        Stock.instance.AddAll(ToDictionary(data.dailyBonus));

        int now = UnixTime.instance.GetNowTime();
        SavedAnnuity saved = state.annuities.First(a => a.id == id);
        saved.nextRewardTime = now + SECONDS_IN_DAY;

        ActiveAnnuity active = activeActions[id];
        active.canTake = false;
        active.nextDay = saved.nextRewardTime - active.answerTime;
        SaveState();
    }

    #endregion

    #region Pay bar

    /// <summary>
    /// The bar in play is the first one, by order, whose rewards are not all taken; after the last
    /// bar the last one stays.
    /// </summary>
    public PayBarInfo GetActualBar()
    {
        List<PayBarData> bars = GameData.GetModel<PayBarModel>().GetList().OrderBy(b => b.order).ToList();
        PayBarData bar = bars.FirstOrDefault(b => b.id == state.barId) ?? bars.First();
        if (state.barId != bar.id)
        {
            state.barId = bar.id;
            state.payed = 0;
            state.taken = 0;
        }

        int rewards = bar.borders.Count(border => border.payed <= state.payed);
        return new PayBarInfo { bar = bar, rewards = rewards, taken = state.taken };
    }

    public float GetBarRatio()
    {
        PayBarData bar = GetActualBar().bar;
        int full = bar.borders.Count > 0 ? bar.borders.Max(border => border.payed) : 0;
        if (full <= 0)
        {
            return 0f;
        }
        return Mathf.Clamp01((float) state.payed / full);
    }

    /// <summary>
    /// Returns the rewards of the next earned border and marks it taken; the caller grants them.
    /// Once every border is taken the next bar by order starts empty.
    /// </summary>
    public Dictionary<int, int> TakePayBarReward()
    {
        PayBarInfo info = GetActualBar();
        if (info.taken >= info.rewards)
        {
            return new Dictionary<int, int>();
        }

        Dictionary<int, int> reward = ToDictionary(info.bar.borders[info.taken].rewards);
        state.taken++;

        if (state.taken >= info.bar.borders.Count)
        {
            List<PayBarData> bars = GameData.GetModel<PayBarModel>().GetList().OrderBy(b => b.order).ToList();
            int index = bars.IndexOf(info.bar);
            if (index + 1 < bars.Count)
            {
                state.barId = bars[index + 1].id;
                state.payed = 0;
                state.taken = 0;
            }
        }

        SaveState();
        return reward;
    }

    private void OnHardSpend(int count)
    {
        state.payed += count;
        SaveState();
    }

    #endregion

    #region Save

    private void LoadState()
    {
        state = null;
        string saved = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
        if (!string.IsNullOrEmpty(saved))
        {
            try
            {
                state = JsonConvert.DeserializeObject<AnnuityState>(saved);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Annuity save is broken. " + e.Message);
            }
        }
        if (state == null)
        {
            state = new AnnuityState();
        }
    }

    private void SaveState()
    {
        PlayerPrefs.SetString(PREFS_KEY, JsonConvert.SerializeObject(state));
    }

    #endregion

    private static Dictionary<int, int> ToDictionary(DictInt_Int items)
    {
        var result = new Dictionary<int, int>();
        if (items == null)
        {
            return result;
        }
        foreach (int sid in items.Keys)
        {
            result.Add(sid, items[sid]);
        }
        return result;
    }

    public class ActiveAnnuity
    {
        public int id;
        public AnnuityPos position;
        /// <summary>
        /// Time at which timeLeft and nextDay were measured.
        /// </summary>
        public int answerTime;
        public int timeLeft;
        public bool canTake;
        /// <summary>
        /// Seconds after answerTime when the next daily bonus can be taken.
        /// </summary>
        public int nextDay;
    }

    public class PayBarInfo
    {
        public PayBarData bar;
        /// <summary>
        /// Borders reached by the gems spent.
        /// </summary>
        public int rewards;
        public int taken;
    }

    private class AnnuityState
    {
        public List<SavedAnnuity> annuities = new List<SavedAnnuity>();
        public int barId;
        public int payed;
        public int taken;
    }

    private class SavedAnnuity
    {
        public int id;
        public int endTime;
        public int nextRewardTime;
    }
}
