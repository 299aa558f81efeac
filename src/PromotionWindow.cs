/*
 * Cross-promotion window that shows a banner and two localized texts and opens an external store
 * page on request. The banner sprite is loaded once in Awake, and each open assigns it, resets the
 * scale and replays the TweenScale animation from the start.
 */
using System.Collections;
using UnityEngine;

public class PromotionWindow: Window
{
	public UI2DSprite cloudFarmSprite;
	Sprite sprite;

	public UILabel promoText;
	public UILabel mainLabel;


	void Awake()
	{
        sprite = Resources.Load<Sprite>("BigSprites/CrossPromotion/TotemLumEn");
	} 
	
	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		// Initialization runs after the base open, so the texts are set each time the window
		// opens.
		base.OpenWindow(id, contentParams);
		
		Initialization();
		// Scale is reset to 1 before the tween restarts, so each open replays the same animation.
		gameObject.transform.localScale = new Vector3(1,1,1);
		GetComponent<TweenScale>().ResetToBeginning();
		GetComponent<TweenScale>().PlayForward();
	}

	protected override void Initialization()
	{
		cloudFarmSprite.sprite2D = sprite;

		promoText.text = Lang.localeDictionary["flash:1478514171489"];
		mainLabel.text = Lang.localeDictionary["flash:1478515582601"];
	}

	public void PlayCloudFarmGame()
	{
		// Opens the store page in an external application.
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.drasarex.GoldenFrontier");
	}
}
