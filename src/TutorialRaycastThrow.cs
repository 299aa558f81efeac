using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raycast для туториала
/// </summary>
public class TutorialRaycastThrow : MonoBehaviour
{
    #region Declare

    /// <summary>
    /// Tutorial raycaster. It picks the topmost sprite under a tap and passes down and up only to
    /// tutorial units.
    /// </summary>
    public delegate void raycastDelegate();
    public delegate void raycastDelegateEmpty();
    public delegate void raycastDelegateGameObject(GameObject go);
    public delegate void raycastLongDelegate(float time);

    public static event raycastDelegate OnMouseDownUnit;
    public static event raycastDelegate OnMouseUpUnit;
    public static event raycastDelegate OnMouseDownEmpty;
    public static event raycastDelegate OnMouseUpEmpty;
    public static event raycastDelegate OnEnterBlock;
    public static event raycastDelegate OnMouseDownHand;

    public static event raycastDelegateGameObject UpGameObject;
    public static event raycastDelegateGameObject DownGameObject;

    public static event raycastDelegateEmpty UpEmpty;
    public static event raycastDelegateEmpty DownEmpty;
    public static event raycastDelegateEmpty StartDrag;

    public static event raycastDelegateGameObject SwitchUnit;

    public static event raycastDelegateEmpty Tap;
    public static event raycastLongDelegate LongPress;

    /// <summary>
    /// Список объектов с которыми можно взаимодействовать
    /// </summary>
    private List<IClickable> ClicableObjects = new List<IClickable>();

    /// <summary>
    /// Объект кенерик синглы
    /// </summary>
    private static TutorialRaycastThrow _instance = null;
    /// <summary>
    /// Lazy lookup, cached once found. It is null while no instance exists in the scene.
    /// </summary>
    public static TutorialRaycastThrow Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TutorialRaycastThrow>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Состояния для драга
    /// </summary>
    bool mouseDown;
    bool isDrag;

    /// <summary>
    /// время и дельта время для длинного нажатия
    /// </summary>
    float totalTimePress;
    float curSpamTime;
    private const float SpamTimeLongPress = 0.1f;

    /// <summary>
    /// Заменяемое их параметры
    /// </summary>
    RaycastHit hit; //Попадание головного объекта рейкаста
    Vector3 point;
    Ray ray;

    public bool canEnter;
    public GameObject clickObject;

    /// <summary>
    /// Параметры для нажатия
    /// </summary>
    Vector3 clickPosition;
    /// <summary>
    /// Integer division, for example 1080 / 20 = 54.
    /// </summary>
    int coef;

    GameObject hand;

    public Transform cameraTransform;

    bool canClick;
    bool blockedByInterface;

    /// <summary>
    /// ТУПО, установленная статическая переменная для интерфейса
    /// </summary>
    public static bool blocked;


    public int layerNumber;
    public int[] sortingLayersID;

    private Dictionary<int, int> layers;
    private CameraControl cc;

    private GameObject tempGO;
    #endregion Declare

    void Start()
    {
        // Subscribed in Start and unsubscribed in OnDestroy, so window events arrive even while
        // the component is disabled.
        SubscribeOnEvents();

        // Starts unblocked whatever windows are already open.
        UnblockRaycast();
        UnblockRaycastInterface();

        hand = Hand.instance.gameObject;

        cameraTransform = Camera.main.transform;

        coef = Screen.width / 20;

        //Have to use this order
        sortingLayersID = new int[] { 560150147, 0, -330418115, 212136189, -1657872653, 1791922107, -334470471 };
        // The array order sets the rank: the first id gets 1, the next 2, and so on. A duplicate
        // id throws on Add. Every sprite hit in CastRay must use a listed layer, or the lookup
        // throws.
        GenerateLayers();

        cc = Camera.main.GetComponent<CameraControl>();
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
    }

    public void UnblockRaycast()
    {
        canClick = true;
    }

    private void BlockRaycastInterface()
    {
        blockedByInterface = true;
    }

    private void UnblockRaycastInterface()
    {
        blockedByInterface = false;
    }

    private void GenerateLayers()
    {
        layers = new Dictionary<int, int>();
        for (int i = 0; i < sortingLayersID.Length; i++)
        {
            layers.Add(sortingLayersID[i], i + 1);
        }
    }

    void Update()
    {
        UpdateRaycastThrow();
    }

    public void UpdateRaycastThrow()
    {
        // With two or more touches, or the camera pulled back beyond z -15, input is ignored.
        // canEnter is reset only while clicks are allowed.
        if (Input.touchCount >= 2 || cameraTransform.position.z < -15f)
        {
            if (canClick)
            {
                canEnter = false;
            }
            return;
        }

        if (!canClick)
        {
            return;
        }

        if (InputController.GetDown)
        {
            // The down press picks clickObject, which the matching up press then uses.
            CastRay();

            canEnter = true;
            if (clickObject == null)
            {
                return;
            }

            // Down needs a TutorialUnit on the object or a parent. MouseDown goes to that unit
            // and to the IClickable on the object or a parent.
            ITutorialUnit tutUnit = clickObject.GetComponent<TutorialUnit>() ?? clickObject.GetComponentInParent<TutorialUnit>();
            if (tutUnit == null) return;

            IClickable clickable = clickObject.GetComponent<IClickable>() ?? clickObject.GetComponentInParent<IClickable>();
            clickable.MouseDown();
            tutUnit.MouseDown();
        }
        else if (InputController.GetUp)
        {
            /* 
                По сути, применимо тот же код, что и в верхнем скрипте, но этот скрипт используется для туториала и костылен. Так как приходит триггер от компонента Clickable объектов при их нажатии
                (размещение и обмен евро-монет), мы уже после нажатия по ним, можем сделать свои делишки, связанные с логикой туториала, обращать событие сразу в луч (чекает объекты и взывает их функции)
                в итоге получим дважды клик, иногда после размещения объекта. Так как нам в туториале недоступны другие объекты и блок рейкаста возможно только в момент, когда уже выполнили какое-то действие и попали в триггер или пошли
                анимации.
            */

            if (clickObject == null)
                return;

            // Up accepts any ITutorialUnit, while down looks for the TutorialUnit class.
            ITutorialUnit tutUnit = clickObject.GetComponent<ITutorialUnit>() ?? clickObject.GetComponentInParent<ITutorialUnit>();
            UIButton button = clickObject.GetComponent<UIButton>() ?? clickObject.GetComponentInParent<UIButton>();
            if (tutUnit == null)
                return;

            // Objects with a Replace anywhere below, inactive ones included, skip the unit's
            // MouseUp. IClickable.MouseUp still runs.
            if (clickObject.GetComponentInChildren<Replace>(true) == null)
                tutUnit.MouseUp();

            IClickable clickable = clickObject.GetComponent<IClickable>() ?? clickObject.GetComponentInParent<IClickable>();
            clickable?.MouseUp();

            // Cleared so that an up without a fresh down does nothing.
            clickObject = null;

            if (button != null)
                EventDelegate.Execute(button.onClick);
        }
    }

    void CastRay()
    {
        clickObject = null;

        ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Only colliders on the Unit layer within 100 units of the main camera count.
        RaycastHit[] hits = Physics.RaycastAll(ray, 100f, 1 << LayerMask.NameToLayer("Unit"));

        if (hits.Length == 0)
        {
            return;
        }

        foreach (RaycastHit h in hits)
        {
            // Any hit tagged MainCamera cancels the pick and leaves clickObject null.
            if (h.collider.tag == "MainCamera")
            {
                return;
            }
        }

        // Strict > keeps the first hit on a tie. RaycastAll does not sort its hits.
        int maxLayer = -99999;
        layerNumber = 0;
        foreach (RaycastHit h in hits)
        {
            if (h.collider.name == "Break" || h.collider.tag == "MainCamera")
            {
                return;
            }
            SpriteRenderer sprite = h.collider.GetComponent<SpriteRenderer>();
            // Layer rank outweighs order while sortingOrder stays within -32768 to 32767. For
            // example, rank 2 with order 10 gives 131082, which beats rank 1 with order 30000 at
            // 95536. Every hit needs a SpriteRenderer.
            layerNumber = layers[sprite.sortingLayerID] * 65536 + sprite.sortingOrder;
            if (layerNumber > maxLayer)
            {
                maxLayer = layerNumber;
                clickObject = h.collider.gameObject;
            }
        }
        return;
    }

    private void OnDestroy() => UnsubscribeOnEvents();
}
