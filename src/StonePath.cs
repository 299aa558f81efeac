/*
 * Moves a stone along a named iTween path and spins its parent only while the stone is visible.
 */
using UnityEngine;
using System.Collections;

public class StonePath : MonoBehaviour
{
	public float time;
	public string pathName;
	public float rotate;
	public bool reversed;
	private IEnumerator ie;
	public IEnumerator move()
	{
		Vector3[] path;
		if(reversed)
		path = iTweenPath.GetPathReversed(pathName);
		else
		path = iTweenPath.GetPath(pathName);
		// Passes "move" as the oncomplete callback name, which iTween sends to this object when
		// the tween ends.
		Hashtable hash = iTween.Hash("path", path,"time",time, "easetype", iTween.EaseType.linear, "oncomplete", "move");

		iTween.MoveTo(gameObject,hash);
		yield return null;
	}

    public IEnumerator Rotate()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            // Each end of frame the parent turns by rotate degrees about its y axis, so the spin
            // speed depends on frame rate.
            transform.parent.Rotate(0f, 1 * rotate, 0f);
        }
    }
    void OnBecameVisible()
    {
        ie = Rotate(); StartCoroutine(ie);
	 	enableDisableStones(true);
 
    }
     
    /// <summary>
    /// Stopping the spin and disabling the iTween component pauses both motions while the stone is
    /// off screen.
    /// </summary>
    void OnBecameInvisible()
    {
        StopCoroutine(ie);
		enableDisableStones(false);
 
    }
	
	private void enableDisableStones(bool enable) {
		if (GetComponent<iTween> () != null) {
			GetComponent<iTween> ().enabled = enable;
		}
	}
}
