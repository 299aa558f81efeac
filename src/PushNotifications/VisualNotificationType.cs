namespace PushNotifications
{
	/// <summary>
	/// Group under which a reminder is shown and switched in the push settings.
	/// </summary>
	public enum VisualNotificationType
	{
		None,
		Harvest,
		Mining,
		Animals,
		Building,
		Etc,
		EveryDay
	}
}
