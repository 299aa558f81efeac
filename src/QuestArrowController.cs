/*
 * Keeps a quest arrow tip hidden at first, then shows it and removes it on a timer. Initialize
 * disables the sprite and children and passes HandleCloseLastWindow to InvokeProxy with 1f, and
 * that reveal starts a DESTROY_DELAY-second countdown to Destroy(gameObject).
 */
using UnityEngine;
using System.Collections;

public class QuestArrowController : TipController
{
	private UISprite sprite;

	private const float DESTROY_DELAY = 5.0f;

	public void Initialize()
	{
		sprite = GetComponent<UISprite>();
		sprite.enabled = false;
		NGUITools.SetActiveChildren(gameObject, false);
		InvokeProxy.Invoke(this, HandleCloseLastWindow, 1f);
	}

	private void HandleCloseLastWindow()
	{
		sprite.enabled = true;
		NGUITools.SetActiveChildren(gameObject, true);

		StartCoroutine(DelayedDestroy(DESTROY_DELAY));
	}

	private void switchOffHandler(bool enabled)
	{
		if(!enabled)
		{
			// Cancelling the running countdown first lets the 0.5-second one replace it.
			StopAllCoroutines();
			StartCoroutine(DelayedDestroy(0.5f));
		}
	}

    private IEnumerator DelayedDestroy(float delay)
    {
		yield return new WaitForSeconds(delay);
		Destroy(gameObject);
	}

	void OnDestroy()
	{
		WindowManager.OnCloseLastWindow -= new WindowManager.closeLastWindow(HandleCloseLastWindow);
	}
}
