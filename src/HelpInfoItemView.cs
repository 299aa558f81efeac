/*
 * Shows one help step by copying a HelpInfoItemData's three sprite names and its text into NGUI
 * widgets.
 */
using UnityEngine;

public class HelpInfoItemView : MonoBehaviour
{

	[SerializeField]
	UISprite stepSprite;
	[SerializeField]
	UILabel stepsDescription;
	[SerializeField]
	UISprite stepDescriptionSprite;
	[SerializeField]
	UISprite back;

	public void UpdateView(HelpInfoItemData data)
	{
		stepSprite.spriteName = data.stepSpriteName;
		stepsDescription.text = data.stepDescription;
		stepDescriptionSprite.spriteName = data.spriteName;
		back.spriteName = data.backSpriteName;

		// Only the step and illustration sprites are resized to native pixel size; the background
		// keeps its set dimensions.
		stepSprite.MakePixelPerfect();
		stepDescriptionSprite.MakePixelPerfect();
	}
}
