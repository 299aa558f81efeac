/*
 * Builds an island's cell grid from a map asset, places saved units onto it, and tracks which of
 * its zones are open. Start loads the map into islandMap and grid, then a deferred Load starts one
 * coroutine per saved unit; each unit goes through PlaceOnIsland, which marks the cells it covers,
 * positions it isometrically and registers it with UnitPool. When UnitPool reports all units
 * loaded, OnUnitsLoad builds the A* pathfinder from the grid and rebuilds openZones from
 * WorldManager. Two id spaces meet here: zone sids, used by WorldManager and the events, and map
 * ids, the values stored in grid cells; zoneManager translates between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Island : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so OpenIslandZone can raise it without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public static event EventHandler<ZoneEventArgs> OnZoneOpened = (object a, ZoneEventArgs b) => { };


    public int x;
    public int y;
    public bool needLoadUnits;
    public bool needLoadTerritory = true;
    /// <summary>
    /// Islands that OpenIslandZone passes each opened zone on to, one level deep.
    /// </summary>
    public Island[] adjacentIslands;
    /// <summary>
    /// Pairs read by CheckTreasureResource: x is a resource id, y a map id whose zone opens when
    /// that resource matches.
    /// </summary>
    public Vector2[] zoneResources;


    [HideInInspector]
    public string islandName;
    [HideInInspector]
    public int cells;
    [HideInInspector]
    public int rows;
    [HideInInspector]
    public GridNode[,] grid;
    [HideInInspector]
    public SettlersEngine.SpatialAStar<MyPathNode, object> aStar;

    private int[,] islandMap;

    /// <summary>
    /// Grid position of the unit most recently placed by PlaceOnIsland; CalculateUnitDepth reads
    /// this rather than the position of the unit it is given.
    /// </summary>
    Vector2 sortPosition;

    [SerializeField]
    public IslandZoneManager zoneManager;

    private Dictionary<int, int> mapIdAndZoneSid = new Dictionary<int, int>();
    /// <summary>
    /// Map ids, not zone sids, of this island's open zones. It stays null until LoadOpenZone
    /// creates it after all units have loaded.
    /// </summary>
    private List<int> openZones;

    private SpriteRenderer islandSpriteRenderer;
    private string islandSortingLayerName;

    /// <summary>
    /// Raised with a map id whenever a zone opens here, from OpenIslandZone or from LoadOpenZone.
    /// </summary>
    public event Action<int> OnZoneOpen;

    /// <summary>
    /// The Island whose Start ran last.
    /// </summary>
    public static Island CurrentIsland { get; private set; }



    /// <summary>
    /// zoneID is compared against map ids, so pass a map id here, not a zone sid.
    /// </summary>
    public bool IsOpenZone(int zoneID)
    {
        return openZones.Contains(zoneID);
    }

    public bool IsHaveOpenZone()
    {
        return !(openZones == null || openZones.Count <= 0);
    }

    /// <summary>
    /// Records a zone sid as open in WorldManager, adds its map id to this island's openZones,
    /// fires OnZoneOpen, removes the zone's highlighter and raises OnZoneOpened. Each adjacent
    /// island gets the same call with openAdjacentIslands false, so propagation stops after one hop
    /// and cannot cycle; every such call also reports the achievement and raises OnZoneOpened
    /// again.
    /// </summary>
    public void OpenIslandZone(int zoneId, bool openAdjacentIslands = true)
    {
        // The saved list and the change record hold zone sids; only new zones reach the change
        // record, so repeated opens are not recorded twice.
        if(!WorldManager.instance.openZones.Contains(zoneId))
        {
            WorldManager.instance.openZones.Add(zoneId);
            WorldManager.instance.helper.AddZoneToCurrentChanges(zoneId, islandName);
        }

        // The first island to record a sid keeps it; later opens coming from adjacent islands
        // leave the stored island name unchanged.
        if(!WorldManager.instance.zonesData.ContainsKey(zoneId))
            WorldManager.instance.zonesData.Add(zoneId, islandName);

        int mapId = zoneManager.GetMapId(zoneId);
        if (!openZones.Contains(mapId))
            openZones.Add(mapId);

        UnblockUnits(mapId);

        if(openAdjacentIslands) {
            foreach(var island in adjacentIslands)
                island.OpenIslandZone(zoneId, false);
        }

        OpenZoneView(zoneId);

        GameServicesManager.instance.ReportAchievementProgress(AchievementType.OpenWorld, "openzone", 1, zoneId);

        ZoneEventArgs e = new ZoneEventArgs();
        e.InitializeZoneArgs(zoneId, mapId);
        OnZoneOpened(this, e);
    }

    /// <summary>
    /// Removes the zone's highlight object if one exists; a zone with no ZoneView is left as it is.
    /// </summary>
    private void OpenZoneView(int zoneId)
    {
        var highlighter = zoneManager.GetZoneStructure(zoneId).ZoneView;
        if (highlighter == null)
            return;

        highlighter.DestroyObject();
    }

    /// <summary>
    /// iId is not used; only the zone id reaches zoneManager.
    /// </summary>
    public void OnHelp(int zoneId, int iId)
	{	
		zoneManager.MoveToZone(zoneId);		
	}

	public bool IsIslandAvailable()
	{
		if(openZones.Count > 0)
			return true;

		return false;
	}

	/// <summary>
	/// Builds a fresh pathfinder from a snapshot of the wall and walkable flags, so cells changed
	/// afterwards only affect paths after another call. OnUnitsLoad runs it once all units have
	/// marked their cells.
	/// </summary>
	public void UpdatePathGrid()
	{
		MyPathNode[,] nodes = new MyPathNode[cells, rows];
		for(int i = 0; i < cells; i++)
		{
			for(int j = 0; j < rows; j++)
			{
				bool isWall = grid[i, j].IsWall;
				bool isWalkable = grid[i, j].isWalkable;
				nodes[i, j] = new MyPathNode{ IsWall = isWall, isWalkable = isWalkable, X = i, Y = j };
			}
		}
		aStar = new SettlersEngine.SpatialAStar<MyPathNode, object>(nodes);
	}

	/// <summary>
	/// Returns false if any wall lies in the scanned window. For position (5,5) and size (2,2):
	/// minX = 4, maxX = 4 + 2 + 1 = 7, and the exclusive loop checks x 4..6, likewise y 4..6, that
	/// is the footprint plus one cell on the low side. Bounds are clamped to the grid first, the
	/// upper ones to length minus one.
	/// </summary>
	public bool checkPlace(Vector2 positioninGrid, Vector2 size)
	{
		int minX = (int)positioninGrid.x - 1;
		int minY = (int)positioninGrid.y - 1;
		int maxX = minX + (int)size.x + 1;
		int maxY = minY + (int)size.y + 1;

        if (minX < 0)
            minX = 0;
        if (minY < 0)
            minY = 0;
        if (maxX >= grid.GetLength(0))
		    maxX =  grid.GetLength(0) - 1;
        if (maxY >= grid.GetLength(1))
		    maxY =  grid.GetLength(1) - 1;
		
        for (int i = minX; i < maxX; i++)
        {
			for (int j = minY; j < maxY; j++)
            {
				if(grid[i, j].IsWall)
					return false;
			}
		}
		return true;
	}

    /// <summary>
    /// Clamps both coordinates into 0..length-1; for example (-3, 70) on a 50 by 60 grid becomes
    /// (0, 59).
    /// </summary>
    public Vector2Int CheckWorkerPlace(Vector2Int input)
    {
        Vector2Int ret = new Vector2Int(input.x, input.y);
        if (ret.x < 0)
            ret.x = 0;
        if (ret.y < 0)
            ret.y = 0;
        if (ret.x >= grid.GetLength(0))
            ret.x = grid.GetLength(0) - 1;
        if (ret.y >= grid.GetLength(1))
            ret.y = grid.GetLength(1) - 1;

        return ret;
    }

    /// <summary>
    /// Only the upper bounds are clamped; negative coordinates are returned unchanged.
    /// </summary>
    public Vector2Int ReturnClosestValidCell(Vector2Int position)
    {
        if (position.x >= grid.GetLength(0))
            position.x = grid.GetLength(0) - 1;
        if (position.y >= grid.GetLength(1))
            position.y = grid.GetLength(1) - 1;

        return position;
    }

    /// <summary>
    /// Truncates the position to a cell, reads the map id stored there and returns the matching
    /// zone sid.
    /// </summary>
    public int GetUnitZoneId(Vector2 position)
    {	
        int i = (int)position.x;
        int j = (int)position.y;
		int mapIndex = grid[i, j].zoneId;
		int zoneId = zoneManager.GetZoneSid(mapIndex);

        return zoneId;
    }

    public int GetUnitZoneId(int x, int y)
    {
        int mapIndex = grid[x, y].zoneId;
        int zoneId = zoneManager.GetZoneSid(mapIndex);

        return zoneId;
    }

    /// <summary>
    /// Returns the cell's raw map id as text, without converting it to a sid.
    /// </summary>
    public string GetUnitMapId(Vector2 position)
    {
        int i = (int)position.x;
        int j = (int)position.y;
        string mapIndex = grid[i, j].zoneId.ToString();

        return mapIndex;
    }

    /// <summary>
    /// The order matters: LoadMap fills islandMap, which InitGrid reads, and the grid must exist
    /// before Load places units into it. Load is deferred through InvokeProxy with the argument 3.
    /// </summary>
    void Start()
    {
        CurrentIsland = this;
        islandName = this.name;

        LoadMap();
		InitGrid();
		InvokeProxy.Invoke(this, Load, 3);
        InitAllHighlighters();
        SubscribeOnEmptyClickEvents();
	}

    void InitAllHighlighters()
    {
        zoneManager.InitHighlighters();
    }

	void LoadMap()
	{
        // The asset is looked up by the GameObject's name.
        GameDataModel.IslandCellDataModel map = Resources.Load("GameData/Islands/" + this.name, typeof(GameDataModel.IslandCellDataModel)) as GameDataModel.IslandCellDataModel;
		cells = map.cells;
		rows = map.rows;
		// The flat cell list is read row by row, index k = i * rows + j, so it must hold at least
		// cells * rows values.
		List<int> islandCells = map.GetIslandCells();
		islandMap = new int[this.cells, this.rows];
		int k = 0;
		for (int i = 0; i < this.cells; ++i)
		{
			for (int j = 0; j < this.rows; ++j)
			{
				islandMap[i, j] = islandCells[k++];
			}
		}
	}

	void InitGrid()
	{
		grid = new GridNode[cells, rows];
		for (int i = 0; i < cells; i++)
		{
			for (int j = 0; j < rows; j++)
			{
				// Cells holding 0 get map id 0; any other value becomes the cell's map id.
				if (islandMap[i, j] == 0)
					grid[i, j] = new GridNode(0, true);
				else
					grid[i, j] = new GridNode(islandMap[i, j], false);
			}
		}
	}

    /// <summary>
    /// Projects a grid position to island-local coordinates; ConvertToGrid inverts it with the same
    /// constants. Both coordinates are truncated and made positive first. For (2, 4): x = ((4 - 2)
    /// * 0.44175) / 2 = 0.44175 and y = (6 * 0.24225) / 2 = 0.72675, returned negated as (-0.44175,
    /// -0.72675).
    /// </summary>
    public static Vector2 ConvertToUnityDimention(Vector2 position)
	{
		float x, y = 0;
		x = (((int)Mathf.Abs(position.y) - Mathf.Abs((int)position.x)) * 0.44175f) / 2;
		y = (((int)Mathf.Abs(position.y) + Mathf.Abs((int)position.x)) * 0.24225f) / 2;
		return new Vector2(-x, -y);
	}

    /// <summary>
    /// Flattens the per-island unit dictionaries and reports whether any unit on any island has sid
    /// "285".
    /// </summary>
    private static bool UnitDataContainsSid()
    {
        return WorldManager.instance.unitData
            .SelectMany(dicKeyValue => dicKeyValue.Value, (dicKeyValue, unitDataKeyValue) => unitDataKeyValue.Value)
            .Any(unitData => unitData.sid == "285");
    }

    /// <summary>
    /// The count is registered with UnitPool and OnUnitsLoad subscribed before any unit coroutine
    /// starts, so the handler is in place when the last unit arrives. An island with no saved units
    /// registers zero.
    /// </summary>
    void Load()
    {
        Dictionary<string, UnitData> dataCollection;
        if (WorldManager.instance.unitData.ContainsKey(islandName))
            dataCollection = WorldManager.instance.unitData[islandName];
        else
        {
            dataCollection = new Dictionary<string, UnitData>();
        }

        UnitPool.Instance.RegistrateLoadUnits(dataCollection.Count);
        UnitPool.OnAllUnitsLoad += OnUnitsLoad;

        if (needLoadTerritory)
            StartCoroutine(AddTerritory(islandName));

        foreach (var data in dataCollection)
            StartCoroutine(AddUnit(data.Value));
    }

    /// <summary>
    /// The territory prefab is fetched from an asset bundle when missing, in which case sid, the
    /// island name, must parse as an integer. The instance is parented to the island's parent, not
    /// to the island.
    /// </summary>
    IEnumerator AddTerritory(string sid)
    {
        if (!PrefabsManager.instance.ContainsTerritory(sid))
        {
            yield return StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(int.Parse(sid), PrefabsManager.PrefabsType.Territory));
        }

        GameObject territory = Instantiate(PrefabsManager.instance.GetTerritory(sid), transform.parent.transform);
    }

    IEnumerator AddUnit(UnitData data)
    {
        int pSid = int.Parse(data.sid);
        if (!PrefabsManager.instance.ContainsUnit(pSid))
            yield return StartCoroutine(AssetBundleLoader.instance.AddToPrefabsManager(pSid, PrefabsManager.PrefabsType.Unit));

        // Spawned at the origin; PlaceOnIsland then sets its grid and local position.
        GameObject unit = Instantiate(PrefabsManager.instance.GetUnit(pSid), Vector3.zero, Quaternion.identity);

        PlaceOnIsland(unit, data);
    }

    /// <summary>
    /// Sets every child sprite's order to the unit's depth plus that sprite's original offset from
    /// the first sprite, keeping their relative layering. TileDecor is skipped, tiles move to the
    /// island's sorting layer, and decor of type 1 goes 100 lower. The unit needs at least one
    /// SpriteRenderer.
    /// </summary>
    public void UpdateSortingOrder(Unit unitScript)
    {
        if (unitScript is TileDecor)
            return;
        if (islandSpriteRenderer == null)
        {
            islandSpriteRenderer = GetComponent<SpriteRenderer>();
            islandSortingLayerName = islandSpriteRenderer.sortingLayerName;
        }
        SpriteRenderer[] sprites = unitScript.GetComponentsInChildren<SpriteRenderer>(true);
        // Read before the loop rewrites sprites[0], so every offset uses the original first order.
        int first = sprites[0].sortingOrder;
        foreach(SpriteRenderer sprite in sprites)
        {
            if (unitScript.replace.isTile)
                sprite.sortingLayerName = islandSortingLayerName;
            int diff = sprite.sortingOrder - first;
            int depth = CalculateUnitDepth(unitScript);
            sprite.sortingOrder = depth + diff;
            if (unitScript is Decor && GameData.GetModel<GameDataModel.DecorDataModels>().GetDecor(unitScript.sid).DType == 1)
            {
                sprite.sortingOrder -= 100;
            }
        }
    }

    /// <summary>
    /// Clamps the saved position so the footprint ends before the last row and column: with cells
    /// 50, width 4 and saved x 48, 52 &gt; 49, so x becomes 45. sortPosition is stored before Take
    /// and UpdateSortingOrder, which rely on it.
    /// </summary>
    public void PlaceOnIsland(GameObject unit, UnitData data)
	{	
        if (unit == null)
            return;

        Unit unitScript = unit.GetComponentInChildren<Unit>();

        unitScript.unitData = data;

        Replace repl = unitScript.replace;
        Area unitSize = unitScript.lengthXwidth; 
 
        // Saved data uses z for the grid's second axis.
        Vector2 unitPosition = new Vector2(data.x, data.z);

        if (unitPosition.x < 0)
            unitPosition.x = 0;

        if ((unitPosition.x + unitSize.x) > cells - 1)
            unitPosition.x = (cells - 1) - unitSize.x;

        if (unitPosition.y < 0)
            unitPosition.y = 0;

        if ((unitPosition.y + unitSize.y) > rows - 1)
            unitPosition.y = (rows - 1) - unitSize.y;

        sortPosition = unitPosition;

        Take(unitPosition, unitSize, unitScript);

        unit.transform.parent = transform;
        repl.unitIsland = this;
        repl.id = data.id;
        repl.positionInGrid = unitPosition;

        if (WorldManager.instance.IsFriendWorld)
            repl.isStatic = true;

        unitPosition = ConvertToUnityDimention(unitPosition);

        // The z offset comes from the zone of the unit's origin cell.
        int mapIndex = grid[(int)repl.positionInGrid.x, (int)repl.positionInGrid.y].zoneId;
        int zoneIndex = zoneManager.GetZoneSid(mapIndex);
        float z = zoneManager.GetZoneOffsetZ(zoneIndex);
        unit.transform.localPosition = new Vector3(unitPosition.x, unitPosition.y, z);

        UpdateSortingOrder(unitScript);

        UnitsManager.instance.AddUnit(unitScript);
        UnitPool.Instance.AddUnit(repl.id, unitScript);

        // Runs last, after the unit has been positioned, sorted and registered.
        repl.CompleteInit();
	}

	/// <summary>
	/// Adding the corners gives 2 * (sortPosition.x + sortPosition.y) + 2 * lengthXwidth.x, so the
	/// y size cancels. For sortPosition (10, 20), size x 2 and size y 3: (7 + 12) + (23 + 22) = 64,
	/// times 10 = 640.
	/// </summary>
	int CalculateUnitDepth(Unit unit)
	{
        Vector2 left = new Vector2(sortPosition.x - unit.lengthXwidth.y, sortPosition.y + unit.lengthXwidth.y);
        Vector2 right = new Vector2(sortPosition.x + unit.lengthXwidth.x, sortPosition.y + unit.lengthXwidth.x);

        return (int)(((left.x + right.x) + (left.y + right.y)) * 10);
    }

    /// <summary>
    /// Records the unit in every cell of its footprint, skipping duplicates. Characters, animals,
    /// techno and zoners only occupy cells; decor of type 1 makes cells walls that stay walkable,
    /// other decor leaves the flags unchanged, and every other unit makes cells unwalkable walls.
    /// </summary>
    void Take(Vector2 position, Area unitSize, Unit takeUnit)
    {        
        bool personage = takeUnit is PersonageModel;
        bool animal    = takeUnit is global::Animal;
        bool techno    = takeUnit is global::Workers.TechnoModel;
        bool zoner     = takeUnit is Zoner;

        if(personage || animal || techno || zoner)
        {
            for (int i = (int)position.x; i < (position.x + unitSize.x); i++)
                for (int j = (int)position.y; j < (position.y + unitSize.y); j++)
                {
                    if (!grid[i, j].obj.Contains(takeUnit))
                        grid[i, j].obj.Add(takeUnit);
                }
        }
        else
        {
            for (int i = (int)position.x; i < (position.x+unitSize.x); i++)
                for (int j = (int)position.y; j < (position.y + unitSize.y); j++)
                {
                    // Any exception for a cell, such as an index outside the grid, is caught and
                    // only that cell is skipped.
                    try
                    {
                        if (takeUnit is Decor) {
                            if (GameData.GetModel<GameDataModel.DecorDataModels>().GetDecor(takeUnit.sid).DType == 1) {
                                grid [i, j].IsWall = true;
                                grid [i, j].isWalkable = true;
                            }
                        } else {
                            grid[i,j].IsWall = true;
                            grid[i,j].isWalkable = false;
                        }
                        if (!grid[i, j].obj.Contains(takeUnit))
                            grid[i, j].obj.Add(takeUnit);
                    } catch {}
                }
        }
    }

    /// <summary>
    /// One-shot handler: unsubscribes after building the pathfinder and restoring open zones.
    /// </summary>
    void OnUnitsLoad()
    {
        UpdatePathGrid();
        LoadOpenZone();
        LoadAdditionalPrefabs();
        UnitPool.OnAllUnitsLoad -= OnUnitsLoad;
    }

    void LoadAdditionalPrefabs()
    {
        PrefabsManager.instance.TryLoadUnit(8, null);
    }

    /// <summary>
    /// Rebuilds openZones from every sid in WorldManager.zonesData that this island's zoneManager
    /// knows, so zones recorded under another island appear here as well.
    /// </summary>
    void LoadOpenZone()
    {
        openZones = new List<int>();
        foreach (var openZoneKeyValue in WorldManager.instance.zonesData)
        {

            var zoneId = openZoneKeyValue.Key;
            if(zoneManager.ContainsZoneId(zoneId))
            {
                var newZoneId = zoneManager.GetMapId(zoneId);
                openZones.Add(newZoneId);
                UnblockUnits(newZoneId);
                OpenZoneView(zoneId);
            }
        }
    }

    /// <summary>
    /// Subscribers receive the map id.
    /// </summary>
    void UnblockUnits(int mapId)
    {
        if (OnZoneOpen != null)
            OnZoneOpen(mapId);
        
    }

    /// <summary>
    /// Subscribed once in Start and removed in OnDisable; since Start does not run again, a
    /// re-enabled island stays unsubscribed.
    /// </summary>
    private void SubscribeOnEmptyClickEvents()
    {
        RaycastThrow.OnEmptyMouseUpNotDrag += EmptyClick;
    }

    private void UnscribeOnEmptyClickEvents()
    {
        RaycastThrow.OnEmptyMouseUpNotDrag -= EmptyClick;
    }

    /// <summary>
    /// Always shows the move marker; a click on a cell whose zone is not open also triggers the
    /// blocked-zone feedback.
    /// </summary>
    private void EmptyClick(Vector3 v1, Vector3 v2)
    {
        Vector2 vectorPosition = ConvertToGrid(v1, v2);
        MakeClickEmptyParticles(vectorPosition);
        if (!IsThisGridIsOpen((int)vectorPosition.x, (int)vectorPosition.y))
            BlockedUnitWasClicked(vectorPosition);
    }

    private void MakeClickEmptyParticles(Vector2 positionForParticles)
    {
        var PositionForParticles = new Vector3(positionForParticles.x, positionForParticles.y, 0);
        Vector3 onMapPosition = ConvertToUnityDimention(PositionForParticles);
        ParticleManager.instance.GenerateMoveMarker(transform, onMapPosition);
    }

    public void BlockedUnitWasClicked(Vector2 positionInGrid)
    {
        // GetUnitZoneId returns a zone sid, so mapId holds a sid here.
        int mapId = GetUnitZoneId(positionInGrid);

        if(!zoneManager.ContainsZoneId(mapId))
            return;

        GenerateHudText();
        CheckZoner(mapId);
    }

    private void GenerateHudText()
    {
        Color newTextColor = Colors.HexToColor("e1826dff");
        Vector3 pointGenerate = InputController.InputPosition;
        pointGenerate.z = 10;
        // The screen point at depth 10 is converted to world space and made relative to the
        // island.
        Vector3 onScreenPosition = Camera.main.ScreenToWorldPoint(pointGenerate) - transform.position;
        Vector3 onMapPosition = onScreenPosition;
        GameObject hudInstance = HUDText.CreateTextUnparent(Lang.localeDictionary["flash:1382952380333"],
                                                            GetComponent<SpriteRenderer>().sortingOrder,
                                                            onMapPosition, transform, true);

        hudInstance.transform.localPosition -= new Vector3(5, 0, 0);
        HUDText.SetTextParams(hudInstance, newTextColor, 0.04f);
    }

    /// <summary>
    /// Offers help only when a related zoner exists and is not built yet.
    /// </summary>
    private void CheckZoner(int zoneID)
    {
        Zoner currentZoner = zoneManager.GetRelatedZoner(zoneID);
        if (currentZoner != null)
            if(!currentZoner.IsBuilded)
                currentZoner.OnHelp(null);
    }

    public bool IsThisGridIsOpen(int i, int j)
    {
        int mapId = grid[i, j].zoneId;
        // Returns false while openZones is still null.
        return openZones != null && openZones.Contains(mapId);
    }

    /// <summary>
    /// Every entry whose resource id matches opens its zone, adjacent islands included; several
    /// matches open several zones.
    /// </summary>
    public void CheckTreasureResource(int resourceId)
    {
        for (int i = 0; i < zoneResources.Length; i++)
        {
            if ((int)zoneResources[i].x == resourceId)
            {
                int zoneSid = zoneManager.GetZoneSid((int)zoneResources[i].y);
                OpenIslandZone(zoneSid);
            }
        }
    }

    /// <summary>
    /// Inverts ConvertToUnityDimention: the two divisions yield the negated grid coordinates, which
    /// are shifted by 0.5, clamped to -(size-1)..0, truncated toward zero and made positive. For x'
    /// = -3.7: -3.2, truncated to -3, giving cell 3. The clamp keeps the result inside the grid.
    /// </summary>
    public Vector2 ConvertToGrid(Vector3 positionOnCollider, Vector3 positionOn2dCollider)
    {
        Vector3 position = positionOnCollider;
        position -= positionOn2dCollider;

        float y = (position.y / 0.24225f) + (position.x / 0.44175f);
        float x = (position.y / 0.24225f) - (position.x / 0.44175f);

        float offsetX = 0.5f;
        float offsetY = 0.5f;

        x += offsetX;
        y += offsetY;

        return new Vector2(Mathf.Abs((int)Mathf.Clamp(x, -(cells - 1), 0)), Mathf.Abs((int)Mathf.Clamp(y, -(rows - 1), 0)));
    }

    private void OnDisable()
    {
        UnscribeOnEmptyClickEvents();
    }

    /// <summary>
    /// Filled through InitializeZoneArgs; OpenIslandZone passes the zone sid as zID and the map id
    /// as wID.
    /// </summary>
    public class ZoneEventArgs : EventArgs
    {
        public int zID;
        public int wID;

        public ZoneEventArgs() {  }

        public void InitializeZoneArgs(int _zID, int _wID)
        {
            zID = _zID;
            wID = _wID;
        }
    }
}
