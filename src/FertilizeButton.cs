/*
 * With the growth material in stock, a drag closes the speed window, creates the hand and sets
 * IsClickedFertilize; otherwise it punches the button and sets WindowIsPunched.
 */
using UnityEngine;

public class FertilizeButton : MonoBehaviour
{
	public SpeedWindowField window;

	public bool WindowIsPunched {get; set;}
	public bool IsClickedFertilize {get; set;}

	public void FertilizeOnDrag ()
	{
		if (Stock.instance.CheckMaterial (MaterialsID.GROWTH_UPTIMIZATER)) {
			window.CloseWindow ();
			window.CreateHand();
			IsClickedFertilize = true;
		} else {
			window.PunchButton();
			WindowIsPunched = true;
		}
	}

}
