/*
 * Drives one territory icon on the travel map. Awake resolves the territory sid from the object's
 * name, or from the saved last scene name for the object named HomeButton, then fetches its
 * TravelData and hides the icon if none exists. Each time the icon is enabled it recomputes the
 * level lock, starts an expedition countdown when one applies, and marks the currently loaded
 * scene with an animated check mark. A click closes the travel window, returns home, opens a
 * materials payment window for expeditions, or loads the territory; a completed payment comes back
 * through MaterialsTakenEvent.
 */
using System;
using System.Collections;
using System.Linq;
using GameDataModel;
using SaveManagerNamespace;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class TerritoryItem : MonoBehaviour
{
    /// <summary>
    /// Set by Highlight; true while this icon is the one being pointed out.
    /// </summary>
    public bool IsHighlight { get; private set; }
    public string sid;

    [SerializeField] private UISprite activeSprite;
    [SerializeField] private UISprite blockSprite;

    public bool isTreasureIsland;
    public TweenScale tweenScale;
    public GameObject particles;
    public GameObject checkMark;
    public GameObject shine;
    public GameObject shineRound;

    private bool isOpen;
    /// <summary>
    /// Set on every item by Highlight; when true, TickOn keeps the shine hidden on the
    /// current-scene item so that only the highlighted icon shines.
    /// </summary>
    public bool fromHelp;
    /// <summary>
    /// Built once in Awake; the locked-state tooltip text, combining a locale entry with the
    /// required level.
    /// </summary>
    private string tipMessage;
    private TravelData travelData;
    [SerializeField] private UILabel timerLabel;
    private static string TENTSID = string.Empty;

    private void Awake()
    {
        if (name == "HomeButton")
        {
            sid = WorldManager.instance.IsFriendWorld ? PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString() : PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString();
        }
        else
        {
            sid = name;
        }

        // int.Parse throws on an object name that is not an integer, so territory objects other
        // than HomeButton must be named with their numeric id.
        if (!GameData.GetModel<TravelDataModel>().Contains(int.Parse(sid)))
        {
            Debug.LogWarning("travelDataModel is null for: " + sid);
            gameObject.SetActive(false);
            return;
        }

        travelData = GameData.GetModel<TravelDataModel>().GetTravel(int.Parse(sid));

        tipMessage = Locale.Concat("flash:1512656534301", travelData.Level.ToString());

        // Subscribed here and removed only in OnDestroy, so a disabled item still reacts when the
        // payment for its sid completes.
        MaterialsPriceWindow.MaterialsTakenEvent += OnMaterialsTaken;
    }

    private void InitExpedition()
    {
        // Only expeditions have a time window. Past timeEnd the icon is hidden whatever the level,
        // a locked expedition keeps its timer hidden, and before timeStart the label stays hidden
        // and empty.
        if (travelData.LandType == LandType.Expedition)
        {
            var time = UnixTime.instance.GetNowTime();
            if (time >= travelData.timeEnd)
            {
                NGUITools.SetActive(gameObject, false);
                return;
            }

            if (!isOpen)
            {
                return;
            }

            NGUITools.SetActive(timerLabel.gameObject, false);
            timerLabel.text = string.Empty;

            if (time >= travelData.timeStart && time < travelData.timeEnd)
            {
                var timeLeft = travelData.timeEnd - time;
                NGUITools.SetActive(timerLabel.gameObject, true);
                timerLabel.text = TimeConverter.timeToDays(timeLeft);

                // Removing first keeps a single OnTick handler even when OnEnable runs repeatedly.
                Timer.OnTick -= OnTick;
                Timer.OnTick += OnTick;
            }
        }
    }

    private void CheckOpen()
    {
        // Example: user level 5 against travel Level 7 gives isOpen false, so blockSprite is shown
        // instead of activeSprite.
        isOpen = User.instance.userLevel >= travelData.Level;
        if (activeSprite != null)
        {
            NGUITools.SetActive(activeSprite.gameObject, isOpen);
        }

        if (blockSprite != null)
        {
            NGUITools.SetActive(blockSprite.gameObject, !isOpen);
        }
    }

    private void OnClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        // Clicking the scene that is already loaded just closes the map, except in a friend's
        // world, where the click goes on like any other.
        if (Application.loadedLevelName == sid && WorldManager.instance.IsFriendWorld == false)
        {
            WindowManager.instance.GetWindow(WindowUtility.travelWindow).CloseWindow();
            return;
        }
        
        if (name == "HomeButton")
        {
            if (!FriendScrollItem.canClick)
                return;

            // On the treasure island, home is reached only with an empty ship hold; otherwise the
            // click falls through to the ordinary territory checks with this item's sid.
            if (WorldManager.instance.IsTreasureIslandWorld)
            {
                var shipWindow = WindowManager.instance.GetWindow(WindowUtility.shipWindow) as ShipWindow;

                if (shipWindow != null && shipWindow.IsHoldEmpty())
                {
                    ReturnHome();
                    return;
                }
            }
            else
            {
                ReturnHome();
                return;
            }
        }

        var travelWindow = WindowManager.instance.GetWindow(WindowUtility.travelWindow) as TravelWindow;
        // Locked territories ignore the click. Expeditions first charge materials through the
        // price window, and loading waits for MaterialsTakenEvent.
        if (travelWindow.CheckIfZoneOpened(sid))
        {
            if (travelData.LandType == LandType.Expedition)
            {
                Hashtable contentParams = new Hashtable();
                contentParams.Add("sid", int.Parse(sid));
                contentParams.Add("title", Lang.localeDictionary[travelData.title]);
                contentParams.Add("desc", Lang.localeDictionary[travelData.description]);
                contentParams.Add("ok", Lang.localeDictionary["flash:1506503472388"]);
                contentParams.Add("materials", travelData.Charge.AsDictionary);

                WindowManager.instance.AddWindowToQueue(WindowUtility.materialsPriceWindow, WindowPriority.OverOtherWindows, contentParams);
            }
            else
            {
                LoadTerritory(sid);
            }
        }

    }

    private void OnMaterialsTaken(int sid)
    {
        // The event reaches every subscribed item, so only the one whose numeric sid matches
        // loads.
        if (sid == int.Parse(this.sid))
        {
            LoadTerritory(this.sid);
        }
    }

    private void OnTick()
    {
        // Once timeEnd is reached the handler unsubscribes and hides the icon, the same rule
        // InitExpedition applies on enable.
        var timeLeft = travelData.timeEnd - UnixTime.instance.GetNowTime();

        if (timeLeft > 0)
        {
            timerLabel.text = TimeConverter.timeToDays(timeLeft);
        }
        else
        {
            Timer.OnTick -= OnTick;
            NGUITools.SetActive(gameObject, false);
        }
    }

    public void ReturnHome()
    {
        LoadTerritory("150");
    }

    /// <summary>
    /// Friend data is cleared before the travel starts; then the loading window is queued with the
    /// island id and the travel window is closed.
    /// </summary>
    private void LoadTerritory(string sid)
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            FriendData.instance.ClearFriendData();
        }

        TravelManager.instance.LoadTerritory(sid, TravelType.ToOwnIsland);

        Hashtable contentParams = new Hashtable();
        contentParams.Add("islandId", sid);

        WindowManager.instance.AddWindowToQueue(WindowUtility.travelLoadWindow, WindowPriority.Normal, contentParams);

        WindowManager.instance.GetWindow(WindowUtility.travelWindow).CloseWindow();
    }

    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // Locked items show the required-level message built in Awake, and open ones show a
            // tooltip looked up by sid; both stay for 60 seconds.
            if (User.instance.userLevel < travelData.Level)
            {
                ToolTipManager.instance.showTime = 60f;
                ToolTipManager.instance.ShowToolTipMessage(transform.root.gameObject,
                    gameObject, tipMessage, Vector2.one, new Vector2(-10, 90), false, false);
            }
            else
            {
                ToolTipManager.instance.showTime = 60f;
                ToolTipManager.instance.ShowToolTipBySidAutoTitle(transform.root.gameObject,
                    gameObject, sid, Vector2.one, new Vector2(-10, 90));
            }
        }
    }

    public void Highlight(bool light)
    {
        if (light)
        {
            // Clears the shine on every item and flags them all fromHelp, so only this item ends
            // up shining.
            var items = (WindowManager.instance.GetWindow<TravelWindow>(WindowUtility.travelWindow)).territories;

            foreach (var territory in items)
            {
                territory.fromHelp = true;
                NGUITools.SetActive(territory.shine, false);
            }

            NGUITools.SetActive(shine, true);
            iTween.ScaleFrom(shine,
                iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "delay", .5f, "time", 0.8f));


            NGUITools.SetActive(shineRound, false);
            // After 1.15 seconds EffectOn turns on the particles and the scale tween.
            InvokeProxy.Invoke(this, EffectOn, 1.15f);
        }

        IsHighlight = light;
    }

    private void OnEnable()
    {
        CheckOpen();
        InitExpedition();
        NGUITools.SetActive(shineRound, true);
        // The current scene's item starts with its check mark and shine hidden; TickOn reveals
        // them one second later.
        if (sid == Application.loadedLevelName)
        {
            NGUITools.SetActive(checkMark, false);
            NGUITools.SetActive(shine, false);

            if (checkMark != null)
            {
                // ScaleFrom animates from zero up to the current scale, so a scale left below 1 by
                // an interrupted tween is restored first.
                if (checkMark.transform.localScale.x < 1)
                {
                    checkMark.transform.localScale = Vector3.one;
                }
            }

            if (checkMark != null)
            {
                iTween.ScaleFrom(checkMark,
                    iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 0.8f));
            }

            InvokeProxy.Invoke(this, TickOn , 1);
        }
        else
        {
            NGUITools.SetActive(checkMark, false);
            NGUITools.SetActive(shine, false);
        }

        NGUITools.SetActive(particles, false);

        if (tweenScale != null && tweenScale.enabled)
        {
            tweenScale.enabled = false;
        }
    }

    private void EffectOn()
    {
        NGUITools.SetActive(particles, true);

        // Removes any running iTween so it cannot fight the TweenScale, and resets the scale
        // before enabling it.
        Destroy(GetComponent<iTween>());
        transform.localScale = Vector3.one;
        tweenScale.enabled = true;
    }

    private void TickOn()
    {
        NGUITools.SetActive(checkMark, true);
        if (fromHelp == false)
        {
            NGUITools.SetActive(shine, true);
        }
        else
        {
            NGUITools.SetActive(shine, false);
        }
    }

    private void OnDisable()
    {
        Timer.OnTick -= OnTick;
    }

    private void OnDestroy()
    {
        // OnDisable may already have removed OnTick; removing a delegate that is not subscribed
        // does nothing.
        Timer.OnTick -= OnTick;

        MaterialsPriceWindow.MaterialsTakenEvent -= OnMaterialsTaken;
    }
}
