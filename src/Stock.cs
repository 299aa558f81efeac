/*
 * Tracks every resource count the player holds, with one store for the main world and one for the
 * treasure island, and keeps counts XORed with a key made when the store is created. Callers check
 * with CheckMaterial or IsPlaced, then change counts through Add, AddAll, Take or TakeAll. Each of
 * these goes through AddToStock or RemoveFromStock, which fire quest, achievement, statistics and
 * StockAddEvent updates, and then raises OnStockUpdate once. LoadGameData fills both stores from
 * the save files at start, and GetSaveData returns only the global store. Which store a sid uses
 * depends on WorldManager's current world and on IsCurrency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using Workers;

/// <summary>
/// Class that keep state of all resources that available on island(stock).
/// </summary>
public class Stock : IStartManager, ISaveManager
{
	private static Stock _instance = null;
	/// <summary>
	/// Created on first access and shared from then on, so every caller sees the same counts and
	/// events.
	/// </summary>
	public static Stock instance
	{
		get { return _instance ?? (_instance = new Stock()); }
	}

	public delegate void stockDelegate();

    /// <summary>
    /// These currency sids, together with Worker and Clyde, are the ones IsCurrency accepts, so
    /// StockDictionary keeps them in the global store even on the treasure island.
    /// </summary>
    public const int EXP = 1;
    public const int COINS = 2;
    public const int GEMS = 3;
    public const int ENERGY = 4;
    public const int GUEST_ACTIONS = 5;
    public const int WorkersEnergy = 6;

    public const int MainHero = 11;

	public const int GUEST_ACTIONS_FREE = 271;
	public const int WATER = 148;
	public const int MANURE = 259;
	public const int DAILYCOINS = -5;
	public const int Clyde = 8;
	public const int Worker = 7;
	public const int Hut = 264;
    public const int WINESKIN = 312;
    public const int WINTER_SPIRIT = 828;
	public const int DUCK_SHOOTER_LIFE = 631;
	public const int DUCK_SHOOTER_STONE = 613;
	
	public const int PERMISSION_BUY_FIRE_TOWER = 893;
	public const int ADDITIONAL_PRESTIGE = 1018;

	public static class GameMaterialType
	{
		public const int glassParticles = 614;
	}
	
	/// <summary>
	/// Raised once after Add, AddAll, Take, TakeAll and RemoveAllFromStock finish their changes;
	/// SetStockValue and a direct RemoveFromStock do not raise it.
	/// </summary>
	public static event stockDelegate OnStockUpdate;
	public static event stockDelegate OnGuestAction;
	public static event Action<int> OnHardSpendWithCount;

	/// <summary>
	/// Fired for each single change by AddToStock and RemoveFromStock; removals pass a negative
	/// Count.
	/// </summary>
	public event Action<StockAddEventArgs> StockAddEvent;

	public int stockValue = 0;
	public int backPackValue = 0;
	public int backPackLimit = 50;

	public int stockLimit = 99999;
	public int guestActionsLimit = 5;
	public int freeGuestAction = 0;

	public Dictionary<int, int> tempSidAndCount;

	private bool unlimitStock = true;
	/// <summary>
	/// Reads and writes through its indexer pick the island or the global store and apply the XOR
	/// key, so callers see plain counts.
	/// </summary>
	private StockDictionary sidAndCount = new StockDictionary();
	public StockHelper helper = new StockHelper();
	private int _energyLimit;
    public int energyLimit => _energyLimit;

    public void LoadGameData()
	{
        LoadStock();
    }

    /// <summary>
    /// With encryptedStock true the live stored dictionary comes back with masked values; otherwise
    /// a decoded copy is returned.
    /// </summary>
    public Dictionary<int, int> GetStock(bool encryptedStock = false)
    {
        return sidAndCount.GetStock(encryptedStock);
    }

    public Dictionary<int, int> GetStockByWorldState()
    {
        return sidAndCount.GetStockByWorldState();
    }

    /// <summary>
    /// Writes straight through the indexer, with no events, quests or stockValue change; for
    /// example SetStockValue(COINS, -3) stores 0 and logs an error.
    /// </summary>
    public void SetStockValue(int sid, int value)
	{
		if (value < 0)
		{
			value = 0;
			Debug.LogError("Strange value set to sid " + sid + " in STOCK");
		}
		sidAndCount[sid] = value;
	}
	
	public bool CheckGuestAction()
	{
		return sidAndCount[GUEST_ACTIONS] > 0 || freeGuestAction > 0;
	}
	
	public void MakeGuestAction()
	{
		if (CheckGuestAction())
		{
			// Free actions are spent before paid ones: with 1 free and 3 paid, the first call
			// leaves 0 free and 3 paid.
			if (freeGuestAction > 0)
			{
				freeGuestAction--;
			}
			else
			{
				Take(GUEST_ACTIONS, 1);
			}

			// The achievement reports run only when something has subscribed to OnGuestAction.
			if(OnGuestAction != null)
			{
				OnGuestAction();

				GameServicesManager.instance.ReportAchievementProgress(AchievementType.GuestAction, "increase", 1, 0);
				IngameAchievementManager.SetIngameAchievementProgress("user", "guestkick", 0, 1);
			}

			TopPanelBridge.UIPanel.Refresh();

			QuestManager.instance.CheckAction("user", "guestkick", GUEST_ACTIONS, 1);
		}
	}

    /// <summary>
    /// Returns false without changing anything when IsPlaced refuses the amount.
    /// </summary>
    public bool Add(int sid, int count)
	{
		if (!IsPlaced(sid,count))
		{
			return false;
		}

		// Only gains show the hint; TakeAll shows gem spending with a negative count.
		if(sid == GEMS && count > 0)
		{
			TopPanelBridge.UIPanel.GetPurchaseTip().ShowHint(count);
		}

		// Pushed only while a rating is active and the sid is that rating's material.
		if (GameRatingManager.instance.currentGameRatingId != 0 && sid == GameRatingManager.instance.GetGameRatingData.gameRatingData.RatingMaterialSid)
			GameRatingManager.instance.RatingStockPushWebRequest(count);
		
		AddToStock(sid, count);
        if (OnStockUpdate != null)
            OnStockUpdate();
		return true;
	}

    /// <summary>
    /// Capacity is checked for the whole batch before anything is added, so either all entries are
    /// added or none. Unlike Add, it shows no gem hint and sends no rating push.
    /// </summary>
    public bool AddAll(Dictionary<int, int> addSidCount)
    {
        if (!IsPlaced(addSidCount))
        {
            return false;
        }

        foreach (var item in addSidCount)
        {
            AddToStock(item.Key, item.Value);
        }


        if (OnStockUpdate != null)
            OnStockUpdate();
		return true;
    }

	/// <summary>
	/// Fails with no change when the sid is absent or short; on success the statistics are recorded
	/// after the subscribers have been notified.
	/// </summary>
	public bool Take(int sid, int count, StatData statData = null)
	{
		if (!CheckMaterial(sid, count))
		{
			return false;
		}

        RemoveFromStock(sid, count);

		if(sid == GEMS)
		{
            CallGemsSpendEvent(count);
		}
		
		if (OnStockUpdate != null)
			OnStockUpdate();

		if (statData != null)
		{
			switch (statData.Action)
			{
				case "speedUp":
					GameServicesManager.instance.ReportAchievementProgress(AchievementType.SpeedUp, "SpeedUp", 1);
					break;
			}
		}
		
		AddToStatistic(sid,count,statData);

		return true;
	}

    /// <summary>
    /// Every entry is checked before any is removed, so a single short sid leaves the whole stock
    /// untouched. For Worker, the check counts fed workers instead of the stored count.
    /// </summary>
    public bool TakeAll(Dictionary<int, int> removeSidCount, StatData statData = null)
    {
        if (!CheckMaterial(removeSidCount))
        {
            return false;
        }

        foreach(var item in removeSidCount)
	    {
		    var sid = item.Key;
		    var count = item.Value;
		    
		    RemoveFromStock(sid, count);

            if (sid == GEMS)
            {
				CallGemsSpendEvent(count);
			}
            
            if(sid == GEMS && count > 0)
            {
                TopPanelBridge.UIPanel.GetPurchaseTip().ShowHint(-count);
            }
			// The same statData goes to every entry, so a type change made by AddToStatistic
			// carries over to the next sids.
			AddToStatistic(sid, count, statData);
	    }

        if (OnStockUpdate != null)
            OnStockUpdate();
		return true;
    }

    /// <summary>
    /// Sids that StatisticsCollector does not track are skipped; tracked sids with no statData only
    /// log an error.
    /// </summary>
    private static void AddToStatistic(int sid, int count, StatData statData)
	{
		if (!StatisticsCollector.NeedInStatistics(sid))
		{
			return;
		}
		
		if (statData == null) 
		{
			DebugLogger.Error($"Статистика по затратам не была добавлена. Sid материала не попавшего в статистику: {sid}");
			return;
		}
		
		// An objects record is written once, and then the caller's statData is switched to
		// actions. As a result, an objects entry gets three AddToStat calls and any other gets
		// two, and later calls with the same object count as actions.
		if (statData.StatType == StatisticType.objects)
		{
			StatisticsCollector.instance.AddToStat(statData, count, sid.ToString());
			statData.StatType = StatisticType.actions;
		}
		StatisticsCollector.instance.AddToStat(statData, count, sid.ToString());
		StatisticsCollector.instance.AddToStat(statData, count, sid.ToString(), false);
	}

	/// <summary>
	/// True when limits are off, the count is zero or Consider excludes the sid; otherwise the
	/// counted total plus addCount must stay within stockLimit.
	/// </summary>
	public bool IsPlaced(int sid, int addCount)
	{
		if (unlimitStock || addCount == 0 || !Consider(sid))
		{
			return true;
		};
		if (stockValue + addCount <= stockLimit)
		{
			return true;
		}

		return false;
	}

    /// <summary>
    /// Only entries that Consider accepts are summed, and the sum is checked against stockLimit in
    /// one step.
    /// </summary>
    public bool IsPlaced(Dictionary<int, int> addSidAndCount)
    {
        if (unlimitStock)
        {
            return true; ;
        }

        int addValue = 0;
        foreach (var item in addSidAndCount)
        {
            if (Consider(item.Key))
            {
                addValue += item.Value;
            }
        }

        if (stockValue + addValue <= stockLimit)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Currency sids always resolve to the global store and always count as present in
    /// StockDictionary.ContainsKey.
    /// </summary>
    public static bool IsCurrency(int sid) {
        switch (sid) {
            case EXP:
            case COINS:
            case GEMS:
            case ENERGY:
            case GUEST_ACTIONS:
            case WorkersEnergy:
            case Worker:
            case Clyde:
                return true;
            default:
                return false;
        }
    }
	
	/// <summary>
	/// An entry that is present but holds zero still counts as missing.
	/// </summary>
	public bool CheckMaterial(int sid)
	{
        if (sidAndCount.ContainsKey(sid) && sidAndCount[sid] > 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// An absent non-currency sid fails even when count is 0, and a currency sid is read through
	/// the indexer, which adds a zero entry if none is there.
	/// </summary>
	public bool CheckMaterial(int sid, int count)
	{
		if (sidAndCount.ContainsKey(sid))
		{
			return sidAndCount[sid] >= count;
		}
		else
		{
			return false;
		}
	}

    public bool CheckMaterial(Dictionary<int, int> need)
    {
        foreach (var item in need)
        {
	        var sid = item.Key;
	        var count = item.Value;
	        if (sid == Worker)
	        {
		        // Workers are measured by how many are fed right now, not by their stock entry.
		        var isEnough = WorkersController.instance.GetFedWorkers().Count >= count;
		        if (!isEnough)
		        {
			        return false;    
		        }
		        continue;
	        }
	        
	        if (sidAndCount.ContainsKey(sid))
			{
				if (sidAndCount[sid] < count)
				{
					return false;
				}
			}
			else
			{
				return false;
			}
        }
        return true;
    }
	
	/// <summary>
	/// The ContainsKey guard stops the indexer from inserting an entry for an unknown non-currency
	/// sid.
	/// </summary>
	public int GetMaterialCount(int sid)
	{
		if (sidAndCount.ContainsKey(sid))
		{
			return sidAndCount[sid];
		}
		else
		{
			return 0;
		}
	}

	private bool Consider(int sid)
	{
		return false;
	}

    /// <summary>
    /// The += reads through the indexer first, so a sid with no entry starts from 0.
    /// </summary>
    private void AddToStock(int sid, int count)
    {
        sidAndCount[sid] += count;
		
        if (Consider(sid))
        {
            stockValue += count;
        }
		
        switch (sid)
        {
            case EXP:
                GameServicesManager.instance.ReportLeaderboardScore(LeaderboardType.Experience, instance.GetMaterialCount(EXP), false);

                // Each LevelUp must raise needExp or lower the count for the loop to end; a large
                // gain can go through several levels in one call.
                while (sidAndCount[EXP] >= User.instance.needExp)
                {
                    User.instance.LevelUp();

                    GameServicesManager.instance.ReportAchievementProgress(AchievementType.Experience, "levelUp", 1);
					IngameAchievementManager.SetIngameAchievementProgress("stock", "levelUp", sid, 1);
                }
                break;
            case COINS:

                // Coins report the amount gained with the true flag, while experience reports the
                // new total with false.
                GameServicesManager.instance.ReportLeaderboardScore(LeaderboardType.Gold, count, true);
                GameServicesManager.instance.ReportAchievementProgress(AchievementType.Gold, "increase", 1);
                break;
            // Only sids other than EXP and COINS reach the quest check.
            default:
	            CheckQuestAction("stock", "add", sid, count);
	            break;
        }
		
		IngameAchievementManager.SetIngameAchievementProgress("stock", "add", sid, count);

		ExecuteStockAddEvent(sid, count);
	}

	private void ExecuteStockAddEvent(int sid, int count)
	{
		if (StockAddEvent != null)
			StockAddEvent(new StockAddEventArgs
			{
				SID = sid,
				Count = count
			});
	}

	/// <summary>
	/// No sufficiency check is made and the stored count is clamped at zero; for example, holding 3
	/// and removing 5 stores 0, deletes the entry and still fires the event with -5.
	/// </summary>
	public void RemoveFromStock(int sid, int count)
	{
		sidAndCount[sid] = Mathf.Clamp(sidAndCount[sid] - count, 0, int.MaxValue);
		if (Consider(sid))
		{
			stockValue -= count;
		}
		// A currency sid whose entry is removed comes back as 0 on its next read, because the
		// indexer re-adds it.
		if (sidAndCount[sid] == 0)
		{
			sidAndCount.Remove(sid);
		}

		ExecuteStockAddEvent(sid, -count);
	}
	
	/// <summary>
	/// Removes without any sufficiency check or statistics, and raises OnStockUpdate once at the
	/// end.
	/// </summary>
	public void RemoveAllFromStock(Dictionary<int,int> items)
	{
		foreach (var item in items) 
		{
			RemoveFromStock(item.Key,item.Value);
		}
		
		if (OnStockUpdate != null)
			OnStockUpdate();
	}

    private void CallGemsSpendEvent(int count)
    {
        if(OnHardSpendWithCount != null)
        {
            OnHardSpendWithCount(count);
        }
    }

    private void CheckQuestAction(string controller, string _event, int sId, int count)
    {
        QuestManager.instance.CheckAction(controller, _event, sId, count);
    }

    /// <summary>
    /// Holds two maps, globalStock for the main world and localStock for the treasure island, and
    /// every stored value is XORed with XORKey.
    /// </summary>
    private class StockDictionary
	{
        private Dictionary<int, int> globalStock = new Dictionary<int, int>();
        private Dictionary<int, int> localStock = new Dictionary<int, int>();
		
		/// <summary>
		/// Replaced in the constructor, so each instance masks with its own generated key.
		/// </summary>
		private int XORKey = -1;

		public StockDictionary()
		{
			XORKey = KeyGenerator.GenerateXORKey();
		}
		
		/// <summary>
		/// Reading a missing key inserts a masked zero and returns 0, so reads alone make the store
		/// grow and GetStock can list zero counts.
		/// </summary>
		public int this[int key]
		{
			 get
			 {
				if (WorldManager.instance.IsTreasureIslandWorld && !Stock.IsCurrency(key))
				{
					if (localStock.ContainsKey(key))
						return localStock[key] ^ XORKey;
					else
					{
						localStock.Add(key, 0 ^ XORKey);
						return 0;
					}
				}
				else
				{
					if (globalStock.ContainsKey(key))
						return globalStock[key] ^ XORKey;
					else
					{
						globalStock.Add(key, 0 ^ XORKey);
						return 0;
					}
				}
			}
			 
			set
			 {
				// Writes go to localStock only for non-currency sids while in the treasure island
				// world; everything else goes to globalStock.
				if (WorldManager.instance.IsTreasureIslandWorld && !Stock.IsCurrency(key))
				{
					if (localStock.ContainsKey(key))
						localStock[key] = value ^ XORKey;
					else
						localStock.Add(key, value ^ XORKey);
				}
				else
				{
					if (globalStock.ContainsKey(key))
						globalStock[key] = value ^ XORKey;
					else
						globalStock.Add(key, value ^ XORKey);
				}
			}
		}

		public Dictionary<int, int> GetStock(bool encryptedStock = false)
		{
			Dictionary<int, int> workStock;

			if (WorldManager.instance.IsTreasureIslandWorld)
				workStock = localStock;
			else
				workStock = globalStock;

			if (encryptedStock)
				return workStock;

			return EncodeStock(workStock);
		}
		
		/// <summary>
		/// Gives the same result as GetStock(false): a decoded copy of the current world's store.
		/// </summary>
		public Dictionary<int, int> GetStockByWorldState()
		{
			Dictionary<int, int> workStock;

			if (WorldManager.instance.IsTreasureIslandWorld)
				workStock = localStock;
			else
				workStock = globalStock;

			return EncodeStock(workStock);
		}

		public Dictionary<int, int> GetGlobalStock()
		{
			return EncodeStock(globalStock);
		}

		/// <summary>
		/// Builds a new dictionary with each value XORed back; for example, a count of 7 is stored
		/// as 7 ^ XORKey, and XORing again gives 7.
		/// </summary>
		private Dictionary<int, int> EncodeStock(Dictionary<int, int> stock)
		{
			Dictionary<int, int> decodedStock = new Dictionary<int, int>();

			int key, value;
			foreach (KeyValuePair<int, int> stockItem in stock)
			{
				key = stockItem.Key;
				value = stockItem.Value ^ XORKey;

				decodedStock.Add(key, value);
			}

			return decodedStock;
		}

		/// <summary>
		/// Only the current world's store is checked, and currency sids count as present even with
		/// no entry.
		/// </summary>
		public bool ContainsKey(int key)
		{
			if (localStock.ContainsKey(key) && WorldManager.instance.IsTreasureIslandWorld ||
				globalStock.ContainsKey(key) && !WorldManager.instance.IsTreasureIslandWorld ||
				Stock.IsCurrency(key))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Empties only the global store; island counts stay.
		/// </summary>
		public void Clear()
		{
			globalStock.Clear();
		}

		public void Remove(int key)
		{
			Dictionary<int, int> workStock;

			if (WorldManager.instance.IsTreasureIslandWorld)
				workStock = localStock;
			else
				workStock = globalStock;

			workStock.Remove(key);
		}
	}

	/// <summary>
	/// Temporarily sets worldState so that the indexer's writes land in the island store first and
	/// then in the global store. The caller's world state is put back at the end.
	/// </summary>
	private void LoadStock()
	{
		JsonData stockData;

		WorldState currentWorldState = WorldManager.instance.worldState;
		
		// A friend's world has no island stock of the player's, so only the main stock loads
		// there.
		if (!WorldManager.instance.IsFriendWorld)
		{
			WorldManager.instance.worldState = WorldState.TREASURE_WORLD;
			stockData = SceneGameData.instance.userCurrentWorldFile[WorldManager.instance.currentWorldName]["islandStock"];
			ParseStockData(stockData);;
		}
		
		WorldManager.instance.worldState = WorldState.MAIN_WORLD;
		stockData = SceneGameData.instance.userJsonFile["stock"];
		ParseStockData(stockData);

		WorldManager.instance.worldState = currentWorldState;
	}
	
	/// <summary>
	/// Counts overwrite what is stored rather than adding to it, and int.Parse throws on a value
	/// that is not an integer. A currency sid in the island file is written to the global store and
	/// then overwritten if the main stock parsed after it also has that sid.
	/// </summary>
	private void ParseStockData(JsonData stockData)
	{
		foreach (string sSid in stockData.Keys)
		{
			int sid = int.Parse(sSid);
			int count = int.Parse(stockData[sSid].ToString());
			sidAndCount[sid] = count;
			if (Consider(sid))
			{
				stockValue += count;
			}
		}
	}

    /// <summary>
    /// _energyLimit stays 0 until this runs, and it has to run again after a level change to follow
    /// the level table.
    /// </summary>
    public void RefreshEnergyLimit()
    {
        int userLevel = User.instance.userLevel;
        GameDataModel.LevelsDataModels levelsData = GameData.GetModel<GameDataModel.LevelsDataModels>();
        int energyLimit = levelsData.GetLevel(userLevel).EnergyLimit;
        this._energyLimit = energyLimit;
    }

    /// <summary>
    /// Adding the same method twice is ignored, so it is invoked only once per update.
    /// </summary>
    public static void SubscribeOnUpdate(stockDelegate method)
    {
        if (!IsEventHandlerRegistered(method))
        {
            OnStockUpdate += method;
        }
    }

    public static void UnsubscribeOnUpdate(stockDelegate method)
    {
        if (IsEventHandlerRegistered(method))
        {
            OnStockUpdate -= method;
        }
    }

    /// <summary>
    /// Compares against each delegate in the invocation list, so a method matches only if the same
    /// target and method were added.
    /// </summary>
    private static bool IsEventHandlerRegistered(stockDelegate searchDel)
    {
        return OnStockUpdate != null && searchDel != null && OnStockUpdate.GetInvocationList()
            .Any(curDelegate => curDelegate == searchDel);
    }

    /// <summary>
    /// Keeps the current world's counts only for sids found in one of the six building, decor,
    /// animal or plant models.
    /// </summary>
    public Dictionary<int, int> GetPlacedObjects()
    {
        var buildingModel = GameData.GetModel<GameDataModel.BuildingDataModels>();
        var walkModel = GameData.GetModel<GameDataModel.WalkGoldenDataModel>();
        var goldenModel = GameData.GetModel<GameDataModel.GoldenDataModel>();
        var singleModel = GameData.GetModel<GameDataModel.SingledecorDataModel>();
        var animalModel = GameData.GetModel<GameDataModel.AnimalDataModel>();
        var foodPlantModel = GameData.GetModel<GameDataModel.FoodPlantDataModel>();
        
        var currentStock = sidAndCount.GetStock();
        var placedObjects = new Dictionary<int, int>();
       

        foreach (var o in currentStock)
        {
            var sid = o.Key;
            
            if (buildingModel.Contains(sid) || 
                walkModel.Contains(sid) || 
                goldenModel.Contains(sid) || 
                singleModel.Contains(sid) ||
                animalModel.Contains(sid) ||
                foodPlantModel.Contains(sid))
            {
                placedObjects.Add(sid, o.Value);
            }
        }

        return placedObjects;
    }

	/// <summary>
	/// Returns a decoded copy, so the save holds plain counts.
	/// </summary>
	public object GetSaveData()
	{
		// The user's save holds the global stock; the island's own goes to its world's islandStock.
		return sidAndCount.GetGlobalStock();
	}
}

/// <summary>
/// Count is positive for gains and negative for removals, as sent by AddToStock and
/// RemoveFromStock.
/// </summary>
public class StockAddEventArgs : EventArgs
{
	public int SID { get; set; }
	public int Count { get; set; }
}
