/*
 * Binds the shared JsonParserHelper lookups to one node of the plant storage JSON.
 */
using LitJson;

public class PlantJsonParserHelper : JsonParserHelper
{
    public PlantJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
