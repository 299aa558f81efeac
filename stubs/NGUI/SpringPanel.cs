// Stand-in for NGUI's SpringPanel: slides a scroll panel to a target position over a few frames, keeping its clip rectangle still.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    /// <summary>The spring whose onFinished is running.</summary>
    public static SpringPanel current;

    /// <summary>Local position the panel slides to.</summary>
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    /// <summary>Starts (or retargets) the spring on go.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    protected virtual void Update()
    {
        Transform t = transform;
        Vector3 before = t.localPosition;
        Vector3 after = before + (target - before) * (1f - System.MathF.Exp(-strength * Time.deltaTime));
        bool done = (target - after).sqrMagnitude < 0.01f;
        if (done) after = target;
        t.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector3 moved = after - before;
            Vector2 co = panel.clipOffset;
            co.x -= moved.x;
            co.y -= moved.y;
            panel.clipOffset = co;
        }
        UIScrollView sv = GetComponent<UIScrollView>();
        if (sv != null) sv.UpdateScrollbars(false);
        if (!done) return;
        enabled = false;
        if (onFinished == null) return;
        current = this;
        try
        {
            onFinished();
        }
        finally
        {
            current = null;
        }
    }
}
