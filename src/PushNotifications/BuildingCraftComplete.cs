/*
 * Singleton push filter that keeps, in their original order, only units whose current recipe still
 * has at least RecipeTimeBlocked (30*60) left according to GetLeftTimeForCurrentRecipe.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PushNotifications
{
public class BuildingCraftComplete : IPushConditional {

	const int RecipeTimeBlocked = 30 * 60;

	private static readonly BuildingCraftComplete instance = new BuildingCraftComplete();

	// Explicit static constructor to tell C# compiler
	// not to mark type as beforefieldinit
	static BuildingCraftComplete() {

	}

	BuildingCraftComplete() {

	}

	public static BuildingCraftComplete Instance {
		get {
			return instance;
		}
	}

	public List<Unit> UpdateListWithConditions(List<Unit> unitList) {
		// A unit with exactly 1800 left is kept; one with 1799 is dropped.
		var units = unitList.Select(unit => new {unit, timeLefted = unit.GetLeftTimeForCurrentRecipe()})
			.Where(a => a.timeLefted >= RecipeTimeBlocked)
			.Select(a=>a.unit)
			.ToList();
		
		return units;
	}
}
}
