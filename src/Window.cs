/*
 * Base class for popup windows. Opening plays a sound, activates the object, stores its id, shifts
 * its panels' depths and raises OnOpenWindow. Closing plays a sound, deactivates the object and
 * raises OnCloseWindow. Subclasses override these and the empty hooks, and use objectsToClear and
 * the grid helpers for content they spawn. MakeFly is a separate static helper that spawns a
 * flying collected-item effect.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Window : MonoBehaviour
{
    public const string YELLOW_BUTTON = "YellowBttn64";
    public const string GRAY_BUTTON = "GrayBttn64";
    public const string GREEN_BUTTON = "GreenBttn64";
    
    public delegate void closeWindowEvent(Window wnd, bool CascadeClose);
    public static event closeWindowEvent OnCloseWindow;

    public delegate void openWindowEvent(Window wnd);
    public static event openWindowEvent OnOpenWindow;

    public const float CHECKED_CAMERA_ASPECT = (float) 1.4;

    [HideInInspector]
    public List<GameObject> objectsToClear;
    public GameObject grid;
    private int windowId;
    public InterfaceState interfaceState;
    
    private Dictionary<UIPanel, int> defaultDepths;
    /// <summary>
    /// Offset added to every panel's stored default depth on each open; SetDepthModificator changes
    /// it for later opens only.
    /// </summary>
    private int depthModificatior;
    private bool isDefaultDepthGetted = false;
    
    public int WindowId
    {
        get
        {
            return this.windowId;
        }
    }

    public InterfaceState InterfaceState
    {
        get
        {
            return this.interfaceState;
        }
    }

    [SerializeField] public GameObject Background;
    
    public static event EventHandler<EventArgs> windowLoadFully;

    protected void WindowLoadFullyEvent()
    {
        // The handler is copied to a local first so the null check and the call use the same
        // delegate; listeners receive null event args.
        EventHandler<EventArgs> handler = windowLoadFully;
        if (handler != null)
        {
            handler(this, null);
        }
    }

    public virtual void OpenWindow(int id, Hashtable contentParams = null)
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySingle("WindowOpen");
        }
        
        NGUITools.SetActive(this.gameObject, true);
        this.windowId = id;

        // Default depths are captured once, including panels on inactive children, so offsets are
        // always applied to the originals and never add up: a panel at depth 10 with modifier 100
        // opens at 110 every time.
        if (!isDefaultDepthGetted)
        {
            UIPanel[] panels = this.GetComponentsInChildren<UIPanel>(true);
            defaultDepths = new Dictionary<UIPanel, int>();
            for (int i = 0; i < panels.Length; i++)
            {
                defaultDepths.Add(panels[i], panels[i].depth);
            }
            isDefaultDepthGetted = true;
        }

        foreach (KeyValuePair<UIPanel, int> pair in defaultDepths)
        {
            pair.Key.depth = pair.Value + depthModificatior;
        }

        if (OnOpenWindow != null)
        {
            OnOpenWindow(this);
        }
    }

    public virtual void CloseWindow(bool CascadeClose = false)
    {
        Debug.Log("Close Window");
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySingle("WindowClose");
        }
        
        NGUITools.SetActive(this.gameObject, false);
        
        if (OnCloseWindow != null)
        {
            OnCloseWindow(this, CascadeClose);
        }
    }

    /// <summary>
    /// Unlike CloseWindow, this leaves the object active and calls DisableManualy on a
    /// UIFadeController found among the children; one must exist, and SoundManager.Instance is used
    /// without a null check.
    /// </summary>
    protected virtual void CloseWindowWithDelay(bool CascadeClose = false)
    {
        SoundManager.Instance.PlaySingle("WindowClose");
        //АНИМАЦИОННЫЙ КОНТРОЛЛЕР
        GetComponentInChildren<UIFadeController>(true).DisableManualy();
        if (OnCloseWindow != null)
        {
            OnCloseWindow(this, CascadeClose);
        }
    }

    public virtual void ReactOnOtherWindowOpend(Window wnd)
    {
    }

    protected virtual void Initialization()
    {
    }

    public virtual void RefreshTime()
    {
    }

    public virtual void Click()
    {
    }

    public virtual void ClearObjects()
    {
        foreach (GameObject obj in this.objectsToClear)
        {
            Destroy(obj);            
        }
        this.objectsToClear.Clear();
    }

    /// <summary>
    /// Waits half a second, then lays out the grid's UIGrid.
    /// </summary>
    public virtual IEnumerator GridReposition()
    {
       
        yield return new WaitForSeconds(0.5f);
        grid.GetComponent<UIGrid>().Reposition();

    }

    /// <summary>
    /// These overloads only enable the UIGrid component; they do not call Reposition themselves.
    /// </summary>
    protected static void GridReposition(GameObject itemGrid)
    {
        itemGrid.GetComponent<UIGrid>().enabled = true;
    }

    protected static void GridReposition(UIGrid itemGrid)
    {
        itemGrid.enabled = true;
    }

    public void SetDepthModificator(int newDepth)
    {
        depthModificatior = newDepth;
    }

    
    public void CloseWithSound()
    {
        SoundManager.Instance.PlaySingle("Click");
        CloseWindow();
    }
    
    public static void MakeFly(int sid, Transform parent, float random = 0f)
    {
        Vector3 scale = new Vector3(1.6f, 1.6f, 1.6f);
        OverDepthItems.instance.SetActive(true);
        GameObject item = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
        item.transform.position = parent.position;
        item.transform.localScale = scale;
        // A random offset in [0, random] gets a negative sign half the time, since Random.Range(0,
        // 2) returns 0 or 1.
        float randomize = UnityEngine.Random.Range(0f, random);
        randomize = UnityEngine.Random.Range(0, 2) == 0 ? randomize * -1 : randomize * 1;
        // Items left of x = -100 get +1 and all others get -1, and the rounded offset is added.
        // For example, x = -150 with offset -1.4 passes 1 + (-1) = 0 to boom.
        var directionMultiplier = 0;
        if(item.transform.position.x < -100)
        {
            directionMultiplier = 1;
        }
        else
        {
            directionMultiplier = -1;
        }
        
        item.GetComponent<CollectedItem>().sid = sid;
        item.GetComponent<CollectedItem>().achievement = true;
        NGUITools.SetActive(item.GetComponent<CollectedItem>().shine, true);
        item.GetComponent<CollectedItem>().StartCoroutine(
            item.GetComponent<CollectedItem>().boom(true, Vector3.zero, 1.5f, (directionMultiplier + Mathf.RoundToInt(randomize)))
        );
        OverDepthItems.instance.LastObjectSpawned(item);
    }
    
}
