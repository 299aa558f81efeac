/// <summary>
/// Marks units whose copy is offered next to them after a purchase (decor, fields); the unit's
/// CheckForDuplicate places it.
/// </summary>
public interface IDuplicated
{
}
