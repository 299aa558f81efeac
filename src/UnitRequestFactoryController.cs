/*
 * Maps a controller name to its action factory; only Floors is known, and any other name logs a
 * warning and returns null.
 */
using Networking.Factorys;
using UnityEngine;

public class UnitRequestFactoryController : IFactoryController
{
	public IFactoryAction CreateController(string controllerName)
	{
		if(controllerName == "Floors")
		{
			return new FloorsFactoryActions();
		}
		
		Debug.LogWarning( "Missing Controller Implementaion with:" + controllerName);
		return null;
	}
}
