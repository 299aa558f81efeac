/*
 * Scroll entry for a timed bank sale. On start it sets its glow and icon sprites, copies
 * timeForBank into a countdown that a coroutine shows once per second, and plays its scale tween
 * once. Pressing toggles the camera unless the interface is hidden, and clicking opens a purchase
 * window.
 */
using UnityEngine;

public class SaleBankItem : MonoBehaviour, ISortable
{
	[SerializeField]
	private UISprite back;

	[SerializeField]
	private UISprite itemSprite;

	[SerializeField]
	private UILabel timeLabel;

	[SerializeField]
	private TweenScale tween;

	[HideInInspector]
	public int timeForBank;

	[HideInInspector]
	public int numberInScroll;

	private int _leftTime;

	[HideInInspector]
	public int SortOrder { get; set; }

	private void Start()
	{
		back.spriteName = "SaleGlow";
		itemSprite.spriteName = "BankSaleIco";
		SpriteManager.MakeSpritePerfect(itemSprite, 85, 85);
		_leftTime = timeForBank;
		StartCoroutine(Tick());
		Pulse();
	}

	public void SetNewBankTime(int newTime)
	{
		_leftTime = newTime;
	}

	private System.Collections.IEnumerator Tick()
	{
		// Shows the count before decrementing it, so the last text shown is 1. SetNewBankTime can
		// change the count mid-run, but after the count reaches zero the loop is not restarted.
		while (_leftTime > 0)
		{
			timeLabel.text = TimeConverter.timeToString(_leftTime);
			_leftTime--;
			yield return new WaitForSeconds(1f);
		}
	}

	private void OnPress(bool isDown)
	{
		if (!InterfaceManager.instance.isHide)
		{
			App.instance.EnableDisableCamera(isDown, false, false);
		}
	}

	private void Pulse()
	{
		if ((bool)tween)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	public void RepeatPulse()
	{
		// Uses the int overload of Random.Range, so the delay is a whole 5 to 9 seconds.
		float delay = UnityEngine.Random.Range(5, 10);
        InvokeProxy.Invoke(this, Pulse, delay);
	}

	public void OnClick()
	{
		SoundManager.Instance.PlaySingle("Click");
		WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.Normal, null);
	}
}
