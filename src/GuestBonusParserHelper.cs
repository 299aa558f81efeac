/*
 * Points the shared JsonParserHelper lookups at one JSON node, given once in the constructor.
 */
using LitJson;

public class GuestBonusParserHelper : JsonParserHelper
{
    public GuestBonusParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
