/*
 * Unit notified of a PushTriggers event through Push.
 */
namespace EventDrivenCore
{
    public interface IEventDrivenUnit
    {
        void Push(PushTriggers pushType);
    }
}
