/*
 * xUnit tests for the island's goal systems: story quests and their chapters and dialogues, daily
 * quest stages, quest skipping, tutorial cut scenes, update news, item hints, achievements and
 * collections. Each test starts or reloads an island through SystemSupport, sometimes editing the
 * save JSON first. It then drives the game through manager calls, queued windows and button
 * presses. It checks the results on material counts from Stock, on manager state and on the labels
 * of the opened windows. Waits after actions let delayed work such as window queues and timed
 * buttons finish before the asserts run.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

/// <summary>
/// Material 2 is read as coins and material 3 as gems in these tests; the default save starts
/// material 2 at 500, as the test at 48 shows.
/// </summary>
public class GoalsTests
{
    // Job 24: story quests (the default save holds quest 1 open: plant sid 60)
    [Fact]
    public void StoryQuestCompletesOnItsActionPaysAndOpensTheNext()
    {
        // The default save holds quest 1 open, so its mission item is the one the quest window
        // lists below.
        SystemSupport.StartIsland();
        GoalsSupport.Settle();
        var quests = QuestManager.instance;
        SystemSupport.PressPanel("openwQuest");
        var list = SystemSupport.Opened<QuestWindowController>(WindowUtility.questWindow);
        var mission = list.GetComponentInChildren<MissionTargetItem>();
        // A quest that has not taken its action shows zero of its single target, and its find
        // button is shown.
        Assert.Equal("0/1", GoalsSupport.Field<UILabel>(mission, "missionProgressLabel").text);
        Assert.True(GoalsSupport.Field<GameObject>(mission, "searchButton").activeSelf);

        // Planting sid 60 meets quest 1's only target, so the quest completes and its reward
        // window opens.
        quests.CheckAction("field", "plant", 60);
        var reward = SystemSupport.Opened<QuestRewardWindow>(WindowUtility.questRewardWindow);
        Assert.Equal("20", reward.rewardGrid.GetComponentsInChildren<UILabel>()[0].text);
        SystemSupport.Press(reward, "CloseButton");

        Assert.True(quests.IsComplete(1));
        // 500 at start plus the 20 shown in the reward grid gives 520.
        Assert.Equal(520, Stock.instance.GetMaterialCount(2));
        Assert.Equal(5, Stock.instance.GetMaterialCount(1));
        Assert.True(quests.openQuests.ContainsKey(2));
    }

    [Fact]
    public void QuestProgressComesOnlyFromItsOwnEventAndTargetAndNeverFallsBelowZero()
    {
        SystemSupport.StartIsland();
        var quests = QuestManager.instance;

        // The wrong target sid, the wrong event on the right sid and a negative count on the right
        // event and sid must each leave the count at 0.
        quests.CheckAction("field", "plant", 61);
        quests.CheckAction("field", "harvest", 60);
        quests.CheckAction("field", "plant", 60, -5);
        // The wait gives any delayed completion time to happen before the asserts, so a late
        // payout would still be caught.
        EconomySupport.Wait(2);

        Assert.Equal(0, quests.openQuests[1].missionAndCount[1]);
        Assert.False(quests.IsComplete(1));
        Assert.Equal(500, Stock.instance.GetMaterialCount(2));
    }

    [Fact]
    public void AQuestCompletedTwicePaysOnce()
    {
        SystemSupport.StartIsland();

        // The second call must not pay again: material 2 ends at 500 + 20, as in the first test.
        QuestManager.instance.CompleteQuest(1);
        QuestManager.instance.CompleteQuest(1);

        Assert.Equal(520, Stock.instance.GetMaterialCount(2));
    }

    [Fact]
    public void FinishedAndOpenQuestsComeBackFromTheSave()
    {
        SystemSupport.StartIsland();
        QuestManager.instance.CheckAction("field", "plant", 60);
        // The wait lets the completion finish and quest 2 open before the save is written; without
        // it the save could hold quest 1 still open.
        EconomySupport.Wait(2);
        SaveManager.instance.SaveGame();

        SystemSupport.ReloadIsland();

        Assert.True(QuestManager.instance.IsComplete(1));
        Assert.True(QuestManager.instance.openQuests.ContainsKey(2));
        Assert.False(QuestManager.instance.openQuests.ContainsKey(1));
    }

    // Job 25: quest chapters and story dialogues (the save holds quest 2 open: its dialog 6 follows; quest 4 ends chapter 1)
    [Fact]
    public void ADialogIsReadThroughAndTheChaptersLastQuestPaysTheChapterAndStartsTheNext()
    {
        // The save is edited so that only quest 2 is open; feeding animal 62 completes it, and
        // dialog 6 follows in the window queue.
        SystemSupport.StartIsland(edit: save => save["quests"] = JsonMapper.ToObject("{\"2\":{\"finish\":0,\"missionAndCount\":{\"1\":0}}}"));
        GoalsSupport.Settle();
        QuestManager.instance.CheckAction("animal", "feed", 62);
        SystemSupport.Press(SystemSupport.Opened<QuestRewardWindow>(WindowUtility.questRewardWindow), "CloseButton");
        var dialog = SystemSupport.Opened<QuestDialogWindow>(WindowUtility.questDialogWindow);
        Assert.Equal(Lang.localeDictionary["quests:6:description"], dialog.messageLabel.text);
        // Pressing OK before the wait could miss the button, which the dialog shows only after a
        // delay.
        EconomySupport.Wait(1.5f); // the OK button shows after a moment
        SystemSupport.Press(dialog, "OkButton");
        Assert.True(QuestManager.instance.IsComplete(6));
        SystemSupport.CloseWindows();
        // Coin and gem counts are taken here so that the asserts below measure only what the
        // chapter's end and its story pay.
        int coins = Stock.instance.GetMaterialCount(2), gems = Stock.instance.GetMaterialCount(3);

        // Crafting 24 completes quest 4, the last of chapter 1, which queues the chapter windows
        // read in the loop.
        QuestManager.instance.CheckAction("building", "crafting", 24);
        SystemSupport.Press(SystemSupport.Opened<QuestRewardWindow>(WindowUtility.questRewardWindow), "CloseButton");
        var titles = new List<string>();
        // Each queued chapter window shows one of three panels; the loop presses whichever panel's
        // button is active and keeps going until the queue is empty, recording each title in
        // order.
        while (!WindowManager.instance.IsQueueEmpty())
        {
            var chapter = SystemSupport.Opened<QuestWindowChapter>(WindowUtility.questWindowChapter);
            titles.Add(GoalsSupport.Field<UILabel>(chapter, "titleLabel").text);
            SystemSupport.Press(chapter, new[] { "FinishPanel/RewardButton", "StartPanel/BeginButton", "StoryPanel/BeginButton" }
                .First(b => chapter.transform.Find(b).gameObject.activeInHierarchy));
            EconomySupport.Wait(0.1f);
        }

        // The finish panel comes first, then the start of quest 7 and the story of quest 8; the
        // two later titles are expected as the raw locale keys.
        Assert.Equal(new[] { "Chapter 2", "quests:7:title", "quests:8:title" }, titles);
        // The saved chapter value is 2 once chapter 1's last quest has paid.
        Assert.Equal(2, QuestManager.instance.GetChapterDataToSave());
        // The two payments add 10 and 50 coins, and 2 and 1 gems, on top of the counts taken
        // before chapter 1 ended.
        Assert.Equal(coins + 10 + 50, Stock.instance.GetMaterialCount(2));
        Assert.Equal(gems + 2 + 1, Stock.instance.GetMaterialCount(3));

        // A reload pays the chapter's end and story no second time.
        SaveManager.instance.SaveGame();
        // After the reload the counts must be unchanged, so loading the save must not replay the
        // chapter's end or its story rewards.
        SystemSupport.ReloadIsland();
        Assert.Equal(coins + 10 + 50, Stock.instance.GetMaterialCount(2));
        Assert.Equal(gems + 2 + 1, Stock.instance.GetMaterialCount(3));
    }

    // Job 27: daily quests, past level 5 (the save holds only quest 4 open, so the story quests take none of these actions)
    [Fact]
    public void DailyStageCountsTheGamesActionsPaysThemAndMovesOn()
    {
        // Level 6 turns on daily quests; with only quest 4 open, the story quests do not count
        // these plant, feed and harvest actions.
        SystemSupport.StartIsland(level: 6, edit: save => save["quests"] = JsonMapper.ToObject("{\"4\":{\"finish\":0,\"missionAndCount\":{\"1\":0}}}"));
        GoalsSupport.Settle();
        var daily = DailyQuestManager.instance;
        var quests = QuestManager.instance;
        Assert.Equal(1, daily.Stage);

        quests.CheckAction("field", "plant", 60);
        quests.CheckAction("field", "plant", 60);
        // Two plants finish the stage's plant quest: 500 + 10 = 510.
        Assert.Equal(510, Stock.instance.GetMaterialCount(2));
        quests.CheckAction("animal", "feed", 62);
        quests.CheckAction("field", "harvest", 20);

        Assert.Equal(2, daily.Stage);
        // Feed and harvest each add 10 and finishing stage 1 adds 50: 510 + 10 + 10 + 50 = 580.
        Assert.Equal(580, Stock.instance.GetMaterialCount(2));
        // The new stage starts with its first quest at zero progress.
        Assert.Equal(0, daily.GetQuestProgress(daily.GetQuestIdByNumber(0)));
        daily.OpenDailyWindow();
        var window = SystemSupport.Opened<DailyQuestWindow>(WindowUtility.dailyQuestWindow);
        // Stage 2 lists three missions, its arrow is shown and its stage reward shows 100.
        Assert.Equal(3, window.missionGrid.GetComponentsInChildren<DailyQuestItem>().Length);
        Assert.True(window.stageArrows[1].activeSelf);
        Assert.Equal("100", window.rewardGrid.GetComponentInChildren<UILabel>().text);
        // KingShopButton closes the daily window's path toward the valuables shop, which must open
        // once the daily window is closed.
        SystemSupport.Press(window, "KingShopButton");
        SystemSupport.Press(window, "CloseButton");
        SystemSupport.Opened<ValuablesShopWindow>(WindowUtility.valuablesShopWindow);
    }

    [Fact]
    public void DailyProgressSavedOnPauseComesBackUntilTheCheckpointPasses()
    {
        SystemSupport.StartIsland(level: 6);
        // A checkpoint one hour ahead keeps the day's progress valid when LoadQuests reads it.
        PrefsManager.SetObj(PrefsTypes.TimeCheckpoint, UnixTime.instance.GetNowTime() + 3600);
        DailyQuestManager.instance.LoadQuests();
        DailyQuestManager.instance.CheckAction("field", "plant", "60");
        // Pausing and resuming is what writes the daily progress, so the reload below can find one
        // plant counted on quest "1".
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);

        SystemSupport.ReloadIsland();
        var daily = DailyQuestManager.instance;
        daily.LoadQuests();
        Assert.Equal(1, daily.Stage);
        Assert.Equal(1, daily.GetQuestProgress("1"));

        // A checkpoint already passed makes LoadQuests reset progress, so quest "1" falls back to
        // 0.
        PrefsManager.SetObj(PrefsTypes.TimeCheckpoint, UnixTime.instance.GetNowTime() - 1);
        daily.LoadQuests();
        Assert.Equal(0, daily.GetQuestProgress("1"));
    }

    [Fact]
    public void DailyQuestsStopAfterTheLastStage()
    {
        SystemSupport.StartIsland(level: 6);
        var daily = DailyQuestManager.instance;
        daily.LoadQuests();
        // Each pass sends three of each action, finishing all three quests of one stage; three
        // passes finish stages 1 to 3.
        for (int stage = 1; stage <= 3; stage++)
        {
            daily.CheckAction("field", "plant", "60", 3);
            daily.CheckAction("animal", "feed", "62", 3);
            daily.CheckAction("field", "harvest", "20", 3);
        }
        int coins = Stock.instance.GetMaterialCount(2);

        // Once past the last stage, another action must pay nothing and leave the stage at 4.
        daily.CheckAction("field", "plant", "60", 3);

        Assert.Equal(4, daily.Stage);
        // Nine quests at 10 each, plus stage rewards of 50, 100 and 150, on the starting 500: 500
        // + 90 + 300 = 890.
        Assert.Equal(500 + 9 * 10 + 50 + 100 + 150, coins);
        Assert.Equal(coins, Stock.instance.GetMaterialCount(2));
    }

    // Job 26: skip a quest for premium currency
    [Fact]
    public void SkippingAQuestTakesItsPriceGivesTheMissingItemsAndCompletesIt()
    {
        SystemSupport.StartIsland();
        GoalsSupport.Settle();
        // The Hashtable's "id" selects quest 1, whose skip price and missing items the window
        // shows.
        WindowManager.instance.AddWindowToQueue(WindowUtility.questSkipWindow, WindowPriority.Normal, new System.Collections.Hashtable { { "id", 1 } });
        var window = SystemSupport.Opened<QuestSkipWindow>(WindowUtility.questSkipWindow);
        Assert.Equal("1", window.priceSkipLabel.text);
        // Quest 1 is missing one kind of item, so the grid holds a single entry.
        Assert.Single(window.Grid.GetComponentsInChildren<QuestUniversalItem>());

        SystemSupport.Press(window, "SkipButton");

        // The price of 1 comes out of 20 gems, leaving 19; the missing plant 60 is put in stock.
        Assert.Equal(19, Stock.instance.GetMaterialCount(3));
        Assert.Equal(1, Stock.instance.GetMaterialCount(60));
        Assert.True(QuestManager.instance.IsComplete(1));
    }

    // Job 26: the skip window opened a second time asks the same price, not the sum of both openings
    [Fact]
    public void QuestSkipWindowOpenedAgainAsksTheSamePrice()
    {
        SystemSupport.StartIsland();
        GoalsSupport.Settle();
        WindowManager.instance.AddWindowToQueue(WindowUtility.questSkipWindow, WindowPriority.Normal, new System.Collections.Hashtable { { "id", 1 } });
        SystemSupport.Press(SystemSupport.Opened<QuestSkipWindow>(WindowUtility.questSkipWindow), "CloseButton");
        // Waiting until the window is closed keeps the second request from joining the first
        // opening.
        SystemSupport.WaitFor(() => !WindowManager.instance.IsWindowOpen(WindowUtility.questSkipWindow));
        WindowManager.instance.AddWindowToQueue(WindowUtility.questSkipWindow, WindowPriority.Normal, new System.Collections.Hashtable { { "id", 1 } });
        var window = SystemSupport.Opened<QuestSkipWindow>(WindowUtility.questSkipWindow);
        // The second opening must show 1 again, not 2 from both openings added together.
        Assert.Equal("1", window.priceSkipLabel.text);

        SystemSupport.Press(window, "SkipButton");

        Assert.Equal(19, Stock.instance.GetMaterialCount(3));
        Assert.True(QuestManager.instance.IsComplete(1));
    }

    // Job 28: tutorial cut scenes (a first start with the hero chosen: the cut scene starts once the units are placed)
    [Fact]
    public void TutorialCutSceneRunsItsActsAndCompletesItsQuest()
    {
        // A level 1 save marked as tutorial, with the hero already chosen, starts the cut scene
        // once the units are placed.
        SystemSupport.StartIsland(level: 1, edit: save => save["isTutorial"] = true);
        GoalsSupport.UnitsLoaded();
        Assert.True(WorldManager.instance.IsTeachPhase);

        // Four seconds let the cut scene run its acts; then quest 3 is complete, material 1 is
        // given and the teach phase has ended.
        EconomySupport.Wait(4);

        Assert.True(QuestManager.instance.IsComplete(3));
        Assert.Equal(1, Stock.instance.GetMaterialCount(1));
        Assert.False(WorldManager.instance.IsTeachPhase);
    }

    // Job 28: a new player's first start waits for the hero's choice, then the tutorial's cut scene starts
    [Fact]
    public void ANewPlayerChoosesTheHeroBeforeTheTutorialStarts()
    {
        // Resetting the test game starts from no save, which is a new player who has not chosen a
        // hero.
        TestGame.Reset();
        TestGame.StartIsland();
        GoalsSupport.UnitsLoaded();
        var choose = SystemSupport.Opened<ChoosePersonageWindow>(WindowUtility.choosePersonageWindow);
        // The hero choice cannot be closed, and quest 3 is not loaded until a hero is picked.
        Assert.False(GoalsSupport.Field<GameObject>(choose, "closeButton").activeSelf);
        Assert.False(QuestManager.instance.questDataDictionary.ContainsKey(3));

        // Choosing the male hero sets the hero view and loads tutorial quest 3.
        SystemSupport.Press(choose, "MaleButton");

        Assert.Equal(HeroView.Male, SceneGameData.instance.HeroView);
        Assert.True(QuestManager.instance.questDataDictionary.ContainsKey(3));
    }

    // Job 28: a drag step's onMove is its own setting and leaves the step's rewind as given
    [Fact]
    public void ADragStepKeepsItsRewindAndItsOnMoveApart()
    {
        // A single Drag replica with rewind false and onMove true; parsing must keep both as
        // given, not derive one from the other.
        var scenes = new CutScenesDataParser_new(JsonMapper.ToObject(
            "{\"5\": {\"replicas\": [{\"act\": \"Drag\", \"target\": \"Main Camera\", \"params\": {\"rewind\": false, \"onMove\": true}}]}}")).GetCutScenesData();
        var drag = scenes[5].dragParameters.Single();
        Assert.False(drag.rewind);
        Assert.True(drag.listenOnMove);
    }

    // Job 32: update news
    [Fact]
    public void UpdateNewsShowsOnceForTheNewUpdateWithItsItemsAndMarksItsQuest()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        // The news window is queued behind whatever the start showed, so the test waits for it to
        // reach the queue.
        SystemSupport.WaitFor(() => WindowManager.instance.IsWindowInQueue(WindowUtility.updateNewsWindow));
        while (!WindowManager.instance.IsWindowOpen(WindowUtility.updateNewsWindow)) // the player closes what the start showed before
            WindowManager.instance.WindowsQueue[0].Window.CloseWindow();

        var news = SystemSupport.Opened<UpdateNewsWindow>(WindowUtility.updateNewsWindow);
        Assert.Equal(Lang.localeDictionary["updates:u1:title"], news.titleLabel.text);
        // The items must come in this order, sid 97 then 63.
        Assert.Equal(new[] { 97, 63 }, news.grid.GetComponentsInChildren<UpdateWindowItem>().Select(i => i.sid));
        // Showing the news records the update's time, which stops a second showing.
        Assert.Equal(1577836800, (int)PrefsManager.GetObj(PrefsTypes.LastUpdateTime));
        Assert.True(QuestManager.instance.CheckIfNew("4"));
        SystemSupport.Press(news, "CloseButton");

        // After the reload and a wait long enough for the start's windows to queue, the same
        // update's news is not queued again.
        SystemSupport.ReloadIsland();
        EconomySupport.Wait(2.5f);
        Assert.False(WindowManager.instance.IsWindowInQueue(WindowUtility.updateNewsWindow));
    }

    [Fact]
    public void UpdateNewsWaitsForLevelFour()
    {
        SystemSupport.StartIsland(level: 3);
        EconomySupport.Wait(2.5f);

        // Below level 4 the news is neither queued nor recorded, so the stored update time stays
        // 0.
        Assert.Null(GoalsSupport.Queued(WindowUtility.updateNewsWindow));
        Assert.Equal(0, (int)PrefsManager.GetObj(PrefsTypes.LastUpdateTime));
    }

    // Job 29: hints, "find this item"
    [Fact]
    public void FindingAnItemLeadsToTheStockWhenItIsThereElseExplainsWhereItComesFrom()
    {
        SystemSupport.StartIsland();
        // With 259 out of stock, Find still returns true and queues a simple window whose message
        // explains where the item comes from.
        Assert.True(Others.FindUtil.Find(259));
        EconomySupport.Wait(1);
        Assert.Equal(Lang.localeDictionary["storage:259:find"], GoalsSupport.Queued(WindowUtility.simpleWindow)["message"]);

        // With two of 259 in stock, Find leads to the stock window instead.
        SystemSupport.StartIsland(edit: save => save["stock"]["259"] = 2);
        Assert.True(Others.FindUtil.Find(259));
        EconomySupport.Wait(1);
        Assert.NotNull(GoalsSupport.Queued(WindowUtility.stockWindow));
        // Find returns false for sid 20, which has nothing to lead to.
        Assert.False(Others.FindUtil.Find(20));
    }

    // Job 29: a mission's find button, the help pages and an item's tip
    [Fact]
    public void AMissionsFindButtonSaysWhenNothingLeadsToItsItemAndHelpAndTipWindowsShowTheirPages()
    {
        SystemSupport.StartIsland();
        GoalsSupport.Settle();
        SystemSupport.PressPanel("openwQuest");
        // Quest 1's item has nowhere the search can lead, so the not found window opens.
        SystemSupport.Press(SystemSupport.Opened<QuestWindowController>(WindowUtility.questWindow).GetComponentInChildren<MissionTargetItem>(), "searchButton");
        var notFound = SystemSupport.Opened<NotFindWindow>(WindowUtility.notFindWindow);
        // The short wait lets the window fill its description before it is read.
        EconomySupport.Wait(0.1f);
        Assert.Equal(Lang.localeDictionary["flash:1543998125017"], notFound.description.text);
        SystemSupport.Press(notFound, "CloseButton");

        // What the hut's help button and the mini game's help hand their windows.
        WindowManager.instance.AddWindowToQueue(WindowUtility.helpWindow, WindowPriority.OverOtherWindows, new System.Collections.Hashtable
            { { "description", "How" }, { "description1", "One" }, { "description2", "Two" }, { "description3", "Three" }, { "image1", "HelpPic4" }, { "image2", "HelpPic5" }, { "image3", "HelpPic6" } });
        var help = SystemSupport.Opened<HelpWindow>(WindowUtility.helpWindow);
        // The description and the first and third labels show the texts given under their keys.
        Assert.Equal(new[] { "How", "One", "Three" }, new[] { help.description.text, help.helpLabel1.text, help.helpLabel3.text });
        SystemSupport.Press(help, "CloseButton");
        // Each step is shown as one item; the test reads back each item's description in order.
        var steps = new List<HelpInfoItemData> { new HelpInfoItemData("helpInfoStep_1", "Aim", "help_info_pic_1", "item_back_1"), new HelpInfoItemData("helpInfoStep_2", "Shoot", "help_info_pic_2", "item_back_2") };
        WindowManager.instance.AddWindowToQueue(WindowUtility.helpInfoWindow, WindowPriority.OverOtherWindows,
            new System.Collections.Hashtable { { "windowData", new HelpInfoWindowModel(steps, "Ducks") } });
        var info = SystemSupport.Opened<HelpInfoWindowController>(WindowUtility.helpInfoWindow);
        Assert.Equal(new[] { "Aim", "Shoot" }, info.GetComponentsInChildren<HelpInfoItemView>().Select(i => GoalsSupport.Field<UILabel>(i, "stepsDescription").text));
        SystemSupport.Press(info, "CloseButton");

        WindowManager.instance.AddWindowToQueue(WindowUtility.tipsWindow, WindowPriority.Normal, new System.Collections.Hashtable { { "sid", 259 } });
        var tip = SystemSupport.Opened<TipsWindow>(WindowUtility.tipsWindow);
        // The tip window's title is the storage title for sid 259 from the game data.
        Assert.Equal(GameData.GetModel<GameDataModel.StorageDataModel>().GetData(259).Title, tip.title.text);
    }

    // The rating window's section that a top-panel entry asks for, then the one the player taps.
    static T Section<T>(string entry, SuperBank.BankTabsList tab = SuperBank.BankTabsList.CollectionWindow) where T : Component
    {
        // Pressing the top-panel entry opens the rating window on its default section.
        SystemSupport.PressPanel(entry);
        var window = SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superRatingWindow);
        // The collections tab is the default, so a press is only needed for another tab.
        if (tab != SuperBank.BankTabsList.CollectionWindow)
            SystemSupport.Press(window, "Tabs/" + tab);
        return window.GetComponentInChildren<T>();
    }

    // Job 30: the achievements section of the rating window, from its tab
    [Fact]
    public void AnAchievementsStageRewardIsTakenInItsSectionOnceTheGameHasCountedItsTarget()
    {
        SystemSupport.StartIsland();
        GoalsSupport.Settle();
        // The first resource found stands for the rock whose breaking achievement 2 counts.
        var rock = Object.FindObjectOfType<Resource>();
        rock.Collect();
        var section = Section<UI.Windows.SuperRatingWindow.AchievementWindow.AchievementWindow>("openCollectionWindow", SuperBank.BankTabsList.AchievementWindow);
        var item = section.GetComponentInChildren<UI.Windows.SuperRatingWindow.AchievementWindow.AchievementWindowItem>();
        var score = GoalsSupport.Field<UILabel>(item, "scoreLabel");
        var take = GoalsSupport.Field<UIButton>(item, "takeButton");
        // After one break the first stage shows 1 of 2, and tapping take must pay nothing yet.
        Assert.Equal("1/2", score.text);
        int coins = Stock.instance.GetMaterialCount(2);
        GoalsSupport.Tap(take);
        Assert.Equal(coins, Stock.instance.GetMaterialCount(2));

        rock.Collect();
        Assert.Equal("2/2", score.text);
        // At 2 of 2 the take pays 50 coins, marks stage 0 as taken and moves the label to the next
        // stage's target of 5.
        GoalsSupport.Tap(take);

        Assert.Equal(coins + 50, Stock.instance.GetMaterialCount(2));
        Assert.Equal(new[] { 1, 0 }, IngameAchievementManager.IngameAchievementSave[2].TakeLastReward);
        Assert.Equal("2/5", score.text);

        // Errors are gathered while the section is hidden, a rock is broken and the section is
        // shown again.
        var errors = EconomySupport.Errors();
        var window = SystemSupport.Opened<SuperBank.SuperBankWindow>(WindowUtility.superRatingWindow);
        SystemSupport.Press(window, "Tabs/" + SuperBank.BankTabsList.CollectionWindow);
        rock.Collect();
        SystemSupport.Press(window, "Tabs/" + SuperBank.BankTabsList.AchievementWindow);
        Assert.Empty(errors);
        // The section must show the progress made while it was hidden, with no error logged, and
        // its first star sprite must be "achstar".
        Assert.Equal("3/5", score.text);
        Assert.Equal("achstar", GoalsSupport.Field<GameObject>(item, "itemStarGrid").transform.GetChild(0).GetComponent<UISprite>().spriteName);
    }

    // Job 30: in-game achievements (achievement 2 counts the rocks that the player breaks)
    [Fact]
    public void AnAchievementsStageIsClaimedOnlyOnceTheGameHasCountedItsTarget()
    {
        SystemSupport.StartIsland();
        GoalsSupport.UnitsLoaded();
        var rock = Object.FindObjectOfType<Resource>();

        rock.Collect();
        // One break is short of stage 0's target of 2, so its reward cannot be taken yet.
        Assert.False(IngameAchievementManager.IsCanTakeReward(2, 0));
        rock.Collect();
        Assert.True(IngameAchievementManager.IsCanTakeReward(2, 0));
        IngameAchievementManager.SaveTakeReward(2);
        // The second take call must not move past stage 1 or mark stage 1 as taken.
        IngameAchievementManager.SaveTakeReward(2);

        var save = IngameAchievementManager.IngameAchievementSave[2];
        Assert.Equal(1, save.CurrentIndex);
        Assert.Equal(new[] { 1, 0 }, save.TakeLastReward);
        // Stage 1 needs a score of 5, so its reward cannot be taken at a score of 2.
        Assert.False(IngameAchievementManager.IsCanTakeReward(2, 1));
    }

    [Fact]
    public void AchievementProgressComesBackFromTheSaveAndABrokenEntryStartsOver()
    {
        SystemSupport.StartIsland();
        // Reporting the resource kick action sets achievement 2's score to 3, and the take then
        // moves it to stage 1.
        IngameAchievementManager.SetIngameAchievementProgress("resource", "kick", 0, 3);
        IngameAchievementManager.SaveTakeReward(2);
        SaveManager.instance.SaveGame();

        SystemSupport.ReloadIsland();
        Assert.Equal(3, IngameAchievementManager.IngameAchievementSave[2].CurrentScore);
        Assert.Equal(1, IngameAchievementManager.IngameAchievementSave[2].CurrentIndex);

        // This entry holds a one-element TakeLastReward, unlike the two elements the test at 409
        // sees; loading it starts achievement 2 over from a score of 0.
        SystemSupport.StartIsland(edit: save => save["IngameAchievement"] = JsonMapper.ToObject("{\"2\":{\"CurrentIndex\":1,\"CurrentScore\":3,\"TakeLastReward\":[1]}}"));
        Assert.Equal(0, IngameAchievementManager.IngameAchievementSave[2].CurrentScore);
    }

    // Job 31: collections (collection 40 has five pieces, 30 to 34)
    [Fact]
    public void ACompleteCollectionIsCountedOnTheTopPanelAndExchangedForItsReward()
    {
        // One of each piece 30 to 34 makes collection 40 complete; piece 31 is set to 2 so that
        // the exchange can be seen taking only one.
        SystemSupport.StartIsland(edit: save => { foreach (var sid in new[] { "30", "31", "32", "33", "34" }) save["stock"][sid] = 1; save["stock"]["31"] = 2; });
        GoalsSupport.Settle();
        var counter = GoalsSupport.Field<UILabel>(Object.FindObjectOfType<TopPanel>(), "collectionsCounterLabel");
        // The top panel counts one complete collection.
        Assert.Equal("1", counter.text);

        var collection = Section<CollectionItem>("openCollectionWindow");
        Assert.True(collection.IsCollected);
        Assert.Equal(5, collection.grid.GetComponentsInChildren<CollectionItemElment>().Length);
        SystemSupport.Press(collection, "exchangeOneButton");

        // The exchange pays 100 coins on the starting 500 and takes one of each piece: 30 falls to
        // 0 and 31 to 1.
        Assert.Equal(600, Stock.instance.GetMaterialCount(2));
        Assert.Equal(0, Stock.instance.GetMaterialCount(30));
        Assert.Equal(1, Stock.instance.GetMaterialCount(31));
        // Without piece 30 the collection is no longer complete, so its exchange button hides and
        // the top panel's count falls to 0.
        Assert.False(collection.IsCollected);
        Assert.False(collection.exchangeOneButton.activeSelf);
        Assert.Equal("0", counter.text);
    }
}
