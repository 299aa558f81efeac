using Networking.Managers;

namespace Networking.Builders
{
	/// <summary>
	/// Called once a request has its answer in RequestData.RequestResult.
	/// </summary>
	public delegate void RequestComplete(RequestData requestData);
}
