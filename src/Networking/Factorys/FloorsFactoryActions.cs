using Networking.Actions;
using Networking.Data;

namespace Networking.Factorys
{
	/// <summary>
	/// Actions of the "Floors" controller. Every one of them is about a floor unit and an item, so
	/// they share one request form.
	/// </summary>
	public class FloorsFactoryActions : IFactoryAction
	{
		public IAction GetAction(IControllerData controllerData)
		{
			return new UnitAction();
		}
	}
}
