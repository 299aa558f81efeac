/*
 * Drives camera zoom by moving the camera along z between a near limit minZ and a far limit maxZ,
 * using pinch touches, the mouse wheel or ScrollScale calls. Each zoom path changes z and keeps
 * the position inside bounds held by CameraControl. It then asks CameraControl to recompute the
 * view size and calls CloudScale, which raises OnCamera with a factor chosen by depth band. Start
 * sets the limits before loading the saved depth, so the load is clamped to the right range, and
 * OnDisable writes the depth back as a whole number.
 */
using System.Linq;
using UnityEngine;
using SaveManagerNamespace;

public class CameraScale : MonoSingleton<CameraScale>
{
    /// <summary>
    /// Nearest allowed z. Depths are negative, so minZ is the larger number and maxZ the farther,
    /// smaller one. ScaleSettings overwrites both.
    /// </summary>
    private float minZ = -4.5f;
    private float maxZ = -12f;
    public float zoomSpeed = 1;

    private Transform cameraTransform;
    /// <summary>
    /// Band last reported through OnCamera (5 to 9). CloudScale raises the event only when the band
    /// changes.
    /// </summary>
    private float lastScale;
    public CameraControl cameraControl;
    private Vector3 cameraPosition;

    public delegate void cameraDelegate(float scale);
    public static event cameraDelegate OnCamera;
    private void Awake()
    {
        cameraTransform = Camera.main.transform;
        cameraControl = GetComponent<CameraControl>();
    }

    private void Start()
    {
        cameraControl.FindCameraSize();
        // Must run before LoadCameraScale so the saved depth is clamped against this device's
        // range.
        ScaleSettings();
        LoadCameraScale();
        CloudScale();
       
    }
    public void LoadCameraScale()
    {
        if (bool.Parse(SceneGameData.instance.userJsonFile["isTutorial"].ToString()))
        {
            cameraPosition = CutScene.camStartPosition;
        }
        else
        {
            cameraPosition = cameraControl.cameraPositionOnLoadLand;
        }
        // Prefs store z as an int. A value of 0 means nothing was saved, and the check below
        // replaces it with the nearest zoom.
        cameraPosition.z = (int)PrefsManager.GetObj(PrefsTypes.CameraPosition);

        if (cameraPosition.z==0)
        {
            cameraPosition.z = minZ;
        }
   
        transform.position = cameraPosition;
        // The loaded depth is only clamped, so a saved -8 loads as -8.
        ConstrainScale();
        cameraControl.FindCameraSize();
        CloudScale();
    }
    public void mobileScale()
    {
        if (cameraControl.isReplace)
            return;
        // Only a two-finger pinch zooms; any other touch count leaves the camera alone.
        if (Input.touchCount == 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            Vector3 pos = cameraTransform.position;

            // Spreading the fingers makes the distance grow, so the difference is negative and the
            // sign flip raises z toward minZ. For example, spreading by 10 px with zoomSpeed 1
            // raises z by 10 before the clamp.
            pos.z += deltaMagnitudeDiff * zoomSpeed *-1;
            cameraTransform.position = pos;

            // Insets the bounds by the camera's width and height so the view edges stay inside
            // them, and limits z to maxZ..minZ; maxZ comes first because it is the smaller value.
            cameraTransform.localPosition = new Vector3(
                Mathf.Clamp(cameraTransform.localPosition.x
                , cameraControl.clampTopLeft.x + cameraControl.CameraWidth
                , cameraControl.clampRightBottom.x - cameraControl.CameraWidth),
                 Mathf.Clamp(cameraTransform.localPosition.y
                , cameraControl.clampRightBottom.y + cameraControl.CameraHeight
                , cameraControl.clampTopLeft.y - cameraControl.CameraHeight),
                 Mathf.Clamp(cameraTransform.localPosition.z
                 , maxZ, minZ)

                );

            // View size depends on z, so it is recomputed after the move.
            cameraControl.FindCameraSize();
            CloudScale();
        }

    }
    public void pcScale()
    {

        if (cameraControl.isReplace)
            return;
        if (Input.GetAxis("Mouse ScrollWheel")>0)
        {
            // Wheel steps move one unit and are skipped if they would pass a limit. For example,
            // from -5 a forward step to -4 would exceed -4.5 and is ignored.
            if (cameraTransform.localPosition.z + 1 <= minZ)
            {
                cameraTransform.localPosition += new Vector3(0, 0, 1);
                cameraControl.FindCameraSize();
                CloudScale();
            }
        }
        else  if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            if (cameraTransform.localPosition.z - 1 >= maxZ)
            {
                cameraTransform.localPosition -= new Vector3(0, 0, 1);
                cameraControl.FindCameraSize();
                CloudScale();
            }
        }


        // x and y are clamped every call even without wheel input; z is left as is because the
        // step checks already keep it in range.
        cameraTransform.localPosition = new Vector3(Mathf.Clamp(cameraTransform.localPosition.x
                , cameraControl.clampTopLeft.x + cameraControl.CameraWidth
                , cameraControl.clampRightBottom.x - cameraControl.CameraWidth),
                 Mathf.Clamp(cameraTransform.localPosition.y
                , cameraControl.clampRightBottom.y + cameraControl.CameraHeight
                , cameraControl.clampTopLeft.y - cameraControl.CameraHeight),
                cameraTransform.localPosition.z
                 );
    }

    public void ScrollScale()
    {
        cameraTransform.localPosition += new Vector3(0, 0, 1);
        ConstrainScale();
        cameraControl.FindCameraSize();

        CloudScale();

    }
    /// <summary>
    /// Mathf.Min caps z at the near limit and Mathf.Max floors it at the far one, so -3 becomes
    /// -4.5 and -15 becomes -12 on tablets.
    /// </summary>
    private void ConstrainScale()
    {
        var cameraPosition = cameraTransform.localPosition.z;
        cameraPosition = Mathf.Min(cameraPosition, minZ);
        cameraPosition = Mathf.Max(cameraPosition, maxZ);
        cameraTransform.localPosition = new Vector3(cameraTransform.localPosition.x,cameraTransform.localPosition.y, cameraPosition);

    }

    public void CloudScale()
    {

        // Absolute depth lets the bands below use positive distances.
        var cameraPosition = Mathf.Abs( transform.localPosition.z);
        CloudScale(cameraPosition);
    
    }
    public void CloudScale(float scaleZ)
    {

        // Depths between 5.5 and 6 match no band, so the last factor stays. For example, z -7.3
        // gives 7.3, which is band 7 and factor 1.1.
        if (scaleZ<=5.5f)
        {
            if (lastScale != 5)
            {
                lastScale = 5;
                if (OnCamera !=null)
                    OnCamera(0.9f);
                  
            }


        }
        else
        if (scaleZ >= 6 && scaleZ <7)
        {
            if (lastScale != 6)
            {
                lastScale = 6;
              
                if (OnCamera != null)
                    OnCamera(1f);
            }

        }
        else
        if (scaleZ >= 7 && scaleZ <8)
        {
            if (lastScale != 7)
            {
                lastScale = 7;

                if (OnCamera != null)
                    OnCamera(1.1f);
            }

        }
        else
        if (scaleZ >= 8 && scaleZ < 9 )
        {
            if (lastScale != 8)
            {
                lastScale = 8;

                if (OnCamera != null)
                    OnCamera(1.2f);
            }

        }
       else
        if (scaleZ >= 9)
        {
            if (lastScale != 9)
            {
                lastScale = 9;

                if (OnCamera != null)
                    OnCamera(1.3f);
            }

        }


    }

    private void Update()
    {
        if (WorldManager.instance.IsTutorial) return;
        mobileScale();

    }
    private void OnDisable()
    {
        SaveCameraScale();
    }
    private void SaveCameraScale()
    {
        // The cast truncates toward zero, so -8.7 is saved as -8.
        var cameraPositionZ = (int)transform.position.z;
        PrefsManager.SetObj(PrefsTypes.CameraPosition, cameraPositionZ);
    }

   
    public enum CameraZ
    {
        ZMax,
        ZMin,
        ZCurrent
    }

    /// <summary>
    /// Returns 0 for any value outside the three members.
    /// </summary>
    public float GetZ(CameraZ getZ)
    {
        var _Z = (float)0;
        switch (getZ)
        {
            case CameraZ.ZMax:
                _Z = maxZ;
                break;
            case CameraZ.ZMin:
                _Z = minZ;
                break;
            case CameraZ.ZCurrent:
                _Z = cameraTransform.localPosition.z;
                break;
            default:
                break;
        }
        return _Z;
    }

    public void ScaleSettings()
    {

        float inch = App.instance.screenInchFloat;
        // Screens of 7 inches or more count as tablets. Outside a friend's world they may zoom out
        // to -12 instead of -10.
        var isTablet = inch >= 7f;
        if (isTablet && !WorldManager.instance.IsFriendWorld)
        {
            minZ = -4.5f;
            maxZ = -12f;
        }
        else
        {
            minZ = -4.5f;
            maxZ = -10f;
        }
    }
}
