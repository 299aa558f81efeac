/*
 * Window showing a character image, a localized title, four star descriptions and a description.
 * The sprite is loaded from Resources each time the window is enabled and sized to 237×392. It is
 * unloaded on disable. IAPAttribute marks the class, with IsActionWindow defaulting to true.
 */
using UnityEngine;

internal class IAPAttribute : System.Attribute
{
	public bool IsActionWindow = true;
}

[IAP]
public class UndinaWindow : MonoBehaviour
{
	public UI2DSprite characterSprite;

	private Sprite loadedSprite;

	public UILabel titleLabel;

	public UILabel star1Description;

	public UILabel star2Description;

	public UILabel star3Description;

	public UILabel star4Description;

	public UILabel descriptionLabel;

	private void Start()
	{
		titleLabel.text = Lang.localeDictionary["flash:1382952379793"];
		star1Description.text = Lang.localeDictionary["flash:1406895121425"];
		star2Description.text = Lang.localeDictionary["flash:1406895143591"];
		star3Description.text = Lang.localeDictionary["flash:1406895282697"];
		star4Description.text = Lang.localeDictionary["flash:1406895320506"];
		descriptionLabel.text = Lang.localeDictionary["flash:1406900643082"];
	}

	private void OnEnable()
	{
		loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/spirit");
		characterSprite.sprite2D = loadedSprite;
		characterSprite.MakePixelPerfect();
		characterSprite.SetDimensions(237, 392);
	}

	private void OnDisable()
	{
		// The widget's reference is cleared before the asset is unloaded, so it no longer points
		// at the released sprite.
		characterSprite.sprite2D = null;
		Resources.UnloadAsset(loadedSprite);
	}
}
