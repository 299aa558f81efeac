/*
 * Single shared hub: Notify passes a unit and event kind synchronously to every OnUnitEvent
 * subscriber; with none, it does nothing.
 */
using System;

namespace Observable
{
    /// <summary>
    /// One place where units report production events; observers subscribe to OnUnitEvent.
    /// </summary>
    public class GlobalObservable
    {
        private static readonly GlobalObservable instance = new GlobalObservable();

        private GlobalObservable()
        {
        }

        public static GlobalObservable Instance
        {
            get { return instance; }
        }

        public event Action<Unit, UnitEventType> OnUnitEvent;

        public void Notify(Unit unit, UnitEventType eventType)
        {
            // Copied first, so an unsubscribe between the check and the call cannot leave it null.
            var handler = OnUnitEvent;
            if (handler != null)
            {
                handler(unit, eventType);
            }
        }
    }
}
