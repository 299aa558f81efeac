using System.Collections.Generic;
using Networking.Data;
using Networking.Managers;

namespace Networking.Actions
{
	/// <summary>
	/// Request of an action on a placed unit: user, world, unit sid and id, and the material id of
	/// the item.
	/// </summary>
	public class UnitAction : IAction
	{
		public Dictionary<string, string> Request(IControllerData controllerData, IItemRequestData item, Unit unit)
		{
			var fields = ServerFieldsManager.Instance;
			var data = RequestDataManager.Instance;

			return new Dictionary<string, string>
			{
				{fields.UIdName, data.UserId},
				{fields.WIdName, data.WorldId},
				{fields.SIdName, data.GetSidId(unit)},
				{fields.IdName, data.GetReplaceId(unit)},
				{fields.MIdName, data.GetMid(item)}
			};
		}
	}
}
