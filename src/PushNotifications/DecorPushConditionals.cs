/*
 * Singleton push filter that keeps, in order, units whose crafted time, cast to int, lies at least
 * BlockedTime (30*60) after UnixTime's current time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PushNotifications
{
public class DecorPushConditionals : IPushConditional
{
	private static readonly DecorPushConditionals instance = new DecorPushConditionals();
	private const int BlockedTime = 30 * 60;
	
	// Explicit static constructor to tell C# compiler
	// not to mark type as beforefieldinit
	static DecorPushConditionals() {

	}

	DecorPushConditionals() {

	}

	public static DecorPushConditionals Instance {
		get { return instance; }
	}
	
	public List<Unit> UpdateListWithConditions(List<Unit> unitList)
	{
		// Now is read once, so every unit is measured against the same moment; with now at 1000,
		// crafted 2800 is kept and 2799 is dropped.
		var nowTime = UnixTime.instance.GetNowTime();
		var selectedT1 = unitList.Select(unit => new { unit, finishedTime = (int)unit.crafted })
			.Select(a=>new {a,differenceTime = a.finishedTime - nowTime})
			.Where(a=>a.differenceTime >= BlockedTime)
			.Select(a=>a.a.unit)
			.ToList();

		return selectedT1;
	}
}
}
