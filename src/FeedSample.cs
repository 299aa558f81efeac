/*
 * Shows a product bubble above a unit, built on Cloud. Initialization sets the product sprite. It
 * then either completes at once, or hides the bubble and counts leftTime down on Timer.OnTick
 * until CompleteProduct reveals it, enables its collider and plays the particles and punch. Clicks
 * and the IHandCaller calls are passed to the first Unit found under this object's parent. FlyAway
 * and StartTween move the bubble along three-point iTween paths; StartTween first turns a
 * top-panel screen position into camera-local space.
 */
using UnityEngine;
using System.Collections;

public class FeedSample : Cloud, IHandCaller
{
    public Sprite[] stage;
    public int sid;
    public int count;
    public GameObject background;
    /// <summary>
    /// Target of the fly paths; after StartTween it holds a position local to the main camera, not
    /// a world position.
    /// </summary>
    public Vector3 point;

    RaycastHit hit;
    Ray ray;
    public Vector3[] path;
    public Vector3 itemScale;
    private Transform cam;
    private Transform thisTransform;

    public int takeSid { get { return sid; } }

    /// <summary>
    /// Remaining ticks before the product is ready; while above zero, ShowHideMaterial refuses to
    /// show the bubble.
    /// </summary>
    public int leftTime;
    public float time;

    protected override void Start()
    {
        base.Start();
        thisTransform = transform;
        cam = Camera.main.transform;
    }

    public void Initialization(int sid, int leftTime)
    {
        this.sid = sid;
        // The background uses stage[1], so stage needs at least two sprites.
        background.GetComponent<SpriteRenderer>().sprite = stage[1];
        GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(sid);
        time = 0;
        this.leftTime = leftTime;

        // A product that is already ready skips the timer subscription entirely.
        if (leftTime <= 0)
        {
            CompleteProduct();
            return;
        }
        // Collider off and bubble hidden while counting; the hide gets past ShowHideMaterial's
        // guard because show is false.
        GetComponent<Collider>().enabled = false;
        ShowHideMaterial(false);
        Timer.OnTick += Tick;
    }

    /// <summary>
    /// Decrements once per tick and completes on the first tick after leftTime reaches zero, so a
    /// leftTime of 2 completes on the third tick.
    /// </summary>
    private void Tick()
    {
        if (leftTime > 0)
        {
            leftTime--;
        }
        else
        {
            CompleteProduct();
        }
    }

    public void CompleteProduct()
    {
        // Zeroing leftTime first lets the ShowHideMaterial(true) call below get past its leftTime
        // > 0 guard; removing the handler has no effect when Initialization never subscribed.
        leftTime = 0;
        Timer.OnTick -= Tick;
        GetComponent<Collider>().enabled = true;
        background.SetActive(false);
        partycles.gameObject.SetActive(true);
        ShowHideMaterial(true);
        StartCoroutine(PunchPosition());
    }

    public void TakeHand(int inSid)
    {
        // GetComponentInChildren also checks the parent itself; a null result fails the is test,
        // so nothing is forwarded.
        Unit unitParent = transform.parent.GetComponentInChildren<Unit>();
        if (unitParent is IHandCaller)
        {
            (unitParent as IHandCaller).TakeHand(inSid);
        }
    }

    public override void MouseUp()
    {
        // In replace mode the click is dropped before the base handler runs.
        if (App.instance.replaceMode)
        {
            return;
        }

        base.MouseUp();

        Unit unitParent = transform.parent.GetComponentInChildren<Unit>();
        // Marks the parent's unit as the picked unit before telling it about the click.
        RaycastThrow.Instance.pickedUnit = unitParent.gameObject;
        unitParent.Clicked();
    }

    public void Collect()
    {
        Destroy(gameObject);
    }

    public override void ShowHideMaterial(bool show)
    {
        // Hiding is always applied, but a show request is ignored while time remains; collider and
        // both renderers change together.
        if (leftTime > 0 && show)
            return;

        GetComponent<Collider>().enabled = show;
        background.GetComponent<SpriteRenderer>().enabled = show;
        GetComponent<SpriteRenderer>().enabled = show;
    }

    /// <summary>
    /// Only overwrites the counter; it neither subscribes nor completes, so a zero takes effect on
    /// the next Tick only if still subscribed.
    /// </summary>
    public void RefreshTime(int leftTime)
    {
        this.leftTime = leftTime;
    }

    public override void FlyAway()
    {
        // Pushes the end point 3 units further out on its own side; x equal to 0 counts as the
        // left side, giving -3.
        if (point.x > 0f)
        {
            point.x += 3f;
        }
        else
        {
            point.x -= 3f;
        }
        // The path runs from the current local position through a random point between here and
        // the target, then to the target.
        path = new Vector3[] { new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, thisTransform.localPosition.z), new Vector3(Random.Range(thisTransform.localPosition.x, point.x), Random.Range(thisTransform.localPosition.y, point.y), thisTransform.localPosition.z), new Vector3(point.x, point.y, point.z)
    };
        iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false, "oncomplete", "Destroy", "time", 1));
    }

    IEnumerator StartTween()
    {
        SubscribeOnInterface();

        GameObject magicPuff = Object.Instantiate(ParticleManager.instance.GetParticle(ParticleType.Misc), Vector3.zero, Quaternion.identity);
        magicPuff.transform.parent = transform;
        magicPuff.transform.localPosition = Vector3.zero;

        ParticleSystem[] partSyst = magicPuff.GetComponentsInChildren<ParticleSystem>();
        // The puff's particles are drawn 5 orders below this sprite on its layer; this object's
        // own particles and sprite then move to OverUILayer.
        var sortingLayerName = transform.GetComponent<SpriteRenderer>().sortingLayerName;
        var sortingOrder = transform.GetComponent<SpriteRenderer>().sortingOrder;
        foreach (ParticleSystem pS in partSyst)
        {
            pS.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
            pS.GetComponent<Renderer>().sortingOrder = sortingOrder - 5;
        }

        partSyst = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem pS in partSyst)
        {
            pS.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
        }

        GetComponent<SpriteRenderer>().sortingLayerName = "OverUILayer";

        yield return new WaitForSeconds(0.5f);
        // After a 0.5 s pause, the top panel's screen position for sid is raycast against the
        // World layer; on a miss, point keeps its earlier value.
        Vector2 temp = (Vector2)TopPanelBridge.UIPanel.GetPixelPosition(sid);
        ray = Camera.main.ScreenPointToRay(temp);

        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
        {
            point = hit.point;
        }

        // The temporary object, parented to the camera, converts the world hit point into
        // camera-local coordinates; this object is reparented too, so the path is in that same
        // space.
        GameObject go = new GameObject();
        go.transform.position = point;

        cam = Camera.main.transform;
        thisTransform.parent = cam;
        go.transform.parent = cam;
        point = go.transform.localPosition;

        itemScale = Vector3.one;
        // Scale follows camera distance: an absolute z below 7 gives 0.7, from 7 up to 9 gives
        // 0.9, and 9 or more gives 1.25. A camera at z = -8 gives 0.9.
        float scaleZ = Mathf.Abs(cam.transform.localPosition.z);

        if (scaleZ < 7)
        {
            itemScale *= 0.7f;
        }
        else if (scaleZ >= 7 && scaleZ < 9)
        {
            itemScale *= 0.9f;
        }
        else if (scaleZ >= 9)
        {
            itemScale *= 1.25f;
        }
        Destroy(go);

        // The middle point is drawn between here and one unit below and left of the target.
        path = new Vector3[] { new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, thisTransform.localPosition.z), new Vector3(Random.Range(thisTransform.localPosition.x, point.x - 1), Random.Range(thisTransform.localPosition.y, point.y - 1), thisTransform.localPosition.z), new Vector3(point.x, point.y, point.z)
    };

        iTween.MoveTo(this.gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false, "time", 2));
        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", itemScale, "time", 4));
        // Destroyed when the 2 s move ends, so the 4 s scale stops about halfway.
        Destroy(this.gameObject, 2.0f);
    }

    public override void SetVisible(bool isVisible)
    {
        // Visibility changes apply only while the collider is on: after completion and not while
        // hidden.
        if (GetComponent<Collider>().enabled)
            base.SetVisible(isVisible);
    }

    protected override void Resize(float scale)
    {
        // The requested scale is reduced to 90%.
        base.Resize(scale * 0.9f);
    }

    public void SetPos(GameObject parent)
    {
        Vector3 pos = Cloud.getTopOfSprite(parent, gameObject, CloudPos.BOTTOMCENTER);
        this.transform.localPosition = pos;
    }

    public void OnHarvest(int inSid)
    {
        // Same forwarding as TakeHand; OnFeed and OnPlant follow the same pattern.
        Unit unitParent = transform.parent.GetComponentInChildren<Unit>();
        if (unitParent is IHandCaller)
        {
            (unitParent as IHandCaller).OnHarvest(inSid);
        }
    }

    public void OnFeed(int inSid)
    {
        Unit unitParent = transform.parent.GetComponentInChildren<Unit>();
        if (unitParent is IHandCaller)
        {
            (unitParent as IHandCaller).OnFeed(inSid);
        }
    }

    public void OnPlant(int inSid)
    {
        Unit unitParent = transform.parent.GetComponentInChildren<Unit>();
        if (unitParent is IHandCaller)
        {
            (unitParent as IHandCaller).OnPlant(inSid);
        }
    }

    private void OnDestroy()
    {
        // Stops Timer.OnTick from calling Tick on a destroyed bubble.
        Timer.OnTick -= Tick;
    }
}
