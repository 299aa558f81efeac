namespace SaveManagerNamespace
{
    /// <summary>
    /// How a setting is stored and read back; Null marks a key that PrefsData does not list.
    /// </summary>
    public enum PrefsReturnType
    {
        Null,
        Int,
        String,
        Boolean
    }
}
