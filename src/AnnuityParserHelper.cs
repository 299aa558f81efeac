/*
 * Binds the JsonParserHelper lookups to the single annuity JSON node given at construction.
 */
using GameDataModel;
using LitJson;

public class AnnuityParserHelper : JsonParserHelper
{

    public AnnuityParserHelper(JsonData dataToSearch) : base()
    {
        this.dataToSearch = dataToSearch;
    }
}
