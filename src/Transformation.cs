/*
 * Each frame, moves this object to the last point where the mouse ray hit the Ground layer.
 */
using UnityEngine;

public class Transformation : MonoBehaviour
{
	RaycastHit hit;
	Vector3 point;
	Ray ray;
	public bool isTra;
	private Transform thisTransform;
	void Start()
	{
		thisTransform = transform;	
	}

	void Update()
	{
		ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// When the ray misses, point keeps its last hit, and it starts at the origin.
		if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Ground")))
		{
			point = hit.point;
		}

		// isTra only chooses between the transform property and the reference cached in Start;
		// both refer to this object.
		if(isTra)
		{
			transform.position = point;
		}
		else
		{
			thisTransform.position = point;
		}

	}
}
