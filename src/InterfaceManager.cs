/*
 * Slides groups of HUD objects between shown and hidden positions with TweenPosition components,
 * and opens or closes the friend panel. Awake bundles the inspector objects into named Groups and
 * maps each to a wanted visibility flag; 0.2 after Start, the friend-button positions and every
 * group's shown and hidden positions are captured from the current layout. SwitchInterface sets
 * the flags for a preset state and animates only groups whose current state differs, then raises
 * OnInterfaceSwitch. Open and close calls replay the friend button, friend panel and optional
 * extra panel tweens, and move the stop button according to screen aspect.
 */
using System;
using System.Collections.Generic;
using GameServices;
using UnityEngine;

public class InterfaceManager : MonoBehaviour
{
    /// <summary>
    /// Receives true when the full interface is shown and false for every other state.
    /// </summary>
    public delegate void interfaceSwitch(bool enabled);

    private static InterfaceManager _instance;

    /// <summary>
    /// True after any SwitchInterface call with a state other than Full.
    /// </summary>
    public bool isHide;
    public bool friendPanelOn = false;
    /// <summary>
    /// Assigned in the inspector; each object needs a TweenPosition whose "to" value is its hidden
    /// position.
    /// </summary>
    public GameObject[] CoinsGroup;
    public GameObject[] ExpGroup;
    public GameObject[] BottomGroup;
    public GameObject friendPanel;
    public GameObject friendBtn;
    /// <summary>
    /// May be left empty; every use of its tween is guarded against null.
    /// </summary>
    public GameObject additionalPanel;

    private Group coinsGroup;
    private Group expGroup;
    private Group friendBtnGroup;
    private Group friendPanelGroup;
    private Group notFriendPanelGroup;
    private Group bottomGroup;

    public static InterfaceManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InterfaceManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Wanted visibility per group, true meaning shown. SwitchInterface compares these flags with
    /// each Group's isHide to decide what to animate.
    /// </summary>
    public Dictionary<Group, bool> groups;

    /// <summary>
    /// Friend button positions: disabled is LeftOffset to the left of the layout position, hidden
    /// is the layout position itself, and shown is RightOffset to the right.
    /// </summary>
    private Vector3 _disablePosFriendBtn;
    private Vector3 _hidePosFriendBtn;
    private Vector3 _showPosFriendBtn;
    private Vector3 _hidePosFriendPanel;
    private Vector3 _showPosFriendPanel;
    private Vector3 _hideNotFriendBttn;
    private Vector3 _showNotFriendBttn;

    /// <summary>
    /// Offsets in local units; with the button laid out at x = -400, disabled is -650 and shown is
    /// 104.
    /// </summary>
    const int RightOffset = 504;
    const int LeftOffset = 250;

    private TweenPosition friendBtnTween;
    private TweenPosition friendPanelTween;
    private TweenPosition notFriendTween;

    /// <summary>
    /// Set once the positions are captured; before that, the tween targets below are all zero
    /// vectors.
    /// </summary>
    public bool isInitialized;

    /// <summary>
    /// Raised after the positions are captured and isInitialized is set.
    /// </summary>
    public System.Action OnInterfaceInit;

    public static event interfaceSwitch OnInterfaceSwitch;

    private void Awake()
    {
        coinsGroup = new Group("coins", CoinsGroup);
        expGroup = new Group("exp", ExpGroup);
        // Single objects are wrapped in one-element arrays so they can run through the same show
        // and hide logic as the multi-object groups.
        friendBtnGroup = new Group("friend", new GameObject[1] {friendBtn});
        friendPanelGroup = new Group("friendPanel", new GameObject[1] {friendPanel});
        notFriendPanelGroup = new Group("notFriend", new GameObject[1] {additionalPanel});
        bottomGroup = new Group("bottom", BottomGroup);

        // All groups start as wanted-visible, which matches the layout when positions are
        // captured.
        groups = new Dictionary<Group, bool>()
        {
            {coinsGroup, true},
            {expGroup, true},
            {friendBtnGroup, true},
            {friendPanelGroup, true},
            {bottomGroup, true},
            {notFriendPanelGroup, true}
        };

        friendBtnTween = friendBtn.GetComponent<TweenPosition>();
        friendPanelTween = friendPanel.GetComponent<TweenPosition>();
        // additionalPanel may be missing; the null check keeps notFriendTween null instead of
        // throwing.
        notFriendTween = additionalPanel == null ? null : additionalPanel.GetComponent<TweenPosition>();
    }

    private float aspect;

    private void Start()
    {
        // Aspect is read once, so a later window resize does not change how the stop button moves.
        aspect = Camera.main.aspect;

        // The 0.2 delay lets the layout settle before positions are read from it.
        InvokeProxy.Invoke(this, InitFriendBtnPos, 0.2f);
        isHide = false;
    }

    private void InitFriendBtnPos()
    {
        // Must run while the button still sits at its laid-out hidden position, because every
        // friend-button position is derived from it.
        _disablePosFriendBtn = new Vector3(friendBtn.transform.localPosition.x - LeftOffset,
            friendBtn.transform.localPosition.y);
        _hidePosFriendBtn = new Vector3(friendBtn.transform.localPosition.x, friendBtn.transform.localPosition.y);
        _showPosFriendBtn = new Vector3(friendBtn.transform.localPosition.x + RightOffset,
            friendBtn.transform.localPosition.y);

        _hidePosFriendPanel = friendPanel.transform.localPosition;
        // The open panel sits where the shown button sits, 6 units lower.
        _showPosFriendPanel = new Vector3(_showPosFriendBtn.x, _showPosFriendBtn.y - 6, _showPosFriendBtn.z);

        if (notFriendTween != null)
        {
            // For the extra panel, the tween's configured "to" counts as hidden and its current
            // position as shown.
            _hideNotFriendBttn = notFriendTween.to;
            _showNotFriendBttn = additionalPanel.transform.localPosition;
        }

        // Refresh appends to Shown and Hiden, so calling it again would add a second set of
        // positions to each group.
        foreach (var pair in groups)
        {
            pair.Key.Refresh();
        }

        // Parks the friend panel at the button's disabled x while keeping its own y.
        friendPanel.transform.localPosition =
            new Vector3(friendBtn.transform.localPosition.x - LeftOffset, friendPanel.transform.localPosition.y);

        isInitialized = true;

        OnInterfaceInit?.Invoke();
    }


    /// <summary>
    /// Set the wanted flags first, then animate every group whose hidden state disagrees with its
    /// flag; groups already in the wanted state are left alone.
    /// </summary>
    public void SwitchInterface(InterfaceState interfaceState)
    {
        ChangeInterfaceVisibility(interfaceState);

        foreach (KeyValuePair<Group, bool> pair in groups)
        {
            if (pair.Key.isHide && pair.Value)
            {
                ShowGroup(pair.Key);
            }
            else if (!pair.Key.isHide && !pair.Value)
            {
                HideGroup(pair.Key);
            }
        }

        bool hudEnable;

        // Only Full counts as the HUD being enabled; every partial state reports false to
        // listeners.
        if (interfaceState == InterfaceState.Full)
        {
            hudEnable = true;
            isHide = false;
        }
        else
        {
            hudEnable = false;
            isHide = true;
        }

        OnInterfaceSwitch?.Invoke(hudEnable);
    }

    /// <summary>
    /// Writes the wanted flag of each group for the given preset and then starts TopPanelBridge's
    /// position coroutine.
    /// </summary>
    private void ChangeInterfaceVisibility(InterfaceState interfaceState)
    {
        // The keys are copied first because assigning through the indexer while enumerating the
        // dictionary's own keys would throw.
        Group[] copy = new Group[groups.Keys.Count];
        groups.Keys.CopyTo(copy, 0);
        
        switch (interfaceState)
        {
            case InterfaceState.Full:
                foreach (Group copiedGroup in copy)
                {
                    groups[copiedGroup] = true;
                }

                break;
            // AllTop and TopLeftAndRight set the same flags here; the only difference among the
            // top-only presets is whether the exp group stays.
            case InterfaceState.AllTop:
                groups[coinsGroup] = true;
                groups[expGroup] = true;
                groups[bottomGroup] = false;
                groups[friendPanelGroup] = false;
                groups[notFriendPanelGroup] = false;
                groups[friendBtnGroup] = false;
                break;
            case InterfaceState.TopLeftAndRight:
                groups[coinsGroup] = true;
                groups[expGroup] = true;
                groups[bottomGroup] = false;
                groups[friendPanelGroup] = false;
                groups[notFriendPanelGroup] = false;
                groups[friendBtnGroup] = false;
                break;
            case InterfaceState.TopLeftOnly:
                groups[coinsGroup] = true;
                groups[expGroup] = false;
                groups[bottomGroup] = false;
                groups[friendPanelGroup] = false;
                groups[notFriendPanelGroup] = false;
                groups[friendBtnGroup] = false;
                break;
            case InterfaceState.None:
                foreach (Group copiedGroup in copy)
                {
                    groups[copiedGroup] = false;
                }
                break;
        }

        StartCoroutine(TopPanelBridge.UIPanel.FillPositions());
    }

    /// <summary>
    /// Toggles the panel and then flips friendPanelOn, so the open and close methods run while the
    /// flag still holds the old state. Both world-check branches call OpenFriendPanel.
    /// </summary>
    public void SwitchFriendPanel()
    {
        if (!friendPanelOn)
        {
            if (WorldManager.instance.IsFriendWorld && !WorldManager.instance.IsTeachPhase)
            {
                OpenFriendPanel();
            }
            else
            {
                OpenFriendPanel();
            }
        }
        else
        {
            CloseFriendPanel();
        }

        friendPanelOn = !friendPanelOn;
        
        ChangeStopWorkButonPosition();
    }

    /// <summary>
    /// Opens the panel only when it is closed; an already open panel is left as it is and the flag
    /// is set to true.
    /// </summary>
    public void OpenFriends()
    {
        if (!friendPanelOn)
        {
            if (WorldManager.instance.IsFriendWorld && !WorldManager.instance.IsTeachPhase)
            {
                OpenFriendPanel();
            }
            else
            {
                OpenFriendPanel();
            }
        }

        friendPanelOn = true;
        ChangeStopWorkButonPosition();
    }

    /// <summary>
    /// Each tween restarts from factor 0 with fresh endpoints, so an open that interrupts a running
    /// close jumps to the hidden start.
    /// </summary>
    private void OpenFriendPanel()
    {
        friendPanelTween.tweenFactor = 0;
        friendPanelTween.from = _hidePosFriendPanel;
        friendPanelTween.to = _showPosFriendPanel;
        friendPanelTween.PlayForward();

        friendBtnTween.tweenFactor = 0;
        friendBtnTween.from = _hidePosFriendBtn;
        friendBtnTween.to = _showPosFriendBtn;
        friendBtnTween.PlayForward();

        if (notFriendTween != null)
        {
            notFriendTween.from = _showNotFriendBttn;
            notFriendTween.to = _hideNotFriendBttn;
            notFriendTween.tweenFactor = 0;
            // The extra panel slides away in 0.2 on open and returns in 0.5 on close.
            notFriendTween.duration = .2f;
            notFriendTween.PlayForward();
        }
    }

    private void CloseFriendPanel()
    {
        friendPanelTween.tweenFactor = 0;
        friendPanelTween.from = _showPosFriendPanel;
        friendPanelTween.to = _hidePosFriendPanel;
        friendPanelTween.PlayForward();

        friendBtnTween.tweenFactor = 0;
        friendBtnTween.from = _showPosFriendBtn;
        friendBtnTween.to = _hidePosFriendBtn;
        friendBtnTween.PlayForward();

        if (notFriendTween != null)
        {
            notFriendTween.from = _hideNotFriendBttn;
            notFriendTween.to = _showNotFriendBttn;
            notFriendTween.tweenFactor = 0;
            notFriendTween.duration = .5f;
            notFriendTween.PlayForward();
        }
    }


    /// <summary>
    /// Screens of aspect 1.7 or wider, such as 16:9 at about 1.78, shift the stop button along x;
    /// screens of 1.5 or narrower, such as 4:3 at about 1.33, shift it along y. Aspects between 1.5
    /// and 1.7 leave it in place.
    /// </summary>
    private void ChangeStopWorkButonPosition()
    {
        var stopButton = TopPanelBridge.UIPanel.GetStopButton();
        
        if (friendPanelOn && aspect >= 1.7f)
        {
            // Moving away is fast at 0.4 while moving back takes 2, in both branches.
            iTween.MoveTo(stopButton, iTween.Hash("x", 65f, "islocal", true, "time", .4f));
        }
        else if (!friendPanelOn && aspect >= 1.7f)
        {
            iTween.MoveTo(stopButton, iTween.Hash("x", 0, "islocal", true, "time", 2f));
        }
        
        if (friendPanelOn && aspect <= 1.5f)
        {
            iTween.MoveTo(stopButton, iTween.Hash("y", -160f, "islocal", true, "time", .4f));
        }
        else if (!friendPanelOn && aspect <= 1.5f)
        {
            iTween.MoveTo(stopButton, iTween.Hash("y", -327, "islocal", true, "time", 2f));
        }
    }

    /// <summary>
    /// Marks the group shown and restarts each object's tween toward its shown position. The friend
    /// button and friend panel end at their open or closed spots depending on friendPanelOn, and
    /// the extra panel stays hidden while the friend panel is open.
    /// </summary>
    private void ShowGroup(Group group)
    {
        group.isHide = false;

        for (int i = 0; i < group.objects.Count; i++)
        {
            // Null objects and objects without a TweenPosition are skipped one by one, so the rest
            // of the group still moves.
            if (group.objects[i] == null)
                continue;

            TweenPosition tween = group.objects[i].GetComponent<TweenPosition>();

            if (tween == null)
                continue;

            if (group.Name == "notFriend")
            {
                if (friendPanelOn)
                    continue;
                // The endpoints are set on the cached notFriendTween, then tween, the component
                // found on the group's object, is played.
                notFriendTween.tweenFactor = 0;
                notFriendTween.from = _hideNotFriendBttn;
                notFriendTween.to = _showNotFriendBttn;
                tween.PlayForward();
            }
            else if (group.Name != "friendPanel" && group.Name != "friend")
            {
                tween.tweenFactor = 0;
                // Shown and Hiden are read at index i, the same index used for objects.
                tween.from = group.Hiden[i];
                tween.to = group.Shown[i];
                tween.PlayForward();
            }
            else
            {
                if (group.Name == "friendPanel")
                {
                    if (friendPanelOn)
                    {
                        // The button starts at its disabled spot and the panel at its hidden spot,
                        // even if they were elsewhere before.
                        tween.from = _hidePosFriendPanel;
                        tween.to = _showPosFriendPanel;
                    }
                    else
                    {
                        tween.from = _hidePosFriendPanel;
                        tween.to = _hidePosFriendPanel;
                    }

                    tween.tweenFactor = 0;
                    tween.PlayForward();

                }
                else if (group.Name == "friend")
                {
                    if (friendPanelOn)
                    {
                        tween.from = _disablePosFriendBtn;
                        tween.to = _showPosFriendBtn;
                    }
                    else
                    {
                        tween.from = _disablePosFriendBtn;
                        tween.to = _hidePosFriendBtn;
                    }

                    tween.tweenFactor = 0;
                    tween.PlayForward();
                }
            }
        }
    }

    /// <summary>
    /// Marks the group hidden and plays each object's tween toward its hidden spot. The friend
    /// button goes to its disabled position and the friend panel to its hidden one, starting from
    /// wherever friendPanelOn says they are.
    /// </summary>
    private void HideGroup(Group group)
    {
        group.isHide = true;

        for (int i = 0; i < group.objects.Count; i++)
        {
            if (group.objects[i] == null)
                continue;

            TweenPosition tween = group.objects[i].GetComponent<TweenPosition>();

            if (tween == null)
                continue;

            // The extra panel's group also passes the general check below, so Shown and Hiden at
            // index i overwrite the endpoints set here.
            if (group.Name == "notFriend")
            {
                notFriendTween.tweenFactor = 0;
                notFriendTween.from = _showNotFriendBttn;
                notFriendTween.to = _hideNotFriendBttn;
            }

            if (group.Name != "friendPanel" && group.Name != "friend")
            {
                tween.tweenFactor = 0;
                tween.to = group.Hiden[i];
                tween.from = group.Shown[i];
            }

            if (group.Name == "friendPanel")
            {
                if (friendPanelOn)
                {
                    tween.from = _showPosFriendPanel;
                }
                else
                {
                    tween.from = _hidePosFriendPanel;
                }

                tween.to = _hidePosFriendPanel;
                tween.tweenFactor = 0;
            }

            if (group.Name == "friend")
            {
                if (friendPanelOn)
                {
                    tween.from = _showPosFriendBtn;
                }
                else
                {
                    tween.from = _hidePosFriendBtn;
                }

                tween.to = _disablePosFriendBtn;
                tween.tweenFactor = 0;
            }


            // Play runs for every object whether or not a branch above matched.
            tween.PlayForward();
        }
    }
}

/// <summary>
/// Pairs a set of objects with the shown and hidden local positions captured for each of them, plus
/// the group's current hidden state.
/// </summary>
public class Group
{
    public List<Vector3> Shown { get; set; }
    /// <summary>
    /// Filled by Refresh from each object's TweenPosition "to" value.
    /// </summary>
    public List<Vector3> Hiden { get; set; }
    public string Name { get; set; }
    public List<GameObject> objects { get; set; }
    
    public bool isHide { get; set; }

    /// <summary>
    /// The array is copied into a new list, so later changes to the inspector array do not change
    /// the group.
    /// </summary>
    public Group(string name, GameObject[] objects)
    {
        this.Name = name;
        this.objects = new List<GameObject>(objects);
        Shown = new List<Vector3>();
        Hiden = new List<Vector3>();
    }
    
    /// <summary>
    /// Records each non-null object's tween "to" as its hidden spot and its current local position
    /// as its shown spot; an object without a TweenPosition throws here.
    /// </summary>
    public void Refresh()
    {
        foreach (GameObject obj in objects)
        {
            if (obj != null)
            {
                Hiden.Add(obj.GetComponent<TweenPosition>().to);
                Shown.Add(obj.transform.localPosition);
            }
        }
    }
}
