namespace NotificationEnx {
    /// <summary>
    /// How strongly a notification interrupts: the Android importance levels, Default first so that
    /// an unset field means the system default.
    /// </summary>
    public enum NotificationImportance {
        Default,
        Min,
        Low,
        High,
        Max
    }
}
