/*
 * Animates a collected material icon from where it appeared to its counter on the top panel, then
 * destroys it. boom is the usual entry: it drops the icon, starts a chained bounce through
 * tweenPingPong, and after a delay calls Fly. Fly tweens along a random curved path to the panel
 * position for the sid, unless the interface is hidden; then it goes straight to FlyAway. Both
 * flight paths end in Destroy, through the tween's completion callback and through a 3.5-second
 * backup coroutine. The isFliedAway flag stops boom from launching Fly after FlyAway has already
 * run.
 */
using System;
using System.Collections;
using UnityEngine;

public class CollectedItem : Cloud
{
    public int sid;
    public Vector2 point;
    public GameObject shine;
    public bool achievement;
    public Vector3[] path;
    private Vector3 initPos;
    private int posXAdd;
    private bool isFliedAway;
    private int direction;
    private Hashtable ht = new Hashtable();
    /// <summary>
    /// Pixel scale for the bounce arcs: horizontal random fractions are multiplied by 80 and
    /// vertical ones by 50.
    /// </summary>
    private float tweenModWidth = 80f;
    private float tweenModHeights = 50f;

    /// <summary>
    /// Overrides the base Start without calling it, so camera sizing and sorting-order stacking are
    /// not applied to these icons.
    /// </summary>
    protected override void Start()
    {
        NGUITools.SetActive(shine, true);
    }

    public void Fly()
    {
        NGUITools.SetActive(shine, false);
        // The sprite and target are re-read here, since Fly can be called directly without boom.
        GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(sid);
        initPos = transform.position;
        point = TopPanelBridge.UIPanel.GetPosition(sid);

        //New interface visible
        if (InterfaceManager.instance.isHide)
        {
            FlyAway();
            return;
        }
        else
        {
            SubscribeOnInterface();
        }

        // Three points: the current position, a random midpoint inside the box between start and
        // target, and the target. This gives a different curve on each flight.
        path = new Vector3[] { transform.position, new Vector3(UnityEngine.Random.Range(transform.position.x, point.x), UnityEngine.Random.Range(transform.position.y, point.y), 0), new Vector3(point.x, point.y, 0) };
        SoundManager.Instance.PlaySingle("MaterialFly");
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0.8f, 0.8f, 0.8f), "time", 3f));
        // The completion callback names the private Destroy method, which removes the object once
        // the tween ends.
        iTween.MoveTo(gameObject, iTween.Hash("islocal", false, "path", path, "movetopath", false, "oncomplete", "Destroy", "time", 3f, "easytype", iTween.EaseType.easeInCubic));
        // A backup destroy after 3.5 seconds runs even if the 3-second tween never completes.
        StartCoroutine(CheckObjectForDestroy());
    }

    public override void FlyAway()
    {
        // Checked by boom so that a pending Fly is skipped once the icon has already flown away.
        isFliedAway = true;

        if (InterfaceManager.instance != null)
        {
            InterfaceManager.OnInterfaceSwitch -= switchOffHandler;
        }

        Transform uiPanel = TopPanelBridge.UIPanel.GetTopPanelGameObject().transform;

        // The target is nudged one unit further from the panel's centre x; for example point.x 3
        // with the panel at 0 becomes 4.
        if (point.x > uiPanel.position.x)
        {
            point.x++;
        }
        else
        {
            point.x--;
        }
        
        path = new Vector3[] { transform.position, new Vector3(UnityEngine.Random.Range(transform.position.x, point.x), UnityEngine.Random.Range(transform.position.y, point.y), 0), new Vector3(point.x, point.y, 0) };
        SoundManager.Instance.PlaySingle("MaterialFly");
        iTween.MoveTo(gameObject, iTween.Hash("islocal", false, "path", path, "movetopath", false, "oncomplete", "Destroy", "time", 3f, "easytype", iTween.EaseType.easeOutCubic));
        StartCoroutine(CheckObjectForDestroy());
    }

    /// <summary>
    /// leftRight of -1 or 1 fixes the bounce direction; any other value lets stage 0 pick it at
    /// random. With top false the icon first drops to local y -200.
    /// </summary>
    public IEnumerator boom(bool top, Vector3 endPos, float firstWaiting = 1.5f, int leftRight = 0)
    {
        GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(sid);
        initPos = transform.position;
        point = TopPanelBridge.UIPanel.GetPosition(sid);

        //New interface visible
        SubscribeOnInterface();
        direction = leftRight;
        transform.localPosition = new Vector3(transform.localPosition.x, top ? transform.localPosition.y : -200, transform.localPosition.z);

        tweenPingPong(0);

        yield return new WaitForSeconds(firstWaiting);
        if (!isFliedAway)
        {
            Fly();
        }
        // Fly runs only after firstWaiting, by which time the bounce chain has usually finished
        // its first two hops.
        yield return null;
    }

    /// <summary>
    /// Runs one hop per stage and chains the next through the tween's completion callback with the
    /// next stage number. Stage 0 is a high arc, stage 1 a low arc that ends lower, and stage 2
    /// only punches. Example for stage 0 with width 0.5, height 1.5 and posXAdd 1: the hop peaks 75
    /// up and ends 80 to the side of the current local position.
    /// </summary>
    private void tweenPingPong(int curStage)
    {
        float timee = 0.4f;

        if (curStage == 0)
        {
            posXAdd = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
        }

        // A fixed direction overrides the random pick, and it is re-applied on every stage.
        if (direction == -1)
        {
            posXAdd = -1;
        }
        else if (direction == 1)
        {
            posXAdd = 1;
        }

        float randomWidthPart = UnityEngine.Random.Range(0.25f, 0.75f);

        float randomHeightPart = UnityEngine.Random.Range(1f, 2f);

        Vector3[] curPath = new Vector3[] { Vector3.zero,
                                            new Vector3(randomWidthPart * posXAdd * tweenModWidth, randomHeightPart * tweenModHeights, 0),
                                            new Vector3(randomWidthPart * 2 * posXAdd * tweenModWidth, 0, 0) };

        // Paths are built relative to the icon, then shifted by its current local position because
        // the tween runs in local space.
        addPos(curPath);

        switch (curStage)
        {
            case 0:
                iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", curPath,
                        "time", timee, "movetopath", false, "oncomplete", "tweenPingPong",
                        "oncompleteparams", 1, "easetype", iTween.EaseType.linear));
                break;
            case 1:
                // The stage-1 path is rebuilt from zero and shifted again, so the offsets added
                // above are discarded.
                curPath[0] = Vector3.zero;

                randomWidthPart = UnityEngine.Random.Range(0.25f, 0.75f);
                randomHeightPart = UnityEngine.Random.Range(0.05f, 0.35f);
                curPath[1] = new Vector3(posXAdd * randomWidthPart * tweenModWidth, 
                                                randomHeightPart * tweenModHeights, 0);

                randomHeightPart = UnityEngine.Random.Range(-0.95f, -0.25f);
                curPath[2] = new Vector3 (posXAdd * randomWidthPart * 1.333f * tweenModWidth, 
                                                randomHeightPart * tweenModHeights, 0);
                addPos(curPath);
                
                iTween.PunchScale(gameObject, iTween.Hash("y", 0.2f, "time", 1f));
                
                iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", curPath,
                        "time", timee, "movetopath", false, "oncomplete", "tweenPingPong",
                        "oncompleteparams", 2, "easetype", iTween.EaseType.linear));
                break;
            case 2:
                iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f));
                iTween.PunchPosition(gameObject, iTween.Hash("islocal", true, "y", -0.01f, "time", 1f, "easetype", iTween.EaseType.linear));
                break;
        }
    }

    private void addPos(Vector3[] newPos)
    {
        for (int i = 0; i < newPos.Length; i++)
        {
            newPos[i] += transform.localPosition;
        }
    }

    IEnumerator CheckObjectForDestroy()
    {
        yield return new WaitForSeconds(3.5f);
        // Calls the private wrapper below, which destroys the whole game object and not only this
        // component.
        Destroy();
    }

    private void Destroy()
    {
        Destroy(gameObject);
    }
}
