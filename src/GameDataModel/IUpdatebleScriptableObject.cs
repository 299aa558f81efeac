/*
 * Object whose data is refreshed on demand by UpdateObject.
 */
namespace GameDataModel
{
    public interface IUpdatebleScriptableObject
    {
        void UpdateObject();
    }
}
