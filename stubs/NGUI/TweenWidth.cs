// Stand-in for NGUI's TweenWidth: tweens the width of the widget on its object.
using UnityEngine;

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    private UIWidget mWidget;

    private UIWidget Widget => mWidget != null ? mWidget : (mWidget = GetComponent<UIWidget>());

    public int value
    {
        get => Widget != null ? Widget.width : 0;
        set
        {
            if (Widget != null) Widget.width = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from + (to - from) * factor);
    }
}
