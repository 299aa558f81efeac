/*
 * Shows two annuity offers (left and right panels) and a pay bar of reward chests, all read from
 * AnnuityManager.instance. OpenWindow closes at once when the manager is not ready; otherwise
 * Redraw fills both panels, rebuilds the chests and sizes the progress bar. While enabled, the
 * window listens for Timer ticks to count down active annuities and daily rewards, and for the
 * manager's active-actions event to redraw. Button handlers pass buys, daily claims and chest
 * claims to the manager, then redraw or close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnnuityWindow : Window
{
    public UILabel title;
    /// <summary>
    /// Index 0 is the left panel and index 1 the right one; OnBuy, OnTick and OnGetDailyReward map
    /// positions onto these two slots.
    /// </summary>
    public AnnuityActionView[] actionsView;
    int[] actionsId;

    [Header("Progress Bar")]
    public UISprite progressBack;
    public UISprite progressOver;
    public UISprite progressMark;

    public GameObject chestPrefab;
    public Transform chestGrid;
    /// <summary>
    /// One entry per pay-bar segment, rebuilt by PlaceChests; OnRewardClick indexes it by the count
    /// of rewards already taken.
    /// </summary>
    AnnuityRewardItem[] payBarItems;

    /// <summary>
    /// Second overlay and marker used only by BarAnimation to sweep a highlight over the filled
    /// part of the bar.
    /// </summary>
    public UISprite progressOver2;
    public UISprite progressMark2;

    void Start()
    {
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);

        // Without server data, the fill steps would read manager state that is not there, so the
        // window logs and closes instead of drawing.
        if (!AnnuityManager.instance.IsReady)
        {
            Debug.LogWarning("Wait server response.\nClose window");
            CloseWindow();
            return;
        }
        transform.localScale = new Vector3(1.09f, 1.09f, 1f);
        Redraw();
    }

    void Redraw()
    {
        FillAction(actionsView[0], AnnuityManager.instance.GetActualLeft(), false);
        FillAction(actionsView[1], AnnuityManager.instance.GetActualRight(), false);
        PlaceChests(AnnuityManager.instance.GetActualBar());
        UpdateProgress(AnnuityManager.instance.GetBarRatio());
    }

    void FillAction(AnnuityActionView view, GameDataModel.AnnuityData data, bool isActive)
    {
        isActive = data.IsAcitve;
        bool haveDiscount = AnnuityManager.instance.HaveDiscount(data.position);
        // Example: a discount of 20 gives (100 - 20) / 100 = 0.8, so a price of 10 shows as "$8".
        // Without a discount the ratio stays 1 and the full price shows.
        float ratio = 1;
        if (haveDiscount)
        {
            ratio = (100f - data.discount) / 100f;
        }
        if (haveDiscount)
        {
            NGUITools.SetActive(view.discount.transform.parent.gameObject, true);
        } else
        {
            NGUITools.SetActive(view.discount.transform.parent.gameObject, false);
        }
        // The discount text is written even when its badge is hidden, so it is ready if the active
        // branch below turns the badge on.
        view.discount.text = data.discount.ToString() + "%";
        view.info.text = data.GetBonus() + " " + Lang.localeDictionary["flash:1539783109615"] + "\n" + data.GetDailyBonus() + " " + Lang.localeDictionary["flash:1539783122535"];
        view.days.text = data.days + " " + Lang.localeDictionary["flash:1539783143952"];
        view.buyLabel.text = Lang.localeDictionary["flash:1382952379751"];
        view.price.text = "$" + ratio * data.price;

        // Inactive offers show their profit percent on the get button and the passive background.
        // Active ones show the remaining days, force the discount badge on and let
        // UpdateDailyButton set the get button.
        if (!isActive)
        {
            view.left.text = string.Empty;
            view.percentOrGetLabel.text = data.profit.ToString() + "%";
            view.getButton.normalSprite = "GreenBttnSmall";
            view.backImage.spriteName = view.passiveImage;
        } else 
        {
            // Indexing activeActions by id requires an entry for every offer whose IsAcitve is
            // true; a missing id throws KeyNotFoundException.
            int timeLeft = AnnuityManager.instance.activeActions[data.id].timeLeft;
            view.left.text = Lang.localeDictionary["flash:1539783090129"] + "\n" + TimeConverter.timeToDays(timeLeft);
            view.backImage.spriteName = view.activeImage;
            NGUITools.SetActive(view.discount.transform.parent.gameObject, true);
            UpdateDailyButton(view, data.id);
        }
    }

    void PlaceChests(AnnuityManager.PayBarInfo info)
    {
        PlaceChests(info.bar, info.rewards, info.taken);
    }

    void PlaceChests(GameDataModel.PayBarData barData, int rewardCount, int takenCount)
    {
        // Each child is unparented before Destroy because Destroy only takes effect at the end of
        // the frame; without that, childCount would never drop and the loop would not end.
        while (chestGrid.childCount > 0)
        {
            Transform child = chestGrid.GetChild(0);
            child.parent = null;
            Destroy(child.gameObject);
        }

        int maxPos = progressBack.width;
        int segments = barData.borders.Count;
        payBarItems = new AnnuityRewardItem[segments];

        for (int i = 0; i < segments; i++)
        {
            GameObject chest = Instantiate(chestPrefab, chestGrid);
            payBarItems[i] = chest.GetComponent<AnnuityRewardItem>();
            // Chests sit at the right end of equal segments of the bar width. Example: width 600
            // and 3 borders give integer positions 200, 400 and 600, shifted left by 5 to 195, 395
            // and 595.
            chest.transform.localPosition = new Vector3((i + 1) * maxPos / segments - 5f /*magic num for align with bar*/, 0f, 0f);

            AnnuityRewardItem script = chest.GetComponent<AnnuityRewardItem>();
            script.ClickEvent += new System.EventHandler(OnRewardClick);

            // Chests below rewardCount are earned and those below takenCount are already claimed.
            // Example: 5 segments, 3 rewards, 1 taken: chest 0 is marked claimed, chests 1 and 2
            // keep their prefab state, and chests 3 and 4 are dimmed with their buttons disabled.
            bool needReward = i < rewardCount;
            bool reTaked = i < takenCount;
            // script.icons needs at least as many entries as there are segments.
            script.chestIcon.spriteName = script.icons[i];
            UpdateChest(script, needReward, reTaked);
        }
    }

    void UpdateChest(AnnuityRewardItem script, bool needReward, bool reTaked)
    {
        if (reTaked)
        {
            script.mark.SetActive(true);
            script.glow.SetActive(false);
            NGUITools.SetActive(script.chestIcon.gameObject, false);
        } else
        {
            script.mark.SetActive(false);
            // An earned but unclaimed chest goes through neither inner branch, so its glow and
            // button stay as the prefab set them.
            if (!needReward)
            {
                script.glow.SetActive(false);
                script.buttonScript.enabled = false;
                script.chestIcon.alpha = 0.5f;
            }
        }
    }

    void UpdateDailyButton(AnnuityActionView view, int annuityId)
    {
        // Once an annuity is active, the label switches to the get text. The button is green while
        // the manager reports the daily reward as claimable and gray otherwise.
        view.percentOrGetLabel.text = Lang.localeDictionary["flash:1480443546989"];
        if (AnnuityManager.instance.CanGetReward(annuityId))
        {
            view.getButton.normalSprite = "GreenBttnSmall";
        } else
        {
            view.getButton.normalSprite = "GrayBttnSmall";
        }
    }

    #region UIAnimations

    void UpdateProgress(float ratio)
    {
        // Example: ratio 0.4 with a back width of 500 gives an overlay width of 200 and puts the
        // marker at x 200.
        progressOver.width = Mathf.RoundToInt(ratio * progressBack.width);
        progressMark.transform.localPosition = new Vector3(progressOver.width, 0, 0);
    }

    #endregion

    #region UIButtons

    public void OnHelpClicked()
    {
        // Clearing the queue and then adding help before this window places the annuity window
        // behind the help window.
        WindowManager.instance.ClearQueue();
        WindowManager.instance.AddWindowToQueue(WindowUtility.annuityHelpWindow);
        WindowManager.instance.AddWindowToQueue(WindowUtility.annuityWindow);
    }

    public void OnBuy(GameObject sender)
    {
        GameDataModel.AnnuityPos pos;
        // Any sender other than the left buy button counts as the right position.
        if (sender == actionsView[0].buyButton.gameObject)
        {
            pos = GameDataModel.AnnuityPos.Left;
        } else
        {
            pos = GameDataModel.AnnuityPos.Right;
        }

        if (AnnuityManager.instance.CanProlongation(pos))
        {
            GameDataModel.AnnuityData data = AnnuityManager.instance.GetActual(pos);
            // The charge uses the manager's PriceRatio for the position and is compared with the
            // stock count of material 3. When short, the purchase window for that material opens
            // and this window is queued to follow it.
            float price = data.price * AnnuityManager.instance.PriceRatio(pos);
            if (Stock.instance.GetMaterialCount(3) < price)
            {
                WindowManager.instance.helper.OpenPurchaseWindow(3);
                WindowManager.instance.AddWindowToQueue(WindowUtility.annuityWindow);
            } else {
                AnnuityManager.instance.Buy(data.id);
                CloseWindow();
            }
        }
    }

    void OnTick()
    {
        Dictionary<int, AnnuityManager.ActiveAnnuity> dict = AnnuityManager.instance.activeActions;
        foreach (AnnuityManager.ActiveAnnuity annuity in dict.Values)
        {
            AnnuityActionView view;
            if (annuity.position == GameDataModel.AnnuityPos.Left)
            {
                view = actionsView[0];
            } else
            {
                view = actionsView[1];
            }
            // Remaining time is the server's timeLeft minus the seconds elapsed since answerTime.
            // Example: timeLeft 86400, answerTime 1000 and now 4600 give 82800 left.
            int deltaTime =  UnixTime.instance.GetNowTime() - annuity.answerTime;
            int left = annuity.timeLeft - deltaTime;
            // Once any annuity runs out, the manager is asked to reload active actions and the
            // window closes; returning stops the loop over the dictionary right away.
            if (left <= 0)
            {
                AnnuityManager.instance.GetActiveActions();
                CloseWindow();
                return;
            }
            view.left.text = Lang.localeDictionary["flash:1539783090129"] + "\n" + TimeConverter.timeToDays(left);
            if (!annuity.canTake)
            {
                int timeNow = UnixTime.instance.GetNowTime();
                // The next daily reward is due at answerTime plus nextDay. Once that moment has
                // passed, the manager marks the reward takeable and the button is refreshed; until
                // then the get label shows the countdown.
                int rewardDate = annuity.nextDay + annuity.answerTime;
                if (rewardDate - timeNow < 0)
                {
                    AnnuityManager.instance.TimeToTake(annuity.id);
                    UpdateDailyButton(view, annuity.id);
                } else
                {
                    view.percentOrGetLabel.text = TimeConverter.timeToDays(rewardDate - timeNow);
                }
            }
        }
    }

    void OnGetActiveActions(object sender, System.EventArgs args)
    {
        Redraw();
    }

    void OnRewardClick(object sender, System.EventArgs args)
    {
        Debug.Log("On reward clicked");
        AnnuityManager.PayBarInfo info = AnnuityManager.instance.GetActualBar();
        // A click on any chest claims the next unclaimed one, at index taken, not the chest that
        // was clicked. The index is read before TakePayBarReward so that same chest is marked
        // afterwards. Nothing happens once the taken count has reached the earned count.
        if (info.taken < info.rewards)
        {
            SoundManager.Instance.PlaySingle("Click");
            int index = info.taken;
            Dictionary<int, int> reward = AnnuityManager.instance.TakePayBarReward();
            FlyTreasure(reward, payBarItems[index].transform);
            UpdateChest(payBarItems[index], true, true);
        }
    }

    void FlyTreasure(Dictionary<int, int> treasure, Transform flyFrom)
    {
        foreach (KeyValuePair<int, int> item in treasure)
        {
            // Each reward is added to the stock, and a fly animation starts from the chest.
            Stock.instance.Add(item.Key, item.Value);
            Window.MakeFly(item.Key, flyFrom, 5f);
        }
    }

    public void OnGetDailyReward(UIButton sender)
    {
        Debug.Log("OnAnnuityGet");

        GameDataModel.AnnuityPos pos;
        if (actionsView[0].getButton == sender)
        {
            pos = GameDataModel.AnnuityPos.Left;
        } else
        {
            pos = GameDataModel.AnnuityPos.Right;
        }
        GameDataModel.AnnuityData data = AnnuityManager.instance.GetActual(pos);
        // This lookup requires the current offer at this position to be active.
        bool canTake = AnnuityManager.instance.activeActions[data.id].canTake;
        if (canTake)
        {
            AnnuityManager.instance.GetDailyReward(data.id);
            Redraw();
        } else
        {
            Debug.LogWarning("Сегодня награда для " + pos.ToString() + "уже забрана");
        }
    }

    #endregion

    /// <summary>
    /// Loops for as long as it runs: the second overlay sweeps from 0 to the filled width at 300
    /// units per second and fades over the last quarter, then hides for 0.2 plus 3.7 seconds.
    /// Example: at ratio 0.9 the alpha is (1 - 0.9) * 4 = 0.4. A filled width of 0 skips the sweep.
    /// </summary>
    IEnumerator BarAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        while (true)
        {
            int limit = progressOver.width;
            int speed = 300;
            float x = 0;
            NGUITools.SetActive(progressOver2.gameObject, true);
            progressOver2.alpha = 1;
            while (x < limit)
            {
                progressOver2.width = (int)x;
                progressMark2.transform.localPosition = new Vector3(x, 0, 0);
                x += speed * Time.deltaTime;
                float ratio = x / limit;
                if (ratio > 0.75)
                {
                    progressOver2.alpha = (1 - ratio) * 4;
                }
                yield return null;
            }
            yield return new WaitForSeconds(0.2f);
            NGUITools.SetActive(progressOver2.gameObject, false);
            yield return new WaitForSeconds(3.7f);
        }
    }

    void OnEnable()
    {
        // The tick handler is attached only when some annuity was active at enable time. OnDisable
        // removes it either way, which is harmless if it was never added.
        if (AnnuityManager.instance.activeActions.Count > 0)
        {
            Timer.OnTick += OnTick;
        }
        AnnuityManager.instance.GetActiveActionsEvent += OnGetActiveActions;
        // The sweep animation starts only when more than 15 percent of the bar is filled.
        if (AnnuityManager.instance.GetBarRatio() > 0.15f)
        {
            StartCoroutine(BarAnimation());
        }
    }

    void OnDisable()
    {
        StopCoroutine("BarAnimation");
        Timer.OnTick -= OnTick;
        AnnuityManager.instance.GetActiveActionsEvent -= OnGetActiveActions;
    }
}
 
/// <summary>
/// Inspector-set widgets of one offer panel; passiveImage and activeImage are sprite names that
/// FillAction swaps onto backImage.
/// </summary>
[System.Serializable]
public class AnnuityActionView
{
    [Header("Action")]
    public UILabel left;
    public UILabel discount;
    public UI2DSprite prize;
    public UILabel info;
    public UILabel days;

    [Header("Back image")]
    public UISprite backImage;
    public string passiveImage;
    public string activeImage;

    [Header("Buy button")]
    public UILabel buyLabel;
    public UILabel price;
    public UIButton buyButton;

    [Header("Percent or Get button")]
    public UILabel percentOrGetLabel;
    public UIButton getButton;
}
