namespace CustomLogger
{
    /// <summary>
    /// Low lines go to the plain log; Error lines go to the error log whichever method wrote them.
    /// </summary>
    public enum LogPriority
    {
        Low,
        low,
        Error
    }
}
