// Stand-in for iTween's iTweenPath: a named list of points placed in a scene, looked up by name for path tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    private static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    protected virtual void OnEnable()
    {
        if (!string.IsNullOrEmpty(pathName)) paths[pathName.ToLowerInvariant()] = this;
    }

    protected virtual void OnDisable()
    {
        if (!string.IsNullOrEmpty(pathName) && paths.TryGetValue(pathName.ToLowerInvariant(), out iTweenPath p) && p == this)
            paths.Remove(pathName.ToLowerInvariant());
    }

    /// <summary>The points of the named path, or null (logged) when no such path is enabled.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        if (requestedName != null && paths.TryGetValue(requestedName.ToLowerInvariant(), out iTweenPath p)) return p.nodes.ToArray();
        Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
        return null;
    }

    public static Vector3[] GetPathReversed(string requestedName)
    {
        Vector3[] path = GetPath(requestedName);
        if (path != null) Array.Reverse(path);
        return path;
    }
}
