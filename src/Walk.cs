/*
 * Moves a unit across its island's grid tile by tile and keeps its animator in step with how it
 * moves. The path-starting methods (random wandering, WalkTo, HeroWalkTo, WalkWithPath,
 * WalkNCarryBool) fill a linked list of A* nodes, raise a movement flag and set t to 1. Update
 * then treats the list's first node as the current tile and the next node as the target, and
 * interpolates between their converted positions as t climbs from 0 to 1. Each tile step
 * re-registers the unit in the grid, recomputes its sorting depth, picks the walk, run, ride or
 * sack animation and flips the sprite. A rest timer runs alongside and periodically stops the unit
 * to play a random rest animation.
 */
using System;
using System.Collections.Generic;
using SettlersEngine;
using UnityEngine;
using Random = UnityEngine.Random;

public class Walk : MonoBehaviour
{
    public int numberOfRestAnimation;
    public int radius = 5;
    public bool AlwaysWalk;

    public float walkSpeed = 1f;

    public Vector3 tempScale = Vector3.zero;

    /// <summary>
    /// Starts with an empty handler so Invoke needs no null check. The IsWalked setter fires it
    /// with Walk or Stay, and it fires with PathNotFound when a search fails.
    /// </summary>
    public event Action<WalkState> OnStateChange = (a) => { };

    /// <summary>
    /// Range in seconds for the random rest countdown: x is the lower bound and y the upper bound
    /// passed to Random.Range.
    /// </summary>
    private Vector2 restAnimationPeriod = new Vector2(5f, 10f);
    /// <summary>
    /// Number of tiles at the end of a long hero path that are actually walked. HeroWalkTo sets it
    /// to 10, 6 or 8 before CutThePath trims the path to this length.
    /// </summary>
    private int numberOfWalkedTilesByHero = 10;
    /// <summary>
    /// A hero path with more nodes than this becomes a horse ride instead of a run.
    /// </summary>
    private int maxRunPathLenght = 50;

    private bool _isWalked;

    private Replace _replace;

    public bool walkStoped;

    public Transform parentTransform;

    private SpriteRenderer sprite;

    /// <summary>
    /// Remaining route: First is the tile the unit is on or leaving, and the node after it is the
    /// tile being walked to. A null list ends movement on the next tile step.
    /// </summary>
    private LinkedList<MyPathNode> path;

    /// <summary>
    /// Progress of the current tile step, from 0 to 1. The path-starting methods set it to 1 so the
    /// next Update advances to the first step at once.
    /// </summary>
    private float t;


    /// <summary>
    /// Grid cell around which random wandering picks its destinations, within radius.
    /// </summary>
    public Vector2 walkCenter;

    private Vector2 startPosotion;

    private Vector2 finishPosition;

    private bool facingLeft;

    private bool turnedFace;

    public bool noRest;

    /// <summary>
    /// Seconds until the next rest. It counts down only while the unit is idle or doing plain
    /// AlwaysWalk wandering.
    /// </summary>
    private float timeToRest;

    private Animator animator;

    /// <summary>
    /// Grid target of the last search made by HeroWalkTo or WalkNCarryBool; HeroWalkTo ignores a
    /// request for this same cell.
    /// </summary>
    private Vector2 endSearch;


    /// <summary>
    /// Triggers cleared by ResetAnimTrigger; of these, only the names the animator actually defines
    /// are reset.
    /// </summary>
    private readonly List<string> parametersToReset = new List<string>()
    {
        "WalkBackSack",
        "WalkFaceSack",
        "RunBack",
        "RunFace",
        "HorseRide",
        "WalkBack",
        "WalkFace",
        "StopWalk",
        "StartWorkCycle",
        "StandUp",
        "Eat"
    };

    public bool IsWalked
    {
        get { return _isWalked; }
        // The event fires on every assignment, even when the value does not change, so Awake's
        // initial false already reports Stay.
        set
        {
            _isWalked = value;
            var state = value ? WalkState.Walk : WalkState.Stay;
            OnStateChange.Invoke(state);
        }
    }

    private Replace ThisReplace
    {
        // Fetches the Replace component on first access and caches it.
        get { return _replace ?? (_replace = GetComponent<Replace>()); }
    }

    private Island UnitIsland
    {
        get { return ThisReplace.unitIsland; }
    }

    private SpatialAStar<MyPathNode, object> AStar
    {
        get { return UnitIsland.aStar; }
    }

    /// <summary>
    /// Movement mode flags. Update checks them in the order walk, run, horse ride, carry, sack, so
    /// the first one set decides the animation. Only IsWalked raises OnStateChange.
    /// </summary>
    private bool IsWalkWithSack { get; set; }
    public bool IsWalkedNCarry { get; set; }

    public bool IsRun { get; set; }

    public bool IsHorseRide { get; set; }

    private void Awake()
    {
        animator = GetComponent<Animator>();
        facingLeft = true;
        turnedFace = true;
        path = new LinkedList<MyPathNode>();
        sprite = GetComponent<SpriteRenderer>();
        IsWalked = false;
        IsWalkedNCarry = false;
        IsRun = false;
        IsHorseRide = false;
        // Update moves this parent, while Flip scales this object's own transform.
        parentTransform = transform.parent.transform;
        timeToRest = Random.Range(5f, 10f);
    }

    /// <summary>
    /// Moving to a larger y plays the back walk, otherwise the face walk. The opposite direction
    /// trigger and StopWalk are cleared first so that a queued trigger cannot pull the animator
    /// back.
    /// </summary>
    private void SetIsWalkedState()
    {
        if (startPosotion.y < finishPosition.y)
        {
            ResetAnimTriggerByName("WalkFace");
            ResetAnimTriggerByName("StopWalk");
            animator.Play("WalkBack");
            animator.SetTrigger("WalkBack");
        }
        else
        {
            ResetAnimTriggerByName("StopWalk");
            ResetAnimTriggerByName("WalkBack");
            animator.Play("WalkFace");
            animator.SetTrigger("WalkFace");
        }
    }

    private void SetIsWalkedNCarryState()
    {
        if (startPosotion.y < finishPosition.y)
        {
            ResetAnimTriggerByName("WalkFaceSack");
            ResetAnimTriggerByName("StopWalk");
            animator.Play("WalkBackSack");
            animator.SetTrigger("WalkBackSack");
        }
        else
        {
            ResetAnimTriggerByName("StopWalk");
            ResetAnimTriggerByName("WalkBackSack");
            animator.Play("WalkFaceSack");
            animator.SetTrigger("WalkFaceSack");
        }
    }

    /// <summary>
    /// Chooses the direction the same way as walking. If reading the run parameter right after
    /// setting it returns false, the walk animation is used instead.
    /// </summary>
    private void SetIsRunState()
    {
        if (startPosotion.y < finishPosition.y)
        {
            ResetAnimTriggerByName("RunFace");
            ResetAnimTriggerByName("StopWalk");
            animator.Play("RunBack");
            animator.SetTrigger("RunBack");
            if (animator.GetBool("RunBack") == false)
            {
                SetIsWalkedState();
            }
        }
        else
        {
            ResetAnimTriggerByName("StopWalk");
            ResetAnimTriggerByName("RunBack");
            animator.Play("RunFace");
            animator.SetTrigger("RunFace");
            if (animator.GetBool("RunFace") == false)
            {
                SetIsWalkedState();
            }
        }
    }

    /// <summary>
    /// For the female hero the sorting order drops by 100 on each tile step, right after Update has
    /// set it from CalculateUnitDepth.
    /// </summary>
    private void SetIsHorseRideState()
    {
        if (SceneGameData.instance.HeroView == HeroView.Female)
        {
            sprite.sortingOrder -= 100;
        }

        ResetAnimTriggerByName("StopWalk");
        animator.Play("HorseRide");
        animator.SetTrigger("HorseRide");
    }

    private void SetWalkWithSackState()
    {
        if (startPosotion.y < finishPosition.y)
        {
            ResetAnimTriggerByName("WalkFaceSack");
            ResetAnimTriggerByName("StopWalk");
            animator.Play("WalkBackSack");
            animator.SetTrigger("WalkBackSack");
        }
        else
        {
            ResetAnimTriggerByName("StopWalk");
            ResetAnimTriggerByName("WalkBackSack");
            animator.Play("WalkFaceSack");
            animator.SetTrigger("WalkFaceSack");
        }
    }

    /// <summary>
    /// Clears the walk, run, ride and sack flags and the direction triggers, then fires StopWalk.
    /// It also raises OnStateChange with Stay through IsWalked.
    /// </summary>
    private void ResetToDefaultState()
    {
        IsWalked = false;
        IsRun = false;
        IsHorseRide = false;
        IsWalkWithSack = false;
        ResetAnimTriggerByName("RunBack");
        ResetAnimTriggerByName("RunFace");
        ResetAnimTriggerByName("HorseRide");
        ResetAnimTriggerByName("WalkBack");
        ResetAnimTriggerByName("WalkFace");
        animator.SetTrigger("StopWalk");
    }

    /// <summary>
    /// Each frame runs the rest timer first, then restarts idle wandering, then does the tile
    /// stepping and interpolation.
    /// </summary>
    private void Update()
    {
        // When the countdown runs out, a new one is drawn. Outside the teaching phase a stopped
        // unit gets a random rest animation number from 1 to numberOfRestAnimation, and then all
        // movement is stopped.
        if (timeToRest <= 0 && !noRest)
        {
            timeToRest = Random.Range(restAnimationPeriod.x, restAnimationPeriod.y);
            if (WorldManager.instance.IsTeachPhase)
            {
                animator.SetTrigger("StopWalk");
            }
            else
            {
                if (walkStoped)
                {
                    animator.SetInteger("NumberOfRestAnimation", Random.Range(1, numberOfRestAnimation + 1));
                }
            }

            ResetAnimTrigger();
            StopWalk();
        }

        // An AlwaysWalk unit that is idle and not playing a rest animation (parameter 0) starts a
        // new random walk and skips the rest of this frame.
        if (!IsWalked && !IsRun && !IsHorseRide && AlwaysWalk && !IsWalkedNCarry && timeToRest > 0 &&
            animator.GetInteger("NumberOfRestAnimation") == 0)
        {
            ResetAnimTrigger();
            StartWalk();
            return;
        }

        if (IsWalked && AlwaysWalk && !IsWalkedNCarry && !IsHorseRide && !IsRun)
            timeToRest -= Time.deltaTime;
        // A fully idle unit only counts down its rest timer and does not move.
        if (!IsWalked && !IsHorseRide && !IsRun && !IsWalkedNCarry && !IsWalkWithSack)
        {
            timeToRest -= Time.deltaTime;
            return;
        }


        // A tile step has finished: snap to the node, update the grid and depth, then aim at the
        // next node.
        if (t >= 1)
        {
            t = 0f;
            if (path == null)
            {
                ResetToDefaultState();
                return;
            }

            if (path.Count > 0)
            {
                var info = path.First.Value;
                // SetObjectToGrid clears the old cell using positionInGrid, so positionInGrid must
                // be updated only after this call.
                SetObjectToGrid(new Vector2(info.X, info.Y));
                ThisReplace.positionInGrid = new Vector2(info.X, info.Y);
                sprite.sortingOrder = ThisReplace.CalculateUnitDepth();
                startPosotion = ConvertToUnityDimention(new Vector2(info.X, info.Y));
                path.RemoveFirst();
                // Last is null only when the list is now empty, which means the unit has reached
                // the final node.
                if (path.Last != null)
                {
                    info = path.First.Value;
                    finishPosition = ConvertToUnityDimention(new Vector2(info.X, info.Y));


                    if (IsWalked)
                    {
                        SetIsWalkedState();
                    }
                    else if (IsRun)
                    {
                        SetIsRunState();
                    }
                    else if (IsHorseRide)
                    {
                        SetIsHorseRideState();
                    }
                    else if (IsWalkedNCarry)
                    {
                        SetIsWalkedNCarryState();
                    }
                    else if (IsWalkWithSack)
                    {
                        SetWalkWithSackState();
                    }


                    // Equal x keeps the current facing. Moving to a larger x calls Flip with right
                    // false, and moving to a smaller x calls it with right true.
                    if (startPosotion.x < finishPosition.x)
                    {
                        Flip(true);
                    }
                    else if (startPosotion.x > finishPosition.x)
                    {
                        Flip(true, true);
                    }
                }
                else
                {
                    ResetToDefaultState();
                    return;
                }
            }
        }

        // Example: walkSpeed 1 at 60 frames a second adds about 0.0167 per frame, so one tile step
        // takes about a second.
        t += Time.deltaTime * this.walkSpeed;
        var zoneId = UnitIsland.GetUnitZoneId(_replace.positionInGrid);
        var offsetZ = UnitIsland.zoneManager.GetZoneOffsetZ(zoneId);
        // The z value comes from the zone that the unit's grid cell belongs to.
        parentTransform.localPosition = new Vector3(Mathf.Lerp(startPosotion.x, finishPosition.x, t),
            Mathf.Lerp(startPosotion.y, finishPosition.y, t), offsetZ);
    }


    /// <summary>
    /// Does nothing in the teaching phase or the tutorial. Any exception from choosing a point or
    /// searching is logged, and the unit is stopped.
    /// </summary>
    public void StartWalk()
    {
        if (WorldManager.instance.IsTeachPhase || WorldManager.instance.IsTutorial)
        {
            return;
        }

        try
        {
            walkStoped = false;
            CreatePath();
        }
        catch (Exception e)
        {
            Debug.LogError("(catch)Walk: " + e);
            StopWalk();
        }
    }

    /// <summary>
    /// Uses a square of side 2*radius+1 around walkCenter, clamped to the grid. Example: center
    /// (3,20) with radius 5 gives x from -2, reset to 2, up to 8, and y from 15 to 25 if the grid
    /// has more than 25 rows.
    /// </summary>
    private void CreatePath()
    {
        var maxX = UnitIsland.cells;
        var maxY = UnitIsland.rows;

        var startX = (int) walkCenter.x - radius;
        var startY = (int) walkCenter.y - radius;
        if (startX <= 0) startX = 2;
        if (startY <= 0) startY = 2;
        var finishX = (int) walkCenter.x + radius;
        var finishY = (int) walkCenter.y + radius;
        if (finishX >= maxX) finishX = maxX - 1;
        if (finishY >= maxY) finishY = maxY - 1;

        var pointToWalk = SelectPointToGo(startX, finishX, startY, finishY);

        var startPointInGrid = new Vector2(ThisReplace.positionInGrid.x, ThisReplace.positionInGrid.y);
        var finishPointInGrid = pointToWalk;

        // On a null result no movement flag is set and t is left as it was.
        this.path = AStar.Search(startPointInGrid, finishPointInGrid, null);
        if (path != null)
        {
            IsWalked = true;
            t = 1;
        }
    }

    /// <summary>
    /// Collects every cell in the range whose node exists, is not marked isWalkable, is not the
    /// current cell and has a non-zero zoneId, then returns one at random. With no candidates the
    /// indexing throws, and StartWalk catches it.
    /// </summary>
    private Vector2 SelectPointToGo(int startX, int finishX, int startY, int finishY)
    {
        var points = new List<Vector2>();
        for (var i = startX; i <= finishX; i++)
        {
            for (var j = startY; j <= finishY; j++)
            {
                var node = UnitIsland.grid[i, j];
                if (node == null) continue;

                var point = new Vector2(i, j);

                var startPoint = (ThisReplace.positionInGrid == point);
                var otherZone = (node.zoneId != 0);

                if (!node.isWalkable && !startPoint && otherZone)
                {
                    points.Add(point);
                }
            }
        }

        // Integer Random.Range excludes the upper bound, so the index runs from 0 to Count - 1.
        var random = UnityEngine.Random.Range(0, points.Count);
        return points[random];
    }

    /// <summary>
    /// Unlike HeroWalkTo, this always walks the whole path, and it reports PathNotFound when the
    /// search fails.
    /// </summary>
    public void WalkTo(Vector2 gridPosition)
    {
        var startPointInGrid = new Vector2(ThisReplace.positionInGrid.x, ThisReplace.positionInGrid.y);
        var finishPointInGrid = new Vector2(gridPosition.x, gridPosition.y);
        this.path = AStar.Search(startPointInGrid, finishPointInGrid, null);
        if (path != null)
        {
            IsWalked = true;
            t = 1;
        }
        else
        {
            OnStateChange.Invoke(WalkState.PathNotFound);
        }
    }


    public event Action OnTeleportHero;

    /// <summary>
    /// Paths of 10 or fewer nodes are walked whole. Example: a 30-node path is run after dropping
    /// its first 20 nodes, while a 70-node path becomes a horse ride keeping the last 6 (male) or 8
    /// (female) nodes. The unit is teleported to the first kept node and walks the rest.
    /// </summary>
    public void HeroWalkTo(Vector2 gridPosition)
    {
        // A repeat request for the last searched target is ignored, even if the unit has moved
        // since then.
        if (gridPosition == endSearch)
            return;
        var startPointInGrid = new Vector2(ThisReplace.positionInGrid.x, ThisReplace.positionInGrid.y);
        endSearch = new Vector2(gridPosition.x, gridPosition.y);
        this.path = AStar.Search(startPointInGrid, endSearch, null);
        if (path != null)
        {
            numberOfWalkedTilesByHero = 10;
            if (path.Count > numberOfWalkedTilesByHero)
            {
                if (path.Count > maxRunPathLenght)
                {
                    IsHorseRide = true;
                    if (SceneGameData.instance.HeroView == HeroView.Male)
                        numberOfWalkedTilesByHero = 6;
                    if (SceneGameData.instance.HeroView == HeroView.Female)
                        numberOfWalkedTilesByHero = 8;
                }
                else
                {
                    numberOfWalkedTilesByHero = 10;
                    IsRun = true;
                }

                CutThePath();
                var lastWalk = new Vector2(path.First.Value.X, path.First.Value.Y);
                TeleportUnit(lastWalk);
                t = 1;
            }
            else
            {
                IsWalked = true;
                t = 1;
            }
        }
        else
        {
            //warp to this location.            
            TeleportUnit(gridPosition);
            OnStateChange.Invoke(WalkState.PathNotFound);
        }
    }

    /// <summary>
    /// Drops nodes from the front until exactly numberOfWalkedTilesByHero remain. If the path
    /// already has that many or fewer, the loop does nothing.
    /// </summary>
    private void CutThePath()
    {
        int start = path.Count - numberOfWalkedTilesByHero;
        for (int i = 0; i < start; i++)
        {
            path.RemoveFirst();
        }
    }

    /// <summary>
    /// If the target node's isWalkable is true, the path is set to null and the unit does not move,
    /// so Update resets to the default state on its next step. Otherwise OnTeleportHero fires
    /// before the unit is placed.
    /// </summary>
    public void TeleportUnit(Vector2 posInGrid)
    {
        if (ThisReplace.unitIsland.grid[(int) posInGrid.x, (int) posInGrid.y].isWalkable)
        {
            path = null;
            return;
        }

        if (OnTeleportHero != null)
        {
            OnTeleportHero();
        }

        ThisReplace.SetToPosition(posInGrid, ThisReplace.unitIsland);
    }

    /// <summary>
    /// Takes a route computed elsewhere. A null path is stored and the method returns, leaving the
    /// flags unchanged.
    /// </summary>
    public void WalkWithPath(LinkedList<MyPathNode> newPath, bool withSack = false)
    {
        path = newPath;
        if (path == null)
        {
            return;
        }

        if (withSack)
        {
            IsWalkWithSack = true;
        }
        else
        {
            IsWalked = true;
        }

        t = 1;
    }

    /// <summary>
    /// Works like WalkTo but sets the carry flag and returns whether a path was found, without
    /// raising OnStateChange. It also updates endSearch, which HeroWalkTo compares against.
    /// </summary>
    public bool WalkNCarryBool(Vector2 gridPosition)
    {
        var startPointInGrid = new Vector2(ThisReplace.positionInGrid.x, ThisReplace.positionInGrid.y);
        endSearch = new Vector2(gridPosition.x, gridPosition.y);
        this.path = AStar.Search(startPointInGrid, endSearch, null);
        if (path == null)
        {
            return false;
        }

        IsWalkedNCarry = true;
        t = 1;
        return true;
    }

    public void WalkToAndStay(Vector2 gridPosition)
    {
        if (WorldManager.instance.IsTutorial || WorldManager.instance.IsTeachPhase)
        {
            return;
        }

        WalkTo(gridPosition);
    }

    /// <summary>
    /// Marks the unit as stopped, resets its state and empties the path in place. The rest timer in
    /// Update picks rest animations only while walkStoped is true.
    /// </summary>
    public void StopWalk()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        walkStoped = true;

        ResetToDefaultState();


        if (path != null)
        {
            path.Clear();
        }
    }

    /// <summary>
    /// facingLeft is toggled on every call, whatever direction is passed.
    /// </summary>
    public void Flip(bool needCustomRotate = false, bool right = false)
    {
        facingLeft = !facingLeft;

        if (needCustomRotate)
        {
            Replace.ScaleX(transform, right);
        }
        else
        {
            Replace.ScaleX(transform, false);
        }
    }

    /// <summary>
    /// Ends the rest animation and, for AlwaysWalk units, starts a new wander.
    /// </summary>
    private void ResetRestAnimation()
    {
        animator.SetInteger("NumberOfRestAnimation", 0);
        if (AlwaysWalk)
        {
            StartWalk();
        }
    }

    /// <summary>
    /// Maps a grid cell to a local position: x depends on the difference of the coordinates and y
    /// on their sum. Example: cell (2,4) gives x = 2*0.44175/2 = 0.44175 and y = 6*0.24225/2 =
    /// 0.72675, returned negated as (-0.44175, -0.72675).
    /// </summary>
    private Vector2 ConvertToUnityDimention(Vector2 position)
    {
        float x;
        var y = 0f;

        x = ((int) Mathf.Abs(position.y) - (int) Mathf.Abs(position.x)) * 0.44175f / 2;
        y = ((int) Mathf.Abs(position.y) + (int) Mathf.Abs(position.x)) * 0.24225f / 2;

        return new Vector2(-x, -y);
    }

    /// <summary>
    /// Puts a corner radius cells away from curTarget (towards lower indices when up, higher
    /// otherwise) and clamps it to the grid. It then scans the box between the two points for the
    /// first non-wall node. Example: target (10,10) with radius 3 and up scans from (10,10) down to
    /// (7,7).
    /// </summary>
    public Vector2 FindEmptySpace(bool up, Vector2 curTarget, int radius)
    {
        var localRad = 0;
        var mod = up ? -1 : 1;

        var x = (int) curTarget.x + mod * radius;
        var y = (int) curTarget.y + mod * radius;
        if (x < 0) x = 0;
        if (y < 0) y = 0;
        // Both are capped at the last index, cells - 1 and rows - 1.
        if (x >= UnitIsland.cells) x = UnitIsland.cells - 1;
        if (y >= UnitIsland.rows) y = UnitIsland.rows - 1;
        var cycleStartPos = new Vector2(x, y);
        if (!up)
        {
            var a = curTarget;
            curTarget = cycleStartPos;
            cycleStartPos = a;
        }

        curTarget = new Vector2(curTarget.x + mod * localRad, curTarget.y + mod * localRad);
        cycleStartPos = new Vector2(cycleStartPos.x + mod * localRad, cycleStartPos.y + mod * localRad);
        return GetVectorFromCycle(cycleStartPos, curTarget, up);
    }

    /// <summary>
    /// Scans the box ascending from beginPos when not up, and descending from endPos when up.
    /// Returns the first existing non-wall node, or Vector2.zero when there is none.
    /// </summary>
    public Vector2 GetVectorFromCycle(Vector2 beginPos, Vector2 endPos, bool up)
    {
        if (!up)
        {
            for (var i = (int) beginPos.x; i <= endPos.x; i++)
            {
                for (var j = (int) beginPos.y; j <= endPos.y; j++)
                {
                    if ((UnitIsland != null) && (UnitIsland.grid[i, j] != null) && (!UnitIsland.grid[i, j].IsWall))
                    {
                        return new Vector2(i, j);
                    }
                }
            }
        }
        else
        {
            for (var i = (int) endPos.x; i >= beginPos.x; i--)
            {
                for (var j = (int) endPos.y; j >= beginPos.y; j--)
                {
                    if (UnitIsland != null && UnitIsland.grid[i, j] != null && (!UnitIsland.grid[i, j].IsWall))
                    {
                        return new Vector2(i, j);
                    }
                }
            }
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Removes the unit from the cell at its current positionInGrid before adding it to the target
    /// cell's object list, and adds it only if it is not already listed there.
    /// </summary>
    public void SetObjectToGrid(Vector2 targetPosition)
    {
        ClearNode();

        var posX = (int) targetPosition.x;
        var posY = (int) targetPosition.y;
        var unit = ThisReplace.unit;
        if (!UnitIsland.grid[posX, posY].obj.Contains(unit))
        {
            UnitIsland.grid[posX, posY].obj.Add(unit);
        }
    }

    /// <summary>
    /// Removes this unit from the object list of the cell at positionInGrid, if it is listed there.
    /// </summary>
    public void ClearNode()
    {
        var posInGrid = ThisReplace.positionInGrid;

        var posX = (int) posInGrid.x;
        var posY = (int) posInGrid.y;
        var unit = ThisReplace.unit;
        if (UnitIsland.grid[posX, posY].obj.Contains(unit))
        {
            UnitIsland.grid[posX, posY].obj.Remove(unit);
        }
    }

    /// <summary>
    /// Sets the Level parameter before firing Upgrade, so the transition can read the new level.
    /// </summary>
    public void SetLevel(int level)
    {
        animator.SetInteger("Level", level);
        animator.SetTrigger("Upgrade");
    }
    

    /// <summary>
    /// Looks the name up among the animator's parameters first, so a name the controller lacks is
    /// skipped.
    /// </summary>
    private void ResetAnimTriggerByName(string name)
    {
        var parameters = animator.parameters;
        for (var i = 0; i < parameters.Length; i++)
        {
            var parameter = parameters[i];
            if (parameter.name == name)
                animator.ResetTrigger(name);
        }
    }

    private void ResetAnimTrigger()
    {
        var parameters = animator.parameters;
        for (var i = 0; i < parameters.Length; i++)
        {
            var parameter = parameters[i];
            if (parametersToReset.Contains(parameter.name))
                animator.ResetTrigger(parameter.name);
        }
    }

    /// <summary>
    /// Clears all the listed movement triggers before setting the new one, so only the new trigger
    /// is pending.
    /// </summary>
    public void SwitchAnimatorTrigger(string triggerName)
    {
        ResetAnimTrigger();
        animator.SetTrigger(triggerName);
    }
}
