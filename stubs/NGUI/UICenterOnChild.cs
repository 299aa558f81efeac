// Stand-in for NGUI's UICenterOnChild: springs the scroll view so that one child of this object sits in the panel's centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public OnCenterCallback onCenter;
    public SpringPanel.OnFinished onFinished;

    private UIScrollView mScrollView;
    private GameObject mCenteredObject;

    public GameObject centeredObject => mCenteredObject;

    protected virtual void OnEnable()
    {
        if (FindScrollView()) Recenter();
    }

    protected virtual void OnDisable()
    {
        if (mScrollView != null) mScrollView.onDragFinished -= OnDragFinished;
    }

    private bool FindScrollView()
    {
        if (mScrollView == null)
        {
            mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            if (mScrollView == null) return false;
        }
        mScrollView.centerOnChild = this;
        mScrollView.onDragFinished -= OnDragFinished;
        mScrollView.onDragFinished += OnDragFinished;
        return true;
    }

    private void OnDragFinished()
    {
        if (enabled) Recenter();
    }

    /// <summary>Centres the active child that is closest to the panel's centre.</summary>
    public void Recenter()
    {
        // Unlike NGUI, which shifts the picking point by the drag's momentum and pages on a
        // threshold, this stub chooses purely by distance from the panel's centre.
        if (!FindScrollView()) return;
        Vector3[] corners = mScrollView.panel.worldCorners;
        Vector3 center = (corners[0] + corners[2]) * 0.5f;
        Transform closest = null;
        float best = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            float d = (t.position - center).sqrMagnitude;
            if (d < best)
            {
                best = d;
                closest = t;
            }
        }
        if (closest != null) CenterOn(closest);
    }

    /// <summary>Springs the scroll view so that target sits in the panel's centre; sets centeredObject and runs onCenter.</summary>
    public void CenterOn(Transform target)
    {
        if (target == null || !FindScrollView()) return;
        UIPanel panel = mScrollView.panel;
        Transform panelTrans = panel.transform;
        Vector3[] clip = panel.localCorners;
        Vector3 offset = panelTrans.InverseTransformPoint(target.position) - (clip[0] + clip[2]) * 0.5f;
        if (!mScrollView.canMoveHorizontally) offset.x = 0f;
        if (!mScrollView.canMoveVertically) offset.y = 0f;
        offset.z = 0f;
        SpringPanel.Begin(panelTrans.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
        mCenteredObject = target.gameObject;
        if (onCenter != null) onCenter(mCenteredObject);
    }
}
