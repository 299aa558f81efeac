namespace PushNotifications
{
	/// <summary>
	/// How a reminder picks among its units' finish times: Min takes the earliest, Max the latest;
	/// Null marks reminders not tied to units.
	/// </summary>
	public enum AlghoritmType
	{
		Null,
		Min,
		Max
	}
}
