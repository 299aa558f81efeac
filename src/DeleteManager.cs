using GameDataModel;

/// <summary>
/// Decides which saved units are dropped when a world is read: those whose sid the game data no
/// longer knows, since nothing could be built for them.
/// </summary>
public class DeleteManager
{
    private static DeleteManager _instance;

    private DeleteManager()
    {
    }

    public static DeleteManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DeleteManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// True when the unit must be dropped.
    /// </summary>
    public bool CheckUnit(int sid)
    {
        StorageDataModel storage = GameData.GetModel<StorageDataModel>();
        return storage != null && !storage.Contains(sid);
    }
}
