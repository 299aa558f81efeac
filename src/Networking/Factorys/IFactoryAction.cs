using Networking.Actions;
using Networking.Data;

namespace Networking.Factorys
{
	/// <summary>
	/// Gives the action of one controller that builds the request for the named action.
	/// </summary>
	public interface IFactoryAction
	{
		IAction GetAction(IControllerData controllerData);
	}
}
