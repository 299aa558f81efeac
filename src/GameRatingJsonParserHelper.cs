/*
 * Points the shared JsonParserHelper lookups at one JSON node, given once in the constructor.
 */
using LitJson;

public class GameRatingJsonParserHelper : JsonParserHelper
{
    public GameRatingJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
