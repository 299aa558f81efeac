/*
 * Side an annuity sits on: none, left or right.
 */
namespace GameDataModel
{
    public enum AnnuityPos
    {
        None,
        Left,
        Right
    }
}
