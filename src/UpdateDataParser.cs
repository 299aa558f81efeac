/*
 * Reads two parts of one JSON object. The updates node becomes UpdateData keyed by update ID. The
 * updatelist node maps each platform name to update IDs with integer times. A platform's current
 * update is the one with the largest time, found by one scan for the maximum and a second scan for
 * the key that holds it.
 */
using GameDataModel;
using LitJson;

/// <summary>
/// Update changes game data model which contains update info like title, pic and so on
/// </summary>
public class UpdateDataParser
{
    private JsonData updateJsonData;

    public UpdateDataParser(JsonData jsonData)
    {
        updateJsonData = jsonData;
    }

    public UpdateDataCollection GetUpdateData()
    {
        UpdateDataCollection UDC = new UpdateDataCollection();
        // If validation of the updates node fails, null is returned before any entry is read.
        UpdateJsonParserHelper PH = new UpdateJsonParserHelper(updateJsonData["updates"]);
        if (!PH.isDataValid(updateJsonData["updates"]))
            return null;

        foreach (string keyQ in updateJsonData["updates"].Keys)
        {
            JsonData updateData = updateJsonData["updates"][keyQ];
            PH = new UpdateJsonParserHelper(updateData);

            UpdateData UD = new UpdateData();
            UD.ID = keyQ;
            UD.Description = PH.GetStringFromJson("description");
            UD.Items = PH.GetDictIntFromJson("items");
            UD.Order = PH.GetIntFromJson("order");
            UD.Parent = PH.GetStringFromJson("parent");  
            UD.Pos = PH.GetStringFromJson("pos");         
            UD.Preview = PH.GetStringFromJson("preview");
            UD.Quest = PH.GetIntFromJson("quests");
            UD.Title = PH.GetStringFromJson("title");
            // Platform names come from the keys of the entry's social object.
            UD.Social = PH.GetSocial();
            
            UDC.Add(keyQ, UD);
        }
        return UDC;
    }
    /// <summary>
    /// The maximum starts at 0, so an empty list, or one with no positive times, yields 0. Example:
    /// {a:100, b:250} gives 250.
    /// </summary>
    public int GetCurrentUpdateTime(string social)
    {
        int time = 0;
        JsonData updateList = updateJsonData["updatelist"][social];
        foreach (string keyQ in updateList.Keys)
        { 		
            if (int.Parse(updateList[keyQ].ToString()) > time)
            {
                time = int.Parse(updateList[keyQ].ToString());
            }
        }
        return time;
    }
    public string GetCurrentUpdateID(string social)
    {
        // Fallback returned when no key's time equals the maximum, as with an empty list or one
        // holding only negative times.
        string ID = "u587cb5d3b5673";
        int time = 0;
        JsonData updateList = updateJsonData["updatelist"][social];
        foreach (string keyQ in updateList.Keys)
        {
            if (int.Parse(updateList[keyQ].ToString()) > time)
            {
                time = int.Parse(updateList[keyQ].ToString());
            }
        }
        // When several keys share the maximum, the last one in key order wins: {a:250, b:250}
        // gives b. If every time is 0, the last key is chosen.
        foreach (string keyQ in updateList.Keys)
        {
            if(int.Parse(updateList[keyQ].ToString()) == time)
            {
                ID = keyQ;
            }
        }
        return ID;
    } 
}
