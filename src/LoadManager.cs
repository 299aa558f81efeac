/*
 * Runs the game's startup load in Awake, calling each manager's loader in a fixed order after
 * seeding empty prefs with default saves. Steps passed to SafeRun log errors to the server and let
 * loading go on. An exception in any other step skips the rest and reaches the catch, which for a
 * non-friend world asks for the server save once. SceneLoad is raised at the end. A tutorial save
 * starts a chain of handlers: all units loaded, then a hero chosen if needed, then the cutscene.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using UnityEngine;
using SaveManagerNamespace;
using LitJson;
using CalendarX;
using UnityEngine.SceneManagement;

public class LoadManager : MonoBehaviour
{

	/// <summary>
	/// Raised only when the whole Awake sequence finished without reaching its catch.
	/// </summary>
	public static event Action SceneLoad;

	void Awake()
	{
		Debug.Log("----------------------\nLOAD managers");

		try
		{
			SetCenterOfScreen();
			CheckDefaultSave();
			SpriteManager.instance.LoadGameData();
			SceneGameData.instance.ParseSceneData();
			SceneGameData.instance.LoadShop();
			SafeRun(SceneGameData.instance.LoadShip);
			WorldManager.instance.ReadWorldName();
			Stock.instance.LoadGameData();
			User.instance.LoadGameData();
			WorldManager.instance.LoadWorld();
			TopPanelBridge.SwitchPanel(WorldManager.instance.worldState);
			SafeRun(LoadUpdatesNewQuests);
			SafeRun(IngameAchievementManager.Initialization);
			SafeRun(CalendarXManager.Initialization);
			QuestManager.instance.LoadQuests();
			SafeRun(DailyQuestManager.instance.LoadQuests);
			SafeRun(FriendsManager.instance.LoadGameData);
			EnergyManager.instance.LoadGameData();
			SafeRun(GuestBonusManager.instance.LoadGameData);
			CheckFirstStart();
			if (!WorldManager.instance.IsFriendWorld)
				SafeRun(WorldManager.instance.MergeUnitData);
			SafeRun(SoundManager.Instance.LoadGameData);
			SafeRun(TipsController.instance.LoadGameData);
			SafeRun(SalesManager.Instance.LoadGameData);
			App.instance.InitScreenInch();
			SceneGameData.instance.ClearSceneJsonData();
			SafeRun(IAPNative.Instance.Initialize);
			SafeRun(GameEventManager.instance.LoadGameData);
			SafeRun(MiniGameManager.instance.LoadGameData);
			SafeRun(GameRatingManager.instance.LoadGameData);
			SafeRun(FairManager.instance.LoadGameData);

			if (SceneLoad != null)
				SceneLoad();
		}
		catch (Exception exception)
		{
			NetworkManager.LogErrorToServer(exception, "LoadManager.APP_NOT_RUN");
			// LoadServerSave sets startAfterCrash, so a failure during that reload only logs
			// instead of reloading again.
			if (WorldManager.instance != null && WorldManager.instance.IsFriendWorld)
				return;
			if (!AssetBundleLoader.instance.startAfterCrash)
			{
				Debug.LogError("Critical error.\nRELOAD GAME FROM SERVER....." + exception);
				LoadServerSave();
			}
		}
	}

	/// <summary>
	/// Raises startAfterCrash before loading the last successful save, so a later failure does not
	/// start another reload.
	/// </summary>
	private void LoadServerSave()
	{
		SyncManager manager = gameObject.AddComponent<SyncManager>();
		AssetBundleLoader.instance.StopAllCoroutines();
		AssetBundleLoader.instance.startAfterCrash = true;
		manager.LoadLastSuccessSaveWithoutChoice();
	}

	/// <summary>
	/// Logs any exception under LoadManager.SafeRun and returns false instead of rethrowing, so the
	/// next step in Awake still runs.
	/// </summary>
	bool SafeRun(Action action)
	{
		try
		{
			action();
			return true;
		}
		catch (Exception exception)
		{
			NetworkManager.LogErrorToServer(exception, "LoadManager.SafeRun");
			return false;
		}
	}

	/// <summary>
	/// Viewport centre at near-clip depth, set only while the static is still zero so an earlier
	/// value stays.
	/// </summary>
	void SetCenterOfScreen()
	{
		if (CameraControl.centerOfScreen == Vector3.zero)
			CameraControl.centerOfScreen = new Vector3(0.5f, 0.5f, Camera.main.nearClipPlane);
	}

	void LoadUpdatesNewQuests()
	{
		QuestManager.instance.CheckUpdatesInSave();
		UpdateNewsManager.instance.CheckUpdatesInQuests();
	}

	/// <summary>
	/// bool.Parse throws on text other than true or false (in any case), which Awake's catch
	/// handles. A tutorial save moves the camera and waits for all units to load.
	/// </summary>
	void CheckFirstStart()
	{
		JsonData saveFile = SceneGameData.instance.userJsonFile;

		bool isTutorial = false;
		isTutorial = bool.Parse(saveFile["isTutorial"].ToString());
		if (isTutorial)
		{
			Camera.main.transform.position = CutScene.camStartPosition;
			UnitPool.OnAllUnitsLoad += OnTutorialUnitsLoad;
		}
	}

	/// <summary>
	/// True only for a present, non-null value with at least one element; the &amp;&amp; chain
	/// keeps the indexer off missing keys.
	/// </summary>
	bool DataContainsInUserSave(string searchingKey)
	{
		if (SceneGameData.instance.userJsonFile.Keys.Contains(searchingKey) && SceneGameData.instance.userJsonFile[searchingKey] != null &&
			SceneGameData.instance.userJsonFile[searchingKey].Count > 0)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Unsubscribes first so it fires once; HeroView 0 defers the cutscene until a personage is
	/// chosen, any other value starts it at once.
	/// </summary>
	void OnTutorialUnitsLoad()
	{
		UnitPool.OnAllUnitsLoad -= OnTutorialUnitsLoad;

		if (SceneGameData.instance.HeroView == 0)
		{
			WorldManager.instance.worldState = WorldState.TUTORIAL;
			UserController.instance.isTutorial = true;
			ChoosePersonageWindow.OnPersonageChoose += StartCutscene;
		}
		else
		{
			StartCutscene();
		}
	}

	/// <summary>
	/// Quest 3 and the teach phase are set up only when the quest is unknown and SetqID(3) returns
	/// true; DialogManager is created either way.
	/// </summary>
	void StartCutscene()
	{
		ChoosePersonageWindow.OnPersonageChoose -= StartCutscene;

		GameObject cutSceneObject = new GameObject();
		if (!QuestManager.instance.questDataDictionary.ContainsKey(3))
		{
			
			if (CutSceneNew.SetqID(3))
			{
				Dictionary<int, int> pdQuestRes = new Dictionary<int, int>();
				QuestItemData pdQuest = new QuestItemData(0, pdQuestRes);
				QuestManager.instance.openQuests.Add(3, pdQuest);
				QuestManager.instance.questDataDictionary.Add(3, pdQuest);
				WorldManager.instance.teachPhase = TeachPhase.TEACH;
				CutSceneNew cut = cutSceneObject.AddComponent<CutSceneNew>();
			}
		}

		GameObject talkDialogObj = new GameObject();
		talkDialogObj.name = "DialogManager";
		TalkDialogManager talkDialogManager = talkDialogObj.AddComponent<TalkDialogManager>();
	}

	//Проверяет, если файл сохранения есть в директории сохранения устройства
	void CheckDefaultSave()
	{
		// Only an empty string counts as missing; the world default is named after the active
		// scene, so scene A reads Worlds/A.
		string userSave = PrefsManager.GetObj(PrefsTypes.User).ToString();
		if (userSave == string.Empty)
		{
			//Если файла нет в директории сохранения, то берется начальный файл из Ресурсов
			string saveData = GameData.instance.ReadFromResources("DefaultSaveData/Save");
			//Записывается файл сохранения на устройство
			PrefsManager.SetObj(PrefsTypes.User, saveData);
		}

		string worldSave = PrefsManager.GetObj(PrefsTypes.SceneName).ToString();
		if (worldSave == string.Empty)
		{
			//Если файла нет в директории сохранения, то берется начальный файл из Ресурсов
			string fileName = SceneManager.GetActiveScene().name;
			string saveData = GameData.instance.ReadFromResources("Worlds/" + fileName);
			//Записывается файл сохранения на устройство
			PrefsManager.SetObj(PrefsTypes.SceneName, saveData);
		}
	}

	/// <summary>
	/// Joins lines with no separator, so line breaks are dropped: lines { and } give {}.
	/// </summary>
	string ReadDefaultSaveFile(string fileName)
	{
		TextAsset tAsset = (TextAsset)UnityEngine.Resources.Load("Worlds/" + fileName, typeof(TextAsset));
		MemoryStream ms = new MemoryStream(tAsset.bytes);
		StreamReader sr = new StreamReader(ms);
		string loadedData = string.Empty;
		while (!sr.EndOfStream)
		    loadedData += sr.ReadLine();
	    sr.Close();
		return loadedData;
	}

	/// <summary>
	/// Compares only as many parts as the shorter version has, each parsed as int, so 1.2 against
	/// 1.2.7 returns true.
	/// </summary>
	public static bool CheckVersion(string gameVersion)
	{
		string applicationVersion = Application.version;
        int splitCount = 4;
		string[] applicationVersions = applicationVersion.Split(new char[] { '.' }, splitCount);
		string[] serverVersions = gameVersion.Split(new char[] { '.' }, splitCount);

        for (int i = 0; i < Mathf.Min(applicationVersions.Length, serverVersions.Length); i++)
		{
			int currVersion = int.Parse(applicationVersions[i]);
			int serVersion = int.Parse(serverVersions[i]);
			// The first part that differs decides: app "2.1.0" vs server "1.1.5" returns true;
			// "1.2" vs "1.3" returns false.
			if (currVersion > serVersion)
				return true;
			if (currVersion < serVersion)
			{
				Debug.LogError("Can play: " + false);
				return false;
			}
		}

		return true;
	}
}
