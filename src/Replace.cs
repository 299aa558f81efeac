/*
 * Lets the player lift a placed unit with a long press, drag it across island grids and set it
 * down or cancel, and also places units bought from the shop or copied as tile duplicates. A press
 * starts the SetCanUp timer. If the hold lasts long enough, PickUnit and Free lift the unit,
 * release its grid cells and show the confirm panel. Update then turns the pointer into a grid
 * position each frame, re-parents the unit onto whichever island it is over and re-checks
 * placement with a tint. Take ends the move: it commits cells and world records (charging the
 * price for shop units), or restores the saved island and position, or destroys a refused shop
 * unit. Sorting orders come from the grid position through CalculateUnitDepth, and the App,
 * RaycastThrow and ConfirmReplacePanel singletons track which unit is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using StateMachine;
using UnityEngine;

public class Replace : MonoBehaviour, IClickable
{
    /// <summary>
    /// Seconds the pointer has stayed down, added in Update while isPressed. SetCanUp needs 0.2 to
    /// start the fill circle and liftTime to lift, and MouseUp treats at most 0.2 as a tap.
    /// OnMouseExit drops it by 100, so a pointer that leaves the collider cannot lift the unit.
    /// </summary>
    private float holdTime;
    private RaycastHit hit;
    private Collider2D tempHit2D;
    /// <summary>
    /// Last island collider found under the pointer. It is kept across frames when a later overlap
    /// finds nothing, and ReparentUnitToIsland, PickUnit and CalculatePosition read it.
    /// </summary>
    private Collider2D hit2D;
    private Vector3 point;
    private Ray ray;
    /// <summary>
    /// Screen-space offset from the unit's anchor to the pointer at press time. Update and PickUnit
    /// subtract it before raycasting, so the unit keeps the same grip while dragged instead of
    /// jumping its anchor under the finger.
    /// </summary>
    private Vector3 translation;
    private Vector3 unitPosition;
    private bool isElevated;
    public bool isOverIsland;
    private bool canUp;
    public bool canPlace;
    private bool isUp;
    private bool canPunch = true;
    private Material ownMat;
    public Material markerMaterilal;
    public bool isTile;
    public bool isAnimal;
    public bool isStatic;
    public bool isDuplicated;
    public bool cantBeRemoved;
    private bool _fromShop;
    private Transform thisTransform;
    /// <summary>
    /// Together with oldPositionInGrid and oldIsland, this is recorded in Free before the move, so
    /// Take can put the unit back when placement is refused.
    /// </summary>
    public Vector3 oldPosition;
    private Vector2 oldPositionInGrid;
    private Island oldIsland;
    public string oldSortingLayerName;
    public Vector2 _positionInGrid;
    /// <summary>
    /// Grid position at the last UpdateSortOrder; while it equals positionInGrid, the per-frame
    /// resort is skipped.
    /// </summary>
    private Vector2 resortPositionInGrid;
    public Island unitIsland;
    /// <summary>
    /// Negated island cells and rows, e.g. (-20, -15) for a 20x15 island. CalculatePosition clamps
    /// into [size+1, 0] and takes the absolute value, giving 0..19 and 0..14.
    /// </summary>
    private Vector2 unitIslandSize;

    public delegate void replaceDelegate(bool up);

    /// <summary>
    /// Static, so it fires for whichever instance is picked or released. It carries true when a
    /// lift or duplicate begins and false on release or when a shop unit starts already lifted.
    /// </summary>
    public static event replaceDelegate OnUnitPick;

    public int id;
    public GameObject[] grid;
    private App app;
    private RaycastThrow raycastThrow;
    public int priceWhat;
    public int priceCount;
    public bool isDrag;
    public bool isHold;
    private bool is_catch;
    public bool tiles;
    public bool duplicatedDecor;
    private bool showConfirmReplace = true;

    public event Action<bool> IsCatchChanged;

    private Vector3 _defaultLocalPos;
    private Vector2 _defaultLength;
    private RotateUnit _rotateUnit;
    public event EventHandler<EventArgs> completeInit;

    public event Action DeniedConfirmReplaceAction;
    public event Action SwitchToOtherUnit;

    /// <summary>
    /// Hold time SetCanUp waits for after its first delay. With 0.5 the first delay is 0.2, so a
    /// lift happens about 0.7 s after the press, provided holdTime has reached 0.5 by then.
    /// </summary>
    private float liftTime = 0.5f;
    /// <summary>
    /// Added to local y and subtracted from local z when the unit is raised; lowering moves back to
    /// the stored unitPosition.
    /// </summary>
    private float ElevateShift = 0.2f;


    private bool isPressed { get; set; }
    public bool IsUp { get { return isUp; } }

    /// <summary>
    /// Builders are never blocked. Other units are blocked when their unit reports its grid is not
    /// open; taps on them then go to the island's BlockedUnitWasClicked, and lifting is prevented.
    /// </summary>
    public bool isBlocked
    {
        get
        {
            if (unit is Builder)
            {
                return false;
            }

            return !unit.IsThisGridIsOpen();
        }
    }

    public System.Action DuplicateComplete;

    public void OnDuplicateComplete()
    {
        if (DuplicateComplete == null)
            return;

        DuplicateComplete();
    }

    public bool IsCreated { get; set; }

    private SpriteRenderer[] _unitSprites;
    /// <summary>
    /// Lazily filled with every SpriteRenderer in the hierarchy, inactive ones included. Several
    /// methods reassign it before use, so renderers present at that moment are the ones processed.
    /// </summary>
    private SpriteRenderer[] UnitSprites
    {
        get
        {
            return _unitSprites ?? (_unitSprites = this.GetComponentsInChildren<SpriteRenderer>(true));
        }
        set { _unitSprites = value; }
    }

    private Unit _thisUnit;
    private Unit ThisUnit
    {
        get { return _thisUnit ?? (_thisUnit = GetComponent<Unit>()); }
    }

    /// <summary>
    /// The setter acts only on a real change and does nothing further for tile decor. Setting true
    /// hooks SetStatteToDefault to ConfirmReplace.AnyActionEvent and moves the translate state
    /// machine into FromShop. Setting false removes that hook, so when Take clears the flag the
    /// hook is detached.
    /// </summary>
    public bool fromShop
    {
        get
        {
            return _fromShop;
        }

        set
        {
            if (_fromShop == value)
            {
                return;
            }

            _fromShop = value;

            if (IsTileDecor())
            {
                return;
            }

            if (_fromShop)
            {
                ConfirmReplace.AnyActionEvent += SetStatteToDefault;
                FirstPlaceFromShop();
            }
            else
            {
                ConfirmReplace.AnyActionEvent -= SetStatteToDefault;
            }
        }
    }

    private Walk _walk;
    public Walk UnitWalk
    {
        get { return _walk ?? (_walk = GetComponent<Walk>()); }
    }

    public bool IsWalker
    {
        get
        {
            return this.UnitWalk != null;
        }
    }
    /// <summary>
    /// Setting true registers this instance as App.instance.CatchReplace; setting false clears it
    /// to null whichever instance was registered. IsCatchChanged receives the new value.
    /// </summary>
    public bool IsCatch
    {
        get
        {
            return is_catch;
        }

        set
        {
            is_catch = value;

            App.instance.CatchReplace = is_catch ? this : null;

            if (IsCatchChanged != null)
            {
                IsCatchChanged(is_catch);
            }
        }
    }
    
    private Unit _unit;
    public Unit unit
    {
        get { return _unit ?? (_unit = GetComponent<Unit>()); }
        set { _unit = value; }
    }
    
    /// <summary>
    /// Stores the rotation on the unit and then lets the RotateUnit helper re-check it. Assigning
    /// here rather than to unit.rotation directly keeps the visuals in step.
    /// </summary>
    public int Rotation
    {
        get { return unit.rotation; }
        set
        {
            unit.rotation = value;
            RotateComponent.CheckRotate();
        }
    }

    private UnitCellGrid _unitGrid;
    /// <summary>
    /// Found among the children of this object's parent, not under this object, and cached on first
    /// use. CreateGrid, UpdateGrid and DeleteGrid are driven through it during a move.
    /// </summary>
    public UnitCellGrid UnitGrid
    {
        get { return _unitGrid ?? (_unitGrid = transform.parent.GetComponentInChildren<UnitCellGrid>()); }
    }

    /// <summary>
    /// The setter also mirrors the value, truncated to int, into unitData.x and unitData.z when the
    /// unit and its data exist, so saved data follows every move. Writing _positionInGrid directly
    /// skips that.
    /// </summary>
    public Vector2 positionInGrid
    {
        get
        {
            return _positionInGrid;
        }

        set
        {
            _positionInGrid = value;

            if (this.ThisUnit != null && this.ThisUnit.unitData != null)
            {
                ThisUnit.unitData.x = (int)_positionInGrid.x;
                ThisUnit.unitData.z = (int)_positionInGrid.y;
            }
        }
    }
    
    private RotateUnit RotateComponent
    {
        get { return _rotateUnit ?? (_rotateUnit = new RotateUnit(this)); }
        set { this._rotateUnit = value; }
    }

    /// <summary>
    /// Write-once: the setter only accepts a value while the stored one is Vector3.zero. A real
    /// local position of exactly zero therefore counts as unset and would be replaced by a later
    /// assignment.
    /// </summary>
    private Vector3 defaultLocalPos
    {
        get { return _defaultLocalPos; }
        set
        {
            if (_defaultLocalPos == Vector3.zero)
                _defaultLocalPos = value;
        }
    }

    /// <summary>
    /// The shared material cached here is what StopHighlight puts back after tinting has given the
    /// renderers their own material copies.
    /// </summary>
    private void Awake()
    {
        ownMat = GetComponent<SpriteRenderer>().sharedMaterial;
        UnitSprites = this.GetComponentsInChildren<SpriteRenderer>(true);
        defaultLocalPos = this.transform.localPosition;
    }

    /// <summary>
    /// With isStart set, a unit arriving from the shop begins lifted and draggable. Any other unit
    /// disables this component, so Update does nothing until MouseDown re-enables it. Resources are
    /// made static, so the hold timer never lifts them.
    /// </summary>
    private void Start()
    {
        thisTransform = transform;
        unitPosition = thisTransform.localPosition;
        isHold = false;
        holdTime = 0;

        if (isStart)
        {
            if (fromShop)
            {
                canUp = true;
                isUp = true;
                if (!isTile && OnUnitPick != null)
                {
                    OnUnitPick(false);
                }
            }
            else
            {
                canUp = false;
                isUp = false;
                enabled = false;
            }
        }
        if (GetComponent<Resource>())
        {
            isStatic = true;
        }

        SubscribeForRotateObjects();
    }
    
    
    /// <summary>
    /// Only decor and golden units wait for UnitsManager's all-loaded event to run their first
    /// rotation setup.
    /// </summary>
    private void SubscribeForRotateObjects()
    {
        if (_isDecor || _isGolden)
            UnitsManager.instance.InvokedOnAllUnitsLoad += RotateComponent.FirstInit;
    }
    
    public void OnUnitPickFunction(bool pick)
    {
        if (OnUnitPick != null)
        {
            OnUnitPick(pick);
        }
    }

    public void CompleteInit()
    {
        if (completeInit != null)
            completeInit(this, EventArgs.Empty);
    }

    #region Updates

    /// <summary>
    /// Keeps each renderer's offset from the first renderer and rebases them on the unit depth plus
    /// 1000, which holds the dragged unit above placed units. For example, orders 50 and 53 at
    /// depth 180 become 1180 and 1183. Take later rewrites them without the 1000.
    /// </summary>
    public void UpdateSortOrder()
    {
        if (IsTileDecor())
            return;

        if (resortPositionInGrid == positionInGrid)
        {
            return;
        }

        if (UnitSprites == null || UnitSprites.Length == 0)
            return;

        // Read before the loop, so every offset is measured from the same original value even
        // after the first renderer has been rewritten.
        var start = UnitSprites[0].sortingOrder;

        foreach (var sprite in UnitSprites)
        {
            if (sprite == null)
                continue;

            var oldSpriteOrder = sprite.sortingOrder - start;
            var sortOrder = this.CalculateUnitDepth();
            sprite.sortingOrder = sortOrder + oldSpriteOrder + 1000;
        }

        var particleSortOrder = GetComponentInChildren<ParticleSortOrder>();
        if (particleSortOrder != null)
        {
            particleSortOrder.SortOrder();
        }

        resortPositionInGrid = positionInGrid;
    }

    /// <summary>
    /// Moves the unit's parent under the island found under the pointer and refreshes the stored
    /// island size. It copies the sorting layer of the first Unit on that island to every renderer
    /// except clouds and the confirm bar, then repaints the placement tint and grid.
    /// </summary>
    private void ReparentUnitToIsland()
    {
        thisTransform.parent.transform.parent = hit2D.transform;
        unitIsland = hit2D.GetComponent<Island>();
        unitIslandSize = new Vector2(-unitIsland.cells, -unitIsland.rows);

        UnitSprites = GetComponentsInChildren<SpriteRenderer>(true);

        foreach (var thisMask in UnitSprites)
        {
            if (thisMask == null || Cloud.CheckCloud(thisMask) || thisMask.transform.parent.name == "ConfirmReplaceBar")
            {
                continue;
            }

            thisMask.sortingLayerName = unitIsland.GetComponentInChildren<Unit>().GetComponent<SpriteRenderer>().sortingLayerName;
        }

        ReplacedUnitColoring(canPlace);
        UnitGrid.UpdateGrid(canPlace);
    }

    /// <summary>
    /// Runs only while the component is enabled, which MouseDown and the shop path arrange. Order
    /// matters: a release ends the catch before dragging is evaluated, and the drag sets
    /// positionInGrid and sorting before the island test. CheckPlace runs last against the final
    /// position.
    /// </summary>
    private void Update()
    {
        // For a tile being duplicated, lifting the pointer ends the duplicate session and switches
        // this component off.
        if (isDuplicated && InputController.GetUp)
        {
            DuplicateController.instance.StopDuplicate();
            enabled = false;
            return;
        }
        if (isPressed == true)
        {
            if (isUp)
            {
                isDrag = true;
            }
            holdTime += Time.deltaTime;
        }

        // Releasing drops the catch but leaves isUp set, so the unit stays lifted until the
        // confirm panel or another tap calls Take.
        if (InputController.GetUp && isUp)
        {
            canUp = false;
            isDrag = false;
            IsCatch = false;
        }

        if (isUp && isDrag && isOverIsland == true)
        {
            CalculatePosition();
            UpdateSortOrder();
        }

        if (canUp == false)
        {
            return;
        }

        // The ray goes from the pointer minus the grip offset to the World layer. If it misses,
        // point keeps its previous value.
        ray = Camera.main.ScreenPointToRay(InputController.InputPosition - translation);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
        {
            point = hit.point;
        }
        tempHit2D = Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer("Ground"));
        // Only available islands on the Ground layer count. Elsewhere the unit follows the pointer
        // freely, and canPlace is forced false so Take will refuse it.
        if (tempHit2D != null && tempHit2D.GetComponent<Island>().IsIslandAvailable())
        {
            hit2D = tempHit2D;
            isOverIsland = true;
        }
        else
        {
            thisTransform.parent.position = point;
            isOverIsland = false;
            canPlace = false;
            return;
        }

        if (liftTime < 0.5f)
        {
            thisTransform.parent.position = point;
        }

        if (hit2D != null && unitIsland == null)
        {
            ReparentUnitToIsland();
        }

        // Islands are compared by name. Moving onto a different island re-parents the unit and
        // recomputes its sorting layer.
        if (hit2D != null && unitIsland.name != hit2D.name)
        {
            ReparentUnitToIsland();
        }

        CheckPlace();
    }

    #endregion

    /// <summary>
    /// Tiles use the decor rules and everything else uses the unit rules. Both set canPlace and
    /// repaint the tint and cell grid.
    /// </summary>
    public void CheckPlace()
    {
        if (this.isTile)
        {
            CheckDecorPlace();
        }
        else
        {
            CheckUnitPlace();
        }
    }

    #region free, move

    /// <summary>
    /// Enters replace mode for this unit: marks it active, fades it, and, unless it is a duplicate,
    /// raises it and shows the confirm panel. It saves the grid position, local position and island
    /// for Take to restore, then releases its own cells so CheckPlace does not read its own
    /// footprint as occupied. It returns before building the grid when there is no island and the
    /// unit is not from the shop.
    /// </summary>
    private void Free()
    {
        InterfaceManager.instance.SwitchInterface(InterfaceState.AllTop);

        raycastThrow.activeUnitForReplace = this.gameObject;

        app.replaceMode = true;
        MakeUnitTransparent(true);

        unitPosition = transform.localPosition;

        if (!isDuplicated)
        {
            iTween.MoveTo(gameObject, iTween.Hash("y", unitPosition.y + ElevateShift, "z", unitPosition.z - ElevateShift, "islocal", true, "time", 0.5f));

            // Toggled rather than set, so it must be false on entry for the raise and the later
            // lowering to stay paired.
            isElevated = !isElevated;

            if (showConfirmReplace)
            {
                ConfirmReplacePanel.Instance.MakeActive(unit);
            }
            else
            {
                Debug.Log("showConfirmReplace is FALSE");
            }
            
             ConfirmReplacePanel.Instance.Initialization(this.gameObject);
        }

        if (!isDuplicated)
        {
            ConfirmReplacePanel.Instance.StartCheckConfirmReplace(this);
            RotateComponent.Subscribe();
        }

        if (unit == null || ReferenceEquals(null, unit))
        {
            unit = GetComponent<Unit>();
        }
        var tileDecor = unit as TileDecor;
        if (tileDecor != null && tileDecor.IsFirstPlaced)
            tileDecor.Subscribe();

        // isStart units begin dragging at once, without waiting for another press.
        if (isStart)
        {
            isUp = true;
            isDrag = true;
        }

        oldPositionInGrid = positionInGrid;
        oldPosition = thisTransform.parent.localPosition;

        if (unitIsland == null && !fromShop)
        {
            return;
        }

        oldIsland = unitIsland;

        if (!fromShop)
        {
            // Shop units hold no cells yet, so only placed units release theirs.
            FreePlaceOnIsland();
        }

        CheckPlace();
        UnitGrid.CreateGrid(ThisUnit.lengthXwidth.x, ThisUnit.lengthXwidth.y);
        ReplacedUnitColoring(canPlace);
        UnitGrid.UpdateGrid(canPlace);
    }

    #region alpha changing

    //Новые вещи изменяют цвет(становятся прозрачнее)
    private void MakeUnitTransparent(bool isTransparent)
    {
        UnitSprites = this.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (var thisMask in UnitSprites)
        {
            if (thisMask == null)
            {
                continue;
            }

            if (thisMask.transform.parent.name != "ConfirmReplaceBar")
            {
                Color32 newAlpha = isTransparent ? new Color32(255, 255, 255, 135) : new Color32(255, 255, 255, 255);
                thisMask.color = newAlpha;
            }
        }
    }

    #endregion

    /// <summary>
    /// Removes this unit from every cell of its footprint and clears the wall flag. Tiles, animals,
    /// and field tiles with the tiles flag leave their cells untouched. Walkability is left as it
    /// was; TakePlaceOnIsland sets it again when the unit lands.
    /// </summary>
    private void FreePlaceOnIsland()
    {
        int i = (int) positionInGrid.x;
        while (i < positionInGrid.x + ThisUnit.lengthXwidth.x)
        {
            int j = (int) positionInGrid.y;
            while (j < positionInGrid.y + ThisUnit.lengthXwidth.y)
            {
                if (isTile || isAnimal || (GetComponent<FieldTile>() != null && tiles))
                {
                }
                else
                {
                    if (unitIsland.grid[i, j].obj.Contains(ThisUnit))
                    {
                        unitIsland.grid[i, j].obj.Remove(ThisUnit);
                    }

                    unitIsland.grid[i, j].IsWall = false;
                }

                j++;
            }


            i++;
        }
    }

    /// <summary>
    /// Registers the unit in each footprint cell once. Tiles and walkers keep cells walkable and
    /// unwalled; other units wall them off. Decor whose data type is 1 overrides this with walled
    /// yet walkable cells; e.g. such a 2x2 decor at (3,4) marks (3,4), (3,5), (4,4) and (4,5) that
    /// way.
    /// </summary>
    private void TakePlaceOnIsland()
    {
        int i = (int) positionInGrid.x;
        while (i < positionInGrid.x + ThisUnit.lengthXwidth.x)
        {
            int j = (int) positionInGrid.y;
            while (j < positionInGrid.y + ThisUnit.lengthXwidth.y)
            {
                if (!unitIsland.grid[i, j].obj.Contains(ThisUnit))
                {
                    unitIsland.grid[i, j].obj.Add(ThisUnit);
                }

                if (isTile || IsWalker)
                {
                    unitIsland.grid[i, j].IsWall = false;
                    unitIsland.grid[i, j].isWalkable = true;
                }
                else
                {
                    unitIsland.grid[i, j].IsWall = true;
                    unitIsland.grid[i, j].isWalkable = false;
                }

                var decor = this.unit as Decor;
                if (decor != null)
                {
                    if (GameData.GetModel<DecorDataModels>().GetDecor(decor.sid).DType == 1)
                    {
                        unitIsland.grid[i, j].IsWall = true;
                        unitIsland.grid[i, j].isWalkable = true;
                    }
                }

                j++;
            }

            i++;
        }
    }

    /// <summary>
    /// Single-cell form of FreePlaceOnIsland. The position is truncated to int and must lie inside
    /// the island grid.
    /// </summary>
    public void FreeNode(Vector2 postion)
    {
        int x = (int) postion.x;
        int y = (int) postion.y;
        if (unitIsland.grid[x, y].obj.Contains(ThisUnit))
        {
            unitIsland.grid[x, y].obj.Remove(ThisUnit);
        }

        unitIsland.grid[x, y].IsWall = false;
    }

    /// <summary>
    /// Single-cell counterpart that walls the cell but leaves its walkability as it was.
    /// </summary>
    public void FillNode(Vector2 postion)
    {
        int x = (int) postion.x;
        int y = (int) postion.y;
        if (!unitIsland.grid[x, y].obj.Contains(ThisUnit))
        {
            unitIsland.grid[x, y].obj.Add(ThisUnit);
        }

        unitIsland.grid[x, y].IsWall = true;
    }

    /// <summary>
    /// Builds one cell sprite per footprint cell under the parent's Grid child, five sorting orders
    /// below this renderer and on its layer unless the cell is a cloud. Each inner step shifts by
    /// (-0.22, -0.12), and each new row starts at (0.22*m, -0.12*m). For a 2x2 unit the cells land
    /// at (0,0), (-0.22,-0.12), (0.22,-0.12) and (0,-0.24).
    /// </summary>
    private void CreateCellGrid()
    {
        Transform grids = thisTransform.parent.Find("Grid");
        grid = new GameObject[ThisUnit.lengthXwidth.x * ThisUnit.lengthXwidth.y];
        int n = 0;
        int m = 0;
        Vector2 offset = Vector2.zero;
        SpriteRenderer rend = GetComponent<SpriteRenderer>();
        for (int i = 0; i < ThisUnit.lengthXwidth.x; i++)
        {
            for (int j = 0; j < ThisUnit.lengthXwidth.y; j++)
            {
                GameObject cell = Instantiate(PrefabsManager.instance.cell);
                cell.transform.parent = grids;
                cell.transform.localPosition = offset;
                cell.transform.localRotation = Quaternion.Euler(Vector3.zero);
                SpriteRenderer cellrend = cell.GetComponent<SpriteRenderer>();
                if (!Cloud.CheckCloud(cellrend))
                {
                    cellrend.sortingLayerName = rend.sortingLayerName;
                    cellrend.sortingOrder = rend.sortingOrder - 5;
                }

                offset += new Vector2(-0.22f, -0.12f);
                grid[n] = cell;
                n++;
            }

            m++;
            offset = new Vector2(0.22f * m, -0.12f * m);
        }
    }

    /// <summary>
    /// Clears walls and makes the footprint walkable again; the cells' unit lists are not touched.
    /// </summary>
    public void FreeAfterDelete()
    {
        int i = (int) positionInGrid.x;
        while (i < positionInGrid.x + ThisUnit.lengthXwidth.x)
        {
            int j = (int) positionInGrid.y;
            while (j < positionInGrid.y + ThisUnit.lengthXwidth.y)
            {
                unitIsland.grid[i, j].IsWall = false;
                unitIsland.grid[i, j].isWalkable = true;
                j++;
            }

            i++;
        }
    }

    #endregion

    #region Start

    /// <summary>
    /// Caches the singletons that Free, MouseUp and DeniedConfirmReplace read through app and
    /// raycastThrow. Those methods expect Init, MouseDown, PrepareForConstruction or
    /// PrepareForDuplicate to have run first.
    /// </summary>
    public void Init()
    {
        thisTransform = transform;
        app = App.instance;
        raycastThrow = RaycastThrow.Instance;
        ConfirmReplacePanel.Instance.Initialization(this.gameObject);
    }

    #endregion

    #region Take
    
    private void ResetTileColor()
    {
        // A direct cast, valid because the only caller checks IsTileDecor first.
        var tileDecor = (TileDecor)unit;
        tileDecor.ResetSpriteColor();
    }

    /// <summary>
    /// Undoes the drag look. Tile decor gets its own colour reset. Other renderers go back to white
    /// and to depth-based orders without the 1000 drag boost, keeping their offsets from the first
    /// renderer. Decor with data type 1 drops a further 100, so it draws under neighbours at the
    /// same depth.
    /// </summary>
    private void ChangeSortingOrderTake(bool denied = false)
    {
        if (IsTileDecor())
        {
            ResetTileColor();
            return;
        }

        var start = UnitSprites[0].sortingOrder;

        foreach (var rend in UnitSprites)
        {
            if (rend == null)
                continue;

            if (rend.transform.parent.name == "ConfirmReplaceBar")
            {
                continue;
            }

            rend.color = Color.white;
            var oldRendOrder = rend.sortingOrder - start;
            var sortOrder = this.CalculateUnitDepth();
            rend.sortingOrder = sortOrder + oldRendOrder;

            if (unit is Decor && GameData.GetModel<DecorDataModels>().GetDecor(unit.sid).DType == 1)
            {
                rend.sortingOrder -= 100;
            }
        }
    }
    
    /// <summary>
    /// Ends a move, and corner cells of the grid are always refused. A refused or unplaceable shop
    /// unit, or any unit during duplication, is destroyed with its parent; any other refused unit
    /// returns to its saved island and position. Accepted shop units are paid for and registered,
    /// while moved units are updated in the world and reported to quests. It then restores sorting,
    /// moves walkers off the footprint and re-occupies the cells before rebuilding the island's
    /// path grid.
    /// </summary>
    public void Take(bool isDenied)
    {
        enabled = false;
        InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
        // Any of the four corner cells counts as refused; (0,0) is also checked on its own below.
        if (IsEndOfGrid())
        {
            isDenied = true;
        }

        if (positionInGrid.x == 0)
        {
            if (positionInGrid.y == 0)
            {
                isDenied = true;
            }
        }

        if (isElevated == true)
        {
            iTween.MoveTo(gameObject, iTween.Hash("y", unitPosition.y, "z", unitPosition.z, "islocal", true, "time", 0.5f,
                "easetype", iTween.EaseType.easeOutElastic));
            isElevated = !isElevated;
        }
        
        if (!canPlace || isDenied)
        {
            if (fromShop)
            {
                UnityEngine.Object.Destroy(transform.parent.gameObject);
                return;
            }
            if (DuplicateController.instance.DuplicateStarted)
            {
                UnityEngine.Object.Destroy(transform.parent.gameObject);
                return;
            }

            ParticleManager.instance.GenerateParticle(ParticleType.Empty, transform, new Vector3(), 5, new Vector3());
            thisTransform.parent.transform.parent = oldIsland.transform;
            unitIsland = oldIsland;
            positionInGrid = oldPositionInGrid;
            thisTransform.parent.localPosition = oldPosition;
        }

        if (fromShop)
        {
            if (HelpManager.Instance.fingerSlideTip != null)
            {
                HelpManager.Instance.fingerSlideTip.UnHandle();
            }

            var purchasedAnimator = GetComponent<Animator>();
            
            if (purchasedAnimator != null)
            {
                purchasedAnimator.enabled = true;
            }

            // Toggling the object fires OnDisable and OnEnable on its components, which here also
            // clears the highlight.
            unit.gameObject.SetActive(false);
            unit.gameObject.SetActive(true);
            var stat = new StatData
            {
                StatType = StatisticType.objects,
                Controller = ThisUnit.type,
                Action = "buy",
                Sid = ThisUnit.sid.ToString(),
            };

            // The price is taken only at this point, once the shop unit has been placed.
            Stock.instance.Take(priceWhat, priceCount, stat);

            WorldManager.instance.BuyUnit(ThisUnit);
            RaycastThrow.Instance.pickedUnit = this.gameObject;
            

            ThisUnit.AfterPurchase();

            // For this price kind the tip is shown with the negated count.
            if (priceWhat == 3)
                PurchaseTip.InitHint(ThisUnit.transform, priceCount * -1, true);
        }
        else
        {
            WorldManager.instance.UpdateUnit(unitIsland.islandName, ThisUnit);

            CallQuestManagerOnObjectReplace();
        }

        // Clearing fromShop unhooks SetStatteToDefault from the confirm events.
        fromShop = false;
        ChangeSortingOrderTake(isDenied);
        ParticleSortOrder particleSortOrder = GetComponentInChildren<ParticleSortOrder>();
        if (particleSortOrder)
        {
            particleSortOrder.SortOrder();
        }

        if (UnitWalk)
        {
            UnitWalk.walkCenter = positionInGrid;
            UnitWalk.walkStoped = false;
        }

        canPlace = false;
        isUp = false;

        UnitGrid.DeleteGrid();

        // Walkers standing on the new footprint are sent away only when placement was accepted and
        // this unit has neither an Animal nor a PersonageModel component.
        if (!isDenied)
        {
            bool isAnimal = GetComponent<Animal>() == null;
			bool isPerso = GetComponent<PersonageModel>() == null;
            if (isAnimal && isPerso)
            {
            CheckWalker();

        }
        }
        // Runs on refusal too, since Free released the old cells and positionInGrid has been
        // restored to them.
        TakePlaceOnIsland();
        var animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.StopPlayback();
        }

        // Rebuilt after the occupancy flags change, so walking uses the new walls.
        unitIsland.UpdatePathGrid();

        if (RaycastThrow.Instance.activeUnitForReplace == this.gameObject)
        {
            isStart = true;
            duplicatedDecor = true;
        }

        RotateComponent.Unsubscribe();
        // Removes the save-time hook that PickUnit added.
        SaveManager.instance.OnPauseSaveGame-= CheckUnitLocation;
    }

    private void CallQuestManagerOnObjectReplace()
    {
        QuestManager.instance.CheckAction(this.unit.type, "move", this.unit.sid, 1, .5f);
    }

    /// <summary>
    /// For each walking unit registered in the footprint, picks a destination near the placed unit
    /// and sends it there. A walker drawn behind this unit (smaller depth) searches from
    /// positionInGrid shifted by 3; others search from the far corner (maxX, maxY). One random sign
    /// is applied to offsets of 0 to 5 on both axes. For example, at (4,4) with size 2x2, sign -1
    /// and offsets 2 and 5 give (2,-1), which becomes (5,2) for a walker behind.
    /// </summary>
    private void CheckWalker()
    {
        var maxX = (int)(positionInGrid.x + ThisUnit.lengthXwidth.x);
        var maxY = (int)(positionInGrid.y + ThisUnit.lengthXwidth.y);
        for (int posX = (int)positionInGrid.x; posX < maxX; posX++)
        {
            for (int posY = (int)positionInGrid.y; posY < maxY; posY++)
            {
                var curUnitList = unitIsland.grid[posX, posY].obj;

                foreach (var curUnit in curUnitList)
                {
                    if (curUnit == null)
                        continue;

                    // Units without a walk component are skipped, and the search goes on.
                    var curWalk = curUnit.GetComponent<Walk>();
                    if(curWalk == null)
                        continue;

					WalkenGolden goldenWalk = curUnit.GetComponent<WalkenGolden> ();
					if (goldenWalk != null && !goldenWalk.canWalk) {
						// A golden walker that may not walk ends the whole search, so walkers in
						// later cells stay where they are.
						return;
					}

                    var item = curUnit.GetComponent<Replace>();

                    var curUnitDepth = -1;
                    if (item != null)
                    {
                        curUnitDepth = item.CalculateUnitDepth();
                    }

                    var movingUnitDepth = CalculateUnitDepth();

                    var itemFloorPosition = curUnitDepth < movingUnitDepth;
                    var walkCenter =
                        itemFloorPosition ?
                        positionInGrid :
                        new Vector2(maxX, maxY);
                    var searchAround = 5;
                    var searchCoef = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
                    var offsetX = (int)walkCenter.x + searchCoef * UnityEngine.Random.Range(0, searchAround + 1);
                    var offsetY = (int)walkCenter.y + searchCoef * UnityEngine.Random.Range(0, searchAround + 1);
                    walkCenter = new Vector2(offsetX, offsetY);

                    if (itemFloorPosition)
                    {
                        int offsetPosition = 3;
                        walkCenter = new Vector2(walkCenter.x + offsetPosition, walkCenter.y + offsetPosition);
                    }
                    var newPosition = curWalk.FindEmptySpace(itemFloorPosition, walkCenter, searchAround);
                    curWalk.StopWalk();
                    curWalk.WalkToAndStay(newPosition);
                }
            }
        }
    }

    #endregion
    
	#region pick unit

	/// <summary>
	/// Long-press timer started by MouseDown. After 0.2 s, if the hold has lasted at least 0.2 s,
	/// it starts the fill circle. After liftTime more, it lifts the unit if holdTime has reached
	/// liftTime and RaycastThrow allows entry; otherwise it switches the component off so Update
	/// stops counting.
	/// </summary>
	IEnumerator SetCanUp()
    {
        float waitTime = liftTime < 0.5f ? 0.1f : 0.2f;
        yield return new WaitForSeconds(waitTime);

        if (holdTime >= 0.2f && Camera.main.GetComponent<RaycastThrow>().canEnter && liftTime >= 0.5f)
        {
            FilledCircle.instance.StartFilled(gameObject);
        }

        yield return new WaitForSeconds(liftTime);

        if (holdTime >= liftTime && Camera.main.GetComponent<RaycastThrow>().canEnter)
        {
            if (OnUnitPick != null)
            {
                OnUnitPick(true);
            }

            PickUnit();
        }
        else
        {
            enabled = false;
        }
    }
    
    /// <summary>
    /// Lifts the unit: hooks CheckUnitLocation into the pause save, stops walking, and finds the
    /// island under the pointer, keeping the previous one when the overlap finds none. It calls
    /// Free before enabling dragging and the catch.
    /// </summary>
    public void PickUnit()
    {
        SaveManager.instance.OnPauseSaveGame += CheckUnitLocation;
        if (UnitWalk != null)
        {
            UnitWalk.StopWalk();
        }

        isHold = false;
        ray = Camera.main.ScreenPointToRay(InputController.InputPosition - translation);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
        {
            point = hit.point;
        }

        tempHit2D = Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer("Ground"));
        if (tempHit2D != null)
        {
            hit2D = tempHit2D;
        }

        unitIsland = hit2D.GetComponent<Island>();
        unitIslandSize = new Vector2(-unitIsland.cells, -unitIsland.rows);
        Free();
        canUp = true;
        IsCatch = true;
        UnitSprites = this.GetComponentsInChildren<SpriteRenderer>(true);

        FilledCircle.instance.FinishFilled();
    }

    /// <summary>
    /// Resources get their own press unless blocked or in replace mode. A shop tile already placed
    /// once starts a duplicate session instead. An already lifted unit is re-caught for dragging at
    /// once. Otherwise the hold timer starts for movable units in the player's own world outside
    /// the tutorial, and a blocked unit forwards the press to its cloud.
    /// </summary>
    public void MouseDown()
    {
        Resource resource = GetComponent<Resource>();
        if (resource != null && !isBlocked && !App.instance.replaceMode)
        {
            resource.MouseDown();
        }

        if (isTile && fromShop && canPlace)
        {
            var tileDecor = unit as TileDecor;
            if (tileDecor != null && tileDecor.IsFirstPlaced)
            {
                isDuplicated = true;
                if (!DuplicateController.instance.DuplicateStarted)
                {
                    DuplicateController.instance.StartDuplicate(this);
                    if (OnUnitPick != null)
                    {
                        OnUnitPick(true);
                    }
                }

                return;
            }
        }

        enabled = true;

        if (isUp && !isElevated)
        {
            iTween.MoveTo(gameObject, iTween.Hash("y", unitPosition.y + ElevateShift, "z", unitPosition.z - ElevateShift, "islocal", true, "time", 0.5f));
            isElevated = !isElevated;
        }

        isPressed = true;
        app = App.instance;
        raycastThrow = RaycastThrow.Instance;

        if (isUp)
        {
            IsCatch = true;
            canUp = true;
            if (OnUnitPick != null)
            {
                OnUnitPick(true);
            }

            return;
        }

        holdTime = 0f;
        isHold = true;
        if (!isStatic && !isBlocked && !app.replaceMode && !WorldManager.instance.IsFriendWorld && !WorldManager.instance.IsTutorial)
        {
            // Stopping first keeps a second press from running two timers.
            StopCoroutine("SetCanUp");
            StartCoroutine("SetCanUp");
        }
        else if (isBlocked && !isStatic && !app.replaceMode && !WorldManager.instance.IsTreasureIslandWorld)
        {
            var cloudUnit = GetComponent<IslandCloudUnit>();
            if (cloudUnit != null)
            {
                cloudUnit.Clicked();
            }
        }

        if (thisTransform != null && thisTransform.parent != null)
        {
            // Stores the grip offset used by later raycasts while dragging.
            translation = InputController.InputPosition - Camera.main.WorldToScreenPoint(thisTransform.parent.position);
        }
    }

    /// <summary>
    /// Called on the pause save while the unit is lifted: cancels the move through
    /// DeniedConfirmReplace and hides the panel. Any exception is caught and logged here, so it
    /// does not propagate to the saving code.
    /// </summary>
    private void CheckUnitLocation()
    {
        try
        {
            if (this.isUp)
            {
                DeniedConfirmReplace(true);
                ConfirmReplacePanel.Instance.MakeUnActive();
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"Something bad happened: {e}.\n But game is saved\n\n");
        }
    }

    public void PunchComplete()
    {
        this.canPunch = true;
    }

    /// <summary>
    /// A release after at most 0.2 s of hold is a tap. While a shop unit is being placed, taps on
    /// other units are ignored. Tapping a blocked unit reports its cell to the island. Tapping
    /// another unit puts the lifted one down with Take(false) and makes this one active if it is
    /// movable. Non-decor units in normal mode also play the punch and particle effects and receive
    /// Clicked. A longer hold only resets the timer.
    /// </summary>
    public void MouseUp()
    {
        Debug.Log("Click " + unit.sid);

        Resource resource = GetComponent<Resource>();
        if (resource != null && !isBlocked && !isDrag && !App.instance.replaceMode)
        {
            resource.Clicked();
        }

        if (isDuplicated)
        {
            if (OnUnitPick != null)
            {
                OnUnitPick(false);
            }

            return;
        }

        if (OnUnitPick != null)
        {
            OnUnitPick(false);
        }
        FilledCircle.instance.FinishFilled();

        // When RaycastThrow is enabled but refuses entry, a unit that is not lifted ignores the
        // release.
        if (Camera.main.GetComponent<RaycastThrow>().enabled &&
            !Camera.main.GetComponent<RaycastThrow>().canEnter && !isUp)
        {
            return;
        }

        if (isUp && canPlace && isElevated)
        {
            iTween.MoveTo(gameObject,
                iTween.Hash("y", unitPosition.y, "z", unitPosition.z, "islocal", true, "time", 0.5f, "easetype",
                    iTween.EaseType.easeOutElastic));
            ParticleManager.instance.GenerateParticle(ParticleType.Empty, transform, new Vector3(), 5, new Vector3());
            isElevated = !isElevated;
        }

        isPressed = false;

        if (TranslateObjectMachine.Instance.CurState == TranslateState.FromShop &&
           RaycastThrow.Instance.activeUnitForReplace != this.gameObject)
        {
            return;
        }

        if (holdTime <= 0.2f)
        {
            if (isBlocked)
            {
                ray = Camera.main.ScreenPointToRay(InputController.InputPosition);
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
                {
                    point = hit.point;
                }

                tempHit2D = Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer("Ground"));
                if (tempHit2D != null)
                {
                    hit2D = tempHit2D;
                }

                unitIsland = hit2D.GetComponent<Island>();

                if (!WorldManager.instance.IsTreasureIslandWorld && !WorldManager.instance.IsFriendWorld)
                {
                    if (raycastThrow.activeUnitForReplace != null)
                    {
                        app.replaceMode = true;
                    }

                    if (!isBlocked)
                    {
                        return;
                    }

                    RaycastThrow.Instance.pickedUnit = this.gameObject;
                }

                unitIsland.BlockedUnitWasClicked(positionInGrid);
            }
            else
            {
                if (raycastThrow == null)
                {
                    raycastThrow = RaycastThrow.Instance;
                }

                if (raycastThrow.activeUnitForReplace != null)
                {
                    Replace tempReplace = raycastThrow.activeUnitForReplace.GetComponentInChildren<Replace>();
                    GameObject tempObject = raycastThrow.activeUnitForReplace;
                    if (tempObject != this.gameObject)
                    {
                        if (tempReplace.isUp)
                        {
                            tempReplace.OnSwitchToOtherUnit();
                            tempReplace.Take(false);
                            raycastThrow.activeUnitForReplace = null;
                        }
                        if (isStatic == false && isBlocked == false)
                        {
                            raycastThrow.activeUnitForReplace = this.gameObject;
                            if (UnitWalk != null)
                            {
                                UnitWalk.StopWalk();
                            }

                            if (app.replaceMode == true)
                            {
                                PrepareForConstruction(false);
                            }
                        }
                        else
                        {
                            app.replaceMode = false;
                            ConfirmReplacePanel.Instance.MakeUnActive();
                        }
                    }
                    else
                    {
                        if (UnitWalk != null)
                        {
                            UnitWalk.StopWalk();
                        }
                    }
                }

                // Decor gets no click effects and no Clicked call.
                if (!(this.unit is Decor))
                {
                    RaycastThrow.Instance.pickedUnit = this.gameObject;
                    if (app.replaceMode == false)
                    {
                        ray = Camera.main.ScreenPointToRay(InputController.InputPosition);
                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
                        {
                            point = hit.point;
                        }

                        tempHit2D = Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer("Ground"));
                        if (tempHit2D != null)
                        {
                            hit2D = tempHit2D;
                        }
                        ParticleManager.instance.GenerateParticle(ParticleType.LightAir, transform, new Vector3(), 5,
                            new Vector3());

                        // canPunch blocks overlapping punch animations until iTween calls
                        // PunchComplete.
                        if (canPunch)
                        {
                            iTween.PunchScale(gameObject,
                                iTween.Hash("y", -0.2f, "time", 1, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", "PunchComplete"));
                            canPunch = false;
                        }

                        if (WorldManager.instance.IsTeachPhase)
                        {
                            var iTutorialUnit = unit.GetComponent<ITutorialUnit>() ?? unit.GetComponentInParent<ITutorialUnit>();
                            if (iTutorialUnit != null)
                            {
                                iTutorialUnit.MouseUp();
                            }
                        }
                        UnitClickMouseUp();
                    }
                }

                isHold = false;
                holdTime = 0f;
            }
        }
        else
        {
            isHold = false;
            holdTime = 0f;
        }

    }

    /// <summary>
    /// Resources are skipped because MouseUp already called resource.Clicked for them.
    /// </summary>
    private void UnitClickMouseUp()
    {
        if (this.unit is Resource)
            return;
        unit.Clicked();
    }

    /// <summary>
    /// Subtracting 100 keeps holdTime far below liftTime, so SetCanUp cannot lift the unit for this
    /// press; MouseUp then counts the release as a tap.
    /// </summary>
    private void OnMouseExit()
    {
        if (isHold)
        {
            holdTime -= 100;
        }
    }

    #endregion

    /// <summary>
    /// Sorting depth from the footprint. The sum reduces to 20*(x + y + length) and the width
    /// cancels out; e.g. (3,4) with length 2 gives 180. Units further along either grid axis get
    /// higher orders.
    /// </summary>
    public int CalculateUnitDepth()
    {
        Vector2 depthA = new Vector2(positionInGrid.x - ThisUnit.lengthXwidth.y,
            positionInGrid.y + ThisUnit.lengthXwidth.y);
        Vector2 depthB = new Vector2(positionInGrid.x + ThisUnit.lengthXwidth.x,
            positionInGrid.y + ThisUnit.lengthXwidth.x);
        return System.Convert.ToInt32((depthA.x + depthB.x + depthA.y + depthB.y) * 10);
    } 

    /// <summary>
    /// Same formula for a position and unit not tied to this instance.
    /// </summary>
    public static int CalculateUnitDepth(Vector2 positionInGrid, Unit thisUnit)
    {
        Vector2 depthA = new Vector2(positionInGrid.x - thisUnit.lengthXwidth.y,
            positionInGrid.y + thisUnit.lengthXwidth.y);
        Vector2 depthB = new Vector2(positionInGrid.x + thisUnit.lengthXwidth.x,
            positionInGrid.y + thisUnit.lengthXwidth.x);
        return System.Convert.ToInt32((depthA.x + depthB.x + depthA.y + depthB.y) * 10);
    }
    
    /// <summary>
    /// Starts a move from the raw pointer position, with no grip offset. For a shop purchase it
    /// sets fromShop, which enters the FromShop state. It also takes the catch, stops the animator
    /// and raises the unit's own renderers by addSorting before Free. Finally it marks this unit as
    /// active for replace.
    /// </summary>
    public void PrepareForConstruction(bool isFromShop)
    {
        app = App.instance;
        raycastThrow = RaycastThrow.Instance;
        app.replaceMode = true;
        thisTransform = this.transform;
        ray = Camera.main.ScreenPointToRay(InputController.InputPosition);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
        {
            point = hit.point;
        }

        tempHit2D = Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer("Ground"));
        if (tempHit2D != null)
        {
            hit2D = tempHit2D;
        }

        if (hit2D != null)
        {
            unitIsland = hit2D.GetComponent<Island>();
            unitIslandSize = new Vector2(-unitIsland.cells, -unitIsland.rows);
        }

        if (isFromShop)
        {
            fromShop = true;
            IsCatch = true;
            var animator = ThisUnit.GetComponent<Animator>();
            if (animator != null) animator.enabled = false;

            ReplacedUnitColoring(canPlace);
            UnitGrid.UpdateGrid(canPlace);

            SpriteSetToTop();
        }

        Free();
        raycastThrow.activeUnitForReplace = this.gameObject;
    }

    /// <summary>
    /// Only renderers on this object itself, not children, are raised. ReturnSortingOrders
    /// subtracts the same amount, so the two must stay paired.
    /// </summary>
    private void SpriteSetToTop()
    {
        if (IsTileDecor())
            return;

        var rends = this.GetComponents<SpriteRenderer>();
        foreach (var rend in rends)
        {
            if (!rend.gameObject.CompareTag(ConfirmReplace.confirmReplaceTag))
            {
                rend.sortingOrder += addSorting;
            }
        }
    }

    /// <summary>
    /// Large offset that puts a unit being bought above everything else while it is placed.
    /// </summary>
    private const int addSorting = 20000;

    #region Duplicate
    private void ReturnSortingOrders()
    {
        if (IsTileDecor())
            return;

        var rends = this.GetComponents<SpriteRenderer>();
        foreach (var rend in rends)
        {
            if (!rend.gameObject.CompareTag(ConfirmReplace.confirmReplaceTag))
            {
                rend.sortingOrder -= addSorting;
            }
        }
    }

    /// <summary>
    /// Sets up a copy for duplication. It is marked duplicated and static, so Free skips the lift
    /// and panel and the press timer never runs. It is placed on the given island and then checked
    /// with the decor rules.
    /// </summary>
    public void PrepareForDuplicate(Island parentIsland)
    {
        isDuplicated = true;
        isStatic = true;
        thisTransform = this.transform;
        unitIsland = parentIsland;
        unitIslandSize = new Vector2(-unitIsland.cells, -unitIsland.rows);
        app = App.instance;
        raycastThrow = RaycastThrow.Instance;
        Free();
        CheckDecorPlace();
    }

    #endregion

    #region Check, CheckPlace

    /// <summary>
    /// Every footprint cell must be in an opened zone (checked only when the island has zones),
    /// unwalled, and of the unit's terrain type. The bounds test is strict, so the last row and
    /// column are never used: on a 10-wide grid, x=7 with length 2 passes (maxX 9) while x=8 fails
    /// (maxX 10).
    /// </summary>
    private void CheckUnitPlace()
    {
        canPlace = true;
        int maxX = (int) positionInGrid.x + unit.lengthXwidth.x;
        int maxY = (int) positionInGrid.y + unit.lengthXwidth.y;
        bool notOutside = maxX < unitIsland.grid.GetLength(0) && maxY < unitIsland.grid.GetLength(1);
        if (notOutside)
        {
            for (int i = (int)positionInGrid.x; i < positionInGrid.x + unit.lengthXwidth.x && i < unitIsland.grid.GetLength(0); i++)
            {
                for (int j = (int)positionInGrid.y; j < positionInGrid.y + unit.lengthXwidth.y && j < unitIsland.grid.GetLength(1); j++)
                {
                    int zoneId = unitIsland.grid[i, j].zoneId;
                    int zoneSid = unitIsland.zoneManager.GetZoneSid(zoneId);

                    bool zoneNotOpened = unitIsland.zoneManager.GetCount() > 0 && unitIsland.IsOpenZone(zoneId) == false;
                    bool isWall = unitIsland.grid[i, j].IsWall;
                    bool sizeTypeNotCorrect =
                        unitIsland.zoneManager.GetZoneStructure(zoneSid).terrainType != unit.TerrainType;

                    if (zoneNotOpened || isWall || sizeTypeNotCorrect)
                    {
                        canPlace = false;
                        // Leaves only the inner loop; canPlace stays false for the rest of the
                        // scan.
                        break;
                    }
                }
            }
        }
        else
        {
            canPlace = false;
        }

        ReplacedUnitColoring(canPlace);
        UnitGrid.UpdateGrid(canPlace);
    }

    /// <summary>
    /// True only when the cell is walled and every entry in its unit list is null, an empty list
    /// included; CheckDecorPlace refuses such cells.
    /// </summary>
    private bool IsEmptySpace(int i, int j)
    {
        bool isEmptySpace = true;
        List<Unit> curGrid = unitIsland.grid[i, j].obj;
        bool isAllNull = curGrid.All(curUnit => curUnit == null);
        if (!unitIsland.grid[i, j].IsWall)
        {
            isEmptySpace = false;
        }
        else if (!isAllNull)
        {
            isEmptySpace = false;
        }

        return isEmptySpace;
    }

    /// <summary>
    /// True when the cell is not walled; unit lists are not considered.
    /// </summary>
    private static bool IsEmptySpaceStatic(Island island, int i, int j)
    {
        bool isWall = island.grid[i, j].IsWall;
        return !isWall;
    }

    /// <summary>
    /// Field tiles need footprint cells within the island's cells and rows and unwalled. Other tile
    /// decor is refused on closed cells and on cells IsEmptySpace reports. The same strict bounds
    /// test as CheckUnitPlace applies first.
    /// </summary>
    private void CheckDecorPlace()
    {
        canPlace = true;
        int maxX = (int) positionInGrid.x + unit.lengthXwidth.x;
        int maxY = (int) positionInGrid.y + unit.lengthXwidth.y;


        if (maxX < unitIsland.grid.GetLength(0) && maxY < unitIsland.grid.GetLength(1))
        {
            for (int i = (int) positionInGrid.x; i < positionInGrid.x + unit.lengthXwidth.x; i++)
            {
                for (int j = (int) positionInGrid.y; j < positionInGrid.y + unit.lengthXwidth.y; j++)
                {
                    if (i >= unitIsland.grid.GetLength(0)) i = unitIsland.grid.GetLength(0) - 1;
                    if (j >= unitIsland.grid.GetLength(1)) j = unitIsland.grid.GetLength(1) - 1;
                    if (GetComponent<FieldTile>() != null)
                    {
                        if (positionInGrid.x + unit.lengthXwidth.x > unitIsland.cells ||
                            positionInGrid.y + unit.lengthXwidth.y > unitIsland.rows ||
                            unitIsland.grid[i, j].IsWall)
                        {
                            canPlace = false;
                            break;
                        }
                    }
                    else
                    {
                        var emptySpace = IsEmptySpace(i, j);
                        var thisGridIsOpen = unitIsland.IsThisGridIsOpen(i, j);
                        if (!thisGridIsOpen || emptySpace)
                        {
                            canPlace = false;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            canPlace = false;
        }

        ReplacedUnitColoring(canPlace);
        UnitGrid.UpdateGrid(canPlace);
    }

    /// <summary>
    /// Tests a candidate position for a duplicate without moving the unit or changing its tint:
    /// within bounds, each footprint cell must be open and unwalled.
    /// </summary>
    public static bool CheckPlaceForDuplicate(Replace replace, Vector2 positionInGrid)
    {
        Unit unit = replace.unit;
        Area lengthXwidth = unit.lengthXwidth;
        Island island = replace.unitIsland;

        bool canPlace = true;
        int maxX = (int) positionInGrid.x + lengthXwidth.x;
        int maxY = (int) positionInGrid.y + lengthXwidth.y;
        if (maxX < island.grid.GetLength(0) && maxY < island.grid.GetLength(1))
        {
            for (int i = (int) positionInGrid.x; i < positionInGrid.x + unit.lengthXwidth.x; i++)
            {
                for (int j = (int) positionInGrid.y; j < positionInGrid.y + unit.lengthXwidth.y; j++)
                {
                    if (i >= island.grid.GetLength(0)) i = island.grid.GetLength(0) - 1;
                    if (j >= island.grid.GetLength(1)) j = island.grid.GetLength(1) - 1;
                    var emptySpace = IsEmptySpaceStatic(island, i, j);
                    var thisGridIsOpen = island.IsThisGridIsOpen(i, j);
                    if (thisGridIsOpen && emptySpace) continue;

                    canPlace = false;
                    break;
                }
            }
        }

        return canPlace;
    }

    #endregion

    /// <summary>
    /// Places the unit directly at a grid cell, re-parenting it when the island differs or no old
    /// island is known. Tile decor stops after the re-parent. Other units get the grid position,
    /// the isometric local position with the zone's z offset, and depth-based sorting orders that
    /// keep each renderer's offset from the first.
    /// </summary>
    public void SetToPosition(Vector2 gridPosition, Island unitIsland)
    {
        if (thisTransform == null || ThisUnit == null)
        {
            thisTransform = this.transform;
        }

        if (this.unitIsland != unitIsland || oldIsland == null)
        {
            oldIsland = this.unitIsland;
            this.unitIsland = unitIsland;
            transform.parent.parent = this.unitIsland.transform;
            unitIslandSize = new Vector2(-this.unitIsland.cells, -this.unitIsland.rows);
        }


		if (IsTileDecor())
        {
            return;
        }

        positionInGrid = gridPosition;

        thisTransform.parent.localPosition = ConvertToUnityDimention(gridPosition);
		
        int zoneId = unitIsland.GetUnitZoneId(positionInGrid);
        float zOffset = unitIsland.zoneManager.GetZoneOffsetZ(zoneId);
        thisTransform.parent.localPosition = new Vector3(thisTransform.parent.localPosition.x, thisTransform.parent.localPosition.y, zOffset);
        

        UnitSprites = this.GetComponentsInChildren<SpriteRenderer>(true);
        var start = UnitSprites[0].sortingOrder;
        foreach (var thisMask in UnitSprites)
        {
            if (thisMask == null)
            {
                continue;
            }

            var oldDepth = thisMask.sortingOrder - start;
            var sortOrder = this.CalculateUnitDepth();
            thisMask.sortingOrder = sortOrder + oldDepth;
        }

        // A unit without a ParticleSortOrder child throws on the null lookup; the empty catch lets
        // that case pass.
        try
        {
            GetComponentInChildren<ParticleSortOrder>().SortOrder();
        }
        catch
        {
        }
    }

    public void SetToPosition(Vector2 gridPosition)
    {
        SetToPosition(gridPosition, unitIsland);
    }

    /// <summary>
    /// Cancels a move from the confirm panel: removes the shop sorting boost, notifies listeners,
    /// lowers the unit and leaves replace mode. It then hands over to Take, which with isDenied
    /// true restores or destroys the unit.
    /// </summary>
    public void DeniedConfirmReplace(bool isDenied)
    {
        if (fromShop)
        {
            ReturnSortingOrders();
        }

        OnDeniedConfirmReplaceAction();

        if (isElevated)
        {
            iTween.MoveTo(gameObject, iTween.Hash("y", unitPosition.y, "z", unitPosition.z, "islocal", true, "time", 0.5f));
            isElevated = !isElevated;
        }

        app.replaceMode = false;
        raycastThrow.activeUnitForReplace = null;
        Take(isDenied);
    }

    /// <summary>
    /// Units still from the shop were never registered, so only placed units go through
    /// WorldManager.DestroyUnit. Buildings release their workers before the parent object is
    /// destroyed. Errors are logged, and the rotate hook is removed either way.
    /// </summary>
    public void DeleteUnit()
    {
        if (app == null)
        {
            app = App.instance;
        }

        if (raycastThrow == null)
        {
            raycastThrow = RaycastThrow.Instance;
        }

        app.replaceMode = false;
        raycastThrow.activeUnitForReplace = null;

        try
        {
            if (!fromShop)
            {
                WorldManager.instance.DestroyUnit(this);
            }

            if (unit is Building)
            {
                var building = unit as Building;
                building.DetachWorkers();
            }
			UnityEngine.Object.Destroy(this.transform.parent.gameObject);
        }
        catch (Exception e)
        {
            Debug.LogError("Cant destroy object:" + e.Message);
        }

        RotateComponent.Unsubscribe();
    }
    
    #region Location position

    /// <summary>
    /// Maps a grid cell to the parent's local position using the absolute truncated coordinates;
    /// e.g. (2,3) gives (-0.220875, -0.605625). CalculatePosition inverts these same factors.
    /// </summary>
    private Vector2 ConvertToUnityDimention(Vector2 position)
    {
        float y = (Mathf.Abs((int)position.y) - Mathf.Abs((int) position.x)) * 0.44175f / 2;
        float x = (Mathf.Abs((int)position.y) + Mathf.Abs((int)position.x)) * 0.24225f / 2;
        return new Vector2(-y, -x);
        
    }

    // this method calculate grid position of unit 
    private void CalculatePosition()
    {
        // Makes point relative to the island before the inverse mapping.
        if (hit2D.transform != null)
            point -= hit2D.transform.position;
        
        // Inverse of the isometric mapping. Cells on the island come out negative, and the clamp
        // and Abs below turn them into indices.
        float y = point.y / 0.24225f + point.x / 0.44175f;
        float x = point.y / 0.24225f - point.x / 0.44175f;

        // Integer division: a length of 3 adds 1, and a length of 1 adds 0.
        float unitHalfXLength = ThisUnit.lengthXwidth.x / 2;
        float unitHalfYLength = ThisUnit.lengthXwidth.y / 2;

        // The screen-size and zoom-dependent offset shifts the picked cell relative to the
        // pointer.
        x += unitHalfXLength + CalculateNewOffset();
        y += unitHalfYLength + CalculateNewOffset();

        x = Mathf.Abs(Mathf.Clamp((float) x, unitIslandSize.x + 1, 0));
        y = Mathf.Abs(Mathf.Clamp((float) y, unitIslandSize.y + 1, 0));

        // Setting this also updates the unit's saved x and z.
        positionInGrid = new Vector2((int)x, (int)y);

        float newx = ((int)y - (int)x) * 0.44175f / 2;
        float newy = ((int)y + (int)x) * 0.24225f / 2;
        int zoneId = unitIsland.GetUnitZoneId(positionInGrid);
        float zOffset = unitIsland.zoneManager.GetZoneOffsetZ(zoneId);
        thisTransform.parent.localPosition = new Vector3(-newx, -newy, zOffset);
    }
    
    /// <summary>
    /// Two linear interpolations. Screen size maps 10 inches to 1 and 4.2 inches to 4, so 7.1
    /// inches gives 2.5. Camera zoom then scales that from the full value at ZMax down to 1 at
    /// ZMin. Inputs outside these ranges extrapolate.
    /// </summary>
    public float CalculateNewOffset(float addCoef = 0)
    {
        var screenInchFloat = App.instance.screenInchFloat;
        
        
        float coefficient = linearInterpolation(
            10f,
            4.2f,
            1,
            4,
            (float)screenInchFloat);

        coefficient = linearInterpolation(
            MonoSingleton<CameraScale>.Instance.GetZ(CameraScale.CameraZ.ZMax),
            MonoSingleton<CameraScale>.Instance.GetZ(CameraScale.CameraZ.ZMin),
            coefficient,
            1,
            (float) MonoSingleton<CameraScale>.Instance.GetZ(CameraScale.CameraZ.ZCurrent));

        return coefficient;
    }

    private float linearInterpolation(float x0, float x1, float y0, float y1, float x)
    {
        
        return y0 + ((y1 - y0) / (x1 - x0)) * (x - x0);
    }

    #endregion

    public bool _isDecor
    {
        get
        {
            return unit is Decor;
        }
    }

    public bool _isGolden
    {
        get
        {
            return unit is Golden;
        }
    }

    
    /// <summary>
    /// Looks the id up in the decor data, independent of any instance.
    /// </summary>
    public static bool isDecor(int sid)
    {
        return GameData.GetModel<DecorDataModels>().Contains(sid);
    }

    /// <summary>
    /// True only at the four corners: on a 10x10 grid (0,9) and (9,0) are corners, while (0,5) is
    /// not.
    /// </summary>
    private bool IsEndOfGrid()
    {
        int xMax = unitIsland.grid.GetLength(0) - 1;
        int yMax = unitIsland.grid.GetLength(1) - 1;
        if ((int) positionInGrid.x == 0 || (int) positionInGrid.x == xMax)
        {
            return (int) positionInGrid.y == 0 || (int) positionInGrid.y == yMax;
        }
        return false;
    }

    /// <summary>
    /// Refreshes a missing unit reference before the type test.
    /// </summary>
    private bool IsTileDecor()
    {
        if(unit == null)
            unit = GetComponent<Unit>();
        
        if (unit is TileDecor)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Forces the lifted, placeable state without Free: no cell release, no saved old position and
    /// no panel. It lowers the unit to unitPosition and re-runs the placement check. app must
    /// already be set.
    /// </summary>
    public void placetoIsland()
    {
        isUp = true;
        isElevated = false;
        isOverIsland = true;
        canPlace = true;
        isPressed = false;
        isDrag = false;
        canUp = true;
        IsCatch = false;
        is_catch = false;
        app.replaceMode = true;
        isStart = true;

        iTween.MoveTo(gameObject,
            iTween.Hash("y", unitPosition.y, "z", unitPosition.z, "islocal", true, "time", 0.5f, "easetype",
                iTween.EaseType.easeOutElastic));
        ParticleManager.instance.GenerateParticle(ParticleType.Empty, transform, new Vector3(), 5, new Vector3());
        if (isTile)
        {
            CheckDecorPlace();
        }
        else
        {
            CheckUnitPlace();
        }
    }

    /// <summary>
    /// Starts true. Start and Free read it to decide whether a unit begins lifted and dragging, and
    /// Take sets it again for the active unit.
    /// </summary>
    public bool isStart = true;

    /// <summary>
    /// Sets the x scale to exactly 1 or -1, dropping any other magnitude, then fixes the cloud
    /// children.
    /// </summary>
    public static void ScaleX(Transform rootTransform, bool right = false)
    {
        int degreeY = right ? 1 : -1;
        var newScale = new Vector3(degreeY, rootTransform.localScale.y, rootTransform.localScale.z);
        rootTransform.localScale = newScale;

        ScaleXClouds(rootTransform);
    }

    /// <summary>
    /// Direct children with a Cloud component and a Cloud or AnimalCloud tag get an x scale with
    /// the root's sign. The product of the two is then positive, so the cloud is not mirrored. A
    /// root x of 0 leaves them unchanged.
    /// </summary>
    private static void ScaleXClouds(Transform rootTransform)
    {
        foreach (Transform child in rootTransform)
        {
            if(child.GetComponent<Cloud>() == null) continue;
            if (child.tag == "Cloud" || child.tag == "AnimalCloud")
            {
                var nScale = child.transform.localScale;
                var newVector = new Vector3(Mathf.Abs(nScale.x), nScale.y, nScale.z);

                if (rootTransform.localScale.x > 0)
                    child.transform.localScale = newVector;
                else if (rootTransform.localScale.x < 0)
                {
                    newVector.x *= -1;
                    child.transform.localScale = newVector;
                }
            }
        }
    }

    /// <summary>
    /// Gives each renderer back the shared material cached in Awake, dropping the tinted
    /// per-renderer copies made by ReplacedUnitColoring. For field tiles, the last renderer takes
    /// the marker material instead. Renderers tagged as confirm bar or cloud are left alone.
    /// </summary>
    public void StopHighlight()
    {
        HighlightUtil.StopHightlight(unit.gameObject);
        
        UnitSprites = this.GetComponentsInChildren<SpriteRenderer>(true);

        for (var i = 0; i < UnitSprites.Length; i++)
        {
            if (NotColoring(UnitSprites[i]))
                continue;

            UnitSprites[i].material = ownMat;

            if (unit is FieldTile)
            {
                UnitSprites[UnitSprites.Length-1].material = markerMaterilal;
            }
        }
    }


    /// <summary>
    /// Tints only while the unit is lifted, and field tiles are never tinted. Reading rend.material
    /// gives each renderer its own material copy, which StopHighlight later replaces.
    /// </summary>
    public void ReplacedUnitColoring(bool canPlace)
    {
        if (this.unit is FieldTile)
            return;
        
        foreach (var rend in UnitSprites.Where(rend=>rend!=null))
        {
            if (NotColoring(rend))
                continue;

            if (!isUp)
                continue;
            
            var notCanPlaceColor = Colors.HexToColor("EA1818FF");
            var okCanPlaceColor = Colors.HexToColor("41C941FF");
            
            rend.material.color = canPlace ? okCanPlaceColor : notCanPlaceColor;
        }
    }

    private bool NotColoring(SpriteRenderer rend)
    {
        if (rend.tag == "ConfirmReplaceBar" || rend.tag == "Cloud"
        )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Disabling this component, as Take and SetCanUp do, removes any placement tint.
    /// </summary>
    private void OnDisable()
    {
        StopHighlight();
    }
    /// <summary>
    /// After this, opening the first window closes the confirm bar. The state machine is reset to
    /// Default before entering FromShop.
    /// </summary>
    private void FirstPlaceFromShop()
    {
        WindowManager.OnOpenFirstWindow += ConfirmReplace.Close;
        TranslateObjectMachine.Instance.SetState(TranslateState.Default);
        TranslateObjectMachine.Instance.SetState(TranslateState.FromShop);
    }


    #region Common Functional

    /// <summary>
    /// Unhooks itself first, so it runs once per shop placement. It returns the state machine to
    /// Default and removes the window hook only if it is registered.
    /// </summary>
    public void SetStatteToDefault()
    {
        ConfirmReplace.AnyActionEvent -= SetStatteToDefault;
        TranslateObjectMachine.Instance.SetState(TranslateState.Default);
        if (WindowManager.IsEventHandlerRegistered(ConfirmReplace.Close))
            WindowManager.OnOpenFirstWindow -= ConfirmReplace.Close;
    }
    

    
    /// <summary>
    /// The highlight is cleared before listeners run.
    /// </summary>
    protected virtual void OnDeniedConfirmReplaceAction()
    {
        StopHighlight();
        if (DeniedConfirmReplaceAction != null) DeniedConfirmReplaceAction();
    }

    protected virtual void OnSwitchToOtherUnit()
    {
        StopHighlight();
        if (SwitchToOtherUnit != null) SwitchToOtherUnit();
    }

    #endregion
}
