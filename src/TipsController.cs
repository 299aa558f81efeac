/*
 * Builds on-screen guidance tips for quests and sales. Outside friend and treasure-island worlds,
 * LoadGameData creates a QuestTipsFactory and a SaleTipsFactory, routes quest completion to the
 * quest factory and, for low-level users, attaches a UIArrowController to the quest window. The
 * factories create item arrows only after Start has set firstGroupLoaded one frame in.
 * QuestTipsFactory routes scripted tutorial quests to handlers that assemble a unit arrow, camera
 * tip, quest tip window and a window arrow or finger guide. It records each set under its quest ID
 * so that completing the quest can UnHandle it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TipsController : MonoBehaviour, IStartManager
{

	/// <summary>
	/// Level cap for the quest-window arrow: levels up to and including 7 get it, and the same
	/// value lets UIArrowController remove itself once the user passes it.
	/// </summary>
	private int MAX_LVL = 7;

	public GameObject RootPanel;
	public GameObject QuestTipPrefab;
	public GameObject fingerPrefab;
	public GameObject FingerUIPrefab;
	public GameObject ArrowUIPrefab;
	public GameObject ArrowUnitPrefab;
	public GameObject ArrowQuestPrefab;
	public event EventHandler<TipEventArgs> TipEvent;

	/// <summary>
	/// Set by Start one frame after start; until then SaleTipsFactory.Handle, NewArrow and
	/// ProgArrow drop their events rather than queue them.
	/// </summary>
	public bool firstGroupLoaded = false;

	private QuestTipsFactory questFactory;
	private SaleTipsFactory saleFactory;

	public bool HasArrow = false;

	private static TipsController _instance;
	/// <summary>
	/// Lazily finds the scene's TipsController and caches it; if none exists the getter returns
	/// null and searches again on the next access.
	/// </summary>
	public static TipsController instance
	{
		get 
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<TipsController>();
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Running Start as a coroutine lets yield return null delay the flag by one frame.
	/// </summary>
	private IEnumerator Start()
	{
		yield return null;
		firstGroupLoaded = true;
	}

	public void LoadGameData ()
	{
		// In these worlds the component is disabled and returns early, so both factories stay null
		// and no quest handler or quest-window arrow is set up.
		if(WorldManager.instance.IsFriendWorld || WorldManager.instance.IsTreasureIslandWorld)
		{
			enabled = false;
			return;
		}
		

		questFactory = new QuestTipsFactory(this);
		// Completion of a quest reaches questCompleteHandler, which removes every tip controller
		// recorded for that quest.
		QuestManager.OnQuestComplete += questCompleteHandler;

		saleFactory = new SaleTipsFactory(this);

		SubscribeOnQuestWindow();
	}

	private void questAddHandler (object sender, QuestEventArgs e)
	{
		try
		{

		}
		catch (Exception ex)
		{
			Debug.LogError("TipsController.questAddHandler: " + ex.Message);
		}
	}

	/// <summary>
	/// Forwards to saleFactory, which exists only after LoadGameData ran outside friend and
	/// treasure-island worlds.
	/// </summary>
	private void saleAddHandler (object sender, SaleEventArg e)
	{
		saleFactory.Handle(e);
	}

	private void questCompleteHandler (object sender, QuestEventArgs e)
	{
		questFactory.UnHandle(e);
	}

	/// <summary>
	/// The level is checked once here. needFullInit true makes the arrow wait for the window to
	/// load fully, and passing MAX_LVL lets it unhandle itself on a later open after the user
	/// levels past 7. Handle(null, 0) starts the event subscriptions.
	/// </summary>
	private void SubscribeOnQuestWindow()
	{
		if(User.instance.userLevel <= MAX_LVL)
		{
			var arCtrl = gameObject.AddComponent<UIArrowController>();
			arCtrl.Initialize(WindowUtility.questWindow, ArrowUIPrefab, ArrowUITip.Direction.Top, null, true, MAX_LVL);
			arCtrl.Handle(null, 0);
		}
	}
}

/// <summary>
/// Event data carrying a tip identifier string.
/// </summary>
public class TipEventArgs : EventArgs
{
	public string ID 
	{
		get;
		set;
	}
}

/// <summary>
/// Places a left-pointing arrow tip on a sale item, using the shared prefabs on TipsController.
/// </summary>
public class SaleTipsFactory
{
	private TipsController tipController;

	public SaleTipsFactory (TipsController tipController)
	{
		this.tipController = tipController;
	}

	public void Handle (SaleEventArg e)
	{
		if (tipController.firstGroupLoaded)
		{
			createQuestItemArrow (e);
		}
	}

	private void createQuestItemArrow (SaleEventArg e)
	{
		// GetComponentInChildren also checks the item itself; the widget's width and height are
		// passed as the tip's parSize.
		UIWidget sprite = e.Item.GetComponentInChildren<UIWidget>();
		
		string tipText = Lang.localeDictionary["flash:1382952379743"];
		
		// PutTipUI takes alternating key and value arguments: parSize, dir and text here.
		Tip tip = Tip.PutTipUI(e.Item, tipController.ArrowQuestPrefab, "parSize", new Vector2((float)sprite.width, (float)sprite.height), "dir", ArrowUITip.Direction.Left, "text", tipText);
		// QuestArrowController hides the new tip at once, then later shows it and destroys it.
		var controller = tip.gameObject.AddComponent<QuestArrowController>();
		controller.Initialize();
	}
}

/// <summary>
/// Builds quest tips: item arrows for new and progressed quests, and scripted multi-part guidance
/// for specific tutorial quest IDs.
/// </summary>
public class QuestTipsFactory
{
	private TipsController tipController;

	/// <summary>
	/// Maps each quest ID to the tip controllers built for it, so UnHandle can tear them down
	/// together. The create methods use Dictionary.Add, so creating a second set for a quest ID
	/// still present throws ArgumentException.
	/// </summary>
	private Dictionary<int, List<TipController>> tips = new Dictionary<int, List<TipController>>();

	public QuestTipsFactory (TipsController tipController) 
	{
		this.tipController = tipController;

		UnitPool.OnAllUnitsLoad += OnUnitsLoadEvent;
	}

	private void OnUnitsLoadEvent()
	{
	}
		
	private object sender;
	private QuestEventArgs qea;

	private void SaveQuestData(object sender, QuestEventArgs e)
	{
		this.sender = sender;
		this.qea = e;
	}

	/// <summary>
	/// Public entry for a new-quest arrow; ignored before firstGroupLoaded.
	/// </summary>
	public void NewArrow (object sender, QuestEventArgs e)
	{
		if (tipController.firstGroupLoaded)
		{
			createQuestItemArrowNew(e);
		}
	}

	/// <summary>
	/// Same as NewArrow but for quest progress, with its own text and duplicate check.
	/// </summary>
	public void ProgArrow (object sender, QuestEventArgs e)
	{
		if (tipController.firstGroupLoaded)
		{
			createQuestItemArrowProg(e);
		}
	}

	/// <summary>
	/// Dispatches by quest ID: 7, 128, 137, 138 and 145 get scripted handlers, 1154 gets nothing,
	/// and any other ID gets a plain item arrow unless the world is in the teach phase. For
	/// example, ID 200 outside the teach phase reaches NewArrow and then createQuestItemArrowNew.
	/// </summary>
	public void HandleTutorial (object sender, QuestEventArgs e)
	{
		switch (e.QuestID)
		{
		case 7:
			handle7 (e);
			break;

		case 128:
			handle128 (e);
			break;

		case 137:
			handle137 (e);
			break;

		case 138:
			handle138 (e);
			break;

		case 145:
			handle145 (e);
			break;
		case 1154:
			break;
		default:
			if (WorldManager.instance.IsTeachPhase)
				break;
			NewArrow (sender, e);
			break;
		}
	}

	/// <summary>
	/// Calls UnHandle on each controller recorded for the quest, skipping ones Unity has already
	/// destroyed because they compare equal to null, then drops the entry. An unknown quest ID does
	/// nothing.
	/// </summary>
	public void UnHandle (QuestEventArgs e)
	{
		if(tips.ContainsKey(e.QuestID))
		{
			foreach(var ctrl in tips[e.QuestID])
			{
				if(ctrl != null && ctrl.gameObject != null)
				{
					ctrl.UnHandle();
				}
			}

			tips.Remove(e.QuestID);
		}
	}


	private Unit findUnit(int quest_id)
	{
		// The target sid is the first map entry of mission 1 in the quest's data.
		int target_sid = GameData.GetModel<GameDataModel.QuestDataModel>().GetQuest(quest_id).GetMission(1).map[0];
		List<int> targets = new List<int>();
		targets.Add(target_sid);
		
		SearchUnit.SearchUnitModule.UnitSearchResult searchResult = SearchUnit.SearchUnitModule.Instance.FindUnitFromHelp(targets, false, string.Empty, string.Empty);
		
		Unit unit = searchResult.unit;
		
		return unit;
	}
	
	/// <summary>
	/// Queues the quest window at normal priority; the window opened is the same for every quest
	/// ID.
	/// </summary>
	private void openQuestWindow(int quest_id)
	{
		WindowManager.instance.AddWindowToQueue(WindowUtility.questWindow, WindowPriority.Normal, null);
	}

	/// <summary>
	/// Reacts only to the quest window closing: it clears the window queue and unsubscribes itself,
	/// so it fires once per subscription.
	/// </summary>
	private void closeQuestWindow(Window wnd, bool CascadeClose)
	{
		if(wnd.name == WindowUtility.questWindow)
		{
			WindowManager.instance.ClearQueue();
			Window.OnCloseWindow -= closeQuestWindow;
		}
	}
	
	private void createQuestItemArrowNew(QuestEventArgs e)
	{
		// Unlike the sale arrow, the size comes from the item's own UIWidget, and the arrow points
		// right.
		UIWidget sprite = e.Item.GetComponent<UIWidget>();
		string tipText = Lang.localeDictionary["flash:1382952379743"];
		Tip tip = Tip.PutTipUI(e.Item, tipController.ArrowQuestPrefab, "parSize", new Vector2((float)sprite.width, (float)sprite.height), "dir", ArrowUITip.Direction.Right, "text", tipText);
		var controller = tip.gameObject.AddComponent<QuestArrowController>();
		controller.Initialize();
	}

	private void createQuestItemArrowProg(QuestEventArgs e)
	{
		// item already got an arrow tip? return.
		if (e.Item.GetComponentInChildren<ArrowUITip>() != null)
			return;
			
		UIWidget sprite = e.Item.GetComponent<UIWidget>();
		// Progress arrows use a different localized text from new-quest arrows.
		string tipText = Lang.localeDictionary["flash:1382952379797"];
		Tip tip = Tip.PutTipUI(e.Item, tipController.ArrowQuestPrefab, "parSize", new Vector2((float)sprite.width, (float)sprite.height), "dir", ArrowUITip.Direction.Right, "text", tipText);
		var controller = tip.gameObject.AddComponent<QuestArrowController>();
		controller.Initialize();
	}
	
	private void handle137(QuestEventArgs eventArgs)
	{
		// Nothing is built for a quest that is no longer open.
		if(QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
		{
			var unit = findUnit(eventArgs.QuestID);
			createHandle137(eventArgs, unit);
		}
	}
	
	private void createHandle137(QuestEventArgs eventArgs, Unit unit)
	{
		// All five scripted builders follow one order: queue the quest window, Initialize each
		// controller, call Handle on each, then record them in tips. Here the UI arrow targets the
		// construct window without needFullInit, so it reacts to OnOpenWindow.
		openQuestWindow(eventArgs.QuestID);
		var arrowCTRL = unit.gameObject.AddComponent<ArrowController>();
		arrowCTRL.Initialize(unit, tipController.ArrowUnitPrefab);
		
		var cameraTip = unit.gameObject.AddComponent<CameraTipController>();
		cameraTip.Initialize(unit);
		
		string tipText = QuestTextDecoder.GetTipText(eventArgs.QuestID);
		// The quest tip window is placed under RootPanel at the origin, with text from
		// QuestTextDecoder for this quest.
		var tipUI = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, "text", tipText, "pos", Vector3.zero);
		var questTip = tipUI.GetComponent<QuestTipWindow>();
		
		var questTipCTRL = questTip.gameObject.AddComponent<QuestTipsController>();
		
		var uiArrowController = unit.gameObject.AddComponent<UIArrowController>();
		uiArrowController.Initialize(WindowUtility.constructWindow, tipController.ArrowUIPrefab, ArrowUITip.Direction.Right, unit, false);
		
		questTipCTRL.Handle(unit, eventArgs.QuestID);
		arrowCTRL.Handle();
		cameraTip.Handle();
		uiArrowController.Handle();
		
		List<TipController> tipCTRLS = new List<TipController>();
		tipCTRLS.Add(questTipCTRL);
		tipCTRLS.Add(arrowCTRL);
		tipCTRLS.Add(cameraTip);
		tipCTRLS.Add(uiArrowController);
		
		tips.Add(eventArgs.QuestID, tipCTRLS);
	}
	
	private void handle138(QuestEventArgs eventArgs)
	{
		
		if(QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
		{
			var unit = findUnit(eventArgs.QuestID);
			createHandle138(eventArgs, unit);
		}
	}
	
	private void createHandle138(QuestEventArgs eventArgs, Unit unit)
	{
		// Same as quest 137, but the window guide is a finger slide on the production window
		// instead of a UI arrow.
		openQuestWindow(eventArgs.QuestID);
		var arrowCTRL = unit.gameObject.AddComponent<ArrowController>();
		arrowCTRL.Initialize(unit, tipController.ArrowUnitPrefab);
		
		var cameraTip = unit.gameObject.AddComponent<CameraTipController>();
		cameraTip.Initialize(unit);
		
		string tipText = QuestTextDecoder.GetTipText(eventArgs.QuestID);
		var tipUI = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, "text", tipText, "pos", Vector3.zero);
		var questTip = tipUI.GetComponent<QuestTipWindow>();
		
		var questTipCTRL = questTip.gameObject.AddComponent<QuestTipsController>();
		
		
		var uiFingerController = unit.gameObject.AddComponent<FingerSlideWindowController>();
		
		// These two vectors go to FingerSlideWindowController as they are; this quest passes no
		// finish position, unlike quests 145 and 7.
		Vector3 appendix = new Vector3(15.0f, 96.0f, 0.0f);
		Vector3 startPos = new Vector3(-193.0f, -268.0f, 0.0f);
		
		uiFingerController.Initialize(WindowUtility.productionWindow, unit, tipController.FingerUIPrefab, appendix, startPos);
		
		questTipCTRL.Handle(unit, eventArgs.QuestID);
		arrowCTRL.Handle();
		cameraTip.Handle();
		uiFingerController.Handle();
		
		List<TipController> tipCTRLS = new List<TipController>();
		tipCTRLS.Add(questTipCTRL);
		tipCTRLS.Add(arrowCTRL);
		tipCTRLS.Add(cameraTip);
		tipCTRLS.Add(uiFingerController);
		
		tips.Add(eventArgs.QuestID, tipCTRLS);
	}

	private void handle128(QuestEventArgs eventArgs)
	{
		if (QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
		{
			var unit = findUnit(eventArgs.QuestID);
			createHandle128(eventArgs, unit);
		}
	}

	private void createHandle128 (QuestEventArgs eventArgs, Unit unit)
	{
		openQuestWindow(eventArgs.QuestID);
		var arrowCTRL = unit.gameObject.AddComponent<ArrowController>();
		arrowCTRL.Initialize(unit, tipController.ArrowUnitPrefab);
		
		var cameraTip = unit.gameObject.AddComponent<CameraTipController>();
		cameraTip.Initialize(unit);


		string tipText = QuestTextDecoder.GetTipText(eventArgs.QuestID);
		var tipUI = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, "text", tipText, "pos", Vector3.zero);
		var questTip = tipUI.GetComponent<QuestTipWindow>();
		
		var questTipCTRL = questTip.gameObject.AddComponent<QuestTipsController>();

		var uiArrowController = unit.gameObject.AddComponent<UIArrowController>();
		// Arrow on the production window pointing up; needFullInit true makes it wait for
		// windowLoadFully.
		uiArrowController.Initialize(WindowUtility.productionWindow, tipController.ArrowUIPrefab, ArrowUITip.Direction.Top, unit, true);

		questTipCTRL.Handle(unit, eventArgs.QuestID);
		arrowCTRL.Handle();
		cameraTip.Handle();
		uiArrowController.Handle();

		List<TipController> tipCTRLS = new List<TipController>()
		{
			questTipCTRL,
			arrowCTRL,
			cameraTip,
			uiArrowController
		};

		tips.Add(eventArgs.QuestID, tipCTRLS);
	}
	
	private void handle145(QuestEventArgs eventArgs)
	{
		if(QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
		{
			var unit = findUnit(eventArgs.QuestID);
			createHandle145(eventArgs, unit);
		}
	}
	
	private void createHandle145(QuestEventArgs eventArgs, Unit unit)
	{
		openQuestWindow(eventArgs.QuestID);
		var arrowCTRL = unit.gameObject.AddComponent<ArrowController>();
		arrowCTRL.Initialize(unit, tipController.ArrowUnitPrefab);
		
		var cameraTip = unit.gameObject.AddComponent<CameraTipController>();
		cameraTip.Initialize(unit);
		
		var fingerClicker = unit.gameObject.AddComponent<FingerClickTipController>();
		// A two-argument Vector3 has z set to 0.
		fingerClicker.Initialize(unit.gameObject, tipController.fingerPrefab, new Vector3(0.36f, 0.39f));
		// This finger is handled right away, before the quest tip and the other controllers, and
		// is recorded last.
		fingerClicker.Handle();
		
		string tipText = QuestTextDecoder.GetTipText(eventArgs.QuestID);
		var tipUI = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, "text", tipText, "pos", Vector3.zero);
		var questTip = tipUI.GetComponent<QuestTipWindow>();
		
		var questTipCTRL = questTip.gameObject.AddComponent<QuestTipsController>();
		
		
		var uiFingerController = unit.gameObject.AddComponent<FingerSlideWindowController>();
		
		Vector3 appendix = new Vector3(-113.0f, 93.0f, 0.0f);
		Vector3 startPos = new Vector3(169.0f, -261.0f, 0.0f);
		Vector3 finishPos = new Vector3(443.0f, -415.0f, 0.0f);
		
		uiFingerController.Initialize(WindowUtility.productFieldWindow, unit, tipController.FingerUIPrefab, appendix, startPos, finishPos);
		
		questTipCTRL.Handle(unit, eventArgs.QuestID);
		arrowCTRL.Handle();
		cameraTip.Handle();
		uiFingerController.Handle();
		
		List<TipController> tipCTRLS = new List<TipController>();
		tipCTRLS.Add(questTipCTRL);
		tipCTRLS.Add(arrowCTRL);
		tipCTRLS.Add(cameraTip);
		tipCTRLS.Add(uiFingerController);
		tipCTRLS.Add(fingerClicker);
		
		tips.Add(eventArgs.QuestID, tipCTRLS);
	}

	private void handle7 (QuestEventArgs eventArgs)
	{
		if (QuestManager.instance.openQuests.ContainsKey(eventArgs.QuestID))
		{
			var unit = findUnit(eventArgs.QuestID);
			createHandle7(eventArgs, unit);
		}
	}

	private void createHandle7 (QuestEventArgs eventArgs, Unit unit)
	{
		openQuestWindow(eventArgs.QuestID);

		// Quest 7 gets no unit arrow: only a camera tip, a quest tip window and a finger slide.
		var cameraTip = unit.gameObject.AddComponent<CameraTipController>();
		// unit.sid is overwritten before cameraTip.Initialize(unit), so the camera tip sees the
		// new value, and the change stays on the unit afterwards.
		unit.sid = 277;
		cameraTip.Initialize(unit);

		string tipText = QuestTextDecoder.GetTipText(eventArgs.QuestID);
		var tipUI = Tip.PutTipUI(tipController.RootPanel, tipController.QuestTipPrefab, "text", tipText, "pos", Vector3.zero);
		var questTip = tipUI.GetComponent<QuestTipWindow>();

		var questTipCTRL = questTip.gameObject.AddComponent<QuestTipsController>();
		
		
		var uiFingerController = unit.gameObject.AddComponent<FingerSlideWindowController>();
		
		Vector3 appendix = new Vector3(-45.0f, 100.0f, 0.0f);
		Vector3 startPos = new Vector3(150.0f, -280.0f, 0.0f);
		Vector3 finishPos = new Vector3(250.0f, -320.0f, 0.0f);
		
		uiFingerController.Initialize(WindowUtility.productFieldWindow, unit, tipController.FingerUIPrefab, appendix, startPos, finishPos);

		questTipCTRL.Handle(unit, eventArgs.QuestID);
		cameraTip.Handle();

		uiFingerController.Handle();

		List<TipController> tipCTRLS = new List<TipController>()
		{
			questTipCTRL,
			cameraTip,
			uiFingerController
		};

		// Recorded like the others, so completing quest 7 unhandles all three.
		tips.Add(eventArgs.QuestID, tipCTRLS);
	}
}
