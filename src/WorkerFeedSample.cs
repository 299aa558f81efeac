/*
 * Sets the food badge over a worker from its status. Crafting deactivates the object. Hungry shows
 * a moving disabled-food icon that settles after five seconds into a still, orange-backed food
 * icon. Initialize shows the fed icon, which moves and then hides after five seconds, for every
 * status except Hungry, while UpdateIcon changes the icon only for Hungry and Ready. Delayed steps
 * go through a coroutine-based Invoke that stops any earlier pending step. Clicks select the
 * parent Unit unless its Replace is blocked.
 */
using UnityEngine;

public class WorkerFeedSample : Cloud
{
	
	[SerializeField]
	private SpriteRenderer backingSpriteRenderer;
	
	[SerializeField]
	private SpriteRenderer itemSpriteRenderer;
	
	[SerializeField]
	private TweenPosition tweenPosition;
	
	[SerializeField]
	private Sprite foodDisabledIcon;
	
	[SerializeField]
	private Sprite foodIcon;
	
	/// <summary>
	/// Seconds before a fed icon hides itself or a hungry icon stops moving.
	/// </summary>
	private const float animationTime = 5;

    public void Initialize(Workers.WorkerStatus status) {
        //隠しワーカーの場合はonにしない
        gameObject.SetActive(!status.Equals(Workers.WorkerStatus.Crafting));

		if (status.Equals(Workers.WorkerStatus.Hungry))
        {
            MakeHungryStartIcon();
        } else
        {
            MakeFedIcon();
        }
	}

	private void MakeFedIcon()
	{
		tweenPosition.enabled = true;
		backingSpriteRenderer.color = new Color32(153, 208, 31, 255);
		itemSpriteRenderer.sprite = foodIcon;
		// Hides the badge once the fed animation has had its time.
		Invoke(() => gameObject.SetActive(false), animationTime);
	}

	private void MakeHungryStartIcon() {
		tweenPosition.enabled = true;
		backingSpriteRenderer.color = new Color32(241, 222, 164,255);
		itemSpriteRenderer.sprite = foodDisabledIcon;
		// The hungry state starts moving and later freezes on the final icon.
		Invoke(MakeHungryIcon, animationTime);
	}

	private void MakeHungryIcon() {
		tweenPosition.enabled = false;
		backingSpriteRenderer.color = new Color32(249, 108, 56, 255);
		itemSpriteRenderer.sprite = foodIcon;
	}

	/// <summary>
	/// Statuses other than Hungry and Ready only set visibility. The current icon and any pending
	/// delayed step stay as they are.
	/// </summary>
	public void UpdateIcon(Workers.WorkerStatus status) {
		//隠しワーカーの場合はonにしない
		gameObject.SetActive(!status.Equals(Workers.WorkerStatus.Crafting));

		switch (status) {
			case Workers.WorkerStatus.Hungry:
				MakeHungryStartIcon();
				break;
			case Workers.WorkerStatus.Ready:
				MakeFedIcon();
				break;
		}
	}

	public override void MouseUp()
	{
		//Wrokerなので、Replaceコンポーネントを保った親オブジェクト探す
		Unit unit = GetComponentInParent<Unit>();
		// Returns without selecting anything when no Unit sits above this badge or its Replace is
		// blocked.
		if (unit == null)
			return;

		Replace replace = unit.GetComponent<Replace>();
		if (replace.isBlocked == true)
			return;


		RaycastThrow.Instance.pickedUnit = unit.gameObject;
		unit.Clicked();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Also cancels any pending delayed icon step.
		StopAllCoroutines();
	}

	/// <summary>
	/// Unlike MonoBehaviour's string-based Invoke, this takes a delegate. Stopping all coroutines
	/// first means only the latest delayed action runs; for example, Hungry then Ready within five
	/// seconds never reaches MakeHungryIcon.
	/// </summary>
	private void Invoke(System.Action action, float delay)
	{
		StopAllCoroutines();
		StartCoroutine(InvokeCoroutine(action, delay));
	}

	private static System.Collections.IEnumerator InvokeCoroutine(System.Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action?.Invoke();
	}
}
