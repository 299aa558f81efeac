/*
 * Runs a timed treasure-map event. For the current event id it keeps, per route, the chest
 * reached, a reward flag and a travel end time, plus the stored material tables per chest.
 * Initialization restores this from the user's JSON save, and GetSave hands it back.
 * Initialization must run before any other method, since every other method indexes eventSave by
 * currentEventId and several read eventData. A chest goes through StartTravel, which sets the flag
 * and starts a timer, then optionally EndTravel, and then GetReward once CanGetReward holds;
 * CanTravel decides which chest may be started next.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;


public class MapOfTreasuresEvent : IGameEvent
{
    public Dictionary<int, TreasureMapEventSave> eventSave;
    public int currentEventId;
    /// <summary>
    /// Route and chest configuration of the current event, read by CanTravel, GetReward and
    /// OpenWindow.
    /// </summary>
    GameDataModel.EventData eventData;
    public MapOfTreasuresEvent()
    {
        
   
    }

    public void Initialization()
    {
        eventSave = new Dictionary<int, TreasureMapEventSave>();
        currentEventId = GameEventManager.instance.eventId;
        TreasureMapEventSave save = new TreasureMapEventSave();
        // The empty save is registered before parsing, so if reading throws, whatever was parsed
        // up to that point stays in place.
        eventSave.Add(currentEventId, save);
        eventData = GameEventManager.instance.GetEventData.eventData;
        // Any failure in this block, such as a malformed number or a duplicate key, is only logged
        // by the catch below, and the event continues with what the save already holds.
        try
        {
            JsonData eventSaveJson = SceneGameData.instance.userJsonFile["gameEventSave"];
            Debug.Log("MapOfTreasuresEvent: save json in init: " + JsonMapper.ToJson(eventSaveJson));
            JsonData treasureMapEventSaveJson = eventSaveJson[currentEventId.ToString()];
            //TreasureRouteSave
            foreach (string routeIDStr in treasureMapEventSaveJson["treasureRouteSave"].Keys)
            {
                TreasureRouteSave treasureRouteSave = new TreasureRouteSave();
                treasureRouteSave.treasureID = int.Parse(treasureMapEventSaveJson["treasureRouteSave"][routeIDStr]["treasureID"].ToString());
                treasureRouteSave.endTime = int.Parse(treasureMapEventSaveJson["treasureRouteSave"][routeIDStr]["endTime"].ToString());
                treasureRouteSave.needGetReward = int.Parse(treasureMapEventSaveJson["treasureRouteSave"][routeIDStr]["needGetReward"].ToString());
                save.treasureRouteSave.Add(int.Parse(routeIDStr), treasureRouteSave);
            }
            //AddMaterialInTreasure
            foreach (string routeIDStr in treasureMapEventSaveJson["randomMaterialSave"].Keys)
            {
                Dictionary<int, TreasureRandomMaterial> d = new Dictionary<int, TreasureRandomMaterial>();
                foreach (string treasureIDStr in treasureMapEventSaveJson["randomMaterialSave"][routeIDStr].Keys)
                {
                    TreasureRandomMaterial calculatedMaterialInTreasure = new TreasureRandomMaterial(new Dictionary<int, int>());
                    // Keys at this third level are iterated but not used; rewards under all of
                    // them merge into one dictionary, and a reward id repeated across them makes
                    // Add throw and ends loading.
                    foreach (string materialCountStr in treasureMapEventSaveJson["randomMaterialSave"][routeIDStr][treasureIDStr].Keys)
                    {
                        foreach (string rewardStr in treasureMapEventSaveJson["randomMaterialSave"][routeIDStr][treasureIDStr][materialCountStr].Keys)
                        {
                            calculatedMaterialInTreasure.randomMaterial.Add(int.Parse(rewardStr), int.Parse(treasureMapEventSaveJson["randomMaterialSave"][routeIDStr][treasureIDStr][materialCountStr][rewardStr].ToString()));
                        }
                    }
                    d.Add(int.Parse(treasureIDStr), calculatedMaterialInTreasure);
                }
                save.randomMaterialSave.Add(int.Parse(routeIDStr), d);
            }
        }
        catch(System.Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Only one route counts as in progress: the first one in the save's enumeration order that is
    /// not yet at its last chest or still has a reward pending.
    /// </summary>
    public bool CanTravel(int routeID, int treasureID)
    {
        int currentRoute = -1;
        int routeLenght = 0;
        foreach(KeyValuePair<int, TreasureRouteSave> pair in eventSave[currentEventId].treasureRouteSave)
        {
            // routeLenght keeps the chest count of the last route examined, which is the current
            // route whenever the loop breaks.
            routeLenght = eventData.Routes[pair.Key].Chest.Count;
            if(pair.Value.treasureID < routeLenght - 1)
            {
                currentRoute = pair.Key;
                break;
            }
            else
            {
                if(pair.Value.needGetReward == 1)
                {
                    currentRoute = pair.Key;
                    break;
                }
            }
        }
        // With no route in progress, only chest 0 of a route not yet in the save may start, so a
        // finished route cannot be restarted within the event.
        if(currentRoute == -1)//маршрут не начат
        {
            if (treasureID == 0)//0 - первый сундук
            {
                if (!eventSave[currentEventId].treasureRouteSave.ContainsKey(routeID))//еще не выбран маршрут в этом событии
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        else
        {
            // Example: a route has 5 chests, a saved treasureID of 2 and needGetReward 0. Chest 3
            // gives true, while chest 4 or any other route gives false.
            if(currentRoute == routeID)
            {
                if (eventSave[currentEventId].treasureRouteSave[currentRoute].needGetReward == 1)
                {
                    return false;
                }
                if (eventSave[currentEventId].treasureRouteSave[currentRoute].treasureID == routeLenght - 1)
                {
                    return false;
                }
                if (eventSave[currentEventId].treasureRouteSave[currentRoute].treasureID == treasureID - 1)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// True only for the route's current chest, with its flag set and its end time strictly earlier
    /// than UnixTime's current time.
    /// </summary>
    public bool CanGetReward(int routeID, int treasureID)
    {
        if(eventSave[currentEventId].treasureRouteSave.ContainsKey(routeID) &&
            eventSave[currentEventId].treasureRouteSave[routeID].treasureID == treasureID &&
            eventSave[currentEventId].treasureRouteSave[routeID].needGetReward == 1 &&
            eventSave[currentEventId].treasureRouteSave[routeID].endTime < UnixTime.instance.GetNowTime()
            )
        {
            return true;
        }
        return false;
    }

    public void StartTravel(int routeID, int treasureID, int time)
    {
        // The null placeholder lets the indexer below serve both new and existing routes; it is
        // always overwritten at the end.
        if (!eventSave[currentEventId].treasureRouteSave.ContainsKey(routeID))
        {
            eventSave[currentEventId].treasureRouteSave.Add(routeID, null);
        }
        int endTime = time + UnixTime.instance.GetNowTime();
        // Starting the same chest again keeps its original end time. Example: chest 2 started at
        // 100 with time 60 still ends at 160 if called again at 150.
        if (eventSave[currentEventId].treasureRouteSave[routeID] != null)
        {
            if (eventSave[currentEventId].treasureRouteSave[routeID].treasureID == treasureID)
            {
                endTime = eventSave[currentEventId].treasureRouteSave[routeID].endTime;
            }
        }
        eventSave[currentEventId].treasureRouteSave[routeID] = new TreasureRouteSave(treasureID, endTime, 1); // ставим флаг о награде
    }

    /// <summary>
    /// An endTime of 0 with the flag still set makes the chest claimable at once. Unknown routes
    /// are ignored.
    /// </summary>
    public void EndTravel(int routeID, int treasureID)
    {
        if (!eventSave[currentEventId].treasureRouteSave.ContainsKey(routeID))
        {
            return;
        }
        eventSave[currentEventId].treasureRouteSave[routeID] = new TreasureRouteSave(treasureID, 0, 1);
    }

    /// <summary>
    /// Does not itself check CanGetReward.
    /// </summary>
    public void GetReward(int routeID, int treasureID)
    {
        if (!eventSave[currentEventId].treasureRouteSave.ContainsKey(routeID))
        {
            return;
        }
        Debug.Log("MapOfTreasuresEvent: Reward " + routeID + " " + treasureID);
        eventSave[currentEventId].treasureRouteSave[routeID] = new TreasureRouteSave(treasureID, 0, 0); // снимаем флаг с награды
        Dictionary<int, int> treasures = new Dictionary<int, int>();
        string treasuresStr = eventData.Routes[routeID].Chest[treasureID].Treasures;
        // Generate fills the dictionary through ref from the chest's treasure string. The same
        // dictionary is shown in the reward window and then added to Stock item by item.
        Treasures.instance.Generate(treasuresStr, false, ref treasures, Treasures.TreasureType.SIMPLE);
        Hashtable parameters = new Hashtable();
        parameters.Add("SingledecorUpgradeReward", treasures);
        WindowManager.instance.AddWindowToQueue(WindowUtility.singledecorRewardWindow, WindowPriority.OverOtherWindows, parameters);
		foreach (KeyValuePair<int, int> pair in treasures) {
			Stock.instance.Add (pair.Key, pair.Value);
		}
    }

    /// <summary>
    /// The values are stored only the first time for a route's chest, and later calls keep them.
    /// Copying keeps later changes to the caller's dictionary out of the save.
    /// </summary>
    public void GenerateMaterialsInTreasure(int routeID, int treasureID, Dictionary<int,int> materials)
    {
        if (!eventSave[currentEventId].randomMaterialSave.ContainsKey(routeID))
        {
            eventSave[currentEventId].randomMaterialSave.Add(routeID, new Dictionary<int, TreasureRandomMaterial>());
        }
        if (!eventSave[currentEventId].randomMaterialSave[routeID].ContainsKey(treasureID))
        {
            Dictionary<int,int> mats = new Dictionary<int, int>();
            foreach(KeyValuePair<int,int> p in materials)
            {
                mats.Add(p.Key, p.Value);
            }
            TreasureRandomMaterial treasureRandomMaterial = new TreasureRandomMaterial(mats);
            eventSave[currentEventId].randomMaterialSave[routeID].Add(treasureID, treasureRandomMaterial);
        }
        Debug.Log("MapOfTreasuresEvent: GenerateMaterialsInTreasure: " + JsonConvert.SerializeObject(eventSave));
    }

    public void OpenWindow()
    {
        // Only 3 and 6 routes have a window; any other count logs an error and opens nothing.
        if(eventData.Routes.Count == 3)
        {
            WindowManager.instance.AddWindowToQueue(WindowUtility.mapOfTreasures3RoutesWindwow, WindowPriority.Normal, null);
        }
        else if(eventData.Routes.Count == 6)
        {
            WindowManager.instance.AddWindowToQueue(WindowUtility.mapOfTreasures6RoutesWindwow, WindowPriority.Normal, null);
        }
        else
        {
            Debug.LogError("Count of routes in MapOfTreasure is wrong");
        }
    }

    public object GetSave()
    {
        Debug.Log("MapOfTreasuresEvent.GetSave: \n" + JsonConvert.SerializeObject(eventSave));
        // Returns the live dictionary, so changes made by the caller alter the event state.
        return eventSave;
    }
}

[System.Serializable]
public class TreasureRandomMaterial
{
    public Dictionary<int, int> randomMaterial;
    public TreasureRandomMaterial()
    {

    }

    public TreasureRandomMaterial(Dictionary<int,int> randomMaterial)
    {
        this.randomMaterial = randomMaterial;
    }
}

[System.Serializable]
public class TreasureMapEventSave
{
    public Dictionary<int, TreasureRouteSave> treasureRouteSave;
    //        ROUTE         TREASURE --- <rewardSID, CountMaxInTreasure>
    public Dictionary<int, Dictionary<int, TreasureRandomMaterial>> randomMaterialSave;

    public TreasureMapEventSave()
    {
        treasureRouteSave = new Dictionary<int, TreasureRouteSave>();
        randomMaterialSave = new Dictionary<int, Dictionary<int, TreasureRandomMaterial>>();
    }
}

[System.Serializable]
public class TreasureRouteSave
{
    public int treasureID;
    /// <summary>
    /// Compared with UnixTime's current time; set to 0 by EndTravel and GetReward.
    /// </summary>
    public int endTime;
    /// <summary>
    /// 1 while the chest's reward is pending, 0 after GetReward.
    /// </summary>
    public int needGetReward;

    public TreasureRouteSave()
    {
    }

    public TreasureRouteSave(int treasureID, int endTime, int getReward)
    {
        this.treasureID = treasureID;
        this.endTime = endTime;
        this.needGetReward = getReward;
    }
}
