namespace Networking.Data
{
	/// <summary>
	/// Item that a unit request is about; DefaultItemRequestData carries its material id.
	/// </summary>
	public interface IItemRequestData
	{
	}
}
