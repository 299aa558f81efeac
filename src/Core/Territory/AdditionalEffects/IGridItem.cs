/*
 * Item held by a grid node, used through UseItem.
 */
namespace Core.Territory.AdditionalEffects
{
    public interface IGridItem
    {
        void UseItem();
    }
}
