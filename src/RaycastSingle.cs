using UnityEngine;

/// <summary>
/// Grid cell of the current island under the screen centre or under the pointer; new units from
/// the shop or the stock appear there.
/// </summary>
public static class RaycastSingle
{
    public static Vector2Int GetPositionInGrid(bool fromScreenCenter)
    {
        Island island = Island.CurrentIsland != null ? Island.CurrentIsland : Object.FindObjectOfType<Island>();
        if (island == null)
            return new Vector2Int(0, 0);

        Camera camera = Camera.main;
        Vector3 viewportCenter = CameraControl.centerOfScreen == Vector3.zero
            ? new Vector3(0.5f, 0.5f, camera.nearClipPlane)
            : CameraControl.centerOfScreen;
        Ray ray = fromScreenCenter
            ? camera.ViewportPointToRay(viewportCenter)
            : camera.ScreenPointToRay(InputController.InputPosition);

        Vector3 point = PointOnIsland(ray, island);
        Vector2 cell = island.ConvertToGrid(point, island.transform.position);
        return new Vector2Int((int)cell.x, (int)cell.y);
    }

    /// <summary>
    /// The hit on the World layer; without one, where the ray crosses the island's plane.
    /// </summary>
    private static Vector3 PointOnIsland(Ray ray, Island island)
    {
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
            return hit.point;

        Vector3 islandPosition = island.transform.position;
        Vector3 normal = island.transform.forward;
        float along = Vector3.Dot(ray.direction, normal);
        if (Mathf.Abs(along) < 1e-6f)
            return islandPosition;

        float distance = Vector3.Dot(islandPosition - ray.origin, normal) / along;
        return ray.origin + ray.direction * distance;
    }
}
