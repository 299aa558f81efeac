namespace AnimationOrTween
{
    /// <summary>
    /// Direction to play animations in.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// Reverse is -1 and Forward +1, with Toggle between them at zero.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
