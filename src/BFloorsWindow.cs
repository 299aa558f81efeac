/*
 * Runs the upgrade window for a multi-level BFloors unit passed in the open parameters, with its
 * level data looked up by sid. Each click either costs material 3 (BuyButton) or spends a full set
 * of added materials (ExchangeButton). Both paths go through ButtonAction, which raises the unit's
 * capacity and pays a per-click treasure. The click that fills a level pays a level treasure and
 * moves to the next level; on the last level it turns the unit golden and closes the window. Stage
 * sprites loaded on open are stacked, faded by progress and unloaded on close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class BFloorsWindow : Window
{
    [SerializeField] UILabel titleLabel;
    [SerializeField] UILabel stageLabel;
    [SerializeField] UILabel stageCountLabel;
    [SerializeField] UILabel exchangeButtonLabel;
    [SerializeField] UILabel buyButtonLabel;
    [SerializeField] UILabel skipPriceLabel;
    [SerializeField] UILabel clicksCount;

    [SerializeField] UISprite progressBar;
    [SerializeField] UISprite exchangeButtonSprite;
    [SerializeField] GameObject sprites;

    [SerializeField] List<UI2DSprite> stageSprites;
    [SerializeField] List<Sprite> loadedSprites;

    [SerializeField] BFloorsItem[] bFloorsItemPrefab;

    /// <summary>
    /// unitLevel is 1-based and is read as unitLevel - 1 to index the level list, so it must stay
    /// between 1 and levelsCount.
    /// </summary>
    private BFloors bFloorsUnit;
    private int levelsCount;
    private int sid;
    /// <summary>
    /// Reused as a per-item temporary by InitializationBFloorsItems.
    /// </summary>
    private bool isAlreadyAdd;
    private GameDataModel.BFloorsData bFloorsData;
    /// <summary>
    /// Shared buffer that Treasures.Generate fills through ref; each bonus method clears it first.
    /// </summary>
    private Dictionary<int, int> refBonus = new Dictionary<int, int>();

    private void Initialization(int sid)
    {

        bFloorsData = GameData.GetModel<GameDataModel.BFloorsDataModel>().GetData(sid);
        levelsCount = bFloorsData.BFloorsLevels.BFloorsLevelsList.Count;

        InitializationBFloorsItems();
        SetLocales();
        SetSprite();

        UpdateWindow();
        CheckCompleteOneKick();
    }

    private void InitializationBFloorsItems()
    {

        // bFloorsItemPrefab needs at least as many entries as MaterialSid. An item counts as added
        // when its sid, as a string, is in the unit's formulaId, matching how
        // AddButtonFromBFloorsItem stores it.
        for (int i = 0; i < bFloorsData.MaterialSid.Count; i++)
        {
            isAlreadyAdd = bFloorsUnit.formulaId.Contains(bFloorsData.MaterialSid[i].ToString());
            bFloorsItemPrefab[i].Initialization(bFloorsData.MaterialSid[i], isAlreadyAdd);
        }
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary[bFloorsData.Title];
        stageLabel.text = Lang.localeDictionary["flash:1397573560652"];
        exchangeButtonLabel.text = Lang.localeDictionary["flash:1393580181245"];
        buyButtonLabel.text = Lang.localeDictionary["flash:1393580181245"];
    }

    private void SetSprite()
    {
        // Level images are loaded from Resources by unit sid and 1-based level number. The first
        // missing file logs an error and stops the loop, keeping the sprites loaded so far. All
        // sprites share one position, and depth i + 1 draws each higher stage over the lower ones.
        for (int i = 1; i <= levelsCount; i++)
        {
            Sprite s = Resources.Load<Sprite>("BigSprites/BFloors/" + bFloorsUnit.unitData.sid + "/" + i.ToString());

            if (!s)
            {
                Debug.LogError("you need add icons for BFloors " + bFloorsUnit.unitData.sid + " to Resources/BigSprites/BFloors/");
                return;
            }
            loadedSprites.Add(s);

            GameObject spriteObject = NGUITools.AddChild(sprites);
            UI2DSprite sprite = spriteObject.AddComponent<UI2DSprite>();
            sprite.sprite2D = s;

            SpriteManager.MakeSpritePerfect(sprite, 300, 300);
            sprite.transform.localPosition = new Vector3(0, 75, 0);
            sprite.GetComponent<UIWidget>().depth = i + 1;
            stageSprites.Add(sprite);
        }
    }

    private void UpdateSprite()
    {
        for (int i = 0; i < stageSprites.Count; i++)
        {
            // Stages below the current level are fully shown, later ones are hidden, and the
            // current one fades in by its share of clicks. Example: level 2 of 3 with capacity 3
            // of cCount 10 gives alphas 1, 0.3 and 0.
            if (bFloorsUnit.unitLevel - 1 < i)
            {
                stageSprites[i].alpha = 0;
            }
            else if (bFloorsUnit.unitLevel - 1 > i)
            {
                stageSprites[i].alpha = 1;
            }
            else
            {
                stageSprites[i].alpha = (float) bFloorsUnit.capacity / bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].cCount;
            }
        }
    }

    private void UpdateWindow()
    {
        stageCountLabel.text = bFloorsUnit.unitLevel + "/" + levelsCount;
        // The skip price is the value under the first key of the level's skip dictionary, so that
        // dictionary needs at least one entry.
        skipPriceLabel.text = bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].skip[bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].skip.Keys.FirstOrDefault()].ToString();
        clicksCount.text = bFloorsUnit.capacity + "/" + bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].cCount;
        progressBar.fillAmount = (float)bFloorsUnit.capacity / bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].cCount;
        CheckCompleteOneKick();
        UpdateSprite();
    }

    public void ExchangeButton()
    {
        // Acts only when every item slot has a material added; the set is then cleared and one
        // click is applied without charging.
        if (bFloorsUnit.formulaId.Count >= bFloorsItemPrefab.Length )
        {
            bFloorsUnit.formulaId.Clear();
            ButtonAction(false);
            InitializationBFloorsItems();
        } else
        {
            return;
        }
    }

    public void BuyButton()
    {
        ButtonAction(true);
    }

    private void ButtonAction(bool IsButtonForBuy)
    {
        // A difference of 1 means this click completes the level. Example: cCount 10 and capacity
        // 9.
        if (bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].cCount - bFloorsUnit.capacity == 1)
        {
            if (bFloorsUnit.unitLevel == levelsCount)
            {
                // On the last level, capacity reaches cCount, the unit turns golden and the window
                // closes. The method returns before UpdateWindow.
                bFloorsUnit.capacity++;
                bFloorsUnit.TransformBFloorsToGolden();
                if (IsButtonForBuy)
                {
                    TakeMoney();
                }
                CloseWindow();
                GenerateAndInstantiateLevelBonus();
                bFloorsUnit.UpdateUnit();
                return;
            }
            // The level bonus is generated before unitLevel is raised because it reads the
            // treasure of the level at unitLevel - 1.
            GenerateAndInstantiateLevelBonus();
            bFloorsUnit.unitLevel++;
            bFloorsUnit.capacity = 0;
            bFloorsUnit.UpdateUnit();
        }
        else
        {
            bFloorsUnit.capacity++;
            GenerateAndInstantiateKickBonus();
        }

        if (IsButtonForBuy)
        {
            TakeMoney();
        }

        UpdateWindow();
    }

    private void GenerateAndInstantiateKickBonus()
    {

        refBonus.Clear();

        // Per-click rewards are added to the stock and flown from this window's transform.
        Treasures.instance.Generate(bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].treasure, false, ref refBonus, Treasures.TreasureType.SIMPLE);

        foreach (KeyValuePair<int, int> bonus in refBonus)
        {
            Stock.instance.Add(bonus.Key, bonus.Value);
            Window.MakeFly(bonus.Key, transform,0);
        }

    }

    private void GenerateAndInstantiateLevelBonus()
    {

        refBonus.Clear();

        // The generated rewards go both into a queued reward window and straight into the stock.
        // The window closes itself here only for levels strictly between the first and the last.
        Treasures.instance.Generate(bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].eTreasure, false, ref refBonus,Treasures.TreasureType.SIMPLE);
        Hashtable ht = new Hashtable() { { "id", sid }, { "SingledecorUpgradeReward", refBonus} };
        WindowManager.instance.AddWindowToQueue(WindowUtility.singledecorRewardWindow, WindowPriority.Normal, ht);

        foreach (KeyValuePair<int, int> bonus in refBonus)
        {
            Stock.instance.Add(bonus.Key, bonus.Value);
        }

        if (bFloorsUnit.unitLevel > 1 && bFloorsUnit.unitLevel < levelsCount)
        {
            CloseWindow();
        }
       
    }

    private void TakeMoney()
    {
        // When the count of material 3 is below the skip price, the purchase window opens and
        // nothing is taken. Otherwise the price is taken along with a skip statistics record for
        // this unit.
        if (Stock.instance.GetMaterialCount(3) < bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].skip[bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].skip.Keys.FirstOrDefault()])
        {
            WindowManager.instance.helper.OpenPurchaseWindow(3);
        }
        else
        {
            StatData statData = new StatData() { StatType = StatisticType.objects, Controller = bFloorsUnit.type, Action = "skip", Sid = bFloorsUnit.sid.ToString() };
            Stock.instance.Take(3, bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].skip[bFloorsData.BFloorsLevels.BFloorsLevelsList[bFloorsUnit.unitLevel - 1].skip.Keys.FirstOrDefault()], statData);
        }
    }

    public void AddButtonFromBFloorsItem(int sid)
    {
        // Stored as a string so the Contains check in InitializationBFloorsItems finds it. One
        // unit of the material is taken, the world copy of the unit is updated under its island
        // name, and the button and items are refreshed.
        bFloorsUnit.formulaId.Add(sid.ToString());
        Stock.instance.Take(sid, 1, null);
        WorldManager.instance.UpdateUnit(bFloorsUnit.replace.unitIsland.name, bFloorsUnit);
        CheckCompleteOneKick();
        InitializationBFloorsItems();
    }

    private void CheckCompleteOneKick()
    {
        exchangeButtonSprite.spriteName = bFloorsUnit.formulaId.Count >= bFloorsItemPrefab.Length ? YELLOW_BUTTON : GRAY_BUTTON;
    }

    private void ClearAndUnloadSprites()
    {
        // SetSprite adds to stageSprites and loadedSprites together, so both lists have the same
        // count here. The reference is dropped before UnloadAsset, and both lists are cleared so
        // the next open reloads from scratch.
        for (int i = 0; i < loadedSprites.Count; i++ )
        {
            stageSprites[i].sprite2D = null;
            Resources.UnloadAsset(loadedSprites[i]);
            Destroy(stageSprites[i].gameObject);
        }
        stageSprites.Clear();
        loadedSprites.Clear();
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, contentParams);
        // contentParams must hold a BFloors under "bFloorsUnit" and an int under "sid". The unit
        // is set first because Initialization reads it throughout.
        bFloorsUnit = (BFloors)contentParams["bFloorsUnit"];
        Initialization((int)contentParams["sid"]);
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        ClearObjects();
        ClearAndUnloadSprites();
    }
}
