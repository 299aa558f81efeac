/*
 * Audience an action targets: bomj, premium or all.
 */
namespace GameDataModel
{
    public enum ActionTarget
    {
        bomj,
        premium,
        all
    }
}
