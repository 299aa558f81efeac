/*
 * Shows one player's trade order of up to three item slots: photo, level, and for each slot the
 * item sprite, price and held/required stock, with a sell button or a bought/empty label.
 * Initialization resets every slot, reads the order JSON and subscribes RefreshItem to stock
 * updates; OnDisable unsubscribes it. RefreshItem then only updates the counts and button states.
 * Start begins the photo download. SellItem shows a wait window, and Sold applies a sale answer to
 * the stock and the slot, then closes that window.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class TradeshopOrderItem : MonoBehaviour {

    private string aka;
    private string photoLink;
    private string userId;
    private int userLevel;

    public UITexture photo;
    public UILabel levelLabel;
    public GameObject[] sellButton;
    public GameObject[] itemObject;
    public UI2DSprite[] itemsSprite;
    public UILabel[] countLabel;
    public UILabel[] costLabel;
    public UILabel[] buyedLabel;
    public UILabel[] emptyLabel;
    private JsonData orderData;
	
	private int[] sid = new int[3];
	private int[] count = new int[3];
	private int[] cost = new int[3];
	
	public void Initialization(string userId, JsonData orderData)
	{
        // Starts from a known state: every slot hidden with its bought label shown, so sold slots
        // keep the bought label and unsold ones switch it off below.
        DisableItem();
       
        Stock.OnStockUpdate += this.RefreshItem;
		this.orderData = orderData;
        foreach (var label in buyedLabel)
        {
            label.text = Lang.localeDictionary["flash:1396612413334"];
        }
        foreach (var label in emptyLabel)
        {
            label.text = Lang.localeDictionary["flash:1407829337190"];
        }

        this.userId = userId;

		photoLink = orderData["photo"].ToString();
		if (photoLink == string.Empty)
        {
			UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON);
        }
        
        userLevel = int.Parse(orderData["level"].ToString());
        aka = orderData["aka"].ToString();
        if (aka == string.Empty || aka == string.Empty)
		    aka = "Player";

        // The click tip is anchored to the object three levels above this one, so the item must
        // sit at least that deep in the hierarchy.
        this.photo.GetComponent<ClickTipOnCollider>().InitializationPhoto(gameObject.transform.parent.parent.parent.gameObject, aka);
        
        levelLabel.text = userLevel.ToString();
		sid[0] = 99;
		// The sid, count and cost arrays hold three entries, and the UI arrays must have a slot
		// for each item, so the order may list at most three items.
		for(var i=0; i<orderData["items"].Count; i++)
		{
            if (orderData["items"][i] == null)
            {
                NGUITools.SetActive(emptyLabel[i].gameObject, true);
            }
            else
            {
				sid[i] = int.Parse(orderData["items"][i]["sid"].ToString());
				count[i] = int.Parse(orderData["items"][i]["count"].ToString());
				cost[i] = int.Parse(orderData["items"][i]["cost"].ToString());
				
				// A nonzero "sold" value marks the slot as already sold; the sell button is
				// activated only for unsold slots.
				var isSold = int.Parse(orderData["items"][i]["sold"].ToString()) == 0 ? false : true;
				NGUITools.SetActive(this.buyedLabel[i].gameObject, false);
				
				NGUITools.SetActive(this.itemObject[i], true);
				if(!isSold)
				{
					NGUITools.SetActive(this.sellButton[i], true);
					
					this.sellButton[i].GetComponentInChildren<UILabel>().text = Lang.localeDictionary["flash:1382952380277"];
				}
				
				this.itemsSprite[i].sprite2D = SpriteManager.instance.GetSprite(sid[i]);
                SpriteManager.MakeSpritePerfect(itemsSprite[i],80,80);
				
				this.costLabel[i].text = cost[i].ToString();
				
				var stock = Stock.instance.GetMaterialCount(sid[i]);
				this.countLabel[i].text = stock.ToString()+"/"+count[i].ToString();
				
				// activeInHierarchy is true only when the button and all its parents are active.
				// Example: stock 3 and count 5 show "3/5" with a grey button whose collider is
				// disabled, so it cannot be clicked.
				if(this.sellButton[i].activeInHierarchy)
				{
					if(stock<count[i])
					{
						this.sellButton[i].GetComponentInChildren<UISprite>().spriteName = "GreyBttnSmal";
						this.sellButton[i].GetComponent<UIButton>().normalSprite = "GreyBttnSmal";
						this.sellButton[i].GetComponent<Collider>().enabled = false;
					}
					else
					{
						this.sellButton[i].GetComponentInChildren<UISprite>().spriteName = "YellowBttnSlicedSm";
						this.sellButton[i].GetComponent<UIButton>().normalSprite = "YellowBttnSlicedSm";
						this.sellButton[i].GetComponent<Collider>().enabled = true;
					}
				}

                // Falls back to the bought label when no sell button is showing and the slot is
                // not marked empty.
                if (!this.sellButton[i].activeInHierarchy)
                {
                    if (!emptyLabel[i].gameObject.activeInHierarchy)
                    {
                        NGUITools.SetActive(this.buyedLabel[i].gameObject, true);
                    }
                }
            }
		}
	}

    private void CreateErrorWindow()
    {
        string title = Lang.localeDictionary["flash:1382952379744"];
        string message = Lang.localeDictionary["flash:1416840433180"];
        // The hold window shows the sprite of the currently picked unit when it has a Unit
        // component; otherwise sid stays 0.
        GameObject go = RaycastThrow.Instance.pickedUnit.gameObject;
        int sid = 0;

        if (go != null && go.GetComponent<Unit>() != null)
            sid = go.GetComponent<Unit>().sid;
       
        var buttons = new ButtonHoldWindow[1];
        buttons[0] = new ButtonHoldWindow(Lang.localeDictionary["flash:1382952380242"],SimpleArgs.button.OK);
        Hashtable args = new Hashtable();
        args.Add("title", title);
        args.Add("message", message);
        args.Add("buttons", buttons);
        args.Add("spriteID", sid);

        WindowManager.instance.AddWindowToQueue(WindowUtility.holdWindow, WindowPriority.Normal, args);
    }

	private void HoldWindow_CloseSimpleEvent(object sender, SimpleArgs e)
	{
	}

	private void DisableItem()
	{
        // Loops by itemObject.Length, so sellButton, buyedLabel and emptyLabel must be at least as
        // long.
        for (int i=0; i<itemObject.Length; i++)
		{
			NGUITools.SetActive(this.sellButton[i].gameObject, false);
			NGUITools.SetActive(this.itemObject[i].gameObject, false);
            NGUITools.SetActive(this.buyedLabel[i].gameObject, true);
            NGUITools.SetActive(this.emptyLabel[i].gameObject, false);
		}
	}
	
	/// <summary>
	/// Runs on every stock update. It re-reads the same order data, but it never activates or
	/// deactivates sell buttons, so a slot's sold state is fixed by Initialization or Sold.
	/// </summary>
	public void RefreshItem()
	{
		
		for(var i=0; i<orderData["items"].Count; i++)
		{	
            if(orderData["items"][i] == null)
            {
                NGUITools.SetActive(emptyLabel[i].gameObject, true);
            }
            else
            {
                this.sid[i] = int.Parse(orderData["items"][i]["sid"].ToString());
                this.count[i] = int.Parse(orderData["items"][i]["count"].ToString());
                this.cost[i] = int.Parse(orderData["items"][i]["cost"].ToString());
				
                int stock = Stock.instance.GetMaterialCount(this.sid[i]);
                this.countLabel[i].text = stock.ToString() + "/" + count[i].ToString();
				
                if (this.sellButton[i].activeInHierarchy)
                {
                    if (stock < count[i])
                    {
                        this.sellButton[i].GetComponentInChildren<UISprite>().spriteName = "GreyBttnSmal";
                        this.sellButton[i].GetComponent<UIButton>().normalSprite = "GreyBttnSmal";
                        this.sellButton[i].GetComponent<Collider>().enabled = false;
                    }
                    else
                    {
                        this.sellButton[i].GetComponentInChildren<UISprite>().spriteName = "YellowBttnSlicedSm";
                        this.sellButton[i].GetComponent<UIButton>().normalSprite = "YellowBttnSlicedSm";
                        this.sellButton[i].GetComponent<Collider>().enabled = true;
                    }
                }
                else
                {
                    if (!emptyLabel[i].gameObject.activeInHierarchy)
                    {
                        NGUITools.SetActive(this.buyedLabel[i].gameObject, true);
                    }
                }
            }
		}
	}
	
	public void SellItem(GameObject go) 
	{
        WindowManager.instance.AddWindowToQueue(WindowUtility.waitToLoadWindow, WindowPriority.OverOtherWindows, null);
        SoundManager.Instance.PlaySingle("Click");

		// Button names are the 1-based slot numbers, so a button named "2" maps to slot 1; a
		// non-numeric name makes int.Parse throw.
		int number = int.Parse(go.name) - 1;
	}
	
	private void Sold(string answerString, int number)
	{
		// Expects an answer of the form data.slot with sid and count; the item count is taken from
		// stock, then the slot's price is added.
		var j = JsonMapper.ToObject(answerString);
		j = j["data"]["slot"];
		int sid = int.Parse(j["sid"].ToString());
		int count = int.Parse(j["count"].ToString());
		int sid2 = this.cost[number];
		
		Stock.instance.Take(sid, count);
		// Adds to material 2, using the slot's sale price as the amount.
		Stock.instance.Add(2, sid2);
		
		// Hiding the sell button makes later RefreshItem calls take the bought-label branch for
		// this slot.
		NGUITools.SetActive(this.sellButton[number], false);
		NGUITools.SetActive(this.buyedLabel[number].gameObject, true);

        WaitToLoadWindow.instance.CloseWindow(false);
	}
	
	void Start()
	{
		StartCoroutine(WaitLoad());
	}

    void OnDisable()
    {
        Stock.OnStockUpdate -= this.RefreshItem;
    }
	
	private IEnumerator WaitLoad()
	{
        // Shows the downloading icon while the request runs. A failed request falls back to the
        // default icon; on success the downloaded texture replaces it.
        UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DOWNLOADING);
		
		var loadPhoto = new WWW(photoLink);
		yield return loadPhoto;
		if (string.IsNullOrEmpty(loadPhoto.error))
		{
			photo.mainTexture = loadPhoto.texture;
		}
        else
        {
            UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON);
        }
	}
}
