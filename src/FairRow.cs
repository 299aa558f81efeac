/*
 * Drives one row of a fair. Each click spends one unit of the row's material to add a kick;
 * reaching a quarter, a half and three quarters of the required kicks unlocks three sub-prizes,
 * and the main prize unlocks at full. Init must come first: it rolls the display treasures and
 * skins the row, then Redraw maps the saved kicks and receivedPrizes onto the bar and buttons. The
 * save object passed in is changed in place, and receivedPrizes doubles as the index of the next
 * prize, so prizes are claimed in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class FairRow : MonoBehaviour
{
    [Header("Material")] public UI2DSprite materialSprite;
    public UILabel materialCountLabel;
    public UILabel progressLabel;
    public UISprite progressBar;

    [Header("Intermediate prizes")] public UI2DSprite[] steps;
    public UILabel[] stepsCount;
    public GameObject[] glows;

    [Header("Main prize")] public UI2DSprite prizeSprite;
    public UIButton prizeButton;
    public UILabel prizeButtonLabel;

    private FairRowProperty properties;

    private GameDataModel.FairBarData model;

    private FairBarSaveData rowSaveData;

    /// <summary>
    /// One rolled treasure per entry of model.treasures; the last is the main prize and the others
    /// feed the sub-prize slots.
    /// </summary>
    private TreasuresItemVO[] treasures;

    private bool isLock;

    private void Start()
    {
        prizeButtonLabel.text = Lang.localeDictionary["flash:1480443546989"];
    }

    public void Init(FairRowProperty data, GameDataModel.FairBarData barData, FairBarSaveData save)
    {
        properties = data;
        model = barData;
        rowSaveData = save;
        treasures = new TreasuresItemVO[model.treasures.Length];

        for (int i = 0; i < model.treasures.Length; i++)
        {
            var pool = new Dictionary<int, int>();
            // These rolls only drive the icons and counts; FlyTreasure rolls the treasure again
            // when it is actually granted.
            List<TreasuresItemVO> generated = Treasures.instance.Generate(model.treasures[i], false, ref pool, Treasures.TreasureType.SIMPLE);
            treasures[i] = generated[0];
        }

        InitSkin();
        Redraw();
    }

    public void LockButtons()
    {
        isLock = true;
    }

    /// <summary>
    /// Each call claims at most the next reached prize, so three calls can claim all three
    /// sub-prizes, and then OnPickup tries the main one.
    /// </summary>
    public void GetAll()
    {
        TryPickupSubPrize(0);
        TryPickupSubPrize(1);
        TryPickupSubPrize(2);
        OnPickup();
    }

    private void InitSkin()
    {
        materialSprite.sprite2D = SpriteManager.instance.GetSprite(model.material);
        for (int i = 0; i < model.treasures.Length - 1; i++)
        {
            steps[i].sprite2D = SpriteManager.instance.GetSprite(treasures[i].sid);
            stepsCount[i].text = "x" + treasures[i].count;
        }

        prizeSprite.sprite2D = SpriteManager.instance.GetSprite(treasures[treasures.Length - 1].sid);

        switch (properties.color)
        {
            case FairColor.GREEN_TAB:
                progressBar.spriteName = "fair_prog_green";
                break;

            case FairColor.BLUE:
                progressBar.spriteName = "fair_prog_blue";
                break;

            case FairColor.RED_TAB:
                progressBar.spriteName = "fair_prog_red";
                break;

            case FairColor.YELLOW_TAB:
                progressBar.spriteName = "fair_prog_yellow";
                break;
        }
    }

    public void Redraw()
    {
        materialCountLabel.text = "x" + Stock.instance.GetMaterialCount(properties.material);

        progressLabel.text = rowSaveData.kicks + "/" + model.kicks;

        // Example: 6 of 8 kicks fills 0.75 of the bar and marks the 25, 50 and 75 percent prizes
        // as reached.
        progressBar.fillAmount = (float) rowSaveData.kicks / (float) model.kicks;
        UpdateSubPrize(0, ((float) rowSaveData.kicks / (float) model.kicks >= 0.25f), (rowSaveData.receivedPrizes > 0));
        UpdateSubPrize(1, ((float) rowSaveData.kicks / (float) model.kicks >= 0.5f), (rowSaveData.receivedPrizes > 1));
        UpdateSubPrize(2, ((float) rowSaveData.kicks / (float) model.kicks >= 0.75f), (rowSaveData.receivedPrizes > 2));

        // Once every treasure, main prize included, is claimed, the button hides; before that it
        // works only when kicks are exactly full.
        if (rowSaveData.receivedPrizes >= model.treasures.Length)
        {
            NGUITools.SetActive(prizeButton.gameObject, false);
            prizeButton.normalSprite = "GrayBttn64";
        }
        else
        {
            if (rowSaveData.kicks == model.kicks)
            {
                prizeButton.enabled = true;
                prizeButton.normalSprite = "YellowBttn64";
            }
            else
            {
                prizeButton.enabled = false;
                prizeButton.normalSprite = "GrayBttn64";
            }
        }
    }

    private void UpdateSubPrize(int i, bool needReward, bool gotReward)
    {
        // Claimed slots are hidden; reached ones get an active button, a scale tween and a glow,
        // and unreached ones are left as they are.
        if (gotReward)
        {
            NGUITools.SetActive(steps[i].transform.parent.gameObject, false);
        }
        else
        {
            if (needReward)
            {
                steps[i].gameObject.GetComponent<UIButton>().enabled = true;
                steps[i].gameObject.GetComponent<TweenScale>().enabled = true;
                NGUITools.SetActive(glows[i], true);
            }
        }
    }

    public void OnHelp()
    {
        Others.FindUtil.Find(model.material);
    }

    public void OnPickup()
    {
        if (rowSaveData.kicks == model.kicks && rowSaveData.receivedPrizes < model.treasures.Length)
        {
            // While sub-prizes are still unclaimed, the main button claims the next one instead of
            // the main prize.
            if (rowSaveData.receivedPrizes < 3)
            {
                TryPickupSubPrize(2);
            }
            else
            {
                // The main prize is the last entry of model.treasures.
                FlyTreasure(model.treasures[model.treasures.Length - 1], prizeSprite.transform);
                NGUITools.SetActive(prizeButton.gameObject, false);
                rowSaveData.receivedPrizes += 1;
            }
        }
    }

    void FlyTreasure(string treasureName, Transform flyFrom)
    {
        var window = WindowManager.instance.GetWindow<FairWindow>(WindowUtility.fairWindow);

        var pool = new Dictionary<int, int>();
        // The roll fills pool with sid and amount pairs, and each pair goes to stock with a flying
        // icon.
        Treasures.instance.Generate(treasureName, false, ref pool, Treasures.TreasureType.SIMPLE);
        foreach (var pair in pool)
        {
            Stock.instance.Add(pair.Key, pair.Value);
            Window.MakeFly(pair.Key, flyFrom, 5.0f);
        }
    }

    public void OnClick()
    {
        if (isLock)
        {
            Debug.Log("button is lock");
            return;
        }
        else
        {
            SoundManager.Instance.PlaySingle("Click");
        }

        // A full bar takes no more material.
        if (rowSaveData.kicks == model.kicks) return;

        // Without material the search helper opens; otherwise one unit becomes one kick, e.g. 1/8
        // goes to 2/8 and reaches the 25 percent prize.
        if (Stock.instance.GetMaterialCount(model.material) < 1)
        {
            Others.FindUtil.Find(model.material);
        }
        else
        {
            Stock.instance.Take(model.material, 1);
            rowSaveData.kicks += 1;
            Redraw();
        }
    }

    public void OnGet25()
    {
        TryPickupSubPrize(0);
    }

    public void OnGet50()
    {
        TryPickupSubPrize(1);
    }

    public void OnGet75()
    {
        TryPickupSubPrize(2);
    }

    void TryPickupSubPrize(int num)
    {
        // Claims the lowest prize that is reached and unclaimed, but not beyond index num.
        // Example: 6 of 8 kicks, one prize claimed and num 2 claims index 1, not 2; with num 0
        // nothing is claimed.
        if ((float) rowSaveData.kicks / (float) model.kicks >= 0.25f && rowSaveData.receivedPrizes < 1)
        {
            PickupCoin(0);
        }
        else
        {
            if (num > 0 && (float) rowSaveData.kicks / (float) model.kicks >= 0.5f && rowSaveData.receivedPrizes < 2)
            {
                PickupCoin(1);
            }
            else
            {
                if (num > 1 && (float) rowSaveData.kicks / (float) model.kicks >= 0.75f &&
                    rowSaveData.receivedPrizes < 3)
                {
                    PickupCoin(2);
                }
            }
        }
    }

    private void PickupCoin(int i)
    {
        FlyTreasure(model.treasures[i], steps[i].transform);
        NGUITools.SetActive(steps[i].transform.parent.gameObject, false);
        // Counting the claim here moves the next call on to the following prize.
        rowSaveData.receivedPrizes += 1;
    }
}
