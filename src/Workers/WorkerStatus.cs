/*
 * Four worker states; as a plain enum they take values 0 to 3 in this order.
 */
namespace Workers
{
    public enum WorkerStatus
    {
        Hungry,
        Ready,
        Crafting,
        Collecting
    }
}
