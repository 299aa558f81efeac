/*
 * Defines the shared base for placeable field units and a helper that draws a unit's placement
 * grid. Unit reads its saved values through an attached UnitData, looks up type and footprint from
 * GameData models on first use, and then caches them. Its lifecycle runs Start (state
 * Initializing), then StartWork (state None or a world update), then FinishWork, which hands off
 * to the Product or Upgrade overrides. It also raises click and collect events, spawns bonus,
 * notification and confirm objects placed above its sprite and sorted over it, and builds argument
 * lists for unit search. UnitCellGrid lays out tinted isometric cells with a centred arrow marker,
 * and recolours or destroys them.
 */
using System.Collections;
using System.Collections.Generic;
using CustomLogger;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Abstract base that every placeable unit derives from; subclasses override the virtual hooks
/// (Product, Upgrade, Collect, OpenWindow and others), while the base keeps state, data access and
/// visual helpers.
/// </summary>
public abstract class Unit : MonoBehaviour, EventDrivenCore.IEventDrivenUnit
{
    /// <summary>
    /// The numeric values are fixed explicitly, so reordering members does not change stored or
    /// compared values.
    /// </summary>
    public enum UnitState
    {
        None = 0,
        Upgrade = 1,
        Product = 2,
        NeedCollect = 3,
        Initializing = 4
    }

    /// <summary>
    /// Backing field for replace; it is filled from the same GameObject on first read unless it was
    /// assigned earlier.
    /// </summary>
    private Replace _replace;

    [SerializeField]
    public Replace replace
    {
        get
        {
            // Lazy lookup: GetComponent runs only while the cached value is null, so later reads
            // reuse the component.
            if (_replace == null)
            {
                _replace = GetComponent<Replace>();
            }
            return _replace;
        }
        set { _replace = value; }
    }

    /// <summary>
    /// Per-instance saved data; the level, upgrade, crafted, capacity and rotation properties below
    /// read and write straight through it, so they throw if it was never assigned.
    /// </summary>
    [SerializeField]
    protected UnitData _unitData;

    [SerializeField]
    protected UnitDataObj _unitDataObj;

    public int sid;                             // SID юнита
    public UnitFormulaIndexer formulaId;        // ID текущей формулы крафта или обработки, выполняемой юнитом
    /// <summary>
    /// Read and write it through unitState so that the change hook fires; writing the field
    /// directly skips UnitStateChangeState.
    /// </summary>
    protected UnitState _unitState;             // Состояние юнита
    /// <summary>
    /// Cached result of the storage model lookup for sid, filled by the type getter.
    /// </summary>
    private string _type;                       // тип юнита   
    private TerrainType terrainType;
    public int openProductLevel;                // Уровень, когда открывается Апгрейд
    public int maxLevel;                        // Последний доступный уровень
    [SerializeField]
    private LocalGrid localGrid;                // Локальная сетка юнита
    /// <summary>
    /// Cached footprint from the area model; the x component is used as length along the horizontal
    /// and y along the vertical in CheckPlace.
    /// </summary>
    private Area _lengthXwidth;                   // Длина и ширина фабрики

    public bool cantClick;                      // запрет клика по юниту
    public bool needCollect;                    // Событие - юнит требует обязательного клика 

    /// <summary>
    /// Raised by Clicked with this unit as sender and empty args; subscribers receive nothing
    /// beyond the sender.
    /// </summary>
    public event EventHandler ClickEvent;       // событие - юнит выдает сообщение при клике
    public event EventHandler CollectEvent;     // событие - юнит выдает сообщение для собирания доп бонуса с него

    /// <summary>
    /// Тип архитектуры. Тут же лежат Dependency IDs, их нужно привязать к фабрикам
    /// </summary>
    public string type
    {
        get
        {
            // A null or empty cached value triggers the lookup again, so a sid with no storage
            // type is queried on every read.
            if (string.IsNullOrEmpty(_type))
            {
                var storageDataModel = GameData.GetModel<GameDataModel.StorageDataModel>();
                _type = storageDataModel.GetStorageType(sid);
            }
            return _type;
        }
    }


    #region Name, Description

    public string Title
    {
        get
        {
            return Lang.GetTitle(sid);
        }
    }

    public string Description
    {
        get
        {
            return Lang.GetDescription(sid);
        }
    }
    #endregion

    // ---- Функции для работы с экземпляром юнита ---- 

    #region Unit Methods
    public UnitData unitData
    {
        get
        {
            return _unitData;
        }
        // Null assignments are ignored, so once data is set it can only be replaced and never
        // cleared through this property.
        set
        {
            if (value != null)
            {
                _unitData = value;
            }
        }
    }

    public int unitLevel
    {
        get
        {
            return this._unitData.level;
        }
        set
        {
            this._unitData.level = value;
        }
    }

    public int upgrade
    {
        get
        {
            return this._unitData.upgrade;
        }
        set
        {
            this._unitData.upgrade = value;
        }
    }

    public int crafted
    {
        get
        {
            return this._unitData.crafted;
        }
        set
        {
            this._unitData.crafted = value;
        }
    }

    public int capacity
    {
        get
        {
            return this._unitData.capacity;
        }
        set
        {
            this._unitData.capacity = value;
        }
    }

    public int rotation
    {
        get
        {
            return this._unitData.rotation;
        }
        set
        {
            this._unitData.rotation = value;
        }
    }

    public LocalGrid LocalPathGrid
    {
        get
        {
            // Returns the cached grid when present; otherwise looks up the component once and logs
            // an error with the sid when it is absent, returning null to the caller.
            if (localGrid != null) return localGrid;

            localGrid = GetComponent<LocalGrid>();

            if (localGrid == null)
                DebugLogger.Error(this, "LocalGrid script not found on object! Object sid: " + sid);

            return localGrid;
        }
    }

    public Area lengthXwidth
    {
        get
        {
            // Queried from the area model by sid only while the cache is null; assigning through
            // the setter overrides the model value.
            if (_lengthXwidth == null)
            {
                var areaDataModel = GameData.GetModel<GameDataModel.AreaDataModel>();
                _lengthXwidth = areaDataModel.GetAreaBySid(sid);
            }
            return _lengthXwidth;
        }
        set { _lengthXwidth = value; }
    }

    public virtual UnitState unitState
    {
        get
        {
            return this._unitState;
        }
        protected set
        {
            // The value is stored before the hook runs, so overrides of UnitStateChangeState see
            // the new state in unitState.
            this._unitState = value;
            UnitStateChangeState();
        }
    }

    /// <summary>
    /// Empty hook called after every state assignment through unitState; subclasses react to state
    /// changes here.
    /// </summary>
    protected virtual void UnitStateChangeState() { }

    public TerrainType TerrainType
    {
        get
        {
            this.terrainType = global::TerrainType.None;
            return terrainType;
        }
    }
    #endregion

    /// <summary>
    /// Считывает архитектуру и состояния юнита
    /// </summary>
    public virtual void Start() {
        // Marks the unit as Initializing so the first StartWork call only moves it to None instead
        // of reporting to WorldManager; formulaId is built from unitData at this point, so
        // unitData must already be assigned.
        this.unitState = UnitState.Initializing;
        formulaId = new UnitFormulaIndexer(unitData);
    }
    /// <summary>
    /// Нажатие на юнита
    /// </summary>
    public virtual void Clicked()
    {
        // The null check avoids invoking an event with no subscribers.
        if (ClickEvent != null)
            ClickEvent(this, EventArgs.Empty);
    }

    public virtual void OpenWindow() { }

    public virtual bool NeedCheckZone => true; 
    public virtual bool IsThisGridIsOpen()
    {
        // Grid coordinates are cast from float to int, which drops the fractional part before the
        // island check.
        return this.replace.unitIsland.IsThisGridIsOpen((int)this.replace.positionInGrid.x, (int)this.replace.positionInGrid.y);
    }

    public void MoveToZoner() {
        // Finds the zone under the unit's grid cell and the zoner linked to it; when no zoner is
        // found nothing happens.
        var zoneID = this.replace.unitIsland.GetUnitZoneId((int)this.replace.positionInGrid.x, (int)this.replace.positionInGrid.y);
        Zoner zoner = this.replace.unitIsland.zoneManager.GetRelatedZoner(zoneID);
        if (zoner != null) {
            // Pending windows are cleared before centring the camera on the zoner and clicking it,
            // so queued windows do not open over it.
            WindowManager.instance.ClearQueue();
            CameraScale.Instance.cameraControl.CenterToGameObject(zoner.gameObject, true);
            zoner.Click();
        }
    }

    public virtual bool OnHelp(object param = null)
    {
        // Recentres only when the unit lies outside the central viewport window; both branches
        // return true, so callers always get true.
        bool check = this.GetViewportPos();
        if (!check) {
            return true;
        }
        CameraScale.Instance.cameraControl.CenterToGameObject(gameObject, true);
        return true;
    }

    /// <summary>
    /// Half-width of the accepted viewport window: positions from 0.3 to 0.7 on each axis count as
    /// inside.
    /// </summary>
    private const float maxRadiusTween = 0.7f;

    /// <summary>
    /// Функция проверяет позицию юнита в ViewPort и если работа ведется за пределами - возворащает true (для показа подсказки)
    /// </summary>
    /// <returns></returns>
    public bool GetViewportPos() {
        // Converts the world position to viewport coordinates (0 to 1 across the screen); for
        // example x = 0.8 exceeds 0.7 and returns true, while (0.5, 0.4) passes all four checks
        // and returns false.
        Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);

        if (pos.x > maxRadiusTween) return true;
        if (pos.x < (1 - maxRadiusTween)) return true;
        if (pos.y > maxRadiusTween) return true;
        if (pos.y < (1- maxRadiusTween)) return true;

        return false;
    }


    /// <summary>
    /// Внешняя команда юниту - подклассы перегружают эту команду
    /// </summary>
    public virtual void Action(string paramsString)
    {

    }
    /// <summary>
    ///  Метод, не убирающий юнита с поля
    ///  нужен при первом строительстве, т.к. нет необходимости запускать высчитывание зародившихся бонусов
    /// </summary>
    /// <param name="isConstruct">если вызвана при строительстве или покупке юнита</param>
    public virtual void Collect(bool isConstruct = false)
    {
        // Clears the forced-collect flag before notifying listeners; the base class ignores
        // isConstruct, and overrides decide what it changes.
        needCollect = false;
        if (CollectEvent != null)
            CollectEvent(this, EventArgs.Empty);
    }

    /// <summary>
    /// Завершить активную работу и выдать результат
    /// </summary>
    public virtual void FinishWork()
    {
        // Dispatches on the current state: Product gives the craft result, Upgrade gives the
        // upgrade result, and every other state does nothing.
        switch (this.unitState)
        {
            case UnitState.Product:
                Product();
                break;

            case UnitState.Upgrade:
                Upgrade();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Выдать результат крафта юнита
    /// </summary>
    protected virtual void Product()
    {

    }
    /// <summary>
    /// Выдать результат апгрейда юнита
    /// </summary>
    protected virtual void Upgrade()
    {

    }
    /// <summary>
    /// Начать активную работу(при этом указывается длительность времени работы)
    /// </summary>
    /// <param name="upgrade">время работы при апгрейде</param>
    /// <param name="crafted">время работы при работе</param>
    public virtual void StartWork(int upgrade, int crafted, string fid)
    {
        // Both durations are written into unitData before the state check, so they are saved in
        // either branch.
        this.upgrade = upgrade;
        this.crafted = crafted;
        // During the first call after Start the unit only leaves Initializing, which fires the
        // state hook; on later calls the world manager receives an update for this unit on its
        // island.
        if (this.unitState != UnitState.Initializing)
        {
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        }
        else
            this.unitState = UnitState.None;
    }

    protected virtual void RefreshTime()
    {

    }

    public virtual void AfterPurchase() {
        // Plays a one-second vertical squash with elastic easing, then checks after a delay
        // whether to open the unit.
        iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
        StartCoroutine(WaitCloseWindows());
    }

    private IEnumerator WaitCloseWindows() {
        yield return new WaitForSeconds(0.5f);
        // After 0.5 seconds the unit opens itself only if the picked unit still has the same sid
        // and no windows are queued; pickedUnit must still hold a Unit component at that point.
        if (RaycastThrow.Instance.pickedUnit.GetComponent<Unit>().sid == sid && WindowManager.instance.WindowsQueue.Count == 0)
            Clicked();
        yield break;
    }

    public void PunchAnim() {
        iTween.PunchScale(gameObject, iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
    }
    #region Guest treasure action

    public virtual void GuestClicked(string unitTreasure = "")
    {
        // An empty treasure id means the unit gives nothing to guests, so the click is ignored.
        if (unitTreasure == string.Empty)
            return;

        bool canActionGuest = Stock.instance.CheckGuestAction();

        // With no guest actions left the purchase window is shown with id 5, and no treasure is
        // generated.
        if (!canActionGuest)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(5, WindowPriority.Normal, null);
            return;
        }

        BonusItem item = GetComponentInChildren<BonusItem>();

        // Treasure is generated only when a BonusItem child exists; without one no guest action is
        // consumed.
        if (item != null)
        {
            Dictionary<int, int> tempRefDict = new Dictionary<int, int>();
            // Generate fills tempRefDict through ref; the same dictionary is added to the stock,
            // shown by the bonus item, and then one guest action is spent.
            List<TreasuresItemVO> treasuresList = Treasures.instance.Generate(unitTreasure, true, ref tempRefDict, Treasures.TreasureType.SIMPLE);

            Stock.instance.AddAll(tempRefDict);
            item.MakeBonus(tempRefDict);
            Stock.instance.MakeGuestAction();
        }
    }

    protected bool CheckGuestTreasure(string unitTreasure = "")
    {
        // Null or empty ids return false before the model is queried.
        if (string.IsNullOrEmpty(unitTreasure))
        {
            return false;
        }

        var treasureDataModel = GameData.GetModel<GameDataModel.TreasureDataModel>();
        // True only when the treasure data for this id has a guest treasure; a missing entry gives
        // false.
        var guestTreasure = treasureDataModel.GetTreasureData(unitTreasure).GetGuestTreasure();

        if (guestTreasure == null)
        {
            return false;
        }
        return true;
    }

    public virtual void CreateFriendBonus(string unitTreasure)
    {
        // Without a configured guest treasure a warning is logged and no bonus object is created.
        if (!CheckGuestTreasure(unitTreasure))
        {
            Debug.LogWarning("Treasure for guestkick not set in " + sid);
            return;
        }
        // The state is set before the bonus is spawned, so the state hook runs with NeedCollect.
        unitState = UnitState.NeedCollect;

        var newBonus = Instantiate(PrefabsManager.instance.bonusItem);
        newBonus.transform.parent = transform;

        // Height above the pivot in world units from the sprite height in pixels: a 300 px sprite
        // gives 300 × 0.01 × 0.9 = 2.7, and 600 px gives 5.4, which is capped to 4.5.
        float corY = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f * 0.9f;
        if (corY > 4.5f)
            corY = 4.5f;


        newBonus.transform.localPosition = new UnityEngine.Vector3(0, corY, 0);
        newBonus.transform.localEulerAngles = UnityEngine.Vector3.zero;

        var allChildren = newBonus.GetComponentsInChildren<SpriteRenderer>();
        // Cloud sprites keep their own layer and order; every other child moves to the unit's
        // layer at the unit's order plus its own plus 2, so it draws above the unit.
        foreach (var sprite in allChildren)
        {
            if (Cloud.CheckCloud(sprite))
                continue;

            sprite.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            sprite.sortingOrder = (GetComponent<SpriteRenderer>().sortingOrder + sprite.sortingOrder) + 2;
        }

        var dict = new Dictionary<int, int>();
        // Treasure is generated from the fixed "buildings" id, not from unitTreasure, which only
        // decides whether a bonus is allowed.
        List<TreasuresItemVO> treasuresList = Treasures.instance.Generate("buildings", true, ref dict, Treasures.TreasureType.SIMPLE);

        // Only the first generated entry is used because of the break; an empty dictionary leaves
        // the bonus object without a Create call.
        foreach (var recipeV in dict)
        {
            var bonusItem = newBonus.GetComponent<BonusItem>();
            if (bonusItem != null)
            {
                bonusItem.Create(this, recipeV.Key);
            }
            break;
        }

    }

    #endregion



    #region Created Bonus from Friend and Happy Bonus

    public void GenerateAndInstantiateTreasure(string treasure, Dictionary<int, int> refBonus)
    {
        // Only one BonusItem child is allowed at a time; a second call while one exists returns
        // before any generation.
        if (GetComponentInChildren<BonusItem>() != null)
            return;

        formulaId[0] = "1";//for material image
        // refBonus is filled by ref, so the caller's dictionary receives the generated items too.
        Treasures.instance.Generate(treasure, false, ref refBonus, Treasures.TreasureType.SIMPLE);

        GameObject newBonus = Instantiate(PrefabsManager.instance.bonusItem, Vector3.zero, Quaternion.identity);
        newBonus.transform.parent = transform;

        // Raises the bonus by the sprite height in world units, doubling small sprites: 80 px
        // gives 0.8, which becomes 1.6, while 150 px stays at 1.5.
        float corY = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f;
        if (corY < 1)
            corY *= 2;

        newBonus.transform.localPosition = new Vector3(0, corY, 0);
        newBonus.transform.localEulerAngles = Vector3.zero;

        var allChildren = newBonus.GetComponentsInChildren<SpriteRenderer>();

        foreach (var sprite in allChildren)
        {
            if (Cloud.CheckCloud(sprite))
                continue;

            sprite.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            // Offset 3 puts these sprites one step above the notifications and friend bonuses that
            // use 2.
            sprite.sortingOrder = (GetComponent<SpriteRenderer>().sortingOrder + sprite.sortingOrder) + 3;
            
        }

        // Material 2 is preferred for the icon when it was generated; otherwise the first key is
        // used, so refBonus must hold at least one key here, because First throws on an empty
        // sequence.
        int defaultMaterial = 2;
        if (!refBonus.Keys.Contains(2))
            defaultMaterial = refBonus.Keys.First();
        var materialDataModel = GameData.GetModel<GameDataModel.MaterialsDataModel>();
        int collection = materialDataModel.GetMaterial(defaultMaterial).Collection;

        // A material that belongs to a collection shows the collection sprite; a Collection of 0
        // shows the material's own sprite.
        if (collection != 0)
        {
            newBonus.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(collection);
        }
        else
        {
            newBonus.GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(defaultMaterial);
        }

        BonusItem createdBonus;
        if ((createdBonus = newBonus.GetComponent<BonusItem>()) != null)
        {
            createdBonus.SetPos(gameObject);
        }

        // The unit is reported to the world manager after the bonus is placed, so its island name
        // must be available through replace.
        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
    }


    #endregion

    /// <summary>
    /// Any existing notification is removed first; the name is lowercased, so "Bomb" and "bomb"
    /// both select the bomb notification, and every other name shows the build notification.
    /// </summary>
    public virtual void CreateNotification(string notificationName = "")
    {
        // удаляем объект, если он уже есть
        HideNotification();

        // нижний регистр
        notificationName = notificationName.ToLower();

        // порождение объекта оповещения
        var notification = Instantiate(PrefabsManager.instance.notificationSample, Vector3.zero, Quaternion.identity);
        notification.transform.parent = transform;

        // расчет встраивания оповещения чуть выше спрайта юнита
        float corY = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f * 0.9f;

        // локальное позиционирование оповещения
        notification.transform.localPosition = new Vector3(0, corY, 0);
        notification.transform.localEulerAngles = Vector3.zero;

        // задание сортировки слоёв и порядка элементов
        var allChildren = notification.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite in allChildren)
        {
            if (Cloud.CheckCloud(sprite))
                continue;

            sprite.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
            sprite.sortingOrder = (GetComponent<SpriteRenderer>().sortingOrder + sprite.sortingOrder) + 2;
        }

        // получение компонента-скрипта оповещения
        var notificationSample = notification.GetComponent<NotificationSample>();
        // If the prefab has no NotificationSample the object stays placed and sorted but without
        // content or field positioning.
        if (notificationSample == null) return;

        // запуск необходимых функций в зависимости от входного параметра
        switch (notificationName)
        {
            case "bomb":
                notificationSample.MakeBombNotification();
                break;
            default:
                notificationSample.MakeBuildNotification();
                break;
        }

        // позиционирования оповещения на поле
        notificationSample.SetPos(gameObject);
    }

    /// <summary>
    /// Uses a fixed height of 2.3 regardless of sprite size, and changes only sorting order,
    /// leaving each child's sorting layer as in the prefab.
    /// </summary>
    public virtual void CreateConfirmUpgradeNotification()
    {
        // порождение объекта оповещения
        var notification = Instantiate(PrefabsManager.instance.constructConfirm);
        notification.transform.parent = transform;

        // расчет встраивания оповещения чуть выше спрайта юнита        
        float corY = 2.3f; // фиксированная высота кнопки в любом случае

        // локальное позиционирование оповещения
        notification.transform.localPosition = new Vector3(0, corY, 0);
        notification.transform.localEulerAngles = Vector3.zero;

        // задание сортировки слоёв и порядка элементов
        var allChildren = notification.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite in allChildren)
        {
            if (Cloud.CheckCloud(sprite))
                continue;

            sprite.sortingOrder = (GetComponent<SpriteRenderer>().sortingOrder + sprite.sortingOrder) + 2;
        }

        // The confirm object is initialised with 0 and must carry a ConstructConfirm component, or
        // this line throws.
        notification.GetComponent<ConstructConfirm>().Initialization(0);
    }

    /// <summary>
    /// Базовое создание спрайта
    /// </summary>
    public GameObject CreateBasicNotification(GameObject prefab)
    {
        // Returns the created object so callers can configure it; the unit must have a
        // SpriteRenderer with a sprite.
        var parent = GetComponent<SpriteRenderer>();

        var notification = Instantiate(prefab);
        notification.transform.parent = transform;

        float corY = (parent.sprite.rect.height - parent.sprite.pivot.y) * 0.01f * 0.75f; // процент смещения вверх регулируется умножением на второй множитель
        // Uses the part of the sprite above its pivot: a 400 px sprite with pivot y 100 gives (400
        // − 100) × 0.01 × 0.75 = 2.25; results above 4.5 are capped.
        if (corY > 4.5f)
            corY = 4.5f;

        notification.transform.localPosition = new Vector3(0, corY, 0);
        notification.transform.localEulerAngles = Vector3.zero;

        // Cloud sprites are filtered out first, so only non-cloud children are moved to the unit's
        // layer and order plus 2.
        var allChildren = notification.GetComponentsInChildren<SpriteRenderer>().Where((sprite) => !Cloud.CheckCloud(sprite));
        foreach (var sprite in allChildren)
        {
            sprite.sortingLayerName = parent.sortingLayerName;
            sprite.sortingOrder = (parent.sortingOrder + sprite.sortingOrder) + 2;
        }

        return notification;
    }

    public virtual void HideNotification()
    {
        // Finds the first Cloud component in this unit or its children and destroys its
        // GameObject; only one is removed per call.
        var notification = GetComponentInChildren<Cloud>();
        if (notification != null)
        {
            Destroy(notification.gameObject);
        }
    }

    public void AppearDisappear(bool appear)
    {
    }

    protected virtual void OnDestroy()
    {

    }

    private IEnumerator AppearDisappearCoroutine(bool appear)
    {
        yield return new WaitForEndOfFrame();
    }
    #region Replace unit actions

    /// <summary>
    /// Перевизуализация оповещений и сетки
    /// </summary>
    public virtual void CheckForDuplicate()
    {
    }

    private bool CheckPlace()
    {
        var pos = replace.positionInGrid;

        var newPosition = new Vector2(pos.x, pos.y);

        // Picks the neighbouring spot beside the footprint: with pos (5, 5) and footprint x = 2,
        // horizontal gives (7, 5); with footprint y = 3, vertical gives (5, 2).
        switch (RotationState)
        {
            case UnitRotationState.Horizontal:
                newPosition.x = pos.x + lengthXwidth.x;
                break;
            case UnitRotationState.Vertical:
                newPosition.y = pos.y - lengthXwidth.y;
                break;
        }

        // The placement test itself is done by Replace for the computed position.
        return Replace.CheckPlaceForDuplicate(replace, newPosition);
    }
    #endregion

    #region Helpers

    public enum UnitRotationState { Horizontal, Vertical };

    public UnitRotationState RotationState
    {
        get
        {
            // Rotation 1 maps to Horizontal and every other value to Vertical.
            return (UnitRotationState)(replace.Rotation == 1 ? 0 : 1);
        }
    }

    /// <summary>
    /// Registration is checked before adding or removing, so repeated calls never attach the same
    /// handler twice and unsubscribing an absent handler does nothing.
    /// </summary>
    public void SubscribeTimer(bool subscribeNow, Timer.timerDelegate tick)
    {
        if (subscribeNow)
        {
            if (!Timer.IsEventHandlerRegistered(tick))
            {
                Timer.OnTick += tick;
            }
        }
        else if (Timer.IsEventHandlerRegistered(tick))
        {
            Timer.OnTick -= tick;
        }
    }
    #endregion


    /// <summary>
    /// Base units accept any recipe; subclasses restrict this.
    /// </summary>
    public virtual bool CheckRecipe(string targetsid = "")
    {
        return true;
    }

    /// <summary>
    /// Builds an ordered list of search conditions for the given sids: without needCollect it is
    /// FREE, COLLECTED, BUSY, UNFINISHED; with it, COLLECTED, BUSY, FREE. BLOCKED is appended last
    /// in both cases.
    /// </summary>
    public virtual SearchUnit.SearchUnitModule.UnitSearchResult FindUnit(List<int> sids, bool needCollect, string targetSid = "")
    {

        SearchUnit.SearchUnitModule.findUnitArg[] args = null;
        int Iter = 0;
        if (needCollect == false)
        {
            args = new SearchUnit.SearchUnitModule.findUnitArg[5];
            args[0] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null, };
            args[1] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null, };
            args[2] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = null, };
            args[3] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.UNFINISHED, addArg = null, del = null, };
            Iter = 4;
        }
        else
        {
            args = new SearchUnit.SearchUnitModule.findUnitArg[4];
            args[0] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null, };
            args[1] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = null, };
            args[2] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null, };
            Iter = 3;
        }
        // Iter points at the first free slot, 4 in a 5-element array or 3 in a 4-element array, so
        // BLOCKED always fills the final entry.
        args[Iter] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BLOCKED, addArg = null, del = null, };
        return SearchUnit.SearchUnitModule.Instance.ChooseUnitBySids(sids, args, string.Empty);

    }


    /// <summary>
    /// Builds the same condition lists in the same order as FindUnit and passes them to the same
    /// search call.
    /// </summary>
    public virtual SearchUnit.SearchUnitModule.UnitSearchResult NewFindUnit(List<int> sids, bool needCollect, string targetSid = "", OnHelpParameterNew helpParam = null)
    {
        /*
         * дело в том, что для машин нужно искать юию, если он занят то USE_ANY != USE_ALL. В для других юнитов не важно что эти агрументы
         * передаются в конкретного юнита, внутри поиск осуществляется по свойствам и параметрам юнита, которые одинаковы для всех, поэтому
         * дабы не плодить засветку полей из за того что у машины и у фабрики условие окзывается разным, это было сделано.
         */
        SearchUnit.SearchUnitModule.findUnitArg[] args = null;
        int Iter = 0;
        if (needCollect == false)
        {
            args = new SearchUnit.SearchUnitModule.findUnitArg[5];
            args[0] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null, };
            args[1] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null, };
            args[2] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = null, };
            args[3] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.UNFINISHED, addArg = null, del = null, };
            Iter = 4;
        }
        else
        {
            args = new SearchUnit.SearchUnitModule.findUnitArg[4];
            args[0] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.COLLECTED, addArg = null, del = null, };
            args[1] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BUSY, addArg = null, del = null, };
            args[2] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.FREE, addArg = null, del = null, };
            Iter = 3;
        }
        args[Iter] = new SearchUnit.SearchUnitModule.findUnitArg() { argEnum = SearchUnit.SearchUnitModule.findUnitEnum.BLOCKED, addArg = null, del = null, };
        return SearchUnit.SearchUnitModule.Instance.ChooseUnitBySids(sids, args, string.Empty);

    }

    #region memory

    /// <summary>
    /// Maps a push trigger to a global unit event: None does nothing, StartProduct and
    /// FinishProduct notify the global observable, and any other value throws.
    /// </summary>
    public void Push(EventDrivenCore.PushTriggers pushType)
    {
        switch (pushType)
        {
            case EventDrivenCore.PushTriggers.None:
                break;
            case EventDrivenCore.PushTriggers.StartProduct:
                Observable.GlobalObservable.Instance.Notify(this, Observable.UnitEventType.StartProduct);
                break;
            case EventDrivenCore.PushTriggers.FinishProduct:
                Observable.GlobalObservable.Instance.Notify(this, Observable.UnitEventType.FinishProduct);
                break;
            default:
                throw new ArgumentOutOfRangeException("pushType", pushType, null);
        }
    }

    public enum UnitCratedType
    {
        Recipe, //крафт по рецепту
        Single,  //крафт объекта
        Mining, //добыча
        None
    };

    /// <summary>
    /// Base units report Single; subclasses that craft by recipe or mine override this.
    /// </summary>
    public virtual UnitCratedType GetCraftedType()
    {
        return UnitCratedType.Single;
    }

    #endregion


    /// <summary>
    /// Removing a unit reports FinishProduct so listeners stop treating it as producing.
    /// </summary>
    public virtual void DeleteUnit()
    {
        Push(EventDrivenCore.PushTriggers.FinishProduct);
    }
}
/// <summary>
/// Управляет сеткой постройки шахт и фабрик на поле
/// </summary>
public class UnitCellGrid : MonoBehaviour
{
    /// <summary>
    /// The cell prefab is taken from PrefabsManager on the first CreateGrid call and reused
    /// afterwards.
    /// </summary>
    private GameObject cell;                //префаб ячейки
    /// <summary>
    /// Total cells, length × width; every loop over the arrays uses it as the bound, and it is 0
    /// before creation and after deletion.
    /// </summary>
    private int currentCellLenght;          //количество ячеек
    private GameObject[] cellGrid;          //Массив ячеек
    private SpriteRenderer[] cellGridSprites;//SpriteRenderer всех ячеек
    private GameObject allArrows;

    /// <summary>
    /// Lays out length rows by width columns in row-major order, so cell (row j, column i) sits at
    /// index j × width + i.
    /// </summary>
    public void CreateGrid(int lenght, int width)
    {
        if (cell == null)
            cell = PrefabsManager.instance.cell;
        //выделяем память под массив ячеек
        currentCellLenght = lenght * width;
        cellGrid = new GameObject[currentCellLenght];
        cellGridSprites = new SpriteRenderer[currentCellLenght];
        // координаты ячеек начала отсчета
        int c = 0; //count
        int layer = 0;
        Vector2 newVec = Vector2.zero;
        // Each row starts at (0.22 × row, −0.12 × row), and each column step adds (−0.22, −0.12);
        // for row 1, column 2 the position is (0.22 − 0.44, −0.12 − 0.24) = (−0.22, −0.36).
        for (int j = 0; j < lenght; j++)
        {
            for (int i = 0; i < width; i++)
            {
                var current = Instantiate(cell);

                cellGrid[c] = current;

                current.transform.parent = transform;
                current.transform.localPosition = newVec;
                current.transform.localRotation = Quaternion.Euler(Vector3.zero);


                var currSprite = current.GetComponent<SpriteRenderer>();
                cellGridSprites[c] = currSprite;

                newVec += new Vector2(-0.22f, - 0.12f);

                c++;
            }
            layer++;
            newVec = new Vector2(0.22f * layer, -0.12f * layer);
        }

        // The arrows are sized by the larger side, so a 3 × 5 grid uses 5.
        var bigger = lenght > width ? lenght : width;
        CreateReplaceArrows(bigger);
    }

    /// <summary>
    /// Создает спавн стрелочек для перемещения
    /// </summary>
    /// <param name="maxCellsCount">максимальное количество ячеек на этом поле</param>
    private void CreateReplaceArrows(int maxCellsCount)
    {
        

        // Centres the arrows between the first and last cell, which are opposite corners, so the
        // grid must have at least one cell and this object must have a parent.
        var start = cellGrid[0];
        var end = cellGrid[currentCellLenght - 1];

        var newPos = new Vector3((start.transform.localPosition.x + end.transform.localPosition.x) / 2f, (start.transform.localPosition.y + end.transform.localPosition.y) / 2f, start.transform.localPosition.z);

        allArrows = Instantiate(PrefabsManager.instance.replaceArrows);
        allArrows.transform.parent = transform;
        allArrows.name = "ReplaceArrows";
        allArrows.transform.localPosition = newPos;
        allArrows.transform.localRotation = Quaternion.Euler(Vector3.zero);
        // The container scales linearly with grid size: 4 cells give 0.72 and 8 give 1.44.
        allArrows.transform.localScale = new Vector3(maxCellsCount * 0.18f, maxCellsCount * 0.18f, 1f);

        var ar = allArrows.GetComponentsInChildren<SpriteRenderer>();
        // The arrows take the sorting order of the Replace sprite found under this object's
        // parent.
        var sort = transform.parent.GetComponentInChildren<Replace>().GetComponent<SpriteRenderer>().sortingOrder;

        var dimensionArrow = 1f;

        // Each arrow gets a smaller scale as the grid grows, which offsets the growing container
        // scale; sizes above 10 use 0.4, the same as 10.
        switch (maxCellsCount)
        {
            case 1:
                dimensionArrow = 3f;
                break;
            case 2:
                dimensionArrow = 2.5f;
                break;
            case 3:
                dimensionArrow = 1.5f;
                break;
            case 4:
                dimensionArrow = 1f;
                break;
            case 5:
                dimensionArrow = 0.9f;
                break;
            case 6:
                dimensionArrow = 0.8f;
                break;
            case 7:
                dimensionArrow = 0.7f;
                break;
            case 8:
                dimensionArrow = 0.6f;
                break;
            case 9:
                dimensionArrow = 0.5f;
                break;
            case 10:
                dimensionArrow = 0.4f;
                break;
            default:
                dimensionArrow = 0.4f;
                break;
        }

        foreach (var item in ar)
        {
            item.transform.localScale = new Vector3(dimensionArrow, dimensionArrow, 1.0f);
            item.sortingOrder = sort;
        }
    }

    private void DestroyReplaceArrows()
    {
        if (allArrows != null)
        {
            Destroy(allArrows);
        }
    }

    /// <summary>
    /// Удаляет сетку постройки
    /// </summary>
    public void DeleteGrid()
    {
        // Destroys every cell, resets the arrays and count so UpdateGrid does nothing until the
        // next CreateGrid, and then removes the arrows.
        for (int i = 0; i < (currentCellLenght); i++)
        {
            Destroy(cellGrid[i]);
        }

        cellGrid = null;
        cellGridSprites = null;
        currentCellLenght = 0;

        DestroyReplaceArrows();
    }

    /// <summary>
    /// перекрашивание сетки в зелёный или красный
    /// </summary>
    public void UpdateGrid(bool canPlace)
    {
        // Both colours use alpha 0.4 so the field stays visible through the cells: green when the
        // spot is free, red when it is not.
        Color colorForColor = canPlace ? new Color(0, 1, 0, 0.4f) : new Color(1, 0, 0, 0.4f);
        for (int i = 0; i < (currentCellLenght); i++)
        {
            cellGridSprites[i].color = colorForColor;
        }
    }

    /// <summary>
    /// Context menu entries build an 8 × 8 test grid and remove it from the inspector.
    /// </summary>
    [ContextMenu("cg")]
    public void cg()
    {
        CreateGrid(8, 8);
    }

    [ContextMenu("dg")]
    public void dg()
    {
        DeleteGridTemp();
    }

    /// <summary>
    /// Uses DestroyImmediate, which also works in edit mode where Destroy is not allowed.
    /// </summary>
    private void DeleteGridTemp()
    {
        for (int i = 0; i < (currentCellLenght); i++)
        {
            DestroyImmediate(cellGrid[i]);
        }

        cellGrid = null;
        cellGridSprites = null;
        currentCellLenght = 0;

    }

}
