/*
 * Shows and drives a building's crafting panel, with three states: an empty prompt, a recipe view
 * listing ingredients, and a crafting view. SwitchToRecipe stores the recipe id and calls
 * Initialization, which rebuilds the ingredient rows. It also fills the need and shortfall maps
 * and calls SetOutMaterial, which fills in the output name, sprite and time and sets the Create
 * button's look. Create checks materials and crafting state with the production window, then
 * starts production, signals a shortfall, or switches to the crafting view. Between OnEnable and
 * OnDisable, stock and fed-worker events keep the button sprite and worker label up to date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Others;
using UnityEngine;
using Workers;
using Random = UnityEngine.Random;

public class RecipePanel : MonoBehaviour
{
	[Header("Dependencies")]
	public GameObject finishedItemObject;
	public FinishedItem finishedItem;
	public UISprite outlineSprite;
	public TweenPosition tweenPos;
	public SharpScroll sharpScroll;
	public CWScrollView scrollView;
	public Collider panelCollider;
	public GameObject switchButton;
	public UICenterOnChild center;
	public UIGrid grid;
	public GameObject workerPanel;

	/// <summary>
	/// Every sid the current recipe requires, mapped to its amount, including a Worker entry or a
	/// Silver entry that has no grid row.
	/// </summary>
	private Dictionary<int, int> need;
	/// <summary>
	/// For each ingredient the stock lacks, how many more are needed; for example, requiring 5 with
	/// 2 in stock stores 3.
	/// </summary>
	private Dictionary<int, int> needBuyMat;
	private GameDataModel.CraftingData recipeData;
	private ProductionWindow prodWindow;
	private int needWorkers;

	[Header("CraftingPanel")]
	public UILabel craftName;
	public UI2DSprite craftSprite;
	public UI2DSprite craftingPanelMainSprite;
	public UILabel craftTime;
	public UILabel productLabelButton;

	public UILabel emptyLabel;
	public UILabel workerNeedLabel;
	public UILabel workerCountLabel;
	public UIButton craftButton;
	public UISprite craftButtonBackground;
	public UILabel takeButtonLabel;
	
	/// <summary>
	/// Ingredient rows spawned by the last Initialization, destroyed when the next recipe is shown.
	/// </summary>
	private List<GameObject> objectsToClear;

	private int fId;
	private int outSid;
	private int lastSid;

	public GameObject emptyPanel;
	public GameObject recipePanel;
	public GameObject craftingPanel;

	/// <summary>
	/// Raised by Create when the button is pressed while the recipe's materials are not all
	/// available.
	/// </summary>
	public static event System.Action OnCraftClickButton;

	void Start()
	{
		// Initialization reads this list, so Start must run before the first SwitchToRecipe.
		objectsToClear = new List<GameObject>();

		SetLocales();
		
		scrollView.ResetPosition();
		scrollView.GetComponent<UIPanel>().clipOffset = Vector2.zero;
		scrollView.transform.localPosition = Vector3.zero;

		// Scroll setup is delayed half a second, and it resets the scroll view again once the main
		// sprite has been assigned.
		InvokeProxy.Invoke(this, InitSharpScroll, 0.5f);
	}

	private void InitSharpScroll()
	{
		if (sharpScroll == null)
		{
			return;
		}
		
		sharpScroll.InitializeScroll();
		sharpScroll.UpdatePagesForRecipe();
		sharpScroll.SetToDefault(-1);
		
		if (craftingPanelMainSprite.sprite2D == null)
		{
			return;
		}
		
		scrollView.ResetPosition();
		scrollView.GetComponent<UIPanel>().clipOffset = Vector2.zero;
		scrollView.transform.localPosition = Vector3.zero;
	}

	private void SetLocales()
	{
		emptyLabel.text = Lang.localeDictionary["flash:1494577752582"]; // Choose product!
		productLabelButton.text = Lang.localeDictionary["flash:1382952380036"]; // Create
		workerNeedLabel.text = Lang.localeDictionary["flash:1494577834501"]; // Workers required:
		takeButtonLabel.text = Lang.localeDictionary["flash:1480443546989"]; // Take
	}

	public void SwitchToEmpty(string emptyText = "")
	{
		// An empty argument restores the default prompt in white; any other text is shown in red
		// with a shrinking punch, as for the level lock in Initialization.
		if (String.IsNullOrEmpty(emptyText))
		{
			emptyLabel.text = Lang.localeDictionary["flash:1494577752582"]; // Choose product!
			emptyLabel.color = Color.white;
		}
		else
		{
			iTween.PunchScale(emptyLabel.gameObject, iTween.Hash("x", -0.2f, "y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
			emptyLabel.text = emptyText;
			emptyLabel.color = Color.red;
		}
		
		NGUITools.SetActive(recipePanel, false);
		NGUITools.SetActive(emptyPanel, true);
		NGUITools.SetActive(craftingPanel, false);
		NGUITools.SetActive(workerPanel, false);
		NGUITools.SetActive(finishedItemObject, false);
	}
    
	public void SwitchToRecipe(int fId)
	{
		// The panel collider stays enabled only while the picked building's state is Product.
		if (RaycastThrow.Instance.pickedUnit.GetComponent<Building>().unitState == Unit.UnitState.Product)
		{
			panelCollider.enabled = true;
		}
		else
		{
			panelCollider.enabled = false;
		}
		
		// Replays the board tween only when the recipe panel is already centred, since otherwise
		// centring on it is already a visible move.
		if (center.centeredObject == recipePanel)
		{
			MoveRecipeBoardDownUp();
		}

		NGUITools.SetActive(recipePanel, true);
		NGUITools.SetActive(emptyPanel, false);
		NGUITools.SetActive(craftingPanel, true);
		NGUITools.SetActive(workerPanel, false);
		NGUITools.SetActive(finishedItemObject, false);

		ScrollToRecipe();
        
		this.fId = fId;
        
		Initialization();
	}

	
	private void Initialization()
	{
		if (objectsToClear.Count > 0)
		{
			foreach (var obj in objectsToClear)
			{
				Destroy(obj);
			}

			objectsToClear.Clear();
		}
		
		recipeData = GameData.GetModel<GameDataModel.CraftingDataModels>().GetCrafting(fId);

		// A recipe above the player's level shows the locked message in the empty state and builds
		// no rows.
		if (User.instance.userLevel < recipeData.Level)
		{
			SwitchToEmpty(Lang.localeDictionary["flash:1507650987593"]);
			return;
		}

		need = new Dictionary<int, int>();
		needBuyMat = new Dictionary<int, int>();
		
		// Collecting ingredients sid's
		var allIngred = recipeData.Items.Keys.ToList();
		// Counts only ingredients that get a grid row; a Worker or Silver key takes one off.
		int ingredientsCounter = allIngred.Count;
		
		// Starts as the last key; once a Worker or Silver key is present among several keys it becomes the
		// second-to-last key, so the plus icon after the last shown ingredient stays hidden. With
		// keys {A, B, Worker}, lastSid ends up as B.
		int lastSid = allIngred[allIngred.Count - 1];
		// Counts every key, Worker and Silver included, and is used both for row names and for the
		// cell width.
		int ingridCounter = 0;
		
		foreach (var sid in allIngred)
		{
			ingridCounter++;

			var material = recipeData.Items[sid];

			// Since && binds tighter than ||, a Worker key always takes this branch, while a
			// Silver key takes it only when the recipe has more than one key. In either case its
			// amount becomes needWorkers.
			if (sid == (int) NonUiResource.MaterialSid.Worker || sid == (int) NonUiResource.MaterialSid.Silver && allIngred.Count > 1)
			{
				needWorkers = material;
				ingredientsCounter--;
				
				NGUITools.SetActive(workerPanel, true);
				UpdateWorkerLabel(WorkersController.instance.GetFedWorkers().Count);
				need.Add(sid, material);
				
				continue;
			}

			var item = NGUITools.AddChild(grid.gameObject, PrefabsManager.instance.recipeItem);
			item.name = ingridCounter.ToString();
			objectsToClear.Add(item);
			
			var recipeItem = item.GetComponent<RecipeItem>();
			var materialsData = GameData.GetModel<GameDataModel.MaterialsDataModel>();
			// The material's unit price passed to the row is the value of the first entry its
			// Price collection enumerates.
			var price = materialsData.GetMaterial(sid).Price.GetEnumerator();
			price.MoveNext();
			var value = price.Current.Value;
			recipeItem.Initialization(sid, material, value);

			if (allIngred.Count > 1 && (allIngred.Contains((int) NonUiResource.MaterialSid.Worker) ||
			    allIngred.Contains((int) NonUiResource.MaterialSid.Silver)))
			{
				lastSid = allIngred[allIngred.Count - 2];
			}
			
			// Shows the plus between ingredients; it is hidden on the row whose sid is lastSid.
			NGUITools.SetActive(recipeItem.plus, sid != lastSid);

			// Hide plus icon in case of single ingredient
			if (ingredientsCounter == 1)
			{
				NGUITools.SetActive(recipeItem.plus, false);
			}
			
			// When stock covers the amount, the row's buy button is hidden; otherwise the
			// shortfall is recorded.
			if (Stock.instance.CheckMaterial(sid, material))
			{
				NGUITools.SetActive(recipeItem.buyButton, false);
			}
			else
			{
				needBuyMat.Add(sid, material - Stock.instance.GetMaterialCount(sid));
			}
			
			if (RaycastThrow.Instance.pickedUnit.GetComponent<Building>().unitState == Unit.UnitState.Product)
			{
			}
			
			need.Add(sid, material);
		}

		// Three or fewer keys give 170-wide cells and four or more give 155; for {A, B, C,
		// Worker}, the count of 4 picks 155.
		SetSellWidthInGrid(ingridCounter);
		SetOutMaterial();

		StartCoroutine(GridReposition());
	}

	private void SetSellWidthInGrid(int itemsCount)
	{
		if (itemsCount < 4)
		{
			grid.cellWidth = 170;
		}
		else
		{
			grid.cellWidth = 155;
		}
	}

	public IEnumerator GridReposition()
	{
		// Destroy takes effect only at the end of the frame, so repositioning right away would
		// still lay out the old rows.
		yield return new WaitForEndOfFrame();
		grid.GetComponent<UIGrid>().Reposition();
	}

	private void UpdateWorkerLabel(int workersCount)
	{
		// Always shows the required count; the colour turns red when the fed workers passed in are
		// fewer than that.
		workerCountLabel.text = needWorkers.ToString();

		if (workersCount < needWorkers)
		{
			workerCountLabel.color = new Color32(255, 0, 0, 255);
		}
		else
		{
			workerCountLabel.color = new Color32(105, 41, 6, 255);
		}

	}

	private void SetOutMaterial()
	{
		outSid = recipeData.Out;

		craftName.text = Lang.GetTitle(outSid);
		
		craftSprite.sprite2D = SpriteManager.instance.GetSprite(outSid);
		SpriteManager.MakeSpritePerfect(craftSprite, 70, 70);

		// A time over 60 seconds is split: 150 gives 2 and 30, shown as two values each with its
		// locale suffix, and 120 shows only 2. A time of exactly 60 falls to the else branch and
		// shows 60 with the seconds suffix.
		if (recipeData.Time > 60)
		{
			int minutes = recipeData.Time / 60;
			int seconds = recipeData.Time - minutes * 60;
			if (seconds == 0)
				craftTime.text = (recipeData.Time / 60) + Lang.localeDictionary["flash:1382952379729"];
			else
				craftTime.text = minutes + Lang.localeDictionary["flash:1382952379729"] + " " + seconds + Lang.localeDictionary["flash:1382952379730"];
		}
		else
			craftTime.text = recipeData.Time + Lang.localeDictionary["flash:1382952379730"];

		CheckButtonState();
	}

	private void CheckButtonState()
	{
		// The button is yellow only when materials suffice and nothing is crafting; this also runs
		// on every stock update.
		if (prodWindow.CheckEnoughMaterial(fId) && !prodWindow.IsCraft)
		{
			craftButton.normalSprite = "YellowMainBttnSmall";
			craftButtonBackground.spriteName = "YellowMainBttnSmall";
		}
		else
		{
			craftButton.normalSprite = "GrayBttnSmall";
			craftButtonBackground.spriteName = "GrayBttnSmall";
		}
	}
	public void Create()
	{
		// Craft and normal ingredients
		if (prodWindow.CheckEnoughMaterial(fId) && !prodWindow.IsCraft)
		{
			SoundManager.Instance.PlaySingle("Click");
			
			NGUITools.SetActive(prodWindow.glowSpeedUpButton, false);
			finishedItem.Initialization(outSid);
        
			prodWindow.Product(fId);
		}
		// No ingredients
		else if (!prodWindow.CheckEnoughMaterial(fId) && !prodWindow.IsCraft ||
		         !prodWindow.CheckEnoughMaterial(fId) && prodWindow.IsCraft)
		{
			if (OnCraftClickButton != null)
			{
				OnCraftClickButton();
			}
				
			// Highlight workers requirement
			if (WorkersController.instance.GetFedWorkers().Count < this.needWorkers)
			{
				iTween.PunchScale(outlineSprite.gameObject, iTween.Hash("x", 1.1f, "y", 1.1f, "time", 0.55f, "easetype", iTween.EaseType.easeOutElastic));
			}
		}
		else if (prodWindow.CheckEnoughMaterial(fId) && prodWindow.IsCraft)
		{
			SwitchToCraft(fId);
			
			NGUITools.SetActive(prodWindow.glowSpeedUpButton, true);
		}
	}

	public void OpenWorkerPurchaseWindow()
	{
		FindUtil.Find(264);
	}
	
	public void SwitchToCraft(int fId)
	{
		this.fId = fId;
		
		// The output sid comes from the finished-item component, not from the recipe data.
		outSid = finishedItem.GetOutSid();
		finishedItem.RefreshFinishedItem(outSid);
		

		NGUITools.SetActive(recipePanel, true);
		NGUITools.SetActive(emptyPanel, false);
		NGUITools.SetActive(craftingPanel, true);
		NGUITools.SetActive(workerPanel, false);
		NGUITools.SetActive(finishedItemObject, false);
        
		StartCoroutine(ScrollToCraft());
	}
	
	public void SwitchToFinishedItem()
	{
		NGUITools.SetActive(finishedItemObject, true);

		NGUITools.SetActive(recipePanel, false);
		NGUITools.SetActive(craftingPanel, false);
		NGUITools.SetActive(emptyPanel, false);
		NGUITools.SetActive(switchButton, false);
	}

	public void UpdateRecipeView()
	{
		if (center.centeredObject == craftingPanel)
		{
			NGUITools.SetActive(switchButton, false);
		}
	}

	//Scroll to Recipe Window
	private void ScrollToRecipe()
	{
		center.CenterOn(recipePanel.transform);
	}
	
	//Scroll to Crafting Window
	private IEnumerator ScrollToCraft()
	{
		// A short delay before centring on the crafting panel; the switch button is then hidden.
		yield return new WaitForSeconds(0.05f);
		center.CenterOn(craftingPanel.transform);
		EnableDisableSwitchButton(false);
	}
	
	//Set Active Switch Button
	public void EnableDisableSwitchButton(bool enable)
	{
		NGUITools.SetActive(switchButton, enable);
	}

	private void MoveRecipeBoardDownUp()
	{
		tweenPos.ResetToBeginning();
		tweenPos.PlayForward();
	}
	
	private void OnEnable()
	{
		// The production window is looked up on each enable, and CheckButtonState and Create
		// depend on it.
		prodWindow = WindowManager.instance.GetWindow(WindowUtility.productionWindow) as ProductionWindow;
		Stock.OnStockUpdate += CheckButtonState;
		// The same method and event are unsubscribed in OnDisable, so handlers don't pile up
		// across enable cycles.
		WorkersController.instance.SafeSubscribe(Workers.EventType.OnFedWorkersCountChange, (Action<int>)UpdateWorkerLabel);
	}

	private void OnDisable()
	{
		Stock.OnStockUpdate -= CheckButtonState;
		WorkersController.instance.SafeUnsubscribe(Workers.EventType.OnFedWorkersCountChange, (Action<int>)UpdateWorkerLabel);
	}
}
