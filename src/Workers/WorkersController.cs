/*
 * Coordinates all workers through a singleton found lazily in the scene, which owns a WorkersModel
 * of worker lists and resource attachments and a WorkersView bound to it. Resource clicks,
 * crafting attach and detach, satiety changes and collecting stops all pass through here; each
 * updates the model, then raises count or collecting events. Crafting runs in steps: AttachWorkers
 * takes workers out of the model, StartCrafting and StartWorkAnimationCycle drive them, and
 * DetachWorkers stops them, plays their exit animation toward the parent hut and files them back.
 * State is reached through instance, so calls on any component resolve to the singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Workers
{
    public class WorkersController : MonoBehaviour
    {
        private static WorkersController _instance;
        private        WorkersModel      _workersModel;
        private        WorkersView       _workersView;
        private        Unit              _parentHut;

        #region DebugValues

        public int searchID = -1;
        
        #endregion

        #region Initialize

        /// <summary>
        /// On first access this finds the scene's controller and initializes it once; with none
        /// present it returns null and searches again on the next access.
        /// </summary>
        public static WorkersController instance
        {
            get
            {
                if (_instance != null) return _instance;

                _instance = FindObjectOfType<WorkersController>();

                if (_instance != null) _instance.Initialize();

                return _instance;
            }
        }

        private void Initialize()
        {
            // When called from the getter, instance is already assigned, so the model and view
            // belong to the singleton.
            instance._workersModel = new WorkersModel();
            instance._workersView  = new WorkersView();
            instance._workersView.Initialize(instance._workersModel);
        }

        #endregion

        #region Properties

        private WorkersModel Model { get { return instance._workersModel; } }
        private WorkersView View   { get { return instance._workersView; } }

        #endregion

        #region Delegates

        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check; outside
        /// code reaches these private events only through SafeSubscribe and SafeUnsubscribe.
        /// </summary>
        private event Action OnWorkersCollecting = delegate { };
        private event Action<int> OnWorkersCountChange = delegate { };
        private event Action<int> OnFedWorkersCountChange = delegate { };
        public event Action OnStopCollecting;
        public event Action OnChangeWorkerStatus;

        public void SafeSubscribe(EventType type, object method)
        {
            // A handler already in the invocation list is skipped, so it is added at most once.
            // The method must match the event's delegate type, or the cast throws
            // InvalidCastException.
            if (IsEventHandlerRegistered(type, method)) return;

            switch (type)
            {
                case EventType.OnWorkersCollecting:
                    instance.OnWorkersCollecting += (Action) method; 
                    break;
                case EventType.OnWorkersCountChange:
                    instance.OnWorkersCountChange += (Action<int>) method;
                    break;
                case EventType.OnFedWorkersCountChange:
                    instance.OnFedWorkersCountChange += (Action<int>) method;
                    break;
            }
        }

        public void SafeUnsubscribe(EventType type, object method)
        {
            // Only a registered handler is removed, so unsubscribing twice or with null does
            // nothing.
            if (!IsEventHandlerRegistered(type, method)) return;

            switch (type)
            {
                case EventType.OnWorkersCollecting:
                    instance.OnWorkersCollecting -= (Action) method;
                    break;
                case EventType.OnWorkersCountChange:
                    instance.OnWorkersCountChange -= (Action<int>) method;
                    break;
                case EventType.OnFedWorkersCountChange:
                    instance.OnFedWorkersCountChange -= (Action<int>) method;
                    break;
            }
        }

        
        private bool IsEventHandlerRegistered(EventType type, object searchDel)
        {
            Delegate registered;
            switch (type)
            {
                case EventType.OnWorkersCollecting:
                    registered = instance.OnWorkersCollecting;
                    break;
                case EventType.OnWorkersCountChange:
                    registered = instance.OnWorkersCountChange;
                    break;
                case EventType.OnFedWorkersCountChange:
                    registered = instance.OnFedWorkersCountChange;
                    break;
                default:
                    registered = null;
                    break;
            }

            if (registered != null && searchDel != null)
                return registered.GetInvocationList().Any(curDelegate => curDelegate == (Delegate) searchDel);
            return false;
        }
        #endregion

        #region Getters

        public List<TechnoController> GetAllWorkers() { return Model.AllWorkers;       }
        public List<TechnoController> GetFedWorkers() { return Model.FedWorkers;       }
        public List<TechnoController> GetPersonages() { return Model.Personages;       }
        
        /// <summary>
        /// The lookup runs only while the cache holds a C# null; the ?? operator does not use
        /// Unity's destroyed-object check.
        /// </summary>
        public Unit GetParentHut() { return instance._parentHut ?? (instance._parentHut = UnitsManager.instance.FindBySid(264, false, false)); }
        
        public void AddWorker(TechnoController worker)
        {
            // Both count events fire after the model changes, so listeners receive the new totals.
            Model.AddWorker(worker);
            instance.OnFedWorkersCountChange(Model.FedWorkers.Count);
            instance.OnWorkersCountChange(Model.AllWorkers.Count);
        }
        
        public void RemoveWorker(TechnoController worker)
        {
            Model.RemoveWorker(worker);
            instance.OnFedWorkersCountChange(Model.FedWorkers.Count);
            instance.OnWorkersCountChange(Model.AllWorkers.Count);
        }
        
        #endregion

        #region Resources
        
        /// <summary>
        /// В зависимости от своего состояния берёт свободного воркера или "ставит" в очередь на ресурс.
        /// </summary>
        /// <param name="resourceUnit">Ресурс, который пришло собирать.</param>
        public void OnResourceClick(Resource resourceUnit)
        {
            // The model picks the personage without looking at the clicked resource; when it
            // returns none, the click is only logged.
            var personage = Model.GetPersonageOnResource();

            if (personage == null)
            {
                DebugLogger.Log(null, "Personage not found for this resource! ReplaceID: " + resourceUnit.replace.id, LogColor.Info, LogPriority.Low);
                return;
            }
            
            personage.ResourceClick(resourceUnit);
            StartWorkWithResource(personage, resourceUnit.replace.id);
        }

        private void StartWorkWithResource(TechnoController personage, int replaceID)
        {
            // A resource already in the map keeps its first personage, and the repeat click raises
            // no event.
            if (IsAttachedToResource(replaceID)) return;
            
            Model.AttachedToResources.Add(replaceID, personage);
            instance.OnWorkersCollecting();
        }

        private bool IsAttachedToResource(int replaceID) { return Model.AttachedToResources.Any(keyValue => keyValue.Key == replaceID); }
        
        /// <summary>
        /// Removes the personage's entries only if its resource id is a key in the map;
        /// OnWorkersCollecting is raised in either case.
        /// </summary>
        public void OnFinishResourceKick(TechnoController personage, bool isLastResource = false)
        {
            var personageInDictionary = Model.GetResourceID(personage);
            
            if (Model.AttachedToResources.ContainsKey(personageInDictionary)) 
                RemovePersonageFormResourcesDictionary(personage, isLastResource);
            
            instance.OnWorkersCollecting();
        }

        private void RemovePersonageFormResourcesDictionary(TechnoController personage, bool isLastResource = false)
        {
            var personageInDictionary = Model.GetResourceID(personage);
            var list                  = Model.GetResourceList(personage);
            
            // With isLastResource only the personage's own key goes; otherwise each id in its
            // resource list is removed, and absent keys are ignored.
            if (isLastResource)
                Model.AttachedToResources.Remove(personageInDictionary);
            else
                foreach (var currentResource in list)
                    Model.AttachedToResources.Remove(currentResource);
        }

        #endregion

        #region Crafting

        /// <summary>
        /// Когда юзер выбирает обработку сада, приходит сюда и прикрепляет свободных воркеров.
        /// </summary>
        /// <param name="count">Количество воркеров, которое хотят присоединить.</param>
        public List<TechnoController> AttachWorkers(int count, int replaceID)
        {
            var list = GetAttachedWorkers(count, replaceID);

            // Workers already on this building are reused when their count matches, and null from
            // the lookup is passed on as is, so only zero attached reaches the ready-count
            // check.
            if (list == null || list.Count.Equals(count)) return list;

            // Too few Ready fed workers logs an error and returns null without changing the model.
            if (Model.FedWorkers.Count(worker => worker.Status.Equals(WorkerStatus.Ready)) < count)
            {
                DebugLogger.Error(null, "Count of ready workers less then need!", LogColor.Red, LogPriority.Low);
                return null;
            }
            
            var freeWorkers = new List<TechnoController>();
            
            // Each pick leaves the model before the next one. If the model runs out early, the
            // partial list is returned and OnFedWorkersCountChange is not raised.
            for (var i = 0; i < count; i++)
            {
                var worker = Model.GetFreeFedWorker();
                if (!worker) return freeWorkers;
                Model.RemoveWorker(worker);
                freeWorkers.Add(worker);
            }

            instance.OnFedWorkersCountChange(Model.FedWorkers.Count);
            return freeWorkers;
        }
        
        private List<TechnoController> GetAttachedWorkers(int count, int replaceID)
        {
            var list = Model.AllWorkers.Where(worker => worker.AttachedBuildingID.Equals(replaceID))
                                       .ToList();

            if (list.Count.Equals(0) || list.Count.Equals(count))
            {
                // Each match goes through RemoveWorker, so both count events fire once per worker.
                list.ForEach(RemoveWorker);
                return list;
            }

            DebugLogger.Error(null, "Critical error in Workers system! Need workers " + count
                               + ". Found workers: " + list.Count, LogColor.Red, LogPriority.Low);
            return null;
        }

        /// <summary>
        /// Отсоединяет воркеров от производства.
        /// </summary>
        public void DetachWorkers(IEnumerable<TechnoController> freeWorkers, int replaceID)
        {
            var attachedWorkers = Model.AllWorkers.Where(worker => worker.AttachedBuildingID.Equals(replaceID))
                                       .ToList();
            
            // Union merges the given workers with those still attached to replaceID and drops
            // duplicates, so each worker is stopped and added back once.
            var unionWorkers = freeWorkers.Union(attachedWorkers.Select(worker => worker)).ToList();
            
            StopCrafting(unionWorkers);
            
            foreach (var techno in unionWorkers)
            {
                // Workers out of capacity or satiety time are removed first; every worker is then
                // passed to AddWorker.
                if (techno.Capacity <= 0 || techno.SatietyTimeLeft <= 0)
                    Model.RemoveWorker(techno);
                Model.AddWorker(techno);
            }

            instance.OnWorkersCountChange(Model.AllWorkers.Count);
            instance.OnFedWorkersCountChange(Model.FedWorkers.Count);
        }
        
        /// <summary>
        /// Какой-то объект приходит к сервису с просьбой присоединить воркеров
        /// для крафта.
        /// </summary>
        /// <param name="attachedBuilding">Объект из мира, к которому привязываются воркеры.</param>
        public void StartCrafting(Unit attachedBuilding, List<TechnoController> workers)
        {
            foreach (var t in workers) t.StartCrafting(attachedBuilding);
        }

        private void StopCrafting(List<TechnoController> workers)
        {
            // Crafting ends on each worker before the exit animation starts, then status listeners
            // are notified.
            foreach (var t in workers) t.FinishCrafting();
            EndWorkAnimationCycle(workers);
            OnChangeWorkerStatus?.Invoke();
        }

        public void StartWorkAnimationCycle(List<TechnoController> workers, Action callback)
        {
            var totalDelay = 0f;
            
            foreach (var currentWorker in workers)
            {
                // Delays accumulate: three workers start after about 1.5–2, 3–4 and 4.5–6 s, and
                // only the first one gets the callback.
                totalDelay += Random.Range(1.5f, 2f);

                if (workers.First().Equals(currentWorker))
                    currentWorker.StartWorkingAnimation(totalDelay, callback);
                else
                    currentWorker.StartWorkingAnimation(totalDelay, null);
            }
        }

        private void EndWorkAnimationCycle(ICollection<TechnoController> workers)
        {
            // An empty list returns before the hut lookup.
            if (workers.Count.Equals(0)) return;
            
            var parentHut = GetParentHut();

            if (parentHut is Hut)
            {
                var hut = parentHut as Hut;
                // A Hut parent prepares one random point per leaving worker before the staggered
                // exits start.
                hut.CreateRandomPoints(workers.Count);
            }

            var totalDelay = 0f;
            
            foreach (var currentWorker in workers)
            {
                totalDelay += Random.Range(1.5f, 2f);
                currentWorker.EndWorkingAnimation(totalDelay, parentHut);
            }
        }
        
        #endregion

        #region Satiety
        
        public void OnSatiety(TechnoController techno)
        {
            // A fed worker is added back and both totals are reported.
            Model.AddWorker(techno);
            instance.OnWorkersCountChange(Model.AllWorkers.Count);
            instance.OnFedWorkersCountChange(Model.FedWorkers.Count);
        }
        
        public void OnSatietyEnd(TechnoController techno)
        {
            // A worker whose satiety ended is removed and both totals are reported.
            Model.RemoveWorker(techno);
            instance.OnWorkersCountChange(Model.AllWorkers.Count);
            instance.OnFedWorkersCountChange(Model.FedWorkers.Count);
        }
        
        #endregion

        #region Clean

        public void StopResourcesCollecting()
        {
            foreach (var currentWorker in Model.Personages)
            {
                // Only personages in Collecting status are stopped, yet both notifications fire
                // even when none were.
                if (!currentWorker.Status.Equals(WorkerStatus.Collecting)) continue;
                currentWorker.StopCollecting();
            }
            
            instance.OnWorkersCollecting();
            OnStopCollecting?.Invoke();
        }

        private void ClearModel()
        {
            // Runs on destroy: the model is cleared and dropped along with the cached hut.
            if (Model == null) return;
            Model.ClearModel();

            _workersModel = null;
            _parentHut    = null;
            _parentHut    = null;
        }

        #endregion

        private void OnDestroy() { ClearModel(); }
        
        #region Debug
        
        public static void CreateNewWorker(int SID, Vector2 positionInGrid, Action<Unit> callback = null)
        {
            // Creates a unit by sid at the given grid position through UnitsCreator, passing the
            // callback on.
            UnitsCreator.CreateUnit(SID, positionInGrid, callback);
        }
        #endregion
    }
}
