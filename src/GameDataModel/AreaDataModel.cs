/*
 * Builds a table of Area values keyed by sid, using the width and height from the "area" field of
 * each storage entry, and serves them by sid.
 */
using GameDataModel;
using System;
using UnityEngine;
using System.Linq;

namespace GameDataModel
{
    public class AreaDataModel : BaseModel
    {
        [SerializeField]
        private AreaDataCollection areaData;

        /// <summary>
        /// Returns null with a log only when no table exists. A sid without an entry gets a default
        /// Area, so a missing sid never yields null.
        /// </summary>
        public Area GetAreaBySid(int sid)
        {
            if (areaData == null)
            {
                Debug.LogError("No Area Data");
                return null;
            }

            if (!areaData.ContainsKey(sid))
                return new Area();

            return areaData[sid];
        }

        [ContextMenu("Test")]
        private void Test()
        {
            foreach (var item in areaData)
            {
                Debug.LogWarning("sid " + item.Key + " " + item.Value.x + "/" + item.Value.y);
            }
        }

        protected override void ParseData(LitJson.JsonData jsonData)
        {
            // The table is rebuilt from scratch on every parse.
            areaData = new AreaDataCollection();

            foreach (var key in jsonData["storage"].Keys)
            {
                var miniJasonData = jsonData["storage"][key];
                // Entries with no area key are skipped entirely. An area that is null or prints as
                // empty is stored as a default Area, with a warning.
                if (miniJasonData.Keys.Contains("area"))
                {
                    if (miniJasonData["area"] != null && miniJasonData["area"].ToString() != string.Empty)
                    {
                        // w and h are parsed from their string forms, so an area with w 2 and h 3
                        // becomes new Area(2, 3); a non-numeric value throws FormatException.
                        areaData.Add(int.Parse(key), new Area(int.Parse(miniJasonData["area"]["w"].ToString()), int.Parse(miniJasonData["area"]["h"].ToString())));
                    }
                    else
                    {
                        Debug.LogWarning("Check area in sid " + key);
                        areaData.Add(int.Parse(key), new Area());
                    }
                }
                else // Или нет этого объекта в JASON (Вероятно не будет сработать)
                    continue;
            }
        }
    }
}
