/// <summary>
/// Anything with a readable and writable integer sort order.
/// </summary>
public interface ISortable
{
    int SortOrder { get; set; }
}
