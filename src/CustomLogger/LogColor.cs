namespace CustomLogger
{
    /// <summary>
    /// Colour of a log line in the console. Several names mean the same colour because callers
    /// spell them differently.
    /// </summary>
    public enum LogColor
    {
        White,
        red,
        Red,
        RED,
        Error,
        yellow,
        Yellow,
        cyan,
        Info,
        aqua,
        magenta,
        brown,
        lightCoral,
        FACEBOOK_COLOR
    }
}
