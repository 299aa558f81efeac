/*
 * Drives one order card on screen. Assigning OrderVO stores the data and redraws the card for its
 * state: everything is hidden first, then the sprites and labels that state uses are switched on.
 * While enabled, the card listens to Timer.OnTick. In the Reload state it counts the remaining
 * reload time down on its timer label, then raises RequestNewOrderVO so a listener can supply a
 * new order. Clicks go to OnClickAction listeners with the card itself as argument, and
 * StartFallAnim and StartAppearAnim switch on the backing animators.
 */
using System;
using GameDataModel;
using UnityEngine;
using Random = UnityEngine.Random;

public class OrderItem : MonoBehaviour
{
	public delegate void clickDelegate( OrderItem item );

	public static event clickDelegate OnClickAction;

	public UISprite pinSprite;

	public UISprite pinShadowSprite;

	public UISprite wholeBacking;

	public UISprite tornBacking;

	public UISprite tornBacking2;

	public GameObject coinsObject;

	public GameObject expObject;

	public UILabel coinsCountLabel;

	public UILabel expCountLabel;

	public UISprite checkmarkIcon;

	public UISprite timerIcon;

	public UILabel timerLabel;

	private int _crafted;

	private int _leftTime;

	private bool isPressed;

	private OrderItemVO orderVO;

	/// <summary>
	/// Setting this property redraws the card at once, so assign a filled-in OrderVO; later changes
	/// to its fields are not shown until updateItemToState or Initialization runs again.
	/// </summary>
	public OrderItemVO OrderVO
	{
		get
		{
			return this.orderVO;
		}
		set
		{
			this.orderVO = value;
			Initialization(this.orderVO);
		}
	}

    public int LeftTime
    {
	    get { return _leftTime; }
    }
    
    public delegate void requestOrderVODelegate(OrderItem item);
    public static event requestOrderVODelegate RequestNewOrderVO;

    public void Initialization(OrderItemVO orderVO)
    {
		this.orderVO = orderVO;

		updateItemToState();

		SetLocales();
	}

    public void updateItemToState()
    {
	    // Each state branch starts with DisableAll, so only what that state enables stays visible;
	    // a state value outside the five constants leaves the current view unchanged.
	    switch (OrderVO.state)
	    {
		    case OrderItemVO.Reload:
			    UpdateStateToReload();

			    break;

		    case OrderItemVO.Ready:
			    UpdateStateToReady();

			    break;

		    case OrderItemVO.InProgress:
			    UpdateStateToInProgress();

			    break;

		    case OrderItemVO.Closed:
			    DisableAll();

			    break;

		    case OrderItemVO.WaitingInitialization:
			    UpdateToWaitingInitialization();

			    break;
	    }
	    // isOpen is checked after the switch, so a slot that is not open ends up blank whatever
	    // its state.
	    if (!orderVO.isOpen) {
		    DisableAll();
		}
    }

	private void UpdateToWaitingInitialization(){
		DisableAll ();
		pinSprite.enabled = true;
		pinShadowSprite.enabled = true;
		tornBacking.enabled = true;
	}

	private void UpdateViewToClose(){
		DisableAll ();
		wholeBacking.enabled = true;
		wholeBacking.color = Colors.HexToColor( "FFFFFF8F" );
	}
    
    private void UpdateStateToReload()
	{
		// _leftTime is the difference between reloadCompleteTime and the current Unix time: with
		// reloadCompleteTime 1000 and now 940 it is 60. A completion time already past gives a
		// negative value, so the next tick goes straight to the request branch.
		_crafted = OrderVO.reloadCompleteTime;
		_leftTime = OrderVO.reloadCompleteTime - UnixTime.instance.GetNowTime();
		DisableAll();
		pinSprite.enabled = true;
		pinShadowSprite.enabled = true;
		tornBacking.enabled = true;
		timerIcon.enabled = true;
		timerLabel.enabled = true;
	}

    private void Tick()
    {
	    // The label shows the value before the decrement, so from 60 it reads 60, 59 down to 1
	    // over sixty ticks. Once the count is zero, the event is raised on every tick for as long
	    // as the state stays Reload.
	    if (LeftTime > 0)
	    {
		    timerLabel.text = TimeConverter.timeToCuts(LeftTime);
		    _leftTime--;
	    }
	    else
	    {
		    if (OrderVO != null)
		    {
			    if (OrderVO.state == OrderItemVO.Reload)
			    {
				    if (RequestNewOrderVO != null)
				    {
					    RequestNewOrderVO(this);
				    }
			    }
		    }
	    }
    }
    
	/// <summary>
	/// Ready and InProgress show the same backing, pin and rewards; only Ready adds the checkmark.
	/// </summary>
	private void UpdateStateToReady()
	{
		DisableAll();
		coinsObject.SetActive(true);
		expObject.SetActive(true);
		
		wholeBacking.enabled = true;
		checkmarkIcon.enabled = true;
		
		coinsCountLabel.enabled = true;
		expCountLabel.enabled = true;
		pinSprite.enabled = true;
		pinShadowSprite.enabled = true;

		coinsCountLabel.text = OrderVO.coinsReward.ToString();
		expCountLabel.text = OrderVO.expReward.ToString();
	}

	private void UpdateStateToInProgress()
	{
		DisableAll();
		coinsObject.SetActive(true);
		expObject.SetActive(true);

		wholeBacking.enabled = true;
		coinsCountLabel.enabled = true;
		expCountLabel.enabled = true;
		pinSprite.enabled = true;
		pinShadowSprite.enabled = true;

		coinsCountLabel.text = OrderVO.coinsReward.ToString();
		expCountLabel.text = OrderVO.expReward.ToString();
	}

	private void DisableAll()
	{
		// Colours are reset to white here, so a tint set on a backing does not carry over into the
		// next state.
		wholeBacking.color = Color.white;
		tornBacking.color = Color.white;
		coinsObject.SetActive(false);
		expObject.SetActive(false);
		
		pinSprite.enabled = false;
		pinShadowSprite.enabled = false;
		wholeBacking.enabled = false;
		tornBacking.enabled = false;
		coinsCountLabel.enabled = false;
		expCountLabel.enabled = false;
		tornBacking2.enabled = false;
		checkmarkIcon.enabled = false;
		timerIcon.enabled = false;
		timerLabel.enabled = false;
	}

	private void SetLocales()
	{
	}

	public void OnClick()
	{
		if (OnClickAction != null)
		{
			OnClickAction(this);
		}
	}

	private void MakeItemOutline(){
	}

	private void OnDestroy()
	{
		Timer.OnTick -= Tick;
	}
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the card off Timer.OnTick while
	/// inactive, so the countdown does not advance then.
	/// </summary>
	private void OnEnable()
	{
		Timer.OnTick += Tick;
		ProductionWindow.OnRepeatClickButton += MakeItemOutline;
	}

	private void OnDisable()
    {
	    ProductionWindow.OnRepeatClickButton -= MakeItemOutline;
	    Timer.OnTick -= Tick;
    }

	public void StartFallAnim(){
		// Both torn backings get their Animators switched on, but tornBacking itself is not
		// enabled here; it shows only if the current state already enabled it.
		this.tornBacking2.enabled = true;
		tornBacking.GetComponent<Animator>().playbackTime = 0;
		tornBacking.GetComponent<Animator>().enabled = true;
		tornBacking2.GetComponent<Animator>().playbackTime = 0;
		tornBacking2.GetComponent<Animator>().enabled = true;
	}

	public void StartAppearAnim(){
		wholeBacking.enabled = true;
		wholeBacking.gameObject.GetComponent<Animator> ().playbackTime = 0;
		wholeBacking.gameObject.GetComponent<Animator>().enabled = true;
		Debug.Log (orderVO.order);
	}
}
