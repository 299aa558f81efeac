/*
 * Object on which a wind effect is triggered by MakeWind.
 */
namespace Core.Territory.AdditionalEffects
{
    public interface IWindIObject
    {
        void MakeWind();
    }
}
