/*
 * Binds the JsonParserHelper lookups to the single achievements JSON node given at construction.
 */
using GameDataModel;
using LitJson;

public class AchievementsJsonParserHelper : JsonParserHelper
{

    public AchievementsJsonParserHelper(JsonData dataToSearch) : base()
    {
        this.dataToSearch = dataToSearch;
    }
}
