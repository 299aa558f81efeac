/*
 * Runs the worker state machine for a personage or animal unit. It keeps the model's status,
 * resource queue and per-resource counters current and tells the view what to animate. Collecting
 * starts in ResourceClick and cycles through StartCollectResource, OnCollectingProcessFinish and
 * FinishWorkWithResource until the queue is empty, then FinishCollectingResource returns the
 * worker to its grid position as Ready. Crafting attaches a building and ends as Ready, or as
 * Hungry at zero capacity. Feeding subscribes Tick to the global timer, and Tick makes a Ready
 * worker Hungry once satiety ends.
 */
using System;
using System.Linq;
using CustomLogger;
using UnityEngine;

namespace Workers
{
    /// <summary>
    /// This class for define action logic for PERSONAGE and ANIMAL units.
    /// Units get from model and tick some event to model to keep data up to date after changing.
    /// </summary>
    [RequireComponent(typeof(TechnoModel), typeof(TechnoView))]
    public class TechnoController : MonoBehaviour
    {
        [SerializeField]
        private TechnoModel model;
        [SerializeField]
        private TechnoView view;

        /// <summary>
        /// Raised after each status change with the new status; the empty default handler lets it
        /// fire with no subscribers.
        /// </summary>
        public event Action<WorkerStatus> OnStatusSwitch = a => { };

        public void Awake()
        {
            // A unit that is already created is set up at once; otherwise set-up waits for the
            // all-units-loaded event. Only the immediate path moves the view to the global grid.
            if (this.model.replace.IsCreated)
            {
                this.Initialize();
                this.TransferToGlobalGrid();
            }
            else
            {
                UnitsManager.instance.InvokedOnAllUnitsLoad += this.Initialize;
            }
        }

        private void Initialize()
        {
            // Unhooks itself first so a later load event does not run set-up twice.
            UnitsManager.instance.InvokedOnAllUnitsLoad -= this.Initialize;

            this.model.Initialize();
            this.view.Initialize(this, this.model);
            // Checks satiety at once; Tick joins the timer only through OnWorkerFeed.
            this.Tick();

            WorkersController.instance.AddWorker(this);
        }

        /// <summary>
        /// Signalize to building, that animal or personage attached to him
        /// </summary>
        /// <param name="building"></param>
        public void AttachBuilding(Building building)
        {
            this.model.attachedBuilding = building;
        }

        /// <summary>
        /// Begin personage ore animal handling with unit.
        /// </summary>
        /// <param name="resourceUnit"></param>
        public void ResourceClick(Resource resourceUnit)
        {
            // The counter shown over the resource drops on every click, even when the click is not
            // queued below.
            this.ChangeResourceCapacity(resourceUnit);
            if (this.model.status.Equals(WorkerStatus.Collecting))
            {
                // Already collecting: the resource joins the queue only while its queued count
                // stays below its capacity.
                if (this.CanAddPersonageToQueue(resourceUnit))
                {
                    this.model.resourcesQueue.Enqueue(resourceUnit);
                }
            }
            else
            {
                // With any other status, the worker switches to collecting and starts on this
                // resource at once.
                this.SwitchStatus(WorkerStatus.Collecting);
                this.model.resourcesQueue.Enqueue(resourceUnit);
                this.StartCollectResource();
            }
        }

        /// <summary>
        /// Actions for begin collecting resource process.
        /// </summary>
        private void StartCollectResource()
        {
            if (this.model.resourcesQueue.Count.Equals(0))
            {
                this.FinishCollectingResource();
                return;
            }

            // Peek leaves the resource at the head; FinishWorkWithResource dequeues it once the
            // work is done.
            var resourceOnProgress = this.model.attachedResource = this.model.resourcesQueue.Peek();

            if (resourceOnProgress != null && resourceOnProgress.RequiredForCollect())
            {
                resourceOnProgress.IsHandling = true;
                this.SwitchStatus(WorkerStatus.Collecting);
                this.view.StartResourceCollecting();
            }
            else
            {
                // A null head, or one that needs no collecting, ends the whole run and clears any
                // resources behind it.
                this.FinishCollectingResource();
            }
        }

        /// <summary>
        /// Keeps a counter per resource, keyed by replace id. The first click stores capacity minus
        /// 1; later clicks first clamp it to the current capacity, then lower it by 1 but not below
        /// 0. E.g. capacity 3 gives 2, 1, 0, 0 over four clicks, and a counter of 2 on a resource
        /// now at capacity 1 becomes 0.
        /// </summary>
        private void ChangeResourceCapacity(Resource resourceUnit)
        {
            var id = resourceUnit.replace.id;
            var resourcesCapacity = this.model.resourcesCapacity;
            if (resourcesCapacity.ContainsKey(resourceUnit.replace.id))
            {
                if (resourcesCapacity[id] > resourceUnit.capacity)
                {
                    resourcesCapacity[id] = resourceUnit.capacity;
                }

                if (resourcesCapacity[id] > 0)
                {
                    resourcesCapacity[id]--;
                }
            }
            else
            {
                resourcesCapacity.Add(id, resourceUnit.capacity - 1);
            }

            this.view.CreateResourceTextCount(resourceUnit, resourcesCapacity[id]);
        }

        private bool CanAddPersonageToQueue(Unit resourceUnit)
        {
            // An empty queue always accepts the resource.
            if (this.model.resourcesQueue.Count.Equals(0))
            {
                return true;
            }

            var capacity = resourceUnit.capacity;
            // Counts non-null queued entries with the same replace id, e.g. at capacity 2, two
            // queued entries refuse a third.
            var countResourcesOnProgress = this.model.resourcesQueue
                .Where(resource => (resource != null))
                .Count(resource => resource.replace.id == resourceUnit.replace.id);

            return (countResourcesOnProgress < capacity);
        }

        /// <summary>
        /// This method invokes after all kick animation history finished.
        /// </summary>
        public void OnCollectingProcessFinish()
        {
            var resource = this.model.attachedResource;
            if (resource != null)
            {
                var resourceID = resource.replace.id;
                // The hand display is refreshed only when its replaceID matches this resource and
                // a counter exists for it.
                if (resourceID == resource.ResourceHand.replaceID && this.model.resourcesCapacity.ContainsKey(resourceID))
                {
                    var capacityResource = this.model.resourcesCapacity[resourceID];
                    this.view.UpdateResHand(resource, capacityResource);
                }
                this.model.attachedResource = null;
                resource.IsHandling = false;

                // Collect reports whether this was the last piece, and FinishWorkWithResource
                // passes that on to WorkersController.
                var isLastResource = resource.Collect();
                this.FinishWorkWithResource(resource, isLastResource);
                return;
            }

            // With no resource attached, the kick is reported, then the next queued resource is
            // dequeued and attached, and the recursive call handles it in the branch above.
            this.OnFinishResourceKick();

            if (this.model.resourcesQueue.Count.Equals(0))
            {
                this.view.ResetAnimation();
                return;
            }
            this.model.attachedResource = this.model.resourcesQueue.Dequeue();
            this.OnCollectingProcessFinish();
        }

        /// <summary>
        /// Expects the finished resource to still be at the queue head, because
        /// StartCollectResource only peeks. An empty queue ends collecting; otherwise the head is
        /// removed and the next one starts, e.g. with queue [A] and A done, A is dequeued and
        /// StartCollectResource finds the queue empty and finishes.
        /// </summary>
        public void FinishWorkWithResource(Resource resource, bool isLastResource = false)
        {
            if (isLastResource)
            {
                WorkersController.instance.OnFinishResourceKick(this, true);
            }
            QuestManager.instance.CheckAction("techno", "auto", resource.sid, 1, 0.5f);

            if (this.model.resourcesQueue.Count.Equals(0))
            {
                WorkersController.instance.OnFinishResourceKick(this);
                this.FinishCollectingResource();
            }
            else
            {
                this.model.resourcesQueue.Dequeue();
                this.StartCollectResource();
            }
        }

        public void OnFinishResourceKick()
        {
            WorkersController.instance.OnFinishResourceKick(this);
        }

        /// <summary>
        /// Resets all collecting state: the unit is made static and placed back at its grid
        /// position on its island, the attachment, queue and counters are cleared, the status
        /// becomes Ready, and WorkersController is told.
        /// </summary>
        private void FinishCollectingResource()
        {
            var replace = this.model.replace;
            replace.isStatic = true;
            replace.SetToPosition(replace.positionInGrid, replace.unitIsland);
            this.model.attachedResource = null;
            this.view.ResetAnimation();
            this.SwitchStatus(WorkerStatus.Ready);
            this.model.resourcesQueue.Clear();
            this.model.resourcesCapacity.Clear();
            WorkersController.instance.OnFinishResourceKick(this);
        }

        public void StopCollecting()
        {
            // The view's coroutines are stopped before the reset, so none keeps running against
            // the cleared state.
            this.view.StopAllCoroutines();
            this.FinishCollectingResource();
        }

        //////////////////////
        /// Crafting actions
        /// ///////////////////

        public void StartCrafting(Unit productionUnit)
        {
            // The unit must be a Building, or this cast throws InvalidCastException; the new state
            // is then saved through WorldManager under the island's name.
            this.model.AttachBuilding((Building)productionUnit);
            this.SwitchStatus(WorkerStatus.Crafting);
            WorldManager.instance.UpdateUnit(model.replace.unitIsland.name, model);
        }

        public void FinishCrafting()
        {
            this.model.DetachBuilding();

            if (this.Capacity < 0)
            {
                DebugLogger.Error(this, "Capacity can't be negative! Somewhere in logic present an error! Unit ID: " + (this.model.replace.id), LogColor.brown);
            }

            // Zero capacity stops timer ticks and makes the worker Hungry; the Tick call below
            // still runs the satiety check once.
            if (this.Capacity.Equals(0))
            {
                Timer.OnTick -= this.Tick;
                this.SwitchStatus(WorkerStatus.Hungry);
            }
            else
            {
                this.SwitchStatus(WorkerStatus.Ready);
            }

            this.Tick();
            WorldManager.instance.UpdateUnit(model.replace.unitIsland.name, model);
        }

        public void StartWorkingAnimation(float startDelay, Action callback = null)
        {
            var attachedUnit = this.model.attachedBuilding;
            this.view.StartAnimationCycle(startDelay, attachedUnit, callback);
        }

        public void EndWorkingAnimation(float startDelay, Unit attachedUnit)
        {
            this.view.StopCraftingAnimation(startDelay, attachedUnit);
        }

        /// <summary>
        /// For prevent bugs with facebook friends world. Need for include animals to state of the world
        /// </summary>
        private void TransferToGlobalGrid()
        {
            this.view.TransferToGlobalGrid();
        }

        /// <summary>
        /// Within this class, every status change passes through here, so OnStatusSwitch is always
        /// raised.
        /// </summary>
        private void SwitchStatus(WorkerStatus newStatus)
        {
            this.model.status = newStatus;
            this.OnStatusSwitch(this.model.status);
        }

        //////////////////////
        /// Satiety actions
        /// ///////////////////

        public void OnWorkerFeed()
        {
            this.SwitchStatus(WorkerStatus.Ready);
            // Tick stays on the timer until OnSatietyEnd, or FinishCrafting at zero capacity,
            // removes it.
            Timer.OnTick += this.Tick;
            this.model.SetSatiety();
            this.view.StartSatietyAnimation();
            WorkersController.instance.OnSatiety(this);
            WorldManager.instance.UpdateUnit(model.replace.unitIsland.name, model);
        }

        private void OnSatietyEnd()
        {
            // Only a Ready worker becomes Hungry; a worker that is collecting or crafting keeps
            // its status, but Tick is unsubscribed either way.
            if (this.Status.Equals(WorkerStatus.Ready))
            {
                this.SwitchStatus(WorkerStatus.Hungry);
            }

            Timer.OnTick -= this.Tick;
            WorkersController.instance.OnSatietyEnd(this);
        }

        public void Tick()
        {
            // Satiety ends once its end time is at or before now, so an end time equal to now
            // already ends it.
            if (this.model.satietyTimeEnd <= UnixTime.instance.GetNowTime())
            {
                this.OnSatietyEnd();
            }
        }

        private void OnDestroy()
        {
            // Removes the timer handler so the destroyed controller is no longer ticked.
            Timer.OnTick -= this.Tick;
        }

        // Property that use in views and controllers

        public int Sid
        {
            get
            {
                return this.model.sid;
            }
        }

        public int ReplaceID
        {
            get
            {
                return this.model.replace.id;
            }
        }

        public int Capacity
        {
            get
            {
                return this.model.capacity;
            }
        }

        public string Type
        {
            get
            {
                return this.model.type;
            }
        }

        public WorkerType WorkerType
        {
            get
            {
                return this.model.workerType;
            }
        }

        public WorkerStatus Status
        {
            get
            {
                return this.model.status;
            }
        }

        public int SatietyTime
        {
            get
            {
                return this.model.unitInfo.Time;
            }
        }

        public int SatietyTimeLeft
        {
            get
            {
                // Clamped at 0, e.g. end 1000 at now 1200 gives 0, not -200.
                var timeleft = this.model.satietyTimeEnd - UnixTime.instance.GetNowTime();
                return Mathf.Max(0, timeleft);
            }
        }

        public int FullCraftingTime
        {
            get
            {
                // 0 when no building is attached, as for CraftingTimeLeft below.
                return (this.model.attachedBuilding != null) ? this.model.attachedBuilding.GetFullCraftTime() : 0;
            }
        }

        public int CraftingTimeLeft
        {
            get
            {
                return (this.model.attachedBuilding != null) ? this.model.attachedBuilding.GetWorkTime() : 0;
            }
        }

        public int AttachedBuildingID
        {
            get
            {
                return this.model.crafted;
            }
        }
        public Unit Unit
        {
            get
            {
                return this.model;
            }
        }

        public GameDataModel.TechnoData TechnoData
        {
            get
            {
                return this.model.unitInfo;
            }
        }
    }
}
