/// <summary>
/// Where a tooltip is placed: at the mouse or a screen edge.
/// </summary>
public enum TooltipPositionType
{
    Mouse,
    ScreneEdge
}
