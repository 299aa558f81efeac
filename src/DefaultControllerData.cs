/*
 * Holds the controller and action names of a request and prints them as tab-separated name:value
 * pairs for logging.
 */
using Networking.Data;
using UnityEngine;

public class DefaultControllerData : IControllerData
{
	public string ControllerName { get; set; }

	public string ActionName { get; set; }

	public override string ToString()
	{
		var sb = new System.Text.StringBuilder();
		sb.Append("ControllerName:" + ControllerName);
		sb.Append("\tActionName:" + ActionName);
		return sb.ToString();
	}
}
