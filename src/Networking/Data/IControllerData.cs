namespace Networking.Data
{
	/// <summary>
	/// Controller and action names of a request ("ctr" and "act").
	/// </summary>
	public interface IControllerData
	{
		string ControllerName { get; set; }

		string ActionName { get; set; }
	}
}
