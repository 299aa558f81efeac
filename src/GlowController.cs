/*
 * The IsVisible setter switches a glow object, and also a pulsing button, its glow and a particle
 * object when each is assigned.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class GlowController : MonoBehaviour
{
	public GameObject Glow;

	public GameObject button;

	public GameObject buttonGlow;

	public GameObject particles;

	private bool is_visible;

	public bool IsVisible
	{
		get
		{
			return is_visible;
		}
		set
		{
			is_visible = value;
			NGUITools.SetActive(Glow, value);
			if (button != null)
			{
				if (is_visible)
				{
					// Showing starts looping ping-pong scale tweens of one second per leg: the
					// button scales to 1.4 and the button glow to 1.3.
					iTween.ScaleTo(button, iTween.Hash("name", "SellElement", "y", 1.4f, "x", 1.4f, "time", 1f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong));
					if (buttonGlow != null)
					{
						iTween.ScaleTo(buttonGlow, iTween.Hash("name", "ButtonGlow", "y", 1.3f, "x", 1.3f, "time", 1f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong));
					}
				}
				// Hiding stops a tween only if an iTween component is present on the object.
				if (!is_visible && button.GetComponent<iTween>() != null)
				{
					iTween.Stop(button);
				}
				if (!is_visible && buttonGlow != null && buttonGlow.GetComponent<iTween>() != null)
				{
					iTween.Stop(buttonGlow);
					// The stopped glow would otherwise keep whatever scale it had reached, so its
					// scale is set back to one.
					buttonGlow.transform.localScale = Vector3.one;
				}
			}
			// Particles follow visibility even when no button is assigned.
			if (particles != null)
			{
				if (is_visible)
				{
					NGUITools.SetActive(particles, true);
				}
				if (!is_visible)
				{
					NGUITools.SetActive(particles, false);
				}
			}
		}
	}
}
