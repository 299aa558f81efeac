/*
 * Results window shown after a duck shooter round. OpenWindow receives the main window and the
 * round score, and Initialization then refreshes the labels, progress bar, stars, pending rewards
 * and free-life timer from Stock and the mini game save. Rewards are claimed strictly in order:
 * rewardWaitTaken counts thresholds reached by the saved score minus rewards already taken, and
 * each claim generates the treasure at index rewardTaken. While lives are low, a countdown on
 * Timer.OnTick grants material 631 when it runs out. OnEnable and OnDisable attach the
 * stock-update and room handlers for the time the window is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SaveManagerNamespace;

public class DuckShooterRewardWindow : Window
{
    #region LOCALE UI
    [SerializeField]
    private UILabel currentResultScoreLabel;
    [SerializeField]
    private UILabel currentResultTitleLabel;
    [SerializeField]
    private UILabel windowTitleLabel;
    [SerializeField]
    private UILabel lifeTitleLabel;
    [SerializeField]
    private UILabel lifeCountLabel;
    [SerializeField]
    private UILabel lifeTimerLabel;
    [SerializeField]
    private UILabel rewardTitleLabel;
    [SerializeField]
    private UILabel rewardScoreLabel;
    [SerializeField]
    private UILabel commonTitleLabel;
    [SerializeField]
    private UILabel commonScoreLabel;
    [SerializeField]
    private UI2DSprite rewardSprite;
    [SerializeField]
    private UISprite rewardProgressBar;
    [SerializeField]
    private UILabel playAgainButtonLabel;
    [SerializeField]
    private UISprite playAgainBtuttonSprite;
    [SerializeField]
    private UILabel closeGameLabel;
    [SerializeField]
    private UISprite rewardTreasureGlowSprite;
    [SerializeField]
    private TweenScale rewardTweenScale;
    [SerializeField]
    private TweenRotation rewardTweenRotatin;
    [SerializeField]
    private GameObject leaderboardButton;
    #endregion
    #region REWARD ITEMS
    [SerializeField]
    private List<DuckShooterRewardItem> rewardItems;
    #endregion
    /// <summary>
    /// Reward thresholds and treasures; the list is indexed in step with rewardItems, so the two
    /// lists need matching lengths.
    /// </summary>
    private GameDataModel.DuckShooterData miniGameData;
    private DuckShooterMiniGame miniGame;
    private DuckShooterMainWindow mainWindow;
    private GameDataModel.GameRatingData gameRatingData;
    private int currentScore;
    private int commonScore;
    /// <summary>
    /// Rewards earned but not yet claimed; it decides whether the buttons claim a reward, preview
    /// one or start a new game.
    /// </summary>
    private int rewardWaitTaken;
    private int currentRewardId;
    /// <summary>
    /// Remaining countdown, lowered by one on every Timer.OnTick.
    /// </summary>
    private int lifeTimer;
    private int timeForNextFreeLife;
    /// <summary>
    /// Unix time read from prefs marking when the current free-life wait began; 0 means none was
    /// stored.
    /// </summary>
    private int currentSaveTimer;
    /// <summary>
    /// The timer shows and runs only while stock lives plus start lives are at most 2; a total of 3
    /// hides it.
    /// </summary>
    private const int MINIMUM_LIFE = 2;
    public UIButton rewardButton;

    /// <summary>
    /// References are resolved in Awake because SetLocales in Start reads miniGame.miniGameSave.
    /// </summary>
    private void Awake()
    {
        SetData();
    }

    private void Start()
    {
        SetLocales();
        InitializationRewardItems();
    }

    private void SetData()
    {
        miniGameData = MiniGameManager.instance.GetMiniGameData.duckShooterData;
        gameRatingData = GameRatingManager.instance.GetGameRatingData.gameRatingData;
        // The "as" cast gives null when the current mini game is another type, and later methods
        // dereference miniGame without checks.
        miniGame = MiniGameManager.instance.GetCurrentMiniGame as DuckShooterMiniGame;
    }

    private void SetLocales()
    {
        windowTitleLabel.text = Lang.localeDictionary["flash:1549956259435"];
        lifeTitleLabel.text = Lang.localeDictionary["flash:1549960970613"];
        rewardTitleLabel.text = Lang.localeDictionary["flash:1521539520288"];
        currentResultTitleLabel.text = Lang.localeDictionary["flash:1521539388209"];
        closeGameLabel.text = Lang.localeDictionary["flash:1521539412544"];
        playAgainButtonLabel.text = Lang.localeDictionary["flash:1549900934329"];
        commonTitleLabel.text = Lang.localeDictionary["flash:1524653597948"];

        // At level 10 the play-again label and gray sprite change, and PlayAgainButton also
        // refuses to restart at that level.
        if (miniGame.miniGameSave.level == 10)
        {
            playAgainButtonLabel.text = Lang.localeDictionary["flash:1550658682223"];
            playAgainBtuttonSprite.spriteName = GRAY_BUTTON;
        }
    }

    private void InitializationRewardItems()
    {
        // Each item's id is its list index, which SetChoosedRewardButton receives on click.
        for (int i = 0, n = rewardItems.Count; i < n; i++)
        {
            rewardItems[i].Initialization(i, SetChoosedRewardButton);
        }
    }

    /// <summary>
    /// commonScore must be read from the save before UpdateRatingReward, which compares thresholds
    /// against it.
    /// </summary>
    private void Initialization(DuckShooterMainWindow window, int score)
    {
        currentScore = score;
        mainWindow = window;
        IdentifyRoom();
        commonScore = miniGame.miniGameSave.score;
        UpdateRatingReward();
        UpdateLocales();
        UpdateProgressBar();
        UpdateStar();
        UpdateTimer();
    }

    private void IdentifyRoom()
    {
        // The room reply is handled by GetLeaderboardButton, which OnEnable subscribes to
        // OnGetRoom.
        if (FacebookManager.IsLoggedToFB)
        {
            GameRatingManager.instance.GetRoomByFkFromServer();
        }
    }

    /// <summary>
    /// Hides the reward preview once every configured reward has been claimed; either branch just
    /// returns.
    /// </summary>
    private void CkeckForTakeAllRewards()
    {
        if (miniGame.miniGameSave.rewardTaken >= miniGameData.DuckShooterRewards.Count)
        {
            NGUITools.SetActive(rewardTitleLabel.gameObject, false);
            NGUITools.SetActive(rewardSprite.gameObject, false);
            NGUITools.SetActive(rewardScoreLabel.gameObject, false);
            return;
        }else
        {
            return;
        }
    }

    private void UpdateLocales()
    {
        Debug.Log("CURENTSCORELABEL : " + currentScore);
        currentResultScoreLabel.text = currentScore.ToString();
        // Lives shown are stock lives plus unused start lives, e.g. 1 in stock and 2 start lives
        // shows 3.
        lifeCountLabel.text = (Stock.instance.GetMaterialCount(Stock.DUCK_SHOOTER_LIFE) + miniGame.miniGameSave.startLifes).ToString();
        // Shows the rating material stock rather than the saved score; this method also runs on
        // every Stock.OnStockUpdate.
        commonScoreLabel.text = Stock.instance.GetMaterialCount(gameRatingData.RatingMaterialSid).ToString();
    }

    /// <summary>
    /// Remaining time is the configured period minus the time since the stored start. With a period
    /// of 600 and a start 250 units ago, lifeTimer becomes 350. A wait longer than the period gives
    /// a negative value, which grants one life on the next tick.
    /// </summary>
    private void UpdateTimer()
    {

        if (Stock.instance.GetMaterialCount(Stock.DUCK_SHOOTER_LIFE) + miniGame.miniGameSave.startLifes > MINIMUM_LIFE)
        {
            NGUITools.SetActive(lifeTimerLabel.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(lifeTimerLabel.gameObject, true);
            currentSaveTimer = (int)PrefsManager.GetObj(PrefsTypes.DuckShooterNextFreeLifeTimer);
            Debug.Log("SAVETIME: " + currentSaveTimer);
            // No stored start yet, so the current time is stored and read back as the start of the
            // wait.
            if (currentSaveTimer == 0)
            {
                PrefsManager.SetObj(PrefsTypes.DuckShooterNextFreeLifeTimer, UnixTime.instance.GetNowTime());
                currentSaveTimer = (int)PrefsManager.GetObj(PrefsTypes.DuckShooterNextFreeLifeTimer);
            }
            var timeDifference = UnixTime.instance.GetNowTime() - currentSaveTimer;
            Debug.Log("LEFTTI<ME: " + timeDifference);
            lifeTimer = GetTimeForNextFreeLife() - timeDifference;
            Debug.Log("LIFTIMEEEER: " + lifeTimer);
            // Removing before adding leaves exactly one handler, even when UpdateTimer runs more
            // than once.
            Timer.OnTick -= Timer_OnTick;
            Timer.OnTick += Timer_OnTick;
        }
    }

    /// <summary>
    /// Returns ScoreCount of the material entry whose Sid is 631, and the last match wins. If
    /// nothing matches, the field keeps its previous value, 0 before any match.
    /// </summary>
    private int GetTimeForNextFreeLife()
    {
        for (int i = 0; i < MiniGameManager.instance.GetMiniGameData.duckShooterMaterialData.Count; i++)
        {
            if (MiniGameManager.instance.GetMiniGameData.duckShooterMaterialData[i].Sid == 631)
            {
                timeForNextFreeLife = MiniGameManager.instance.GetMiniGameData.duckShooterMaterialData[i].ScoreCount;
            }
        }

        return timeForNextFreeLife;
    }


    /// <summary>
    /// Shows the remaining time clamped at zero, then counts down. Once it passes below zero, it
    /// adds one of material 631, restamps the start time in prefs and refreshes the labels. It then
    /// either stops ticking, when lives now exceed MINIMUM_LIFE, or restarts with the full period.
    /// From lifeTimer 0 the label shows 0, the value drops to -1, and the grant happens on that
    /// same tick.
    /// </summary>
    private void Timer_OnTick()
    {
        if (lifeTimer >= 0)
        {
            lifeTimerLabel.text = TimeConverter.timeToString(lifeTimer);
        }
        else
        {
            lifeTimerLabel.text = TimeConverter.timeToString(0);
        }
        lifeTimer--;
        if (lifeTimer < 0)
        {
            lifeTimer = 0;
            Stock.instance.Add(631, 1);
            // Restamping keeps a later UpdateTimer from counting the time already paid out.
            PrefsManager.SetObj(PrefsTypes.DuckShooterNextFreeLifeTimer, UnixTime.instance.GetNowTime());
            UpdateLocales();
            if (Stock.instance.GetMaterialCount(631) + miniGame.miniGameSave.startLifes > MINIMUM_LIFE)
            {
                Timer.OnTick -= Timer_OnTick;
                NGUITools.SetActive(lifeTimerLabel.gameObject, false);
            }
            lifeTimer = GetTimeForNextFreeLife();
        }
    }

    /// <summary>
    /// Fill is rating stock divided by the last threshold once stock reaches the first threshold.
    /// With thresholds 100 to 1000, a stock of 250 fills 0.25 and a stock of 50 fills 0. First()
    /// throws on an empty reward list.
    /// </summary>
    private void UpdateProgressBar()
    {
        if (Stock.instance.GetMaterialCount(gameRatingData.RatingMaterialSid) >= miniGameData.DuckShooterRewards.First().Score)
        {
            rewardProgressBar.fillAmount = (float)Stock.instance.GetMaterialCount(gameRatingData.RatingMaterialSid) / (float)miniGameData.DuckShooterRewards[miniGameData.DuckShooterRewards.Count - 1].Score;
        }
        else
        {
            rewardProgressBar.fillAmount = 0;
        }
    }

    /// <summary>
    /// A star is active only when rating stock is strictly above its threshold: at threshold 300, a
    /// stock of 300 leaves it inactive and 301 activates it. Items with an index below rewardTaken
    /// are hidden. The reward list needs at least as many entries as rewardItems.
    /// </summary>
    private void UpdateStar()
    {
        bool answer = false;

        for (int i = 0, n = rewardItems.Count; i < n; i++)
        {
            if (Stock.instance.GetMaterialCount(gameRatingData.RatingMaterialSid) <= miniGameData.DuckShooterRewards[i].Score)
            {
                answer = false;
            }
            else
            {
                answer = true;
            }
            rewardItems[i].UpdateStar(answer);

            if (miniGame.miniGameSave.rewardTaken > i)
            {
                Debug.Log("DS SAVE NOW: " + miniGame.miniGameSave.rewardTaken + " ITEM [i]: " + i);
                rewardItems[i].Delete();
            }
        }
    }

    /// <summary>
    /// Uses the saved score, not the stock, to count reached thresholds and highlight every reached
    /// item. With thresholds 100, 300 and 600, a score of 400 and rewardTaken 1, the count is 2 and
    /// rewardWaitTaken is 1.
    /// </summary>
    private void UpdateRatingReward()
    {
        var tempRewardCount = 0;

        for (int i = 0, n = miniGameData.DuckShooterRewards.Count; i < n; i++)
        {
            if (commonScore >= miniGameData.DuckShooterRewards[i].Score)
            {
                rewardItems[i].UpdateLastStar();
                tempRewardCount += 1;
            }
        }

        rewardWaitTaken = tempRewardCount - miniGame.miniGameSave.rewardTaken;

        CheckForTakeReward();
    }

    /// <summary>
    /// Previews the next unclaimed reward while one waits or rewards remain, otherwise the last
    /// one. The reward button then turns yellow when something waits and gray otherwise.
    /// </summary>
    private void CheckForTakeReward()
    {
        Debug.Log("REWARD COUNT: " + rewardWaitTaken);
        if (rewardWaitTaken > 0)
        {
            var id = miniGame.miniGameSave.rewardTaken;
            Debug.Log("ID SAVE: " + id);
            RewardTweenStart(true);
            CheckTakeRewardUpdateButtons();
            UpdateCurrentReward(id);
        }
        else if (miniGame.miniGameSave.rewardTaken < miniGameData.DuckShooterRewards.Count)
        {
            UpdateCurrentReward(miniGame.miniGameSave.rewardTaken);
        }
        else
        {
            UpdateCurrentReward(miniGameData.DuckShooterRewards.Count - 1);
        }
        setStateRewardButton(rewardWaitTaken > 0);
    }

    private void RewardTweenStart(bool isTweenEnabled)
    {
        // Resetting first restarts the scale animation from its start each time it is switched on.
        rewardTweenScale.ResetToBeginning();
        rewardTweenRotatin.enabled = isTweenEnabled;
        rewardTweenScale.enabled = isTweenEnabled;
        NGUITools.SetActive(rewardTreasureGlowSprite.gameObject, isTweenEnabled);
    }


    /// <summary>
    /// Green while rewards wait, because PlayAgainButton then claims a reward instead of
    /// restarting.
    /// </summary>
    private void CheckTakeRewardUpdateButtons()
    {
        if (rewardWaitTaken > 0)
        {
            playAgainBtuttonSprite.spriteName = GREEN_BUTTON;
        }
        else
        {
            playAgainBtuttonSprite.spriteName = GRAY_BUTTON;
        }
    }

    public void SetChoosedRewardButton(int id)
    {
        // Clicking a star previews it only when nothing waits, so the pending reward's preview
        // stays in place.
        if (rewardWaitTaken == 0)
        {
            UpdateCurrentReward(id);
        }
    }

    private void UpdateCurrentReward(int id)
    {
        Debug.Log("UpdateCurrentReward. Id: " + id);
        // Ids past the end are clamped to the last reward and logged; negative ids are not
        // adjusted.
        if (id >= miniGameData.DuckShooterRewards.Count)
        {
            id = miniGameData.DuckShooterRewards.Count - 1;
            Debug.LogError("Out of Range");
        }
        rewardScoreLabel.text = miniGameData.DuckShooterRewards[id].Score.ToString();
        // Looks the name up among material sprites first and falls back to shop sprites when that
        // returns null.
        rewardSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName(miniGameData.DuckShooterRewards[id].Sprite) != null ? SpriteManager.instance.GetMaterialSpriteByName(miniGameData.DuckShooterRewards[id].Sprite) : SpriteManager.instance.GetShopSpriteByName(miniGameData.DuckShooterRewards[id].Sprite);
        rewardSprite.transform.localScale = Vector3.one;
    }

    private void setStateRewardButton(bool enabled)
    {
        if (enabled)
        {
            rewardButton.tweenTarget.gameObject.GetComponent<UISprite>().spriteName = YELLOW_BUTTON;
        }
        else
        {
            rewardButton.tweenTarget.gameObject.GetComponent<UISprite>().spriteName = GRAY_BUTTON;
        }
    }

    /// <summary>
    /// Claims the oldest pending reward. Its index is read from rewardTaken before
    /// miniGame.TakeReward increments it, so reversing those steps would pay out the next reward
    /// instead. Generate fills the dictionary with material id to amount, and each entry is added
    /// to Stock and animated. After the last pending reward, the glow stops and the main window is
    /// reset.
    /// </summary>
    public void TakeRewardButton()
    {
        if (rewardWaitTaken == 0)
        {
            return;
        }
        Debug.Log("take reward");
        var list = new Dictionary<int, int>();
        Treasures.instance.Generate(miniGameData.DuckShooterRewards[miniGame.miniGameSave.rewardTaken].Treasure, false, ref list, Treasures.TreasureType.SIMPLE);
        rewardWaitTaken -= 1;
        miniGame.TakeReward();
        foreach (var item in list)
        {
            Stock.instance.Add(item.Key, item.Value);
            MakeFly(item.Key, transform, 5f);
        }
        Debug.Log("rewards last to take: " + rewardWaitTaken);
        CheckTakeRewardUpdateButtons();
        CheckForTakeReward();
        UpdateStar();
        if (rewardWaitTaken <= 0)
        {
            RewardTweenStart(false);
            playAgainBtuttonSprite.spriteName = GREEN_BUTTON;
            mainWindow.ResetGame();
        }
    }

    /// <summary>
    /// Serves two purposes: while rewards wait, it claims one; otherwise it closes and restarts
    /// only if CheckForPlayAgain passes and the level is not 10.
    /// </summary>
    public void PlayAgainButton()
    {
        if (rewardWaitTaken > 0)
        {
            TakeRewardButton();
        }
        else
        {
            if (CheckForPlayAgain() && miniGame.miniGameSave.level != 10)
            {
                CloseWindow(false);
                mainWindow.PlayAgain(true);
            }
        }
    }

    /// <summary>
    /// With no lives left (material 631 stock plus start lives at most 0), it opens a purchase
    /// window for material 631 and blocks the restart.
    /// </summary>
    private bool CheckForPlayAgain()
    {
        if (Stock.instance.GetMaterialCount(631) + miniGame.miniGameSave.startLifes <= 0)
        {
            // The returned value is used as an index into duckShooterMaterialData to fetch the
            // title's locale key.
            int miniGameDataID = GameData.GetModel<GameDataModel.DuckShooterDataModel>().GetDuckShooterMaterialID(631);
            string miniGameDataTitle = GameData.GetModel<GameDataModel.DuckShooterDataModel>().duckShooterMaterialData[miniGameDataID].Title;
            Hashtable nParams;
            Hashtable purchaseParam = new Hashtable()
            {
                {"view","HeartIco" },
                {"title", Lang.localeDictionary[miniGameDataTitle]}
            };
            nParams = purchaseParam;

            WindowManager.instance.helper.OpenPurchaseWindow(631, WindowPriority.OverOtherWindows, nParams);
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Runs on OnGetRoom. It shows the leaderboard button, and once rating has ended it opens the
    /// leaderboards if the room id is longer than two characters. Otherwise it sets the first
    /// gameRatingSave entry to 1, runs CheckEndRating and closes; First() throws if that dictionary
    /// is empty.
    /// </summary>
    private void GetLeaderboardButton()
    {
        NGUITools.SetActive(leaderboardButton, true);

        if (GameRatingManager.instance.isRatingEnd)
        {
            if (GameRatingManager.instance.currentRoomId != string.Empty && GameRatingManager.instance.currentRoomId.Length > 2)
            {
                OpenLeaderboardsWindow();
            }
            else
            {
                GameRatingManager.instance.gameRatingSave[GameRatingManager.instance.gameRatingSave.Keys.First()] = 1;
                GameRatingManager.instance.CheckEndRating();
                CloseWindow(false);
            }
        }
    }

    public void OpenLeaderboardsWindow()
    {
        // Closes this results window before showing either the leaderboard or the login notice.
        if (WindowManager.instance.IsWindowOpen(WindowUtility.duckShooterRewardWindow))
        {
            CloseWindow(false);
        }

        if (FacebookManager.IsLoggedToFB)
        {
            GameRatingManager.instance.OpenLeaderboardWindow();
        }
        else
        {
            // Without a Facebook login, the queue is cleared and only the login notice is queued.
            WindowManager.instance.ClearQueue();
            WindowManager.instance.AddWindowToQueue(WindowUtility.loginNoticeWindow, WindowPriority.High, null);
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, contentParams);
        // contentParams must hold "window" and a boxed int "currentScore"; a missing
        // "currentScore" is null, and unboxing it throws.
        Initialization(contentParams["window"] as DuckShooterMainWindow, (int)contentParams["currentScore"]);
    }

    public void OpenHelpWindow()
    {
        // The five steps alternate two backgrounds; the title reuses windowTitleLabel, which holds
        // the localized text only after SetLocales has run.
        var helpList = new List<HelpInfoItemData>() {
            new HelpInfoItemData("helpInfoStep_1", Lang.localeDictionary["flash:1550067568251"], "help_info_pic_1", "item_back_1") ,
            new HelpInfoItemData("helpInfoStep_2", Lang.localeDictionary["flash:1550067659922"], "help_info_pic_2", "item_back_2") ,
            new HelpInfoItemData("helpInfoStep_3", Lang.localeDictionary["flash:1550067702082"], "help_info_pic_3", "item_back_1") ,
            new HelpInfoItemData("helpInfoStep_4", Lang.localeDictionary["flash:1550067802858"], "help_info_pic_4", "item_back_2") ,
            new HelpInfoItemData("helpInfoStep_5", Lang.localeDictionary["flash:1550067878137"], "help_info_pic_5", "item_back_1") };

        var helpParams = new System.Collections.Hashtable()
            {
                { "windowData", new HelpInfoWindowModel(helpList, windowTitleLabel.text)}
            };

        WindowManager.instance.AddWindowToQueue(WindowUtility.helpInfoWindow, WindowPriority.OverOtherWindows, helpParams);
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        // If the manager still lists this window as open after the base close, the whole queue is
        // cleared.
        if (WindowManager.instance.IsWindowOpen(WindowUtility.duckShooterRewardWindow))
        {
            WindowManager.instance.ClearQueue();
        }
    }

    /// <summary>
    /// Claims at most one pending reward (none if nothing waits), then ends the game and closes
    /// both windows.
    /// </summary>
    public void CloseWindowButton()
    {
        TakeRewardButton();
        mainWindow.PlayAgain(false);
        mainWindow.CloseWindow(false);
        CloseWindow(false);
    }

    /// <summary>
    /// Paired with OnDisable so the handlers are attached only while the window is active.
    /// </summary>
    private void OnEnable()
    {
        GameRatingManager.instance.OnGetRoom += GetLeaderboardButton;
        Stock.OnStockUpdate += UpdateLocales;
    }

    private void OnDisable()
    {
        GameRatingManager.instance.OnGetRoom -= GetLeaderboardButton;
        Stock.OnStockUpdate -= UpdateLocales;
    }
}
