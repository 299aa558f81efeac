namespace WorkerFeed
{
    using UnityEngine;
    using Workers;

    /// <summary>
    /// One card of the worker feed window; the window ticks every card once per second.
    /// </summary>
    public interface IWorkerFeedItem
    {
        void Initialization(TechnoController techno);

        void Tick();

        void Highlight();

        void PlayAppearAnimation();

        string PharseLocaleKey { get; set; }

        Vector3 FoodFlyFromPosition { get; set; }
    }
}
