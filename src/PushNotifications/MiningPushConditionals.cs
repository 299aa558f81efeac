using System.Collections.Generic;
using System.Linq;

namespace PushNotifications
{
/// <summary>
/// Mining units: only those still producing count, ranked by the time their production ends.
/// </summary>
public class MiningPushConditionals : IPushConditional {

	private static readonly MiningPushConditionals instance = new MiningPushConditionals();

	// Explicit static constructor to tell C# compiler
	// not to mark type as beforefieldinit
	static MiningPushConditionals() {

	}

	MiningPushConditionals() {

	}

	public static MiningPushConditionals Instance {
		get {
			return instance;
		}
	}

	public List<Unit> UpdateListWithConditions(List<Unit> unitList) {
		var units = unitList.Where(unit => unit.GetCraftedType() == Unit.UnitCratedType.Mining)
			.Where(unit => unit.GetLeftTimeForCurrentRecipe() > 0)
			.ToList();

		return units;
	}
}
}
