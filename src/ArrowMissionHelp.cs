/*
 * Clears TipsController's HasArrow flag whenever this arrow object is destroyed.
 */
using UnityEngine;

public class ArrowMissionHelp : MonoBehaviour {
	public void OnDestroy () {
	    TipsController.instance.HasArrow = false;
	}
}
