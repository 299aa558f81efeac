/*
 * Three kinds of worker, valued 0 to 2 in the listed order.
 */
namespace Workers
{
    public enum WorkerType
    {
        SimpleWorker,
        PremiumWorker,
        Personage
    }
}
