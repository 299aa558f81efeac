/*
 * Window that shows the materials a storage entry requires and spends them to fly to that
 * territory. Initialization reads the entry's require list, or charge when require is absent, and
 * creates a ConstructionItem per material marked ready or not. It then sizes the background and
 * grid and subscribes CheckButtonState to stock updates. The fly button is yellow and active only
 * while Stock.CheckMaterial accepts the need table. Click then takes the materials, closes this
 * window and the travel window, starts the travel and queues the loading window. CloseWindow drops
 * the subscription and clears the items.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class TreasureFlightWindow : Window 
{
    /// <summary>
    /// Raised when the greyed fly button is clicked.
    /// </summary>
    public static event System.Action InactiveButtonClick;   

    public GameObject constructionItem;
   
    public UILabel titleLabel;    
    public UILabel descriptionLabel;    
    public GameObject[] travelWindowParticles;
    public GameObject flyButton;
    public UILabel flyButtonLabel;
    public UISprite flyButtonSprite;
    public UISprite backSprite;
    public UIScrollView scroll;

    Dictionary<int, int> stock;
    Dictionary<int, int> need;
    private int itemsCount;
    private LitJson.JsonData data;
    private int sid;
    private bool enoughToOpen;
    private bool upgradeBttnActive;

	public void Initialization (int sid) {
        // Particles are hidden while this window is open and turned back on in CloseWindow.
        foreach (GameObject obj in travelWindowParticles)
        {
            NGUITools.SetActive(obj, false);
        }
        
        flyButtonLabel.text = Lang.localeDictionary["flash:1382952380219"];        
        this.sid = sid;
        data = GameData.instance.jsonData["storage"][sid.ToString()];
        enoughToOpen = true;

        var x = MiniJSON.Json.Deserialize(data.ToJson()) as Dictionary<string, object>;
        titleLabel.text = (string)x["title"];
        descriptionLabel.text = (string)x["description"];

        stock = Stock.instance.GetStock(false);
		need = new Dictionary<int, int>();

		if (data.Keys.Contains("require"))
		{
			data = data ["require"];
		}
		else
		{
			data = data ["charge"];
		}

		var keys = data.Keys;
		itemsCount = 0;
		foreach (string key in keys)
		{
            int code = int.Parse(key);
			// The count is read by position in data, in step with the key order of the loop.
			int count = int.Parse(data [itemsCount].ToString());

            bool ready = false;
			if (stock.ContainsKey(code)) {
				// A material is ready only if stock holds at least the required amount; codes
				// missing from stock are not ready.
				if (stock[code]>=count) {
					ready = true;
				}
			}

			need.Add(code, count);

			var item = constructionItem;
			
			item = NGUITools.AddChild(grid, item);
			
			item.GetComponent<ConstructionItem>().Initialization(code, count, ready,0);
			
            objectsToClear.Add(item);
            itemsCount++;
		}

        // Background width by item count: one or two items give 534, three give 700 and more than
        // three give 875; zero leaves the size unchanged.
        switch (itemsCount)
        {
            case 1: backSprite.SetDimensions(534, 366); break;
            case 2: backSprite.SetDimensions(534, 366); break;
            case 3: backSprite.SetDimensions(700, 366); break;
        }

        if (itemsCount > 3)
            backSprite.SetDimensions(875, 366);

        StartCoroutine(GridRepos());
        CheckButtonState();
        Stock.OnStockUpdate += CheckButtonState;
	}

  

   

    public void CheckButtonState()
    {
        enoughToOpen = Stock.instance.CheckMaterial(need);  
        if (enoughToOpen)
        {
            flyButtonSprite.spriteName = "YellowButton";
            flyButton.GetComponent<UIButton>().normalSprite = "YellowButton";
            upgradeBttnActive = true;
        }
        else
        {
            flyButtonSprite.spriteName = "GreyButtonSoft";
            flyButton.GetComponent<UIButton>().normalSprite = "GreyButtonSoft";
            upgradeBttnActive = false;
        }
    }

	public override void Click () {
        if (upgradeBttnActive)
        {
            SoundManager.Instance.PlaySingle("Click");

            // Checked again at click time, since stock may have changed after the last update.
            enoughToOpen = Stock.instance.CheckMaterial(need);

            if (enoughToOpen)
            {
                Stock.instance.TakeAll(need, null);

                CloseWindow();

                WindowManager.instance.GetWindow(WindowUtility.travelWindow).CloseWindow();

                TravelManager.instance.LoadTerritory(sid.ToString(), TravelType.ToOwnIsland);
                WindowManager.instance.RemoveWindowFromQueue(WindowManager.instance.windowsInstances[WindowUtility.travelWindow].WindowId);
                var contentParams = new Hashtable();
                contentParams.Add("islandId", sid.ToString());
                WindowManager.instance.AddWindowToQueue(WindowUtility.travelLoadWindow, WindowPriority.Normal, contentParams);
            }
            else
            {
                Debug.LogWarning(" Нет материалов ");
            }
        }
        else
        {
            InactiveButtonClick.Invoke();
        }


	}

    private IEnumerator GridRepos()
    {
        // Waits a frame between steps so the new grid children exist before repositioning, and the
        // panel's x offset is zeroed only after layout.
        yield return new WaitForEndOfFrame();
        scroll.ResetPosition();
        grid.GetComponent<UIGrid>().Reposition();
        grid.GetComponent<UIGrid>().repositionNow = true;
        yield return new WaitForEndOfFrame();
        var scrollViewPanel = grid.GetComponentInParent<UIPanel>();
        Vector3 temp = scrollViewPanel.transform.localPosition;
        temp.x = 0;
        scrollViewPanel.transform.localPosition = temp;
        Vector2 tempOffset = scrollViewPanel.clipOffset;
        tempOffset.x = 0;
        scrollViewPanel.clipOffset = tempOffset;
        yield return new WaitForEndOfFrame();
        // Scrolling is enabled only above three items, the same threshold as the widest
        // background.
        if (itemsCount > 3)
        {
            scroll.enabled = true;
        }
        else
        {
            scroll.enabled = false;
        }
    }

	public override void OpenWindow(int id, System.Collections.Hashtable contentParams) {
		base.OpenWindow(id);			
		
		var sid = (int)contentParams["sid"];
		
		Initialization(sid);
		
		iTween.ScaleFrom(gameObject,iTween.Hash("scale",Vector3.zero ,"time",.5f));
	}

	public override void CloseWindow(bool CascadeClose = false) {
		base.CloseWindow(CascadeClose);
         // Pairs with the subscription made in Initialization, so a closed window stops reacting
         // to stock updates.
         Stock.OnStockUpdate -= CheckButtonState;
		ClearObjects();

        // Restores full scale if the opening ScaleFrom was interrupted.
        if (transform.localScale.x < 1)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }

        foreach (GameObject obj in travelWindowParticles)
        {
            NGUITools.SetActive(obj, true);
        }
	}
}
