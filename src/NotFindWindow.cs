/*
 * Fixed message window: Start fills the title, description and OK label from the locale
 * dictionary, and each open shows it at 0.8 scale.
 */
using UnityEngine;
using System.Collections;


public class NotFindWindow : Window
{

	public UILabel title;

	public UILabel description;

	public UILabel okLabel;

	void Start()
	{
		this.title.text = Lang.localeDictionary["flash:1382952379725"];
		this.description.text = Lang.localeDictionary["flash:1543998125017"];
		this.okLabel.text = Lang.localeDictionary["flash:1382952380298"];
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		// Passes null to the base, so any parameters the caller supplies are ignored.
		base.OpenWindow(id, null);
		this.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	}

}
