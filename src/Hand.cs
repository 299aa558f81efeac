/*
 * A world-space hand that a unit summons to harvest, plant or feed. CreateHand records the unit
 * and state, subscribes to click, window and stock events, places the hand by the unit's sprite,
 * and shows the needed material with a coloured stock count. Pressing the hand makes Update follow
 * the mouse over the World layer. Trigger contacts with IHandCaller objects then call OnHarvest,
 * OnPlant or OnFeed according to the state. MouseUp runs on release, on empty or unit clicks and
 * when the first window opens; it unsubscribes, re-attaches the backgrounds and parks the hand at
 * 999 on every axis.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Hand : Cloud
{
	public enum HandStates
	{
		None,
		Harvest,
		Plant,
		Feed,
		InvaderFeed
	}

	public delegate void createHand();

	public delegate void disposeHand();

	private static Hand _instance;

	public GameObject CalledUnit;

	public Sprite gatherIcon;

	private Unit unit;

	private RaycastHit hit;

	private Vector3 point;

	private Ray ray;

	private bool isMoving;

	/// <summary>
	/// Maps material sid to the required amount; it is shown as text and checked against the stock.
	/// </summary>
	private Dictionary<int, int> need;

	/// <summary>
	/// The sid passed to CreateHand, which is 0 when none was given; the hand's sprite and dispatch
	/// use it.
	/// </summary>
	private int inSid;

	private bool needCollect;

	/// <summary>
	/// Set once the hand first touches its called unit; cleared on create, hide and press.
	/// </summary>
	private bool canInteract;

	public bool _switch;

	public GameObject text;

	public SpriteRenderer itemSprite;

	public SpriteRenderer background;

	public SpriteRenderer backgroundArrow;

	private TextMesh textMesh;

	private bool hideText;

	public bool IsMouseClickOnHand;

	/// <summary>
	/// Set after the first plant on the called unit, so that other units touched during the same
	/// drag are planted too.
	/// </summary>
	private bool isNextPlant;

	private Camera cachedCamera;

	private CameraControl cameraControl;

	private float posX;

	private float posY;

	private float ofsX;

	private float ofsY;

	private HandStates currentState = HandStates.None;

	/// <summary>
	/// Finds the scene's Hand once and caches it for later calls.
	/// </summary>
	public static Hand instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType<Hand>();
			}
			return _instance;
		}
	}

	public static event createHand OnCreateHand;

	public static event disposeHand OnDisposeHand;

	protected override void Start()
	{
		cachedCamera = Camera.main;
		cameraControl = cachedCamera.GetComponent<CameraControl>();
	}

	public void CreateHand(Unit unit, HandStates state, int materialSid = 0)
	{
		currentState = state;
		this.unit = unit;
		RaycastThrow.OnMouseDownEmpty += MouseUp;
		RaycastThrow.OnMouseDownUnit += MouseUp;
		WindowManager.OnOpenFirstWindow += ExecuuteOnFirstWindowMouseUp;
		// A collecting hand shows no count, so it does not follow stock changes.
		if (unit.unitState != Unit.UnitState.NeedCollect)
		{
			Stock.OnStockUpdate += UpdateHand;
		}
		CalledUnit = unit.gameObject;
		// The backgrounds start at zero scale so that the Resize tween grows them from nothing.
		background.transform.localScale = new Vector3(0f, 0f, 0f);
		backgroundArrow.transform.localScale = new Vector3(0f, 0f, 0f);
		Resize(1.8f);
		// inSid keeps the raw value, while the local materialSid falls back to the unit's sid only
		// for Initialization.
		inSid = materialSid;
		SetHandPosition();
		if (materialSid == 0)
		{
			materialSid = unit.sid;
		}
		Initialization(materialSid, unit.unitLevel, unit.unitState);
		if (Hand.OnCreateHand != null)
		{
			Hand.OnCreateHand();
		}
		// During the teaching phase, the collider is set to a large or small size depending on
		// BaseCutScene.increasedHand.
		if (WorldManager.instance.IsTeachPhase)
		{
			if (BaseCutScene.increasedHand)
			{
				base.gameObject.GetComponent<CapsuleCollider>().radius = 1.6f;
				base.gameObject.GetComponent<CapsuleCollider>().height = 30f;
			}
			else
			{
				base.gameObject.GetComponent<CapsuleCollider>().radius = 0.26f;
				base.gameObject.GetComponent<CapsuleCollider>().height = 4.11f;
			}
		}
	}

	private void SetHandPosition()
	{
		// Setting localPosition while parented to the unit places the hand in the unit's space;
		// unparenting then keeps that world position.
		base.transform.parent = CalledUnit.transform;
		Vector3 topOfSprite = Cloud.getTopOfSprite(CalledUnit, base.gameObject, CloudPos.BOTTOMRIGHT);
		topOfSprite.z = CalledUnit.transform.position.z;
		base.transform.position = topOfSprite;
		base.transform.localPosition = topOfSprite;
		base.transform.parent = null;
		// Tilts the hand by −20 degrees around the X axis.
		base.transform.localRotation = Quaternion.Euler(new Vector3(-20f, 0f, 0f));
	}

	private void Initialization(int sid, int unitLevel, Unit.UnitState unitState = Unit.UnitState.None)
	{
		canInteract = false;
		needCollect = (unitState == Unit.UnitState.NeedCollect);
		_switch = false;
		background.color = Color.white;
		backgroundArrow.color = Color.white;
		need = new Dictionary<int, int>();
		// A sid of 259 needs one of itself. Otherwise the need is read for the unit's own sid,
		// from the first model that contains it: food plant input, animal development at the
		// unit's level, then field tile price, or else empty.
		if (sid == 259)
		{
			need.Add(259, 1);
		}
		else if (!needCollect)
		{
			DictInt_Int dictInt_Int;
			if (GameData.GetModel<GameDataModel.FoodPlantDataModel>().Contains(unit.sid))
			{
				GameDataModel.FoodPlantData foodPlant = GameData.GetModel<GameDataModel.FoodPlantDataModel>().GetFoodPlant(unit.sid);
				dictInt_Int = foodPlant.In;
			}
			else if (GameData.GetModel<GameDataModel.AnimalDataModel>().Contains(unit.sid))
			{
				GameDataModel.AnimalData animal = GameData.GetModel<GameDataModel.AnimalDataModel>().GetAnimal(unit.sid);
				dictInt_Int = animal.Devel.Obj[unitLevel];
			}
			else if (GameData.GetModel<GameDataModel.FieldTileModel>().Contains(unit.sid))
			{
				GameDataModel.FieldTileData fieldTileData = GameData.GetModel<GameDataModel.FieldTileModel>().GetFieldTileData(unit.sid);
				dictInt_Int = fieldTileData.Price;
			}
			else
			{
				dictInt_Int = (dictInt_Int = new DictInt_Int());
			}
			foreach (KeyValuePair<int, int> item in dictInt_Int)
			{
				need.Add(item.Key, item.Value);
			}
		}
		if (needCollect)
		{
			itemSprite.sprite = gatherIcon;
			itemSprite.transform.localScale = new Vector3(1f, 1f);
			itemSprite.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		else
		{
			itemSprite.sprite = SpriteManager.instance.GetSprite(inSid);
			if (inSid == 259)
			{
				itemSprite.transform.localScale = new Vector3(0.7f, 0.7f);
				itemSprite.transform.localPosition = new Vector3(0.04f, 0.06f, 0f);
			}
			else if (inSid != 259)
			{
				itemSprite.transform.localScale = new Vector3(0.7f, 0.7f);
				itemSprite.transform.localPosition = new Vector3(0f, 0f, 0f);
			}
		}
		// The item sprite starts fully transparent and fades in after a 0.2 second delay.
		itemSprite.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		TweenAlpha component = itemSprite.GetComponent<TweenAlpha>();
		component.delay = 0.2f;
		component.ResetToBeginning();
		component.PlayForward();
		text.SetActive(!needCollect);
		if (!needCollect)
		{
			// Hides the unit's own cloud material while the hand shows the material instead.
			if ((bool)CalledUnit.GetComponentInChildren<Cloud>())
			{
				CalledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(false);
			}
			textMesh = GetComponentInChildren<TextMesh>();
			textMesh.GetComponent<Renderer>().sortingLayerName = itemSprite.sortingLayerName;
			// Draws the text three sorting orders above the item sprite in the same layer, so it
			// renders on top.
			textMesh.GetComponent<Renderer>().sortingOrder = itemSprite.sortingOrder + 3;
			hideText = false;
			UpdateHand();
		}
	}

	/// <summary>
	/// Moves the hand out of view and re-shows the unit's cloud material; event subscriptions are
	/// left in place.
	/// </summary>
	public void HideHand()
	{
		canInteract = false;
		base.transform.parent = null;
		base.transform.position = Vector3.one * 999f;
		if (CalledUnit != null && (bool)CalledUnit.GetComponentInChildren<Cloud>())
		{
			CalledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(true);
		}
	}

	private void UpdateText()
	{
		if (!text.activeInHierarchy)
		{
			text.SetActive(true);
		}
		textMesh.text = string.Empty;
		// Only the first entry in enumeration order whose key is not 2 is shown, as "have/need ".
		// For example, need {2:50, 7:3} with 1 of sid 7 in stock shows "1/3 ".
		foreach (KeyValuePair<int, int> item in need)
		{
			if (item.Key != 2)
			{
				string text = Stock.instance.GetMaterialCount(item.Key).ToString();
				TextMesh textMesh = this.textMesh;
				textMesh.text = textMesh.text + text + "/" + item.Value + " ";
				if (_switch)
				{
					textMesh.text = string.Empty;
				}
				break;
			}
		}
		// Refreshes the outline after the text changes.
		GetComponentInChildren<FontOutline>().UpdateFont();
	}

	private void UpdateHand()
	{
		UpdateText();
		// Text turns green-toned when the stock covers every need, and red-toned otherwise.
		if (Stock.instance.CheckMaterial(need))
		{
			textMesh.color = new Color32(178, 223, 98, byte.MaxValue);
		}
		else
		{
			textMesh.color = new Color32(238, 116, 98, byte.MaxValue);
		}
	}

	/// <summary>
	/// Switch mode shows the given sid's sprite with empty text; UpdateText keeps the text empty
	/// while _switch is true.
	/// </summary>
	public void InitializeSwitch(int sid)
	{
		_switch = true;
		needCollect = false;
		text.SetActive(true);
		background.color = Color.white;
		backgroundArrow.color = Color.white;
		itemSprite.sprite = SpriteManager.instance.GetSprite(sid);
		TextMesh componentInChildren = GetComponentInChildren<TextMesh>();
		componentInChildren.text = string.Empty;
		GetComponentInChildren<FontOutline>().UpdateFont();
	}

	private void Update()
	{
		if (isMoving)
		{
			ray = cachedCamera.ScreenPointToRay(Input.mousePosition);
			// Raycasts only against the World layer. On a miss, the last hit point is reused, and
			// the hand's z never changes.
			if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("World")))
			{
				point = hit.point;
			}
			base.transform.position = new Vector3(point.x, point.y, base.transform.position.z);
			if (Input.GetMouseButtonUp(0))
			{
				MouseUp();
			}
		}
	}

	/// <summary>
	/// Starting a drag shrinks the backgrounds to zero and enables the camera without either GUI.
	/// It also turns on edge scrolling and detaches the backgrounds so they stay in place while the
	/// hand moves.
	/// </summary>
	public override void MouseDown()
	{
		IsMouseClickOnHand = true;
		canInteract = false;
		Resize(0f);
		App.instance.EnableDisableCamera(isEnable: true, isEnableGUI: false, isEnableGUI3D: false);
		isMoving = true;
		base.transform.parent = null;
		cameraControl.needEdgeMove = true;
		background.transform.parent = null;
		backgroundArrow.transform.parent = null;
	}

	public void ExecuuteOnFirstWindowMouseUp(Window wnd)
	{
		MouseUp();
	}

	public override void MouseUp()
	{
		IsMouseClickOnHand = false;
		isNextPlant = false;
		RaycastThrow.OnMouseDownEmpty -= MouseUp;
		RaycastThrow.OnMouseDownUnit -= MouseUp;
		WindowManager.OnOpenFirstWindow -= ExecuuteOnFirstWindowMouseUp;
		Stock.OnStockUpdate -= UpdateHand;
		cameraControl.needEdgeMove = false;
		if (CalledUnit != null && (bool)CalledUnit.GetComponentInChildren<Cloud>())
		{
			CalledUnit.GetComponentInChildren<Cloud>().ShowHideMaterial(true);
		}
		// The camera is disabled again only when no windows are queued.
		if (WindowManager.instance.WindowsQueue.Count == 0)
		{
			App.instance.EnableDisableCamera(isEnable: false, isEnableGUI: false, isEnableGUI3D: false);
		}
		background.transform.parent = base.transform;
		backgroundArrow.transform.parent = base.transform;
		background.transform.localPosition = Vector3.zero;
		backgroundArrow.transform.localPosition = Vector3.zero;
		// Puts the arrow back at its offset of (0.3, −0.5) from the hand's origin.
		backgroundArrow.transform.localPosition += new Vector3(0.3f, -0.5f, 0f);
		isMoving = false;
		base.transform.position = Vector3.one * 999f;
		if (Hand.OnDisposeHand != null)
		{
			Hand.OnDisposeHand();
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// Touching the called unit enables interaction. Touching another object first with inSid
		// 259 ignores that contact.
		if (!canInteract)
		{
			if (other.gameObject != CalledUnit)
			{
				if (inSid == 259)
				{
					return;
				}
			}
			else if (inSid == 0)
			{
				canInteract = true;
			}
			else
			{
				canInteract = true;
			}
		}
		if (other.GetComponent<IHandCaller>() != null)
		{
			// InvaderFeed acts only on the called unit. Harvest, or any contact after the first
			// plant, acts on every caller touched. Other states act only on the called unit and
			// then set isNextPlant.
			if (currentState == HandStates.InvaderFeed)
			{
				if (other.gameObject == CalledUnit)
				{
					CallHandler(other.GetComponent<IHandCaller>());
					hideText = true;
					if (!needCollect)
					{
						UpdateHand();
					}
				}
			}
			else if (isNextPlant || currentState == HandStates.Harvest)
			{
				CallHandler(other.GetComponent<IHandCaller>());
				hideText = true;
				if (!needCollect)
				{
					UpdateHand();
				}
			}
			else if (other.gameObject == CalledUnit)
			{
				CallHandler(other.GetComponent<IHandCaller>());
				isNextPlant = true;
			}
		}
	}

	private void CallHandler(IHandCaller handHandler)
	{
		// Feed and InvaderFeed both call OnFeed; None calls nothing.
		switch (currentState)
		{
		case HandStates.Harvest:
			handHandler.OnHarvest(inSid);
			break;
		case HandStates.Feed:
		case HandStates.InvaderFeed:
			handHandler.OnFeed(inSid);
			break;
		case HandStates.Plant:
			handHandler.OnPlant(inSid);
			break;
		}
	}

	/// <summary>
	/// Tweens both backgrounds over 0.5 seconds to scale × 0.57375, keeping the sign of the hand's
	/// x scale so mirroring is preserved. For example, 1.8 becomes 1.03275 and 0 stays 0.
	/// </summary>
	protected override void Resize(float scale)
	{
		scale *= 0.57375f;
		Vector3 vector = new Vector3(1f * Mathf.Sign(base.transform.localScale.x), 1f, 1f);
		iTween.ScaleTo(background.gameObject, iTween.Hash("scale", vector * scale, "time", 0.5f));
		iTween.ScaleTo(backgroundArrow.gameObject, iTween.Hash("scale", vector * scale, "time", 0.5f));
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Drops all four event subscriptions that CreateHand adds.
		RaycastThrow.OnMouseDownEmpty -= MouseUp;
		RaycastThrow.OnMouseDownUnit -= MouseUp;
		WindowManager.OnOpenFirstWindow -= ExecuuteOnFirstWindowMouseUp;
		Stock.OnStockUpdate -= UpdateHand;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Stock.OnStockUpdate -= UpdateHand;
		RaycastThrow.OnMouseDownEmpty -= MouseUp;
	}
}
