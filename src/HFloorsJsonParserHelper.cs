/*
 * Points the shared JsonParserHelper lookups at one JSON node, given once in the constructor.
 */
using LitJson;

public class HFloorsJsonParserHelper : JsonParserHelper
{
    public HFloorsJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
