using System.Collections.Generic;
using Networking.Data;

namespace Networking.Handlers
{
	/// <summary>
	/// Sends one request and waits for its answer.
	/// </summary>
	public interface ICoroRequestHandler
	{
		void StartWebRequest(Dictionary<string, string> actionDic, IControllerData controllerData);
	}
}
