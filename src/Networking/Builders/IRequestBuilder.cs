using Networking.Data;

namespace Networking.Builders
{
	/// <summary>
	/// Builds the request of a unit action and sends it.
	/// </summary>
	public interface IRequestBuilder
	{
		void CreateRequest(string controllerName, string actionName, Unit unit, IItemRequestData item, RequestComplete callback);
	}
}
