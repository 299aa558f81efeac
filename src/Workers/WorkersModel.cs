/*
 * Holds the worker lists in memory. Personages are kept apart; ordinary workers are kept in
 * AllWorkers and, while not hungry, in FedWorkers. A map links each resource ID to its attached
 * worker. AddWorker and RemoveWorker avoid duplicate entries, GetFreeFedWorker picks the next
 * worker to send out, and ClearModel empties everything.
 */
using System.Collections.Generic;
using System.Linq;

namespace Workers
{
    public class WorkersModel
    {
        public readonly List<TechnoController> Personages = new List<TechnoController>();
        public readonly List<TechnoController> FedWorkers = new List<TechnoController>();
        public readonly List<TechnoController> AllWorkers = new List<TechnoController>();

        /// <summary>
        /// Key: ID Resource, Value: TechnoController
        /// </summary>
        public readonly Dictionary<int, TechnoController> AttachedToResources = new Dictionary<int, TechnoController>();

        /// <summary>
        /// Personages go only into Personages. An ordinary worker added while Hungry goes into
        /// AllWorkers but not into FedWorkers.
        /// </summary>
        public void AddWorker(TechnoController techno)
        {
            if (techno.WorkerType.Equals(WorkerType.Personage))
            {
                if (!Personages.Contains(techno))
                {
                    Personages.Add(techno);
                }
            }
            else
            {
                if (!AllWorkers.Contains(techno))
                {
                    AllWorkers.Add(techno);
                }

                if (!FedWorkers.Contains(techno))
                {
                    if (!techno.Status.Equals(WorkerStatus.Hungry))
                    {
                        FedWorkers.Add(techno);
                    }
                }
            }
        }

        /// <summary>
        /// An ordinary worker is taken out of FedWorkers whether or not it is Hungry, since both
        /// branches remove it.
        /// </summary>
        public void RemoveWorker(TechnoController techno)
        {
            if (techno.WorkerType.Equals(WorkerType.Personage))
            {
                if (Personages.Contains(techno))
                {
                    Personages.Remove(techno);
                }
            }
            else
            {
                if (FedWorkers.Contains(techno))
                {
                    if (techno.Status.Equals(WorkerStatus.Hungry))
                    {
                        FedWorkers.Remove(techno);
                        return;
                    }
                }

                if(FedWorkers.Contains(techno))
                {
                    FedWorkers.Remove(techno);
                }
            }
        }

        public TechnoController GetPersonageOnResource() => Personages.FirstOrDefault();

        /// <summary>
        /// When no pair matches, FirstOrDefault gives a default pair, so the result is 0.
        /// </summary>
        public int GetResourceID(TechnoController personage) =>
            AttachedToResources.FirstOrDefault(pair => pair.Value.Equals(personage)).Key;

        public List<int> GetResourceList(TechnoController personage) =>
            AttachedToResources.Where(pair => pair.Value.Equals(personage)).Select(pair => pair.Key).ToList();

        bool IsContainsWorker(UnityEngine.Object personage) => AttachedToResources.Any(pair => pair.Value.Equals(personage));

        /// <summary>
        /// Looks only at fed workers in Ready status and prefers premium ones if any is ready, then
        /// takes the least SatietyTimeLeft. Ready A (premium, 30), B (regular, 10) and C (premium,
        /// 20) give C. Returns null when none is ready.
        /// </summary>
        public TechnoController GetFreeFedWorker()
        {
            var readyToWorkPairs = FedWorkers.Where(worker => worker.Status.Equals(WorkerStatus.Ready)).ToList();

            if (readyToWorkPairs.Count.Equals(0))
            {
                return null;
            }

            var havePremium = readyToWorkPairs.Any(worker => worker.TechnoData.IsPremium);
            var correctPairs = readyToWorkPairs.Where(worker => worker.TechnoData.IsPremium.Equals(havePremium)).ToList();
            return GetWorkerWithLeastTime(correctPairs);
        }

        public void ClearModel()
        {
            Personages.Clear();
            FedWorkers.Clear();
            AllWorkers.Clear();
            AttachedToResources.Clear();
        }

        /// <summary>
        /// Ties go to the first worker in list order. The list is never empty here, because the
        /// premium filter keeps at least one ready worker.
        /// </summary>
        static TechnoController GetWorkerWithLeastTime(List<TechnoController> workers)
        {
            var minSatietyTime = workers.Min(worker => worker.SatietyTimeLeft);
            return workers.First(worker => worker.SatietyTimeLeft.Equals(minSatietyTime));
        }
    }
}
