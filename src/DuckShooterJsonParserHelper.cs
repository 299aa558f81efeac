/*
 * Binds the shared JsonParserHelper lookups to one JsonData node for the minigame parsers.
 */
using LitJson;

public class DuckShooterJsonParserHelper : JsonParserHelper
{
    public DuckShooterJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
