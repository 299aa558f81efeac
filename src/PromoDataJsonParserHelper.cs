/*
 * Binds the shared JsonParserHelper lookups to one node of the actions JSON.
 */
using LitJson;

public class PromoDataJsonParserHelper : JsonParserHelper
{
    public PromoDataJsonParserHelper(JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }
}
