namespace Workers
{
    /// <summary>
    /// Events of WorkersController that SafeSubscribe and SafeUnsubscribe accept.
    /// </summary>
    public enum EventType
    {
        OnWorkersCollecting,
        OnWorkersCountChange,
        OnFedWorkersCountChange
    }
}
