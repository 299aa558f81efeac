/*
 * Display states of a calendar day cell, from unknown through lose.
 */
namespace CalendarX
{
    public enum ItemState
    {
        unknown,
        open,
        available,
        taked,
        lose
    }
}
