/*
 * Loads sale definitions and decides which offers are live. LoadGameData reads the bundled actions
 * JSON, then waits for the server action list and merges it in. It then parses typed action and
 * bigsale data, restores saved action state, and calls UpdateOffers. UpdateOffers filters each
 * entry of the "actions" and "bigsale" sections, decides by action type whether it shows, and
 * records or removes it in the archive and _offers. It then hands _offers to the sales presenter,
 * while the buy methods refresh offers and raise static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameDataModel;
using LitJson;
using UnityEngine;

/// <summary>
/// Saved state of one offer: its id, section name, start time in the seconds used by
/// UnixTime.GetNowTime, and whether it was bought.
/// </summary>
public class SalesItem
{
	public string sid;

	public string type;

	public int startTime;

	public bool buyed;

	public SalesItem(string sid, int startTime, bool buyed, string type)
	{
		this.sid = sid;
		this.type = type;
		this.startTime = startTime;
		this.buyed = buyed;
	}
}

public class SalesManager : MonoBehaviour, IStartManager
{
    /// <summary>
    /// Each event starts with an empty handler, so raising it with no subscribers does nothing.
    /// </summary>
    public static event Action ActionBuyed = delegate { };
    public static event Action BigsaleBuyed = delegate { };
    public static event Action GemsBuyed = delegate { };
    public static event Action CoinsBuyed = delegate { };
	
	private static SalesManager _instance;

	/// <summary>
	/// Holds the offers currently shown, keyed by id + "_" + section name, such as "12_actions".
	/// The archives below are keyed by the bare id.
	/// </summary>
	public readonly Dictionary<string, SalesItem> _offers = new Dictionary<string, SalesItem>();

	public readonly Dictionary<string, SalesItem> _actionsArchive = new Dictionary<string, SalesItem>();

	public readonly Dictionary<string, SalesItem> _bigsaleArchive = new Dictionary<string, SalesItem>();

	/// <summary>
	/// TryAddAction adds every shown entry of the actions section here, and this class never
	/// removes them.
	/// </summary>
	public readonly Dictionary<string, SalesItem> actionsPromo = new Dictionary<string, SalesItem>();

	public readonly Dictionary<string, SalesItem> actionsUnique = new Dictionary<string, SalesItem>();

	public readonly Dictionary<string, SalesItem> actionsPremium = new Dictionary<string, SalesItem>();

	public List<string> sidsForBuildingActions;

	private const string actionsJsonpath = "dataJSON/actions_json";

	private JsonData _data;

	private JsonData _actions;

	private string CurrentSocialNetwork;

	private JsonData actionsJsonData;

	private static ActionData[] _salesData;

	private static BigsaleData[] _bigsaleData;
	
	/// <summary>
	/// Finds the scene's SalesManager on first access and caches it. It returns null while none
	/// exists and searches again on the next access.
	/// </summary>
	public static SalesManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<SalesManager>();
			}
			return _instance;
		}
	}

	public JsonData ActionsJsonData
	{
		get
		{
			return actionsJsonData;
		}
		set
		{
			actionsJsonData = value;
		}
	}

	public void LoadGameData()
	{
		// This platform key is matched against each sale's price keys and social field in
		// HaveSocialPrice.
		CurrentSocialNetwork = "Android";
		ReadJson();
		Debug.Log(this);
		StartCoroutine(GetActionsFromServer());
	}

	private IEnumerator GetActionsFromServer()
	{
		ActionsFromServer.TryLoadActions(UpdateNewsManager.instance.MaxTime, UpdateNewsManager.instance.UpdateId);
		while (!ActionsFromServer.IsReady)
		{
			yield return null;
		}
		// The server actions must be merged into actionsJsonData before parsing and before
		// UpdateOffers reads it.
		ActionsFromServer.GetActualActions(actionsJsonData);
		LoadActionsFromJson();
		LoadPromo();
		UpdateOffers();
	}

	private void LoadActionsFromJson()
	{
		GenerateActionsData();
		GenerateBigsaleData();
	}

	private void ReadJson()
	{
		TextAsset textAsset = (TextAsset)Resources.Load(actionsJsonpath, typeof(TextAsset));
		actionsJsonData = JsonMapper.ToObject(textAsset.text);
	}

	/// <summary>
	/// Only entries of the actions section whose type field is not "0" take their configured time
	/// field. All others keep defaultStartTime. A missing key or unparsable time inside the try
	/// returns 0.
	/// </summary>
	private int CalculateStartTime(string type, string sid, int defaultStartTime)
	{
		JsonData typeData = actionsJsonData[type];
		int result = defaultStartTime;
		if (type != "actions")
		{
			return result;
		}
		try
		{
			string actionType = typeData[sid]["type"].ToString();
			if (actionType == "0")
			{
				return result;
			}
			string value = typeData[sid]["time"].ToString();
			result = int.Parse(value);
			return result;
		}
		catch
		{
			return 0;
		}
	}

	/// <summary>
	/// Restores saved offers into archive and skips ids no longer present in dataApp. When an id
	/// appears twice, the first record wins. Premium entries keep their saved startTime, other
	/// types go through CalculateStartTime, and a missing startTime counts as 0. The "buyed" field
	/// must parse as a bool.
	/// </summary>
	private void ReadSale(JsonData dataSave, JsonData dataApp, IDictionary<string, SalesItem> archive)
	{
		// Returns on a null save or an empty app section. dataApp itself must not be null, since
		// its Count is read.
		if (dataSave == null || dataApp.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < dataSave.Count; i++)
		{
			JsonData saveItem = dataSave[i];
			string type = saveItem["type"].ToString();
			string sid = saveItem["sid"].ToString();
			if (!dataApp.Keys.Contains(sid))
			{
				continue;
			}
			int defaultStartTime = 0;
			if (saveItem.Keys.Contains("startTime"))
			{
				defaultStartTime = int.Parse(saveItem["startTime"].ToString());
			}
			int startTime = defaultStartTime;
			if (StringToActionType(dataApp[sid]["type"].ToString()) != ActionType.Premium)
			{
				startTime = CalculateStartTime(type, sid, defaultStartTime);
			}
			SalesItem item = new SalesItem(sid, startTime, bool.Parse(saveItem["buyed"].ToString()), type);
			if (!archive.ContainsKey(sid))
			{
				archive.Add(sid, item);
			}
		}
	}

	/// <summary>
	/// Only the actions section is restored from the user save's newActions, so _bigsaleArchive is
	/// not filled here.
	/// </summary>
	private void LoadPromo()
	{
		_actions = actionsJsonData["actions"];
		if (SceneGameData.instance.userJsonFile.Keys.Contains("newActions"))
		{
			JsonData dataSave = SceneGameData.instance.userJsonFile["newActions"];
			ReadSale(dataSave, _actions, _actionsArchive);
		}
	}

	/// <summary>
	/// Does nothing in a friend's world. An exception from either section is logged, and the
	/// presenter update is then skipped.
	/// </summary>
	public void UpdateOffers()
	{
		if (WorldManager.instance.IsFriendWorld)
		{
			return;
		}
		try
		{
			UpdatePromo("actions", _actionsArchive);
			UpdatePromo("bigsale", _bigsaleArchive);
            TopPanelBridge.UIPanel.GetSalesPresenter().UpdateSalesScroll(_offers);
        }
		catch (Exception ex)
		{
			Debug.LogError("Error:\n" + ex.Message + "\n\n" + ex.StackTrace + "\n\n");
		}
	}

	private void UpdatePromo(string type, IDictionary<string, SalesItem> promoArchive)
	{
		_data = actionsJsonData[type];
		if (_data.Count <= 0)
		{
			return;
		}
		bool forceShow = false;
		foreach (string key in _data.Keys)
		{
			JsonData data = _data[key];
			SalesItem salesItem = (promoArchive.ContainsKey(key) ? promoArchive[key] : null);
			if (NeedSkipAction(salesItem, data, CurrentSocialNetwork, type))
			{
				// Skipped entries are left as they are in the archive and in _offers.
				continue;
			}
			int? questUnlock = GetUnlockData(data, "quest");
			int? levelUnlock = GetUnlockData(data, "level");
			ActionType actionType = GetActionType(data, type);
			int actionDuration = GetActionDuration(data);
			int nowTime = UnixTime.instance.GetNowTime();
			// Non-actions sections and Unique or Cross actions use the entry's time field. Promo
			// and Premium actions use now, so their window starts when first shown.
			int startTime = ((!(type == "actions") || actionType == ActionType.Unique || actionType == ActionType.Cross) ? int.Parse(data["time"].ToString()) : nowTime);
			bool needShow = false;
			switch (actionType)
			{
			case ActionType.Promo:
			case ActionType.Premium:
			{
				bool questOpened = questUnlock.HasValue && QuestManager.instance.openQuests.ContainsKey(questUnlock.Value);
				bool levelReached = levelUnlock.HasValue && User.instance.userLevel >= levelUnlock.Value;
				// Promo and Premium stay shown while the archived start plus duration is still
				// ahead of now. Otherwise the unlocks that are set must be met: level only, quest
				// only, or both. For example, a level unlock of 10 with no quest and a user level
				// of 12 shows the entry; with neither unlock set it stays hidden.
				bool stillActive = promoArchive.ContainsKey(key) && promoArchive[key].startTime + actionDuration > nowTime;
				if (stillActive || (!questUnlock.HasValue && levelReached) || (!levelUnlock.HasValue && questOpened) || (levelReached && questOpened) || forceShow)
				{
					needShow = true;
				}
				break;
			}
			case ActionType.Unique:
			case ActionType.Cross:
			case ActionType.Bigsale:
			case ActionType.Sales:
			case ActionType.Bulks:
				// The other types show only within [startTime, startTime + duration) and need a
				// level unlock the user has reached. Without a level unlock they never show unless
				// forceShow is set.
				if (startTime <= nowTime && startTime + actionDuration > nowTime && levelUnlock.HasValue && User.instance.userLevel >= levelUnlock.GetValueOrDefault() || forceShow)
				{
					needShow = true;
				}
				break;
			}
			if (needShow)
			{
				TryAddAction(promoArchive, salesItem, key, startTime, type);
			}
			else
			{
				// Entries that fail the show test are dropped from both the archive and _offers.
				RemoveAction(promoArchive, key, type);
			}
		}
	}

	/// <summary>
	/// New entries are archived with the computed start time. An archived actions entry is not
	/// re-added when its old window ended before the new start time, except for id "76". For
	/// example, a start of 1000 with 3600 gives 4600, which is below a new start of 5000. An
	/// archived entry of another section is not added when "enabled" is present and not 1.
	/// </summary>
	private void TryAddAction(IDictionary<string, SalesItem> promoArchive, SalesItem salesItem, string actionId, int startTime, string type)
	{
		JsonData jsonData = actionsJsonData[type][actionId];
		int actionDuration = GetActionDuration(jsonData);
		if (salesItem == null)
		{
			salesItem = AddToPromoArchive(promoArchive, actionId, startTime, type);
		}
		else if (type == "actions")
		{
			// The uint casts read the stored ints as unsigned, so a negative start time compares
			// as a value above 2^31.
			if ((long)(uint)promoArchive[actionId].startTime + actionDuration < (long)(uint)startTime && actionId != "76")
			{
				return;
			}
		}
		else if (jsonData.Keys.Contains("enabled") && int.Parse(jsonData["enabled"].ToString()) != 1)
		{
			return;
		}
		if (type == "actions" && !actionsPromo.ContainsKey(actionId))
		{
			actionsPromo.Add(actionId, salesItem);
		}
		AddToOffers(salesItem, actionId, type);
	}

	/// <summary>
	/// Removing the id from the archive also discards its saved buyed flag and start time.
	/// </summary>
	private void RemoveAction(IDictionary<string, SalesItem> promoArchive, string actionId, string type)
	{
		if (promoArchive.ContainsKey(actionId))
		{
			promoArchive.Remove(actionId);
		}
		if (_offers.ContainsKey(actionId + "_" + type))
		{
			_offers.Remove(actionId + "_" + type);
		}
	}

	private static SalesItem AddToPromoArchive(IDictionary<string, SalesItem> promoArchive, string actionId, int startTime, string type)
	{
		SalesItem salesItem = new SalesItem(actionId, startTime, false, type);
		promoArchive.Add(actionId, salesItem);
		return salesItem;
	}

	/// <summary>
	/// Only the first insertion of a key checks the aggressive flag, so the action window opens at
	/// most once while the key stays in _offers.
	/// </summary>
	private void AddToOffers(SalesItem salesItem, string actionId, string type)
	{
		if (!_offers.ContainsKey(actionId + "_" + type))
		{
			_offers.Add(actionId + "_" + type, salesItem);
			CheckAgressiveAction(actionId, type);
		}
	}

	/// <summary>
	/// Opens the action window immediately when the entry's "aggressive" field is "1" and a window
	/// helper exists.
	/// </summary>
	private void CheckAgressiveAction(string actionId, string openActionType)
	{
		JsonData actionData = actionsJsonData[openActionType];
		if (!actionData.Keys.Contains(actionId))
		{
			return;
		}
		string actionText = actionData[actionId].ToString();
		if (string.IsNullOrEmpty(actionText))
		{
			return;
		}
		JsonData action = actionData[actionId];
		if (action.Keys.Contains("aggressive"))
		{
			string aggressive = action["aggressive"].ToString();
			if (!string.IsNullOrEmpty(aggressive) && aggressive == "1" && WindowManager.instance.helper != null && !string.IsNullOrEmpty(actionId))
			{
				WindowManager.instance.helper.OpenActionWindow(actionId);
			}
		}
	}

	/// <summary>
	/// Returns null when the entry has no unlock object or the requested field is empty. Otherwise
	/// the field must parse as an int.
	/// </summary>
	private static int? GetUnlockData(JsonData saleData, string type)
	{
		if (!saleData.Keys.Contains("unlock"))
		{
			return null;
		}
		int? result;
		result = null;
		if (!string.IsNullOrEmpty(saleData["unlock"][type].ToString()))
		{
			result = int.Parse(saleData["unlock"][type].ToString());
		}
		return result;
	}

	/// <summary>
	/// Only the actions section carries a per-entry type. Each other section maps to a fixed type,
	/// and unknown section names fall back to Promo.
	/// </summary>
	private ActionType GetActionType(JsonData saleData, string type)
	{
		ActionType result;
		switch (type)
		{
		case "actions":
			result = StringToActionType(saleData["type"].ToString());
			break;
		case "bigsale":
			result = ActionType.Bigsale;
			break;
		case "sales":
			result = ActionType.Sales;
			break;
		case "bulks":
			result = ActionType.Bulks;
			break;
		default:
			result = ActionType.Promo;
			break;
		}
		return result;
	}

	/// <summary>
	/// Converts the hours field to seconds, where a non-positive result becomes int.MaxValue. For
	/// example, 24 gives 86400 and 0 gives int.MaxValue. uint.Parse rejects negative or non-numeric
	/// text.
	/// </summary>
	private static int GetActionDuration(JsonData saleData)
	{
		uint hours = uint.Parse(saleData["duration"].ToString());
		int result = ((TimeExtensions.TimeExtensions.HoursToSeconds((int)hours) > 0) ? TimeExtensions.TimeExtensions.HoursToSeconds((int)hours) : int.MaxValue);
		return result;
	}

	/// <summary>
	/// The string holds the enum's numeric value. Empty input logs an error and returns Promo,
	/// while non-numeric input throws from int.Parse.
	/// </summary>
	public ActionType StringToActionType(string actionType)
	{
		if (string.IsNullOrEmpty(actionType))
		{
			Debug.LogError("SalesManager:\nActionType is null");
			return ActionType.Promo;
		}
		int value = int.Parse(actionType);
		return (ActionType)value;
	}

	public Dictionary<string, SalesItem> BigsaleArchive
	{
		get
		{
			return _bigsaleArchive;
		}
	}

	/// <summary>
	/// In the actions section, an entry is skipped when it was bought and cannot be bought again,
	/// or when one of its items is not in storage. In any section, it is skipped when it has no
	/// price for the platform, targets another platform, has no reached time, or targets another
	/// payer group.
	/// </summary>
	private bool NeedSkipAction(SalesItem salesItem, JsonData saleData, string socialNetwork, string type)
	{
		if (type == "actions" && (SaleBuyed(salesItem, saleData) || !IsMaterialsExist(saleData)))
		{
			return true;
		}
		return !HaveSocialPrice(saleData, socialNetwork) || !IsTimeToOpen(saleData) || !OpenForNonPremiumUser(saleData);
	}

	/// <summary>
	/// A bought item counts as finished unless its "more" field is present and not "0".
	/// </summary>
	private bool SaleBuyed(SalesItem salesItem, JsonData saleData)
	{
		if (salesItem == null || !salesItem.buyed)
		{
			return false;
		}
		return !saleData.Keys.Contains("more") || saleData["more"].ToString() == "0";
	}

	/// <summary>
	/// A price object without the platform key excludes the entry, and a social field must equal
	/// the platform exactly.
	/// </summary>
	private bool HaveSocialPrice(JsonData saleData, string socialNetwork)
	{
		if (saleData.Keys.Contains("price") && !saleData["price"].Keys.Contains(socialNetwork))
		{
			return false;
		}
		return !saleData.Keys.Contains("social") || saleData["social"].ToString().Equals(socialNetwork);
	}

	/// <summary>
	/// A missing or empty time field keeps the entry closed.
	/// </summary>
	private bool IsTimeToOpen(JsonData saleData)
	{
		if (!saleData.Keys.Contains("time") || string.IsNullOrEmpty(saleData["time"].ToString()))
		{
			return false;
		}
		return UnixTime.instance.GetNowTime() >= int.Parse(saleData["time"].ToString());
	}

	/// <summary>
	/// "pay" names the targeted ActionTarget. "all" matches every user; otherwise the saved vip
	/// value must equal it.
	/// </summary>
	private bool OpenForNonPremiumUser(JsonData saleData)
	{
		if (!saleData.Keys.Contains("pay"))
		{
			return true;
		}
		ActionTarget actionTarget = (ActionTarget)int.Parse(saleData["pay"].ToString());
		ActionTarget userTarget = (ActionTarget)global::SaveManagerNamespace.PrefsManager.GetObj(global::SaveManagerNamespace.PrefsTypes.vip);
		return actionTarget == ActionTarget.all || userTarget == actionTarget;
	}

	/// <summary>
	/// Each key of "items" is parsed as an item id that must be present in storage. Every key is
	/// checked, even after a miss.
	/// </summary>
	private bool IsMaterialsExist(JsonData saleData)
	{
		bool result = true;
		foreach (string key in saleData["items"].Keys)
		{
			if (!GameData.GetModel<StorageDataModel>().Contains(int.Parse(key)))
			{
				result = false;
			}
		}
		return result;
	}

	public bool HaveAdditionalBonus(string promoId)
	{
		return false;
	}

	private void GenerateActionsData()
	{
		PromoDataJsonParser promoDataJsonParser = new PromoDataJsonParser(actionsJsonData["actions"]);
		_salesData = promoDataJsonParser.GetActionsData();
	}

	private void GenerateBigsaleData()
	{
		BigsaleDataJsonParser bigsaleDataJsonParser = new BigsaleDataJsonParser(actionsJsonData["bigsale"]);
		_bigsaleData = bigsaleDataJsonParser.GetBigsaleData();
	}

	/// <summary>
	/// Accepts ids with or without the "_actions" suffix and scans _salesData in order, so
	/// _salesData must already be parsed. An unknown id logs an error and returns a new ActionData.
	/// </summary>
	public ActionData GetPromo(string promoID)
	{
		string id = promoID;
		if (promoID.Contains("_actions"))
		{
			id = promoID.Replace("_actions", string.Empty);
		}
		for (int i = 0; i < _salesData.Length; i++)
		{
			if (id == _salesData[i].ID)
			{
				return _salesData[i];
			}
		}
		Debug.LogError("Empty data with " + promoID);
		return new ActionData();
	}

	/// <summary>
	/// Same lookup as GetPromo, using the "_bigsale" suffix and _bigsaleData.
	/// </summary>
	public BigsaleData GetBigsale(string bigsaleID)
	{
		string id = bigsaleID;
		if (bigsaleID.Contains("_bigsale"))
		{
			id = bigsaleID.Replace("_bigsale", string.Empty);
		}
		for (int i = 0; i < _bigsaleData.Length; i++)
		{
			if (id == _bigsaleData[i].ID)
			{
				return _bigsaleData[i];
			}
		}
		Debug.LogError("Empty data with" + bigsaleID);
		return new BigsaleData();
	}

	/// <summary>
	/// Only entries with a "more" field are processed. A value of "0" marks the archived item
	/// bought and drops its offer before the refresh, so saleId must then be in _actionsArchive.
	/// Entries without "more" neither refresh offers nor raise ActionBuyed.
	/// </summary>
	public void BuyAction(string saleId)
	{
		if (_actions[saleId].Keys.Contains("more"))
		{
			string more = _actions[saleId]["more"].ToString();
			if (more == "0")
			{
				_actionsArchive[saleId].buyed = true;
				// The key uses the archived type, which for restored items is the saved section
				// name.
				_offers.Remove(saleId + "_" + _actionsArchive[saleId].type);
			}
			UpdateOffers();
			OnActionBuyed();
		}
	}

	private static void OnActionBuyed()
	{
		if (ActionBuyed != null)
		{
			ActionBuyed();
		}
	}

	public void BuySale(string saleId)
	{
		UpdateOffers();
	}

	public void BuyBigsale(string saleId)
	{
		UpdateOffers();
		OnBigsaleBuyed();
	}

	private static void OnBigsaleBuyed()
	{
		if (BigsaleBuyed != null)
		{
			BigsaleBuyed();
		}
	}

	public void BuyBulk(string saleId)
	{
		UpdateOffers();
	}

	public void BuyGems()
	{
		OnGemsBuyed();
	}

	private static void OnGemsBuyed()
	{
		if (GemsBuyed != null)
		{
			GemsBuyed();
		}
	}

	public void BuyCoins()
	{
		OnCoinsBuyed();
	}

	private static void OnCoinsBuyed()
	{
		if (CoinsBuyed != null)
		{
			CoinsBuyed();
		}
	}
}
