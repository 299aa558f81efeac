/*
 * Stores building JSON in the inherited dataToSearch field for searching.
 */
using LitJson;

public class BuildingJsonParserHelper : JsonParserHelper
{
    public BuildingJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
