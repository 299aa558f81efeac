/*
 * Gives the object a one-off punch of 1 on y lasting 2 seconds.
 */
using UnityEngine;
public class iTweenTest : MonoBehaviour
{
	void Start()
	{
        iTween.PunchPosition(gameObject, iTween.Hash("y", 1, "time", 2));
 
	}
}
