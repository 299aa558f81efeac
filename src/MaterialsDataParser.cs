/*
 * Builds a MaterialsDataCollection from the storage JSON object, keeping entries of type
 * "Material" or "Luckybag" that are not disabled, and copying their fields one by one through a
 * helper bound to each entry.
 */
using GameDataModel;
using UnityEngine;

public class MaterialsDataParser
{
    private LitJson.JsonData materialsJsonData;

    public MaterialsDataParser(LitJson.JsonData jsonData)
    {
        materialsJsonData = jsonData;
    }

    public MaterialsDataCollection GetMaterialsData()
    {
        MaterialsDataCollection materialsDataCollection = new MaterialsDataCollection();
        MaterialsJsonParserHelper helper = new MaterialsJsonParserHelper(materialsJsonData);

        // An invalid root returns null instead of an empty collection.
        if (!helper.isDataValid(materialsJsonData))
        {
            return null;
        }

        foreach (string key in materialsJsonData.Keys)
        {
            LitJson.JsonData value = materialsJsonData[key];
            helper = new MaterialsJsonParserHelper(value);

            bool isMaterial = (value["type"].ToString() == "Material");
            // Only an enabled value of "0" excludes an entry; any other value passes, whereas the
            // lamp and land parsers demand "1".
            bool nein = value["enabled"].ToString() == "0";
            bool isLuckyBag = (value["type"].ToString() == "Luckybag");
            // An entry is kept when it is not disabled and is either a Material or a Luckybag; a
            // disabled Luckybag is still dropped.
            if (nein || (!isLuckyBag && !isMaterial))
                continue;

            MaterialsData materialData = new MaterialsData();
            // Lucky bags also get their items list; for materials LuckyBagItems stays null.
            if (isLuckyBag)
                materialData.LuckyBagItems = helper.GetItems();

            materialData.ID = int.Parse(key);
            materialData.Market = helper.GetIntFromJson("market");
            materialData.Enabled = helper.GetIntFromJson("enabled");
            materialData.New = helper.GetIntFromJson("new");
            materialData.Visible = helper.GetIntFromJson("visible");
            materialData.Order = helper.GetIntFromJson("order");
            materialData.Preview = helper.GetStringFromJson("preview");
            materialData.Backview = helper.GetStringFromJson("backview");
            materialData.Title = helper.GetStringFromJson("title");
            materialData.Description = helper.GetStringFromJson("description");
            materialData.Price = helper.GetDictIntFromJson("price");
            materialData.Level = helper.GetIntFromJson("level");
            materialData.Cost = helper.GetIntFromJson("cost");
            materialData.Experience = helper.GetIntFromJson("experience");
            materialData.Mtype = helper.GetIntFromJson("mtype");
            materialData.Collection = helper.GetIntFromJson("collection");
            materialData.IsLog = helper.GetIntFromJson("islog");
            materialData.Free = helper.GetIntFromJson("free");
            // Type keeps the raw type string, so consumers can tell Material from Luckybag.
            materialData.Type = helper.GetStringFromJson("type");
            // SearchParameters is always a list, empty when the entry has no search block.
            materialData.SearchParameters = helper.GetSearchParameters();            

            materialsDataCollection.Add(int.Parse(key), materialData);
        }

        return materialsDataCollection;
    }
}
