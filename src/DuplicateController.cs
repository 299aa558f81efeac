using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places units that come from the shop or the stock, and copies tiles: after the first tile of
/// a purchase is put down, dragging from it lays a copy on every free cell the pointer crosses
/// while coins last. The copies are paid and placed by the confirm button, or removed by cancel.
/// </summary>
public class DuplicateController : MonoBehaviour
{
    private static DuplicateController _instance;

    public DuplicateView duplicateView;

    /// <summary>
    /// Copies of the tile being duplicated, as their root objects.
    /// </summary>
    public List<GameObject> goDuplicates = new List<GameObject>();

    /// <summary>
    /// Set when the drag ended with copies waiting for the replace panel's confirm or cancel.
    /// </summary>
    public bool stopDuplicate;

    private Replace sourceReplace;

    public static DuplicateController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<DuplicateController>();
                if (_instance == null)
                {
                    _instance = new GameObject("DuplicateController").AddComponent<DuplicateController>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// True while the pointer drags out copies.
    /// </summary>
    public bool DuplicateStarted { get; private set; }

    private void Awake()
    {
        _instance = this;
        if (duplicateView == null)
        {
            duplicateView = GetComponent<DuplicateView>();
            if (duplicateView == null)
                duplicateView = gameObject.AddComponent<DuplicateView>();
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    /// <summary>
    /// Creates a unit of this sid on the current island at the cell and lifts it for placing. The
    /// price is taken when it is put down. Returns the unit's root object.
    /// </summary>
    public GameObject DuplicateUnit(Vector2Int position, bool fromShop, int sid, int priceWhat = 0, int priceCount = 0, int rotation = 1)
    {
        Island island = CurrentIsland();
        GameObject go = CreateUnit(sid, island, position, priceWhat, priceCount, rotation);
        if (go == null)
            return null;

        go.GetComponentInChildren<Replace>().PrepareForConstruction(fromShop);
        return go;
    }

    private static Island CurrentIsland()
    {
        return Island.CurrentIsland != null ? Island.CurrentIsland : FindObjectOfType<Island>();
    }

    private static GameObject CreateUnit(int sid, Island island, Vector2Int position, int priceWhat, int priceCount, int rotation)
    {
        GameObject prefab = PrefabsManager.instance.GetUnit(sid);
        if (prefab == null || island == null)
        {
            Debug.LogError("DuplicateController: unit " + sid + " is not loaded");
            return null;
        }

        // The copy is made from an inactive prefab, so nothing of it runs before it is placed.
        bool prefabActive = prefab.activeSelf;
        prefab.SetActive(false);
        GameObject go = Instantiate(prefab);
        prefab.SetActive(prefabActive);

        Unit unit = go.GetComponentInChildren<Unit>(true);
        Replace replace = unit.replace;

        go.transform.parent = island.transform;
        Vector2 cell = new Vector2(position.x, position.y);
        Vector2 local = Island.ConvertToUnityDimention(cell);
        go.transform.localPosition = new Vector3(local.x, local.y, 0f);

        replace.positionInGrid = cell;
        replace.unitIsland = island;
        replace.priceWhat = priceWhat;
        replace.priceCount = priceCount;
        if (unit.unitData != null)
            unit.unitData.sid = sid.ToString();

        go.SetActive(true);

        if (unit.rotation != rotation)
            replace.Rotation = rotation;
        replace.UpdateSortOrder();
        return go;
    }

    #region Tile copies

    /// <summary>
    /// Starts laying copies of the placed tile under the pointer.
    /// </summary>
    public void StartDuplicate(Replace source)
    {
        sourceReplace = source;
        if (goDuplicates == null)
            goDuplicates = new List<GameObject>();
        stopDuplicate = false;
        DuplicateStarted = true;
    }

    public void StopDuplicate()
    {
        if (!DuplicateStarted)
            return;

        DuplicateStarted = false;
        goDuplicates.RemoveAll(copy => copy == null);
        stopDuplicate = goDuplicates.Count > 0;
    }

    private void Update()
    {
        if (!DuplicateStarted)
            return;

        if (sourceReplace == null)
        {
            DuplicateStarted = false;
            return;
        }

        Vector2Int cell = RaycastSingle.GetPositionInGrid(false);
        if (IsTaken(cell) || !CanPayForAnother())
            return;

        Unit sourceUnit = sourceReplace.GetComponent<Unit>();
        GameObject copy = CreateUnit(sourceUnit.sid, sourceReplace.unitIsland, cell, sourceReplace.priceWhat,
            sourceReplace.priceCount, sourceUnit.rotation);
        if (copy == null)
            return;

        Replace copyReplace = copy.GetComponentInChildren<Replace>();
        copyReplace.PrepareForDuplicate(sourceReplace.unitIsland);
        if (!copyReplace.canPlace)
        {
            Destroy(copy);
            return;
        }

        goDuplicates.Add(copy);
    }

    /// <summary>
    /// True when the source tile or a copy already covers the cell.
    /// </summary>
    private bool IsTaken(Vector2Int cell)
    {
        if (Covers(sourceReplace, cell))
            return true;

        foreach (GameObject copy in goDuplicates)
        {
            if (copy != null && Covers(copy.GetComponentInChildren<Replace>(), cell))
                return true;
        }
        return false;
    }

    private static bool Covers(Replace replace, Vector2Int cell)
    {
        Unit unit = replace.GetComponent<Unit>();
        Vector2 position = replace.positionInGrid;
        return cell.x >= position.x && cell.x < position.x + unit.lengthXwidth.x
            && cell.y >= position.y && cell.y < position.y + unit.lengthXwidth.y;
    }

    private bool CanPayForAnother()
    {
        int tilesCount = goDuplicates.Count + 2;
        return Stock.instance.CheckMaterial(sourceReplace.priceWhat, sourceReplace.priceCount * tilesCount);
    }

    /// <summary>
    /// Price of the source tile and all its copies; 0 when there are no copies.
    /// </summary>
    public int GetTotalCost()
    {
        int count = GetTotalCountTilesWhichCanPlace();
        if (count == 0 || sourceReplace == null)
            return 0;

        return (count + 1) * sourceReplace.priceCount;
    }

    /// <summary>
    /// Copies that stand on cells where they can be put down.
    /// </summary>
    public int GetTotalCountTilesWhichCanPlace()
    {
        int count = 0;
        foreach (GameObject copy in goDuplicates)
        {
            if (copy != null && copy.GetComponentInChildren<Replace>().canPlace)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Confirm: the copies become ordinary tiles on the island. They were paid with the source
    /// tile's confirm, so the source and every copy are only registered as bought.
    /// </summary>
    public void clearTileAttribute()
    {
        if (sourceReplace != null)
        {
            WorldManager.instance.BuyUnit(sourceReplace.GetComponent<Unit>());
        }

        foreach (GameObject copy in goDuplicates)
        {
            if (copy == null)
                continue;

            Replace replace = copy.GetComponentInChildren<Replace>();
            if (!replace.canPlace)
            {
                Destroy(copy);
                continue;
            }

            Unit unit = replace.GetComponent<Unit>();
            TileDecor tile = unit as TileDecor;
            if (tile != null)
                tile.IsFirstPlaced = true;

            replace.fromShop = false;
            replace.isDuplicated = false;
            replace.isStatic = false;
            WorldManager.instance.BuyUnit(unit);
            replace.Take(false);
            if (tile != null)
                tile.SetTileLayer();
        }

        ResetDuplicates();
    }

    /// <summary>
    /// Cancel: removes every copy, and the source tile too when withSource is set.
    /// </summary>
    public void DeleteAllReplace(bool withSource)
    {
        foreach (GameObject copy in goDuplicates)
        {
            if (copy != null)
                Destroy(copy);
        }

        if (withSource && sourceReplace != null)
        {
            Destroy(sourceReplace.transform.parent.gameObject);
        }

        ResetDuplicates();
    }

    private void ResetDuplicates()
    {
        goDuplicates.Clear();
        stopDuplicate = false;
        DuplicateStarted = false;
        sourceReplace = null;
    }

    #endregion
}
