/*
 * A placeable floor tile that sorts itself one above the tallest stack under its footprint and
 * runs a two-step confirm when bought from the shop. Start sets up the renderer; for a shop tile
 * it switches the translate state machine and subscribes Confirm and Cancel to the ConfirmReplace
 * events. The first Confirm only marks the tile as placed. The second Confirm charges the price,
 * clears fromShop, unsubscribes and re-sorts this tile and its duplicates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StateMachine;

public class TileDecor : Decor, IPanelEvents
{
    /// <summary>
    /// True only during the Confirm in which IsFirstPlaced went from false to true, so
    /// TakeMoneyForTile skips charging on that Confirm.
    /// </summary>
    bool IsFirstPlacedChanged = false;
    /// <summary>
    /// Lets SetTileLayer compute a capacity at most once when it finds capacity still zero; this
    /// also stops its nested call.
    /// </summary>
    bool checkedCapacityAfterStart = false;

    public bool IsFirstPlaced { get; set; }

    public override void Start()
    {
        base.Start();

        IsFirstPlaced = false;
        sr = GetComponent<SpriteRenderer>();
        SetTileLayer();

        if (replace.fromShop)
        {
            FirstPlaceFromShop();
        }
    }

    void FirstPlaceFromShop()
    {
        TranslateObjectMachine.Instance.SetState(TranslateState.Default);
        TranslateObjectMachine.Instance.SetState(TranslateState.FromShop);
        DuplicateController.instance.duplicateView.EnableDisableTutorialText(true, DuplicateView.TutorialTextType.FirstPlace);
        Subscribe();
    }

    public void ResetSpriteColor()
    {
        sr.color = Color.white;
    }

    /// <summary>
    /// Shop tiles keep their layer until the purchase clears fromShop. Sorting order equals
    /// capacity, so a capacity of 0 gets computed once and the tile is sorted again.
    /// </summary>
    public void SetTileLayer()
    {
        if (replace.fromShop)
            return;

        sr.sortingLayerName = "TileDecor";
        sr.sortingOrder = capacity;

        if (checkedCapacityAfterStart)
            return;

        if (capacity == 0)
        {
            checkedCapacityAfterStart = true;
            UpdateUnityCapacity();
            SetTileLayer();
        }        
    }

    public void SetOverLayer(bool overlay)
    {
        sr.sortingLayerName = overlay == true ? "OverUILayer" : "TileDecor";
    }

    /// <summary>
    /// Capacity becomes one above the highest count under the footprint: a highest count of 4 gives
    /// capacity and sorting order 5.
    /// </summary>
    public void UpdateUnityCapacity()
    {
        int maxCapacity = SearchMaxCapacity();
        int newMaxCapacity = maxCapacity + 1;

        SaveCapacity(newMaxCapacity);
    }

    /// <summary>
    /// Yields each covered cell as a (column, row) pair: a tile at (3,5) with lengthXwidth (2,1)
    /// yields (3,5) and (4,5).
    /// </summary>
    IEnumerable GetAllGridPositions()
    {
        int iMin = (int)replace.positionInGrid.x;
        int iMax = iMin + lengthXwidth.x;
        int jMin = (int)replace.positionInGrid.y;
        int jMax = jMin + lengthXwidth.y;
        for (int i = iMin; i < iMax; i++)
        {
            for (int j = jMin; j < jMax; j++)
            {
                var curKey = new KeyValuePair<int, int>(i, j);

                yield return curKey;
            }
        }
    }

    /// <summary>
    /// Each cell counts as the larger of its unit count and its highest TileDecor capacity: 2
    /// units, one a tile of capacity 4, counts as 4. An empty footprint gives 0.
    /// </summary>
    private int SearchMaxCapacity()
    {
        int maxCapacity = 0;
        IEnumerable enumList = GetAllGridPositions();
        foreach (var pos in enumList)
        {
            KeyValuePair<int, int> curKey = (KeyValuePair<int, int>)pos;

            List<Unit> units = replace.unitIsland.grid[curKey.Key, curKey.Value].obj;
            int unitCount = units.Count;
            int tileCount = CheckForMaxTile(units);
            if (unitCount > maxCapacity)
                maxCapacity = unitCount;
            if (tileCount > maxCapacity)
                maxCapacity = tileCount;
        }
        return maxCapacity;
    }

    /// <summary>
    /// Skips units that are not TileDecor and gives 0 when no unit is a tile.
    /// </summary>
    int CheckForMaxTile(List<Unit> unitList)
    {
        int tileMaxCapacity = 0;
        foreach (var unit in unitList)
        {
            var tile = unit as TileDecor;
            if (tile == null)
                continue;
            if (tile.capacity <= tileMaxCapacity)
                continue;
            tileMaxCapacity = tile.capacity;
        }
        return tileMaxCapacity;
    }

    void SaveCapacity(int max)
    {
        capacity = max;
    }

    /// <summary>
    /// Falls back to this tile's own priceCount when the duplicates' combined cost is 0.
    /// </summary>
    int GetTotalPrice()
    {
        int total = DuplicateController.instance.GetTotalCost();
        if (total == 0)
            total = replace.priceCount;
        return total;
    }

    /// <summary>
    /// IsFirstPlacedChanged is reset on every call, so only the call that flips IsFirstPlaced
    /// leaves it true.
    /// </summary>
    void SetNewStateForTile()
    {
        IsFirstPlacedChanged = false;

        if (!IsFirstPlaced)
        {
            IsFirstPlaced = !IsFirstPlaced;
            IsFirstPlacedChanged = true;
        }
    }

    void BuyEventFirstTile()
    {
        // The unit is bought through WorldManager only once no tiles are left to place.
        int total = DuplicateController.instance.GetTotalCountTilesWhichCanPlace();
        if (total == 0)
        {
            WorldManager.instance.BuyUnit(this);
        }
    }

    void TakeMoneyForTile()
    {
        // Runs from the second Confirm on. Clearing fromShop lets SetTileLayer, called later from
        // UpdateSorting, apply the layer.
        if (IsFirstPlaced && !IsFirstPlacedChanged)
        {
            replace.fromShop = false;

            int total = GetTotalPrice();

            var stat = new StatData
            {
                StatType = StatisticType.objects,
                Controller = type,
                Action = "buy",
                Sid = sid.ToString()
            };

            Stock.instance.Take(2, total, stat);

            SetOverLayer(false);
            TranslateObjectMachine.Instance.SetState(TranslateState.Disabled);
            BuyEventFirstTile();
        }
    }

    #region PanelButtonsEvents

    /// <summary>
    /// On the first Confirm IsFirstPlaced is false, so the FinalPlace hint shows and nothing is
    /// charged. On the next Confirm the handlers are removed and the charge happens.
    /// SetNewStateForTile must run first because the two calls after it read its flags.
    /// </summary>
    public void Confirm()
    {
        if (IsFirstPlaced)
            Unsubscribe();
        else
            DuplicateController.instance.duplicateView.EnableDisableTutorialText(true, DuplicateView.TutorialTextType.FinalPlace);

        SetNewStateForTile();
        TakeMoneyForTile();
        UpdateSorting();
    }
    public void Rotate() { }

    public void Cancel()
    {
        TranslateObjectMachine.Instance.SetState(TranslateState.Default);
        Unsubscribe();
    }

    public void Delete()
    {
        Unsubscribe();
    }

    public void Subscribe()
    {
        ConfirmReplace.ConfirmEvent += Confirm;
        ConfirmReplace.CancelEvent += Cancel;

        // A tile that is not yet placed is drawn over the UI while it is being positioned.
        if (!IsFirstPlaced)
        {
            SetOverLayer(true);
            TranslateObjectMachine.Instance.SetState(TranslateState.FromShop);
        }
    }

    /// <summary>
    /// After placement, recomputes this tile's capacity and layer, then marks each duplicate's
    /// TileDecor as placed and does the same for it.
    /// </summary>
    void UpdateSorting()
    {
        if (!IsFirstPlaced)
            return;

        UpdateUnityCapacity();
        SetTileLayer();

        if (DuplicateController.instance.goDuplicates == null)
            return;

        foreach (var item in DuplicateController.instance.goDuplicates)
        {
            TileDecor tile = item.GetComponentInChildren<TileDecor>();
            tile.IsFirstPlaced = true;
            tile.UpdateUnityCapacity();
            tile.SetTileLayer();
        }
    }

    public void Unsubscribe()
    {
        ConfirmReplace.ConfirmEvent -= Confirm;
        ConfirmReplace.CancelEvent -= Cancel;
    }

    #endregion

    /// <summary>
    /// Detaches from the static ConfirmReplace events so they no longer call a destroyed tile.
    /// </summary>
    protected override void OnDestroy()
    {
        Unsubscribe();
    }
}
