/*
 * Plain data for one help step: sprite names for the step marker, illustration and background,
 * plus the description text.
 */
using UnityEngine;
public class HelpInfoItemData
{
	public string stepSpriteName;
	public string stepDescription;
	public string spriteName;
	public string backSpriteName;

	public HelpInfoItemData (string step, string desc, string sprite, string back)
	{
		stepSpriteName = step;
		stepDescription = desc;
		spriteName = sprite;
		backSpriteName = back;
	}
}
