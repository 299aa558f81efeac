// Stand-in for NGUI's UIInput: a text field whose label shows the typed value, or the default text in the default colour when empty.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private string mValue = "";
    [SerializeField] private string mDefaultText = "";
    [SerializeField] private Color mDefaultColor = new Color(0.7f, 0.7f, 0.7f, 1f);
    [SerializeField] private Color mActiveColor = Color.white;

    public string value
    {
        get => mValue;
        set
        {
            string v = value ?? "";
            if (v == mValue) return;
            mValue = v;
            UpdateLabel();
            // NGUI sets UIInput.current while onChange runs; this stub runs the list without it.
            EventDelegate.Execute(onChange);
        }
    }

    public string defaultText
    {
        get => mDefaultText;
        set { mDefaultText = value ?? ""; UpdateLabel(); }
    }

    public Color defaultColor
    {
        get => mDefaultColor;
        set { mDefaultColor = value; UpdateLabel(); }
    }

    private void UpdateLabel()
    {
        if (label == null) return;
        bool empty = string.IsNullOrEmpty(mValue);
        label.text = empty ? mDefaultText : mValue;
        label.color = empty ? mDefaultColor : mActiveColor;
    }
}
