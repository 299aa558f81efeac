/*
 * Binds the JsonParserHelper lookups to the single animal JSON node passed to the constructor.
 */
using LitJson;

public class AnimalJsonParserHelper : JsonParserHelper
{
    public AnimalJsonParserHelper(JsonData dataToSearch) : base()
    {
        this.dataToSearch = dataToSearch;
    }
}
