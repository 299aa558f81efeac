/*
 * Something produced that can be started and finished.
 */
namespace EventDrivenCore
{
    public interface IProduct
    {
        void StartProduct();

        void FinishProduct();
    }
}
