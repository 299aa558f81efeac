/// <summary>
/// Touch phase: none, touch started, or touch ended.
/// </summary>
public enum TouchState
{
    None,
    TouchStart,
    TouchEnd
}
