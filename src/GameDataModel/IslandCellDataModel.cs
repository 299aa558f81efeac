/*
 * Reads a map's width, height and flat cell array from JSON into two integer fields and a list of
 * cells times rows values, which GetIslandCells hands out as the same list instance.
 */
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

namespace GameDataModel
{
    public class IslandCellDataModel : BaseModel
    {
        // width se koristi za cell i heigh za row
        public int cells;
        public int rows;

        public List<int> islandCells;



        public List<int> GetIslandCells()
        {
            return islandCells;
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            cells = int.Parse(jsonData["mapWidth"].ToString());
            rows = int.Parse(jsonData["mapHeight"].ToString());

            LitJson.JsonData cellArray = jsonData["mapArray"];

            islandCells = new List<int>();

            // A single running index walks mapArray in stored order, so for width 3 and height 2
            // the six values land at list positions 0 to 5 unchanged, whatever order the nested
            // loops run in.
            int index = 0;

            for (int i = 0; i < cells; i++)
            {
                for (int j = 0; j < rows; j++)
                {
                    islandCells.Add(int.Parse(cellArray[index].ToString()));
                    index++;
                }
            }
        }
    }
}
