/*
 * Runs a cave window with requirement items to hand over, rewards with chance bars, and one
 * booster that raises those chances. OpenWindow builds the grids only on the first open after
 * creation or completion, and later opens just replace cavesData. Items report handovers through
 * Item.ItemCompleted, which recolors the begin button, while the window drives Reward and Item
 * objects through its static IncreaseRewardChance and WindowCompleted events. cavesData is shared
 * with Booster, which reads boostersUsed to grey out its button.
 */
using System;
using System.Collections;
using System.Linq;
using Caves;
using UnityEngine;
using Random = UnityEngine.Random;

public class CavesWindow : Window
{
    [SerializeField] private UIGrid GridItems;
    [SerializeField] private UIGrid GridRewards;
    [SerializeField] private UILabel title;
    [SerializeField] private UILabel rewardsTitle;
    [SerializeField] private UILabel beginLabel;

    [SerializeField] private Item ItemPrefab;
    [SerializeField] private Reward RewardPrefab;
    [SerializeField] private Booster booster;
    [SerializeField] private UISprite beginButton;

    private CavesWindowParam parameters;

    public static event Action<int> IncreaseRewardChance;
    public static event Action WindowCompleted;
    
    private GameDataModel.CavesData cavesData;

    /// <summary>
    /// Cleared by CompleteWindow so the next open rebuilds the grids.
    /// </summary>
    private bool IsInitialized;
    
    public override void OpenWindow(int id,  Hashtable contentParams)
    {
        base.OpenWindow(id);

        // contentParams must hold a "CavesData" entry of type CavesData; any other type yields
        // null.
        cavesData = contentParams["CavesData"] as GameDataModel.CavesData;

        if (!IsInitialized)
        {
            InitializeWindow(cavesData);
            IsInitialized = true;
        }
    }

    private void InitializeWindow(GameDataModel.CavesData cavesData)
    {
        title.text = Lang.localeDictionary[cavesData.Title];
        rewardsTitle.text = Lang.localeDictionary["flash:1535967941846"];
        beginLabel.text = Lang.localeDictionary["flash:1536055932179"];
        InitializeRequirements(cavesData);
        InitializeRewards(cavesData);
        InitializeBooster(cavesData);
        GridItems.Reposition();
        GridRewards.Reposition();
        Item.ItemCompleted += UpdateBeginButton;
        UpdateBeginButton(1);
    }

    private void UpdateBeginButton(int e)
    {
        // Any requirement still marked 0 keeps the button grey; the event argument is not read.
        foreach (var item in cavesData.CompletedRequirements)
        {
            if (item.Value == 0)
            {
                beginButton.spriteName = GRAY_BUTTON;
                return;
            }
        }
        beginButton.spriteName = GREEN_BUTTON;
    }

    private void InitializeRequirements(GameDataModel.CavesData cavesData)
    {
        // Starts false and is reassigned only when completion data exists and the key is non-zero;
        // otherwise the previous requirement's value is kept.
        var alreadyGiven = false;
        foreach (var requirement in cavesData.Requirements)
        {
            if (cavesData.CompletedRequirements.Count > 0 && requirement.Key != 0)
            {
                alreadyGiven = cavesData.CompletedRequirements[requirement.Key] == 1;
            }
            AddRequirementToGird(requirement.Key, requirement.Value, alreadyGiven);
            
        }
    }

    public void UseBooster()
    {
        // Only one booster may be applied per cave.
        if (cavesData.boostersUsed.Length > 0)
        {
            return;
        }
            
        Stock.instance.Take(cavesData.activeBooster.material, cavesData.activeBooster.count);
        
        SaveBooster(cavesData.activeBooster);
        // Read before SelectNextBooster replaces activeBooster, so the event carries the percent
        // actually applied.
        var usedPercent = cavesData.activeBooster.percent;
        
        SelectNextBooster();
        
        // The rebuilt booster view now shows greyed out, since boostersUsed is no longer empty.
        InitializeBooster(cavesData);
        
        // This passes the percent of the booster just used, as InitializeRewards counts the
        // percents of boosters actually used.
        IncreaseRewardChance(usedPercent);
    }

    public void CompleteWindow()
    {
        // Completion needs every requirement non-zero; otherwise nothing happens.
        foreach (var item in cavesData.CompletedRequirements)
        {
            if (item.Value == 0)
            {
                return;
            }
        }
        // WindowCompleted destroys the Item and Reward objects, so the open after IsInitialized is
        // cleared starts from empty grids.
        WindowCompleted();
        CloseWindow();
        IsInitialized = false;
    }

    private void SaveBooster(GameDataModel.Booster booster)
    {
        // Arrays have a fixed length, so the booster is appended through a list copy.
        var list = cavesData.boostersUsed.ToList();
        list.Add(booster);
        cavesData.boostersUsed = list.ToArray();
    }

    private void SelectNextBooster()
    {
        if (cavesData.Booster.Length > 1)
        {
            // Random.Range with int bounds excludes the upper one, giving 0 to Length - 1; draws
            // repeat until the booster differs from the active one in material, count or percent.
            var value = Random.Range(0, cavesData.Booster.Length);
            while (cavesData.activeBooster.material == cavesData.Booster[value].material &&
                   cavesData.activeBooster.count == cavesData.Booster[value].count &&
                   cavesData.activeBooster.percent == cavesData.Booster[value].percent)
            {
                value = Random.Range(0, cavesData.Booster.Length);
            }
            cavesData.activeBooster = cavesData.Booster[value];
            
        }
        else
        {
            cavesData.activeBooster = cavesData.Booster[0];
        }
    }

    private void AddRequirementToGird(int sid, int itemsNeeded, bool isAlreadyGiven)
    {

        var go = NGUITools.AddChild(GridItems.gameObject, ItemPrefab.gameObject);
        var item = go.GetComponent<Item>();

        item.SetObject(sid, itemsNeeded, isAlreadyGiven);

        GridItems.Reposition();
    }

    private void InitializeRewards(GameDataModel.CavesData cavesData)
    {
        var boosterPercent = 0;
        foreach (var booster in cavesData.boostersUsed)
        {
            boosterPercent += booster.percent;
        }

        foreach (var item in cavesData.Award)
        {
            // Each award's chance includes every used booster: an award of 20 with one used 15
            // booster shows 35.
            AddRewardToGird(item.material, item.count, item.percent+boosterPercent);
        }
    }

    private void AddRewardToGird(int sid, int count, int percent)
    {
        var go = NGUITools.AddChild(GridRewards.gameObject, RewardPrefab.gameObject);
        var reward = go.GetComponent<Reward>();

        reward.SetObject(sid, count, percent);

        GridItems.Reposition();
    }

    private void InitializeBooster(GameDataModel.CavesData cavesData)
    {
        // A material of 0 marks no active booster, so the first one is chosen.
        if (cavesData.activeBooster.material == 0)
        {
            cavesData.activeBooster = cavesData.Booster[0];
        }
        booster.SetObject(cavesData.activeBooster.material, cavesData.activeBooster.count, cavesData.activeBooster.percent, cavesData);
    }
}
