/*
 * Drives a top-bar resource display and several small NGUI widgets beside it: an energy tooltip, a
 * camera pan toward a clicked unit, a press timer and shop purchase rows. TopPanelTreasure
 * subscribes Refresh to Stock.OnStockUpdate. Refresh compares each stock value with the last value
 * it displayed and animates the label toward the new value. Each resource's animation coroutine is
 * kept in a dictionary, so a newer change cancels the older one. PurchaseItem spends stock through
 * Stock.Take, adds the bought materials and then calls the top panel's Refresh through
 * TopPanelBridge. Anchor positions are cached only by a delayed coroutine, so GetPosition and
 * GetPixelPosition return zero vectors until it has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SaveManagerNamespace;
using Others;


public class TopPanelTreasure : MonoBehaviour, UserInterfacePanel
{
	/// <summary>
	/// Finds the first TopPanelTreasure in the scene and caches it. While none exists,
	/// FindObjectOfType returns null and the search repeats on every call.
	/// </summary>
	public static UserInterfacePanel GetInstance()
	{
		if (TopPanelTreasure._instance == null)
		{
			TopPanelTreasure._instance = UnityEngine.Object.FindObjectOfType<TopPanelTreasure>();
		}
		return TopPanelTreasure._instance;
	}

	/// <summary>
	/// Runs as a coroutine. The labels, locale texts and stock subscription are set up on the first
	/// frame; one frame later it queues the empty loader window above other windows.
	/// </summary>
	protected IEnumerator Start()
	{
		this.uiCamera = UICamera.mainCamera;
		// InitRefresh seeds the *Old fields before Refresh is subscribed, because Refresh animates
		// from those values. Without the seed, the first stock update would count up from 0.
		this.InitRefresh();
		this.SetLocales();
		base.StartCoroutine(this.FillPositions());
		Stock.OnStockUpdate += this.Refresh;
		yield return null;
		WindowManager.instance.AddWindowToQueue(WindowUtility.emptyLoaderWindow, WindowPriority.OverOtherWindows, null);
		yield break;
	}

	private void SetLocales()
	{
		this.homeButtonLabel.text = Lang.localeDictionary["flash:1382952379764"];
		this.stopButtonLabel.text = Lang.localeDictionary["flash:1396963190624"];
		this.backPackLabel.text = Lang.localeDictionary["storage:218:title"];
	}

	/// <summary>
	/// Writes every counter directly, with no animation, and records the shown values. expLimitOld
	/// and energyLimitOld are not set here, so the first Refresh sees a limit change and rewrites
	/// both labels.
	/// </summary>
	public void InitRefresh()
	{
		this.coinsOld = Stock.instance.GetMaterialCount(Stock.COINS);
		this.coinsLabel.text = Stock.instance.GetMaterialCount(Stock.COINS).ToString();
		this.expOld = Stock.instance.GetMaterialCount(Stock.EXP);
		this.expLabel.text = Stock.instance.GetMaterialCount(Stock.EXP).ToString() + "/" + User.instance.needExp;
		this.energyOld = Stock.instance.GetMaterialCount(Stock.ENERGY);
		this.energyLabel.text = Stock.instance.GetMaterialCount(Stock.ENERGY).ToString() + "/" + Stock.instance.energyLimit;
		this.gemsOld = Stock.instance.GetMaterialCount(Stock.GEMS);
		this.gemsLabel.text = Stock.instance.GetMaterialCount(Stock.GEMS).ToString();
		this.userLevel.text = User.instance.userLevel.ToString();
		// The bar shows progress within the current level. With prevNeedExp 100, needExp 300 and
		// 160 experience, fill is (160-100)/(300-100) = 0.3.
		this.expProgressBar.fillAmount = (float)(Stock.instance.GetMaterialCount(Stock.EXP) - User.instance.prevNeedExp) / (float)(User.instance.needExp - User.instance.prevNeedExp);
		// Plain ratio of current energy to the limit: 12 of 30 fills 0.4.
		this.energyProgressBar.fillAmount = (float)Stock.instance.GetMaterialCount(Stock.ENERGY) / (float)Stock.instance.energyLimit;
	}

	/// <summary>
	/// Keeps at most one animation per resource id by stopping and replacing any earlier coroutine
	/// for the same id, so overlapping animations do not both write one label.
	/// </summary>
	private void addGamCoroutine(int id, IEnumerator coroutine)
	{
		if (this.gams_cor.ContainsKey(id))
		{
			IEnumerator value = this.gams_cor[id];
			base.StopCoroutine(value);
			this.gams_cor.Remove(id);
			this.gams_cor.Add(id, coroutine);
		}
		else
		{
			this.gams_cor.Add(id, coroutine);
		}
	}

	/// <summary>
	/// Steps a displayed number from start_value toward fin_value every 0.05 seconds for the given
	/// time, passing each value to action. It finishes with fin_value and then drops its id from
	/// gams_cor.
	/// </summary>
	private IEnumerator RefreshIter(int id, int fin_value, int start_value, int delta, float time, Action<int> action)
	{
		yield return null;
		int iter_val = start_value;
		int iter_delta = delta;
		int count = (int)(time / 0.05f);
		if (count > 0)
		{
			// With time 2 and the 0.05 step, count comes to about 40, so a delta of 400 moves
			// about 10 per step. Any delta smaller in size than count divides to 0.
			iter_delta /= count;
		}
		float t = 0f;
		// A zero step would leave the label frozen for the whole duration, so the loop is skipped
		// and the final value appears at once.
		if (Mathf.Abs(iter_delta) > 0)
		{
			while (t < time)
			{
				iter_val += iter_delta;
				action((int)Mathf.Floor(iter_val));
				yield return new WaitForSeconds(0.05f);
				t += 0.05f;
			}
		}
		// Writing fin_value last absorbs the remainder lost to integer division. A delta of 410
		// over 40 steps moves 10 per step and ends at start+400 before this line sets the exact
		// value.
		action(fin_value);
		// Only a coroutine that runs to the end reaches this line. A replaced one was stopped by
		// addGamCoroutine first, so it cannot remove its successor's entry.
		if (this.gams_cor.ContainsKey(id))
		{
			this.gams_cor.Remove(id);
		}
		yield break;
	}

	/// <summary>
	/// After a 2-second wait, caches the four anchors' world positions and their screen-pixel
	/// positions through the UI camera, plus the island stock's pixel position. Before that, these
	/// fields hold Vector3.zero.
	/// </summary>
	public IEnumerator FillPositions()
	{
		yield return new WaitForSeconds(2f);
		this.coinsPos = this.coinsAnchor.transform.position;
		this.gemsPos = this.gemsAnchor.transform.position;
		this.expPos = this.expAnchor.transform.position;
		this.energyPos = this.energyAnchor.transform.position;
		this.coinsPixelPos = this.uiCamera.WorldToScreenPoint(this.coinsAnchor.transform.position);
		this.gemsPixelPos = this.uiCamera.WorldToScreenPoint(this.gemsAnchor.transform.position);
		this.expPixelPos = this.uiCamera.WorldToScreenPoint(this.expAnchor.transform.position);
		this.energyPixelPos = this.uiCamera.WorldToScreenPoint(this.energyAnchor.transform.position);
		this.islandStockPixelPos = this.uiCamera.WorldToScreenPoint(this.islandStock.transform.position);
		yield break;
	}

	private void StopShine()
	{
		this.HomeButtonLightning(false);
	}

	public GameObject[] GetBottomGroupObjectsList()
	{
		return this.bottomGroupObjects;
	}

	/// <summary>
	/// For each resource, a non-zero difference from the last shown value starts a 2-second count
	/// animation. The *Old field is updated at once, so an update arriving mid-animation counts
	/// from the previous target rather than from the number currently on screen.
	/// </summary>
	public void Refresh()
	{
		int materialCount = Stock.instance.GetMaterialCount(Stock.COINS);
		int num = materialCount - this.coinsOld;
		if (num != 0)
		{
			// The ids used here (2 coins, 1 experience, 4 energy, 3 gems) are the same keys that
			// GetPosition and GetPixelPosition switch on.
			IEnumerator coroutine = this.RefreshIter(2, materialCount, this.coinsOld, num, 2f, delegate(int value)
			{
				this.coinsLabel.text = value.ToString();
			});
			this.addGamCoroutine(2, coroutine);
			base.StartCoroutine(coroutine);
		}
		this.coinsOld = materialCount;
		int materialCount2 = Stock.instance.GetMaterialCount(Stock.EXP);
		num = materialCount2 - this.expOld;
		if (num != 0)
		{
			IEnumerator coroutine2 = this.RefreshIter(1, materialCount2, this.expOld, num, 2f, delegate(int value)
			{
				this.expLabel.text = value.ToString() + "/" + User.instance.needExp;
				this.expProgressBar.fillAmount = (float)(value - User.instance.prevNeedExp) / (float)(User.instance.needExp - User.instance.prevNeedExp);
			});
			this.addGamCoroutine(1, coroutine2);
			base.StartCoroutine(coroutine2);
		}
		this.expOld = materialCount2;
		int needExp = User.instance.needExp;
		// A change in needExp, for example on level-up, redraws the experience label and bar
		// against the new range immediately, even when the count itself did not change.
		num = needExp - this.expLimitOld;
		if (num != 0)
		{
			this.expLabel.text = this.expOld.ToString() + "/" + User.instance.needExp;
			this.expProgressBar.fillAmount = (float)(this.expOld - User.instance.prevNeedExp) / (float)(User.instance.needExp - User.instance.prevNeedExp);
		}
		this.expLimitOld = needExp;
		int materialCount3 = Stock.instance.GetMaterialCount(Stock.ENERGY);
		num = materialCount3 - this.energyOld;
		if (num != 0)
		{
			IEnumerator coroutine3 = this.RefreshIter(4, materialCount3, this.energyOld, num, 2f, delegate(int value)
			{
				this.energyLabel.text = value.ToString() + "/" + Stock.instance.energyLimit;
				this.energyProgressBar.fillAmount = (float)value / (float)Stock.instance.energyLimit;
			});
			this.addGamCoroutine(4, coroutine3);
			base.StartCoroutine(coroutine3);
		}
		this.energyOld = materialCount3;
		int energyLimit = Stock.instance.energyLimit;
		// Only the text is redrawn when the limit changes; the energy bar takes the new limit on
		// the next energy animation.
		num = energyLimit - this.energyLimitOld;
		if (num != 0)
		{
			this.energyLabel.text = this.energyOld.ToString() + "/" + Stock.instance.energyLimit;
		}
		this.energyLimitOld = energyLimit;
		int materialCount4 = Stock.instance.GetMaterialCount(Stock.GEMS);
		num = materialCount4 - this.gemsOld;
		if (num != 0)
		{
			IEnumerator coroutine4 = this.RefreshIter(3, materialCount4, this.gemsOld, num, 2f, delegate(int value)
			{
				this.gemsLabel.text = value.ToString();
			});
			this.addGamCoroutine(3, coroutine4);
			base.StartCoroutine(coroutine4);
		}
		this.gemsOld = materialCount4;
		this.userLevel.text = User.instance.userLevel.ToString();
	}

	/// <summary>
	/// Turning on passes StopShine to InvokeProxy with a 4-second delay. It replaces any ArrowUITip
	/// already under the home button with a new upward arrow, so repeated calls leave one arrow.
	/// Turning off destroys the stored arrow if it still exists.
	/// </summary>
	public void HomeButtonLightning(bool isLightOn)
	{
		if (isLightOn)
		{
			InvokeProxy.Invoke(this, delegate()
			{
				this.StopShine();
			}, 4f);
			if (this.homeButton.GetComponentInChildren<ArrowUITip>() != null)
			{
				UnityEngine.Object.Destroy(this.homeButton.GetComponentInChildren<ArrowUITip>().gameObject);
			}
			this.arrowTip = Tip.PutTipUI(this.homeButton, TipsController.instance.ArrowUIPrefab, new object[]
			{
				"parSize",
				new Vector2(200f, 100f),
				"dir",
				ArrowUITip.Direction.Top
			});
		}
		else if (this.arrowTip != null && this.arrowTip.gameObject != null)
		{
			UnityEngine.Object.Destroy(this.arrowTip.gameObject);
		}
	}

	/// <summary>
	/// Hides the panel through alpha rather than deactivating it, so its subscription and
	/// coroutines keep running while invisible.
	/// </summary>
	public void Show(bool isVisible = true)
	{
		UIPanel component = base.GetComponent<UIPanel>();
		int alpha = (!isVisible) ? 0 : 1;
		component.alpha = alpha;
	}

	public void SetActiveStopButton(bool isActive)
	{
		this.stopWorkButton.SetActive(isActive);
	}

	/// <summary>
	/// Returns the world positions cached by FillPositions for ids 1 to 4; any other id falls back
	/// to islandStockPixelPos.
	/// </summary>
	public Vector3 GetPosition(int sid)
	{
		switch (sid)
		{
		case 2:
			return this.coinsPos;
		case 1:
			return this.expPos;
		case 3:
			return this.gemsPos;
		case 4:
			return this.energyPos;
		}
		return this.islandStockPixelPos;
	}

	/// <summary>
	/// Screen-pixel counterpart of GetPosition, with the same id mapping and the same fallback.
	/// </summary>
	public Vector3 GetPixelPosition(int sid)
	{
		switch (sid)
		{
		case 2:
			return this.coinsPixelPos;
		case 1:
			return this.expPixelPos;
		case 3:
			return this.gemsPixelPos;
		case 4:
			return this.energyPixelPos;
		}
		return this.islandStockPixelPos;
	}

	/// <summary>
	/// Has no effect on this panel, and neither do the three members that follow.
	/// </summary>
	public void RemoveStockBuildingsCounter()
	{
		
	}

	public void CheckAchLabel(int count)
	{
		
	}

	public void CheckCollectionsCounter(int count)
	{
		
	}

	public void SetWorkersCount(string text)
	{
		
	}

	public GameObject GetTopPanelGameObject()
	{
		return base.gameObject;
	}

	public GameObject GetStopButton()
	{
		return this.stopWorkButton;
	}

	public SalesPresenter GetSalesPresenter()
	{
		return this.salesPresenter;
	}

	public PurchaseTip GetPurchaseTip()
	{
		return this.purchaseTip;
	}

	/// <summary>
	/// Removes the handler added in Start, so the static event stops calling this panel once it is
	/// destroyed.
	/// </summary>
	private void OnDestroy()
	{
		Stock.OnStockUpdate -= this.Refresh;
	}

	private static TopPanelTreasure _instance;

	[SerializeField]
	private SalesPresenter salesPresenter;

	[SerializeField]
	private GameObject coinsAnchor;

	[SerializeField]
	private GameObject gemsAnchor;

	[SerializeField]
	private GameObject expAnchor;

	[SerializeField]
	private GameObject energyAnchor;

	[SerializeField]
	private GameObject islandStock;

	[SerializeField]
	private GameObject stopWorkButton;

	[SerializeField]
	private GameObject homeButton;

	[SerializeField]
	private UILabel homeButtonLabel;

	[SerializeField]
	private UILabel backPackLabel;

	[SerializeField]
	private UILabel stopButtonLabel;

	[SerializeField]
	private UILabel expLabel;

	[SerializeField]
	private UILabel energyLabel;

	[SerializeField]
	private UILabel coinsLabel;

	[SerializeField]
	private UILabel gemsLabel;

	[SerializeField]
	private UILabel userLevel;

	[SerializeField]
	private PurchaseTip purchaseTip;

	[SerializeField]
	private UISprite expProgressBar;

	[SerializeField]
	private UISprite energyProgressBar;

	[SerializeField]
	private GameObject[] bottomGroupObjects;

	private Vector3 coinsPos;

	private Vector3 gemsPos;

	private Vector3 expPos;

	private Vector3 energyPos;

	private Vector3 coinsPixelPos;

	private Vector3 gemsPixelPos;

	private Vector3 expPixelPos;

	private Vector3 energyPixelPos;

	private Vector3 islandStockPixelPos;

	/// <summary>
	/// These fields hold the value each counter was last set to show; Refresh computes its
	/// differences against them.
	/// </summary>
	private int gemsOld;

	private int coinsOld;

	private int expOld;

	private int expLimitOld;

	private int energyOld;

	private int energyLimitOld;

	private Tip arrowTip;

	private Camera uiCamera;

	/// <summary>
	/// Running count-up coroutine for each resource id. addGamCoroutine inserts or replaces
	/// entries, and RefreshIter removes its own entry when it completes.
	/// </summary>
	private readonly Dictionary<int, IEnumerator> gams_cor = new Dictionary<int, IEnumerator>();
}


public class PanelsSwitcher : MonoBehaviour
{
	/// <summary>
	/// Plays a click sound, activates every object in activate, then deactivates every object in
	/// deactivate. An object listed in both ends inactive, because deactivation runs second.
	/// </summary>
	private void OnClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		foreach (GameObject go in this.activate)
		{
			NGUITools.SetActive(go, true);
		}
		foreach (GameObject go2 in this.deactivate)
		{
			NGUITools.SetActive(go2, false);
		}
	}

	public GameObject[] activate;

	public GameObject[] deactivate;
}


/// <summary>
/// Holds the label and sprite references for one item row and has no behaviour of its own.
/// </summary>
public class PremiumAdditionalItem : MonoBehaviour
{
	public UILabel title;

	public UILabel count;

	public UI2DSprite sprite;
}


public class PressTipOnEnergy : MonoBehaviour
{
	/// <summary>
	/// On press-down, builds two tooltip texts: current and maximum energy plus a second line, and
	/// a full-energy version. CheckEnergy shows one of them, the shown text is saved in textTemp
	/// and the countdown coroutine starts. Release does nothing.
	/// </summary>
	public void OnPress(bool isDown)
	{
		if (isDown)
		{
			ToolTipWindow toolTip = null;
			this.message = string.Concat(new string[]
			{
				Locale.Concat("flash:1504088146265", new string[]
				{
					Stock.instance.GetMaterialCount(Stock.ENERGY).ToString(),
					Stock.instance.energyLimit.ToString()
				}),
				"\n",
				Locale.Concat("flash:1503913759841", new string[]
				{
					string.Empty
				})
			});
			this.fullEnergyMessage = Locale.Concat("flash:1504088146265", new string[]
			{
				Stock.instance.GetMaterialCount(Stock.ENERGY).ToString(),
				Stock.instance.energyLimit.ToString()
			}) + "\n" + Lang.localeDictionary["flash:1505230147533"];
			toolTip = this.CheckEnergy();
			this.toolTipLabel = toolTip.GetComponentInChildren<UILabel>();
			this.textTemp = this.toolTipLabel.text;
			base.StartCoroutine(this.onSecondTick());
		}
	}

	private ToolTipWindow CheckEnergy()
	{
		ToolTipWindow result = null;
		// Energy at or above the limit gets fullEnergyMessage, and energy below it gets message;
		// both tooltips use the same offset.
		if (Stock.instance.GetMaterialCount(Stock.ENERGY) == Stock.instance.energyLimit || Stock.instance.GetMaterialCount(Stock.ENERGY) > Stock.instance.energyLimit)
		{
			result = ToolTipManager.instance.ShowToolTipMessage(this.window, base.gameObject, this.fullEnergyMessage, Vector2.one, new Vector2(0f, 50f), true, true);
		}
		else if (Stock.instance.GetMaterialCount(Stock.ENERGY) < Stock.instance.energyLimit)
		{
			result = ToolTipManager.instance.ShowToolTipMessage(this.window, base.gameObject, this.message, Vector2.one, new Vector2(0f, 50f), true, true);
		}
		return result;
	}

	/// <summary>
	/// Rewrites the tooltip once a second for 60 ticks. While energy is below the limit, it appends
	/// EnergyManager's remaining time to the saved text; otherwise it restores the saved text.
	/// </summary>
	private IEnumerator onSecondTick()
	{
		int i = 0;
		while (i < 60)
		{
			this.time = EnergyManager.instance.leftTime;
			string minutes = (this.time / 60).ToString();
			// Seconds are zero-padded to two digits: 125 gives 2:05, and 600 gives 10:00.
			string seconds = (this.time % 60 <= 9) ? ("0" + (this.time % 60).ToString()) : (this.time % 60).ToString();
			this.leftTime = minutes + ":" + seconds;
			if (Stock.instance.GetMaterialCount(Stock.ENERGY) == Stock.instance.energyLimit || Stock.instance.GetMaterialCount(Stock.ENERGY) > Stock.instance.energyLimit)
			{
				this.toolTipLabel.text = this.textTemp;
			}
			else
			{
				this.toolTipLabel.text = this.textTemp + this.leftTime;
			}
			yield return new WaitForSeconds(1f);
			i += 1;
		}
		yield break;
	}

	[SerializeField]
	private GameObject window;

	private UILabel toolTipLabel;

	private string message;

	private string fullEnergyMessage;

	private string textTemp;

	private string leftTime;

	private int time;
}


public class ProdwindowShift : MonoBehaviour
{
	/// <summary>
	/// build and unit both become this object's Unit unless unit was assigned beforehand; finish
	/// opens the window through build.
	/// </summary>
	private void Awake()
	{
		this.build = base.GetComponent<Unit>();
		if (this.unit == null)
		{
			this.unit = base.GetComponent<Unit>();
		}
	}

	/// <summary>
	/// Subscribes while enabled; OnDisable removes the same handler.
	/// </summary>
	private void OnEnable()
	{
		this.unit.ClickEvent += this.OnUnitClick;
	}

	/// <summary>
	/// Pans the main camera so the clicked unit comes under the screen centre. It casts rays onto
	/// the World layer from the viewport centre and from the unit's viewport point, then moves the
	/// camera by the difference between the two hits. If either ray misses, nothing moves.
	/// </summary>
	private void OnUnitClick(object sender, EventArgs args)
	{
		RaycastHit raycastHit;
		Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
		if (!Physics.Raycast(ray, out raycastHit, float.MaxValue, 1 << LayerMask.NameToLayer("World")))
		{
			return;
		}
		Vector3 point = raycastHit.point;
		Vector3 vector = Camera.main.WorldToViewportPoint(this.unit.transform.position);
		vector.z = 0f;
		ray = Camera.main.ViewportPointToRay(vector);
		if (!Physics.Raycast(ray, out raycastHit, float.MaxValue, 1 << LayerMask.NameToLayer("World")))
		{
			return;
		}
		Vector3 point2 = raycastHit.point;
		// If the centre ray hits (10, 5) and the unit ray hits (14, 2), the camera target moves by
		// (4, -3).
		Vector3 b = point2 - point;
		Vector3 a = Camera.main.transform.localPosition;
		a += b;
		CameraControl component = Camera.main.GetComponent<CameraControl>();
		component.FindCameraSize();
		// Keeps the target inside the clamp rectangle shrunk by CameraWidth horizontally and
		// CameraHeight vertically, after FindCameraSize refreshes those sizes.
		a = new Vector3(Mathf.Clamp(a.x, component.clampTopLeft.x + component.CameraWidth, component.clampRightBottom.x - component.CameraWidth), Mathf.Clamp(a.y, component.clampRightBottom.y + component.CameraHeight, component.clampTopLeft.y - component.CameraHeight), a.z);
		// A unit press during the 0.5-second tween calls DestroyaCameraTween, which stops the
		// move; otherwise iTween calls finish on this object when the move ends. Both paths
		// unsubscribe.
		RaycastThrow.OnMouseDownUnit += this.DestroyaCameraTween;
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash(new object[]
		{
			"position",
			a,
			"time",
			0.5f,
			"oncomplete",
			"finish",
			"oncompletetarget",
			base.gameObject
		}));
	}

	/// <summary>
	/// Hides the given window, pins the production window over the unit and measures a correction
	/// with CalculateDV. The tween to the unit's position, keeping the camera's z, starts only when
	/// that correction is non-zero; otherwise an error is logged.
	/// </summary>
	private void calculate(Window wnd)
	{
		NGUITools.SetActive(wnd.gameObject, false);
		this.adjustProdWnd(this.unit.transform.position);
		Vector3 a = this.CalculateDV();
		Vector3 vector = Camera.main.transform.position + a;
		vector = this.unit.transform.position;
		vector.z = Camera.main.transform.position.z;
		if (a.magnitude > 0f)
		{
			iTween.MoveTo(Camera.main.gameObject, iTween.Hash(new object[]
			{
				"position",
				vector,
				"time",
				0.5f,
				"oncomplete",
				"finish",
				"oncompletetarget",
				base.gameObject
			}));
		}
		else
		{
			UnityEngine.Debug.LogError("calculate_magnitude>0");
		}
	}

	/// <summary>
	/// Measures how far the widget extends outside the UI viewport using its top-left and
	/// bottom-right corners (worldCorners[1] and [3]), shifts the widget centre back inside by that
	/// overflow, and moves the window there.
	/// </summary>
	private Vector3 CalculateDV()
	{
		Vector3 vector = this.widget.worldCorners[1];
		Vector3 vector2 = this.widget.worldCorners[3];
		Vector3 vector3 = UICamera.mainCamera.WorldToViewportPoint(vector);
		Vector3 vector4 = UICamera.mainCamera.WorldToViewportPoint(vector2);
		Vector3 vector5 = UICamera.mainCamera.WorldToViewportPoint(this.widget.worldCenter);
		float num = Mathf.Abs(Camera.main.transform.position.z);
		vector5.z = num;
		Vector3 vector6 = Camera.main.ViewportToWorldPoint(vector5);
		// A top-left corner at viewport x -0.1 moves the centre right by 0.1; a bottom-right
		// corner at x 1.2 moves it left by 0.2.
		if (vector3.x < 0f)
		{
			vector5.x -= vector3.x;
		}
		if (vector3.y > 1f)
		{
			vector5.y -= vector3.y - 1f;
		}
		if (vector4.x > 1f)
		{
			vector5.x -= vector4.x - 1f;
		}
		if (vector4.y < 0f)
		{
			vector5.y -= vector4.y;
		}
		Vector3 pos = UICamera.mainCamera.ViewportToWorldPoint(vector5);
		this.window.transform.position = pos;
		pos = vector6;
		pos.z = Camera.main.transform.position.z;
		// Moves the main camera to the original centre's world point before the shifted centre is
		// converted, so the result is measured from that camera position.
		Camera.main.transform.position = pos;
		Vector3 vector7 = Camera.main.ViewportToWorldPoint(vector5);
		// Returns the original centre's world point minus the shifted centre's world point,
		// flattened to z = 0.
		Vector3 vector8 = vector6 - vector7;
		vector8.z = 0f;
		return vector8;
	}

	/// <summary>
	/// Moves the camera by dv and re-pins the window, since the unit's screen position has changed.
	/// </summary>
	private void applyDV(Vector3 dv)
	{
		Camera.main.transform.position += dv;
		this.adjustProdWnd(this.unit.transform.position);
	}

	/// <summary>
	/// Maps the unit through the main camera's viewport into the UI camera's world, so the window
	/// sits over the unit on screen, with z forced to 0.
	/// </summary>
	private void adjustProdWnd(Vector3 unitPos)
	{
		Vector3 vector = Camera.main.WorldToViewportPoint(unitPos);
		Vector3 position = UICamera.mainCamera.ViewportToWorldPoint(vector + new Vector3(0f, 0f));
		position.z = 0f;
		this.window.transform.position = position;
	}

	public void DestroyaCameraTween()
	{
		RaycastThrow.OnMouseDownUnit -= this.DestroyaCameraTween;
		iTween.Stop(Camera.main.gameObject);
	}

	/// <summary>
	/// Opens the unit's window only when the window queue is empty.
	/// </summary>
	public void finish()
	{
		RaycastThrow.OnMouseDownUnit -= this.DestroyaCameraTween;
		if (WindowManager.instance.IsQueueEmpty())
		{
			this.build.OpenWindow();
		}
	}

	private void OnDisable()
	{
		this.unit.ClickEvent -= this.OnUnitClick;
	}

	public Unit unit;

	private Window window;

	private UIWidget widget;

	private Unit build;
}


public class PromoDrag : MonoBehaviour
{
	/// <summary>
	/// Press starts a timer; release stops it and ignores presses shorter than 0.1 seconds. A
	/// release within 0.5 seconds after more than 0.25 pixels of horizontal movement is split by
	/// the sign of num.
	/// </summary>
	public void OnPress(bool pressed)
	{
		if (pressed)
		{
			this.time = 0f;
			this.tempPos = Input.mousePosition;
			// Started by name so that StopCoroutine with the same name can stop it on release.
			base.StartCoroutine("sampletime");
		}
		else
		{
			base.StopCoroutine("sampletime");
			if (this.time < 0.1f)
			{
				return;
			}
			float num = Input.mousePosition.x - this.tempPos.x;
			if (this.time < 0.5f && Mathf.Abs(num) > 0.25f)
			{
				if (num < 0f)
				{
					
				}
				else if (num > 0f)
				{
					
				}
			}
		}
	}

	/// <summary>
	/// Adds each frame's time until stopped; it never ends on its own.
	/// </summary>
	private IEnumerator sampletime()
	{
		for (;;)
		{
			this.time += Time.deltaTime;
			yield return null;
		}
	}

	private float time;

	private Vector3 tempPos;
}


public class PurchaseItem : MonoBehaviour, ISortable
{
	public int SortOrder { get; set; }

	private void Start()
	{
		this.buyButtonLabel.text = Lang.localeDictionary["flash:1382952379751"];
		this.speedUpLabel.text = Lang.localeDictionary["flash:1548925162525"];
	}

	private void OnDestroy()
	{
		Timer.OnTick -= this.Timer_OnTick;
	}

	public void Initialization(GameDataModel.EnergyData itemData, Hashtable windowParams, int sort = 0, bool glow = false)
	{
		NGUITools.SetActive(this.glowSprite, glow);
		this.windowParams = windowParams;
		this.SortOrder = sort;
		try
		{
			ICollection<int> keys = itemData.Price.Keys;
			// Only the first price entry is read, because the loop breaks after one pass, so the
			// row has a single cost.
			foreach (int num in keys)
			{
				this.priceWhat = num;
				this.priceCount = itemData.Price[num];
				// A zero price marks the ad speed-up row. Remaining seconds come from the stored
				// next-available time. The tick handler is removed before being added, so repeated
				// initialisation subscribes only once.
				if (this.priceCount == 0)
				{
					int num2 = (int)PrefsManager.GetObj(PrefsTypes.TomorrowSpeedUpToEnergy);
					this.leftTimeToSpeedUp = num2 - UnixTime.instance.GetNowTime();
					this.UpdateSpeedUpPurchasedItem();
					Timer.OnTick -= this.Timer_OnTick;
					Timer.OnTick += this.Timer_OnTick;
				}
				break;
			}
		}
		catch
		{
			// Any exception while reading the price or the stored time leaves a price of 1 of
			// material 3.
			this.priceWhat = 3;
			this.priceCount = 1;
		}
		this.outSid = itemData.OutSid;
		this.outID = itemData.ID;
		// A count of 0 means a refill up to energyLimit: a limit of 30 with 12 in stock gives
		// outCount 18. At or above the limit, the buy button is hidden and both messages show.
		if (itemData.Count == 0)
		{
			if (Stock.instance.energyLimit > Stock.instance.GetMaterialCount(4))
			{
				this.outCount = Stock.instance.energyLimit - Stock.instance.GetMaterialCount(4);
				NGUITools.SetActive(this.countLabel.transform.parent.gameObject, false);
				NGUITools.SetActive(this.messageLabelTop, true);
			}
			else
			{
				NGUITools.SetActive(this.buyButton, false);
				NGUITools.SetActive(this.countLabel.transform.parent.gameObject, false);
				NGUITools.SetActive(this.messageLabelBottom, true);
				NGUITools.SetActive(this.messageLabelTop, true);
			}
		}
		else
		{
			this.outCount = itemData.Count;
			this.countLabel.text = "+" + this.outCount;
		}
		this.titleLabel.text = Lang.localeDictionary[itemData.Title];
		// The search button is shown only for outputs that are not currencies.
		NGUITools.SetActive(this.searchButton, !Stock.IsCurrency(this.outSid));
		this.priceLabel.text = this.priceCount.ToString();
		if (this.sprite != null)
		{
			this.sprite.depth = 12;
			this.sprite.sprite2D = SpriteManager.instance.GetSprite(itemData.ID);
		}
		else
		{
			UnityEngine.Debug.LogWarning("sprite link is null.\n Sprite is hardcoded");
		}
	}

	/// <summary>
	/// If the player holds less of material 3 than the price, the purchase window for it opens
	/// instead. Prices over 1000 go through a confirm dialog that calls ConfirmedBuy, and lower
	/// prices buy at once; a price of 1500 with 2000 in stock asks first.
	/// </summary>
	public void BuyItem()
	{
		SoundManager.Instance.PlaySingle("Click");
		if (Stock.instance.GetMaterialCount(3) < this.priceCount)
		{
			WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.High, null);
			return;
		}
		if (this.priceCount > 1000)
		{
			WindowManager.instance.helper.OpenConfirmWindow(3, this.priceCount, new ConfirmWindow.ConfirmWindowDelegate(this.ConfirmedBuy));
			return;
		}
		this.ConfirmedBuy();
	}

	public void ConfirmedBuy()
	{
		// The negative price hint is shown before Take runs, so it appears even if Take refuses.
		PurchaseTip.InitHint(this.buyButton.transform, this.priceCount * -1, false);
		StatData addStat = new StatData
		{
			StatType = StatisticType.objects,
			Controller = "stock",
			Action = "purchasepack",
			CountStat = this.outCount,
			Sid = this.outSid.ToString()
		};
		// Nothing is granted and no fly-out plays when Take fails.
		if (!Stock.instance.Take(this.priceWhat, this.priceCount, addStat))
		{
			return;
		}
		GameDataModel.MaterialsData material = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(this.outSid);
		// For a Luckybag, outCount of every key in every LuckyBagItems dictionary is added, and
		// the dictionary values are not read. Entries {5:1} and {7:2} with outCount 3 add 3 of 5
		// and 3 of 7.
		if (material != null && material.Type == "Luckybag")
		{
			for (int i = 0; i < material.LuckyBagItems.Count; i++)
			{
				foreach (int outSid in material.LuckyBagItems[i].Keys)
				{
					Stock.instance.Add(outSid, this.outCount);
				}
			}
		}
		else
		{
			Stock.instance.Add(this.outSid, this.outCount);
		}
		this.BuyMaterial();
		// Calls Refresh directly so the top counters animate without waiting for a stock event.
		TopPanelBridge.UIPanel.Refresh();
	}

	public void SpeedUpButton()
	{
		SoundManager.Instance.PlaySingle("Click");
		UnityAds.AdsManager.Instance.ShowAds("rewardedVideo", new UnityAds.AdsManager.CallBackMethod(this.SpeedUpByWatchAd));
	}

	/// <summary>
	/// Speed-up rows never show buy or search. The timer button shows while seconds remain, and the
	/// speed-up button shows at zero or below.
	/// </summary>
	private void UpdateSpeedUpPurchasedItem()
	{
		NGUITools.SetActive(this.speedUpButton, this.leftTimeToSpeedUp <= 0);
		NGUITools.SetActive(this.timerButton, this.leftTimeToSpeedUp > 0);
		NGUITools.SetActive(this.buyButton, false);
		NGUITools.SetActive(this.searchButton, false);
		this.timerLabel.text = TimeConverter.timeToDays(this.leftTimeToSpeedUp);
	}

	/// <summary>
	/// The view is refreshed before the decrement. With 1 second left, a tick shows 1 and drops to
	/// 0; the next tick shows the speed-up button, drops to -1 and unsubscribes.
	/// </summary>
	private void Timer_OnTick()
	{
		this.UpdateSpeedUpPurchasedItem();
		this.leftTimeToSpeedUp--;
		if (this.leftTimeToSpeedUp >= 0)
		{
			return;
		}
		NGUITools.SetActive(this.timerButton, false);
		NGUITools.SetActive(this.speedUpButton, true);
		Timer.OnTick -= this.Timer_OnTick;
	}

	#region AdsCallBack

	/// <summary>
	/// Rewards only on success: it logs the ad, grants outCount of outSid, stores tomorrow's time
	/// as the next availability and restarts the countdown with a single subscription.
	/// </summary>
	private void SpeedUpByWatchAd(bool success)
	{
		if (!success)
		{
			return;
		}
		StatisticsCollector.AddToAdsStatistic(this.outID, this.outCount, AdsActionType.SpeedUp);
		Stock.instance.Add(this.outSid, this.outCount);
		int num = UnixTime.instance.GetTommorowTime();
		PrefsManager.SetObj(PrefsTypes.TomorrowSpeedUpToEnergy, num);
		this.leftTimeToSpeedUp = num - UnixTime.instance.GetNowTime();
		Timer.OnTick -= this.Timer_OnTick;
		Timer.OnTick += this.Timer_OnTick;
		TopPanelBridge.UIPanel.Refresh();
	}

	#endregion

	private void BuyMaterial()
	{
		this.MakeFly();
	}

	/// <summary>
	/// Spawns one item under OverDepthItems at this row's position, scaled 1.6 and tagged with
	/// outSid. xMult is 1 when the item's x is below -100 and -1 otherwise, and is passed to boom
	/// along with 2.5.
	/// </summary>
	private void MakeFly()
	{
		int num = 1;
		Vector3 one = new Vector3(1.6f, 1.6f, 1.6f);
		OverDepthItems.instance.SetActive(true);
		for (int i = 0; i < num; i++)
		{
			GameObject gameObject = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
			gameObject.transform.position = base.transform.position;
			gameObject.transform.localScale = one;
			int xMult = 0;
			if (gameObject.transform.position.x < -100f)
			{
				xMult = 1;
			}
			else
			{
				xMult = -1;
			}
			gameObject.GetComponent<CollectedItem>().sid = this.outSid;
			gameObject.GetComponent<CollectedItem>().achievement = true;
			NGUITools.SetActive(gameObject.GetComponent<CollectedItem>().shine, true);
			CollectedItem component = gameObject.GetComponent<CollectedItem>();
			component.StartCoroutine(component.boom(true, Vector3.zero, 2.5f, xMult));
			OverDepthItems.instance.LastObjectSpawned(gameObject);
		}
	}

	/// <summary>
	/// Clears the window queue, then asks FindUtil to locate outSid.
	/// </summary>
	public void Search()
	{
		SoundManager.Instance.PlaySingle("Click");
		WindowManager.instance.ClearQueue();
		FindUtil.Find(this.outSid, null);
	}

	public UILabel titleLabel;

	public UILabel priceLabel;

	public UILabel countLabel;

	public UILabel buyButtonLabel;

	[SerializeField]
	private UILabel speedUpLabel;

	[SerializeField]
	private UILabel timerLabel;

	public GameObject messageLabelTop;

	public GameObject messageLabelBottom;

	public UI2DSprite sprite;

	public GameObject buyButton;

	public GameObject glowSprite;

	[SerializeField]
	private GameObject searchButton;

	[SerializeField]
	private GameObject speedUpButton;

	[SerializeField]
	private GameObject timerButton;

	public int priceWhat;

	public int priceCount;

	public int outSid;

	public int outCount;

	private int outID;

	private Hashtable windowParams;

	/// <summary>
	/// Seconds until the speed-up is available again; Timer_OnTick decrements it.
	/// </summary>
	private int leftTimeToSpeedUp;

	private int startTime;
}



public class QuestButton : MonoBehaviour
{
	/// <summary>
	/// Only plays the arrow click sound; isArrow, direction and id are plain serialized values.
	/// </summary>
	public void OnClick()
	{
		SoundManager.Instance.PlaySingle("ArrowClick");
	}

	public bool isArrow;

	public int direction;

	public int id;
}
