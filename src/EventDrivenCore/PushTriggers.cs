/*
 * Events pushed to an IEventDrivenUnit; StartProduct and FinishProduct mirror IProduct's methods.
 */
namespace EventDrivenCore
{
    public enum PushTriggers
    {
        None,
        StartProduct,
        FinishProduct
    }
}
