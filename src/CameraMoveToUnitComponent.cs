/*
 * Pans the main camera to a point above a unit, then runs an optional callback when the pan
 * finishes. MoveCameraToUnit first raycasts onto the World layer through the screen centre and
 * through the unit's screen position, and returns silently if either ray misses. The pan itself is
 * an iTween move. A unit click during the move stops it through DestroyaCameraTween, while normal
 * completion reaches OpenWindowTweenEvent; both paths remove the click subscription.
 */
using UnityEngine;

public class CameraMoveToUnitComponent : MonoBehaviour
{
	///////////////////////////////////////////////////////////////////////////

	public delegate void CallbackFunction();

	///////////////////////////////////////////////////////////////////////////

	private const float DeltaPosY = -0.8f;

	///////////////////////////////////////////////////////////////////////////

	CallbackFunction _callbackFunction;

	/// <summary>
	/// Target for the raycasts; Start falls back to this object's own Unit when none is set in the
	/// inspector.
	/// </summary>
	public Unit unit;

	///////////////////////////////////////////////////////////////////////////

	CameraControl cam_con;
	Unit build;

	///////////////////////////////////////////////////////////////////////////

	void Start ()
	{
		cam_con = Camera.main.GetComponent<CameraControl>();
		build = GetComponent<Unit>();
		if (unit == null)
		{
			unit = GetComponent<Unit>();
		}
	}

	///////////////////////////////////////////////////////////////////////////

	public void MoveCameraToUnit(CallbackFunction callbackFunction = null)
	{
		// Stored before the raycasts, so an early return leaves it set but never called.
		_callbackFunction = callbackFunction;

		//getting center of the screen and converting it to world coordinates
		RaycastHit hit;
		Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
		bool hasHit = Physics.Raycast(ray, out hit, float.MaxValue, 1 << LayerMask.NameToLayer("World"));
		if (!hasHit)
		{
			return;
		}

		Vector3 currentPosition = hit.point;
		
		Vector3 unitScreenPosition = Camera.main.WorldToViewportPoint(unit.transform.position);
		unitScreenPosition.z = 0;
		ray = Camera.main.ViewportPointToRay(unitScreenPosition);
		hasHit = Physics.Raycast(ray, out hit, float.MaxValue, 1 << LayerMask.NameToLayer("World"));
		if (!hasHit)
		{
			return;
		}
		
		Vector3 unitPoint = hit.point;

		//calculate positioning
		//this is offset for positioning screen properly
		Vector3 offset = unitPoint - currentPosition;
		Vector3 movePosition = Camera.main.transform.localPosition;
		// The destination comes from this object's own position, not from the ray hits, and the
		// camera keeps its current z.
		movePosition.x = transform.position.x;
		//add delta Y because - we need to looking for position above the unit center
		movePosition.y = transform.position.y + DeltaPosY;
		//auto calculate camera size
		CameraControl cameraControl = Camera.main.GetComponent<CameraControl>();
		cameraControl.FindCameraSize();

		//start focus on unit
		RaycastThrow.OnMouseDownUnit += DestroyaCameraTween;
		// When the half-second move ends, iTween sends OpenWindowTweenEvent to this game object;
		// the click handler subscribed just above can stop the move before that.
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash(
			"position", movePosition,
			"time", 0.5f,
			"oncomplete", "OpenWindowTweenEvent",
			"oncompletetarget", gameObject
			));
	}

	///////////////////////////////////////////////////////////////////////////

	public void OpenWindowTweenEvent()
	{
		RaycastThrow.OnMouseDownUnit -= DestroyaCameraTween;
		if (_callbackFunction != null)
		{
			_callbackFunction();
		}
	}

	///////////////////////////////////////////////////////////////////////////

	public void DestroyaCameraTween()
	{
		RaycastThrow.OnMouseDownUnit -= DestroyaCameraTween;
		// Stopping the tween means OpenWindowTweenEvent is not reached for this move, so the
		// stored callback does not run.
		iTween.Stop(Camera.main.gameObject);
	}

	///////////////////////////////////////////////////////////////////////////
}
