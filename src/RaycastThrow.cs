using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns taps on the island into unit events. It picks the topmost unit sprite under a press,
/// passes down and up to its IClickable, and tells listeners whether a unit, the hand or empty
/// ground was pressed. Sits on the main camera; TutorialRaycastThrow replaces it in cut scenes.
/// </summary>
public class RaycastThrow : MonoBehaviour
{
    public delegate void raycastDelegate();
    public delegate void raycastEmptyUpDelegate(Vector3 pointOnIsland, Vector3 islandPosition);

    public static event raycastDelegate OnMouseDownUnit;
    public static event raycastDelegate OnMouseDownEmpty;
    public static event raycastDelegate OnMouseDownHand;
    /// <summary>
    /// A press that turned into a drag or was taken over by the interface.
    /// </summary>
    public static event raycastDelegate OnEnterBlock;
    /// <summary>
    /// Release on empty ground without dragging; gives the point on the island and the island's
    /// position, which Island.ConvertToGrid turns into a cell.
    /// </summary>
    public static event raycastEmptyUpDelegate OnEmptyMouseUpNotDrag;

    /// <summary>
    /// Set by the replace panel while its buttons take the input.
    /// </summary>
    public static bool blocked;

    private static RaycastThrow _instance;

    public static RaycastThrow Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RaycastThrow>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Last unit the player tapped; windows opened by a unit read it.
    /// </summary>
    public GameObject pickedUnit;
    /// <summary>
    /// Unit currently selected for moving.
    /// </summary>
    public GameObject activeUnitForReplace;

    /// <summary>
    /// True from a press until it turns into a drag; units lift or react only while it holds.
    /// </summary>
    public bool canEnter;
    public GameObject clickObject;

    public int[] sortingLayersID = { 560150147, 0, -330418115, 212136189, -1657872653, 1791922107, -334470471 };

    private Dictionary<int, int> layers;
    private Transform cameraTransform;

    private bool canClick = true;
    private bool blockedByInterface;

    private bool isPressed;
    private bool isDrag;
    private Vector3 pressPosition;
    /// <summary>
    /// Pointer travel in pixels that makes a press a drag: a twentieth of the screen width.
    /// </summary>
    private float dragDistance;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        SubscribeOnEvents();
        cameraTransform = transform;
        dragDistance = Screen.width / 20;

        layers = new Dictionary<int, int>();
        for (int i = 0; i < sortingLayersID.Length; i++)
        {
            if (!layers.ContainsKey(sortingLayersID[i]))
                layers.Add(sortingLayersID[i], i + 1);
        }
    }

    private void SubscribeOnEvents()
    {
        WindowManager.OnOpenFirstWindow += BlockRaycast;
        WindowManager.OnCloseLastWindow += UnblockRaycast;

        ClickBlock.OnPressDelegate += BlockRaycastInterface;
        ClickBlock.OnUnpressDelegate += UnblockRaycastInterface;
    }

    private void UnsubscribeOnEvents()
    {
        WindowManager.OnOpenFirstWindow -= BlockRaycast;
        WindowManager.OnCloseLastWindow -= UnblockRaycast;

        ClickBlock.OnPressDelegate -= BlockRaycastInterface;
        ClickBlock.OnUnpressDelegate -= UnblockRaycastInterface;
    }

    private void BlockRaycast(Window wnd)
    {
        canClick = false;
        CancelPress();
    }

    private void UnblockRaycast()
    {
        canClick = true;
    }

    private void BlockRaycastInterface()
    {
        blockedByInterface = true;
        CancelPress();
    }

    private void UnblockRaycastInterface()
    {
        blockedByInterface = false;
    }

    /// <summary>
    /// A press that windows or the interface took over ends without an up for the unit.
    /// </summary>
    private void CancelPress()
    {
        if (!isPressed)
            return;

        isPressed = false;
        canEnter = false;
        clickObject = null;
        RaiseEnterBlock();
    }

    private void Update()
    {
        // A pinch zooms the camera; it is no tap.
        if (Input.touchCount >= 2)
        {
            if (isPressed)
                CancelPress();
            return;
        }

        if (!canClick || blocked || blockedByInterface)
            return;

        if (InputController.GetDown)
        {
            MouseDown();
        }
        else if (InputController.GetUp)
        {
            if (isPressed)
                MouseUp();
        }
        else if (isPressed && !isDrag)
        {
            if ((InputController.InputPosition - pressPosition).magnitude > dragDistance)
            {
                isDrag = true;
                canEnter = false;
                RaiseEnterBlock();
            }
        }
    }

    private void MouseDown()
    {
        isPressed = true;
        isDrag = false;
        canEnter = true;
        pressPosition = InputController.InputPosition;

        CastRay();

        if (clickObject == null)
        {
            if (OnMouseDownEmpty != null)
                OnMouseDownEmpty();
            return;
        }

        bool isHand = clickObject.GetComponent<Hand>() != null || clickObject.GetComponentInParent<Hand>() != null;
        if (isHand)
        {
            if (OnMouseDownHand != null)
                OnMouseDownHand();
        }
        else
        {
            if (OnMouseDownUnit != null)
                OnMouseDownUnit();
        }

        // A listener may have removed the object.
        if (clickObject == null)
            return;

        IClickable clickable = clickObject.GetComponent<IClickable>();
        if (clickable != null)
            clickable.MouseDown();
    }

    private void MouseUp()
    {
        isPressed = false;
        GameObject upObject = clickObject;
        clickObject = null;

        if (upObject != null)
        {
            // The unit decides itself what a release after a drag means; canEnter tells it.
            IClickable clickable = upObject.GetComponent<IClickable>();
            if (clickable != null)
                clickable.MouseUp();
            return;
        }

        if (isDrag)
            return;

        Vector3 pointOnIsland;
        Collider2D islandCollider;
        if (FindIslandPoint(out pointOnIsland, out islandCollider) && OnEmptyMouseUpNotDrag != null)
        {
            OnEmptyMouseUpNotDrag(pointOnIsland, islandCollider.transform.position);
        }
    }

    /// <summary>
    /// Ground under the pointer: a hit on the World layer and the island's 2D collider there.
    /// </summary>
    private bool FindIslandPoint(out Vector3 point, out Collider2D islandCollider)
    {
        point = Vector3.zero;
        islandCollider = null;

        Ray ray = Camera.main.ScreenPointToRay(InputController.InputPosition);
        RaycastHit hit;
        if (!Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
            return false;

        point = hit.point;
        islandCollider = Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer("Ground"));
        return islandCollider != null;
    }

    /// <summary>
    /// The topmost sprite on the Unit layer under the pointer becomes clickObject; a sorting layer
    /// outranks any order inside a lower one.
    /// </summary>
    private void CastRay()
    {
        clickObject = null;

        Ray ray = Camera.main.ScreenPointToRay(InputController.InputPosition);
        RaycastHit[] hits = Physics.RaycastAll(ray, 100f, 1 << LayerMask.NameToLayer("Unit"));

        int maxLayer = int.MinValue;
        foreach (RaycastHit h in hits)
        {
            // The camera's own collider and "Break" objects stop the tap.
            if (h.collider.tag == "MainCamera" || h.collider.name == "Break")
            {
                clickObject = null;
                return;
            }

            SpriteRenderer sprite = h.collider.GetComponent<SpriteRenderer>();
            int rank = 0;
            int order = 0;
            if (sprite != null)
            {
                layers.TryGetValue(sprite.sortingLayerID, out rank);
                order = sprite.sortingOrder;
            }

            int layerNumber = rank * 65536 + order;
            if (layerNumber > maxLayer)
            {
                maxLayer = layerNumber;
                clickObject = h.collider.gameObject;
            }
        }
    }

    private static void RaiseEnterBlock()
    {
        if (OnEnterBlock != null)
            OnEnterBlock();
    }

    private void OnDisable()
    {
        isPressed = false;
        clickObject = null;
    }

    private void OnDestroy()
    {
        UnsubscribeOnEvents();
        if (_instance == this)
            _instance = null;
    }
}
