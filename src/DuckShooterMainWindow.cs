/*
 * Runs the duck-shooter window's level flow. Opening the window calls Initialization, which reads
 * the saved level and builds the background, booster buttons and stone entry. It then either
 * continues a level with time left or queues the reward window. StartGame may charge a start life
 * and starts the spawner, slingshot and timer. Scores from ducks, fruits and secret objects all
 * reach UpdateScore; reaching PointsCount or running out of time leads to UpdateGameToNextLevel or
 * UpdateEndGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameDataModel;

public class DuckShooterMainWindow : Window
{
    [SerializeField] private UI2DSprite mainBackground;
    [SerializeField] private GameObject startButton;
    [SerializeField] private UILabel startButtonLabel;
    [SerializeField] private UILabel timerLabel;
    [SerializeField] private UILabel scoreLabel;
    [SerializeField] private UIProgressBar scorePorgressBar;
    [SerializeField] private UIGrid boosterGrid;
    [SerializeField] private DuckShooterBooster boosterPrefab;
    [SerializeField] private List<GameObject> UIelements;
    [SerializeField] private GameObject closeButton;
    [SerializeField] private GameObject helpButton;
    [SerializeField] private GameObject nextLevelPanel;
    [SerializeField] private UILabel nextLevelLabel;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private UILabel stoneCountLabel;
    [SerializeField] private DuckShooterSpawner spawner;
    [SerializeField] private DuckShooterSlingshot slingshot;
    [SerializeField] private List<DuckShooterSecretObject> secretObjects;

    [SerializeField] private ParticleSystem boomParticle;
    [SerializeField] private ParticleSystem freezTimerParticle;

    [SerializeField] private ParticleSystem endLevelParticle;

    private List<DuckShooterBooster> boosterList;

    private Sprite loadedSprite = default;
    private DuckShooterData gameData;
    private DuckShooterMiniGame miniGame;

    private int currentScore = default;
    /// <summary>
    /// Seconds left in the level; above 0 means a level was interrupted and ContinueGame can resume
    /// it.
    /// </summary>
    private int currentTime = default;
    private int currentLevel = default;
    /// <summary>
    /// Sum of level scores in the current run, passed to the reward window and compared with reward
    /// thresholds.
    /// </summary>
    private int finalScore = default;
    /// <summary>
    /// Static copy of the saved level, written wherever miniGame.miniGameSave.level is raised or
    /// set.
    /// </summary>
    private static int CURRENT_LEVEL = default;
    /// <summary>
    /// Ticks that pass before currentTime counts down: 3 at each level start, plus any time-add
    /// booster.
    /// </summary>
    private float delayTime = default;

    private bool gameStarted = default;
    private bool levelStarted = default;



    private void SetLocales()
    {       
        startButtonLabel.text = Lang.localeDictionary["flash:1521539273170"];
        UpdateLocales();
    }
    private void UpdateLocales()
    {
        var currentLevelValue = currentLevel;

        // Index 10 is displayed and looked up as 9. UpdateGameToNextLevel's final branch and
        // UpdateEndGame can leave currentLevel one past the last played index.
        if(currentLevelValue == 10)
        {
            currentLevelValue = 9;
        }

        levelLabel.text = (currentLevelValue + 1).ToString();
        nextLevelLabel.text = Locale.Concat("flash:1523881451864", (currentLevelValue + 1).ToString());
        stoneCountLabel.text = MiniGameManager.instance.GetMiniGameData.duckShooterData.DuckShooterLevel[currentLevelValue].StoneCount.ToString();
    }
    private void SetBooster()
    {
        // One booster button is built per bonus-data entry, with its list index. Each is added to
        // objectsToClear so CloseWindow's ClearObjects removes it.
        for (int i = 0; i < MiniGameManager.instance.GetMiniGameData.duckShooterBonusData.Count; i++)
        {
            var temp = NGUITools.AddChild(boosterGrid.gameObject, boosterPrefab.gameObject);
            var tempBooster = temp.GetComponent<DuckShooterBooster>();

            objectsToClear.Add(temp);

            tempBooster.Initialization(MiniGameManager.instance.GetMiniGameData.duckShooterBonusData[i].Sid,
                MiniGameManager.instance.GetMiniGameData.duckShooterBonusData[i].Effect, 
                MiniGameManager.instance.GetMiniGameData.duckShooterBonusData[i].Sprite,
                MiniGameManager.instance.GetMiniGameData.duckShooterBonusData[i].Time,
                i);
        }

        boosterGrid.enabled = true;
    }
    private void SetStone()
    {
        // One more button follows the bonuses, built from fixed arguments: effect -1, no sprite,
        // zero time, index 0.
        var temp = NGUITools.AddChild(boosterGrid.gameObject, boosterPrefab.gameObject);
        var tempBooster = temp.GetComponent<DuckShooterBooster>();

        objectsToClear.Add(temp);

        tempBooster.Initialization(613, -1, string.Empty, 0, 0);
    }
    private void Initialization()
    {
        gameData = MiniGameManager.instance.GetMiniGameData.duckShooterData;
        miniGame = MiniGameManager.instance.GetCurrentMiniGame as DuckShooterMiniGame;
        currentLevel = miniGame.miniGameSave.level;
        // Locales and the stone count need gameData and currentLevel, which are set just above.
        SetLocales();
        CalculateBackgroundSpriteSize();
        UpdateLocales();
        SetBooster();
        SetStone();
        
        UpdateUIElements(false);

        for (int i = 0; i < secretObjects.Count; i++)
        {
            secretObjects[i].CheckObject();
        }

        // Time left means the window was reopened mid-level, so play resumes. Otherwise, if no run
        // is active, the start button stays hidden and the reward window is queued.
        if (currentTime > 0)
        {
            ContinueGame();
        }
        else if(!gameStarted)
        {
            UpdateButton(false);
            OpenRewardWindow();
        }
    }

    private void UpdateUIElements(bool isActive)
    {
        for (int i = 0; i < UIelements.Count; i++)
        {
            NGUITools.SetActive(UIelements[i], isActive);
        }
    }

    private void CalculateBackgroundSpriteSize()
    {
        LoadBackgroundSprite();

        // For example, 1920x1080 gives 1.78, which the background widget takes as its aspect
        // ratio.
        var aspectRation = (float)Screen.width / (float)Screen.height;    
        var height = Mathf.FloorToInt(336.1344f * Mathf.Pow(aspectRation, 2) - 309.2437f * aspectRation + 879.2859f);
        mainBackground.aspectRatio = aspectRation;

        Debug.Log("Width:" + Screen.width.ToString() + "Height:" + Screen.height.ToString());
        Debug.Log("SCREEN SIZE" + aspectRation.ToString());
        Debug.Log("MAINBACKWIDTH -=-----" + mainBackground.width.ToString());
    }
    private void LoadBackgroundSprite()
    {
        // Aspects below CHECKED_CAMERA_ASPECT use the 4x3 art and others the 16x9 art, both from
        // the folder named by the data Icon.
        if (Camera.main.aspect < CHECKED_CAMERA_ASPECT)
        {
            loadedSprite = Resources.Load<Sprite>("BigSprites/MiniGame/DuckShooter/" +
                 MiniGameManager.instance.GetMiniGameData.duckShooterData.Icon + "/Background_4x3");
            Debug.Log("4x3");
        }
        else
        {
            loadedSprite = Resources.Load<Sprite>("BigSprites/MiniGame/DuckShooter/" +
                 MiniGameManager.instance.GetMiniGameData.duckShooterData.Icon + "/Background_16x9");
            Debug.Log("16x9");
        }

        mainBackground.sprite2D = loadedSprite;
        Debug.Log("Camera MAIN ASPECT: " + Camera.main.aspect);
        Debug.Log("MAINBACKWIDTH +++++++" + mainBackground.width.ToString());
    }
    private void UnloadBackgroundSprite()
    {
        // The reference is cleared before unloading so the widget no longer uses the asset.
        mainBackground.sprite2D = null;
        Resources.UnloadAsset(loadedSprite);
    }

    private int Lifes
    {
        get
        {
            // Stock lives plus the start lifes still saved for the mini-game.
            return (Stock.instance.GetMaterialCount(Stock.DUCK_SHOOTER_LIFE) + miniGame.miniGameSave.startLifes);
        }
    }

    private void UpdateUI()
    {
        UpdateButton(false);
        // UpdateScore(0) only refreshes the label and bar, because UpdateGame has just zeroed
        // currentScore.
        UpdateScore(0);
        UpdateUIElements(true);
        UpdateLocales();
    }

    private void UpdateButton(bool isButtonActive)
    {
        NGUITools.SetActive(startButton, isButtonActive);
        NGUITools.SetActive(nextLevelPanel, isButtonActive);
        NGUITools.SetActive(helpButton, isButtonActive);
    }
    private void UpdateGame()
    {
        NGUITools.SetActive(slingshot.gameObject, true);
        // Level time comes from the level table, and the 3-tick delay holds the countdown at the
        // start.
        currentTime = gameData.DuckShooterLevel[currentLevel].Time;
        delayTime = 3f;
        currentScore = default;
        slingshot.StartLifes = miniGame.miniGameSave.startLifes;
        slingshot.StartLevel();

        UpdateSecretObject();
    }
    private void UpdateScore(int score = 0)
    {
        Debug.Log("SCOREEE: " + score);
        currentScore += score;

        // A negative sum is clamped to zero, so the score never shows below 0.
        if (currentScore <= 0)
        {
            currentScore = default;
        }

        // For example, a score of 30 with PointsCount 120 shows "30/120" and fills the bar to
        // 0.25.
        scoreLabel.text = currentScore.ToString() + "/" + gameData.DuckShooterLevel[currentLevel].PointsCount.ToString();
        scorePorgressBar.value = (float)currentScore / (float)gameData.DuckShooterLevel[currentLevel].PointsCount;

        // Reaching the target ends the level at once: the score is capped, spawning and the timer
        // stop, and the flow moves to the next level.
        if (currentScore >= gameData.DuckShooterLevel[currentLevel].PointsCount)
        {
            currentScore = gameData.DuckShooterLevel[currentLevel].PointsCount;
            MiniGameManager.instance.EndMiniGame();
            spawner.StopSpawner();
            NGUITools.SetActive(slingshot.gameObject, false);
            Timer.OnTick -= Timer_OnTick;
            levelStarted = false;
            UpdateUIElements(false);
            UpdateGameToNextLevel();
        }
    }
    public void StartGame()
    {
        gameStarted = true;
        levelStarted = true;

        // Only a restart through PlayAgain(true) is charged: one stock item when no start lifes
        // remain, then a start life is used. The flag is cleared so the next StartGame is free.
        if (isNotFree)
        {
            if (miniGame.miniGameSave.startLifes <= 0)
            {
                Stock.instance.Take(631, 1, null);
            }
            miniGame.UseStartLife();
            isNotFree = false;
        }

        SetSpawner();
        UpdateGame();
        UpdateUI();

        // Removing before adding leaves exactly one tick handler, even when StartGame runs again.
        Timer.OnTick -= Timer_OnTick;
        Timer.OnTick += Timer_OnTick;
    }
    private void DuckShooterBooster_OnTimeAdd(float time)
    {      
        Timer.OnTick -= Timer_OnTick;
        // The added seconds extend the delay that Timer_OnTick spends before decrementing
        // currentTime.
        delayTime += time;
        freezTimerParticle.Play();

        Debug.Log("DELALY TIME :" + delayTime);
        Timer.OnTick += Timer_OnTick;
    }
    private void DuckShooterBooster_OnBoomFruit()
    {
        boomParticle.Play();
    }
    

    private int _RoundScore;
    private int RoundScore
    {
        get
        {
            return _RoundScore;
        }
        set
        {
            _RoundScore = value;
        }
    }
    private int _RoundReward;
    private int RoundReward
    {
        get
        {
            return _RoundReward;
        }
        set
        {
            _RoundReward = value;
        }
    }

    private bool isNotFree = false;
    /// <summary>
    /// Returns true and raises RoundReward by one when finalScore reaches the first reward tier not
    /// yet counted. It is called here with no argument, so _scorePoint is finalScore.
    /// </summary>
    private bool isSaveScorePoint(int _score = 0)
    {
        bool temp = false;
        var _scorePoint = default(int);
        var _numReward = default(int);
        var _rewardCount = default(int);
        if (_score == 0)
        {
            _scorePoint = finalScore;
        }
        // These three branches yield the larger of RoundReward and the saved rewardTaken.
        if (miniGame.miniGameSave.rewardTaken == 0)
        {
            _rewardCount = RoundReward;
        }
        else if (RoundReward > miniGame.miniGameSave.rewardTaken)
        {
            _rewardCount = RoundReward;
        }
        else
        {
            _rewardCount = miniGame.miniGameSave.rewardTaken;
        }
        // With reward scores [100, 250, 500], _rewardCount 1 and finalScore 300: index 0 is
        // skipped, index 1 passes because 250 <= 300, and the method returns true. At most one
        // tier is granted per call.
        foreach (GameDataModel.DuckShooterRewards duckReward in gameData.DuckShooterRewards)
        {
            if (duckReward.Score <= _scorePoint && _numReward >= _rewardCount)
            {
                temp = true;
                RoundReward++;
                break;
            }
            _numReward++;
        }
        return temp;
    }



    public void UpdateGameToNextLevel()
    {
        // The level score is added to the round total, the mini-game total and the quest check
        // before the level changes.
        RoundScore += currentScore;
        miniGame.AddScores(currentScore);
        QuestManager.instance.CheckAction("DuckShooter", "score", 625, currentScore, 0.5f);
        Debug.Log("CUR LEV: " + currentLevel);

        // With more levels left, the start and next-level UI is shown and the level advances; time
        // is zeroed so reopening does not resume.
        if (currentLevel + 1 < gameData.DuckShooterLevel.Count)
        {
            Debug.Log("NEXT LEVEL");
            UpdateButton(true);
            currentTime = default;
            currentLevel++;
            // The saved level only grows here, so replaying an earlier level cannot lower it.
            if (miniGame.miniGameSave.level < currentLevel)
            {
                miniGame.miniGameSave.level = currentLevel;
                CURRENT_LEVEL = currentLevel;
            }
            finalScore += currentScore;
            // Crossing a reward tier resets RoundScore.
            if(isSaveScorePoint())
            {
                RoundScore = default;
            }
            UpdateLocales();
            endLevelParticle.Play();
        }
        else
        {
            // After the last level, currentLevel goes one past the last index before the game
            // ends; ResetGame clamps it back.
            currentLevel++;
            UpdateEndGame();
        }
    }

    private void UpdateSecretObject()
    {
        for (int i = 0; i < secretObjects.Count; i++)
        {
            secretObjects[i].UpdateSecretObject();
        }
    }
    public void PlayAgain(bool Notfree = false)
    {
        isNotFree = Notfree;
        ResetGame();
        UpdateLocales();
        UpdateButton(true);
    }
    public void ResetGame()
    {
        currentTime = default;
        // The level is clamped to the table: a saved level of 10 with 10 levels gives index 9.
        currentLevel = Mathf.Min(miniGame.miniGameSave.level, gameData.DuckShooterLevel.Count - 1);
        finalScore = default;
        RoundScore = default;
    }


    private void Timer_OnTick()
    {
        // The label shows the value before the decrement. With delayTime 3, ticks 1 to 3 only
        // lower the delay; from tick 4 on, delayTime drops below 0 and is reset each tick, so
        // currentTime falls by one per tick. A Time of 60 ends after 61 such ticks, at -1.
        timerLabel.text = currentTime.ToString();
        delayTime--;

        if (delayTime >= 0)
            return;
        
        delayTime = default;
        freezTimerParticle.Stop();

        currentTime--;

        if (currentTime >= 0)
            return;
        
        currentTime = default;            
        CheckScoreAfterLevelEnd();
        Timer.OnTick -= Timer_OnTick;        
    }
    private void DuckShooterObject_ObjectShooted(int score)
    {
        UpdateScore(score);
    }
    private void CheckScoreAfterLevelEnd()
    {
        currentTime = default;
        levelStarted = false;

        // On the last level, running out of time ends the run whatever the score.
        if (currentLevel + 1 >= gameData.DuckShooterLevel.Count)
        {
            // ИГРА ЗАВЕРШЕНА       
            Debug.Log("MINI GAME FINISH");
            miniGame.AddScores(currentScore);
            QuestManager.instance.CheckAction("DuckShooter", "score", 625, currentScore, 0.5f);
            UpdateEndGame();
        }
        else if (currentScore >= gameData.DuckShooterLevel[currentLevel].PointsCount)
        {
            // УРОВЕНЬ ПРОЙДЕН
            UpdateGameToNextLevel();
        }
        else
        {
            // НЕ ПРОЙДЕНО          
            UpdateEndGame();
        }
    }

    private void UpdateEndGame()
    {
        Debug.Log("LAST LEVEL");
        gameStarted = false;
        // The ending level's score is added to the run total before the reward window reads it.
        finalScore += currentScore;
        MiniGameManager.instance.EndMiniGame();
        spawner.StopSpawner();
        NGUITools.SetActive(slingshot.gameObject, false);
        Timer.OnTick -= Timer_OnTick;        
        UpdateUIElements(false);
        // This can save a level one past the last index; ResetGame and UpdateLocales clamp it.
        miniGame.miniGameSave.level = currentLevel;
        CURRENT_LEVEL = currentLevel;

        // The reward window and reset only happen while this window is active and enabled.
        if (isActiveAndEnabled)
        {
            UpdateButton(false);
            OpenRewardWindow();
            ResetGame();
        }
        
    }

    private void SetSpawner()
    {
        spawner.Initialization(currentLevel);
    }

    private void PauseGame()
    {
        NGUITools.SetActive(slingshot.gameObject, false);
        Timer.OnTick -= Timer_OnTick;
        spawner.StopSpawner();
        // ResumeGame is registered once per pause and removes itself after the next window close.
        Window.OnCloseWindow -= ResumeGame;
        Window.OnCloseWindow += ResumeGame;
    }
    private void ContinueGame()
    {
        // Resuming only happens while level time remains; otherwise the paused state stays.
        if (currentTime > 0)
        {
            NGUITools.SetActive(slingshot.gameObject, true);
            Timer.OnTick -= Timer_OnTick;
            Timer.OnTick += Timer_OnTick;
            spawner.ContinueSpawner();
            MiniGameManager.instance.StartMiniGame();
            UpdateButton(false);
            UpdateUIElements(true);
        }
    }

    private void ResumeGame(Window wnd, bool CascadeClose)
    {
        ContinueGame();
        Window.OnCloseWindow -= ResumeGame;
    }

    public void OpenHelpWindow()
    {
        var data = new Hashtable
        {
            {
                "windowData", new HelpInfoWindowModel(new List<HelpInfoItemData>()
                            {
                                new HelpInfoItemData("helpInfoStep_1",
                                            Lang.localeDictionary["flash:1550067568251"],
                                            "help_info_pic_1", "item_back_1"),
                                new HelpInfoItemData("helpInfoStep_2",
                                            Lang.localeDictionary["flash:1550067659922"],
                                            "help_info_pic_2", "item_back_2"),
                                new HelpInfoItemData("helpInfoStep_3",
                                            Lang.localeDictionary["flash:1550067702082"],
                                            "help_info_pic_3", "item_back_1"),
                                new HelpInfoItemData("helpInfoStep_4",
                                            Lang.localeDictionary["flash:1550067802858"],
                                            "help_info_pic_4", "item_back_2"),
                                new HelpInfoItemData("helpInfoStep_5",
                                            Lang.localeDictionary["flash:1550067878137"],
                                            "help_info_pic_5", "item_back_1")
                            },
                Lang.localeDictionary["flash:1549956259435"])
            }
        };
        // Five help steps are shown over other windows.
        WindowManager.instance.AddWindowToQueue(WindowUtility.helpInfoWindow, WindowPriority.OverOtherWindows, data);
    }
    private void OpenRewardWindow()
    {
        var data = new Hashtable
        {
            { "window", this },
            { "currentScore", finalScore }
        };

        WindowManager.instance.AddWindowToQueue(WindowUtility.duckShooterRewardWindow, WindowPriority.OverOtherWindows, data);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, contentParams);
        Initialization();
    }
    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        UnloadBackgroundSprite();
        ClearObjects();

        // If the reward window is still open, the run is reset and the window queue cleared.
        if (WindowManager.instance.IsWindowOpen(WindowUtility.duckShooterRewardWindow))
        {
            ResetGame();
            WindowManager.instance.ClearQueue();
        }
    }   

    private void OnEnable()
    {
        // All three score events go to one handler, so every shot is added through UpdateScore.
        MiniGameManager.instance.OnMininGamePause += PauseGame;
        DuckShooterBooster.OnTimeAdd += DuckShooterBooster_OnTimeAdd;
        DuckShooterBooster.OnBoomFruit += DuckShooterBooster_OnBoomFruit;
        DuckShooterFruit.FruitShooted += DuckShooterObject_ObjectShooted;
        DuckShooterDuck.DuckShooted += DuckShooterObject_ObjectShooted;
        DuckShooterSecretObject.SecretObjectShooted += DuckShooterObject_ObjectShooted;
    }
    private void OnDisable()
    {
        MiniGameManager.instance.OnMininGamePause -= PauseGame;
        DuckShooterBooster.OnTimeAdd -= DuckShooterBooster_OnTimeAdd;
        DuckShooterBooster.OnBoomFruit -= DuckShooterBooster_OnBoomFruit;
        DuckShooterFruit.FruitShooted -= DuckShooterObject_ObjectShooted;
        DuckShooterDuck.DuckShooted -= DuckShooterObject_ObjectShooted;
        DuckShooterSecretObject.SecretObjectShooted -= DuckShooterObject_ObjectShooted;
    }
}
