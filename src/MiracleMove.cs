/*
 * Flies this object along its local path in flyTime seconds on the OverUILayer sorting layer, then
 * destroys it after the same delay.
 */
using System.Collections;
using UnityEngine;

public class MiracleMove : MonoBehaviour
{
    public Vector3[] path;
    public float flyTime = 0.5f;

    public void StartMove()
    {
        GetComponent<Renderer>().sortingLayerName = "OverUILayer";
        iTween.MoveTo(this.gameObject, iTween.Hash(
           "islocal", true,
           "looptype", iTween.LoopType.none,
           "path", path,
           "easetype", iTween.EaseType.linear,
           "movetopath", false,
           "time", flyTime)
           );
        StartCoroutine(OnPathComplete());
    }

    IEnumerator OnPathComplete()
    {
        // Waits the same flyTime as the tween, so the object is removed when the path ends.
        yield return new WaitForSeconds(flyTime);
        Destroy(gameObject);
    }
}
