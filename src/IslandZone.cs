/*
 * Slides the main camera over two seconds to a point 4 units below this zone's position at z -10,
 * and points the scene object named Arrow at the zone.
 */
using UnityEngine;

public class IslandZone : MonoBehaviour
{
    public string sid;

    public void MoveToZone()
    {
        Vector3 zonePosition = transform.position;
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", zonePosition.x, "y", zonePosition.y - 4, "z", -10f, "time", 2f));
        MarkWithArrow(zonePosition);
    }

    public void MarkWithArrow(Vector3 localPosition)
    {
        GameObject Marker = GameObject.Find("Arrow");

        Marker.GetComponent<MarkArrow>().InitializationArrow(localPosition);
    }
}
