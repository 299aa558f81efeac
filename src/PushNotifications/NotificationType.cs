namespace PushNotifications
{
	/// <summary>
	/// Reminder kinds: the unit based ones (harvest, energy, animals, craft, golden decor) and the
	/// timed ones that are not tied to a unit.
	/// </summary>
	public enum NotificationType
	{
		Null,
		HarvestComplete,
		EnergyIsFull,
		AnimalsReadyToCollect,
		BuildingCraftComplete,
		GoldenDecorComplete,
		EveryDayBonus,
		SixHoursLater,
		ThreeDaysLater
	}
}
