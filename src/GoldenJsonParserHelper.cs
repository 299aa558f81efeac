/*
 * Points the shared JsonParserHelper lookups at one JSON node, given once in the constructor.
 */
using LitJson;

public class GoldenJsonParserHelper : JsonParserHelper
{
    public GoldenJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
