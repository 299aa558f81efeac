/*
 * Binds the JsonParserHelper lookups to the single bank item JSON node given at construction.
 */
using LitJson;

public class BankItemJsonParserHelper : JsonParserHelper
{
    public BankItemJsonParserHelper(JsonData dataToSearch) : base()
    {
        this.dataToSearch = dataToSearch;
    }
}
