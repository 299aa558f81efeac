/*
 * Shows a unit's crafting queue as a cloud of material icons with a progress bar driven by Timer
 * ticks. Create sorts the sprites relative to the unit and adds the first formula; each Add
 * records the output materials, shifts icons, resets timing and subscribes Tick. When time runs
 * out, CompleteProduct hides the bar and starts particles and a random bounce; Take pays out the
 * collected materials and destroys the cloud.
 */
using GameDataModel;
using System.Collections.Generic;
using UnityEngine;

public class MaterialSampleQueue : Cloud
{
    public ProgressBar progressBar;
    public GameObject background;

    private SpriteRenderer[] materialSprites;
    public List<SpriteRenderer> materialsInQueue;
    private List<int> materialsSid = new List<int>();
    private List<int> materialsCount = new List<int>();
    private Unit parentUnit;
    /// <summary>
    /// Count of items added so far; also the icon slot Add activates and the exclusive upper bound
    /// for PunchPosition's random index.
    /// </summary>
    private int currentItemNumber = 0;
    private int leftTime;
    /// <summary>
    /// How many material entries the latest Add appended: one for plain output, one per lucky bag
    /// item otherwise.
    /// </summary>
    private int lastAddedCount = 0;
    private int productTime;
    private bool isVisible = true;

    public void Create(Unit unit, string formulaId, int leftTime)
    {
        parentUnit = unit;
        currentItemNumber = 0;
        SetStartDepth();
        Add(formulaId, leftTime);
    }

    void SetStartDepth()
    {
        string sortingLayerName =  parentUnit.GetComponent<Replace>().oldSortingLayerName;
        int depth = parentUnit.GetComponent<SpriteRenderer>().sortingOrder;
        materialSprites = GetComponentsInChildren<SpriteRenderer>(true);

        foreach (SpriteRenderer sprite in materialSprites)
            if(!Cloud.CheckCloud(sprite))
            {
                sprite.sortingLayerName = sortingLayerName;
                // Each non-cloud sprite moves to the parent's layer at the parent's order plus its
                // own order plus 2, keeping their relative layering.
                sprite.sortingOrder = depth + sprite.sortingOrder + 2;
            }
    }

    /// <summary>
    /// Stops the bounce and shows the bar again before queuing. Lucky bag outputs are expanded into
    /// their item sids and counts; an unknown sid only logs an error and adds nothing.
    /// </summary>
    public void Add(string formulaId, int leftTime)
    {
        partycles.gameObject.SetActive(false);
        StopCoroutine("PunchPosition");
        background.SetActive(true);
        progressBar.SwitchBar(true);
        var craftingFormula = GameData.GetModel<CraftingDataModels>().GetCrafting(int.Parse(formulaId));
        if (!materialsInQueue[currentItemNumber].gameObject.activeInHierarchy)
            materialsInQueue[currentItemNumber].gameObject.SetActive(true);
        int materialSid = craftingFormula.Out;
        int materialCount = craftingFormula.Count;
        int countBefore = materialsSid.Count;
        if(GameData.GetModel<MaterialsDataModel>().Contains(materialSid))
        {
            var material = GameData.GetModel<MaterialsDataModel>().GetMaterial(materialSid);
            if (material.Type == "Luckybag")
                foreach (var luckyBagItem in material.LuckyBagItems)
                    foreach (var itemSid in luckyBagItem.Keys)
                    {
                        materialsSid.Add(itemSid);
                        materialsCount.Add(luckyBagItem[itemSid]);
                    }
            else
            {
                materialsSid.Add(materialSid);
                materialsCount.Add(materialCount);
            }
        }
        else
            Debug.LogError("MaterialDataModel doesn't containt sid: " + materialSid);
        lastAddedCount = materialsSid.Count - countBefore;
        // From the second item on, the first empty queue slot takes the icon currently in slot 0
        // before slot 0 shows the new material.
        if (currentItemNumber != 0)
        {
            for (int i = 1; i < materialsInQueue.Count; i++)
            {
                if (materialsInQueue[i].sprite == null)
                {
                    var sprite = SpriteManager.instance.GetMaterialSpriteByName(materialsInQueue[0].sprite.name);
                    if (sprite == null) sprite = SpriteManager.instance.GetShopSpriteByName(materialsInQueue[0].sprite.name);
                    materialsInQueue[i].sprite = sprite;
                    break;
                }
            }
        }
        materialsInQueue[0].sprite = SpriteManager.instance.GetSprite(materialSid);
        currentItemNumber++;
        productTime = craftingFormula.Time;
        this.leftTime = leftTime;
        // Progress is the elapsed fraction; for example leftTime 30 of productTime 120 gives 0.75.
        SetProgress(1f - (float)leftTime / (float)productTime);
        Timer.OnTick += Tick;
    }

    public override void SetVisible(bool isVisible)
    {
        this.isVisible = isVisible;
        base.SetVisible(isVisible);
    }

    public override System.Collections.IEnumerator PunchPosition()
    {
        float randomTime = Random.Range(5.0f, 10.0f);
        yield return new WaitForSeconds(randomTime);
        // Integer Random.Range excludes its upper bound, so the index runs from 1 to
        // currentItemNumber - 1 and slot 0 is not chosen; the coroutine restarts itself after each
        // bounce.
        int randomMaterial = Random.Range(1, currentItemNumber);
        iTween.PunchPosition(materialsInQueue[randomMaterial].gameObject, iTween.Hash("y", 0.5f*materialsInQueue[randomMaterial].transform.localScale.x, "time", 2));
        StartCoroutine(PunchPosition());
    }

    public override void MouseUp()
    {
        RaycastThrow.Instance.pickedUnit = parentUnit.gameObject;
        parentUnit.Clicked();
    }

    /// <summary>
    /// Sums counts per sid from the newest entry back. With entries (5:2, 7:1, 5:3), lastAddedCount
    /// 1 and time left, dec is 1, so only the first two count: {5:2, 7:1}. The bonus spawns only
    /// when visible, but the object is destroyed either way.
    /// </summary>
    public void Take()
    {
        Dictionary<int, int> primaryMaterials = new Dictionary<int, int>();
        // While the current item is still running, its entries are left out of the payout.
        int dec = leftTime <= 0 ? 0 : lastAddedCount;
        for (int i = materialsSid.Count - dec - 1; i >= 0; i--)
        {
            if (primaryMaterials.ContainsKey(materialsSid[i]))
                primaryMaterials[materialsSid[i]] += materialsCount[i];
            else
                primaryMaterials.Add(materialsSid[i], materialsCount[i]);
        }
        if(isVisible) Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(primaryMaterials), transform.position, true));

        DestroyImmediate(gameObject);
    }

    public void Finish()
    {
        CompleteProduct();
    }

    protected override void Resize(float scale)
    {
        // The requested scale is reduced by 0.75 * 0.9 * 0.85 = 0.57375.
        scale = scale * 1.0f * 0.75f * 0.9f * 0.85f;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * (scale), "time", 0.5f));
        if (partycles != null)
            partycles.startSize = 3.5f * scale;
    }

    /// <summary>
    /// Each tick lowers leftTime by one; the first tick after it reaches zero completes the item.
    /// </summary>
    private void Tick()
    {
        if (leftTime > 0)
        {
            leftTime--;
            SetProgress(1f - (float)leftTime / (float)productTime);
        }
        else
        {
            CompleteProduct();
        }
    }

    /// <summary>
    /// A boost larger than the remaining time leaves leftTime negative; the next Tick then
    /// completes the item.
    /// </summary>
    public void TakeOffProductTime(int boostTime)
    {
        leftTime -= boostTime;
        SetProgress(1f - (float)leftTime / (float)productTime);
    }

    /// <summary>
    /// Unsubscribes from Timer and zeroes leftTime, which lets Take pay out every queued entry.
    /// </summary>
    private void CompleteProduct()
    {
        Timer.OnTick -= Tick;
        leftTime = 0;
        progressBar.SwitchBar(false);
        background.SetActive(false);
        partycles.gameObject.SetActive(true);
        StartCoroutine(PunchPosition());
    }

    private void SetProgress(float progress)
    {
        progressBar.SetProgress(progress);
    }

    public void RefreshTime(int leftTime)
    {
        this.leftTime = leftTime;
        SetProgress(1f - (float)leftTime / (float)productTime);
    }

    /// <summary>
    /// Unsubscribes so Timer no longer calls Tick on a destroyed cloud.
    /// </summary>
    protected override void OnDestroy()
    {
        Timer.OnTick -= Tick;
    }
}
