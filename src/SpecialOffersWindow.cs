/*
 * Bank section that lists active, unbought offers as pages in a scroller. OpenWindow gathers
 * actions from SalesManager and drops expired or bought ones. It fills pooled SpecialOffer pages
 * and records the earliest end time. When that time passes, the tick check refreshes SalesManager
 * and rebuilds the list. Centering on a page shows that page and its neighbours, updates the arrow
 * buttons, and reports the page number through OnScroll.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using SpecialOffers;
using System.Linq;
using TimeExtensions;

public class SpecialOffersWindow : Window, SuperBank.IBankSection
{
    [SerializeField]
    private UIButton nextButton;

    [SerializeField]
    private UIButton previousButton;

    [SerializeField]
    private UIGrid uiGrid;

    [SerializeField]
    private UIScrollView scrollView;
    private List<SpecialOffer> offers = new List<SpecialOffer>();
    private SharpScroll sharpScroll;

    [SerializeField]
    private UILabel noAvailableActionsLabel;

    [SerializeField]
    private GameObject offerPrefab;

    private UICenterOnChild centerOnChild;

    public event Action<int, int> OnScroll;

    public bool IsThinDown { get; private set; }

    /// <summary>
    /// Earliest end time among the shown offers; int.MaxValue means no offer is shown, so no expiry
    /// check is needed.
    /// </summary>
    int nearEndTime;

    bool isAvailableActions;

    private void Awake()
    {
        noAvailableActionsLabel.text = Lang.localeDictionary["flash:1543936021787"];

        this.nextButton.onClick.Add(new EventDelegate(() => this.OnScrollButtonPress(1)));
        this.previousButton.onClick.Add(new EventDelegate(() => this.OnScrollButtonPress(-1)));
    }

    public void OpenWindow(int id, Hashtable contentParams)
    {
        var usedOffers = 0;

        nearEndTime = int.MaxValue;
        isAvailableActions = false;
        var actions = GetActions();

        if (contentParams != null && contentParams.ContainsKey("promoId"))
        {
            // OrderByDescending on a bool puts the matching promo first. The sort is stable, so
            // the remaining offers keep their order.
            actions = actions.OrderByDescending(x=>x.ID == (string)contentParams["promoId"]).ToArray();
        }

        foreach (var action in actions)
        {
            var actionSave = GetActionSave(action.ID);
            // GetActionSave returns null for an unarchived id, and such actions are skipped.
            if (actionSave == null || actionSave.buyed)
            {
                continue;
            }
            var endTime = GetEndTime(action.ID);
            // GetEndTime returns 0 when the offer entry is missing, so such actions fail this
            // check and are skipped like expired ones.
            if (endTime - UnixTime.instance.GetNowTime() < 0)
            {
                continue;
            }

            if (endTime < nearEndTime)
            {
                nearEndTime = endTime;
            }

            // Pages are reused by position and created only when more are needed than ever before.
            var offer = GetSpecialOffer(usedOffers);
            offer.Initialization(action, endTime, GetOfferType(action), Buy);
            offer.gameObject.SetActive(true);
            usedOffers++;
            isAvailableActions = true;
        }

        // Pages left over from an earlier, longer list are hidden, not destroyed.
        for (int i = usedOffers; i < this.offers.Count; i++)
        {
            this.offers[i].gameObject.SetActive(false);
        }

        this.scrollView.transform.localPosition = new Vector3(0f, this.scrollView.transform.localPosition.y, 0f);        
        this.scrollView.GetComponent<UIPanel>().clipOffset = Vector2.zero;

        // Done on the first open only, so OnCenterBegin is subscribed once.
        if (this.centerOnChild == null)
        {
            this.centerOnChild = this.uiGrid.GetComponent<UICenterOnChild>();
            this.centerOnChild.Recenter();
            this.sharpScroll = this.scrollView.GetComponent<SharpScroll>();
            this.sharpScroll.InitializeScroll();
            this.centerOnChild.onCenter += OnCenterBegin;
        }

        this.sharpScroll.UpdateActivePages();
        this.sharpScroll.SetToDefault();
        this.uiGrid.enabled = true;

        if (nearEndTime != int.MaxValue)
        {
            // Removing before adding keeps a single CheckTime subscription across repeated opens.
            Timer.OnTick -= CheckTime;
            Timer.OnTick += CheckTime;
        }

        NGUITools.SetActive(noAvailableActionsLabel.gameObject, !isAvailableActions);

        // Without pages no center event fires, so the buttons and page count are updated directly.
        if(!isAvailableActions)
        {
            OnCenterBegin(null);
        }
    }

    private void CheckTime()
    {
        if (nearEndTime - UnixTime.instance.GetNowTime() < 0)
        {
            DisableOffer();
        }
    }

    private void OnCenterBegin(GameObject go)
    {
        var centerInd = 0;
        if (go != null)
        {
            // Pages are treated as 1100 units apart: a child at x = -2200 gives index 2.
            centerInd = Mathf.FloorToInt(Mathf.Abs(go.transform.localPosition.x) / 1100f);
        }
        var maxInd = this.sharpScroll.MaxIndex;

        var currentIndex = centerInd == 0 ? 0 : centerInd;

        for (int i = 0; i < this.offers.Count; i++)
        {
            // Clamp returns i only when i lies within one of the center, so with center 2 only
            // offers 1, 2 and 3 show and run their timers.
            offers[i].SetVisibleState(Mathf.Clamp(i, currentIndex - 1, currentIndex + 1) == i);
        }

        // Next is hidden on the last page and Previous on the first.
        NGUITools.SetActive(this.nextButton.gameObject, centerInd < maxInd);
        NGUITools.SetActive(this.previousButton.gameObject, centerInd > 0);

        if (this.OnScroll != null)
        {
            // Page number and page count are reported 1-based.
            this.OnScroll(centerInd + 1, maxInd + 1);
        }
    }

    private void DisableOffer()
    {
        Timer.OnTick -= CheckTime;
        SalesManager.Instance.UpdateOffers();
        // Reopening rebuilds the list without the expired offer and recomputes the next end time.
        OpenWindow(0, null);
    }

    private OfferType GetOfferType(GameDataModel.ActionData actionData)
    {
        // Offers without a picture use the item set layout.
        return string.IsNullOrEmpty(actionData.picture) ? OfferType.set : OfferType.generalObject;
    }

    private int GetEndTime(string actionID)
    {
        var actionData = GetActionData(actionID);
        var actionSave = GetActionSave(actionID);
        var hours = (int)actionData.duration;
        // Requires an archived action. The offer is looked up under "<actionID>_<type>"; a missing
        // entry yields 0, which OpenWindow treats as expired.
        if (!SalesManager.Instance._offers.ContainsKey(actionID + "_" + actionSave.type))
        {
            return 0;
        }
        // End time is the offer's start time plus its duration in hours, converted by
        // HoursToSeconds.
        var endTime = SalesManager.Instance._offers[actionID + "_" + actionSave.type].startTime + hours.HoursToSeconds();
        return endTime;
    }

    private SpecialOffer GetSpecialOffer(int index)
    {
        if (this.offers.Count > index)
        {
            return this.offers[index];
        }
        var offer = NGUITools.AddChild(this.uiGrid.gameObject, this.offerPrefab).GetComponent<SpecialOffer>();
        this.offers.Add(offer);
        return offer;
    }

    private SalesItem GetActionSave(string actionID)
    {
        if (!SalesManager.Instance._actionsArchive.ContainsKey(actionID))
        {
            return null;
        }

        return SalesManager.Instance._actionsArchive[actionID];
    }

    private GameDataModel.ActionData[] GetActions()
    {
        // Each offer key is resolved to promo data, entries without an ID are dropped, and the
        // rest are sorted by their order field.
        return SalesManager.Instance._offers.Select(x => SalesManager.Instance.GetPromo(x.Key)).Where(x => !string.IsNullOrEmpty(x.ID)).OrderBy(x=>x.order).ToArray();
    }

    private GameDataModel.ActionData GetActionData(string actionID)
    {
        return SalesManager.Instance.GetPromo(actionID);
    }

    public void HideSection()
    {
    }

    private void OnDisable()
    {
        Timer.OnTick -= CheckTime;

        if (this.offers == null)
        {
            return;
        }

        // Hides each page, which stops its countdown, and frees its background sprite while the
        // window is closed.
        foreach (var item in this.offers)
        {
            item.SetVisibleState(false);
            item.UnloadSprite();
        }
    }

    private void OnScrollButtonPress(int direction)
    {
        this.sharpScroll.ScrollManual(direction > 0 ? SharpScroll.ScrollDirection.Next : SharpScroll.ScrollDirection.Previous);
        // Centering on the new active node raises the center event that updates page visibility
        // and buttons.
        this.centerOnChild.CenterOn(this.sharpScroll.ActiveNode.Value);
    }

    void Buy(IAPSystem.IIapItem iap)
    {
        iap.BuyIapWithReward();
        WindowManager.instance.CloseActionWindows();
    }
}
