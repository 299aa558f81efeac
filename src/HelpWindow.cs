/*
 * Shows a help screen with a localized title and OK label, a description and three pictures, each
 * with its own caption. OpenWindow copies the image names and texts from contentParams into
 * fields. Initialization then loads the three sprites from Resources under "BigSprites/HelpPic/"
 * and restarts every alpha tween. CloseWindow clears and unloads the three sprites before the base
 * close.
 */
using UnityEngine;
using System.Collections.Generic;
public class HelpWindow : Window
{
	public UILabel titleLabel;
	public UILabel description;
	public UILabel okButtonLabel;
	public UI2DSprite HelpPic1;
	public UI2DSprite HelpPic2;
	public UI2DSprite HelpPic3;
	
	private Sprite loadedHelpSprite1;
	private Sprite loadedHelpSprite2;
	private Sprite loadedHelpSprite3;

	public UILabel helpLabel1;
	public UILabel helpLabel2;
	public UILabel helpLabel3;

	/// <summary>
	/// Every tween here is rewound and played forward on each open, so the fades repeat every time.
	/// </summary>
	public List<TweenAlpha> alphaTweens = new List<TweenAlpha>();


	/// <summary>
	/// These fields outlive a close: when OpenWindow gets a null contentParams, the names and texts
	/// from the previous open are shown again, or empty strings on the first open.
	/// </summary>
	private string imageName1 = string.Empty;
	private string imageName2 = string.Empty;
	private string imageName3 = string.Empty;
	private string description1 = string.Empty;
	private string description2 = string.Empty;
	private string description3 = string.Empty;
	private string descriptionText = string.Empty;
	

	protected override void Initialization ()
	{
		okButtonLabel.text = Lang.localeDictionary ["flash:1382952380242"];
		titleLabel.text = Lang.localeDictionary ["flash:1382952380254"];
		description.text = descriptionText;
		// The image name is appended to the folder path, so an image1 value "x" loads
		// "BigSprites/HelpPic/x".
		loadedHelpSprite1 = Resources.Load<Sprite>("BigSprites/HelpPic/" + imageName1);
		HelpPic1.sprite2D = loadedHelpSprite1;
		helpLabel1.text = description1;
		
		loadedHelpSprite2 = Resources.Load<Sprite>("BigSprites/HelpPic/" + imageName2);
		HelpPic2.sprite2D = loadedHelpSprite2;
		helpLabel2.text = description2;
		
		loadedHelpSprite3 = Resources.Load<Sprite>("BigSprites/HelpPic/" + imageName3);
		HelpPic3.sprite2D = loadedHelpSprite3;
		helpLabel3.text = description3;

		foreach (TweenAlpha tween in alphaTweens)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}


	public override void OpenWindow (int id, System.Collections.Hashtable contentParams = null)
	{
		base.OpenWindow (id, null);
		if (contentParams != null) {
			imageName1 = contentParams ["image1"] as string;
			imageName2 = contentParams ["image2"] as string;
			imageName3 = contentParams ["image3"] as string;
			
			description1 = contentParams ["description1"] as string;
			description2 = contentParams ["description2"] as string;
			description3 = contentParams ["description3"] as string;
			
			descriptionText = contentParams ["description"] as string;
		}

		Initialization ();	
		// Scale is reset to one first because ScaleFrom animates from zero back to the current
		// scale, so a scale left below one would become the end size.
		gameObject.transform.localScale = Vector3.one;
		iTween.ScaleFrom (gameObject, iTween.Hash ("scale", Vector3.zero, "time", 0.5f));
	}

	/// <summary>
	/// Each widget drops its sprite before its asset is unloaded, and all of this happens before
	/// base.CloseWindow.
	/// </summary>
	public override void CloseWindow (bool casscade = false)
	{
		HelpPic1.sprite2D = null;
		Resources.UnloadAsset(loadedHelpSprite1);
		HelpPic2.sprite2D = null;
		Resources.UnloadAsset(loadedHelpSprite2);
		HelpPic3.sprite2D = null;
		Resources.UnloadAsset(loadedHelpSprite3);
		base.CloseWindow(casscade);
	}
	



}
