/*
 * Maps each NotificationType to how its push notifications are chosen: a min or max time strategy
 * with matching comparers, the Unit subclass it watches, the filter that screens those units, and
 * its visual category. EveryDayBonus, SixHoursLater and ThreeDaysLater are the special types, with
 * no unit filter and the Null strategy. GetNotType runs the unit mapping backwards to find a type
 * from a Unit class. Every switch throws ArgumentOutOfRangeException for a value it has no case
 * for.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using CustomLogger;


namespace PushNotifications
{
	public static class NotificationTypeExtension
	{
		/// <summary>
		/// EnergyIsFull, BuildingCraftComplete and GoldenDecorComplete pick the soonest time;
		/// HarvestComplete and AnimalsReadyToCollect pick the latest.
		/// </summary>
		private static AlghoritmType GetAlghoritmType(this NotificationType type)
		{
			switch (type) {
			case NotificationType.HarvestComplete:
				return AlghoritmType.Max;
			case NotificationType.EnergyIsFull:
				return AlghoritmType.Min;
			case NotificationType.AnimalsReadyToCollect:
				return  AlghoritmType.Max;
			case NotificationType.BuildingCraftComplete:
				return  AlghoritmType.Min;
			case NotificationType.GoldenDecorComplete:
				return AlghoritmType.Min;
			case NotificationType.EveryDayBonus:
				return AlghoritmType.Null;
			case NotificationType.SixHoursLater:
				return AlghoritmType.Null;
			case NotificationType.ThreeDaysLater:
				return AlghoritmType.Null;
			case NotificationType.Null:
				return AlghoritmType.Null;
			default: throw new 
				ArgumentOutOfRangeException("type", type, null);
		}
	}

		public static ChooseBestTime GetAlghoritm(this NotificationType type)
		{
			switch (GetAlghoritmType (type)) {
			case AlghoritmType.Min:
				return  ChooseBestMinTime;
			case AlghoritmType.Max:
				return  ChooseBestMaxTime;
			// Null-strategy types fall back to the max chooser here, while the comparer getters
			// return null for them.
			case AlghoritmType.Null:
				return ChooseBestMaxTime;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		public static IComparer<Unit> GetComparer(this NotificationType type)
		{
			switch (GetAlghoritmType (type)) {
			case AlghoritmType.Min:
				return  new MinAlghoritmComparer();
			case AlghoritmType.Max:
				return  new MaxAlghoritmComparer();
			case AlghoritmType.Null:
				// Callers get null for the special types and for Null, and must handle it.
				return null;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Same choice as GetComparer, but for plain int values instead of units.
		/// </summary>
		public static IComparer<int> GetComparerWorlds(this NotificationType type)
		{
			switch (GetAlghoritmType (type)) {
			case AlghoritmType.Min:
				return  new MinAlghoritmWorldsComparer();
			case AlghoritmType.Max:
				return  new MaxAlghoritmWorldsComparer();
			case AlghoritmType.Null:
				return null;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// For example, prev 300 and new 120 gives 300 here and 120 from ChooseBestMinTime; equal
		/// values return newBest.
		/// </summary>
		public static int ChooseBestMaxTime(int prevBest,int newBest) {
			return prevBest > newBest ? prevBest : newBest;
		}

		public static int ChooseBestMinTime(int prevBest,int newBest) {
			return prevBest < newBest ? prevBest : newBest;
		}

		/// <summary>
		/// True only for the three special types; all others, including Null, are false.
		/// </summary>
		public static bool IsSpecial(this NotificationType type)
		{
			bool result = false;
			switch (type)
			{
			case NotificationType.HarvestComplete: break;
			case NotificationType.EnergyIsFull: break;
			case NotificationType.AnimalsReadyToCollect: break;
			case NotificationType.BuildingCraftComplete: break;
			case NotificationType.GoldenDecorComplete: break;
			case NotificationType.EveryDayBonus: 
				result = true;
				break;
			case NotificationType.SixHoursLater: 
				result = true;
				break;
			case NotificationType.ThreeDaysLater: 
				result = true;
				break;
			case NotificationType.Null:break;
			default: throw new 
				ArgumentOutOfRangeException("type", type, null);
			}
			return result;
		}

		public static Type GetUnitType(this NotificationType type)
		{

			// EnergyIsFull, the special types and Null keep the base Unit type.
			Type result = typeof(Unit);
			
			switch (type) {
            case NotificationType.HarvestComplete: result = typeof(FieldTile); break;
            case NotificationType.EnergyIsFull: break;
            case NotificationType.AnimalsReadyToCollect: result = typeof(Animal); break;
            case NotificationType.BuildingCraftComplete: result = typeof(Building); break;
            case NotificationType.GoldenDecorComplete: result = typeof(Golden); break;
            case NotificationType.EveryDayBonus: break;
            case NotificationType.SixHoursLater: break;
            case NotificationType.ThreeDaysLater: break;
            case NotificationType.Null:break;
            default: throw new 
					ArgumentOutOfRangeException("type", type, null);
			}
			return result;
		}

		private static IPushConditional GetPushConditional(NotificationType unitType)
		{
			IPushConditional result = null;

			switch (unitType) {
			case NotificationType.HarvestComplete: result = DefaultPushConditional.Instance; break;
			// EnergyIsFull uses the mining filter, while harvest and animals share the default
			// one.
			case NotificationType.EnergyIsFull: result = MiningPushConditionals.Instance; break;
			case NotificationType.AnimalsReadyToCollect: result = DefaultPushConditional.Instance; break;
			case NotificationType.BuildingCraftComplete: result = BuildingCraftComplete.Instance; break;
			case NotificationType.GoldenDecorComplete: result = DecorPushConditionals.Instance; break;
			case NotificationType.EveryDayBonus: break;
			case NotificationType.SixHoursLater: break;
			case NotificationType.ThreeDaysLater: break;
			case NotificationType.Null:break;
			default: throw new 
				ArgumentOutOfRangeException("unitType", unitType, null);
		}
			// Special types and Null reach here with no filter, so a warning is logged and null is
			// returned.
			if (result == null) DebugLogger.Warning(null, "Add your PushCondinitonal Here", LogColor.aqua);
			return result;
		}
		
		public static VisualNotificationType GetVisualType(this NotificationType type)
		{
			VisualNotificationType result;
			switch (type) {
			case NotificationType.HarvestComplete: result = VisualNotificationType.Harvest; break;
			case NotificationType.EnergyIsFull: result = VisualNotificationType.Mining; break;
			case NotificationType.AnimalsReadyToCollect: result = VisualNotificationType.Animals; break;
			case NotificationType.BuildingCraftComplete: result = VisualNotificationType.Building; break;
			case NotificationType.GoldenDecorComplete: result = VisualNotificationType.Etc; break;
			case NotificationType.EveryDayBonus: result = VisualNotificationType.EveryDay; break;
			case NotificationType.SixHoursLater: result = VisualNotificationType.EveryDay; break;
			case NotificationType.ThreeDaysLater: result = VisualNotificationType.EveryDay; break;
			case NotificationType.Null: result = VisualNotificationType.None; break;
			default: throw new 
					ArgumentOutOfRangeException("type", type, null);
			}
			return result;
		}

		public static IPushConditional GetPushConditional<T>() where T : Unit
		{
			// A T that matches no non-special type maps to Null and so yields null with the
			// warning.
			var type = GetNotType<T>();
			return GetPushConditional(type);
		}

		public static NotificationType GetNotType<T>() where T : Unit
		{
			// Only non-special types are searched, in the order Enum.GetValues returns them.
			var specialTypes = GetSpecialListTypes(false);
			Type type = typeof(T);
			foreach (var specialType in specialTypes) {
				var unitType = GetUnitType(specialType);
				// This is an exact type match, so a class derived from Building would not match
				// BuildingCraftComplete. For T = Unit, both EnergyIsFull and Null map to
				// typeof(Unit), so whichever is listed first wins.
				if (unitType == type) {
					return specialType;
				}
			}
			return NotificationType.Null;

		}

		public static List<NotificationType> GetSpecialListTypes(bool special)
		{
			var enumList = Enum.GetValues(typeof(NotificationType)).Cast<NotificationType>();
			var enums = enumList as IList<NotificationType> ?? enumList.ToList();
			// Every enum value goes through IsSpecial, so a member without a case there makes this
			// throw.
			return enums.Where( notType => IsSpecial(notType) == special).ToList();
		}
		
	}


	/// <summary>
	/// Orders units by ascending time left, so 60 sorts before 600; each comparison calls
	/// GetLeftTimeForCurrentRecipe on both units.
	/// </summary>
	public class MinAlghoritmComparer : IComparer<Unit>
	{
		public int Compare(Unit x, Unit y)
		{
			int xLeft = x.GetLeftTimeForCurrentRecipe();
			int yLeft = y.GetLeftTimeForCurrentRecipe();
			if (xLeft > yLeft) {
				return 1;
			} else if (xLeft < yLeft) {
				return -1;
			} else {return 0;}
		}
	}

	/// <summary>
	/// Reverse of MinAlghoritmComparer: the larger time left sorts first.
	/// </summary>
	public class MaxAlghoritmComparer : IComparer<Unit>
	{
		public int Compare(Unit x, Unit y)
		{
			int xLeft = x.GetLeftTimeForCurrentRecipe();
			int yLeft = y.GetLeftTimeForCurrentRecipe();
			if (xLeft < yLeft) {
				return 1;
			} else if (xLeft > yLeft) {
				return -1;
			} else {return 0;}
		}
	}

	/// <summary>
	/// Plain ascending order of the ints.
	/// </summary>
	public class MinAlghoritmWorldsComparer : IComparer<int>
	{
		public int Compare(int x, int y)
		{
			int xLeft = x;
			int yLeft = y;
			if (xLeft > yLeft) {
				return 1;
			} else if (xLeft < yLeft) {
				return -1;
			} else {return 0;}
		}
	}

	/// <summary>
	/// Descending order, so 600 sorts before 60.
	/// </summary>
	public class MaxAlghoritmWorldsComparer : IComparer<int>
	{
		public int Compare(int x, int y)
		{
			int xLeft = x;
			int yLeft = y;
			if (xLeft < yLeft) {
				return 1;
			} else if (xLeft > yLeft) {
				return -1;
			} else {return 0;}
		}
	}
}
