/*
 * Shows one list item per worker, sorted by name, for the hut that opened the window, plus an
 * empty slot while the hut can still be improved. OpenWindow requires a "unit" entry.
 * Initialization then subscribes to food-stock updates, worker-count changes and the global timer,
 * fills the labels and builds the items. CloseWindow removes each subscription and destroys the
 * items. An improvement goes through ImproveHut to the hut, whose callback OnHutUpgrade swaps the
 * empty slot for the new worker's item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using UnityEngine;
using Workers;

namespace WorkerFeed
{
    public class WorkerFeedWindow : Window
    {
        [SerializeField] private ClickTipOnCollider workersTip;
        [SerializeField] private UIScrollView scroll;
        [SerializeField] private UIGrid uiGrid;
        [SerializeField] private GameObject emptyItemPrefab;
        [SerializeField] private GameObject workerItemPrefab;
        [SerializeField] private GameObject premiumWorkerItemPrefab;
        [SerializeField] private UISprite foodOutlineSprite;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel foodCountLabel;
        [SerializeField] private UILabel workersCountLabel;
        [SerializeField] private UICenterOnChild centerOnChild;

        /// <summary>
        /// Every item created, including the empty slot; each receives Tick on every timer tick and
        /// the list is emptied on close.
        /// </summary>
        private readonly List<IWorkerFeedItem> _workerItems = new List<IWorkerFeedItem>();

        /// <summary>
        /// The hut the window was opened for; ImproveHut can replace it.
        /// </summary>
        private Hut _hut;

        protected void Initialization(Hut hut)
        {
            base.Initialization();
            _hut = hut;
            Stock.SubscribeOnUpdate(UpdateFoodCount);
            workersTip.InitializationPhoto(workersCountLabel.parent.gameObject,
                Lang.localeDictionary["storage:74:description"]);
            // CloseWindow unsubscribes with the same delegate cast, so the two calls must stay
            // matched.
            WorkersController.instance.SafeSubscribe(Workers.EventType.OnWorkersCountChange, (System.Action<int>)UpdateWorkersCount);
            UpdateFoodCount();
            SetLocales();
            CreateItems();
            // Subscribed last, after the items that Tick drives exist.
            Timer.OnTick += Tick;
        }

        private void SetLocales()
        {
            titleLabel.text = Lang.GetTitle(264);
            workersCountLabel.text = WorkersController.instance.GetAllWorkers().Count.ToString();
        }

        private void CreateItems()
        {
            // Workers are sorted by name
            var allWorkers = WorkersController.instance.GetAllWorkers();
            allWorkers = allWorkers.OrderBy(key => key.name).ToList();

            GameObject highlightedObject = null;
            var highlightedItemIndex = 0;
            var indexCounter = 0;
            foreach (var workerTechno in allWorkers)
            {
                GameObject highlighted = null;
                // Any worker type other than SimpleWorker uses the premium prefab.
                var itemPrefab = workerTechno.WorkerType.Equals(WorkerType.SimpleWorker)
                    ? workerItemPrefab
                    : premiumWorkerItemPrefab;
                var workerItem = CreateItem(workerTechno, itemPrefab, ref highlighted);

                // The worker whose ReplaceID matches searchID is highlighted, and searchID is
                // reset to -1 so the highlight applies to this opening only.
                if (WorkersController.instance.searchID == workerTechno.ReplaceID)
                {
                    highlightedItemIndex = indexCounter;
                    highlightedObject = highlighted;
                    workerItem.Highlight();
                    WorkersController.instance.searchID = -1;
                }

                workerItem.PharseLocaleKey = Lang.GetDescription(workerTechno.TechnoData.ID);
                workerItem.FoodFlyFromPosition = foodCountLabel.transform.position;
                indexCounter++;
            }

            // The empty slot is added after all worker items.
            TryCreateEmptyItem();
            UpdateScroll();

            if (highlightedObject != null)
            {
                // The focus index is clamped to two below the worker count: with 10 workers, a
                // highlight at index 9 focuses index 8.
                if (highlightedItemIndex >= allWorkers.Count - 2)
                {
                    highlightedItemIndex = allWorkers.Count - 2;
                }

                // Highlights at indexes 0 to 2 are not centred; higher ones are centred and
                // centring is then switched off again.
                if (highlightedItemIndex > 2)
                {
                    FocuseOnItem(highlightedItemIndex);
                    StartCoroutine(turnOffCenterOnChild());
                }
            }
            else
            {
                // With nothing highlighted, centring is switched off.
                centerOnChild.enabled = false;
            }
        }

        private void FocuseOnItem(int index)
        {
            // Enables centring only for the entry at index, then centres on it after a short
            // delay.
            for (int i = 0; i < objectsToClear.Count; i++)
            {
                if (i == index)
                {
                    centerOnChild.enabled = true;
                    StartCoroutine(focus(objectsToClear[i].transform));
                }
            }
        }

        private IEnumerator focus(Transform transform1)
        {
            // This centres at 0.05 s, while turnOffCenterOnChild, started alongside, disables
            // centring at 0.1 s.
            yield return new WaitForSeconds(0.05f);
            centerOnChild.CenterOn(transform1);
        }

        private IEnumerator turnOffCenterOnChild()
        {
            yield return new WaitForSeconds(0.1f);
            centerOnChild.enabled = false;
        }

        private IWorkerFeedItem CreateItem(TechnoController techno, GameObject prefab,
            ref GameObject highlightedItem)
        {
            // Each item goes into objectsToClear, so ClearObjects destroys it on close, and into
            // _workerItems, so Tick reaches it.
            GameObject newItem = NGUITools.AddChild(grid, prefab);
            objectsToClear.Add(newItem);

            IWorkerFeedItem item = newItem.GetComponent<IWorkerFeedItem>();
            _workerItems.Add(item);
            item.Initialization(techno);
            // highlightedItem is always set to the new object; callers keep it only for the
            // searched worker.
            highlightedItem = newItem;
            return item;
        }

        private void TryCreateEmptyItem()
        {
            GameObject highlighted = null;
            // An empty slot appears only while the hut has stages left, and it receives null as
            // its worker.
            if (_hut.Stage < _hut.GetStagesCount())
            {
                CreateItem(null, emptyItemPrefab, ref highlighted);
            }
        }

        private void UpdateScroll()
        {
            scroll.ResetPosition();
            uiGrid.Reposition();
        }

        public void OnSearchButtonClick()
        {
            SoundManager.Instance.PlaySingle("Click");
            Others.FindUtil.Find(6, null);
        }

        public void ImproveHut(Hut currentHut)
        {
            _hut = currentHut;
            // OnHutUpgrade is handed to the hut as the callback for the new worker.
            _hut.ImproveHut(OnHutUpgrade);
        }

        private void OnHutUpgrade(Unit unit)
        {
            var technoController = unit.GetComponent<TechnoController>();
            // The empty slot is removed first, so the new worker's item is appended before any new
            // empty slot.
            DestroyEmptyItem();
            var itemPrefab = technoController.WorkerType.Equals(WorkerType.SimpleWorker)
                ? workerItemPrefab
                : premiumWorkerItemPrefab;
            GameObject highlighted = null;
            IWorkerFeedItem item = CreateItem(technoController, itemPrefab, ref highlighted);
            item.PharseLocaleKey = Lang.GetDescription(technoController.TechnoData.ID);
            item.FoodFlyFromPosition = foodCountLabel.transform.position;
            UpdateScroll();
            // Smooth grid animation is on only around the reposition after the empty slot is
            // re-added.
            uiGrid.animateSmoothly = true;
            TryCreateEmptyItem();
            UpdateScroll();
            uiGrid.animateSmoothly = false;
            item.PlayAppearAnimation();
        }

        private void DestroyEmptyItem()
        {
            EmptyWorkerItem emptyItem =
                _workerItems.FirstOrDefault(item => item is EmptyWorkerItem) as EmptyWorkerItem;
            if (emptyItem == null)
            {
                return;
            }

            _workerItems.Remove(emptyItem);
            objectsToClear.Remove(emptyItem.gameObject);
            // DestroyImmediate rather than Destroy, so the object is gone before the grid
            // repositions in this same frame.
            DestroyImmediate(emptyItem.gameObject);
        }

        public void OnHelpClick()
        {
            Hashtable @params = new Hashtable();
            @params.Add("description", Lang.localeDictionary["flash:1504708175021"] + ":");
            @params.Add("description1", Lang.localeDictionary["flash:1508247267956"]);
            @params.Add("description2", Lang.localeDictionary["flash:1508247980060"]);
            @params.Add("description3", Lang.localeDictionary["flash:1508248096652"]);
            @params.Add("image1", "HelpPic1");
            @params.Add("image2", "HelpPic2");
            @params.Add("image3", "HelpPic3");
            WindowManager.instance.AddWindowToQueue(WindowUtility.helpWindow, WindowPriority.OverOtherWindows, @params);
        }

        public Hut GetCalledHut()
        {
            return _hut;
        }

        private void Tick()
        {
            _workerItems.ForEach(item => { item.Tick(); });
        }

        private void UpdateFoodCount()
        {
            // Shows the stock count of the WorkersEnergy material; runs on opening and on every
            // stock update.
            foodCountLabel.text = Stock.instance.GetMaterialCount(Stock.WorkersEnergy).ToString();
        }

        private void UpdateWorkersCount(int workersCount)
        {
            workersCountLabel.text = workersCount.ToString();
        }

        public void OnBlockedFeedButtonClick()
        {
            // Punches the food outline's scale by 1.1 on both axes over 0.55 s.
            iTween.PunchScale(foodOutlineSprite.gameObject, iTween.Hash(
                "x", 1.1f,
                "y", 1.1f,
                "time", 0.55f,
                "easetype", iTween.EaseType.easeOutElastic
            ));
        }

        public override void OpenWindow(int id, Hashtable contentParams = null)
        {
            base.OpenWindow(id, contentParams);
            // Without params, the window logs an error and closes itself at once.
            if (contentParams == null)
            {
                DebugLogger.Error(this, "Content params is null! Need add 'unit' in params to call window!",
                    LogColor.red);
                CloseWindow(false);
                return;
            }

            // Initialization, and with it every subscription and item, happens only when "unit" is
            // present.
            if (contentParams.ContainsKey("unit"))
            {
                _hut = contentParams["unit"] as Hut;
                Initialization(_hut);
            }
        }

        public override void CloseWindow(bool CascadeClose = false)
        {
            base.CloseWindow(CascadeClose);
            // Removing Tick before the items are cleared and destroyed stops ticks from reaching
            // items being torn down; every other subscription from Initialization is undone here
            // too.
            Timer.OnTick -= Tick;
            _workerItems.Clear();
            Stock.UnsubscribeOnUpdate(UpdateFoodCount);
            WorkersController.instance.SafeUnsubscribe(Workers.EventType.OnWorkersCountChange, (System.Action<int>)UpdateWorkersCount);
            ClearObjects();
        }
    }
}
