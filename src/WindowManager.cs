/*
 * Keeps a priority-ordered queue of UI windows and shows the front entry. Windows are built from
 * named prefabs on first request and cached for reuse. AddWindowToQueue places each request by
 * priority, lets queued windows react to it, and opens the front window when needed.
 * Window.OnCloseWindow calls OnWindowClose, which drops the entry and moves on to the next window.
 * When the queue runs out, OnCloseLastWindow fires, and this component itself handles it through
 * SetInterfaceFull.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class WindowManager : MonoBehaviour {

    /// <summary>
    /// Filled lazily by the instance getter, which searches the scene until it finds one.
    /// </summary>
    private static WindowManager _instance;

    public List<GameObject> windowsPrefabs;

    public Dictionary<string, GameObject> windows;

    public Dictionary<string, Window> windowsInstances;

    public WindowManagerHelper helper;

    public delegate void closeLastWindow();

    public static event closeLastWindow OnCloseLastWindow;

    public delegate void openFirstWindow(Window wnd);

    public static event openFirstWindow OnOpenFirstWindow;

    /// <summary>
    /// Index 0 is the window that is shown or about to open. The order comes from the priority
    /// rules in AddWindowToQueue.
    /// </summary>
    private List<WindowQueueObject> windowsQueue;

    /// <summary>
    /// Grows by one for every queued request, so each WindowQueueObject id is unique for this
    /// manager's lifetime, even when the same window is queued twice.
    /// </summary>
    private int lastWindowId;

    private GameObject root;

    /// <summary>
    /// Records whether the OnInterfaceInit subscription made by OpenWindowFromQueue has been
    /// removed again.
    /// </summary>
    private bool isInterfaceInit;

    public static WindowManager instance {
        get {
            // Unity's overloaded null check also catches a destroyed component. If no
            // WindowManager exists in the scene, this returns null.
            if(_instance == null)
                _instance = FindObjectOfType<WindowManager>();
            return _instance;
        }
    }

    void Start () {
        root = FindObjectOfType<UIRoot>().gameObject;
        windowsQueue = new List<WindowQueueObject>();
        windowsInstances = new Dictionary<string, Window>();
        windows = new Dictionary<string, GameObject>();
        foreach(GameObject window in windowsPrefabs) {
            // Prefab names become the lookup keys. Two prefabs with the same name make
            // Dictionary.Add throw here.
            windows.Add(window.name, window);
        }

        lastWindowId = 0;
        // Both events are static and outlive this object, so OnDestroy must remove these handlers.
        Window.OnCloseWindow += OnWindowClose;

        OnCloseLastWindow += SetInterfaceFull;
        helper = new WindowManagerHelper();
    }

    void OnDestroy() {
        Window.OnCloseWindow -= OnWindowClose;
        OnCloseLastWindow -= SetInterfaceFull;
    }

    /// <summary>
    /// Compares each delegate in the invocation list with the given one, letting callers avoid
    /// subscribing the same handler twice.
    /// </summary>
    public static bool IsEventHandlerRegistered(openFirstWindow searchDel) {
        if(OnOpenFirstWindow != null && searchDel != null) {
            foreach(Delegate del in OnOpenFirstWindow.GetInvocationList()) {
                if(!(del is openFirstWindow))
                    continue;

                if(del.Equals(searchDel))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A coroutine, so it only runs when passed to StartCoroutine. It clears the queue after a
    /// short wait.
    /// </summary>
    public IEnumerator DelayedClose()
    {
        yield return new WaitForSeconds(0.05f);
        ClearQueue();
    }

    public void AddWindowToQueue(string windowName, WindowPriority priority = WindowPriority.Normal, Hashtable contentParams = null) {

        CustomLogger.DebugLogger.Log(this, "   " + windowName + " " + priority.ToString());

        bool willOpenImmediately = false;
        var window = GetWindow(windowName);

        if(!WindowErrorsController.IsWindowCorrect(window))
            return;

        // The count is taken before the new entry goes in. Zero means the new window becomes the
        // front entry and opens at once.
        int windowsInQueue = windowsQueue.Count;

        var currentWindow = new WindowQueueObject(
            this.lastWindowId,
            windowName,
            priority,
            window,
            contentParams);

        this.lastWindowId++;

        windowsQueue = WindowErrorsController.CheckWindowsQueue(windowsQueue);

        if (windowsInQueue == 0) {
            windowsQueue.Add(currentWindow);
            willOpenImmediately = true;
            if (OnOpenFirstWindow != null) {
                OnOpenFirstWindow(window);
            }
        } else {
            switch (priority) {
                case WindowPriority.EndOfQueue:
                    windowsQueue.Add(currentWindow);
                    break;
                case WindowPriority.Low:
                    // The scan starts at index 1, so a Low window never goes ahead of the front
                    // window. With only one entry, it is appended.
                    if (windowsInQueue > 1) {
                        for (int i = 1; i < windowsInQueue; i++) {
                            if (priority > windowsQueue[i].Priority) {
                                windowsQueue.Insert(i, currentWindow);
                                break;
                            } else if (i + 1 == windowsInQueue) {
                                windowsQueue.Add(currentWindow);
                                break;
                            }
                        }
                    } else {
                        windowsQueue.Add(currentWindow);
                    }

                    break;
                case WindowPriority.Normal:
                case WindowPriority.High:
                    // Inserts before the first entry with a lower priority value, otherwise
                    // appends. With existing values 3, 2, 1 and a new 2, indexes 0 and 1 fail and
                    // index 2 succeeds, so the new entry lands after the equal one. Equal
                    // priorities therefore keep arrival order.
                    for (int i = 0; i < windowsInQueue; i++) {
                        if (priority > windowsQueue[i].Priority) {
                            windowsQueue.Insert(i, currentWindow);
                            break;
                        } else if (i + 1 == windowsInQueue) {
                            windowsQueue.Add(currentWindow);
                            break;
                        }
                    }
                    break;
                case WindowPriority.OverOtherWindows:
                    // Goes straight to the front and is flagged to open even though other windows
                    // are queued.
                    windowsQueue.Insert(0, currentWindow);
                    willOpenImmediately = true;
                    break;
            }
        }

        if (windowsInQueue >= 1) {
            // Iterates a copy and notifies every queued window that passes CanReact, including the
            // new entry if it qualifies.
            var queue = windowsQueue.ToList().Where(WindowErrorsController.CanReact);
            foreach (var q in queue) {
                q.Window.ReactOnOtherWindowOpend(window);
            }
        }

        if (WindowErrorsController.NeedOpenWindow(windowsInstances, willOpenImmediately)) {
            OpenWindowFromQueue();
        }
    }

    public void AddToQueueWithDelay(string windowName, WindowPriority priority, Hashtable contentParams = null, float delay = 0f) {
        StartCoroutine(AddWindowWithDelay(windowName, priority, contentParams, delay));
    }

    IEnumerator AddWindowWithDelay(string windowName, WindowPriority priority, Hashtable contentParams, float delay) {
        yield return new WaitForSeconds(delay);
        AddWindowToQueue(windowName, priority, contentParams);
    }

    void OpenWindowFromQueue() {
        // Until the interface is ready, the method subscribes itself to OnInterfaceInit and
        // returns, so the open is retried later. Removing before adding keeps the handler from
        // being subscribed twice.
        if(!InterfaceManager.instance.isInitialized) {
            InterfaceManager.instance.OnInterfaceInit -= OpenWindowFromQueue;
            InterfaceManager.instance.OnInterfaceInit += OpenWindowFromQueue;
            isInterfaceInit = false;
            return;
        }
        if(!isInterfaceInit) {
            InterfaceManager.instance.OnInterfaceInit -= OpenWindowFromQueue;
            isInterfaceInit = true;
        }
        var first = windowsQueue.First();

        CustomLogger.DebugLogger.Log(this, "   " + first.Name);

        if (WindowErrorsController.CanOpenWindow(first)) {
            InterfaceManager.instance.SwitchInterface(first.Window.InterfaceState);
            // Deeper queues raise the depth offset: three queued entries give 30.
            first.Window.SetDepthModificator(windowsQueue.Count * 10);
            WindowErrorsController.SafeOpenWindow(first);
        } else {
            // A front window that cannot open is dropped rather than left blocking the queue.
            RemoveWindowFromQueue(first.Id);
        }
    }

    /// <summary>
    /// Removes only the first entry with this id, then lets collected items fly away if the queue
    /// is now empty.
    /// </summary>
    public void RemoveWindowFromQueue(int id) {

        for(int i = 0; i < windowsQueue.Count; i++) {
            if (windowsQueue[i].Id == id) {
                windowsQueue.RemoveAt(i);
                FlyAway();
                return;
            }
        }
    }

    void NextWindow() {
        // An empty queue raises OnCloseLastWindow. Otherwise the next window opens, or if none
        // needs opening, the interface switches to the front window's state.
        if(windowsQueue.Count <= 0) {
            if(OnCloseLastWindow!=null)
                OnCloseLastWindow();
        }
        else if (WindowErrorsController.NeedOpenWindow(windowsInstances, false)) {
            OpenWindowFromQueue();
        } else {
            InterfaceManager.instance.SwitchInterface(windowsQueue.First().Window.interfaceState);
        }
    }

    public void RemoveWindowFromQueue(string windowName, bool allFoundWindows = false) {

        // Loops over a copy because each removal changes windowsQueue. Unless allFoundWindows is
        // set, it stops after the first match.
        foreach(var windowQueueObject in windowsQueue.ToList()) {
            if (windowQueueObject.Name == windowName) {
                RemoveWindowFromQueue(windowQueueObject.Id);
                if (!allFoundWindows)
                    return;
            }
        }
    }

    public void ClearQueue() {

        CustomLogger.DebugLogger.Log(this, string.Empty);

        int windowsInQueue = windowsQueue.Count;

        // Goes from back to front, and the empty check ends the loop if closing windows has
        // already emptied the queue.
        for(int i = windowsInQueue-1; i >= 0; i--) {
            if (windowsQueue.Count <= 0)
                break;

            windowsQueue[i].Window.CloseWindow(true);
        }

        if(windowsQueue.Count <= 0 && OnCloseLastWindow != null)
            OnCloseLastWindow();
    }

    public void CloseActionWindows() {
        for(int i = windowsQueue.Count - 1; i >= 0; i--) {
            Type type = windowsQueue[i].Window.GetType();
            // Only windows whose type has IAPAttribute with IsActionWindow set are closed. They
            // close with false, unlike ClearQueue.
            if(Attribute.IsDefined(type, typeof(IAPAttribute))) {
                IAPAttribute attribute = (IAPAttribute)Attribute.GetCustomAttribute(type, typeof(IAPAttribute));
                if(attribute != null && attribute.IsActionWindow) {
                    windowsQueue[i].Window.CloseWindow(false);
                }
            }
        }
    }

    public void OnWindowClose(Window wnd, bool CascadeClose = false) {

        CustomLogger.DebugLogger.Log(this, "   " + wnd.name + "\tcascade = " + CascadeClose);

        // Matches on WindowId rather than the queue id, and removes only the first matching entry.
        var window = windowsQueue.Where(q => q.Window.WindowId == wnd.WindowId).ToList();
        if(window.Count > 0)
            RemoveWindowFromQueue(window.ElementAt(0).Id);

        // With CascadeClose set, the queue does not advance, so a bulk close does not open each
        // next window in turn.
        if(!CascadeClose)
            NextWindow();
    }

    public Window GetWindow(string windowName) {
        Window windowInstance;
        // A cached instance is returned even when it is hidden, so every request for a name shares
        // one object.
        if(windowsInstances.TryGetValue(windowName, out windowInstance)) {
            return windowInstance;
        }

        GameObject windowPrefab;
        windows.TryGetValue(windowName, out windowPrefab);

        if(!WindowErrorsController.IsPrefabNotNull(windowPrefab))
            return null;

        // The new window is parented under the UIRoot found in Start and starts inactive. It shows
        // only when opened from the queue.
        GameObject newWindow = NGUITools.AddChild(root, windowPrefab);
        NGUITools.SetActive(newWindow, false);
        windowInstance = WindowErrorsController.GetScript(newWindow);
        windowsInstances.Add(windowName, windowInstance);
        return windowInstance;
    }

    public bool IsWindowInQueue(string windowName) {
        return windowsQueue.Any<WindowQueueObject>(window => window.Name == windowName);
    }

    public T GetWindow<T>(string windowName) where T: Window {
        Window window = GetWindow(windowName);
        // Returns null both when the window is missing and when it is not of type T.
        return window as T;
    }

    public bool IsWindowOpen(string windowName) {
        Window windowInstance;
        if(windowsInstances.TryGetValue(windowName, out windowInstance)) {
            // A cached window counts as open only while it is active in the hierarchy. A name that
            // was never built gives false.
            return windowInstance.gameObject.activeInHierarchy;
        }
        return false;
    }

    public List<WindowQueueObject> WindowsQueue {
        get {
            return windowsQueue;
        }
    }

    public bool IsQueueEmpty() {
        return windowsQueue.Count <= 0;
    }

    public void UpdateWindowInstances() {
        // Unity's null check finds destroyed windows. The list is copied before removal so the
        // dictionary is not changed during enumeration.
        IEnumerable<KeyValuePair<string, Window>> result = windowsInstances.Where(windowInstance =>
            windowInstance.Value == null || windowInstance.Value.gameObject == null).ToList();

        foreach (KeyValuePair<string, Window> pair in result) {
            windowsInstances.Remove(pair.Key);
        }
    }

    void SetInterfaceFull() {
        // During the teach phase, the full interface comes back only while buttons may be clicked.
        // Outside it, replace mode blocks the switch.
        if (WorldManager.instance.IsTeachPhase ) {
            if (UIButton.canBeClicked)
                InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
        } else if (!App.instance.replaceMode) {
            InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
        }
    }

    void FlyAway() {
        // Runs after each removal by id. Once the queue is empty and the over-depth container
        // holds items, each child's CollectedItem flies away.
        if (IsQueueEmpty() && OverDepthItems.instance.CheckIfOverdepthContaints()) {
            foreach (Transform item in OverDepthItems.instance.transform) {
                item.gameObject.GetComponent<CollectedItem>().FlyAway();
            }
        }
    }
}

/// <summary>
/// An entry in the window queue. The id and name are fixed, Priority can change, and Window and
/// ContentParams are set only by the full constructor.
/// </summary>
public class WindowQueueObject {
    private readonly int id;
    private readonly string name;

    /// <summary>
    /// This constructor sets only the id, so Name, Window and ContentParams stay null.
    /// </summary>
    public WindowQueueObject(int id) {
        this.id = id;
    }

    public WindowQueueObject(
        int id,
        string name,
        WindowPriority priority,
        Window window,
        Hashtable contentParams) {
        this.id = id;
        this.name = name;
        this.Priority = priority;
        this.Window = window;
        this.ContentParams = contentParams;
    }

    public int Id {
        get {
            return id;
        }
    }

    public string Name {
        get {
            return name;
        }
    }

    public WindowPriority Priority {
        get;
        set;
    }

    public Window Window {
        get;
        private set;
    }

    public Hashtable ContentParams {
        get;
        private set;
    }
}
