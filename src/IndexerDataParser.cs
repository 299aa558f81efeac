/*
 * Builds the index from id to category over the whole storage section. One switch maps the type
 * string of each enabled entry to a GameDataType. Some listed types have no category and are left
 * out on purpose. Any type not listed is logged as an error and also left out, so the index holds
 * only the categories mapped below.
 */
using CustomLogger;
using GameDataModel;
using LitJson;

public class IndexerDataParser
{
    private JsonData indexerJsonData;

    public IndexerDataParser(JsonData jsonData)
    {
        indexerJsonData = jsonData;
    }

    public IndexerDataCollection GetIndexerData()
    {
        IndexerDataCollection tAllAnimalsData = new IndexerDataCollection();
        // The root is walked without an isDataValid check.
        foreach (string id in indexerJsonData.Keys)
        {

            JsonData itemData = indexerJsonData[id];
            // Disabled entries never reach the index, so GetSIDType gives default(GameDataType)
            // for them.
            bool isEnabled = itemData["enabled"].ToString() == "1";
            if (!isEnabled) continue;

            if (id == "925")
            {
                System.Console.WriteLine(0);
            }

            // Matching uses exact, case-sensitive strings, so "tree" would reach the default
            // branch and be logged.
            switch (itemData["type"].ToString())
            {
                
                // Each id must parse as an int; a non-numeric id throws and ends the whole index
                // build.
                case ("Animal"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Animal);
                    break;
                case ("Barter"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Barter);
                    break;
                case ("Box"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Box);
                    break;
                case ("Building"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Building);
                    break;
                case ("Collection"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Collection);
                    break;
                case ("Decor"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Decor);
                    break;
                // The "Tree" type maps to FoodPlants; this is the same type FoodPlantDataParser
                // keeps.
                case ("Tree"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.FoodPlants);
                    break;
                case ("Golden"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Golden);
                    break;
                // Luckybag and Material share one category.
                case ("Luckybag"):
                case ("Material"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Material);
                    break;
                case ("Resource"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Resource);
                    break;
                case ("Walkgolden"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Walkgolden);
                    break;
                case ("Hut"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Hut);
                    break;
                case ("Plant"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Plant);
                    break;
                case ("Field"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Field);
                    break;
                case ("Singledecor"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Singledecor);
                    break;
                case ("Caves"):
                    tAllAnimalsData.Add(int.Parse(id), GameDataType.Caves);
                    break;
                // These types are recognised but get no entry, so lookups of their ids behave like
                // lookups of unknown ids.
                case ("Invader"):
                case ("BFloors"):
                case ("Zones"):
                case ("Energy"):
                case ("Lands"):
                case ("Hfloors"):
                case ("MinigameMaterial"):
                case ("MinigameBirds"):
                case ("Zoner"):
                case ("Lamp"):
                case ("Personage"):
                case ("Techno"):
                case ("Wigwam"):
                case ("Coins"):
                case ("Guests"):
                case ("Reals"):
                case ("Tribute"):
                case ("Trades"):
                case ("Advertising"):
                case ("Builder"):
                case ("Changer"):
                case ("MinigameBonus"):
                    // Do nothing
                    break;
                // An unlisted type is logged with its id and skipped, and the build goes on with
                // the next entry.
                default:

                    DebugLogger.Error(this, $"{id} Not found category!!!{itemData["type"]}");
                    break;
            }
        }
        return tAllAnimalsData;
    }
}
