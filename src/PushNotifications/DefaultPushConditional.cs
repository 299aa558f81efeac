using System.Collections.Generic;
using System.Linq;

namespace PushNotifications
{
/// <summary>
/// Keeps units that are still working, so a reminder is sent only for work that ends later.
/// </summary>
public class DefaultPushConditional : IPushConditional {

	private static readonly DefaultPushConditional instance = new DefaultPushConditional();

	// Explicit static constructor to tell C# compiler
	// not to mark type as beforefieldinit
	static DefaultPushConditional() {

	}

	DefaultPushConditional() {

	}

	public static DefaultPushConditional Instance {
		get {
			return instance;
		}
	}

	public List<Unit> UpdateListWithConditions(List<Unit> unitList) {
		var units = unitList.Where(unit => unit.GetLeftTimeForCurrentRecipe() > 0).ToList();

		return units;
	}
}
}
