/*
 * Binds the JsonParserHelper lookups to the single barter JSON node given at construction.
 */
using LitJson;

public class BarterJsonParserHelper : JsonParserHelper
{
    public BarterJsonParserHelper(JsonData dataToSearch) : base()
    {
        this.dataToSearch = dataToSearch;
    }
}
