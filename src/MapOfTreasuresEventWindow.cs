/*
 * Runs a treasure-map event window in which a personage icon travels along routes to treasure
 * chests. Opening picks a map image by aspect ratio, restores progress from the event save and
 * lights the treasures that can be travelled to or collected. Clicking a treasure either collects
 * its reward or opens a materials price window whose random price is stored per treasure. Paying
 * that price with FAKE_SID starts the game event; StartEvent records the trip and animates the
 * icon, and EndEvent moves on to the next treasure. The static tempRoute and tempTreasure hold the
 * current leg across window instances.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public partial class MapOfTreasuresEventWindow : Window
{
	/// <summary>
	/// Marks material purchases from this window, so OnTravelContinue ignores every other sid.
	/// </summary>
	private const int FAKE_SID = -8463;
	private const string PERSONAGE_SPRITE_WALK = "JoeIcoWalk";
	private const string PERSONAGE_SPRITE_STOP = "JoeIcoStop";
	private const float CHECKED_ASPECT_RATIO = 1.4f;
	[SerializeField]
	private UI2DSprite mapOfTreasures;
	[SerializeField]
	private UISprite personageSprite;
	[SerializeField]
	private List<Routes> routes;
	[SerializeField]
	private List<PersonageRoute> PersonageRoutes;
	private MapOfTreasuresEvent currentEventManager;
	private Sprite loadedSprite;
	/// <summary>
	/// Static fields keep their values across instances; tempRoute and tempTreasure name the leg
	/// that StartEvent and EndEvent act on.
	/// </summary>
	private static bool isInitialized = false;
	private static int tempRoute = 0;
	private static int tempTreasure = 0;
	private string spriteName;
	private	int tempTime;
	[SerializeField]
	private string mapNameShort = "MapOfTreasures4x3";
	[SerializeField]
	private string mapNameLong = "MapOfTreasures16x9";

	private void Initialization()
	{
		InitializationRoutes();
		DisableTreasures();
		CheckScreenSize();
		CheckStartEvent();
		MaterialsPriceWindow.MaterialsTakenEvent += OnTravelContinue;
	}

	private void Start()
	{
		currentEventManager = GameEventManager.instance.currentEvent as MapOfTreasuresEvent;
		for (int i = 0; i < routes.Count; i++)
		{
			for (int j = 0; j < routes[i].treasures.Count; j++)
			{
				// Start runs once per component, binding each treasure to its indices, its chest
				// time from event data and OpenActionWindow as its click handler; routes must
				// match the event data's Routes and Chest layout.
				routes[i].treasures[j].Initialization(i, j, GameEventManager.instance.GetEventData.eventData.Routes[i].Chest[j].Time, OpenActionWindow);
			}
		}
	}

	public void InitializationRoutes()
	{
		currentEventManager = GameEventManager.instance.currentEvent as MapOfTreasuresEvent;
		isInitialized = true;
	}

	private void CheckScreenSize()
	{
		// The camera aspect chooses the image, but the width is computed from the screen ratio.
		if (UnityEngine.Camera.main.aspect < 1.4f)
		{
			spriteName = mapNameShort;
		}
		else
		{
			spriteName = mapNameLong;
		}
		float v = (float)Screen.width / (float)Screen.height;
		// Quadratic in the ratio: 4:3 (1.333) gives 1064 and 16:9 (1.778) gives 1391.
		int v2 = Mathf.FloorToInt(336.1344f * v * v - 309.2437f * v + 879.2859f);
		mapOfTreasures.aspectRatio = v;
		mapOfTreasures.width = v2;
		SetSprites(spriteName);
	}

	private void SetSprites(string spriteName)
	{
		loadedSprite = Resources.Load<Sprite>("BigSprites/GameEvent/MapOfTreasures/" + spriteName);
		mapOfTreasures.sprite2D = loadedSprite;
	}

	private void CheckStartEvent()
	{
		// StartEvent is subscribed before the save is read, so it is registered even when reading
		// the save throws.
		GameEventManager.instance.OnStartEvent += StartEvent;
		try
		{
			// For each saved route, every treasure up to the saved treasureID is deleted; the loop
			// leaves tempRoute and tempTreasure at the last enumerated route.
			foreach (int key in currentEventManager.eventSave[currentEventManager.currentEventId].treasureRouteSave.Keys)
			{
				tempRoute = key;
				tempTreasure = currentEventManager.eventSave[currentEventManager.currentEventId].treasureRouteSave[key].treasureID;
				for (int i = 0; i <= currentEventManager.eventSave[currentEventManager.currentEventId].treasureRouteSave[key].treasureID; i++)
				{
					// The current treasure is kept while its reward is still pending, so it can
					// still be clicked to collect.
					if (currentEventManager.eventSave[currentEventManager.currentEventId].treasureRouteSave[key].needGetReward > 0 && currentEventManager.eventSave[currentEventManager.currentEventId].treasureRouteSave[key].treasureID == i)
					{
						continue;
					}
					routes[key].treasures[i].Delete();
				}
			}
			// Seconds left on the trip, e.g. endTime 1000 and now 940 give 60; at exactly 0 the
			// timer starts and the icon also takes the stopped branch.
			int num = currentEventManager.eventSave[currentEventManager.currentEventId].treasureRouteSave[tempRoute].endTime - UnixTime.instance.GetNowTime();
			if (num >= 0)
			{
				routes[tempRoute].treasures[tempTreasure].StartTimer(num);
			}
			if (num <= 0)
			{
				// When the last treasure on the route is reached and no reward is pending, the
				// icon is hidden.
				if (tempTreasure >= routes[tempRoute].treasures.Count - 1 && currentEventManager.eventSave[currentEventManager.currentEventId].treasureRouteSave[tempRoute].needGetReward == 0)
				{
					NGUITools.SetActive(personageSprite.gameObject, false);
					return;
				}
				num = 0;
				personageSprite.spriteName = "JoeIcoStop";
				CheckPersonagePosition(num);
			}
			else
			{
				personageSprite.spriteName = "JoeIcoWalk";
				CheckPersonagePosition(num);
			}
		}
		catch
		{
			Debug.LogWarning("Current save null");
		}
	}

	private void CheckPersonagePosition(int time)
	{
		NGUITools.SetActive(personageSprite.gameObject, true);
		Vector3[] path = PersonageRoutes[tempRoute].treasure[tempTreasure].path.ToArray();
		// The icon follows the stored path in local coordinates at linear speed over the given
		// seconds; after a trip ends, 0 is passed.
		iTween.MoveTo(personageSprite.gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false, "time", time, "easetype", iTween.EaseType.linear));
	}

	private void StartEvent()
	{
		// EndEvent is removed before it is added again at the end, so repeated starts leave a
		// single subscription.
		GameEventManager.instance.OnEndEvent -= EndEvent;
		currentEventManager.StartTravel(tempRoute, tempTreasure, routes[tempRoute].treasures[tempTreasure].travelTime);
		personageSprite.spriteName = "JoeIcoWalk";
		// The remaining time is read back from the saved endTime that StartTravel has just
		// written.
		int num = currentEventManager.eventSave[currentEventManager.currentEventId].treasureRouteSave[tempRoute].endTime - UnixTime.instance.GetNowTime();
		routes[tempRoute].treasures[tempTreasure].StartTimer(num);
		NGUITools.SetActive(personageSprite.gameObject, true);
		CheckPersonagePosition(num);
		DisableTreasures();
		GameEventManager.instance.OnEndEvent += EndEvent;
	}

	private void EndEvent()
	{
		GameEventManager.instance.OnEndEvent -= StartEvent;
		currentEventManager.EndTravel(tempRoute, tempTreasure);
		// Moves to the next treasure; once past the route's last one, the icon is hidden and this
		// handler unsubscribes itself.
		tempTreasure++;
		personageSprite.spriteName = "JoeIcoStop";
		DisableTreasures();
		if (tempTreasure >= routes[tempRoute].treasures.Count)
		{
			NGUITools.SetActive(personageSprite.gameObject, false);
			GameEventManager.instance.OnEndEvent -= EndEvent;
		}
	}

	private void GetReward(int currentRoute, int currentTreasure)
	{
		currentEventManager.GetReward(currentRoute, currentTreasure);
		DisableTreasures();
		routes[currentRoute].treasures[currentTreasure].Delete();
	}

	private void DisableTreasures()
	{
		for (int i = 0; i < routes.Count; i++)
		{
			for (int j = 0; j < routes[i].treasures.Count; j++)
			{
				bool flag = currentEventManager.CanTravel(i, j);
				if (!flag)
				{
					flag = currentEventManager.CanGetReward(i, j);
				}
				// A treasure is lit when it can be travelled to or its reward collected; this is
				// called after every state change.
				routes[i].treasures[j].Light(flag);
			}
		}
	}

	public void OpenHelpWindow()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("windowTitleLabel", GameEventManager.instance.GetEventData.eventData.Title);
		hashtable.Add("descriptionLabel", GameEventManager.instance.GetEventData.eventData.Description);
		hashtable.Add("sprite", GameEventManager.instance.GetEventData.eventData.Icon);
		WindowManager.instance.AddWindowToQueue(WindowUtility.eventHelpWindow, WindowPriority.OverOtherWindows, hashtable);
	}

	public void OpenActionWindow(int currentRoute, int currentTreasure)
	{
		Debug.Log(currentEventManager.CanTravel(currentRoute, currentTreasure));
		// A collectable reward takes priority over travel.
		if (currentEventManager.CanGetReward(currentRoute, currentTreasure))
		{
			GetReward(currentRoute, currentTreasure);
			return;
		}
		if (!currentEventManager.CanTravel(currentRoute, currentTreasure))
		{
			return;
		}
		// The leg is stored only when travel is allowed, so a later StartEvent acts on this
		// treasure.
		tempRoute = currentRoute;
		tempTreasure = currentTreasure;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("sid", -8463);
		hashtable.Add("title", Lang.localeDictionary["flash:1520844030873"]);
		hashtable.Add("desc", Lang.localeDictionary["flash:1520845379711"]);
		hashtable.Add("ok", Lang.localeDictionary["flash:1506503472388"]);
		List<GameDataModel.MapOfTreasures> routes = GameEventManager.instance.GetEventData.eventData.Routes;
		Dictionary<int, int> value = GenerateRandomMaterials(routes, currentRoute, currentTreasure, currentEventManager);
		hashtable.Add("materials", value);
		WindowManager.instance.AddWindowToQueue(WindowUtility.materialsPriceWindow, WindowPriority.OverOtherWindows, hashtable);
	}

	private Dictionary<int, int> GenerateRandomMaterials(List<GameDataModel.MapOfTreasures> routes, int currentRoute, int currentTreasure, MapOfTreasuresEvent currentEventManager)
	{
		// A price already saved for this route and treasure is returned, so reopening shows the
		// same materials.
		if (currentEventManager.eventSave[currentEventManager.currentEventId].randomMaterialSave.ContainsKey(currentRoute) && currentEventManager.eventSave[currentEventManager.currentEventId].randomMaterialSave[currentRoute].ContainsKey(currentTreasure))
		{
			return currentEventManager.eventSave[currentEventManager.currentEventId].randomMaterialSave[currentRoute][currentTreasure].randomMaterial;
		}
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		for (int i = 0; i < 4; i++)
		{
			int a = UnityEngine.Random.Range(0, routes[currentRoute].Chest[currentTreasure].NeedMaterial[i].RandomMaterial.Count);
			// Random.Range excludes its integer max, hence To + 1; From 3 and To 5 give 3, 4 or 5.
			// NeedMaterial needs four entries, and Dictionary.Add throws if two slots pick the
			// same material.
			int a2 = UnityEngine.Random.Range(routes[currentRoute].Chest[currentTreasure].NeedMaterial[i].RandomMaterial[a].From, routes[currentRoute].Chest[currentTreasure].NeedMaterial[i].RandomMaterial[a].To + 1);
			int material = routes[currentRoute].Chest[currentTreasure].NeedMaterial[i].RandomMaterial[a].Material;
			dictionary.Add(material, a2);
		}
		// The new price is stored in the save before it is returned.
		currentEventManager.GenerateMaterialsInTreasure(currentRoute, currentTreasure, dictionary);
		return dictionary;
	}

	private void OnTravelContinue(int sid)
	{
		if (sid != -8463)
		{
			return;
		}
		GameEventManager.instance.StartGameEvent();
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		Initialization();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		mapOfTreasures.sprite2D = null;
		// The map sprite is cleared before the asset loaded in SetSprites is unloaded.
		Resources.UnloadAsset(loadedSprite);
		// The start and materials handlers are removed here; OnEndEvent stays subscribed.
		GameEventManager.instance.OnStartEvent -= StartEvent;
		MaterialsPriceWindow.MaterialsTakenEvent -= OnTravelContinue;
	}
}
