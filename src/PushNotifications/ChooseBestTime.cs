namespace PushNotifications
{
	/// <summary>
	/// Picks which of two reminder times to keep.
	/// </summary>
	public delegate int ChooseBestTime(int prevBest, int newBest);
}
