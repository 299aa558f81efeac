namespace AnimationOrTween
{
    /// <summary>
    /// Enum used to determine when to disable the animation.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// Numbers mirror Direction: -1 for reverse, 0 for none, 1 for forward.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}
