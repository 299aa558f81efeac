/*
 * Runs the orders building. It keeps an OrdersModel as JSON in formulaId[0], keeps one order for
 * each unlocked slot, and shows each slot's state through a TradeCheckMark. Start loads the model,
 * subscribes to model, level and stock events, sizes the slots from the user level, then saves and
 * redraws. Stock changes move orders between state 1 and state 2 according to a material check.
 * Every redraw ends with a pass that sets each active mark from its order's state. Clicking opens
 * the orders window only once the Builder found by sid 309 is built; otherwise it shows a message
 * and then focuses that builder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Trade : Unit
{
    /// <summary>
    /// Cap on order slots; checkMarks must hold at least this many entries, because onUserLevelUp
    /// indexes them up to currentMaxItems.
    /// </summary>
    public const int MAX_ITEMS = 9;
    public const int ITEMS_PER_LEVEL = 1;

    private OrdersModel Model;

    /// <summary>
    /// One mark per order slot, in slot order; mark i shows the state of Model.OrderItemsVOs[i].
    /// </summary>
    public List<TradeCheckMark> checkMarks = new List<TradeCheckMark>();
    Builder builder;

    public override void Start()
    {
        base.Start();
        // The model must exist first, since every later step reads it.
        ParseModel();
        builder = (Builder)UnitsManager.instance.FindBySid(309, false, false);
        initCallbacks();
        // The argument is ignored; the slot count comes from User.instance.userLevel, and missing
        // orders are generated here.
        onUserLevelUp(-1);
        // StartItemOrders hides every mark, including those onUserLevelUp just showed;
        // updateUnitData then redraws them.
        initCheckmarks();
        // Saves the model to formulaId[0] and redraws the marks.
        updateUnitData();
    }

    void OpenWindowFromBuilder(object sender, EventArgs e)
    {
        if (builder == null) builder = (Builder)UnitsManager.instance.FindBySid(309, false, false);
        if (builder != null && builder.IsBuilded)
            OpenWindow();
    }
    void initCheckmarks()
    {
        StartItemOrders();
        // Marks are drawn one sorting order above the building's own sprite.
        string sortLayer = gameObject.GetComponent<SpriteRenderer>().sortingLayerName;
        int sortOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder;
        foreach (TradeCheckMark ch in checkMarks)
            ch.SetSortLayer(sortLayer, sortOrder);

    }


    void initCallbacks()
    {
        // These are static events, so they keep this instance referenced until OnDisable removes
        // the same three handlers.
        OrdersModel.OnModelChange += updateUnitData;
        User.UserLvlUp += onUserLevelUp;
        Stock.OnStockUpdate += onStockChange;
    }

    void checkOrdersOnComplete()
    {
        // Sets both objects of every active slot from its order's state, overriding whatever
        // earlier passes showed. State 1 shows both objects, state 2 shows only the unchecked one
        // (nothing during the tutorial), state 0 depends on the reload time, and any other state
        // hides both.
        for (int i = 0; i < Model.currentMaxItems; i++)
        {
            switch (Model.OrderItemsVOs[i].state)
            {
                case 0:
                    updateToReload(i);
                    break;
                case 1:
                    updateToReady(i);
                    break;
                case 2:
                    updateToInProgress(i);
                    break;
                default:
                    updateToDefault(i);
                    break;
            }
        }
    }

    public override bool OnHelp(object param)
    {
        Clicked();
        return true;
    }

    void updateToReload(int index)
    {
        // Once the reload time has passed, the slot shows the unchecked object; while it is still
        // reloading, the slot shows nothing.
        if (Model.OrderItemsVOs[index].reloadCompleteTime < UnixTime.instance.GetNowTime())
        {
            checkMarks[index].checkedObject.SetActive(false);
            checkMarks[index].uncheckedObject.SetActive(true);
            return;
        }
        checkMarks[index].checkedObject.SetActive(false);
        checkMarks[index].uncheckedObject.SetActive(false);
    }
    void updateToDefault(int index)
    {
        checkMarks[index].checkedObject.SetActive(false);
        checkMarks[index].uncheckedObject.SetActive(false);
    }

    void updateToReady(int index)
    {
        checkMarks[index].checkedObject.SetActive(true);
        checkMarks[index].uncheckedObject.SetActive(true);
    }

    void updateToInProgress(int index)
    {
        // During the tutorial an in-progress order shows no mark at all.
        if (WorldManager.instance.IsTutorial)
        {
            checkMarks[index].checkedObject.SetActive(false);
            checkMarks[index].uncheckedObject.SetActive(false);
        }
        else
        {
            checkMarks[index].checkedObject.SetActive(false);
            checkMarks[index].uncheckedObject.SetActive(true);
        }
    }

    void onStockChange()
    {
        // Orders in states 0, 3 and 4 keep their state. Every other active order becomes 1 when
        // Stock has all its required materials, else 2. Example: an order in state 2 whose
        // materials just arrived becomes 1 and is then drawn as ready.
        for(int i = 0; i < Model.currentMaxItems; i++)
        {
            if (Model.OrderItemsVOs[i].state == 0 ||
                Model.OrderItemsVOs[i].state == 3 ||
                Model.OrderItemsVOs[i].state == 4)
                continue;
                
            if (Stock.instance.CheckMaterial(Model.OrderItemsVOs[i].getRequireList()))
            {
                Model.OrderItemsVOs[i].state = 1;
            }
            else
            {
                Model.OrderItemsVOs[i].state = 2;
            }
        }

        checkOrdersOnComplete();
    }

    void onUserLevelUp(int level)
    {
        // The slot count equals the user level, capped at 9: level 4 gives 4 slots, level 12 gives
        // MAX_ITEMS, and level 0 gives none.
        if (User.instance.userLevel > 9)
            Model.currentMaxItems = MAX_ITEMS;
        else
            Model.currentMaxItems = User.instance.userLevel;

        for (int i = 0; i < Model.currentMaxItems; i++)
            checkMarks[i].uncheckedObject.SetActive(true);

        // Ensures OrderItemsVOs has an entry for every index below currentMaxItems before other
        // methods index it.
        generateMissingOrders();
    }

    private void generateMissingOrders()
    {
        OrderItemVO item = new OrderItemVO();
        // Only appends: existing orders are kept, and the list is never shortened when
        // currentMaxItems is below its count.
        for (int i = Model.OrderItemsVOs.Count; i < Model.currentMaxItems; i++)
        {
            Model.OrderItemsVOs.Add(Model.generateOrder());
        }
    }

    void StartItemOrders()
    {
        for (int i = 0; i < checkMarks.Count; i++)
        {
            checkMarks[i].checkedObject.SetActive(false);
            checkMarks[i].uncheckedObject.SetActive(false);
        }
    }

    void UpdateItemOrders()
    {
        for (int k = 0; k < Model.currentMaxItems; k++)
        {
            checkMarks[k].uncheckedObject.SetActive(true);
        }

        for (int i = 0; i < Model.currentMaxItems; i++)
        {
            if (Model.OrderItemsVOs.Count != 0)
            foreach (KeyValuePair<int, int> kvp in Model.OrderItemsVOs[i].getRequireList())
            {
                if (kvp.Value <= Stock.instance.GetMaterialCount(kvp.Key))
                {
                    checkMarks[i].checkedObject.SetActive(true);
                }
                else
                {
                    checkMarks[i].checkedObject.SetActive(false);
                }
            }
        }

        // This state pass runs last and decides the final visibility of every active slot.
        checkOrdersOnComplete();
    }

    void ParseModel()
    {
        // The Sid set here survives only when no saved JSON exists; otherwise the whole model is
        // replaced by the deserialized one.
        Model = new OrdersModel();
        Model.Sid = sid;
        if (formulaId.Count > 0 && !String.IsNullOrEmpty(formulaId[0]))
            Model = JsonUtility.FromJson<OrdersModel>(formulaId[0]);
    }

    void updateUnitData()
    {
        // Creates slot 0 when the list is empty so the assignment below has an entry to write to.
        if (formulaId.Count == 0)
            formulaId.Add(string.Empty);
        formulaId[0] = JsonUtility.ToJson(Model);

        UpdateItemOrders();
        // Reports the refreshed unit to WorldManager under its island's name.
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }

    public override void Clicked()
    {
        Click();
    }

    public void Click()
    {
        // Clicks are ignored entirely in a friend's world.
        if (WorldManager.instance.IsFriendWorld)
            return;

        // A unit waiting for collection collects instead of opening anything.
        if (unitState == UnitState.NeedCollect)
        {
            Collect();
            return;
        }
        // The builder lookup is repeated here in case it returned nothing in Start.
        if (builder == null) builder = (Builder)UnitsManager.instance.FindBySid(309, false, false);
        if (builder != null && builder.IsBuilded)
        {
            base.Clicked();
        }
        else
        {
            // The builder is missing or not built, so a message window is queued, and the camera
            // moves to the builder when that window closes.
            var param = new Hashtable();
            param.Add("title", Lang.localeDictionary["flash:1382952379893"]);
            param.Add("message", Lang.localeDictionary["quests:116:missions:1:title"]);
            param.Add("incomeSprite", "309");
            WindowManager.instance.AddWindowToQueue(WindowUtility.simpleWindow, WindowPriority.Normal, param);
            SimpleWindow.CloseSimpleEvent += focusOnBuilder;
        }
    }
    void focusOnBuilder()
    {
        // Removes itself first, so one close event runs it only once per subscription.
        SimpleWindow.CloseSimpleEvent -= focusOnBuilder;
        if (builder == null)
            return;
        var cc = Camera.main.GetComponent<CameraControl>();
        RaycastThrow.Instance.pickedUnit = builder.gameObject;
        cc.Focus(builder.transform.position, 1.5f);
        builder.Clicked();
    }

    public override void OpenWindow()
    {
        var param = new Hashtable();
        // The window receives the live model object held in Model.
        param.Add("model", Model);
        WindowManager.instance.AddWindowToQueue(WindowUtility.ordersWindow, WindowPriority.Normal, param);
    }

    void OnDisable()
    {
        OrdersModel.OnModelChange -= updateUnitData;
        User.UserLvlUp -= onUserLevelUp;
        Stock.OnStockUpdate -= onStockChange;
    }
}
