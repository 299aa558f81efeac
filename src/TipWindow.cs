/*
 * A tip that shows a localized title and, when the arguments include "text", shows that text in
 * its label.
 */
using UnityEngine;

public class TipWindow : Tip {

	public UILabel labelText;
    public UILabel titleText;
    public string Text { get; set; }

    public override void Initialize(params object[] args)
	{
		base.Initialize(args);
        titleText.text = Lang.localeDictionary["flash:1404809873565"];
		if(hash.ContainsKey("text")) {
			Text = hash["text"].ToString();
			SetText(Text);
		}
	}

	public virtual void SetText(string text)
	{
		labelText.text = text;
	}
}
