/*
 * Loading screen shown while travelling between territories. OpenWindow hooks UnparentWindow to
 * TravelManager.OnTerritoryLoad, then Initialization sets the title, subscribes FlyAway to
 * UnitPool.OnAllUnitsLoad, loads the picture and fades the clouds in. UnparentWindow lets the
 * screen survive the scene change. FlyAway runs once all units are loaded; it fades the screen
 * out, frees the picture and destroys it.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class TravelLoadWindow : Window
{
    public UI2DSprite mainSprite;
    private Sprite loadedSprite;

    public UILabel titleLabel;
    public GameObject sprite;

    public TweenAlpha[] tweenClouds;
    public TweenAlpha tweenSprite;

    public void Initialization(string islandId, bool goToFriend = false)
    {
        if (goToFriend)
        {
            titleLabel.text = Lang.localeDictionary["flash:1382952380329"];
        }
        else
        {
            var title = Lang.GetTitle(int.Parse(islandId));
            titleLabel.text = Locale.Concat("flash:1432132991867", title);
        }

        Subscribe();
        SetPicture();
        StartCoroutine(FlyHere());
    }

    /// <summary>
    /// Resubscribes after a scene load so FlyAway still fires in the new scene.
    /// </summary>
    private void OnLevelWasLoaded()
    {
        Subscribe();
    }


    private void Subscribe()
    {
        // Removing before adding keeps a single handler however often this runs.
        UnitPool.OnAllUnitsLoad -= this.FlyAway;
        UnitPool.OnAllUnitsLoad += this.FlyAway;
    }

    private void Unscribe()
    {
        UnitPool.OnAllUnitsLoad -= this.FlyAway;
    }
    
    IEnumerator FlyHere()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        foreach (var cloud in tweenClouds)
        {
            cloud.duration = 0.5f;
            cloud.delay = 0.1f;
            NGUITools.SetActive(cloud.gameObject, true);
            cloud.ResetToBeginning();
            cloud.PlayForward();
        }
        tweenSprite.duration = 0.5f;
        tweenSprite.delay = 0.1f;
        NGUITools.SetActive(sprite, true);
        tweenSprite.ResetToBeginning();
        tweenSprite.PlayForward();
    }

    private void SetPicture()
    {
        loadedSprite = Resources.Load<Sprite>("BigSprites/Travel/Travel");
        mainSprite.sprite2D = loadedSprite;
        mainSprite.SetDimensions(702, 522);
    }

    public void UnparentWindow(string arg)
    {
        // Unity's overloaded equality makes a destroyed window compare equal to null, so a late
        // event does nothing.
        if (this == null) return;
        gameObject.transform.parent = null;
        // Without DontDestroyOnLoad the loading screen would be removed along with the old scene.
        DontDestroyOnLoad(gameObject);
        gameObject.name = "TravelLoadWindow_clone";
    }

    private void FlyAway()
    {
        // Unsubscribes first so that a second OnAllUnitsLoad does not run this again.
        Unscribe();
        NGUITools.SetActive(titleLabel.transform.parent.gameObject, false);
        
        foreach (var cloud in tweenClouds)
        {
            cloud.delay = 0f;
            cloud.duration = 0.5f;
            cloud.PlayReverse();
        }
        tweenSprite.delay = 0f;
        tweenSprite.duration = 0.5f;
        tweenSprite.PlayReverse();

        mainSprite.sprite2D = null;
        // The sprite reference is cleared before the asset loaded in SetPicture is unloaded.
        Resources.UnloadAsset(loadedSprite);

        Destroy(gameObject);
    }

    public override void OpenWindow(int id, System.Collections.Hashtable contentParams)
    {
        base.OpenWindow(id, contentParams);
        TravelManager.OnTerritoryLoad += UnparentWindow;

        // goToFriend must be a bool when present; islandId is read as a string and is null if it
        // is not one.
        if (contentParams.ContainsKey("goToFriend"))
        {
            var temp = (bool) contentParams["goToFriend"];
            Initialization(contentParams["islandId"] as string, temp);
        }
        else
        {
            Initialization(contentParams["islandId"] as string, false);
        }
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
    }
}
