/*
 * Shows a floating count near an anchor that rises and fades after an item change. InitHint
 * creates the hint prefab, picks one of two placements for the position tween and calls ShowHint.
 * ShowHint restarts both tweens, adds the count to a running total and schedules OnHintShow three
 * seconds later to clear that total. Disabling the hint destroys it together with its particle.
 */
using UnityEngine;

public class PurchaseTip : MonoBehaviour
{
	[SerializeField]
	private TweenPosition tweenPosition;

	[SerializeField]
	private TweenAlpha tweenAlpha;

	[SerializeField]
	private UILabel countLabel;

	private bool _isFinished = true;

	private int _currentCount;

	public Vector3 positionFrom;

	public Vector3 positionTo;

	public float alphaFrom;

	public float alphaTo;

	private bool Ready;

	public GameObject particle;

	public static void InitHint(Transform parent, int count, bool fromConfirmPanel = false)
	{
		// The hint is added under the parent's parent, so it is a sibling of the anchor and the
		// anchor's localPosition is a valid tween start.
		GameObject gameObject = NGUITools.AddChild(parent.parent.gameObject, PrefabsManager.instance.itemSubtrack);
		PurchaseTip component = gameObject.gameObject.GetComponent<PurchaseTip>();
		component.alphaFrom = 1f;
		component.alphaTo = 0f;
		if (fromConfirmPanel)
		{
			ParticleManager.instance.GenerateParticle(ParticleType.FireworkGreen, parent, new Vector3(0f, 1f, -1f));
			gameObject.transform.localPosition = new Vector3(0f, 1.5f, -1f);
			gameObject.transform.localScale = new Vector3(0.015f, 0.015f, 0.015f);
			component.positionFrom = new Vector3(0f, 1.5f, -1f);
			component.positionTo = new Vector3(0f, 3f, -1f);
		}
		else
		{
			component.positionFrom = parent.localPosition;
			// Example: an anchor at (10, 50, 0) tweens from there up to (10, 250, 0).
			component.positionTo = parent.localPosition + new Vector3(0f, 200f, 0f);
			component.particle = ParticleManager.instance.GenerateParticle(ParticleType.LightAirGreen, parent, default(Vector3), 5);
		}
		component.ShowHint(count);
	}

	public void ShowHint(int count)
	{
		tweenPosition.from = positionFrom;
		tweenPosition.to = positionTo;
		tweenPosition.ResetToBeginning();
		tweenPosition.PlayForward();
		tweenAlpha.from = alphaFrom;
		tweenAlpha.to = alphaTo;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
		if (_isFinished)
		{
			_isFinished = false;
			InvokeProxy.Invoke(this, OnHintShow, 3f);
		}
		else
		{
			StopAllCoroutines();
			InvokeProxy.Invoke(this, OnHintShow, 3f);
		}
		// Counts add up until OnHintShow clears them, so +3 and then +2 within three seconds shows
		// +5.
		_currentCount += count;
		// Zero and positive totals get the first color tag and an explicit plus sign; negative
		// totals get the other tag and keep their own minus sign.
		if (_currentCount >= 0)
		{
			countLabel.text = "[89FF79FF]+" + _currentCount;
		}
		else
		{
			countLabel.text = "[FFFFFFFF]" + _currentCount;
		}
	}

	private void OnHintShow()
	{
		_currentCount = 0;
		tweenAlpha.PlayForward();
		_isFinished = true;
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		Object.Destroy(particle);
		Object.Destroy(base.gameObject);
	}
}
