/*
 * Converts a unit list stored as a JSON text resource into an id-keyed dictionary placed in island
 * coordinates, and logs the result. Start checks every half second until an Island component is
 * present, then runs the conversion. The conversion can also be run from the component's context
 * menu. Units outside the island grid are dropped.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class FlashUnitsReader : MonoBehaviour
{
    private Island thisIsland;
    private JsonData storage;

    IEnumerator Start()
    {
        while (!GetComponent<Island>())
        {
            yield return new WaitForSeconds(.5f);
            Debug.Log("Try get territory");
        }
        ConvertUnitsFromFlash();

    }

    [ContextMenu("Execute")]
    void ConvertUnitsFromFlash()
    {
        // The resource path is "ToConvert/" plus the game object's name. If no such asset exists,
        // Resources.Load returns null and reading its bytes throws.
        var textAsset = (TextAsset) Resources.Load("ToConvert/" + this.name, typeof(TextAsset));
        var memoryStream = new MemoryStream(textAsset.bytes);
        var sr = new StreamReader(memoryStream);
        var sRead = sr.ReadToEnd();
        
        
        sr.Close();
        thisIsland = GetComponent<Island>();

        var localX = thisIsland.x;
        var localY = thisIsland.y;
        thisIsland.x = localX;
        thisIsland.y = localY;
        
        var settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Error = (o, e) =>
            {
                // Logs the inner exception's message when there is one, otherwise the error's own
                // message. Setting Handled lets deserialization go on past the failing member
                // instead of aborting.
                Debug.Log("Deserialize error: " + (e.ErrorContext.Error.InnerException ?? e.ErrorContext.Error).Message);
                Debug.Log("Member: " + e.ErrorContext.Member.ToString());
                Debug.Log("object: " + e.ErrorContext.OriginalObject.ToString());
                e.ErrorContext.Handled = true;
            }

            
        }; 
        var units = JsonConvert.DeserializeObject<UnitData[]>(sRead, settings);
        
        int id = 0;
        var resultData = new Dictionary<string, UnitData>();
        foreach (var unit in units)
        {
            // Keeps x from 0 to cells and z from 0 to rows, both ends inclusive. With cells 10, x
            // = 10 is kept and x = 11 is skipped.
            if (unit.x < 0 || unit.z < 0 || unit.x>thisIsland.cells || (unit.z>thisIsland.rows)) continue;


            // Moves local positions into island space, with the island's y added to the unit's z.
            // Island x 20 plus unit x 3 gives 23.
            unit.x += thisIsland.x;
            unit.z += thisIsland.y;
            // Ids count kept units only, so skipped units leave no gaps. The dictionary key is the
            // same id as a string.
            unit.id = id;
            unit.formulaId = new List<string>();
            
            resultData.Add(id.ToString(), unit);
            id++;
        }


        // The result is serialized with LitJson and only logged, not saved.
        var exportJson = JsonMapper.ToJson(resultData);
        Debug.Log(exportJson);
        
        
    }
    
    
}
