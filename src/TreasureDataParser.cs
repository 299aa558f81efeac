/*
 * Builds a TreasureData for every top-level resource key, with one Treasure per child key. Each
 * treasure gets its optional randomMaterial pairs and an item list assembled from four parallel
 * arrays. Unlike the type-based parsers, it filters nothing by type or enabled flag. Before
 * returning, it logs how many resources were built.
 */
using System;
using System.Collections.Generic;
using GameDataModel;
using LitJson;

public class TreasureDataParser
{
    private JsonData treasureJsonData;

    public TreasureDataParser(JsonData jsonData)
    {
        this.treasureJsonData = jsonData;
    }

    public TreasureDataCollection GetTreasureData()
    {
        TreasureDataCollection TDC = new TreasureDataCollection();
        TreasureJsonParserHelper PH = new TreasureJsonParserHelper(treasureJsonData);
        if (!PH.isDataValid(treasureJsonData))
            return null;

        foreach (string keyRes in treasureJsonData.Keys)
        {
            JsonData resData = treasureJsonData[keyRes];
            PH = new TreasureJsonParserHelper(resData);

            TreasureData TD = new TreasureData();

            // Resource keys stay strings, so no integer parsing is applied to them.
            TD.ID = (keyRes);
            TD.Treasures = new DictStr_Tr();

            foreach (string keyTreasure in treasureJsonData[keyRes].Keys)
            {
                Treasure Ttr = new Treasure();
                Ttr.RandomMaterial = new DictInt_Int();
                // Any failure while reading randomMaterial is caught and ignored, which keeps the
                // pairs added before the failure. The item reading below has no such guard.
                try
                {

                    if (treasureJsonData[keyRes][keyTreasure].Keys.Contains("randomMaterial") && treasureJsonData[keyRes][keyTreasure]["randomMaterial"] != null)
                    {
                        foreach (string keyRandMat in treasureJsonData[keyRes][keyTreasure]["randomMaterial"].Keys)
                        {
                            Ttr.RandomMaterial.Add(int.Parse(keyRandMat), int.Parse(treasureJsonData[keyRes][keyTreasure]["randomMaterial"][keyRandMat].ToString()));
                        }
                    }
                }
                catch
                {
                }
                Ttr.Items = new List<ItemData>();

                // The length of the item array drives the loop, and count, probability and try are
                // matched to it by index, so each needs at least that many elements. Example: item
                // [5, 7], count [1, 2], probability [50, 100] and try [1, 1] yield items
                // (5,1,50,1) and (7,2,100,1).
                for (int i = 0; i < treasureJsonData[keyRes][keyTreasure]["item"].Count; i++)
                {
                    ItemData I = new ItemData();
                    I.Id = int.Parse(treasureJsonData[keyRes][keyTreasure]["item"][i].ToString());
                    I.Count = int.Parse(treasureJsonData[keyRes][keyTreasure]["count"][i].ToString());
                    I.Probability = int.Parse(treasureJsonData[keyRes][keyTreasure]["probability"][i].ToString());
                    I.Try = int.Parse(treasureJsonData[keyRes][keyTreasure]["try"][i].ToString());

                    Ttr.Items.Add(I);
                }

                // Treasure names are the child keys, such as kick or remove, which the
                // TreasureData getters look up.
                TD.Treasures.Add(keyTreasure, Ttr);
            }

            TDC.Add(keyRes, TD);
        }

        UnityEngine.Debug.Log("\t\t\tTotal: " + TDC.Count + "\n");

        return TDC;
    }

}
