/*
 * Sends one web request and reports its outcome under a fixed id. StartWebRequest adds the
 * controller and action names to the request fields and starts the post through WebRequestPost. It
 * then hands the returned result to a CoroWaiting component on a new GameObject, which polls it.
 * When CoroWaiting fires, the result is wrapped with the id in CoroHandlerResultData and raised
 * through CoroEventComplete, which RequestManager matches to its pending entry.
 */
using System.Collections;
using System.Collections.Generic;
using Networking.Data;
using Networking.Handlers;
using UnityEngine;

public class DefaultCoroRequestHandler : ICoroRequestHandler
{
	private readonly string _id;

	public DefaultCoroRequestHandler(string id)
	{
		_id = id;
	}

	public delegate void DefaultCoroRequestHandlerComplete(CoroHandlerResultData result);

	public event DefaultCoroRequestHandlerComplete CoroEventComplete;

	public void StartWebRequest(Dictionary<string, string> actionDic, IControllerData controllerData)
	{
		// The caller's dictionary is changed in place, and Dictionary.Add throws if it already
		// holds the action or controller key.
		var requestData = actionDic;
		// Any other IControllerData, or null, only logs a warning and sends nothing.
		var defControllerData = controllerData as DefaultControllerData;
		if(defControllerData is not null)
		{
			requestData.Add(Networking.Managers.ServerFieldsManager.Instance.ActionName, defControllerData.ActionName);
			requestData.Add(Networking.Managers.ServerFieldsManager.Instance.ControllerName, defControllerData.ControllerName);

			var res = WebRequestPost.StartSocketWebRequest(requestData, WebRequestPost.RouteType.Default, null);
			var startCoroWaitingObj = new GameObject();
			var startCoroWaiting= startCoroWaitingObj.AddComponent<CoroWaiting>();
			IEnumerator enumerator =  startCoroWaiting.TrySentDataWebRequestCoro(res);
			startCoroWaiting.StartCoroutine(enumerator);
			startCoroWaiting.CoroEventComplete += CoroWaitingOnCoroEventComplete;
		}
		else
		{
			Debug.LogWarning("controllerData is not DefaultControllerData");
		}
	}

	private void CoroWaitingOnCoroEventComplete(WebRequestResult result)
	{
		Debug.Log("CoroWaitingOnCoroEventComplete result:" + result);
		var eventData = new CoroHandlerResultData
		{
			Id = _id,
			Result = result
		};
		OnCoroEventComplete(eventData);
	}
	
	protected virtual void OnCoroEventComplete(CoroHandlerResultData result)
	{
		var handler = CoroEventComplete;
		handler?.Invoke(result);
	}
}

public class CoroHandlerResultData
{
	public string Id { get; set; }

	public WebRequestResult Result { get; set; }
}
