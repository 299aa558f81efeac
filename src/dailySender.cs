/*
 * A wandering unit that opens the daily quest window when clicked, except in a friend's world. A
 * coroutine that restarts itself triggers a walk around its grid cell every 10 to 15 seconds.
 * While the daily stage is above 0 and below 4 at Start, a quest mark is shown over it, and the
 * mark is removed when DailyQuestManager raises OnDailyComplete.
 */
using System.Collections;
using UnityEngine;

public class DailySender : Unit
{
    public bool canWalk = false;
    Animator animator;
    GameObject material;

    public override void Start()
    {
        animator = GetComponent<Animator>();
        // Walks are centred on the grid cell the unit stands on.
        GetComponent<Walk>().walkCenter = GetComponent<Replace>().positionInGrid;
        StartCoroutine(StartWalk());
        if(DailyQuestManager.instance.Stage > 0 && DailyQuestManager.instance.Stage < 4)
        {
            CreateQuestMark();
        }
        DailyQuestManager.instance.OnDailyComplete += DestroyQuestMark;
    }

    public override bool OnHelp(object param)
    {
        base.OnHelp(param);
        Clicked();
        return true;
    }

    public override void AfterPurchase()
    {
    }

    public override void Clicked()
    {
        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

        OpenWindow();
        
    }

    public override void OpenWindow()
    {
        DailyQuestManager.instance.OpenDailyWindow();
    }

    /// <summary>
    /// Waits a random 10 to 15 seconds. It walks only if walking isn't stopped, no walk is under
    /// way and the unit isn't still fromShop. Then it starts a fresh copy of itself, so the loop
    /// lasts as long as the object runs coroutines.
    /// </summary>
    public IEnumerator StartWalk()
    {
        float rndTime = Random.Range(10f,15f);
        yield return new WaitForSeconds(rndTime);
        if (!GetComponent<Walk>().walkStoped
            && !GetComponent<Walk>().IsWalked
            && !GetComponent<Replace>().fromShop)
            GetComponent<Walk>().StartWalk();
        StartCoroutine(StartWalk());
    }

    public override void Collect(bool isConstruct)
    {
    }

    void DestroyQuestMark()
    {
        if (material != null)
            Destroy(material);
    }

    void CreateQuestMark()
    {
        GameObject newCloud = Instantiate(PrefabsManager.instance.questSample, Vector3.zero, Quaternion.identity);
        material = newCloud;

        newCloud.transform.parent = transform;
        Vector3 s = newCloud.transform.localScale;
        // Gives the mark the same x sign as this object, so their product stays positive and a
        // flipped sender doesn't mirror it: a parent of -1 and a prefab of 0.8 give -0.8 locally
        // and 0.8 on screen.
        s.x = Mathf.Abs(s.x) * Mathf.Sign(transform.localScale.x);
        newCloud.transform.localScale = s;
        newCloud.transform.localEulerAngles = Vector3.zero;
        
        SpriteRenderer[] srList = newCloud.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in srList)
        {
            // Renderers that Cloud.CheckCloud rejects take the sender's layer and an order of the
            // sender's order plus their own plus 2: a sender at 10 and a renderer at 1 give 13.
            if (!Cloud.CheckCloud(sr))
            {
                sr.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
                sr.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + sr.sortingOrder+2;
            }
        }

        Vector3 destPos = Cloud.getTopOfSprite(gameObject, newCloud, Cloud.CloudPos.BOTTOMCENTER);
        newCloud.transform.localPosition = destPos;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The null check lets destruction go ahead when the quest manager no longer exists.
        if (DailyQuestManager.instance != null)
            DailyQuestManager.instance.OnDailyComplete -= DestroyQuestMark;
    }
}
