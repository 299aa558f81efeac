/*
 * Binds the shared JsonParserHelper lookups to one node for the prestige parser.
 */
using LitJson;

public class PrestigeParserHelper : JsonParserHelper
{
	public PrestigeParserHelper(JsonData dataToSearch)
		{
			this.dataToSearch = dataToSearch;
		}
}
