/*
 * Fills a help window's title and four text labels from the locale dictionary when it starts.
 */
using UnityEngine;
using System.Collections;

public class AnnuityHelpWindow : Window {
	public UILabel title;
	public UILabel info1;
	public UILabel info2;
	public UILabel info3;
	public UILabel info4;
	// Use this for initialization
	void Start () {	
		title.text = Lang.localeDictionary["flash:1382952379793"];
		info1.text = Lang.localeDictionary["flash:1539786404177"];
		info2.text = Lang.localeDictionary["flash:1539786426559"];
		info3.text = Lang.localeDictionary["flash:1539786517263"];
		info4.text = Lang.localeDictionary["flash:1539786628975"];
	}

	/// <summary>
	/// Opening ignores contentParams, and the base window receives null.
	/// </summary>
	public override void OpenWindow(int id, Hashtable contentParams) {
		base.OpenWindow (id, null);
    }

}
