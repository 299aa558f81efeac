/*
 * Points the shared JsonParserHelper lookups at one JSON node, given once in the constructor.
 */
using LitJson;

public class FoodPlantJsonParserHelper : JsonParserHelper
{
    public FoodPlantJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
