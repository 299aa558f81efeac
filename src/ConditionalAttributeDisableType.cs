/// <summary>
/// Whether a conditional attribute's target is Hidden (0) or Disabled (1).
/// </summary>
public enum ConditionalAttributeDisableType
{
    Hidden,
    Disabled
}
