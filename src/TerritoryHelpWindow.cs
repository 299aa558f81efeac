/*
 * A help popup with a localized title and button, three labels numbered 1 to 3, and a scale-in
 * from zero when opened.
 */
using UnityEngine;
using System.Collections;

public class TerritoryHelpWindow : Window
{
    public UILabel title;
    public UILabel firstLabel;
    public UILabel secondLabel;
    public UILabel thirdLabel;
    public UILabel okButton;
    
    void Start()
    {
        title.text = Lang.localeDictionary["flash:1382952380254"];
        firstLabel.text = "1";
        secondLabel.text = "2";
        thirdLabel.text = "3";
        okButton.text = Lang.localeDictionary["flash:1382952380242"];
    }
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        // Restores full scale when the window closes before the scale-in tween has finished.
        if (transform.localScale.x < 1)
            transform.localScale = Vector3.one;
    }
}
