// Stand-in for NGUI's TweenHeight: tweens the height of the widget on its object.
using UnityEngine;

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    private UIWidget mWidget;

    private UIWidget Widget => mWidget != null ? mWidget : (mWidget = GetComponent<UIWidget>());

    public int value
    {
        get => Widget != null ? Widget.height : 0;
        set
        {
            if (Widget != null) Widget.height = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from + (to - from) * factor);
    }
}
