using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the island camera: drag to pan inside the clamp rectangle, push at the screen edge while
/// dragging a unit or the hand, focus on a point and follow a target. Sits on the main camera
/// beside RaycastThrow.
/// </summary>
public class CameraControl : MonoBehaviour
{
    /// <summary>
    /// Tilt of the camera about x; objects that face the camera are created with it.
    /// </summary>
    public const float CAMERA_Z_ROTATION = -20f;

    /// <summary>
    /// Viewport point of the screen centre at the near clip plane; set by LoadManager.
    /// </summary>
    public static Vector3 centerOfScreen;

    /// <summary>
    /// Corners of the area the visible part of the island must stay in (x grows right, y up).
    /// </summary>
    public Vector2 clampTopLeft;
    public Vector2 clampRightBottom;
    public EdgeVariables edge;
    public Vector3 cameraPositionOnLoadLand;

    /// <summary>
    /// Share of the screen at each side that moves the camera while dragging, and its speed in
    /// world units per second.
    /// </summary>
    public float edgeZone = 0.08f;
    public float edgeSpeed = 4f;

    /// <summary>
    /// Half of the visible width and height at the island plane; FindCameraSize measures them.
    /// </summary>
    [HideInInspector]
    public float CameraWidth;
    [HideInInspector]
    public float CameraHeight;

    [HideInInspector]
    public bool isReplace;
    [HideInInspector]
    public bool needEdgeMove;
    [HideInInspector]
    public bool MoveDisable;

    private Camera cachedCamera;
    private Transform cachedTransform;
    private Transform followTarget;
    private Coroutine focusCoroutine;

    private bool isPressed;
    private Vector3 lastWorldPoint;

    private void Awake()
    {
        cachedCamera = GetComponent<Camera>();
        cachedTransform = transform;
    }

    private void Start()
    {
        FindCameraSize();
    }

    /// <summary>
    /// Measures the visible half extents at the distance of the island plane (z = 0).
    /// </summary>
    public void FindCameraSize()
    {
        if (cachedCamera == null)
        {
            cachedCamera = GetComponent<Camera>();
            if (cachedCamera == null)
                return;
        }

        float distance = Mathf.Abs(cachedTransform.position.z);
        Vector3 center = cachedCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, distance));
        Vector3 corner = cachedCamera.ViewportToWorldPoint(new Vector3(1f, 1f, distance));
        CameraWidth = Mathf.Abs(corner.x - center.x);
        CameraHeight = Mathf.Abs(corner.y - center.y);
    }

    private void LateUpdate()
    {
        // A unit held for moving stops panning and zooming until it is put down.
        isReplace = App.instance != null && App.instance.CatchReplace != null;

        if (followTarget != null)
        {
            MoveTo(followTarget.position);
            return;
        }

        if (needEdgeMove || isReplace)
        {
            EdgeMove();
        }

        UpdateDrag();
    }

    /// <summary>
    /// Pans by the distance the pointer travelled on the island plane since the last frame.
    /// </summary>
    private void UpdateDrag()
    {
        if (InputController.GetDown)
        {
            isPressed = true;
            lastWorldPoint = PointerOnPlane();
            return;
        }

        if (InputController.GetUp)
        {
            isPressed = false;
            return;
        }

        if (!isPressed || MoveDisable || isReplace || needEdgeMove || Input.touchCount >= 2)
        {
            if (isPressed)
                lastWorldPoint = PointerOnPlane();
            return;
        }

        Vector3 worldPoint = PointerOnPlane();
        Vector3 delta = lastWorldPoint - worldPoint;
        if (delta.x != 0f || delta.y != 0f)
        {
            StopFocus();
            SetClampedPosition(cachedTransform.position + new Vector3(delta.x, delta.y, 0f));
        }
        lastWorldPoint = PointerOnPlane();
    }

    private void EdgeMove()
    {
        if (MoveDisable)
            return;

        Vector3 pointer = InputController.InputPosition;
        Vector3 direction = Vector3.zero;
        if (pointer.x < Screen.width * edgeZone)
            direction.x = -1f;
        else if (pointer.x > Screen.width * (1f - edgeZone))
            direction.x = 1f;
        if (pointer.y < Screen.height * edgeZone)
            direction.y = -1f;
        else if (pointer.y > Screen.height * (1f - edgeZone))
            direction.y = 1f;

        if (direction == Vector3.zero)
            return;

        SetClampedPosition(cachedTransform.position + direction * (edgeSpeed * Time.deltaTime));
    }

    /// <summary>
    /// Point under the pointer on the plane z = 0.
    /// </summary>
    private Vector3 PointerOnPlane()
    {
        Vector3 screenPoint = InputController.InputPosition;
        screenPoint.z = Mathf.Abs(cachedTransform.position.z);
        return cachedCamera.ScreenToWorldPoint(screenPoint);
    }

    private void SetClampedPosition(Vector3 position)
    {
        FindCameraSize();
        position.x = ClampAxis(position.x, clampTopLeft.x + CameraWidth, clampRightBottom.x - CameraWidth);
        position.y = ClampAxis(position.y, clampRightBottom.y + CameraHeight, clampTopLeft.y - CameraHeight);
        cachedTransform.position = position;
    }

    /// <summary>
    /// An area narrower than the view (or none set) centres the camera between its bounds.
    /// </summary>
    private static float ClampAxis(float value, float min, float max)
    {
        if (min > max)
            return (min + max) / 2f;
        return Mathf.Clamp(value, min, max);
    }

    private void MoveTo(Vector3 target)
    {
        SetClampedPosition(new Vector3(target.x, target.y, cachedTransform.position.z));
    }

    /// <summary>
    /// Glides to the point over time seconds, keeping the zoom.
    /// </summary>
    public void Focus(Vector3 position, float time)
    {
        StopFocus();
        focusCoroutine = StartCoroutine(FocusCoroutine(position, time));
    }

    private IEnumerator FocusCoroutine(Vector3 position, float time)
    {
        Vector3 start = cachedTransform.position;
        Vector3 end = new Vector3(position.x, position.y, start.z);
        float passed = 0f;
        while (passed < time)
        {
            passed += Time.deltaTime;
            MoveTo(Vector3.Lerp(start, end, Mathf.Clamp01(passed / time)));
            yield return null;
        }
        MoveTo(end);
        focusCoroutine = null;
    }

    private void StopFocus()
    {
        if (focusCoroutine != null)
        {
            StopCoroutine(focusCoroutine);
            focusCoroutine = null;
        }
    }

    /// <summary>
    /// Keeps the target in the centre every frame; null stops following.
    /// </summary>
    public void Follow(GameObject target)
    {
        followTarget = target != null ? target.transform : null;
        if (followTarget != null)
            StopFocus();
    }

    /// <summary>
    /// Centres the camera on the object, gliding for half a second unless smooth is false.
    /// </summary>
    public void CenterToGameObject(GameObject target, bool smooth = true)
    {
        if (target == null)
            return;

        if (smooth)
        {
            Focus(target.transform.position, 0.5f);
        }
        else
        {
            StopFocus();
            MoveTo(target.transform.position);
        }
    }

    /// <summary>
    /// Swaps the camera's RaycastThrow for a TutorialRaycastThrow and back; calls come in pairs.
    /// </summary>
    public void TutorialRaycastOn(bool on)
    {
        RaycastThrow raycastThrow = GetComponent<RaycastThrow>();
        if (on)
        {
            if (raycastThrow != null)
                raycastThrow.enabled = false;
            gameObject.AddComponent<TutorialRaycastThrow>();
        }
        else
        {
            if (raycastThrow != null)
                raycastThrow.enabled = true;
            Destroy(GetComponent<TutorialRaycastThrow>());
        }
    }
}
