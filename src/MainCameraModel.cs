using UnityEngine;

/// <summary>
/// Bounds the main camera can show; CheckMaxCoords keeps a new unit inside them so the player can
/// reach it.
/// </summary>
public class MainCameraModel
{
    private static MainCameraModel _instance;

    private MainCameraModel()
    {
    }

    public static MainCameraModel Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MainCameraModel();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clamps x and y to the camera's clamp rectangle; z is kept. Without a CameraControl the
    /// position is returned as it is.
    /// </summary>
    public Vector3 CheckMaxCoords(Vector3 position)
    {
        Camera camera = Camera.main;
        CameraControl cameraControl = camera != null ? camera.GetComponent<CameraControl>() : null;
        if (cameraControl == null)
            return position;

        Vector2 topLeft = cameraControl.clampTopLeft;
        Vector2 rightBottom = cameraControl.clampRightBottom;
        // An unset rectangle limits nothing.
        if (topLeft == rightBottom)
            return position;

        position.x = Mathf.Clamp(position.x, Mathf.Min(topLeft.x, rightBottom.x), Mathf.Max(topLeft.x, rightBottom.x));
        position.y = Mathf.Clamp(position.y, Mathf.Min(rightBottom.y, topLeft.y), Mathf.Max(rightBottom.y, topLeft.y));
        return position;
    }
}
