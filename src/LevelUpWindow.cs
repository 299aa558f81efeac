using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// Класс для окон, которые показывают повышение уровня
/// </summary>
#region Level Up Window
public class LevelUpWindow : Window
{
    #region Поля, которые выставляются по ссылкам из префаба
    // Список sid'ов предметов, появляющихся на текущем уровне 
    private List<int> openItemsSids;
   
    [SerializeField]
    private GameObject rewardItem;  // Префаб объекта полученной награды
    [SerializeField]
    private GameObject newOpenItem;   // Префаб объекта нового открывшегося предмета(постройки или декора)
    [SerializeField]
    private GameObject leftArrow;   // Кнопка "Назад", если список открывшихся предметов слишком длинный
    [SerializeField]
    private GameObject rightArrow;    // Кнопка "Вперед", если список открывшихся предметов слишком длинный
    [SerializeField]
    private GameObject roundCloseBttn;    // Закрывающая кнопка
    [SerializeField]
    private GameObject scroll;  // Окраска общей таблицы (сетки) объектов
    [SerializeField]
    private GameObject rewardGrid;    // 1-я таблица из этой таблицы
    [SerializeField]
    private GameObject ribbon;   // Лента на заднем плане
    [SerializeField]
    private GameObject firstOrder;   // Нижняя часть окна с поздравлениями и разрешением закрыть окно
    [SerializeField]
    private GameObject secondOrder;   // Верхняя часть окна с призами и объектами 
    [SerializeField]
    private GameObject closeBttn;   // Кнопка, закрывающая данное окно
    [SerializeField]
    private GameObject shutUpBtn;   // Кнопка, закрывающая данное окно и подиписывающая на спец. акцию в магазине
    [SerializeField]
    private UILabel shutUpBtnLabel;
    [SerializeField]
    private GameObject personsSprite;   // Спрайт наших-щел 
    [SerializeField]
    private GameObject darkBack;    // Задний фон
    [SerializeField]
    private UILabel currentLevelLabel;    // Показывает текущий уровень юзера
    [SerializeField]
    private UILabel noNewItemsLabel;  // Описание, если у юзера не изменился список получаемых крафтов (не добавился крафт с лабы после повышения уровня)
    [SerializeField]
    private UI2DSprite charactersSprite;    // Спрайт для нашей карточки
    [SerializeField]
    private UILabel levelLabel; // Позвравление с уровнем
    [SerializeField]
    private UILabel levelTitleLabel;    // Метка с текстом "Новый уровень"
    [SerializeField]
    private UISprite rewardGridBack;    // Задний фоновый плачек таблицы с призами
    [SerializeField]
    private UILabel rewardGridLabel;    // Описывающая метка таблицы с призами
    [SerializeField]
    private UILabel newItemsLabel;    // Описывающая метка таблицы с доступными новыми объектами

    [SerializeField]
    private BoxCollider itemBox;  // Ширина объекта, отображаемого в 2-й таблице (показывает новые скинуты и почки)
    [SerializeField]
    private Transform scrollViewTransform;  // Трнсформ таблицы 2-й таблицы
    [SerializeField]
    private UIScrollView thisScrollView;  // Таблица 2-й таблицы 
    [SerializeField]
    private UIGrid thisUIGrid;  // UIGrid 2-й таблицы 
    [SerializeField]
    private SpringPanel springPanel;  // Компонент пружинящей панели, отображающей 2-ю таблицу 

    private float _scrollPosY;
    private float _curPosition;
    private float _minScrollPos;    //  Конечная точка скрола влево для 2-й таблицы
    private float _maxScrollPos;    //  Конечная точка скрола вправо для 2-й таблицы
    private float _halfGridWidth;    //  Половина ширины всей области отображения 2-й таблицы
    private float _movePos;   //  Высчитанное значение на которое надо передвинуть 2-ю таблицу при скроле, если такой есть

    private Sprite _loadedSprite;
    private Sprite _loadedTop;

    [SerializeField] private UI2DSprite _topSprite;

    #endregion // Поля, которые выставляются по ссылкам из префаба

    // Смещение окна при выводе награды
    private float _offset = 40;

    int userLevel;

    public LevelUpWindow()
    {
    }

    #region Главное окно
    
    /// <summary>
    /// Инициализация окна
    /// </summary>
    public void Initialization(int level, Dictionary<int, int> bonuses)
    {
        // Puts every animated part back at its off-screen start position and disables the buttons,
        // so SpecEffect can replay the intro each time the window is reopened.
        ResetSpecEffect();

        // Both sprites are loaded here and unloaded in CloseWindow, so every load must be paired
        // with the Resources.UnloadAsset call there.
        _loadedSprite = Resources.Load<Sprite>("BigSprites/LevelUp/LevelUp");
        _loadedTop = Resources.Load<Sprite>("BigSprites/LevelUp/LevelUpHead");

        _topSprite.sprite2D = _loadedTop;
        _topSprite.MakePixelPerfect();
        _topSprite.UpdateAnchors();

        charactersSprite.sprite2D = _loadedSprite;
        charactersSprite.MakePixelPerfect();

        // The clip panel may have been left scrolled from an earlier opening; resetting its x and
        // clip offset to 0 starts the new item list from the left edge.
        UIPanel tempPanel = grid.GetComponentInParent<UIPanel>();
        tempPanel.transform.localPosition = new Vector3(0, tempPanel.transform.localPosition.y, tempPanel.transform.localPosition.z);
        tempPanel.clipOffset = new Vector2(0, tempPanel.clipOffset.y);

        // Rewards are added after a short delay in a coroutine, so the reward grid is still empty
        // when Reposition runs below; resetGrids repositions it again later.
        StartCoroutine(WaitBonuses(bonuses));
        ///Инстансируем данные о строиниях и остальных предметах, 
        ///это необходимо для того чтобы посмотреть, есть ли в списке новооткрывшхся
        ///и новодоступных объектов что-то для строительство, декора или аукционное
        GameDataModel.StorageDataModel storage = GameData.GetModel<GameDataModel.StorageDataModel>();
        // shopUnit is declared outside the loop and is never reset, so a unit with no shop entry
        // reuses the shop data of the previous matching unit.
        GameDataModel.ShopUnitData shopUnit = null;
        GameDataModel.ShopUnitDataModel allShopUnitData = GameData.GetModel<GameDataModel.ShopUnitDataModel>();

        /// Выбираем новые объекты, которые можно достать или построить при данном уровне юзера
        /// Перебор происходит по всем объектам из mStorageCommonData в StorageDataModel

        this.userLevel = level;
        openItemsSids = new List<int>();

        foreach (var unit in storage._storageCommonData)
        {
            /// Проверки на виличие в инбандле и на видимость, а также на коллекцию
            if (unit.Visible == false || unit.Type == "Collection" || !AssetBundleLoader.instance.ContainsInbundles(unit.sID))
                continue;

            /// Получаем тип объекта
            string tp = GameData.GetModel<GameDataModel.StorageDataModel>().GetStorageType(unit.sID);

            /// Получаем данные об объекте из баззы
            if (allShopUnitData.Contains(unit.sID))
                shopUnit = allShopUnitData.GetShopUnit(unit.sID);

            /// Размер объекта (если здание то размер через уровни склада)
            int size = 0;
            /// Если тип объекта - здание, то проверяем не хватает ли уровня склада для объекта этого уровня
            if (shopUnit != null)
            {
                /// Достаем объекты из хранилища
                int currentLevel = 0, _count = UnitsManager.instance.GetCount(unit.sID);

                try 
                {   
                    // The unit count is clamped to the number of level keys, e.g. 0 units with 3
                    // levels gives level 1 and 7 units gives level 3; a missing key is caught and
                    // size stays 0.
                    currentLevel = Mathf.Clamp(_count, 1, shopUnit.UnitInstance.Level.Keys.Count);

                    /// Получаем размер объекта зависящего от общего количетва объектов и текущего уровня объекта
                    size = shopUnit.UnitInstance.Level[currentLevel];
                }
                catch(System.Exception ex) { Debug.LogError(ex.Message); }
            }

            /// Условия: новые объекты по уровню  ||  новые объекты по уровню склада в случае если объект - здание
            if (unit.Level == userLevel  || (tp == "building" && userLevel == size) || (tp == "barter" && userLevel == size))
                openItemsSids.Add(unit.sID);
        }
        // An empty list hides the whole lower section and shows the "no new items" label instead.
        bool noNewItems = (openItemsSids.Count == 0);

        // Если нет доступных для строительства объектов
        if (noNewItems)
        {
            secondOrder.SetActive(false);
            noNewItemsLabel.enabled = true;
        }
        else
        {
            secondOrder.SetActive(true);
            noNewItemsLabel.enabled = false;
        }

        // Moves the reward grid down 40 units, the same amount as _offset.
        rewardGrid.transform.localPosition = new Vector3(0, -40, 0);
        // Items are added a frame later, so the ResetGrid calls right after this run on the grid
        // before the new children exist.
        StartCoroutine(WaitOpenItems());
        ResetGrid();
        NGUITools.SetActive(newItemsLabel.gameObject, true);

        var boxWidth = itemBox.size.x;    // Высчитываем ширину одного объекта
        switch (openItemsSids.Count) 
        {   //Если кол-во объектов слишком маленькое, то аккуратно скидываем их по центру
            case 0:
            case 1:
            case 2:
            case 3:
                if (openItemsSids.Count == 0)
                    NGUITools.SetActive(newItemsLabel.gameObject, false);
                    
                // Centres up to three items: x = w/2 - w/2*n, e.g. a 100-wide box gives 0 for one
                // item, -50 for two and -100 for three.
                grid.transform.localPosition = new Vector3(boxWidth / 2 - boxWidth / 2 * openItemsSids.Count, grid.transform.localPosition.y, 0);
                NGUITools.SetActive(leftArrow, false);
                NGUITools.SetActive(rightArrow, false);

                thisScrollView.enabled = false;
                break;
            // А если объектов слишком много, то в угол, и добавляем кнопки скрола
            default:
                // With four or more items the grid is pinned at the left edge and the arrows and
                // drag scrolling are turned on.
                grid.transform.localPosition = new Vector3(-155, grid.transform.localPosition.y, 0); 
                NGUITools.SetActive(leftArrow, true);
                NGUITools.SetActive(rightArrow, true);

                thisScrollView.enabled = true;
                break;
        }
        rewardGrid.GetComponent<UIGrid>().Reposition();

        ResetGrid();

        // The scroll limits are built from the full grid width: with 6 items 100 wide the half
        // width is 300, so min = -300, and max = min + panel width.
        _halfGridWidth = boxWidth * openItemsSids.Count / 2;
        _minScrollPos = -_halfGridWidth;
        _maxScrollPos = _minScrollPos + tempPanel.width;
        // One arrow click moves by the number of whole boxes that fit in the panel, e.g. a 350
        // panel and 100 boxes gives 300.
        _movePos = boxWidth * Mathf.Floor(tempPanel.width / boxWidth);

        StartCoroutine(SpecEffect());
        SetLocales();        
        // After 0.1 s both grids exist, so this repositions them and snaps the list to its left
        // limit.
        StartCoroutine(resetGrids());
    }

    IEnumerator WaitBonuses(Dictionary<int, int> bonuses)
    {
        // This runs one step behind Initialization, so the reward grid must not be read before
        // this delay has passed.
        yield return new WaitForSeconds(0.05f);
        foreach (KeyValuePair<int, int> currentReward in bonuses)
        {
            GameObject temp = NGUITools.AddChild(rewardGrid, rewardItem);
            temp.GetComponentInChildren<UILabel>().text = "x" + currentReward.Value.ToString();
            temp.GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(currentReward.Key);
            temp.GetComponent<ClickTipOnCollider>().Initialization(this.gameObject, currentReward.Key, false, false);
            /// Для работы с тултипом
            this.objectsToClear.Add(temp);
        }
    }

    IEnumerator WaitOpenItems()
    {
        yield return new WaitForSeconds(0.05f);

        /// Отображаем отфильтрованные выше объекты
        foreach (int openItem in openItemsSids)
        {
            // The prefab asset itself is filled in and then cloned, so every copy takes the values
            // set just before its AddChild.
            GameObject temp = this.newOpenItem;
            LevelUpItem itemComponent = temp.GetComponent<LevelUpItem>();
            itemComponent.sprite.sprite2D = SpriteManager.instance.GetSprite(openItem);
            itemComponent.sid = openItem;
            itemComponent.titleLabel.text = Lang.GetTitle(openItem);

            temp = NGUITools.AddChild(grid, temp);
            /// Для работы с туптипом
            this.objectsToClear.Add(temp);
        }
    }

    IEnumerator resetGrids()
    {
        yield return new WaitForSeconds(0.1f);
        rewardGrid.GetComponent<UIGrid>().Reposition();
        ResetGrid();
        // This also plays the arrow click sound once when the window opens.
        ScrollLeftRight("left");
    }

    /// <summary>
    /// Все надписи в этом окне
    /// </summary>
    private void SetLocales()
    {
        // The level shown here comes from User.instance, while the level label uses the level
        // passed in.
        levelLabel.text = Lang.localeDictionary["flash:1494577339832"] + User.instance.userLevel + "!";
        levelTitleLabel.text = Lang.localeDictionary["flash:1393581217883"];                          
        rewardGridLabel.text = Lang.localeDictionary["flash:1382952380000"];                          
        newItemsLabel.text = Lang.localeDictionary["flash:1503583153059"];                            
        noNewItemsLabel.text = Lang.localeDictionary["flash:1503565392602"];
        shutUpBtnLabel.text = Lang.localeDictionary["flash:1506503472388"];//Спасибо (перевод требующий точного понимания смысла акции)
        currentLevelLabel.text = userLevel.ToString();
    }

    /// <summary>
    /// Последовательное выполнение всех эффектов в окне
    /// </summary>
    public IEnumerator SpecEffect()
    {
        // Скейл заднего тёмного фона
        iTween.ScaleFrom(darkBack.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 0.7f));
        // Скейл ленты на заднем плане
        iTween.ScaleFrom(ribbon.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 0.9f));
        // Слово "Новый уровень"
        iTween.ScaleFrom(levelTitleLabel.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 1));

        // The steps are staggered by these waits; the buttons' colliders are only turned on at the
        // end, so the window cannot be closed while the intro is still playing.
        yield return new WaitForSeconds(0.3f);

        // Скейл поздравления с уровнем и отображение
        levelLabel.GetComponent<UILabel>().enabled = true;
        iTween.ScaleFrom(levelLabel.gameObject, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 1));

        yield return new WaitForSeconds(0.3f);

        // InOutBack передвижение спрайта наших
        iTween.MoveTo(personsSprite.gameObject, iTween.Hash("islocal", true, "x", -310, "movetopath", false, "time", 1f, "easetype", iTween.EaseType.easeInOutBack));

        yield return new WaitForSeconds(0.2f);

        // InQuart передвижение нижней части с поздравлениями
        iTween.MoveTo(firstOrder, iTween.Hash("islocal", true, "y", 80 - _offset, "movetopath", false, "time", 0.7f, "easetype", iTween.EaseType.easeInQuart));
        // И отображение закрывающих кнопок
        NGUITools.SetActive(roundCloseBttn, true);
        // Resets the scale first because ScaleFrom animates from zero to the scale the object has
        // now; a leftover scale would become the end point.
        roundCloseBttn.transform.localScale = Vector3.one;
        iTween.ScaleFrom(roundCloseBttn, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutElastic, "time", 1));
        yield return new WaitForSeconds(0.2f);

        // InQuart передвижение верхней части с приватами и новыми объектами и отображение наград на переднем плане
        iTween.MoveTo(secondOrder, iTween.Hash("islocal", true, "y", 80 - _offset, "movetopath", false, "time", 0.7f, "easetype", iTween.EaseType.easeInQuart));
        iTween.MoveTo(scroll, iTween.Hash("islocal", true, "y", 0, "movetopath", false, "time", 0.7f, "easetype", iTween.EaseType.easeInQuart));
        iTween.MoveTo(noNewItemsLabel.gameObject, iTween.Hash("islocal", true, "y", -171, "movetopath", false, "time", 0.7f, "easetype", iTween.EaseType.easeInQuart));

        // The punch waits for roughly the end of the 0.7 s move-ins (0.515 + 0.215 ≈ 0.73).
        yield return new WaitForSeconds(0.515f);

        iTween.PunchPosition(firstOrder, iTween.Hash("y", 0.2f, "time", 0.7f, "easetype", iTween.EaseType.easeOutElastic));

        yield return new WaitForSeconds(0.215f);

        iTween.PunchPosition(scroll, iTween.Hash("y", 0.2f, "time", 0.7f, "easetype", iTween.EaseType.easeOutElastic));

        yield return new WaitForSeconds(0.2f);

        ParticleManager.instance.CreateVisualEffects(0, charactersSprite, true);
        NGUITools.SetActive(closeBttn, true);
        NGUITools.SetActive(shutUpBtn, true);
        // The window only becomes clickable here, after the whole intro has run.
        roundCloseBttn.GetComponent<Collider>().enabled = true;
        closeBttn.GetComponent<Collider>().enabled = true;
        shutUpBtn.GetComponent<Collider>().enabled = true;
    }

    private void ResetSpecEffect()
    {
        levelLabel.GetComponent<UILabel>().enabled = false;
        personsSprite.transform.localPosition = new Vector2(-925, -85);
        firstOrder.transform.localPosition = new Vector2(62, -460);
        secondOrder.transform.localPosition = new Vector2(62, -460);
        noNewItemsLabel.transform.localPosition = new Vector2(62, -460);
        scroll.transform.localPosition = new Vector2(0, -745);   
        roundCloseBttn.GetComponent<Collider>().enabled = false;
        closeBttn.GetComponent<Collider>().enabled = false;
        shutUpBtn.GetComponent<Collider>().enabled = false;
        NGUITools.SetActive(roundCloseBttn, false);
        NGUITools.SetActive(closeBttn, false);
        NGUITools.SetActive(shutUpBtn, false);
        ParticleManager.instance.StopVisualEffects();
    }

    private void ResetGrid()
    {
        thisScrollView.ResetPosition();
        thisUIGrid.Reposition();
    }

    /// <summary>
    /// Коллайдером 2-й таблицы показываем тултип выбранного объекта новодоступного объекта
    /// </summary>
    /// <param name="item">Item.</param>
    public void ShowTipIfPressed(GameObject item, string sid)
    {
        // The tooltip stays up for 60 s while this window is open.
        ToolTipManager.instance.showTime = 60.0f;
        ToolTipManager.instance.ShowToolTipBySidAutoDescription(gameObject, item, sid, Vector2.one, new Vector2(0,110));
        if (item.GetComponentInChildren<ToolTipWindow>() != null)
        {
            GameObject obj = item.GetComponentInChildren<ToolTipWindow>().gameObject;
            Vector3 savePosition = obj.transform.position;
            // Moves the tooltip under the window so it is not clipped by the item's scroll panel,
            // while keeping its place on screen.
            obj.transform.parent = null;
            obj.transform.parent = gameObject.transform;
            obj.transform.position = savePosition;
            var objSprite = obj.GetComponentInChildren<UISprite>();
            if (objSprite != null)
            {
                objSprite.spriteName = "DescriptionQuestBacking";
            }
        }
    }
    /// <summary>
    /// Кнопка Скрола влево
    /// </summary>
    public void ScrollLeft()
    {
        ScrollLeftRight("left");
    }

    /// <summary>
    /// Скрол вправо
    /// </summary>
    public void ScrollRight()
    {
        ScrollLeftRight("right");
    }

    /// <summary>
    /// Скрол влево и вправо 
    /// </summary>
    private void ScrollLeftRight(string direction)
    {
        SoundManager.Instance.PlaySingle("ArrowClick");
        // The spring is turned off while its target changes and then turned back on, so the panel
        // glides to the new target.
        springPanel.enabled = false;
        _scrollPosY = scrollViewTransform.localPosition.y;
        _curPosition = scrollViewTransform.localPosition.x;
        if (direction == "right")
        {
            // Right: if a full step would pass the right limit, the list stops at max - halfWidth;
            // otherwise it moves left by _movePos.
            if (_curPosition - _movePos + _halfGridWidth < _maxScrollPos)
            {
                _curPosition = _maxScrollPos - _halfGridWidth;
            }
            else _curPosition = _curPosition - _movePos;
            springPanel.target = new Vector3(_curPosition, _scrollPosY, 0);
        }
        if (direction == "left")
        {
            // Left: the list is clamped to min + halfWidth, the position that holds the first item
            // at the left edge.
            if (_curPosition + _movePos - _halfGridWidth > _minScrollPos)
            {
                _curPosition = _minScrollPos + _halfGridWidth;
            }
            else _curPosition = _curPosition + _movePos;
            springPanel.target = new Vector3(_curPosition, _scrollPosY, 0);
        }
        springPanel.enabled = true;

    }

    /// <summary>
    /// Скрытие и показ кнопок скрола 
    /// </summary>
    void Update()
    {
        // The arrows follow the live position every frame, so they also hide and show while the
        // list is dragged.
        _curPosition = scrollViewTransform.localPosition.x;
        if (_curPosition + _halfGridWidth <= _maxScrollPos)
        {
            if (rightArrow.activeSelf == true)
            {
                NGUITools.SetActive(rightArrow, false);
            }
        }
        else
        {
            if (rightArrow.activeSelf == false)
            {
                NGUITools.SetActive(rightArrow, true);
            }
        }

        if (_curPosition - _halfGridWidth >= _minScrollPos)
        {
            if (leftArrow.activeSelf == true)
            {
                NGUITools.SetActive(leftArrow, false);
            }
        }
        else
        {
            if (leftArrow.activeSelf == false)
            {
                NGUITools.SetActive(leftArrow, true);
            }
        }
    }

    /// <summary>
    /// Открываем и закрываем окно
    /// </summary>
    /// 

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        /// Проигрываем звук
        SoundManager.Instance.PlaySingle("LevelUp");

        // The base class gets null, so only this method reads contentParams; "level" must be an
        // int and "bonuses" a Dictionary<int, int>.
        base.OpenWindow(id, null);

        Initialization((int)contentParams["level"], contentParams["bonuses"] as Dictionary<int, int>);

        // The item panel sits one depth above the window so its clipped content draws on top.
        grid.transform.parent.GetComponent<UIPanel>().depth = this.GetComponent<UIPanel>().depth + 1;
        grid.transform.parent.GetComponent<UIPanel>().sortingOrder = this.GetComponent<UIPanel>().sortingOrder;      
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        // StopCoroutine with a new enumerator does not stop the running SpecEffect.
        StopCoroutine(SpecEffect());
        charactersSprite.sprite2D = null;
        _topSprite.sprite2D = null;
        Resources.UnloadAsset(_loadedSprite);
        Resources.UnloadAsset(_loadedTop);
        base.CloseWindow(CascadeClose);
        // The bank check runs after the close, so the purchase window opens over whatever comes
        // next.
        CheckBankSale();
        this._curPosition = 0;
        ClearObjects();
    }

    private void CheckBankSale()
    {
        // Only the "Android" money table is checked, whatever the platform.
        GameDataModel.MoneyData platformData = GameData.GetModel<GameDataModel.MoneyDataModels>().GetMoney("Android");

        int length = platformData.Level.Count;

        for (int i = 0; i < length; i++)
        {
            if (platformData.Level[i] == User.instance.userLevel)
            {
                int timeNow = UnixTime.instance.GetNowTime();
                SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.TimeWhenBonusLevelTake, timeNow);
                TopPanelBridge.UIPanel.GetSalesPresenter().CheckBonuseLevels();
                // The purchase window opens 0.5 s later so this window has time to close first.
                InvokeProxy.Invoke(this, InvokedOpenWindow, 0.5f);
                break;
            }
        }
    }

    private void InvokedOpenWindow()
    {
        WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.OverOtherWindows);
    }
}
#endregion // Главное окно
#endregion // Level Up Window
