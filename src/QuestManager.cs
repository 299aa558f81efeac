/*
 * Tracks quest progress: it loads saved quest records, keeps the open quests with a progress
 * counter per mission, advances those counters from game actions, completes quests with stock
 * rewards and windows, and opens the quests that follow them. LoadQuests fills questDataModel,
 * openQuests and questDataDictionary from the save and has to run before Start, whose level check
 * reads them. Game code reports actions through CheckAction, which updates counters and starts the
 * CheckQuestComplete coroutine; that calls CompleteQuest, which moves the quest out of openQuests
 * and calls OpenChildQuests, which may recurse and queue more completion checks. Timer quests wait
 * in questWaitingTime until OnTick finds their time window open, and PushUserQuests turns
 * questDataDictionary back into the saved shape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LitJson;
using FreeNodeSearching;
using GameDataModel;
using Newtonsoft.Json;
using static GameDataModel.QuestData;
using SaveManagerNamespace;


public class QuestManager : MonoBehaviour
{
  #region Singleton

  private static QuestManager _instance;

  /// <summary>
  /// Finds the manager in the scene on first access and caches it; while none exists the result
  /// stays null and the search repeats on each access.
  /// </summary>
  public static QuestManager instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType<QuestManager>();
      }
      return _instance;
    }
  }

  #endregion

  // ID / type / count
  public Dictionary<int, QuestItemData> openQuests;

  /// <summary>
  /// Record of every quest known to the player, open or finished, keyed by quest ID; a finish value
  /// above zero marks a finished quest. OpenChildQuests and CheckQuestsByLevel skip any ID already
  /// here, so an entry keeps a quest from being opened again.
  /// </summary>
  public Dictionary<int, QuestItemData> questDataDictionary = new Dictionary<int, QuestItemData>();

  /// <summary>
  /// Timer quests held back until their window opens; OnTick moves them into openQuests once
  /// CheckQuestByTime accepts them.
  /// </summary>
  private Dictionary<int, QuestItemData> questWaitingTime = new Dictionary<int, QuestItemData>();  //таймерные квесты, открывание при нажатии plate

  /// <summary>
  /// IDs flagged as belonging to the current update; when a flagged quest is completed,
  /// OpenChildQuests flags the children it opens as well.
  /// </summary>
  private List<int> newUpdateQuestsID = new List<int>();

  /// <summary>
  /// Missionless dialog quests opened by OpenChildQuests; OpenDialogQuests shows them in one window
  /// and then clears the list.
  /// </summary>
  private List<int> newDialogQuests = new List<int>();

  /// <summary>
  /// Sort key for each open quest, filled by AddQuestToSortingDictionary or rebuilt by
  /// UpdateQuestSortingDictionary.
  /// </summary>
  private Dictionary<int, int> questsSortingOrder = new Dictionary<int, int>();

  /// <summary>
  /// Counts down from this start value with each AddQuestToSortingDictionary call, so quests added
  /// earlier get larger sort values.
  /// </summary>
  private int questOrder = 3000;

  /// <summary>
  /// Quests to show as new; read from prefs in Start and written back in OnDestroy.
  /// </summary>
  private List<int> newQuestsMarked = new List<int>();


  /// <summary>
  /// Raised by AddQuestToNewMarked each time a quest is marked new.
  /// </summary>
  public static event System.Action OnNewQuestAdded;

  /// <summary>
  /// Raised once per mission, the first time CheckQuestComplete finds that mission's progress at or
  /// above its need.
  /// </summary>
  public event EventHandler<MissionEventArgs> MissionCompleteEvent;

  /// <summary>
  /// Start subscribes ShowQuestDialogWindow here; CheckQuestsByLevel raises it for each missionless
  /// quest it opens.
  /// </summary>
  public event EventHandler<QuestEventArgs> NoneMissionsQuestAddEvent;

  /// <summary>
  /// Start subscribes ShowQuestWindowAfterNonMission here; the event is raised only through
  /// CallNoneMissionsQuestCloseEvent.
  /// </summary>
  public event EventHandler<QuestEventArgs> NoneMissionsQuestCloseEvent;

  /// <summary>
  /// Starts with an empty handler, so the event holds a delegate even when nothing else has
  /// subscribed.
  /// </summary>
  public static event EventHandler<QuestEventArgs> OnQuestComplete = (object a, QuestEventArgs b) => { };

  /// <summary>
  /// Lets code outside the class raise the event, which C# only allows from inside the declaring
  /// class.
  /// </summary>
  public void CallNoneMissionsQuestAddEvent(object obj, QuestEventArgs eventArgs)
  {
    if (NoneMissionsQuestAddEvent != null)
      NoneMissionsQuestAddEvent(obj, eventArgs);
  }

  public void CallNoneMissionsQuestCloseEvent(object obj, QuestEventArgs eventArgs)
  {
    if (NoneMissionsQuestCloseEvent != null)
      NoneMissionsQuestCloseEvent(obj, eventArgs);
  }

  [SerializeField]
  private string needOpenQuest;

  /// <summary>
  /// The quest index and the new-marked list are read before CheckQuestsByLevel can mark quests as
  /// new, and the saved chapter is restored before any chapter-start check compares against it.
  /// openedChapter stays 0 when the save lacks the key or holds null.
  /// </summary>
  void Start()
  {
    ReadQuestsControllers();
    ReadNewMarkedQuests();

    if (SceneGameData.instance.userJsonFile.Keys.Contains("openedChapter") &&
        (SceneGameData.instance.userJsonFile["openedChapter"]) != null)
    {
      openedChapter = int.Parse(SceneGameData.instance.userJsonFile["openedChapter"].ToString());
    }

    // Subscribed before the level check below, so missionless quests that check opens already get
    // their dialog window.
    NoneMissionsQuestAddEvent += ShowQuestDialogWindow;
    NoneMissionsQuestCloseEvent += ShowQuestWindowAfterNonMission;

    // Runs once for the current level here and again on every level-up.
    CheckQuestsByLevel(User.instance.userLevel);
    User.UserLvlUp += CheckQuestsByLevel;
    Timer.OnTick += OnTick;

    // CheckTerritoryQuestsComplete unsubscribes itself, so the visit action is reported once per
    // subscription.
    UnitPool.OnAllUnitsLoad += CheckTerritoryQuestsComplete;
  }

  /// <summary>
  /// Adds count to every matching mission in the open quests that the index lists for this
  /// controller and event. A mission matches when its event equals _event and its target list holds
  /// sID; quests not available in the current world are left untouched. Progress never drops below
  /// zero: with progress 2 and count -5 the counter becomes 0. A quest is listed once per matching
  /// mission, so it can appear twice in changedQuests. The coroutine started at the end waits delay
  /// seconds before completing each finished quest.
  /// </summary>
  public void CheckAction(string controller, string _event, int sID, int count = 1, float delay = 0.5f)
  {
    // Daily quests receive every action first, whether or not a regular quest listens for it.
    DailyQuestManager.instance.CheckAction(controller, _event, sID.ToString(), count);
    List<int> openQuestsFixed = new List<int>();
    var eventQuests = questsIndex.GetEventQuests(controller, _event);

    if (eventQuests != null)
      for (int i = 0; i < eventQuests.Length; i++)
      {
        if (openQuests.ContainsKey(eventQuests[i]))
          openQuestsFixed.Add(eventQuests[i]);
      }

    // id всех квест, которые были изменены
    List<int> changedQuests = new List<int>();

    // The current world name is parsed as a number; a non-numeric name makes int.Parse throw
    // before any quest progress in this method changes.
    int nowWorldName = int.Parse(WorldManager.instance.currentWorldName);
    foreach (var quest in openQuestsFixed)
    {
      //проверка доступности в текущем мире
      bool availableInWorld = questDataModel.QuestAvailableInWorld(quest, nowWorldName);
      if (!availableInWorld)
        continue;
      var missions = questDataModel.GetMissions(quest);
      foreach (var mis in missions)
      {
        // id объекта, по которому прогресс будет изменен
        if (mis.mis_event != _event)
          continue;
        if (mis.target.Contains(sID))
        {
          changedQuests.Add(quest);

          // The indexer throws if the stored progress has no entry under this mission ID, so
          // progress keys have to match the mission IDs.
          var prevValue = openQuests[quest].missionAndCount[mis.ID];
          if (prevValue + count >= 0)
          {
            openQuests[quest].missionAndCount[mis.ID] += count;
          }
          else
          {
            openQuests[quest].missionAndCount[mis.ID] = 0;
          }
        }
      }
    }

    StartCoroutine(CheckQuestComplete(changedQuests, delay));
  }

  /// <summary>
  /// Delay passed to the most recent CheckQuestComplete call, set when that call starts.
  /// </summary>
  public float currentQuestCompleteDelay;

  /// <summary>
  /// Goes through each listed quest's mission keys, marks every mission whose need is met, and
  /// completes the quest after delay seconds once all are met. Missions are matched by position
  /// after sorting by ID, so key k reads the k-th mission and the keys have to run 1..n. Example:
  /// needs 3 and 5 with progress 3 and 4 → mission 1 raises MissionCompleteEvent and is set to
  /// 999999, mission 2 stops the loop, and the quest stays open. After all quests it waits one
  /// second and shows pending dialog quests.
  /// </summary>
  public IEnumerator CheckQuestComplete(List<int> changedQuests, float delay = 0.2f)
  {
    currentQuestCompleteDelay = delay;
    foreach (var qId in changedQuests)
    {
      // A qId already removed from openQuests, for example when the same quest was completed
      // earlier in this batch, is skipped.
      if (!openQuests.ContainsKey(qId))
        continue;
      var qData = openQuests[qId].missionAndCount;
      bool questIsComplete = true;
      List<int> keyList = new List<int>(qData.Keys);
      foreach (int key in keyList)
      {
        var missionList = questDataModel.GetMissions(qId).OrderBy(item => item.ID).ToList();
        
        if (missionList[key - 1].need <= qData[key])
        {
          // значение ставится только один раз
          if (qData[key] < 999999)
          {
            MissionCompleteEvent?.Invoke(this,new MissionEventArgs()
            {
              QuestID = qId,
              MissionID = key
            });
          }

          // Once written, the counter stays at this value, so the need stays met on later checks
          // and the check above raises MissionCompleteEvent for this mission only once.
          qData[key] = 999999;
        }
        else
        {
          // The remaining missions are not examined, so a later mission that is already met is
          // marked only on a future check.
          questIsComplete = false;
          break;
        }
      }


      if (questIsComplete)
      {
        // The wait sits inside the loop, so quests complete one after another, each after its own
        // delay.
        yield return new WaitForSeconds(delay);
        CompleteQuest(qId);
      }
    }

    // Отдалить открытие новых квестов
    yield return new WaitForSeconds(1f);

    // Runs once per batch, so dialog quests opened by every completion in the batch share one
    // window.
    OpenDialogQuests();
  }

  /// <summary>
  /// complete specefic quest by if
  /// </summary>
  /// <param name="qId"></param>
  public void CompleteQuest(int qId)
  {
    // Does nothing for a quest that is not open, so a second completion of the same ID is ignored.
    // Positive bonus entries are granted and negative ones are removed from stock: for a bonus of
    // item 5 → 10 and item 7 → -3, stock gains 10 of item 5 and loses 3 of item 7. Only the 10 fly
    // on screen and appear in the reward window.
    if (!openQuests.ContainsKey(qId))
      return;

    Dictionary<int, int> rewardsMaterials = new Dictionary<int, int>();
    Dictionary<int, int> removeMaterials = new Dictionary<int, int>();
    QuestData questData = questDataModel.GetQuest(qId);

    foreach (var rewardMaterial in questData.bonus)
    {
      int keyInt = int.Parse(rewardMaterial.Key);
      int val = rewardMaterial.Value;

      if (val > 0)
        rewardsMaterials.Add(keyInt, val);
      else
        removeMaterials.Add(keyInt, Mathf.Abs(val));
    }

    //Прибавление стока 
    Stock.instance.AddAll(rewardsMaterials);
    Stock.instance.RemoveAllFromStock(removeMaterials);

    // Has to run before OpenChildQuests below: stamping the finish time and removing the quest
    // from openQuests lets IsComplete and CheckForNewUpdateQuest treat it as finished.
    QuestItemData closingQuestData = ExtractQuestData(qId);

    //tutorial
    questDataDictionary[qId] = closingQuestData;

    OnQuestCompete(qId, closingQuestData);

    Hashtable table = new Hashtable();
    table.Add("id", qId);
    table.Add("bonuses", rewardsMaterials);

    int qType = questDataModel.GetQuest(qId).type;

    // The else below belongs to the inner if. Outside cut scenes and the tutorial, the reward
    // window always replaces the queue, except in the teach phase, where it appears only when
    // UIButton.canBeClicked is set.
    if (qType != QuestType.CUT_SCENE && !WorldManager.instance.IsTutorial)
      if (WorldManager.instance.IsTeachPhase)
      {
        if (UIButton.canBeClicked)
        {
          WindowManager.instance.ClearQueue();
          WindowManager.instance.AddWindowToQueue(WindowUtility.questRewardWindow, WindowPriority.High, table);
        }
      }
      else
      {
        WindowManager.instance.ClearQueue();
        WindowManager.instance.AddWindowToQueue(WindowUtility.questRewardWindow, WindowPriority.High, table);
      }

    //анимация материалов
    foreach (var rewards in rewardsMaterials)
      MakeFly(rewards.Key, rewards.Value);

    // Child quests open before the reward units spawn, so an instance mission counting units on
    // the island does not yet include those units.
    OpenChildQuests(qId);
    SalesManager.Instance.UpdateOffers();
    TrySpawnRewardUnits(questData);
  }

  /// <summary>
  /// Searches for a free node from each reward unit's configured grid position and creates the unit
  /// there. A NotFound result uses the configured position itself; any other failure only logs an
  /// error and skips that unit.
  /// </summary>
  private void TrySpawnRewardUnits(QuestData data)
  {
    if (data.rewardUnits != null && data.rewardUnits.Count > 0)
    {
      foreach (var reward in data.rewardUnits)
      {
        var freeNode = NodeFinder.FindFreeNode(Island.CurrentIsland.grid, reward.positionInGrid);
        if (freeNode.Result.Equals(SearchResult.Success))
        {
          UnitsCreator.CreateUnit(reward.SID, freeNode.Position);
        }
        else if (freeNode.Result.Equals(SearchResult.NotFound))
        {
          UnitsCreator.CreateUnit(reward.SID, reward.positionInGrid);
        }
        else
        {
          CustomLogger.DebugLogger.Error(this, "Unit spawn error! " + freeNode.Result, CustomLogger.LogColor.RED);
        }
      }
    }
  }

  /// <summary>
  /// Stamps the quest record with the current time as finish and with the player's level, then
  /// removes the quest from openQuests. The record is read before the removal and returned for the
  /// caller to store.
  /// </summary>
  private QuestItemData ExtractQuestData(int qId)
  {
    QuestItemData questItemData = openQuests[qId]; //парсинг и удаление данных о квесте из ключа

    //Открытие архива
    int finish = UnixTime.instance.GetNowTime();
    questItemData.finish = finish;
    int level = User.instance.userLevel;
    questItemData.level = level;

    openQuests.Remove(qId);
    return questItemData;
  }

  /// <summary>
  /// Wraps the ID and record in QuestEventArgs and raises the static OnQuestComplete.
  /// </summary>
  private void OnQuestCompete(int qId, QuestItemData questData)
  {
    QuestEventArgs eventArgs = new QuestEventArgs();
    eventArgs.InitializeQuestArgs(qId, questData);

    if (OnQuestComplete != null)
      OnQuestComplete(this, eventArgs);
  }

  /// <summary>
  /// Runs on each timer tick. It goes over a copy of the open keys because it removes entries: open
  /// timer quests whose window has closed are dropped from openQuests, stay in
  /// questWaitingTime-free records in questDataDictionary, and are not put back to wait. A waiting
  /// quest whose window has opened moves into openQuests, is marked new and gets a sort order.
  /// </summary>
  private void OnTick()
  {
    //обновление квестов с таймером на экране таймера
    foreach (int id in new List<int>(openQuests.Keys))
    {
      int type = questDataModel.GetQuest(id).type;
      if (type == QuestType.TIMER)
      {
        //если квест уже не active - заливаем его назад
        if (!CheckQuestByTime(id))
          openQuests.Remove(id);
      }
    }

    //обновление квестов ожидающих начала таймера
    foreach (int id in questWaitingTime.Keys)
    {
      if (CheckQuestByTime(id))
      {

        openQuests.Add(id, questWaitingTime[id]);
        AddQuestToNewMarked(id);
        AddQuestToSortingDictionary(id);
        questWaitingTime.Remove(id);

        // Besides ending early, the return stops the enumeration of questWaitingTime right after
        // the Remove, and it limits the move to one waiting quest per tick.
        return; //если найден элемент => удаляем из цикла => нет смысла делать итерации дальше
      }
    }
  }

  /// <summary>
  /// Spawns as many flying item icons as Treasures.FindDropCount gives for the amount. Each icon is
  /// a child of the overlay object, tagged with the item ID, placed off screen at x -100, and sent
  /// through its boom coroutine.
  /// </summary>
  private static void MakeFly(int id, int count)
  {
    OverDepthItems.instance.SetActive(true);

    int dropCount = Treasures.instance.FindDropCount(count);

    for (int i = 0; i < dropCount; i++)
    {
      GameObject CollectedItemInstance = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
      CollectedItemInstance.GetComponent<CollectedItem>().sid = id;
      CollectedItemInstance.GetComponent<CollectedItem>().achievement = false;
      CollectedItemInstance.transform.position = new Vector3(-100.0f, 0.0f, 0.0f);
      CollectedItem COllectedItem = CollectedItemInstance.GetComponent<CollectedItem>();
      COllectedItem.StartCoroutine(COllectedItem.boom(false, Vector3.zero, 1.5f));
      OverDepthItems.instance.LastObjectSpawned(CollectedItemInstance);
    };

  }

  /// <summary>
  /// open child quests of the quest
  /// </summary>
  /// <param name="qId"></param>
  public void OpenChildQuests(int qId)
  {
    // Opens every quest definition whose parent is qId, unless it is already open, already
    // recorded, or its update is not enabled. Missionless children are handled by type and then
    // their own children are opened recursively, so a chain of missionless quests unfolds in one
    // call. Quests with missions get initial progress from the current game state. Quests whose
    // missions are all met at once are collected and checked by CheckQuestComplete at the end.
    UpdateDataModels updates = GameData.GetModel<UpdateDataModels>();

    // Used as a set: key and value are both the quest ID.
    Dictionary<int, int> waitingQuestsToComplete = new Dictionary<int, int>();

    bool isProfit = newUpdateQuestsID.Contains(qId); // Если квест выполнен, из главного квеста - значит это профит
    // Перебираем квесты на сервере
    for (int q = 0; q < questDataModel.GetCount(); q++)
    {
      QuestData serverQuestData = questDataModel._questData[q];

      if (openQuests.Keys.Contains(serverQuestData.ID))
        continue;
      
      // Если взятый квест является родителем для этого квеста, перебираем его миссии
      if (serverQuestData.parentID == qId)
      {
        //проверка обновления
        bool isUpdateDone = updates.IsUpdateEnable(serverQuestData.update);

        // The questDataDictionary check keeps a quest that was finished earlier, or already opened
        // in this pass, from being opened twice.
        if (!isUpdateDone || questDataDictionary.ContainsKey(serverQuestData.ID))
          continue;

        // Квесты бонусов, откатов, начало и конец глав, изучения зданий и интерактивные квесты отличаются
        // и всегда считаются выполненными при открытии
        if (serverQuestData.missions.Count == 0)
        {
          // Chapter start, chapter end and story quests only show a window and grant rewards. They
          // never enter openQuests and are recorded below as finished at the current time.
          int serverQuestDataID = serverQuestData.ID;
          int serverQuestDataType = serverQuestData.type;
          Dictionary<int, int> MissionAndCount = new Dictionary<int, int>();
          QuestItemData questItemData = new QuestItemData(0, MissionAndCount);

          switch (serverQuestDataType)
          {
            case QuestType.CHAPTER_START:
              CheckChapterStart(serverQuestDataID);
              break;

            case QuestType.CHAPTER_END:
              CheckChapterEnd(serverQuestDataID);
              break;

            case QuestType.STORY:
              CheckChapterStory(serverQuestDataID);
              break;

            // Cut scenes are recorded with finish 0 and stay open; the continue skips both the
            // update flag and the recursion, so their children are not opened here.
            case QuestType.CUT_SCENE:
              openQuests.Add(serverQuestDataID, questItemData);
              questDataDictionary.Add(serverQuestDataID, questItemData);
              StartCoroutine(BeginCutScene(serverQuestDataID));
              continue;

            // Other missionless quests stay open with finish 0 and are queued for the dialog
            // window that OpenDialogQuests shows.
            default:
              newDialogQuests.Add(serverQuestDataID);
              openQuests.Add(serverQuestDataID, questItemData);
              questDataDictionary.Add(serverQuestDataID, questItemData);
              break;
          }

          // Only the chapter and story cases reach this point without a record, so they are stored
          // as finished now, with the player's level.
          if (!questDataDictionary.ContainsKey(serverQuestDataID))
            questDataDictionary.Add(serverQuestDataID, new QuestItemData(UnixTime.instance.GetNowTime(), MissionAndCount, User.instance.userLevel));

          if (isProfit)
            newUpdateQuestsID.Add(serverQuestData.ID);

          // And now -> Проверка дочерних квестов, которые стали после открытия неактивными
          OpenChildQuests(serverQuestData.ID);
        }
        else
        {
          // Progress is keyed by each mission's ID here, while CheckQuestsByLevel keys it by
          // position 1..n. CheckQuestComplete and PushUserQuests both read keys 1..n, so mission
          // IDs are expected to follow that numbering.
          Dictionary<int, int> MissionAndCount = new Dictionary<int, int>();
          int missionCompleteCount = 0;
          // наполняем словарь всеми миссиями нового квеста, устанавливаешь progress в 0
          foreach (MissionData mission in serverQuestData.missions)
          {
            // A repeated mission ID makes Add throw; the error is logged and the first entry stays
            // at 0.
            try
            {
              MissionAndCount.Add(mission.ID, 0);
            }
            catch (System.Exception ex)
            {
              Debug.LogError(ex.ToString());
              Debug.LogError(MissionAndCount.Count);
            }

            // по умолчанию - прогресс = 0
            int target = mission.target[0];

            // Only the first target seeds progress, and each case starts from the fresh 0. An
            // event without a case here leaves progress at 0 and the mission unmet.
            if (mission.mis_event != string.Empty)
              switch (mission.mis_event)
              {
                //сверка с DataBase объекта, если он уже есть на поле
                case "instance":
                  // условие: добавлены декоры - остальное успешно сработает
                  if (mission.score > 0)
                  {
                    // Only missions with a positive score are seeded; the counter becomes the
                    // number of units with the target ID already on the island.
                    int onIslandCount = UnitsManager.instance.GetCount(target);
                    MissionAndCount[mission.ID] = onIslandCount;
                    if (onIslandCount >= mission.need)
                      missionCompleteCount++;
                  }

                  break;

                // When units of the target exist, progress is the sum of their levels; two units
                // at levels 2 and 3 give 5 against the need. Without such units, a singledecor
                // target whose definition deletes it after upgrade counts as done at once.
                case "upgrade":
                  //by UNIT
                  if (UnitsManager.instance.GetCount(target) > 0)
                  {
                    //reward when unit upgrade
                    List<Unit> allUnitsBySid = UnitsManager.instance.FindAllBySid(target);

                    foreach (var unit in allUnitsBySid)
                    {
                      if (unit.sid == target)
                        MissionAndCount[mission.ID] += unit.unitLevel;
                    }
                    if (MissionAndCount[mission.ID] >= mission.need)
                      missionCompleteCount++;
                  }
                  //by SINGLEDECOR
                  else if (mission.mis_controller == "singledecor")
                  {
                    var dataModel = GameData.GetModel<SingledecorDataModel>();
                    if (dataModel.Contains(target))
                    {
                      var data = dataModel.GetSingledecor(target);
                      if (data.deleteAfterUpgrade == true)
                      {
                        missionCompleteCount++;
                        MissionAndCount[mission.ID] = mission.need;
                      }
                    }
                  }
                  break;

                // Outside the treasure island world, one point is given when zonesData holds the
                // target zone; inside that world the mission stays at 0.
                case "zone":
                  if (!WorldManager.instance.IsTreasureIslandWorld)
                  {
                    if (WorldManager.instance.zonesData.ContainsKey(target))
                      MissionAndCount[mission.ID]++;

                    if (MissionAndCount[mission.ID] >= mission.need)
                      missionCompleteCount++;
                  }

                  break;

                // Social missions here and under rate get one point when their prefs flag equals
                // 1.
                case "facebook":
                  if (mission.mis_controller == "social")
                  {
                    int socialType = (int)PrefsManager.GetObj(PrefsTypes.NeedConnectFb);
                    // проверка, если игрок уже был подключен, его регистрация пройдет сразу
                    if (socialType == 1)
                      MissionAndCount[mission.ID]++;
                    // проверка условия мисии
                    if (MissionAndCount[mission.ID] >= mission.need)
                      missionCompleteCount++;
                  }
                  break;

                case "rate":
                  if (mission.mis_controller == "social")
                  {
                    int clickRate = (int)PrefsManager.GetObj(PrefsTypes.ClickRateButton);
                    if (clickRate == 1)
                      MissionAndCount[mission.ID]++;
                    if (MissionAndCount[mission.ID] >= mission.need)
                      missionCompleteCount++;
                  }
                  break;

                // One point when the current world name equals the target written as text.
                case "state":
                  if (WorldManager.instance.currentWorldName == target.ToString())
                  {
                    MissionAndCount[mission.ID]++;
                    if (MissionAndCount[mission.ID] >= mission.need)
                      missionCompleteCount++;
                  }
                  break;

                //Coop event score quest
                case "score":
                  // Progress is still the fresh 0 here, so a score mission counts as met only when
                  // its need is 0 or less.
                  Debug.Log("QUESTMANAGER: " + MissionAndCount[mission.ID]);
                  if (MissionAndCount[mission.ID] >= mission.need)
                    missionCompleteCount++;
                  break;
                default:
                  break;
              }
          }

          // The quest counts as met on opening only if every one of its missions was counted as
          // met above.
          if (missionCompleteCount == serverQuestData.missions.Count)
          {
            int serverQuestDataID = serverQuestData.ID;
            waitingQuestsToComplete.Add(serverQuestDataID, serverQuestDataID);
          }

          // Plays for every quest with missions opened here, including timer quests sent to
          // questWaitingTime.
          SoundManager.Instance.PlaySingle("NewQuest");

          QuestItemData questItemData = new QuestItemData(0, MissionAndCount);
          // A timer quest goes to questWaitingTime instead of openQuests, and CheckQuestComplete
          // skips IDs that are not in openQuests, so it is not completed here even when its
          // missions are met.
          AddOpenQuestWithTimerCheck(serverQuestData.ID, questItemData);

          // Recorded with finish 0, so saves show the quest as unfinished.
          questDataDictionary.Add(serverQuestData.ID, questItemData);

          if (isProfit)
          {
            newUpdateQuestsID.Add(serverQuestData.ID);
          }

        }

      }
    }
    // One coroutine checks every quest that was met on opening and waits 0.2 seconds before
    // completing each one.
    checkWhenClose(new List<int>(waitingQuestsToComplete.Keys));
  }


  /// <summary>
  /// Returns the stored list itself, so callers see later additions and any change they make
  /// affects it.
  /// </summary>
  public List<int> GetNewQuests()
  {
    return newUpdateQuestsID;
  }

  private void checkWhenClose(List<int> list)
  {
    StartCoroutine(CheckQuestComplete(list, 0.2f));
  }

  /// <summary>
  /// The list is copied into the window data because the list is cleared right after the window is
  /// queued.
  /// </summary>
  private void OpenDialogQuests()
  {
    if (newDialogQuests.Count != 0)
    {
      Hashtable data = new Hashtable();
      List<int> tempDialogQuests = new List<int>();
      tempDialogQuests.AddRange(newDialogQuests);
      data.Add("dialogQuests", tempDialogQuests);
      WindowManager.instance.AddWindowToQueue(WindowUtility.questDialogWindow, WindowPriority.High, data);
      newDialogQuests.Clear();
    }
  }

  /// <summary>
  /// Returns true when any quest whose parent is key appears among the saved quest records in the
  /// user JSON; key has to be numeric or int.Parse throws.
  /// </summary>
  private bool checkQuest(string key)
  {
    int index = int.Parse(key);
    JsonData allQuest = SceneGameData.instance.userJsonFile["quests"];

    List<string> newquest = new List<string>();

    foreach (var quest in questDataModel._questData)
    {
      if (quest.parentID == index)
      {
        newquest.Add(quest.ID.ToString());
      }
    }
    List<string> keys = new List<string>(allQuest.Keys);


    return newquest.Any(t1 => keys.Any(t => t1 == t));
  }

  /// <summary>
  /// After a 0.3 second wait, a new empty GameObject is created, and the cut scene component is
  /// added to it only when CutSceneNew.SetqID accepts the ID.
  /// </summary>
  private IEnumerator BeginCutScene(int qid)
  {
    yield return new WaitForSeconds(0.3f);
    GameObject go = new GameObject();
    if (CutSceneNew.SetqID(qid))
    {
      CutSceneNew scene = go.AddComponent<CutSceneNew>();
    }
  }

  /// <summary>
  /// Check if this quest in this world
  /// </summary>
  /// <param name="qId">id quest</param>
  public bool ShowThisQuestInThisWorld(int qId)
  {
    // Returns false for any quest that is not open, without asking the model about worlds; the
    // world name has to parse as an int.
    int currentWorldName = int.Parse(WorldManager.instance.currentWorldName);
    bool availableInThisWorld = false;
    if (openQuests.ContainsKey(qId))
    {
      availableInThisWorld = questDataModel.QuestAvailableInWorld(qId, currentWorldName);
    }
    return availableInThisWorld;
  }

  #region SaveLoadDATA

  /// <summary>
  /// Quest definitions, assigned only in LoadQuests.
  /// </summary>
  QuestDataModel questDataModel;

  /// <summary>
  /// получение всей информации о квестах
  /// </summary>
  public void LoadQuests()
  {
    // Rebuilds openQuests from the saved records and adds every record, finished or not, to
    // questDataDictionary. Finished quests stop there, expired timer quests are kept only as
    // records, timer quests not yet started wait in questWaitingTime, and the rest open with a
    // sort order. The pass ends with CheckForNewUpdateQuest.
    questDataModel = GameData.GetModel<QuestDataModel>();
    openQuests = new Dictionary<int, QuestItemData>();

    JsonData allQuestData = SceneGameData.instance.userJsonFile["quests"];
    // Time of the last save, used to mark timer quests that started after it as new.
    int lastSaveTime = (int)PrefsManager.GetObj(PrefsTypes.LastSave);

    foreach (string questKey in allQuestData.Keys)
    {
      int questKeyInt = int.Parse(questKey);
      JsonData questInfo = allQuestData[questKeyInt.ToString()]; //по ключу находим параметры квеста

      QuestData questData = questDataModel.GetQuest(questKeyInt);

      Dictionary<int, int> MissionAndCount = LoadMissionAndCount(questInfo);

      int finish = LoadFinished(questInfo);

      int userLevel = LoadUserLevel(questInfo);

      QuestItemData questItemData = new QuestItemData(finish, MissionAndCount, userLevel);

      // Add is used and this dictionary is not cleared here, unlike openQuests, so it must not
      // already hold a saved ID when loading.
      questDataDictionary.Add(questKeyInt, questItemData);

      if (finish > 0) continue; //если данный квест закрыт


      //TIMER квесты удаляем сразу, если время истекло
      if (questData.type == QuestType.TIMER)
      {
        //пропускаем квесты, время которых закончилось
        bool expired = CheckExpired(questKeyInt);
        // With timeStart 100 and timeEnd 200: at time 250 the quest is expired and skipped, at 50
        // it waits, and at 150 it opens.
        if (expired)
          continue;

        // A timed quest that started after the last save and is within its time window is marked
        // new and opened.
        if (questData.timeStart > lastSaveTime && CheckQuestByTime(questKeyInt))
        {
          AddQuestToNewMarked(questKeyInt);
        }
        else if (!CheckQuestByTime(questKeyInt))
        {
          //если квест с таймером, но не наступил - идем дальше
          questWaitingTime.Add(questKeyInt, questItemData);
          continue;
        }

        //else выполняем остальные проверки
      }

      openQuests.Add(questKeyInt, questItemData);
      AddQuestToSortingDictionary(questKeyInt);

      // Except for the one hard-coded ID, an open cut-scene quest starts its scene again on load;
      // every other type reaches a continue that changes nothing.
      if (questDataModel.Contains(questKeyInt) && questKeyInt != 26)
      {
        int questType = questDataModel.GetQuest(questKeyInt).type;
        if (questType == QuestType.CUT_SCENE)
          StartCoroutine(BeginCutScene(questKeyInt));
        else
          continue;
      }
    }
    CheckForNewUpdateQuest();
  }

  // когда проверяешь квесты с таймером, добавь в лист, чтоб потом проверить относительно времени - activty before
  private void AddOpenQuestWithTimerCheck(int qId, QuestItemData questItemData, bool newMark = true)
  {
    // Any timer quest is parked in questWaitingTime without checking its window, and OnTick opens
    // it once CheckQuestByTime accepts it. Other quests open at once with a sort order and, unless
    // newMark is false, with the new mark.
    int questType = questDataModel.GetQuest(qId).type;

    //если квест с таймером, и еще не наступил - перекидываем тайлы не в этот список
    if (questType == QuestType.TIMER)
    {
      questWaitingTime.Add(qId, questItemData);
    }
    else
    {
      openQuests.Add(qId, questItemData);

      AddQuestToSortingDictionary(qId);
      if (newMark)
        AddQuestToNewMarked(qId);
    }
  }

  /// <summary>
  /// Finds quest definitions missing from the save whose parent is finished and no longer open, and
  /// opens them through OpenChildQuests, so quests added to the data after a save still appear.
  /// </summary>
  private void CheckForNewUpdateQuest()
  {
    for (int q = 0; q < questDataModel._questData.Length; q++)
    {
      var serverQuestData = questDataModel._questData[q];
      var parentId = serverQuestData.parentID;
      var questId = serverQuestData.ID;

      //проверка, что квест уже не находится в закрытых
      if (questDataDictionary.ContainsKey(questId))
        continue;

      // If a parent is recorded as finished and not open, its unopened children are opened.
      // The same parent may be processed once for each such child.
      if (questDataDictionary.ContainsKey(parentId) && questDataDictionary[parentId].finish > 0 && !openQuests.ContainsKey(parentId))
        OpenChildQuests(parentId);
    }
  }

  /// <summary>
  /// Reads progress in either of two saved shapes: a nested missionAndCount object, or numeric keys
  /// placed next to the finish field, where non-numeric keys are skipped. For
  /// {"finished":0,"1":3,"2":0} the result is {1:3, 2:0}; PushUserQuests writes this second shape.
  /// </summary>
  private Dictionary<int, int> LoadMissionAndCount(JsonData questInfo)
  {
    Dictionary<int, int> MissionAndCount = new Dictionary<int, int>();
    if (questInfo.Keys.Contains("missionAndCount")) //josn
    {
      foreach (string key in questInfo["missionAndCount"].Keys)
      {
        MissionAndCount.Add(int.Parse(key), int.Parse(questInfo["missionAndCount"][key].ToString()));
      }
    }
    else
    {
      foreach (KeyValuePair<string, JsonData> questItem in questInfo)
      {
        int missionID;
        bool isNumber = int.TryParse(questItem.Key, out missionID);

        if (!isNumber) continue;

        int missionCount = int.Parse(questItem.Value.ToString());
        MissionAndCount.Add(missionID, missionCount);
      }
    }
    return MissionAndCount;
  }

  /// <summary>
  /// Reads finish, falling back to the finished key that PushUserQuests writes; zero means the
  /// quest is still open.
  /// </summary>
  private static int LoadFinished(JsonData questInfo)
  {
    string finishKey = "finish"; //первым всегда будет finish для новых
    if (!questInfo.Keys.Contains("finish"))  //для старых
    {
      finishKey = "finished";
    }
    string finished = questInfo[finishKey].ToString();
    return int.Parse(finished);
  }

  /// <summary>
  /// Player level when the quest finished, or 0 when the record has none.
  /// </summary>
  private static int LoadUserLevel(JsonData questInfo)
  {
    int userLevel = (questInfo.Keys.Contains("level"))
        ? int.Parse(questInfo["level"].ToString())
        : 0;

    return userLevel;
  }

  /// <summary>
  /// Unsubscribes first, so it runs once per subscription. Outside a friend's world it reports a
  /// user visit action for the current world number, which can advance visit missions.
  /// </summary>
  private void CheckTerritoryQuestsComplete()
  {
    UnitPool.OnAllUnitsLoad -= CheckTerritoryQuestsComplete;
    //hardcode friend id
    if (Application.loadedLevelName == "277")
      if(FriendData.instance.fbId == "1")
        instance.CheckAction("user", "visit", int.Parse("277"));

    //add action for quest complete
    if (!WorldManager.instance.IsFriendWorld)
      instance.CheckAction("user", "visit",int.Parse(WorldManager.instance.currentWorldName));
  }

  #endregion

  #region QuestSchemaModifying

  //все шаблоны квестов, с которыми происходит работа
  QuestIndexDataModels questsIndex = null;


  /// <summary>
  /// получаем все контроллеры квестов
  /// </summary>
  private void ReadQuestsControllers()
  {
    // The index maps a controller and event pair to the IDs of the quests that listen for it;
    // CheckAction looks quests up through it.
    questsIndex = GameData.GetModel<QuestIndexDataModels>();
  }

  #endregion

  #region CHAPTERS

  //Win SATUS
  private void CheckChapterStart(int questId)
  {
    // Skipped in the tutorial. Shows the chapter start window only when the quest's chapter is
    // above openedChapter, which it then raises; a start for an equal or lower chapter shows
    // nothing.
    if (WorldManager.instance.IsTutorial)
      return;

    int quest_chapter = questDataModel.GetQuest(questId).chapter;
    if (quest_chapter > openedChapter)
    {
      openedChapter = quest_chapter;
      Hashtable data = new Hashtable();
      data.Add("status", "start");
      data.Add("chapterId", openedChapter.ToString());
      data.Add("questId", questId);
      WindowManager.instance.AddWindowToQueue(WindowUtility.questWindowChapter, WindowPriority.Normal, data);
    }
  }

  //Win SATUS
  private void CheckChapterEnd(int questId)
  {
    // Skipped in the tutorial. Every bonus entry is passed to AddAll as it stands, without the
    // split into removals that CompleteQuest does, and then the chapter finish window is queued.
    if (WorldManager.instance.IsTutorial)
      return;

    int questType = questDataModel.GetQuest(questId).type;
    bool typeExist = false;

    int chapterEndType = QuestType.CHAPTER_END;
    if (questType == chapterEndType) typeExist = true;
    if (typeExist)
    {
      int quest_chapter = questDataModel.GetQuest(questId).chapter;
      Dictionary<int, int> rewardsMaterials = new Dictionary<int, int>();
      foreach (var rewardMaterial in questDataModel.GetQuest(questId).bonus)
      {
        rewardsMaterials.Add(int.Parse(rewardMaterial.Key), rewardMaterial.Value);
      }
      //Прибавление стока 
      Stock.instance.AddAll(rewardsMaterials);

      Hashtable data = new Hashtable();
      data.Add("status", "finish");
      data.Add("chapterId", quest_chapter.ToString());
      data.Add("questId", questId);
      WindowManager.instance.AddWindowToQueue(WindowUtility.questWindowChapter, WindowPriority.Normal, data);
    }
  }

  //Win SATUS
  private void CheckChapterStory(int questId)
  {
    // Skipped in the tutorial. Grants the bonus and queues the story window; the chapterId sent is
    // the quest's character value, not its chapter.
    if (WorldManager.instance.IsTutorial)
      return;

    QuestData clearInfo = questDataModel.GetQuest(questId);
    int chapterNum = clearInfo.character;
    Dictionary<int, int> rewardsMaterials = clearInfo.bonus.ToDictionary(rewardMaterial => int.Parse(rewardMaterial.Key), rewardMaterial => rewardMaterial.Value);
    Stock.instance.AddAll(rewardsMaterials);

    Hashtable data = new Hashtable();
    data.Add("status", "story");
    data.Add("chapterId", chapterNum.ToString());
    data.Add("questId", questId);
    WindowManager.instance.AddWindowToQueue(WindowUtility.questWindowChapter, WindowPriority.Normal, data);
  }

  #endregion

  #region Tutorial

  /// <summary>
  /// Works only in the teach phase. Replaces the completed quest's record with one finished now
  /// that holds mission 1 at progress 1. Unless nextQuestId is -1, it also replaces the next
  /// quest's record with an unfinished one at progress 0. openQuests is left unchanged, and the
  /// records are then sent through SocialNetworking.
  /// </summary>
  public void TutorialQuestComplete(int completedQuestId, int nextQuestId)
  {
    if (!WorldManager.instance.IsTeachPhase)
      return;

    int thisQuestId = completedQuestId;
    int finish = UnixTime.instance.GetNowTime();
    Dictionary<int, int> missionsAndCount = new Dictionary<int, int>();
    missionsAndCount.Add(1, 1);

    QuestItemData templateQuestItemData = new QuestItemData(finish, missionsAndCount, User.instance.userLevel);

    if (questDataDictionary.ContainsKey(thisQuestId))
      questDataDictionary.Remove(thisQuestId);

    questDataDictionary.Add(thisQuestId, templateQuestItemData);

    if (nextQuestId != -1)
    {
      int nextQuestId1 = nextQuestId;
      int finish2 = 0;
      Dictionary<int, int> dictionary = new Dictionary<int, int>();
      dictionary.Add(1, 0);
      QuestItemData templateQuestItemData2 = new QuestItemData(finish2, dictionary, User.instance.userLevel);

      if (questDataDictionary.ContainsKey(nextQuestId1))
        questDataDictionary.Remove(nextQuestId1);

      questDataDictionary.Add(nextQuestId1, templateQuestItemData2);
    }

    SocialNetworking.instance.SendTutorialQuestsWebRequest();
  }

  #endregion

  #region Sorting

  /// <summary>
  /// questOrder drops by one on every call, even for an ID already listed. Type 9 quests get a key
  /// 1000 lower than the others: with questOrder at 3000, the first call gives 2999, or 1999 for
  /// type 9. For other types an existing key is kept.
  /// </summary>
  private void AddQuestToSortingDictionary(int questId)
  {
    questOrder--;
    if(questDataModel.GetQuest(questId).type == 9)
    {
      questsSortingOrder.Add(questId, questOrder - 1000);
    }
    else if (!questsSortingOrder.ContainsKey(questId))
      questsSortingOrder.Add(questId, questOrder);
  }


  public Dictionary<int, int> GetQuestSortingDictionary()
  {
    return questsSortingOrder;
  }

  /// <summary>
  /// Replaces all sort keys with 100 plus each open quest's position after sorting with
  /// SortingQuestData; questOrder is left as it was.
  /// </summary>
  private void UpdateQuestSortingDictionary()
  {
    List<QuestData> tempQuestData = new List<QuestData>();

    foreach (int id in openQuests.Keys)
    {
      tempQuestData.Add(questDataModel.GetQuest(id));
    }

    tempQuestData.Sort(new SortingQuestData());

    questsSortingOrder.Clear();

    for (int i = 0; i < tempQuestData.Count; i++)
    {
      questsSortingOrder.Add(tempQuestData[i].ID, 100 + i);
    }
  }

  #endregion

  #region NewMarked

  /// <summary>
  /// Does not check for duplicates, and each call raises OnNewQuestAdded.
  /// </summary>
  private void AddQuestToNewMarked(int questId)
  {
    newQuestsMarked.Add(questId);

    if (OnNewQuestAdded != null)
      OnNewQuestAdded();
  }

  //получение новых, отсортированных квестов
  public List<int> GetNewMarkedQuests()
  {
    return newQuestsMarked;
  }

  //проверка квеста на новизну
  public bool IsThisQuestIsNew(int id)
  {
    return newQuestsMarked.Contains(id);
  }

  /// <summary>
  /// Clears the stored list itself, which OnDestroy then saves as empty.
  /// </summary>
  public void ClearListAfterOpen()
  {
    newQuestsMarked.Clear();
  }

  #endregion

  #region Save/Load NewMarked

  //сохранение квестов в prefs
  private void SaveNewMarkedQuests()
  {
    // Written with Newtonsoft and read back with LitJson in ReadNewMarkedQuests; both handle a
    // JSON array of integers.
    string jsonOutput = JsonConvert.SerializeObject(newQuestsMarked);
    PrefsManager.SetObj(PrefsTypes.NewMarkedQuests, jsonOutput);
  }

  //чтение квестов в prefs
  private void ReadNewMarkedQuests()
  {
    // An empty stored string keeps the current empty list.
    string jsonOutput = PrefsManager.GetObj(PrefsTypes.NewMarkedQuests).ToString();
    if (!string.IsNullOrEmpty(jsonOutput))
    {
      newQuestsMarked = JsonMapper.ToObject<List<int>>(jsonOutput);
    }
  }
  #endregion

  #region CheckQuestsByLevel

  /// <summary>
  /// Opens top-level quests allowed by NeedOpenByLevel that have never been recorded and that list
  /// the current world in dream. Missionless ones raise NoneMissionsQuestAddEvent, are recorded as
  /// finished now with {1:1}, and open their children. Others open through
  /// AddOpenQuestWithTimerCheck with progress 0 for keys 1..n. A quest from the current update is
  /// also flagged in newUpdateQuestsID.
  /// </summary>
  public void CheckQuestsByLevel(int userLevel)
  {
    foreach (var questDataClient in questDataModel._questData)
    {
      int questId = questDataClient.ID;
      // Looked up again by ID; the loop variable is used only for its ID.
      QuestData serverQuestData = questDataModel.GetQuest(questId);

      if (!NeedOpenByLevel(questId))
        continue;

      if (questDataDictionary.ContainsKey(questId))//открыт когда-то
        continue;

      if (openQuests.ContainsKey(questId))//уже открыт
        continue;

      string currWorldStr = WorldManager.instance.currentWorldName;
      int worldInt = int.Parse(currWorldStr);

      // Quests whose dream list lacks the current world number are skipped, and they can open
      // later when this runs in that world.
      bool profitTerritory = false;
      for (int i = 0; i < serverQuestData.dream.Count; i++)
      {
        if (serverQuestData.dream[i] == worldInt)
        {
          profitTerritory = true;
          break;
        }
      }
      if (profitTerritory == false)
        continue;

      if (serverQuestData.update == UpdateNewsManager.instance.UpdateId)
      {
        newUpdateQuestsID.Add(questId);
      }

      if (serverQuestData.missions.Count == 0)//если квест без миссий
      {
        NoneMissionsQuestAddEvent?.Invoke(this, new QuestEventArgs()
        {
          QuestID = questId
        });
        QuestItemData questItemData = new QuestItemData(UnixTime.instance.GetNowTime(), new Dictionary<int, int>
        {
          { 1, 1 }
        });
        if (questDataDictionary.ContainsKey(questId))
          questDataDictionary.Remove(questId);

        questDataDictionary.Add(questId, questItemData);

        OpenChildQuests(questId);
      }
      else//если квест с миссиями
      {
        Dictionary<int, int> MissionAndCount = new Dictionary<int, int>();
        for (int mission = 0; mission < serverQuestData.missions.Count; mission++)
        {
          // Keys are positions starting at 1, matching what CheckQuestComplete and PushUserQuests
          // read.
          MissionAndCount.Add(mission + 1, 0);
        }
        QuestItemData questItemData = new QuestItemData(0, MissionAndCount);

        AddOpenQuestWithTimerCheck(questId, questItemData);

        Debug.Log("add quest by level" + questId);

        questDataDictionary.Add(questId, questItemData);

        Debug.LogWarning("Открыт квест по уровню " + questId + " миссий- " + MissionAndCount.Count);
      }
    }
  }

  #endregion

  #region Timer Quests

  /// <summary>
  /// Non-timer quests always pass. Timer quests pass when now lies between timeStart and timeEnd
  /// with both ends included: with 100 and 200, time 200 passes and 201 fails.
  /// </summary>
  private bool CheckQuestByTime(int qId)
  {
    QuestData da = questDataModel.GetQuest(qId);

    if (da.type != QuestType.TIMER)
      return true;

    int worldTime = UnixTime.instance.GetNowTime();

    if (worldTime >= da.timeStart && worldTime <= da.timeEnd)
      return true;

    return false;
  }

  /// <summary>
  /// True only for timer quests past timeEnd. A timer quest that has not started is neither expired
  /// nor accepted by CheckQuestByTime, and that is how LoadQuests knows to make it wait.
  /// </summary>
  private bool CheckExpired(int qId)
  {
    QuestData da = questDataModel.GetQuest(qId);

    if (da.type != QuestType.TIMER)
      return false;

    int worldTime = UnixTime.instance.GetNowTime();

    if (worldTime > da.timeEnd)
      return true;

    return false;
  }

  #endregion

  /// <summary>
  /// Only top-level quests (parentID 0) qualify, and their openLevel must be above minStartLevel
  /// and at most the player's level: openLevel 3 never opens here, and openLevel 4 opens from level
  /// 4.
  /// </summary>
  bool NeedOpenByLevel(int questId)
  {
    QuestData questD = questDataModel.GetQuest(questId);
    bool questParentExistance = questD.parentID == 0 ? true : false;
    bool availableByLevel = questD.openLevel > minStartLevel && questD.openLevel <= User.instance.userLevel ? true : false;
    if (questParentExistance && availableByLevel)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Saves the new marks and drops the level-up subscription made in Start.
  /// </summary>
  private void OnDestroy()
  {
    SaveNewMarkedQuests();
    User.UserLvlUp -= CheckQuestsByLevel;
  }

  /// <summary>
  /// Replaces all update flags with the single given ID, which has to be numeric.
  /// </summary>
  public void NewUpdateQuestComing(string newQuest)
  {
    newUpdateQuestsID.Clear();
    newUpdateQuestsID.Add(int.Parse(newQuest));
  }

  /// <summary>
  /// True for any recorded quest outside openQuests. This includes timer quests waiting in
  /// questWaitingTime and expired ones loaded from the save.
  /// </summary>
  public bool IsComplete(int qid)
  {
    if (questDataDictionary.ContainsKey(qid) && !openQuests.ContainsKey(qid))
    {
      return true;
    }

    return false;
  }

  public bool IsCutSceneOrDialog(int qid)
  {
    if (questDataModel.Contains(qid))
    {
      int questType = questDataModel.GetQuest(qid).type;
      if (questType == QuestType.CUT_SCENE || questType == QuestType.DIALOG)
      {
        return true;
      }
    }

    return false;
  }

  public bool CheckIfNew(string newId)
  {
    if (newUpdateQuestsID.Contains(int.Parse(newId)))
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Handler for NoneMissionsQuestCloseEvent; queues the quest window only while at least one quest
  /// is open.
  /// </summary>
  private void ShowQuestWindowAfterNonMission(object sender, QuestEventArgs e)
  {
    if (openQuests.Count > 0)
      WindowManager.instance.AddWindowToQueue(WindowUtility.questWindow, WindowPriority.Normal, null);
  }
  /// <summary>
  /// Handler for NoneMissionsQuestAddEvent; queues the dialog window for that quest at low
  /// priority.
  /// </summary>
  private static void ShowQuestDialogWindow(object sender, QuestEventArgs e)
  {
    Hashtable data = new Hashtable();
    data.Add("questId", e.QuestID);
    WindowManager.instance.AddWindowToQueue(WindowUtility.questDialogWindow, WindowPriority.Low, data);
  }

  /// <summary>
  /// Appends the saved update quest IDs without clearing, so entries already in newUpdateQuestsID
  /// stay.
  /// </summary>
  public void CheckUpdatesInSave()
  {
    JsonData newUpdate = null;
    if (SceneGameData.instance.userJsonFile.Keys.Contains("newUpdateQuests"))
    {
      newUpdate = SceneGameData.instance.userJsonFile["newUpdateQuests"];
      for (int i = 0; i < newUpdate.Count; i++)
      {
        newUpdateQuestsID.Add(int.Parse(newUpdate[i].ToString()));
      }
    }
  }

  /// <summary>
  /// Highest chapter whose start window was shown; restored in Start and raised by
  /// CheckChapterStart.
  /// </summary>
  private int openedChapter = 0;

  public int GetChapterDataToSave()
  {
    return openedChapter;
  }

  /// <summary>
  /// Builds the save form of every record as {"finished": finish, "1": p1, "2": p2, ...}. Progress
  /// is read by keys 1..count, so a record keyed any other way makes the dictionary indexer throw.
  /// </summary>
  public Dictionary<int, object> PushUserQuests()
  {
    var ud = instance.questDataDictionary;
    Dictionary<int, object> jsonCopy = new Dictionary<int, object>();
    foreach (var item in ud)
    {
      Dictionary<string, int> newTask = new Dictionary<string, int> {
        { "finished", item.Value.finish }
      };

      for (int i = 0, j = item.Value.missionAndCount.Count; i < j; i++)
      {
        newTask.Add((i + 1).ToString(), item.Value.missionAndCount[(i + 1)]);
      }

      jsonCopy.Add(item.Key, newTask);
    }

    string jsonOut = JsonConvert.SerializeObject(jsonCopy);
    return jsonCopy;
  }

  /// <summary>
  /// Quests with openLevel at or below this value are never opened by NeedOpenByLevel.
  /// </summary>
  private const int minStartLevel = 3;

}
