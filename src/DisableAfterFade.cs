/*
 * Deactivates this GameObject when the assigned alpha tween finishes at exactly zero opacity.
 */
using UnityEngine;

public class DisableAfterFade : MonoBehaviour
{
	public TweenAlpha tweenAlpha;
	
	private void Start()
	{
		tweenAlpha.onFinished.Add(new EventDelegate(delegate
		{
			if (tweenAlpha.value == 0f)
			{
				base.gameObject.SetActive(false);
			}
		}));
	}
}
