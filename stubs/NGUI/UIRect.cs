// Stand-in for NGUI's UIRect: the base of widgets and panels (alpha, world corners, edge anchors).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One edge's anchor: a point at 'relative' (0..1) across the target's side, plus 'absolute' units.</summary>
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.RoundToInt(absolute);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    /// <summary>The nearest rect above this one.</summary>
    public UIRect parent => transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent) : null;

    public abstract float alpha { get; set; }

    /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public abstract Vector3[] worldCorners { get; }

    public bool isAnchored => leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null;

    /// <summary>Anchors all four edges to the target's edges with no offset.</summary>
    public void SetAnchor(GameObject go)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, 0);
        rightAnchor.Set(t, 1f, 0);
        bottomAnchor.Set(t, 0f, 0);
        topAnchor.Set(t, 1f, 0);
    }

    /// <summary>Target's corners in our parent's space (a target without a UIRect is a point).</summary>
    protected Vector3[] AnchorTargetCorners(Transform target)
    {
        UIRect rect = target.GetComponent<UIRect>();
        Vector3[] world = rect != null ? rect.worldCorners : new[] { target.position, target.position, target.position, target.position };
        Transform parent = transform.parent;
        Vector3[] local = new Vector3[4];
        for (int i = 0; i < 4; i++) local[i] = parent != null ? parent.InverseTransformPoint(world[i]) : world[i];
        return local;
    }

    /// <summary>Places this rect on its anchors now.</summary>
    public virtual void UpdateAnchors() { }

    protected virtual void Update()
    {
        if (isAnchored) UpdateAnchors();
    }
}
