/*
 * World map window that lists territory items. OpenWindow can highlight one territory and fix the
 * label of another, then plays the entry animations. Half a second later OpenIconsTween pops the
 * icons in and sets the main camera's culling mask to 0. CloseWindow releases the map sprite,
 * restores the mask to -1 and resets the panels and labels for the next opening. CheckIfZoneOpened
 * applies the same level rule that TerritoryItem uses.
 */
using System.Collections;
using System.Collections.Generic;
using GameDataModel;
using SaveManagerNamespace;
using UnityEngine;

public class TravelWindow : Window {

    #region VARIABLES

    private Dictionary<string, int> zoneOpenLevel;

    public UILabel titleLabel;
    public GameObject topElement;
    public GameObject bottomElement;
    public GameObject backElement;

    public GameObject[] travelElement;
    public GameObject[] backPanels;

    public GameObject upgradeButton;
    public UILabel upgradeLabel;

    public List<TerritoryItem> territories;

    public GameObject loadWindow;
    public UILabel loadWindowLabel;

    public UI2DSprite map1_Sprite;

    private Sprite loadedSprite;

    private AsyncOperation ao;

    private int portMaxLevel = 99;

    private TravelData travelData;

    #endregion

    #region MONOBEHAVIOUR

    private void Start() {
        Translate();
    }

    #endregion

    #region FUNCTIONS

    private void Translate() {
        titleLabel.text = Lang.localeDictionary["flash:1432116737753"];
        if (Application.loadedLevelName == "1") {

            upgradeLabel.text = Lang.localeDictionary["flash:1393580216438"];
        }
        else {
            upgradeLabel.text = Lang.localeDictionary["flash:1382952379764"];
        }
    }

    public void OpenUpgradeWindow() {
        SoundManager.Instance.PlaySingle("Click");
        // In scene "150" the button opens the construct window for the storage entry of the
        // currently picked unit. Elsewhere it queues the loading window for island "150" and
        // starts loading the territory named by the saved last scene.
        if (Application.loadedLevelName == "150")
        {
            var contentParams = new Hashtable();
            var json = GameData.instance.jsonData["storage"][RaycastThrow.Instance.pickedUnit.GetComponent<Unit>().sid];
            contentParams.Add("data", new BuildingJsonParserHelper(json).GetDevelFromJson());
            WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, contentParams);
            CloseWindow();
        }
        else
        {

            if (WorldManager.instance.IsFriendWorld)
            {
                FriendData.instance.ClearFriendData();
            }

            var contentParams = new Hashtable();
            contentParams.Add("islandId", "150");

            WindowManager.instance.AddWindowToQueue(WindowUtility.travelLoadWindow, WindowPriority.Normal, contentParams);

            TravelManager.instance.LoadTerritory(PrefsManager.GetObj(PrefsTypes.LastSceneName).ToString(), TravelType.ToOwnIsland);

            CloseWindow();
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams) {
        base.OpenWindow(id);
        // highlight and title are compared as strings with each item's sid; a missing or
        // non-string title gives null and never matches.
        if (contentParams != null && contentParams.ContainsKey("highlight"))
        {
            foreach (var territoryItem in territories)
            {
                if (territoryItem.sid == contentParams["highlight"] as string)
                {
                    territoryItem.Highlight(true);
                }

                if (territoryItem.sid == contentParams["title"] as string)
                {

                    var label = territoryItem.gameObject.GetComponentInChildren<UILabel>();
                    label.text = Lang.GetTitle(int.Parse(territoryItem.sid));
                    label.enabled = false;
                    // The loop stops at the first title match, so items after it are not checked
                    // for highlight.
                    break;
                }
            }
        }
        
        Destroy(GetComponent<iTween>());
        iTween.ScaleFrom(backElement.gameObject, iTween.Hash("scale", Vector3.zero, "time", .5f));
        // Slides the top and bottom bars in to y 323 and -315; CloseWindow puts them back at 445
        // and -450.
        iTween.MoveTo(topElement.gameObject, iTween.Hash("islocal", true, "y", 323f, "movetopath", true, "time", 1f));
        iTween.MoveTo(bottomElement.gameObject, iTween.Hash("islocal", true, "y", -315f, "movetopath", true, "time", 1f));

        Invoke("OpenIconsTween", .5f);
        SetSprite();
    }

    private void SetSprite()
    {
        loadedSprite = Resources.Load<Sprite>("BigSprites/Travel/western_map");
        map1_Sprite.sprite2D = loadedSprite;
        map1_Sprite.MakePixelPerfect();
    }


    public override void CloseWindow(bool CascadeClose = false) {
        map1_Sprite.sprite2D = null;
        // The sprite is detached before the asset loaded in SetSprite is unloaded.
        Resources.UnloadAsset(loadedSprite);
        base.CloseWindow(CascadeClose);

        // -1 renders every layer again, undoing the 0 set by OpenIconsTween.
        Camera.main.cullingMask = -1;

        ClearObjects();
        topElement.transform.localPosition = new Vector3(0, 445, 0);
        bottomElement.transform.localPosition = new Vector3(0, -450, 0);
        foreach (var element in travelElement) {
            // Labels are emptied here and enabled again by OpenIconsTween.
            element.GetComponentInChildren<UILabel>().text = string.Empty;
        }
    }

    public void OpenIconsTween() {
        // A culling mask of 0 makes the main camera render no layers while the map is open.
        Camera.main.cullingMask = 0;

        // ScaleFrom animates from zero up to the current scale, so a scale left below 1 by an
        // interrupted open is reset first.
        if (backElement.gameObject.transform.localScale.x < 1)
        {
            backElement.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
        foreach (var element in travelElement)
        {
            element.GetComponentInChildren<UILabel>().enabled = true;

            iTween.ScaleFrom(element.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", .8f));
        }
    }

    public bool CheckIfZoneOpened(string zoneId) {
        // Example: user level 10 with travel Level 10 is open, while Level 11 is not. The lookup
        // is also kept in travelData.
        travelData = GameData.GetModel<GameDataModel.TravelDataModel>().GetTravel(int.Parse(zoneId));

        return User.instance.userLevel >= travelData.Level;
    }

    #endregion
}
