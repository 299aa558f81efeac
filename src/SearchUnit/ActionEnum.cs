namespace SearchUnit
{
    /// <summary>
    /// What a found unit is asked to do when the player is led to it.
    /// </summary>
    public enum ActionEnum
    {
        Null,
        Default,
        Collect,
        Craft,
        Boost,
        Upgrade
    }
}
