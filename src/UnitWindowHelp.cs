/*
 * Lazily created singleton that takes JSON whose "target" array holds an item id, highlights
 * matching items in a production window and scrolls to the first match. WindowHelp acts on a
 * window that is already open. WindowHelpSub stores the data and waits for Window.windowLoadFully;
 * that handler unsubscribes both handlers, runs the same kind of help and clears the stored data.
 * The construction type only logs a warning, and the instantaneous type does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class UnitWindowHelp
{
    static UnitWindowHelp _inst = null;
    /// <summary>
    /// Data held between WindowHelpSub and the load handler; a later WindowHelpSub call replaces
    /// it.
    /// </summary>
    JsonData tempData;

    public enum WindowType
    {
        ProductionWindow = 0,
        ProductionFieldWindow = 1,
        ConstructionWindow = 2,
        InstantaneousWindow = 3
    }

    private UnitWindowHelp() { }
    public static UnitWindowHelp Instance
    {
        get {
            if (_inst == null)
            {
                _inst = new UnitWindowHelp();
            }
            return _inst;
        }
    }

    public void WindowHelp(JsonData data, WindowType type)
    {
        if (type == WindowType.ProductionWindow)
            prodWndHelp(data);
        else if (type == WindowType.ProductionFieldWindow)
            prodFieldHelp(data);
        else if (type == WindowType.ConstructionWindow)
            prodConstHelp(data);
    }

    public void WindowHelpSub(JsonData data, WindowType type)
    {
        tempData = data;
        if (type == WindowType.ProductionWindow)
        {
            // Only subscribes here; nothing is highlighted until a window finishes loading.
            Window.windowLoadFully += ProductionWindow_windowLoadFully;
        }
        else if (type == WindowType.ProductionFieldWindow)
        {
            Window.windowLoadFully += Window_windowLoadFully;
        }
        else if (type == WindowType.ConstructionWindow)
        {
            Debug.LogWarning("ConstWindow is missing");   
        }

    }

    void Window_windowLoadFully(object sender, System.EventArgs e)
    {
        // Both handlers are removed, so the first load event after subscribing consumes the
        // pending help.
        unsubscribe();
        if (tempData != null)
        {
            prodFieldHelp(tempData);
            tempData = null;
        }
    }

    void ProductionWindow_windowLoadFully(object sender, System.EventArgs e)
    {
        unsubscribe();
        if (tempData != null)
        {
            openUnitsProductionWindod(tempData);
            tempData = null;
        }
    }

    void unsubscribe()
    {
        Window.windowLoadFully -= ProductionWindow_windowLoadFully;
        Window.windowLoadFully -= Window_windowLoadFully;
    }

    void prodConstHandle()
    {
        unsubscribe();
        prodConstHelp(tempData);
        tempData = null;
    }

    void prodConstHelp(JsonData data)
    {
        Debug.LogWarning("ConstWindow is missing");
    }

    void openUnitsProductionWindod(JsonData data)
    {
        // Data without a "target" key is ignored.
        if (!data.Keys.Contains("target"))
            return;

        // Only the first element of "target" is used.
        int target = int.Parse(data["target"][0].ToString());

        ProductionItem returnItem = null;
        float returnIndex = 0;

        ProductionWindow wnd = WindowManager.instance.GetWindow(WindowUtility.productionWindow) as ProductionWindow;

        for (int i = 0; i < wnd.prodItems.Count; i++)
        {
            ProductionItem item = wnd.prodItems[i];
            // Compares the raw target with each item's sidOut and stops at the first match.
            if (item.sidOut == target)
            {
                wnd.HighLightItem(item);
                item.Highlight(true);
                if (returnItem == null)
                {
                    returnItem = item;
                    returnIndex = i;
                    break;
                }
            }
        }

        // Scrolls half a second later to page floor(index / 8); for example, a match at index 17
        // gives page 2. With no match the index stays 0, so the scroll goes to page 0.
        wnd.StartCoroutine(delayedScroll(wnd, (int)Mathf.Floor(returnIndex / 8)));
    }

    /// <summary>
    /// Runs as a coroutine on the window, so it stops if the window's object is deactivated or
    /// destroyed.
    /// </summary>
    private IEnumerator delayedScroll(ProductionWindow prodWndCurrent, int page)
    {
        yield return new WaitForSeconds(.5f);
        prodWndCurrent.ScrollTo(page);
    }

    void prodWndHelp(JsonData data)
    {
        if (!data.Keys.Contains("target"))
            return;

        int target = int.Parse(data["target"][0].ToString());
        // Unlike the units window, this maps the target to its product id through getOut first.
        target = getOut(target);

        ProductionItem returnItem = null;
        float returnIndex = 0;

        ProductionWindow wnd = WindowManager.instance.GetWindow(WindowUtility.productionWindow) as ProductionWindow;

        for (int i = 0; i < wnd.prodItems.Count; i++)
        {
            ProductionItem item = wnd.prodItems[i];
            if (item.sidOut == target)
            {
                item.Highlight(true);
                if (returnItem == null)
                {
                    returnItem = item;
                    returnIndex = i;
                    break;
                }
            }
        }

        // Focuses only when some item matched.
        if (returnItem != null)
        {
            FocusOnScrollItem(wnd.scrollView, returnItem.transform, returnIndex, wnd.prodItems.Count);
        }
    }

    void prodFieldHelp(JsonData data)
    {
        if(data == null)
            return;
        //get window
        ProductFieldWindow wnd = WindowManager.instance.GetWindow(WindowUtility.productFieldWindow) as ProductFieldWindow;
        if (!data.Keys.Contains("target"))
            return;
        //check product item
        int target = int.Parse(data["target"][0].ToString());

        //if plant - find oil (out)
        List<int> productIds = new List<int>();
        // A plant target is expanded to the ids in its Outs; any other target is matched as
        // itself.
        if (GameData.GetModel<GameDataModel.PlantDataModel>().Contains(target) )
        {
            DictInt_Int outs = GameData.GetModel<GameDataModel.PlantDataModel>().GetPlant(target).Outs;
            foreach (KeyValuePair<int, int> item in outs)
            {
                productIds.Add(item.Key);
            }
        }
        else
            productIds.Add(target);

        int orginalTarget = target;
        bool hasOil = false;

        //oil
        if (target == 4)
        {
            // With hasOil set, items are matched by their own sid instead of sidOut.
            target = orginalTarget;
            hasOil = true;
        }

        PlantItem returnItem = null;
        int returnIndex = 0;    //item index in sroll

        for (int i = 0; i < wnd.prodItems.Count; i++)
        {
            PlantItem item = wnd.prodItems[i];

            int itemOut = hasOil ? item.sid : item.sidOut;
            foreach (int pId in productIds)
            {
                // An item matches on the target or on any product id.
                if (itemOut == target || itemOut == pId)
                {
                    item.Highlight(true);

                    if (returnItem == null)
                    {
                        returnItem = item;
                        int index = wnd.prodItems.IndexOf(item);
                        returnIndex = index;
                        // This break leaves only the inner loop, so later matching items are still
                        // highlighted while the first one stays the focus target.
                        break;
                    }
                }
            }
        }

        if (returnItem != null)
        {
            FocusOnScrollItem(wnd.scrollView, returnItem.transform, returnIndex, wnd.prodItems.Count);
        }
    }

    private void FocusOnScrollItem(UIScrollView scroll, Transform item, float index, int items_count)
    {
        //get UIWidget to find center
        UIWidget wid = item.GetComponentInChildren<UIWidget>();
        if (wid == null)
            return;

        // Stays 0 for early items in longer lists, which springs the panel back to x 0.
        float offset = 0;

        // Items past index 2 are centered using their widget bounds relative to the scroll view;
        // for example, a widget center at x 350 makes the panel spring to x -350.
        if (index > 2)
        {
            offset = wid.CalculateBounds(scroll.transform).center.x;
        }
        else if (index > items_count - 3) //items on screen
        {
            try
            {
                //get last items
                IEnumerator _items = scroll.transform.GetEnumerator();
                if (_items.MoveNext())
                {
                    Transform grid = (Transform)_items.Current;
                    int i = 0;
                    while (i < grid.childCount - 3)
                    {
                        _items.MoveNext();
                        i++;
                    }

                    Transform things = (Transform)_items.Current;
                    UIWidget _wid = things.GetComponent<UIWidget>();
                    if (_wid != null)
                    {
                        offset = _wid.CalculateBounds(scroll.transform).center.x;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception here is logged and leaves offset at 0.
                Debug.LogError("Focus On Scroll Item: " + e.Message);
            }
        }

        SpringPanel sp = scroll.GetComponent<SpringPanel>();
        if (sp == null)
        {
            Debug.LogError("UnitWindowHelp: prod window scroll doesn't contain SpringPanel");
            return;
        }

        // Once enabled, SpringPanel animates the panel toward the negated offset.
        sp.target.x = -offset;
        sp.enabled = true;
    }

    private int getOut(int target)
    {
        GameDataModel.StorageData data = GameData.GetModel<GameDataModel.StorageDataModel>().GetData(target);
        JsonData strData = GameData.instance.jsonData["storage"][target.ToString()];
        // Falls back to the target itself when the storage entry has neither "outs" nor "out".
        int returnItemId = int.Parse(target.ToString());
        if (strData.Keys.Contains("outs") && strData["outs"].Keys.Count > 0)
        {
            // With several "outs", only the first key the enumerator yields is used.
            IEnumerator<string> keys = strData["outs"].Keys.GetEnumerator();
            keys.MoveNext();
            returnItemId = int.Parse(keys.Current);
        }
        else if (strData.Keys.Contains("out"))
        {
            returnItemId = int.Parse(strData["out"].ToString());
        }

        return returnItemId;
    }

    public void loadWindows()
    {
        
    }
}
