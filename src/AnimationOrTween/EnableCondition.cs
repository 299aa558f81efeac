namespace AnimationOrTween
{
    /// <summary>
    /// Enum used to determine what happens when the animation is played while the object is disabled.
    /// </summary>

    public enum EnableCondition
    {
        /// <summary>
        /// DoNothing is zero, so it is the default for an unset field.
        /// </summary>
        DoNothing = 0,
        EnableThenPlay = 1,
        IgnoreDisabledState = 2,
    }
}
