using System.Collections.Generic;
using Networking.Data;

namespace Networking.Actions
{
	/// <summary>
	/// Builds the request fields of one action; the controller and action names are added when it
	/// is sent.
	/// </summary>
	public interface IAction
	{
		Dictionary<string, string> Request(IControllerData controllerData, IItemRequestData item, Unit unit);
	}
}
