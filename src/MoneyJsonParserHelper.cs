/*
 * Binds the shared JsonParserHelper lookups to one node of the money JSON.
 */
using LitJson;

public class MoneyJsonParserHelper : JsonParserHelper
{
    public MoneyJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
