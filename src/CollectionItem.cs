/*
 * Displays one collection, with its title, up to three rewards and a tile for each material in it,
 * and lets the player exchange one full set for the rewards. Initialization must run first: it
 * builds the reward slots and tiles, then UpdateItem reads stock to find how many full sets are
 * owned, which drives the exchange button and the reward glow. ExchangeOneItemsInCollection adds
 * the rewards to stock with flying icons, takes one of each element, and refreshes the item and
 * every tile. OnEnable refreshes again once the data exists.
 */
using GameDataModel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollectionItem : MonoBehaviour
{
    public GameObject collectionElementPrefab;
    public GameObject exchangeOneButton;
    public GameObject exchangeOneButtonParticles;
    public Transform rewardTransform;

    [SerializeField]
    private UISprite rewardGlow;

    public UILabel titleLabel;
    public UILabel rewardLabel;
    public UILabel exchangeOneButtonLabel;
    public UI2DSprite firstSprite;
    public UILabel firstCountLabel;
    public UI2DSprite secondSprite;
    public UILabel secondCountLabel;
    public UI2DSprite thirdSprite;
    public UILabel thirdCountLabel;
    public UIGrid grid;
    /// <summary>
    /// Maps reward sid to amount, filled only from the first three reward entries; these are the
    /// amounts granted on exchange.
    /// </summary>
    public Dictionary<int, int> rewardSidCount;

    [SerializeField]
    private GameObject glow;

    public int PageNumber;

    /// <summary>
    /// Maps element sid to owned count, refreshed from stock in UpdateItem.
    /// </summary>
    private Dictionary<int, int> elementsSidCount;
    private List<CollectionItemElment> elements;
    private int sid;
    private string changeText;
    private bool top;
    /// <summary>
    /// Number of complete sets owned, which is the smallest count among the elements.
    /// </summary>
    private int _canExchangeCount;
    public bool IsHighlight
    {
        get;
        private set;
    }
    public bool IsCollected { get { return _canExchangeCount > 0; } }
    private Vector3 endPos;

    public void Initialization(int sid, Dictionary<int, int> collectionElements, bool _top)
    {
        this.sid = sid;
        top = _top;
        elementsSidCount = new Dictionary<int, int>();
        elements = new List<CollectionItemElment>();
        rewardSidCount = new Dictionary<int, int>();
        var optionInfo = GameData.GetModel<CollectionDataModel>().GetCollection(sid);
        titleLabel.text = Lang.localeDictionary[optionInfo.Title];
        NGUITools.SetActive(thirdSprite.gameObject, false);
        NGUITools.SetActive(secondSprite.gameObject, false);
        var num = 0;

        // Reward entries fill the first, second and third slots in dictionary order; a fourth or
        // later entry is neither shown nor granted. The second and third slots stay hidden unless
        // entries reach them.
        foreach (var key in optionInfo.Reward.Keys)
        {
            switch (num)
            {
                case 0:
                    rewardSidCount.Add(key, optionInfo.Reward[key]);
                    firstSprite.sprite2D = SpriteManager.instance.GetSprite(key);
                    var clicker = firstSprite.GetComponent<ClickTipOnCollider>();
                    if (clicker != null)
                        clicker.Initialization(firstSprite.gameObject, key, false, false);
                    firstCountLabel.text = optionInfo.Reward[key].ToString();
                    break;
                case 1:
                    NGUITools.SetActive(secondSprite.gameObject, true);
                    rewardSidCount.Add(key, optionInfo.Reward[key]);
                    secondSprite.sprite2D = SpriteManager.instance.GetSprite(key);
                    secondCountLabel.text = optionInfo.Reward[key].ToString();
                    var clicker2 = secondSprite.GetComponent<ClickTipOnCollider>();
                    if (clicker2 != null)
                        clicker2.Initialization(firstSprite.gameObject, key, false, false);
                    break;
                case 2:
                    NGUITools.SetActive(thirdSprite.gameObject, true);
                    rewardSidCount.Add(key, optionInfo.Reward[key]);
                    thirdSprite.sprite2D = SpriteManager.instance.GetSprite(key);
                    thirdCountLabel.text = optionInfo.Reward[key].ToString();
                    var clicker3 = thirdSprite.GetComponent<ClickTipOnCollider>();
                    if (clicker3 != null)
                        clicker3.Initialization(firstSprite.gameObject, key, false, false);
                    break;
            }
            num++;
        }

        var num2 = 0;
        // collectionElements maps element sid to collection sid; only entries whose value is this
        // collection's sid get a tile, indexed 0, 1, 2 in the order found.
        foreach (var item in collectionElements)
            if (item.Value == sid)
            {
                var gameObject = collectionElementPrefab;
                gameObject = NGUITools.AddChild(grid.gameObject, gameObject);
                gameObject.GetComponent<CollectionItemElment>().Initialization(item.Key, num2, top);
                elements.Add(gameObject.GetComponent<CollectionItemElment>());
                elementsSidCount.Add(item.Key, 0);
                num2++;
            }

        SetLocales();
        UpdateItem();
    }

    /// <summary>
    /// Moves the reward group 46 units left for each extra reward: one reward sits at x 92, two at
    /// 46, three at 0; other counts leave the position unchanged.
    /// </summary>
    private void SetRewardPosition(int count)
    {
        switch (count)
        {
            case 1:
                rewardTransform.localPosition = new Vector3(92f, 0f, 0f);
                break;
            case 2:
                rewardTransform.localPosition = new Vector3(46f, 0f, 0f);
                break;
            case 3:
                rewardTransform.localPosition = new Vector3(0f, 0f, 0f);
                break;
        }
    }

    private void SetLocales()
    {
        changeText = Lang.localeDictionary["flash:1382952380010"];
        rewardLabel.text = Lang.localeDictionary["flash:1382952380000"];
    }

    public void Highlight(bool light)
    {
        IsHighlight = light;
        NGUITools.SetActive(glow, IsHighlight);
    }

    private void UpdateItem()
    {
        // The loop runs over a copy so values in elementsSidCount can be written while iterating.
        var dictionary = new Dictionary<int, int>(elementsSidCount);
        foreach (var item in dictionary)
            if (Stock.instance.CheckMaterial(item.Key))
                elementsSidCount[item.Key] = Stock.instance.GetMaterialCount(item.Key);
            else
                elementsSidCount[item.Key] = 0;

        // Example: counts 4, 2 and 0 give 0 and hide the button; 4, 2 and 1 give 1. With no
        // elements at all, Min throws InvalidOperationException.
        _canExchangeCount = elementsSidCount.Min(x => x.Value);
        if (_canExchangeCount > 0)
        {
            NGUITools.SetActive(exchangeOneButton, true);
            NGUITools.SetActive(rewardGlow.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(exchangeOneButton, false);
            NGUITools.SetActive(rewardGlow.gameObject, false);
        }

        // The label always offers a single exchange, x1, however many sets are owned.
        exchangeOneButtonLabel.text = changeText + " x1";
    }

    private void OnEnable()
    {
        // Skips the refresh until Initialization has created the dictionaries.
        if (elementsSidCount != null) UpdateItem();
    }

    private System.Collections.IEnumerator BootParticlesOverButton(bool needParticles = true)
    {
        yield return new WaitForSeconds(2f);
    }

    public void ExchangeOneItemsInCollection()
    {
        GameServicesManager.instance.ReportAchievementProgress(AchievementType.Collection, "increase");
        OverDepthItems.instance.SetActive(true);
        SoundManager.Instance.PlaySingle("Click");
        // Start x of the first icon, -100 to -51; Random.Range with ints excludes the upper bound.
        var num = Random.Range(-100, -50);
        var vector = new Vector3(num, 0f, 0f);
        // Horizontal step between icons, 130 to 249.
        var num2 = Random.Range(130, 250);
        var b = new Vector3(num2, 0f, 0f);
        var b2 = new Vector3(1.2f, 1.2f, 1.2f);
        var num3 = 0;
        var num4 = 0f;

        QuestManager.instance.CheckAction("stock", "exchange", sid);

        var list = new List<int>();

        foreach (var item in rewardSidCount)
            list.Add(item.Key);

        foreach (var item2 in rewardSidCount)
        {
            list.Add(item2.Key);
            Stock.instance.Add(item2.Key, item2.Value);
            var gameObject = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
            gameObject.GetComponent<CollectedItem>().sid = item2.Key;
            // The offset grows by step times index, so it accumulates: with start -80 and step 200
            // the icons land at x -80, 120 and 520.
            vector += b * num3;
            // Icons go above the item when top is set (y 120 to 179) and below it otherwise (y
            // -150 to -51).
            vector.y = top ? Random.Range(120, 180) : Random.Range(-150, -50);
            endPos = vector;
            gameObject.transform.localScale = b2;
            var component = gameObject.GetComponent<CollectedItem>();
            component.StartCoroutine(component.boom(top, endPos, 1.5f, 0));
            // Compares against the first reward sid, so the object for the first reward is
            // reported as the last one spawned.
            if (item2.Key == list[0]) OverDepthItems.instance.LastObjectSpawned(gameObject);
            StartCoroutine(HUDText.PutTextOnGUIFlyUp(string.Concat("+", item2.Value), transform, transform.position,
                num4));
            // Each +amount text starts half a second after the previous one.
            num4 += 0.5f;
            num3++;
        }

        var dictionary = new Dictionary<int, int>(elementsSidCount);
        // One of each element is consumed per exchange, again iterating a copy so counts can be
        // written.
        foreach (var item3 in dictionary)
        {
            elementsSidCount[item3.Key]--;
            Stock.instance.Take(item3.Key, 1);
        }

        _canExchangeCount--;
        // UpdateItem rereads stock, replacing the decremented counts, and each tile redraws its
        // own count.
        UpdateItem();
        foreach (var element in elements) element.UpdateItem();
    }

    private void ExchangeOne()
    {
    }
}
