/*
 * Carries the MId value that RequestDataManager.GetMid reads for a request.
 */
using Networking.Data;

public class DefaultItemRequestData : IItemRequestData
{
    public string MId { get; set; }
}
