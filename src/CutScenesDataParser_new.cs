/*
 * Turns a JSON object of cut scenes, keyed by numeric ID strings, into a collection of
 * CutScenesData_new, giving each entry its own helper whose parseActions result becomes that
 * scene's merged parameter list.
 */
using GameDataModel;
using LitJson;
using UnityEngine;

public class CutScenesDataParser_new
{
    JsonData cutSceneJsonData;

    public CutScenesDataParser_new(JsonData jsonData)
    {
        cutSceneJsonData = jsonData;
    }

    public CutScenesDataCollection_new GetCutScenesData()
    {
        CutScenesDataCollection_new cutScenesDataCollection = new CutScenesDataCollection_new();
        CutScenesJsonParserHelper_new jsonParserHelper = new CutScenesJsonParserHelper_new(cutSceneJsonData);

        // Validation covers the whole root object at once, and a failure returns null rather than
        // an empty collection.
        if (!jsonParserHelper.isDataValid(cutSceneJsonData))
            return null;

        foreach (string cutScenesDataID in cutSceneJsonData.Keys)
        {
            JsonData cutSceneData = cutSceneJsonData[cutScenesDataID];
            jsonParserHelper = new CutScenesJsonParserHelper_new(cutSceneData);

            CutScenesData_new CutSceneData = new CutScenesData_new();
            // int.Parse throws on a key that isn't a whole number, such as "12a", which ends the
            // whole parse.
            CutSceneData.ID = int.Parse(cutScenesDataID);

            CutSceneData.parameters = jsonParserHelper.parseActions(CutSceneData);

            cutScenesDataCollection.Add(int.Parse(cutScenesDataID), CutSceneData);
        }
        return cutScenesDataCollection;
    }
}
