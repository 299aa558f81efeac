/*
 * Drives the main camera. Dragging with the middle button pans in x and y relative to where the
 * drag began. The scroll wheel moves along z, scaled by MouseWheelSpeed. The left and right arrow
 * keys jump z by 1000. isDown tracks the drag and is exposed through GetIsDown.
 */
using UnityEngine;

public class EditorCameraControl : MonoBehaviour {
    public float MouseWheelSpeed;
    private Camera mainCamera;
    private bool isDown = false;

    private Vector3 tempPosition, tempCameraPosition;
	// Use this for initialization
	void Start () {
	    mainCamera = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetMouseButtonDown(2) && !isDown)
        {
            tempPosition = Input.mousePosition;
            // The press position and camera position are saved so that each frame offsets from the
            // drag start instead of adding up per-frame deltas.
            tempCameraPosition = mainCamera.transform.position;
            isDown = true;
        }
        if (Input.GetMouseButton(2) && isDown)
        {
            var deltaVec = Input.mousePosition - tempPosition;

            // Dividing by 0.3 multiplies the mouse delta by about 3.33, and the camera moves
            // against it. For example, dragging 30 pixels right moves the camera 100 units left.
            mainCamera.transform.position = tempCameraPosition - new Vector3(deltaVec.x / 0.3f, deltaVec.y / 0.3f, 0);
        }
        if (Input.GetMouseButtonUp(2) && isDown)
        {
            isDown = false;
        }

        if (Input.GetAxis("Mouse ScrollWheel") > 0) // forward
        {
            mainCamera.transform.position += new Vector3(0, 0, 10) * MouseWheelSpeed;
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0) // back
        {
            mainCamera.transform.position += new Vector3(0, 0, -10) * MouseWheelSpeed;
        }
	    if (Input.GetKeyDown(KeyCode.LeftArrow))
	    {
            mainCamera.transform.position += new Vector3(0, 0, 1000);
	    }
	    else if (Input.GetKeyDown(KeyCode.RightArrow))
	    {
            mainCamera.transform.position -= new Vector3(0, 0, 1000);
	    }
	}

    public bool GetIsDown()
    {
        return isDown;
    }
}
