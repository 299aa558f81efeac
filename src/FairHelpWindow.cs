/*
 * Fills the fair help window's title and two description labels from the locale dictionary when it
 * starts.
 */
using UnityEngine;

public class FairHelpWindow : Window
{
	public UILabel title;
	public UILabel desc1;
	public UILabel desc2;

	void Start() 
	{
		title.text = Lang.localeDictionary["flash:1537188879685"];
		desc1.text = Lang.localeDictionary["flash:1536759396679"];
		desc2.text = Lang.localeDictionary["flash:1536759431167"];
	}
}
