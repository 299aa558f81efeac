/*
 * Mirrors a unit left to right while the player moves it and stores the side in unit.rotation,
 * with 1 for normal and -1 for mirrored. Subscribe hooks the ConfirmReplace buttons and the
 * Replace component's events and loads the stored side. Confirm keeps the current side, while
 * Cancel, or a denied or abandoned move that cannot be placed, restores the loaded side; each path
 * then unhooks everything. A mirror flips sprites, mirrors child positions and the collider
 * centre, swaps the footprint's length and width, and rebuilds the grid. FirstInit applies a
 * stored mirrored side once after all units load.
 */
using UnityEngine;

public class RotateUnit : IPanelEvents
{
    private readonly Replace _replaceComponentRef;

    /// <summary>
    /// The side read at load; Cancel and a failed placement return the unit to it.
    /// </summary>
    private int _prevRotate;

    public RotateUnit(Replace replace)
    {
        this._replaceComponentRef = replace;
        // Read raw here; LoadData later replaces any value other than 1 or -1 with 1.
        this._prevRotate = this.UnitRotate;
    }

    private int _curRotate
    {
        get => this.__currentRotate;
        set => this.__currentRotate = value;
    }
    /// <summary>
    /// Backing field of _curRotate, holding 1 or -1 once LoadData has run; LoadLength reads it
    /// directly.
    /// </summary>
    public int __currentRotate;
    private int UnitRotate
    {
        get => this._replaceComponentRef.unit.rotation;
        set => this._replaceComponentRef.unit.rotation = value;
    }

    private void Awake()
    {
    }

    private void SaveRotateData()
    {
        this.UnitRotate = this._curRotate;
    }

    /// <summary>
    /// Tribute, BFloors, HFloors and Singledecor also count toward the shared "building"
    /// achievement, every unit counts toward its own type, and field tiles report one "buy" to game
    /// services before the side is saved.
    /// </summary>
    public void Confirm()
    {
        if (this._replaceComponentRef.unit as Tribute || this._replaceComponentRef.unit as BFloors || this._replaceComponentRef.unit as HFloors || this._replaceComponentRef.unit as Singledecor)
        {
            IngameAchievementManager.SetIngameAchievementProgress("building", "instance", 0, 1);
        }
        IngameAchievementManager.SetIngameAchievementProgress(this._replaceComponentRef.unit.type, "instance", 0, 1);
        if (this._replaceComponentRef.unit as FieldTile)
        {
            GameServicesManager.instance.ReportAchievementProgress(AchievementType.Fields, "buy", 1, this._replaceComponentRef.unit.sid);
        }

        this.SaveRotateData();
        this.Unsubscribe();
    }

    private void StopAllTweens()
    {
        iTween.Stop(this._replaceComponentRef.gameObject);
    }

    /// <summary>
    /// Multiplying by -1 toggles between 1 and -1, so two calls return the unit to its start;
    /// tweens are stopped first so none keeps acting on the object while it is mirrored.
    /// </summary>
    public void Rotate()
    {
        this.StopAllTweens();
        this._curRotate *= -1;

        this.FlipAllChilds();
        this.FlipCollider();
        this.FlipLength();
        this.UpdateOnlyGridForRotating();
    }

    /// <summary>
    /// Only rebuilds the grid for the new footprint; unlike UpdateGrid, it neither checks placement
    /// nor recolours.
    /// </summary>
    private void UpdateOnlyGridForRotating()
    {
        var grid = this._replaceComponentRef.UnitGrid;
        grid.DeleteGrid();
        var area = this._replaceComponentRef.unit.lengthXwidth;
        grid.CreateGrid(area.x, area.y);
    }

    /// <summary>
    /// Because the side only toggles, one Rotate undoes any number of unconfirmed rotations: prev 1
    /// and cur -1 becomes cur 1 again.
    /// </summary>
    private void CheckFlips()
    {
        if (this._curRotate != this._prevRotate)
            this.Rotate();
    }

    /// <summary>
    /// An unconfirmed mirror is undone first, so the value saved afterwards equals the loaded side.
    /// </summary>
    public void Cancel()
    {
        this.CheckFlips();
        this.SaveRotateData();
        this.Unsubscribe();
    }


    /// <summary>
    /// Only unhooks; the side is not written back to the unit.
    /// </summary>
    public void Delete()
    {
        this.Unsubscribe();
    }

    /// <summary>
    /// Spawns one item of the unit's sid as a bonus one unit above it, adds one to stock, then
    /// unhooks without saving the side.
    /// </summary>
    private void BackToStock()
    {
        var info = new System.Collections.Generic.Dictionary<int, int>
        {
            {_replaceComponentRef.unit.sid, 1}
        };

        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(
            Treasures.instance.ConvertToTreasureFormat(info),
            _replaceComponentRef.unit.transform.position + new Vector3(0, 1)));

        Stock.instance.Add(_replaceComponentRef.unit.sid, 1);

        this.Unsubscribe();
    }

    /// <summary>
    /// Sets flipX from the current side instead of toggling it, so repeated calls give the same
    /// result; objects without a SpriteRenderer are skipped.
    /// </summary>
    private void FlipSprite(GameObject child)
    {
        var s = child.GetComponent<SpriteRenderer>();
        if (s == null)
            return;

        s.flipX = this._curRotate == -1;
    }

    /// <summary>
    /// Toggles the sign of local x, e.g. 0.4 becomes -0.4 and back, so every call mirrors again.
    /// </summary>
    private void FlipPosX(GameObject child)
    {
        var position = child.transform.localPosition;
        position.x = position.x * -1;
        child.transform.localPosition = position;
    }

    /// <summary>
    /// Used on load: the position is mirrored once, and only when the stored side is -1.
    /// </summary>
    private void LoadPosX(GameObject child)
    {
        if (this._curRotate == -1) this.FlipPosX(child);
    }


    private delegate void ChangePosX(GameObject child);


    /// <summary>
    /// Mirrors the centre of the Collider found on the object, e.g. x 0.3 becomes -0.3. A collider
    /// that is neither sphere nor capsule, or no collider at all, is left as it is with a warning.
    /// </summary>
    public void FlipCollider()
    {
        var c = this._replaceComponentRef.GetComponent<Collider>();

        var sphere = c as SphereCollider;
        if (sphere != null)
        {
            var s = sphere;
            var center = s.center;
            center.x *= -1;
            s.center = center;
        }
        else if (c is CapsuleCollider)
        {
            var box = (CapsuleCollider)c;
            var center = box.center;
            center.x *= -1;
            box.center = center;
        }
        else
        {
            Debug.LogWarning(this._replaceComponentRef.unit.name + "Change Collider to SphereCollider or to CapsuleCollider");
        }
    }

    public void FlipLength()
    {
        // Called before the swap, so anything it reads from lengthXwidth still sees the old
        // footprint.
        this._replaceComponentRef.unit.replace.FreeAfterDelete();

        var large = this._replaceComponentRef.unit.lengthXwidth;
        // Swaps length and width, e.g. 2x3 becomes 3x2; a second call restores it.
        var vector = new Area(large.y, large.x);

        this._replaceComponentRef.unit.lengthXwidth = vector;
    }

    public void LoadLength()
    {
        if (this.__currentRotate == -1)
            this.FlipLength();
    }

    // true - for load
    private void FlipChild(GameObject child, bool load = false)
    {
        this.FlipSprite(child);
        // On load, LoadPosX moves only mirrored units; otherwise FlipPosX mirrors every time.
        var mover = load ? new ChangePosX(this.LoadPosX) : this.FlipPosX;
        mover(child);
    }

    // true - for load
    public void FlipAllChilds(bool load = false)
    {
        this.FlipChild(this._replaceComponentRef.gameObject, load);
        // Enumerating a Transform yields only its direct children, so deeper objects move with
        // their parent but keep their own sprite side; the confirm bar is skipped so it stays
        // unmirrored.
        foreach (var item in this._replaceComponentRef.transform)
        {
            var transform = item as Transform;
            if (transform == null)
                continue;

            var child = transform.gameObject;
            if (child == null || child.tag == "ConfirmReplaceBar")
                continue;
            this.FlipChild(child, load);
        }
    }

    /// <summary>
    /// Rebuilds the grid for the current footprint, then checks placement and colours the unit and
    /// the grid with the result; CheckPlace must run before the two calls that read canPlace.
    /// </summary>
    public void UpdateGrid()
    {
        this._replaceComponentRef.UnitGrid.DeleteGrid();
        var area = this._replaceComponentRef.unit.lengthXwidth;
        this._replaceComponentRef.UnitGrid.CreateGrid(area.x, area.y);
        this._replaceComponentRef.CheckPlace();
        this._replaceComponentRef.ReplacedUnitColoring(this._replaceComponentRef.canPlace);
        this._replaceComponentRef.UnitGrid.UpdateGrid(this._replaceComponentRef.canPlace);
    }

    public void LoadData()
    {
        this._prevRotate = this.UnitRotate;
        // Any stored value other than 1 or -1, such as 0, is treated as 1.
        if (this._prevRotate != 1 && this._prevRotate != -1)
            this._prevRotate = 1;
        this._curRotate = this._prevRotate;
    }

    /// <summary>
    /// LoadData runs last, so each subscription starts from the side currently stored on the unit.
    /// </summary>
    public void Subscribe()
    {
        ConfirmReplace.RotateEvent += this.Rotate;
        ConfirmReplace.DeleteEvent += this.Delete;
        ConfirmReplace.ConfirmEvent += this.Confirm;
        ConfirmReplace.CancelEvent += this.Cancel;
        ConfirmReplace.BackToStockEvent += this.BackToStock;
        this._replaceComponentRef.DeniedConfirmReplaceAction += this.ReplaceComponentRefOnDeniedConfirmReplaceAction;
        this._replaceComponentRef.SwitchToOtherUnit += this.ReplaceComponentRefOnSwitchToOtherUnit;
        this.LoadData();
    }

    /// <summary>
    /// Runs when the confirm is denied or another unit is picked. A unit that cannot stand here
    /// goes back to its loaded side, one that can keeps its new side, and either way the side is
    /// saved and the handlers are removed.
    /// </summary>
    private void CheckForSaveRotation()
    {
        var placeResult = _replaceComponentRef.canPlace;
        if (!placeResult)
            this.CheckFlips();
        this.SaveRotateData();
        this.Unsubscribe();
    }

    private void ReplaceComponentRefOnSwitchToOtherUnit()
    {
        CheckForSaveRotation();
    }

    private void ReplaceComponentRefOnDeniedConfirmReplaceAction()
    {
        CheckForSaveRotation();
    }

    public void Unsubscribe()
    {
        ConfirmReplace.RotateEvent -= this.Rotate;
        ConfirmReplace.DeleteEvent -= this.Delete;
        ConfirmReplace.ConfirmEvent -= this.Confirm;
        ConfirmReplace.CancelEvent -= this.Cancel;
        ConfirmReplace.BackToStockEvent -= this.BackToStock;
        this._replaceComponentRef.DeniedConfirmReplaceAction -= this.ReplaceComponentRefOnDeniedConfirmReplaceAction;
        this._replaceComponentRef.SwitchToOtherUnit -= this.ReplaceComponentRefOnSwitchToOtherUnit;
    }

    /// <summary>
    /// Uses Rotate, which toggles, so the result depends on _curRotate as well as on the stored
    /// side.
    /// </summary>
    public void CheckRotate()
    {
        if (this.UnitRotate == -1)
            this.Rotate();
    }

    public void FirstInit()
    {
        // Removes itself from the all-units-loaded event first, so it runs only once even when
        // hooked there.
        UnitsManager.instance.InvokedOnAllUnitsLoad -= this.FirstInit;
        this.LoadData();
        // Passing true applies the stored side to sprites and positions without toggling; the
        // collider and footprint follow only when mirrored, and the grid is not rebuilt here.
        this.FlipAllChilds(true);
        if (this._curRotate == -1)
            this.FlipCollider();
        this.LoadLength();
    }
}
