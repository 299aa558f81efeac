/*
 * Shows one purchasable bank pack and starts its store purchase. Initialize reads which currency
 * the pack pays out, its counts, its Android price and its preview. It then lets CheckBonuses pick
 * the badges and bonus labels, and lets ResetEffectStar restart the sparkle coroutines, which
 * depend on those badges. While the tile is enabled it listens to BankWindow.OnFocusUpdate to
 * repeat those two steps. GetIapType turns currency and price into a store product, which is used
 * for the shown price and for TryBuy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using IAPSystem;
using IAPSystem.IapTypes;
using UnityEngine;

public class BankItem : MonoBehaviour, IIapItem, IIapBonus
{
    public UILabel priceLabel;

    public UILabel countLabel;

    public UI2DSprite sprite;

    public UISprite[] currencySprite;

    public UILabel discountText;

    public GameObject purpleStar;

    public GameObject yellowStar;

    /// <summary>
    /// 2 or 3 selects the paid-out currency. It stays 0 when neither or both are set on the first
    /// Initialize, and 0 sends GetIapType to the set products.
    /// </summary>
    private int _outSid;

    public GameObject currencyObj;

    public GameObject OldPrice;

    public UILabel ExtraPriceCount;
    
    public GameObject bestDeal;

    public GameObject usersChoice;

    /// <summary>
    /// Holds the value of the first Price entry, while count2 holds the last one; with a single
    /// entry both are the same number.
    /// </summary>
    private int count;

    private int extraCount;

    /// <summary>
    /// Set by CheckBonuses and reported through IsBonusLvlNow.
    /// </summary>
    private bool bonusLevelNow;

    private bool play;

    [Header("Second prize")]
    public UI2DSprite sprite2;
    
    public UISprite currencySprite2;
    
    public UILabel countLabel2;

    private int count2;

    private Dictionary<int, int> _outs;

    /// <summary>
    /// The Android social price as text, such as "50", which GetIapType matches against its tables.
    /// </summary>
    private string _price;

    private BankItemSid _itemSid;

    public void Initialize(BankItemData data)
    {
        // Both badges start hidden so that CheckBonuses alone decides which one shows for this
        // pack.
        NGUITools.SetActive(bestDeal, false);
        NGUITools.SetActive(usersChoice, false);

        _itemSid = (BankItemSid)data.Sid;

        _outs = new Dictionary<int, int>();
        foreach (var k in data.Price.Keys)
        {
            _outs.Add(k, data.Price[k]);
        }

        // Exactly one of the keys 2 or 3 must be present. If both or neither are present, only the
        // error is logged and _outSid keeps its previous value.
        if (_outs.ContainsKey(2) && !_outs.ContainsKey(3))
        {
            _outSid = 2;
        }
        else if (_outs.ContainsKey(3) && !_outs.ContainsKey(2))
        {
            _outSid = 3;
        }
        else
        {
            CustomLogger.DebugLogger.Log(this, "Список выдаваемых предметов при покупке не содержит монеты или донат-валюту. Где-то допущена ошибка.", CustomLogger.LogColor.red);
        }

        // For any other _outSid the currency sprites keep their authored names.
        switch (_outSid)
        {
            case 2:
                foreach (var s in currencySprite)
                {
                    s.spriteName = "CoinIco";
                }
                break;
            case 3:
                foreach (var s in currencySprite)
                {
                    s.spriteName = "GemIco";
                }
                break;
        }

        _price = data.SocialPrice["Android"].ToString();

        count = data.Price.First().Value;
        count2 = data.Price.Last().Value;
        extraCount = data.Extra;

        // The label shows the store's localized price for the mapped product, not the price from
        // the data.
        priceLabel.text = IAPNative.Instance.GetProductLocalizedPriceString(GetIapType().IapName);

        // Only single-output packs swap in a preview sprite; two-prize tiles keep their own
        // artwork.
        if (data.Price.Count == 1)
        {
            sprite.sprite2D = SpriteManager.instance.GetShopSpriteByName(data.Preview);
        }

        discountText.text = "+" + data.Discount + "%";
        
        // This must run after count and extraCount are set, because it writes them into the
        // labels.
        CheckBonuses();

        // countLabel2 exists only in the second-prize layout. That layout needs currencySprite to
        // hold at least two entries, because index 1 is overwritten here.
        if (countLabel2 != null)
        {
            countLabel2.text = count2.ToString();
            currencySprite[1].spriteName = data.Price.First().Key == 3 ? "GemIco" : "CoinIco";
            currencySprite2.spriteName = data.Price.Last().Key == 3 ? "GemIco" : "CoinIco";
        }


        // This runs last because NeedShine reads the badge state that CheckBonuses has just set.
        ResetEffectStar();
    }

    /// <summary>
    /// The pack sid picks a badge. In bonus mode both badges are hidden again and the extra amount
    /// and old price are shown instead.
    /// </summary>
    private void CheckBonuses() {
        if (_itemSid == BankItemSid.PotOfCoins || _itemSid == BankItemSid.PotOfDiamonds) {
            NGUITools.SetActive(bestDeal, true);
        }
        if (_itemSid == BankItemSid.BagOfCoins || _itemSid == BankItemSid.BagOfDiamonds) {
            NGUITools.SetActive(usersChoice, true);
        }

        if (BankWindow.showBonus)
        {
            bonusLevelNow = true;
            countLabel.text = GetFormattedString(count);
            ExtraPriceCount.text = "+" + GetFormattedString(extraCount);
            ExtraPriceCount.color = Colors.HexToColor("FFE306FF");
            NGUITools.SetActive(OldPrice, true);
            NGUITools.SetActive(bestDeal, false);
            NGUITools.SetActive(usersChoice, false);
        }
        else
        {
            bonusLevelNow = false;
            countLabel.text = GetFormattedString(count);
            NGUITools.SetActive(OldPrice, false);
        }
    }
    
    private string GetFormattedString(int cost)
    {
        // Groups digits in threes with spaces, so 1500000 becomes "1 500 000".
        string output = string.Format("{0:### ### ###}", cost);

        return output;
    }

    private void OnEnable() {
        // Paired with the unsubscribe in OnDisable, so only enabled tiles react to tab focus
        // changes.
        BankWindow.OnFocusUpdate += OnChangeTab;

        if (NeedShine)
        {
            StartCoroutine(ChooseStarVariant());
        }
    }

    /// <summary>
    /// The tile sparkles when a badge is visible or when it uses the second-prize layout, that is,
    /// when sprite2 is assigned.
    /// </summary>
    private bool NeedShine
    {
        get
        {
            if (bestDeal.activeSelf || usersChoice.activeSelf || sprite2 != null)
            {
                return true;
            }

            return false;
        }
    }
    
    private IEnumerator ChooseStarVariant()
    {
        yield return new WaitForSeconds(0.2f);

        // This is checked again after the 0.2 second delay because a tab change in the meantime
        // can hide the badges.
        if (!NeedShine)
        {
            yield break;
        }
        
        // Each pack sid has its own star offset local to the preview sprite. Coin packs get the
        // yellow star and diamond packs the purple one, and every other sid gets the purple star
        // at (46, -5).
        switch (_itemSid)
        {
            case BankItemSid.PotOfCoins:   
                StartCoroutine(EffectStarCor(new Vector2(0, 30), yellowStar));
                break;
            
            case BankItemSid.SackOfCoins:
                StartCoroutine(EffectStarCor(new Vector2(30, -35), yellowStar));
                break;
            
            case BankItemSid.BagOfCoins:
                StartCoroutine(EffectStarCor(new Vector2(0, 27), yellowStar));
                break;
            
            case BankItemSid.PurseOfCoins:
                StartCoroutine(EffectStarCor(new Vector2(15, -30), yellowStar));
                break;
            
            case BankItemSid.ChaliceOfCoins:
                StartCoroutine(EffectStarCor(new Vector2(32, -1), yellowStar));
                break;
            
            case BankItemSid.HandfulOfCoins:
                StartCoroutine(EffectStarCor(new Vector2(-8, 33), yellowStar));
                break;
            
            case BankItemSid.PotOfDiamonds:
                StartCoroutine(EffectStarCor(new Vector2(4.3f, 2.5f), purpleStar));
                break;
            
            case BankItemSid.SackOfDiamonds:
                StartCoroutine(EffectStarCor(new Vector2(31, -3.6f), purpleStar));
                break;
            
            case BankItemSid.BagOfDiamonds:
                StartCoroutine(EffectStarCor(new Vector2(29, -20), purpleStar));
                break;
            
            case BankItemSid.PurseOfDiamonds:
                StartCoroutine(EffectStarCor(new Vector2(-26f, 0), purpleStar));
                break;
            
            case BankItemSid.ChaliceOfDiamonds:
                StartCoroutine(EffectStarCor(new Vector2(20, 30), purpleStar));
                break;
            
            default:
                StartCoroutine(EffectStarCor(new Vector2(46, -5), purpleStar));
                break;
        }
    }

    private void OnChangeTab(bool rubies)
    {
        CheckBonuses();
        ResetEffectStar();
    }

    /// <summary>
    /// Restarts the sparkle after a state change.
    /// </summary>
    private void ResetEffectStar()
    {
        // Every coroutine on this tile is a star coroutine, so all of them are stopped here.
        StopAllCoroutines();
        
        // StartCoroutine fails on an inactive GameObject, so the restart is skipped while the tile
        // is hidden.
        if (gameObject.activeSelf && NeedShine)
            StartCoroutine(ChooseStarVariant());
    }

    private IEnumerator EffectStarCor(Vector3 position, GameObject starVariant)
    {
        while (true)
        {
            // Spawns a new star every 3 to 6 seconds for as long as the coroutine runs.
            GameObject star = Instantiate(starVariant, Vector3.zero, Quaternion.identity);

            // The parent is set before localPosition, so the offset is measured from the preview
            // sprite.
            star.transform.parent = sprite.transform;
            star.transform.localPosition = position;
            // The renderer is moved to OverUILayer so the star draws above the UI.
            star.GetComponent<Renderer>().sortingLayerName = "OverUILayer";

            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 6f));

            yield return null;
        }
    }

    private void OnDisable()
    {
        BankWindow.OnFocusUpdate -= OnChangeTab;
        StopCoroutine("ChooseStarVariant");
    }

    /// <summary>
    /// Picks the product from the currency and the price text; for example, _outSid 2 with "10"
    /// gives Coins9. A price missing from the matching table throws, and _outSid 0 only accepts
    /// "130" or "135".
    /// </summary>
    public IapType GetIapType()
    {
        IapType iapType;

        iapType = new IapType();

        if (_outSid == 2)
        {
            switch (_price)
            {
                case "100":
                    iapType = IapCoinsTypes.Coins101;
                    break;
                case "50":
                    iapType = IapCoinsTypes.Coins49;
                    break;
                case "20":
                    iapType = IapCoinsTypes.Coins20;
                    break;
                case "10":
                    iapType = IapCoinsTypes.Coins9;
                    break;
                case "5":
                    iapType = IapCoinsTypes.Coins6;
                    break;
                case "3":
                    iapType = IapCoinsTypes.Coins2;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Данная цена отсутствует. Эту ошибку надо исправить.");
            }
        }
        else if (_outSid == 3)
        {
            switch (_price)
            {
                case "100":
                    iapType = IapGemsTypes.Gems100;
                    break;
                case "50":
                    iapType = IapGemsTypes.Gems50;
                    break;
                case "20":
                    iapType = IapGemsTypes.Gems20;
                    break;
                case "10":
                    iapType = IapGemsTypes.Gems10;
                    break;
                case "5":
                    iapType = IapGemsTypes.Gems5;
                    break;
                case "3":
                    iapType = IapGemsTypes.Gems3;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Данная цена отсутствует. Эту ошибку надо исправить.");
            }
        }
        else
        {
            switch (_price)
            {
                case "130":
                    iapType = IapSetsTypes.Set130;
                    break;
                case "135":
                    iapType = IapSetsTypes.Set135;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Данная цена отсутствует. Эту ошибку надо исправить.");
            }
        }
        
        return iapType;
    }

    public string GetPath()
    {
        // For a pack whose sid is 7, this gives "storage/7/price".
        string path = "storage/" + (int) _itemSid + "/price";
        return path;
    }

    public string GetSid()
    {
        string sid = ((int)_itemSid).ToString();
        return sid;
    }

    public string GetSidPath()
    {
        string path = "storage/" + (int) _itemSid;
        return path;
    }

    public bool IsBonusLvlNow()
    {
        return bonusLevelNow;
    }

    public void BuyIapWithReward()
    {
        SoundManager.Instance.PlaySingle("Click");
        // This tile is passed in as the purchased item, so the store can query it through IIapItem
        // and IIapBonus.
        IAPNative.Instance.TryBuy(GetIapType().IapName, this);
    }
}
