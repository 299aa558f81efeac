/*
 * Turns the "actions" JSON object into an array of ActionData, one per entry whose "enabled" text
 * is "1", sorted by action key as strings. The helper is rebound to each action so the Get calls
 * read its fields, then rebound to its "unlock" object for the quest, level and level cap. Returns
 * null if the helper rejects the root and an empty array if nothing is enabled.
 */
using System.Linq;
using GameDataModel;
using LitJson;

public class PromoDataJsonParser
{
    private JsonData actionsJsonData;

    public PromoDataJsonParser(JsonData jsonData)
    {
        actionsJsonData = jsonData;
    }

    public ActionData[] GetActionsData()
    {
        ActionData[] actionsData = new ActionData[0];

        PromoDataJsonParserHelper helper = new PromoDataJsonParserHelper(actionsJsonData);

        if (!helper.isDataValid(actionsJsonData))
            return null;

        foreach (var qId in actionsJsonData.Keys)
        {
            var data = actionsJsonData[qId];
            helper = new PromoDataJsonParserHelper(data);
            bool active = data["enabled"].ToString() == "1" ? true : false;
            
            if (!active)
                continue;

            ActionData actionData = new ActionData();
            actionData.ID = qId;
            actionData.order = helper.GetIntFromJson("order");
            actionData.startTime = helper.GetIntFromJson("time");
            // Read as unsigned to match the uint duration field.
            actionData.duration = helper.GetUIntFromJson("duration");
            // Only 1 allows multiple purchases; any other value, including 0, gives false.
            actionData.multipleBuy = helper.GetIntFromJson("more") == 1 ? true : false;
            actionData.picture = helper.GetStringFromJson("picture");
            actionData.items = helper.GetDictIntFromJson("items");
            actionData.extra = helper.GetDictIntFromJson("extra");
            actionData.socialPlatformPrice = helper.GetDictString_IntFromJson("price");
            actionData.itemsOrder = helper.GetDictIntFromJson("iorder");

            // Maps the numeric "type" codes 0, 1, 2 and 6; any other code leaves type at its
            // default enum value.
            switch (helper.GetIntFromJson("type"))
            {
                case 0:
                    actionData.type = ActionType.Promo;
                    break;
                case 1:
                    actionData.type = ActionType.Unique;
                    break;
                case 2:
                    actionData.type = ActionType.Premium;
                    break;
                case 6:
                    actionData.type = ActionType.Cross;
                    break;
            }
            
            actionData.Reference = helper.GetStringFromJson("reference");
            // SaleIco is read from "preview" and Title from "text1".
            actionData.SaleIco = helper.GetStringFromJson("preview");
            actionData.Title = helper.GetStringFromJson("text1");
            actionData.Image = helper.GetStringFromJson("image");
            actionData.BackGround = helper.GetStringFromJson("bg");

            helper = new PromoDataJsonParserHelper(data["unlock"]);
            actionData.unlockQuest = helper.GetIntFromJson("quest");
            actionData.unlockLevel = helper.GetIntFromJson("level");
            actionData.levelTo = helper.GetIntFromJson("lto");
  
            // The array grows by one slot per kept action, copying the array each time, before the
            // final sort.
            System.Array.Resize(ref actionsData, actionsData.Length + 1);
            actionsData[actionsData.Length - 1] = actionData;
        }

        // String order puts "10" before "2".
        actionsData = actionsData.OrderBy(i => i.ID).ToArray();
        return actionsData;
    }
}
