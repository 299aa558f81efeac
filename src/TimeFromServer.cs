/// <summary>
/// Start and end times received as ints from the server.
/// </summary>
public struct TimeFromServer
{
    public int startTime;
    public int endTime;
}
