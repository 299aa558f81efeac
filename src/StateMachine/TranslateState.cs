/*
 * Translation states numbered from zero in declared order, Disabled first.
 */
namespace StateMachine
{
    public enum TranslateState
    {
        Disabled,
        Default,
        Translate,
        FromShop
    }
}
