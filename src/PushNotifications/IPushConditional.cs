using System.Collections.Generic;

namespace PushNotifications
{
	/// <summary>
	/// Filter that keeps only the units a reminder should be sent for.
	/// </summary>
	public interface IPushConditional
	{
		List<Unit> UpdateListWithConditions(List<Unit> unitList);
	}
}
