/// <summary>
/// Entry to the event shop, which sells for the event currency 828.
/// </summary>
public class EventShopManager
{
    private static EventShopManager _instance;

    private EventShopManager() { }

    public static EventShopManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EventShopManager();
            }
            return _instance;
        }
    }

    public void OpenWindow()
    {
        WindowManager.instance.AddWindowToQueue(WindowUtility.eventShopWindow, WindowPriority.Normal, null);
    }
}
