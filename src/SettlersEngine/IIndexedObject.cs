namespace SettlersEngine
{
    /// <summary>
    /// An item that knows its position in a PriorityQueue; the queue keeps Index up to date.
    /// </summary>
    public interface IIndexedObject
    {
        int Index { get; set; }
    }
}
