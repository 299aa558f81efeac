/*
 * Connection states of a game service, from Default through ConnectionBlocked.
 */
namespace Core.GameServices
{
    public enum ConnectionState
    {
        Default,
        NeedConnect,
        Connected,
        Disconnected,
        ConnectionBlocked
    }
}
