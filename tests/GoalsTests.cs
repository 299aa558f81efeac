using System.Collections.Generic;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using Xunit;

public class GoalsTests
{
    const string PlantQuestOpen = "{\"1\":{\"finish\":0,\"missionAndCount\":{\"1\":0}}}";

    // Job 24: story quests
    [Fact]
    public void StoryQuestCompletesOnItsActionPaysAndOpensTheNext()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(quests: PlantQuestOpen));
        var quests = QuestManager.instance;
        Assert.True(quests.openQuests.ContainsKey(1));

        quests.CheckAction("field", "plant", 60);
        GoalsSupport.Wait(2);

        Assert.True(quests.IsComplete(1));
        Assert.Equal(520, Stock.instance.GetMaterialCount(2));
        Assert.Equal(5, Stock.instance.GetMaterialCount(1));
        Assert.True(quests.openQuests.ContainsKey(2));
        Assert.Equal(1, GoalsSupport.Queued(WindowUtility.questRewardWindow)["id"]);
    }

    [Fact]
    public void QuestProgressComesOnlyFromItsOwnEventAndTargetAndNeverFallsBelowZero()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(quests: PlantQuestOpen));
        var quests = QuestManager.instance;

        quests.CheckAction("field", "plant", 61);
        quests.CheckAction("field", "harvest", 60);
        quests.CheckAction("field", "plant", 60, -5);
        GoalsSupport.Wait(2);

        Assert.Equal(0, quests.openQuests[1].missionAndCount[1]);
        Assert.False(quests.IsComplete(1));
        Assert.Equal(500, Stock.instance.GetMaterialCount(2));
    }

    [Fact]
    public void AQuestCompletedTwicePaysOnce()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(quests: PlantQuestOpen));

        QuestManager.instance.CompleteQuest(1);
        QuestManager.instance.CompleteQuest(1);

        Assert.Equal(520, Stock.instance.GetMaterialCount(2));
    }

    [Fact]
    public void FinishedAndOpenQuestsComeBackFromTheSave()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(quests: PlantQuestOpen));
        QuestManager.instance.CheckAction("field", "plant", 60);
        GoalsSupport.Wait(2);
        string saved = JsonMapper.ToJson(QuestManager.instance.PushUserQuests());

        GoalsSupport.StartIsland(GoalsSupport.Save(quests: saved));

        Assert.True(QuestManager.instance.IsComplete(1));
        Assert.True(QuestManager.instance.openQuests.ContainsKey(2));
        Assert.False(QuestManager.instance.openQuests.ContainsKey(1));
    }

    // Job 25: quest chapters and story dialogues
    [Fact]
    public void FinishingAChaptersLastQuestOpensTheNextChapterAndItsDialog()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(quests: "{\"4\":{\"finish\":0,\"missionAndCount\":{\"1\":0}}}"));

        QuestManager.instance.CheckAction("building", "crafting", 24);
        GoalsSupport.Wait(2);

        var chapter = GoalsSupport.Queued(WindowUtility.questWindowChapter);
        Assert.Equal("start", chapter["status"]);
        Assert.Equal("2", chapter["chapterId"]);
        Assert.Equal(2, QuestManager.instance.GetChapterDataToSave());
        Assert.Equal(new List<int> { 6 }, GoalsSupport.Queued(WindowUtility.questDialogWindow)["dialogQuests"]);
    }

    // Job 27: daily quests
    [Fact]
    public void DailyStageCountsItsMissionsPaysThemAndMovesOn()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(), "DailyQuestManager");
        var daily = DailyQuestManager.instance;
        daily.LoadQuests();
        Assert.Equal(1, daily.Stage);

        daily.CheckAction("field", "plant", "60");
        daily.CheckAction("field", "plant", "60");
        Assert.Equal(510, Stock.instance.GetMaterialCount(2));
        daily.CheckAction("animal", "feed", "62");
        daily.CheckAction("field", "harvest", "20");

        Assert.Equal(2, daily.Stage);
        Assert.Equal(580, Stock.instance.GetMaterialCount(2));
        Assert.Equal(0, daily.GetQuestProgress(daily.GetQuestIdByNumber(0)));
        daily.OpenDailyWindow();
        Assert.NotNull(GoalsSupport.Queued(WindowUtility.dailyQuestWindow));
    }

    [Fact]
    public void DailyProgressSavedOnPauseComesBackUntilTheCheckpointPasses()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(), "DailyQuestManager");
        PrefsManager.SetObj(PrefsTypes.TimeCheckpoint, UnixTime.instance.GetNowTime() + 3600);
        DailyQuestManager.instance.LoadQuests();
        DailyQuestManager.instance.CheckAction("field", "plant", "60");
        EngineLoop.Pause(true);

        Object.DestroyImmediate(DailyQuestManager.instance.gameObject);
        var daily = GoalsSupport.Make<DailyQuestManager>();
        daily.LoadQuests();
        Assert.Equal(1, daily.Stage);
        Assert.Equal(1, daily.GetQuestProgress("1"));

        PrefsManager.SetObj(PrefsTypes.TimeCheckpoint, UnixTime.instance.GetNowTime() - 1);
        daily.LoadQuests();
        Assert.Equal(0, daily.GetQuestProgress("1"));
    }

    [Fact]
    public void DailyQuestsStopAfterTheLastStage()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(), "DailyQuestManager");
        var daily = DailyQuestManager.instance;
        daily.LoadQuests();
        for (int stage = 1; stage <= 3; stage++)
        {
            daily.CheckAction("field", "plant", "60", 3);
            daily.CheckAction("animal", "feed", "62", 3);
            daily.CheckAction("field", "harvest", "20", 3);
        }
        int coins = Stock.instance.GetMaterialCount(2);

        daily.CheckAction("field", "plant", "60", 3);

        Assert.Equal(4, daily.Stage);
        Assert.Equal(500 + 9 * 10 + 50 + 100 + 150, coins);
        Assert.Equal(coins, Stock.instance.GetMaterialCount(2));
    }

    // Job 26: skip a quest for premium currency
    [Fact]
    public void SkippingAQuestTakesItsPriceGivesTheMissingItemsAndCompletesIt()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(quests: PlantQuestOpen), "StatisticsCollector");
        var window = GoalsSupport.Make<QuestSkipWindow>();
        window.ItemPrefab = GoalsSupport.Make<QuestUniversalItem>().gameObject;
        window.btnLabel.gameObject.AddComponent<UIButton>(); // the label sits on the skip button
        window.OpenWindow(1, new System.Collections.Hashtable { { "id", 1 } });
        Assert.Equal("1", window.priceSkipLabel.text);

        window.BuyMaterial();

        Assert.Equal(19, Stock.instance.GetMaterialCount(3));
        Assert.Equal(1, Stock.instance.GetMaterialCount(60));
        Assert.True(QuestManager.instance.IsComplete(1));
    }

    // Job 28: tutorial cut scenes
    [Fact]
    public void TutorialCutSceneRunsItsActsAndCompletesItsQuest()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(level: 1));
        var loader = new GameObject("LoadManager");
        loader.SetActive(false);
        typeof(LoadManager).GetMethod("StartCutscene", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(loader.AddComponent<LoadManager>(), null);
        Assert.True(WorldManager.instance.IsTeachPhase);

        GoalsSupport.Wait(4);

        Assert.True(QuestManager.instance.IsComplete(3));
        Assert.Equal(1, Stock.instance.GetMaterialCount(1));
        Assert.False(WorldManager.instance.IsTeachPhase);
    }

    // Job 32: update news
    [Fact]
    public void UpdateNewsShowsOnceForTheNewUpdateAndMarksItsQuest()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save());
        GoalsSupport.Wait(2.5f);

        Assert.Equal("u1", GoalsSupport.Queued(WindowUtility.updateNewsWindow)["updateId"]);
        Assert.Equal(1577836800, (int)PrefsManager.GetObj(PrefsTypes.LastUpdateTime));
        Assert.True(QuestManager.instance.CheckIfNew("4"));
    }

    [Fact]
    public void UpdateNewsWaitsForLevelFour()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(level: 3));
        GoalsSupport.Wait(2.5f);

        Assert.Null(GoalsSupport.Queued(WindowUtility.updateNewsWindow));
        Assert.Equal(0, (int)PrefsManager.GetObj(PrefsTypes.LastUpdateTime));
    }

    // Job 29: hints, "find this item"
    [Fact]
    public void FindingAnItemLeadsToTheStockWhenItIsThereElseExplainsWhereItComesFrom()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(), "FindUtil");
        Assert.True(Others.FindUtil.Find(259));
        GoalsSupport.Wait(1);
        Assert.Equal(Lang.localeDictionary["storage:259:find"], GoalsSupport.Queued(WindowUtility.simpleWindow)["message"]);

        GoalsSupport.StartIsland(GoalsSupport.Save(stock: "{\"2\":500,\"259\":2}"), "FindUtil");
        Assert.True(Others.FindUtil.Find(259));
        GoalsSupport.Wait(1);
        Assert.NotNull(GoalsSupport.Queued(WindowUtility.stockWindow));
        Assert.False(Others.FindUtil.Find(20));
    }

    // Job 30: in-game achievements
    [Fact]
    public void AchievementStageIsClaimedOnlyOnceItsTargetIsReached()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save());
        IngameAchievementManager.Initialization();

        IngameAchievementManager.SetIngameAchievementProgress("field", "harvest", 20, 9);
        Assert.False(IngameAchievementManager.IsCanTakeReward(2, 0));
        IngameAchievementManager.SetIngameAchievementProgress("field", "harvest", 20);
        Assert.True(IngameAchievementManager.IsCanTakeReward(2, 0));
        IngameAchievementManager.SaveTakeReward(2);
        IngameAchievementManager.SaveTakeReward(2);

        var save = IngameAchievementManager.IngameAchievementSave[2];
        Assert.Equal(1, save.CurrentIndex);
        Assert.Equal(new[] { 1, 0 }, save.TakeLastReward);
        Assert.False(IngameAchievementManager.IsCanTakeReward(2, 1));
    }

    [Fact]
    public void AchievementProgressComesBackFromTheSaveAndABrokenEntryStartsOver()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save());
        IngameAchievementManager.Initialization();
        IngameAchievementManager.SetIngameAchievementProgress("field", "harvest", 20, 12);
        IngameAchievementManager.SaveTakeReward(2);
        string saved = Newtonsoft.Json.JsonConvert.SerializeObject(IngameAchievementManager.GetSaveData());

        GoalsSupport.StartIsland(GoalsSupport.Save(more: ",\"IngameAchievement\":" + saved));
        IngameAchievementManager.Initialization();
        Assert.Equal(12, IngameAchievementManager.IngameAchievementSave[2].CurrentScore);
        Assert.Equal(1, IngameAchievementManager.IngameAchievementSave[2].CurrentIndex);

        GoalsSupport.StartIsland(GoalsSupport.Save(more: ",\"IngameAchievement\":{\"2\":{\"CurrentIndex\":1,\"CurrentScore\":12,\"TakeLastReward\":[1]}}"));
        IngameAchievementManager.Initialization();
        Assert.Equal(0, IngameAchievementManager.IngameAchievementSave[2].CurrentScore);
    }

    // Job 31: collections
    [Fact]
    public void ACompleteCollectionIsExchangedForItsReward()
    {
        GoalsSupport.StartIsland(GoalsSupport.Save(stock: "{\"2\":500,\"30\":1,\"31\":2}"), "StatisticsCollector");
        var collection = GoalsSupport.Make<CollectionItem>();
        collection.collectionElementPrefab = GoalsSupport.Make<CollectionItemElment>().gameObject;
        collection.Initialization(40, new Dictionary<int, int> { { 30, 40 }, { 31, 40 } }, false);
        Assert.True(collection.IsCollected);

        collection.ExchangeOneItemsInCollection();

        Assert.Equal(600, Stock.instance.GetMaterialCount(2));
        Assert.Equal(0, Stock.instance.GetMaterialCount(30));
        Assert.Equal(1, Stock.instance.GetMaterialCount(31));
        Assert.False(collection.IsCollected);
        Assert.False(collection.exchangeOneButton.activeSelf);
    }
}
