/*
 * Switches a buy button's highlight: the particles object and an optional TweenScale on the same
 * object are turned on or off together.
 */
using UnityEngine;

public class BuyButton : MonoBehaviour
{
    public bool IsHighlight {get; private set;}

    public GameObject buyButtonParticles;

	public void HightLight(bool light)
	{
		if (light)
		{
			NGUITools.SetActive(buyButtonParticles, true);
			// The TweenScale is optional; without one only the particles change.
			if(gameObject.GetComponent<TweenScale>() != null)
				gameObject.GetComponent<TweenScale>().enabled = true;
		}
		else
		{
			NGUITools.SetActive(buyButtonParticles, false);
			if(gameObject.GetComponent<TweenScale>() != null)
				gameObject.GetComponent<TweenScale>().enabled = false;
		}

		// Recorded after the visuals change, so IsHighlight always matches the last call.
		IsHighlight = light;
	}
}
