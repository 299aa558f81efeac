using LitJson;

/// <summary>
/// Finds on which of the player's other islands a unit stands, reading their saved worlds.
/// </summary>
public class TerritoryManager
{
    private static TerritoryManager _instance;

    private TerritoryManager()
    {
    }

    public static TerritoryManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TerritoryManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Name of the first other island holding a unit of this sid, or null when none does.
    /// </summary>
    public string TerritoryOfMat(string sid)
    {
        foreach (string world in WorldManager.instance.ALL_MY_WORLDS)
        {
            if (world == WorldManager.instance.currentWorldName)
                continue;

            JsonData units = SceneGameData.instance.GetUnitsDataFromWorldFile(world);
            if (units == null || !units.IsObject)
                continue;

            foreach (string id in units.Keys)
            {
                JsonData unit = units[id];
                if (unit != null && unit.IsObject && unit.Keys.Contains("sid") && unit["sid"].ToString() == sid)
                    return world;
            }
        }

        return null;
    }
}
