/*
 * Holds a worker unit's state: static data looked up by sid, its type, status, satiety deadline,
 * building attachment and resource bookkeeping. Initialize must run first; it calls Start, creates
 * the resource collections, loads the data, then sets satiety time, worker type and status in that
 * order, because status reads the deadline set just before it. The inherited upgrade field mirrors
 * satietyTimeEnd, and crafted holds the attached building's replace id.
 */
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

namespace Workers
{
    [RequireComponent(typeof (TechnoController))]
    [RequireComponent(typeof (TechnoView))]
    public class TechnoModel : Unit
    {
        /// <summary>
        /// Данные из статика воркеров.
        /// </summary>
        [HideInInspector] public TechnoData unitInfo;

        /// <summary>
        /// Информация о временном типе воркера.
        /// </summary>
        [HideInInspector] public WorkerType workerType;

        /// <summary>
        /// Актуальный статус воркера.
        /// </summary>
        [HideInInspector] public WorkerStatus status;
        
        /// <summary>
        /// Время, которое осталось до конца сытости. 
        /// </summary>
        [HideInInspector] public int satietyTimeEnd;

        [HideInInspector] public Building attachedBuilding;
        [HideInInspector] public Resource   attachedResource;

        [HideInInspector] public Dictionary<int, int> resourcesCapacity;
        [HideInInspector] public Queue<Resource>      resourcesQueue;
        
        public void Initialize()
        {
            Start();

            resourcesCapacity = new Dictionary<int, int>();
            resourcesQueue    = new Queue<Resource>();
            
            unitInfo      = GameData.GetModel<TechnoDataModels>().GetTechno(sid);

            SetSatietyTime();
            SetWorkerType();
            SetStatus();
        }

        public override void Clicked()
        {
            // Clicks in a friend's world are ignored entirely.
            if (WorldManager.instance.IsFriendWorld) return;
            base.Clicked();
            
            WorkersController.instance.searchID = replace.id;
            Others.FindUtil.Find(264, null);
        }

        public void AttachBuilding(Building building)
        {
            attachedBuilding = building;
            // Stores the building's replace id in crafted, which SetStatus reads, and pins the
            // replace as static; DetachBuilding undoes all three.
            crafted          = building.replace.id;
            replace.isStatic = true;
        }

        private void SetSatietyTime()
        {
            if (unitInfo == null) return;

            // Clamps the saved deadline to at most a fresh full meal: upgrade 5000, now 1000 and
            // Time 3000 give min(5000, 4000) = 4000.
            satietyTimeEnd = upgrade = Mathf.Min(upgrade, unitInfo.Time + UnixTime.instance.GetNowTime());
            WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
        }

        public void DetachBuilding()
        {
            attachedBuilding = null;
            crafted          = 0;
            replace.isStatic = false;
        }
        
        public void SetSatiety()
        {
            // A refill sets the deadline to now plus the data's Time and resets capacity to the
            // data's Capacity.
            upgrade = satietyTimeEnd = unitInfo.Time + UnixTime.instance.GetNowTime();
            capacity                 = unitInfo.Capacity;
        }
        
        private void DecrementCapacity()
        {
            capacity--;
            // When capacity reaches zero, both deadlines drop to 0, which SetStatus then treats as
            // not fed.
            if (capacity.Equals(0)) upgrade = satietyTimeEnd = 0;
        }

        private void SetWorkerType()
        {
            if (this is PersonageModel)
                workerType = WorkerType.Personage;
            else if (unitInfo.IsPremium)
                workerType = WorkerType.PremiumWorker;
            else
                workerType = WorkerType.SimpleWorker;
        }

        private void SetStatus()
        {
            if (this is PersonageModel)
            {
                status = WorkerStatus.Ready;
                return;
            }

            // Ready if the deadline is still ahead or a building is attached (crafted nonzero);
            // otherwise Hungry.
            if (satietyTimeEnd > UnixTime.instance.GetNowTime())
                status = WorkerStatus.Ready;
            else if (!crafted.Equals(0))
                status = WorkerStatus.Ready;
            else
                status = WorkerStatus.Hungry;
        }
    }
}
