/*
 * Tracks pending requests by id and routes each completion back to its callback. StartRequest
 * records the callback under the next value of a static counter, passes that same id to a
 * DefaultCoroRequestHandler and subscribes to it. On completion the entry is found by id, given
 * the web result, passed to its callback and then removed from the list.
 */
using System.Collections.Generic;
using System.Linq;
using Networking.Builders;

namespace Networking.Managers
{
	public class RequestManager
	{
		#region Singleton

		private static readonly RequestManager instance = new RequestManager();

		private RequestManager() { }

		public static RequestManager Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion
		
		#region Dynamic

		private List<RequestData> RequestList { get; set; }
		/// <summary>
		/// Static and only ever incremented, so ids run 1, 2, 3 and are not reused after entries
		/// are removed.
		/// </summary>
		private static int CurId { get; set; } = 0;
		
		#endregion

		#region Private logic

		private void AddRequestToList(RequestComplete callback)
		{
			CurId++;
			if(RequestList is null)
			{
				RequestList = new List<RequestData>();
			}
			
			var reqData = new RequestData 
			{
				Id = CurId.ToString(),
				RequestResult = null,
				Callback = callback
			};
			RequestList.Add(reqData);
		}

		private void DeleteRequestFromList(RequestData requestData)
		{
			if(RequestList is not null && RequestList.Contains(requestData))
			{
				RequestList.Remove(requestData);
			}
			else
			{
				UnityEngine.Debug.LogWarning($"Missing requestData with Id:{requestData.Id}");
			}
		}

		private RequestData GetRequestDataFromList(string id)
		{
			return RequestList.FirstOrDefault(request => request.Id == id);
		}
		
		#endregion

		#region Request

		public void StartRequest(Dictionary<string, string> actionDic, Data.IControllerData contrData, RequestComplete callback)
		{
			AddRequestToList(callback);
			// Relies on AddRequestToList having just incremented CurId, so the handler's id
			// matches the new entry.
			var coroHandler = new DefaultCoroRequestHandler(CurId.ToString());
			coroHandler.StartWebRequest(actionDic, contrData);
			coroHandler.CoroEventComplete += CoroRequestHandlerOnCoroEventComplete;
		}

		private void CoroRequestHandlerOnCoroEventComplete(CoroHandlerResultData result)
		{
			var requestData = GetRequestDataFromList(result.Id);
			requestData.RequestResult = result.Result;
			// The callback receives the whole entry, with RequestResult now set, before the entry
			// leaves the list.
			requestData.Callback(requestData);
			DeleteRequestFromList(requestData);
		}
		#endregion
	}

	public class RequestData
	{
		public string Id { get; set; }

		public WebRequestResult RequestResult { get; set; }

		public RequestComplete Callback { get; set; }
	}
}
