// Stand-in for NGUI's NGUITools: helpers on the object hierarchy (children, activation, depth, destruction).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>Makes an empty child of the parent.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    /// <summary>Makes a copy of the prefab as a child of the parent, at its origin with unit scale.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.name = prefab.name;
        Attach(parent, go);
        return go;
    }

    private static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static void SetActive(GameObject go, bool isActive)
    {
        if (go != null && go.activeSelf != isActive) go.SetActive(isActive);
    }

    public static void SetActiveChildren(GameObject go, bool state)
    {
        if (go == null) return;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++) SetActive(t.GetChild(i).gameObject, state);
    }

    public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;

    public static bool GetActive(Behaviour mb) => mb != null && mb.enabled && mb.gameObject.activeInHierarchy;

    /// <summary>Destroys the object; a GameObject is taken off its parent at once, so child counts drop now.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is GameObject go) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static void DestroyChildren(this Transform t)
    {
        List<GameObject> children = new List<GameObject>();
        for (int i = 0; i < t.childCount; i++) children.Add(t.GetChild(i).gameObject);
        foreach (GameObject child in children) Destroy(child);
    }

    public static T FindInParents<T>(GameObject go) where T : Component => go != null ? FindInParents<T>(go.transform) : null;

    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    /// <summary>The topmost object above go (the UI root, when there is one).</summary>
    public static GameObject GetRoot(GameObject go)
    {
        Transform t = go.transform;
        while (t.parent != null) t = t.parent;
        return t.gameObject;
    }

    /// <summary>One more than the highest widget depth under go's UI root.</summary>
    public static int CalculateNextDepth(GameObject go)
    {
        int depth = -1;
        foreach (UIWidget w in GetRoot(go).GetComponentsInChildren<UIWidget>(true))
            depth = Mathf.Max(depth, w.depth);
        return depth + 1;
    }

    public static void UpdateWidgetCollider(GameObject go)
    {
        if (go == null) return;
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null) w.ResizeCollider();
    }

    /// <summary>Smallest axis-aligned box around the points.</summary>
    internal static Bounds BoundsOf(IEnumerable<Vector3> points)
    {
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (Vector3 p in points)
        {
            if (!any) { min = max = p; any = true; continue; }
            min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
            max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    /// <summary>Bounds, in the space of relativeTo, of the widgets under content (active ones only).</summary>
    internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        List<Vector3> points = new List<Vector3>();
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            foreach (Vector3 c in w.worldCorners) points.Add(relativeTo.InverseTransformPoint(c));
        }
        if (points.Count == 0) points.Add(relativeTo.InverseTransformPoint(content.position));
        return BoundsOf(points);
    }
}
