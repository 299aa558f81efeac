/*
 * A draggable crop entry in the product-field window. Initialization reads the crop's plant record
 * and sets its price, output sprite, grow time, sort order and lock state, and it must run first
 * because fId and pickedField come from it. Pressing lifts the sprite and shows a tip. A quick
 * release plants on pickedField through OnClick, while StartDragging closes the window and gives
 * the picked unit's FieldTile a planting hand. Dropping on a "DropArea" surface runs ProductItem,
 * which takes the materials and starts the picked unit's work. Locked crops open the level window
 * instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

public class PlantItem : UIDragDropItem, ISortable, IPressableItem
{
	public GameObject shine;

	private TweenAlpha shineAlfa;

	public GameObject arrow;

	private TweenAlpha arrowAlfa;

	public GameObject backing;

	public GameObject _lock;

	public GameObject priceBlock;

	public UILabel lockLevelLabel;

	public UILabel titleLabel;

	public UILabel priceLabel;

	public UI2DSprite itemSprite;

	public int unlockLevel;

	public int price;

	/// <summary>
	/// Set only when the first output is not a currency; otherwise it keeps its previous value,
	/// which is then the sprite shown.
	/// </summary>
	public int sidOut;

	public int productTime;

	protected string fId;

	/// <summary>
	/// Target field passed to Initialization; OnClick and StartDragging plant on it, and OnDisable
	/// clears it.
	/// </summary>
	protected FieldTile pickedField;

	/// <summary>
	/// First key of the plant's Outs dictionary, read in Initialization.
	/// </summary>
	protected int outData;

	/// <summary>
	/// Rest position of the sprite, captured in Start; the press and release tweens move the sprite
	/// relative to it.
	/// </summary>
	protected Vector3 spriteInitialPosition;

	/// <summary>
	/// While false, releasing a press tweens the sprite back to its rest position and scale.
	/// </summary>
	protected bool tweened;

	/// <summary>
	/// When set, a drop release calls Appear on it.
	/// </summary>
	protected PlantItem objectCopy;

	protected ProductFieldWindow parentWindow;

	/// <summary>
	/// When true, OnDrag stops moving the sprite.
	/// </summary>
	protected bool foiled;

	protected float offsetX;

	protected bool needOffset;

	protected bool isLock;

	protected bool isPressed;

	/// <summary>
	/// Time in seconds accumulated by WaitPress for as long as isPressed stays true.
	/// </summary>
	protected float pressTime;

	protected bool tipShow;

	/// <summary>
	/// While true, releasing the press leaves the tip open; a new press and each drop reset it to
	/// false.
	/// </summary>
	protected bool haveClone;

	protected float curPosX;

	public int sid;

	protected bool is_active = true;

	public int SortOrder { get; set; }

	public event EventHandler OnPressEvent;

	public bool IsHighlight { get; protected set; }

	protected override void Start()
	{
		base.Start();
		spriteInitialPosition = itemSprite.transform.localPosition;
		tweened = false;
		spriteInitialPosition = itemSprite.transform.localPosition;
		tweened = false;
		base.pressAndHoldDelay = 0.2f;
	}

	/// <summary>
	/// Looks up the shine tween once and caches it; GetTweenArrowShine below does the same for the
	/// arrow.
	/// </summary>
	private void GetTweenAlfaShine()
	{
		if (!(shineAlfa != null))
		{
			shineAlfa = shine.GetComponent<TweenAlpha>();
		}
	}

	private void GetTweenArrowShine()
	{
		if (!(arrowAlfa != null))
		{
			arrowAlfa = arrow.GetComponent<TweenAlpha>();
		}
	}

	/// <summary>
	/// -999 marks an argument as not given; without a sid nothing is set up. The unlock level
	/// passed in is stored before the lock check, so the check uses it.
	/// </summary>
	public void Initialization(int sid = -999, int level = -999, FieldTile pickedField = null)
	{
		parentWindow = GetComponentInParent<ProductFieldWindow>();
		haveClone = false;
		this.pickedField = pickedField;
		if (sid != -999)
		{
			fId = sid.ToString();
			this.sid = sid;
			// fId holds the sid as text, so the record lookup parses it back to the same number.
			global::GameDataModel.PlantData plant = GameData.GetModel<PlantDataModel>().GetPlant(int.Parse(fId));
			titleLabel.text = Lang.GetTitle(sid);
			// Only the first entry of the Price dictionary counts: for Price {3:15}, price becomes
			// 3 and the label shows 15.
			IEnumerator<int> enumerator = plant.Price.Keys.GetEnumerator();
			enumerator.MoveNext();
			price = enumerator.Current;
			priceLabel.text = plant.Price[price].ToString();
			productTime = plant.LevelTime;
			// The output comes the same way, from the first key of the Outs dictionary.
			enumerator = plant.Outs.Keys.GetEnumerator();
			enumerator.MoveNext();
			outData = enumerator.Current;
			SortOrder = plant.Order;
			if (!Stock.IsCurrency(outData))
			{
				sidOut = outData;
			}
			itemSprite.sprite2D = SpriteManager.instance.GetSprite(sidOut);
			SpriteManager.MakeSpritePerfect(itemSprite, 70, 70);
			NGUITools.CalculateNextDepth(base.gameObject);
			if (level != -999)
			{
				unlockLevel = level;
			}
			// Locking is a strict comparison: with unlockLevel 5 and user level 3 the crop is
			// locked, while a user at level 5 unlocks it. A locked crop shows its sprite at alpha
			// 0.2 and hides the price.
			if (unlockLevel > User.instance.userLevel)
			{
				isLock = true;
				itemSprite.color = new Color(1f, 1f, 1f, 0.2f);
				NGUITools.SetActive(_lock, true);
				NGUITools.SetActive(priceBlock, false);
				lockLevelLabel.text = unlockLevel.ToString();
			}
			else
			{
				isLock = false;
				itemSprite.color = Color.white;
				NGUITools.SetActive(_lock, false);
			}
			curPosX = base.transform.position.x - 0.2f;
		}
	}

	private void ResetAlfas()
	{
		GetTweenAlfaShine();
		shineAlfa.ResetToBeginning();
		shineAlfa.PlayForward();
		GetTweenArrowShine();
		arrowAlfa.ResetToBeginning();
		arrowAlfa.PlayForward();
	}

	/// <summary>
	/// Turning the highlight on shows the shine and arrow objects. Turning it off only resets the
	/// sprite tint; OffShine hides those objects.
	/// </summary>
	public void Highlight(bool flag)
	{
		if (flag)
		{
			NGUITools.SetActive(shine, true);
			NGUITools.SetActive(arrow, true);
		}
		else
		{
			itemSprite.color = new Color(1f, 1f, 1f);
		}
		IsHighlight = flag;
	}

	public void OffShine()
	{
		NGUITools.SetActive(shine, false);
		NGUITools.SetActive(arrow, false);
	}

	protected override void OnDisable()
	{
		pickedField = null;
		OffShine();
	}

	public override void OnDragStart()
	{
	}

	/// <summary>
	/// The sprite follows only the vertical part of the drag, scaled down: a delta.y of 30 moves it
	/// 20 units.
	/// </summary>
	protected override void OnDrag(Vector2 delta)
	{
		base.OnDrag(delta);
		if (!foiled)
		{
			itemSprite.transform.localPosition += new Vector3(0f, delta.y, 0f) / 1.5f;
		}
	}

	/// <summary>
	/// OnPress(false) first ends the press state, so the tip and the lift tween are undone before
	/// the drag begins. The target tile comes from RaycastThrow's picked unit.
	/// </summary>
	public override void StartDragging()
	{
		OnPress(false);
		FieldTile componentInChildren = RaycastThrow.Instance.pickedUnit.GetComponentInChildren<FieldTile>();
		iTween.MoveTo(itemSprite.gameObject, iTween.Hash("y", spriteInitialPosition.y, "x", spriteInitialPosition.x, "islocal", true, "time", 0.3f));
		iTween.ScaleTo(itemSprite.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
		if (isLock)
		{
			WindowManager.instance.helper.OpenSimpleWindow(componentInChildren.sid, WindowPriority.OverOtherWindows, null, SimpleWindowType.LevelPlant);
			return;
		}
		CloseParentWindow();
		componentInChildren.CreateHand(pickedField, int.Parse(fId), Hand.HandStates.Plant);
	}

	private void CloseParentWindow()
	{
		WindowManager.instance.GetWindow(WindowUtility.productFieldWindow).CloseWindow();
	}

	/// <summary>
	/// The handler gets the press state from the event, so it must be raised on every press and
	/// release, before anything else is done.
	/// </summary>
	protected override void OnPress(bool isPressed)
	{
		InvokeOnPressEvent();
		base.interactable = true;
		if (!interactable)
		{
			return;
		}
		this.isPressed = isPressed;
		ProductFieldWindow productFieldWindow = WindowManager.instance.GetWindow(WindowUtility.productFieldWindow) as ProductFieldWindow;
		if (isPressed)
		{
			haveClone = false;
			// Starting WaitPress by name lets pressTime count while the button is held.
			StartCoroutine("WaitPress");
			mTouch = UICamera.currentTouch;
			// With pressAndHoldDelay set to 0.2 in Start, a press at time 10.0 makes any release
			// before 10.2 count as a click.
			mDragStartTime = RealTime.time + base.pressAndHoldDelay;
			mPressed = true;
			// A locked crop passes its unlock level to the tip; an unlocked one passes 0.
			parentWindow.ShowTip(fId, base.transform, isLock ? unlockLevel : 0);
			tipShow = true;
			// The lifted look raises the sprite 27 units and scales it to 1.2.
			iTween.MoveTo(itemSprite.gameObject, iTween.Hash("y", spriteInitialPosition.y + 27f, "islocal", true, "time", 0.3f));
			iTween.ScaleTo(itemSprite.gameObject, iTween.Hash("scale", Vector3.one * 1.2f, "time", 0.5f));
		}
		else
		{
			mPressed = false;
			mTouch = null;
			if (parentWindow != null)
			{
				if (!haveClone)
				{
					parentWindow.HideTip();
				}
				tipShow = false;
			}
			if (!tweened)
			{
				iTween.MoveTo(itemSprite.gameObject, iTween.Hash("y", spriteInitialPosition.y, "x", spriteInitialPosition.x, "islocal", true, "time", 0.3f));
				iTween.ScaleTo(itemSprite.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
			}
			// Releasing before pressAndHoldDelay ends counts as a click and plants straight away,
			// unless the crop is locked.
			if (RealTime.time < mDragStartTime && !isLock)
			{
				OnClick();
			}
		}
	}

	private void OnClick()
	{
		pickedField.CreateHand(pickedField, int.Parse(fId), Hand.HandStates.Plant);
		CloseParentWindow();
	}

	/// <summary>
	/// Setting false halves the widget alpha and disables the collider. Setting true changes only
	/// the flag.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return is_active;
		}
		set
		{
			is_active = value;
			if (!is_active)
			{
				UIWidget component = GetComponent<UIWidget>();
				component.alpha = 0.5f;
				Collider component2 = GetComponent<Collider>();
				component2.enabled = value;
			}
		}
	}

	public void InvokeOnPressEvent()
	{
		// The delegate is copied into a local variable so that the null check and the call use the
		// same handler list.
		EventHandler onPressEvent = this.OnPressEvent;
		if (onPressEvent != null)
		{
			onPressEvent(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Advances pressTime by the frame time each frame until the press ends.
	/// </summary>
	private IEnumerator WaitPress()
	{
		pressTime = 0f;
		while (isPressed)
		{
			pressTime += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Plays an elastic bounce and replays the item's own alpha tween. The lock icon is then shown
	/// again if the crop is locked.
	/// </summary>
	public void Appear()
	{
		iTween.PunchPosition(base.gameObject, iTween.Hash("y", 0.1f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
		GetComponent<TweenAlpha>().ResetToBeginning();
		GetComponent<TweenAlpha>().PlayForward();
		if (isLock)
		{
			NGUITools.SetActive(_lock, true);
		}
		else
		{
			NGUITools.SetActive(_lock, false);
		}
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		// The tip and the window's jump and shine effects end on every drop, whatever surface the
		// drop lands on.
		ProductFieldWindow productFieldWindow = WindowManager.instance.GetWindow(WindowUtility.productFieldWindow) as ProductFieldWindow;
		productFieldWindow.HideTip();
		productFieldWindow.StopJumpAndShine();
		haveClone = false;
		if (objectCopy != null)
		{
			objectCopy.Appear();
		}
		// A locked crop dropped on a production area opens the level window for the picked unit's
		// sid, and this item is then destroyed.
		if (isLock && surface != null && surface.tag == "DropArea")
		{
			int sid = RaycastThrow.Instance.pickedUnit.GetComponentInChildren<Unit>().sid;
			WindowManager.instance.helper.OpenSimpleWindow(sid, WindowPriority.OverOtherWindows, null, SimpleWindowType.LevelPlant);
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		tweened = false;
		if (surface != null)
		{
			// A drop onto a surface with this item's own tag goes straight to the base handling,
			// without production.
			if (surface.tag == base.tag)
			{
				base.OnDragDropRelease(surface);
				return;
			}
			if (surface.tag == "DropArea")
			{
				ProductItem();
			}
		}
		base.OnDragDropRelease(surface);
	}

	/// <summary>
	/// Only destroys the item, and only when destroy is true; OnDoubleClick passes false.
	/// </summary>
	private void NeedLvlUpNotification(bool destroy = true)
	{
		if (destroy)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	protected void OnDoubleClick()
	{
		if (isLock)
		{
			NeedLvlUpNotification(false);
		}
		else
		{
			ProductItem();
		}
	}

	/// <summary>
	/// Copies the material recipe for sid into a new dictionary and checks the stock against it. If
	/// there is enough, it takes the materials and logs a crafting stat. It then starts the unit's
	/// work ending at now plus productTime, so now 1000 and productTime 300 give 1300. Finally it
	/// disables the camera, reports the quest action and closes the window. If there is not enough,
	/// it opens a confirm window.
	/// </summary>
	private void ProductItem()
	{
		global::GameDataModel.MaterialsData materialsData = GameData.GetModel<MaterialsDataModel>().GetMaterial(sid);
		Dictionary<int, int> dictionary = new Dictionary<int, int>();
		using (Dictionary<int, int>.Enumerator enumerator = materialsData.Price.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, int> current = enumerator.Current;
				dictionary.Add(current.Key, current.Value);
			}
		}
		if (Stock.instance.CheckMaterial(dictionary))
		{
			StatData statData = new StatData();
			statData.StatType = StatisticType.actions;
			statData.Controller = RaycastThrow.Instance.pickedUnit.GetComponent<Unit>().type;
			statData.Action = "crafting";
			Stock.instance.TakeAll(dictionary, statData);
			int id = UnixTime.instance.GetNowTime();
			int nowTime = id + productTime;
			Unit component = RaycastThrow.Instance.pickedUnit.GetComponentInChildren<Unit>();
			component.StartWork(0, nowTime, fId);
			Treasures.instance.GenerateFallingObjects(dictionary, RaycastThrow.Instance.pickedUnit.gameObject);
			App.instance.EnableDisableCamera(false);
			QuestManager.instance.CheckAction(RaycastThrow.Instance.pickedUnit.GetComponent<Unit>().type, "crafting", int.Parse(fId), 1, 0.5f);
			WindowManager.instance.GetWindow(WindowUtility.productFieldWindow).CloseWindow();
		}
		else
		{
			WindowManager.instance.helper.OpenConfirmWindow(2, 1);
		}
	}

	private void PurWin_CloseWindowEvent(object sender, EventArgs e)
	{
		App.instance.EnableDisableFade(false);
	}
}
