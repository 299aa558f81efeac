/*
 * Holds the player's level and experience thresholds and carries out a level-up. LoadGameData runs
 * first to read the level and set needExp and prevNeedExp. LevelUp then grants the finished
 * level's bonus, advances the thresholds and raises UserLvlUp, and a second later tops up energy
 * and queues the level-up window.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class User : MonoBehaviour, IStartManager
{

    public const string START_USER = "c50e8acb7d09d92d4048fa561be1adce";
    
    public static event Action<int> UserLvlUp;
    
    private static User _instance;
    public static User instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<User>();
            }
            return _instance;
        }
    }

    public string userID;
    public int needExp;
    public int currentExp;
    public int prevNeedExp;
    public int userLevel;
    
    /// <summary>
    /// Reads the level from the saved user data and experience as material 1; the thresholds are
    /// taken from the level table at level and level + 1.
    /// </summary>
    public void LoadGameData()
    {
        userID = SystemInfo.deviceUniqueIdentifier;
        userLevel = int.Parse(SceneGameData.instance.userJsonFile["levels"].ToString());
        currentExp = Stock.instance.GetMaterialCount(Stock.EXP);

        // prevNeedExp is set only above level 1, so at level 1 it keeps its earlier value. At
        // level 3, the thresholds for levels 3 and 4 are read.
        if(userLevel > 1) {
            prevNeedExp = GameData.GetModel<GameDataModel.LevelsDataModels>().GetLevel(userLevel).Experience;
        }
        needExp = GameData.GetModel<GameDataModel.LevelsDataModels>().GetLevel(userLevel + 1).Experience;

        Stock.instance.RefreshEnergyLimit();
    }


    public void LevelUp()
    {
        // The bonus is copied from the level being left, before userLevel is incremented: going
        // from level 4 to 5 grants level 4's Bonus.
        Dictionary<int, int> reward = new Dictionary<int, int>();
        DictInt_Int dictIntInt = GameData.GetModel<GameDataModel.LevelsDataModels>().GetLevel(userLevel).Bonus;
        foreach (var id in dictIntInt.Keys)
        {
            reward.Add(id, dictIntInt[id]);
        }
        ++userLevel;
        prevNeedExp = needExp;
        needExp = GameData.GetModel<GameDataModel.LevelsDataModels>().GetLevel(userLevel + 1).Experience;
       
        Stock.instance.AddAll(reward);

        Stock.instance.RefreshEnergyLimit();
        StartCoroutine(ShowWindowCoroutine(userLevel, reward));

        SalesManager.Instance.UpdateOffers();

        OnUserLvlUp(userLevel);
    }
    IEnumerator ShowWindowCoroutine(int level, Dictionary<int, int> reward)
    {
        yield return new WaitForSeconds(1f);

        // Energy is raised to energyLimit only when it is below it. For example, 12 of a limit of
        // 30 adds 18.
        if(Stock.instance.GetMaterialCount(Stock.ENERGY) < Stock.instance.energyLimit)
        {
            Stock.instance.Add(Stock.ENERGY, Stock.instance.energyLimit - Stock.instance.GetMaterialCount(Stock.ENERGY));
        }

        Hashtable table = new Hashtable();
        table.Add("bonuses", reward);
        table.Add("level", level);

        // No window is queued during the tutorial, though the energy top-up above still happens.
        if(!WorldManager.instance.IsTutorial){
            WindowManager.instance.AddWindowToQueue(WindowUtility.levelUpWindow, WindowPriority.High, table);
        }
    }

    protected virtual void OnUserLvlUp(int lvl)
    {
        if (UserLvlUp != null)
        {
            UserLvlUp(lvl);
        }

        // Listeners run first, then user data is synced, except in a friend's world.
        if (!WorldManager.instance.IsFriendWorld) {
            SocialNetworking.instance.SyncUserDataWebRequest();
        }
    }
    /// <summary>
    /// Clears the cached instance so the next access searches the scene again.
    /// </summary>
    private void OnDestroy()
    {
        _instance = null;
    }
}
