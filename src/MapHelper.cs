/*
 * A lazily created singleton that converts between JSON files and MapSave data. SaveMap flattens
 * the grid column-major and writes it with Newtonsoft.Json. LoadMap parses the file with LitJson
 * and reorders mapArray to row-major, which MapEditor.LoadMap then reads as row * width + col.
 */
using UnityEngine;
using Newtonsoft.Json;
using LitJson;
using System.IO;

public class MapHelper
{
    static MapHelper _instance = null;
    public static MapHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MapHelper();
            }
            return _instance;
        }
    }

    private MapHelper()
    {
    }

    public MapSave LoadMap(string path)
    {

        StreamReader sr = new StreamReader(path);
        string json = string.Empty;

        while (!sr.EndOfStream)
        {
            // Lines are joined without separators, which JSON accepts because line breaks there
            // are only whitespace between tokens.
            json += sr.ReadLine();
        }
        sr.Close();

        JsonData data = JsonMapper.ToObject(json);

        MapSave ms = new MapSave();

        ms.mapWidth = int.Parse(data["mapWidth"].ToString());
        ms.mapHeight = int.Parse(data["mapHeight"].ToString());

        int[] mapArr = JsonMapper.ToObject<int[]>(data["mapArray"].ToJson());

        int[] rev = new int[mapArr.Length];

        for (int i = 0; i < ms.mapHeight; i++)
        {
            for (int j = 0; j < ms.mapWidth; j++)
            {
                // This turns the stored column-major order into row-major. For width 3 and height
                // 2, row 0, column 1 comes from stored index 2 and goes to index 1.
                rev[i * ms.mapWidth + j] = mapArr[j * ms.mapHeight + i];
            }
        }

        ms.mapArray = rev;

        ms.modelName = data["modelName"].ToString();

        ms.objPosition = parseVector3(data["objPosition"]);
        ms.objRotation = parseVector3(data["objRotation"]);
        ms.objScale = parseVector3(data["objScale"]);

        return ms;
    }

    public void SaveMap(string path,int[,] mapGrid,int mapWidth,int mapHeight,GameObject mapModel)
    {
        MapSave ms = new MapSave();

        ms.mapWidth = mapWidth;
        ms.mapHeight = mapHeight;
        ms.modelName = mapModel.name;
        ms.objPosition = mapModel.transform.position;
        ms.objScale = mapModel.transform.localScale;
        ms.objRotation = mapModel.transform.eulerAngles;
        ms.mapArray = new int[mapHeight*mapWidth];

        for (int i = 0; i < mapHeight; i++)
        {
            for (int j = 0; j < mapWidth; j++)
            {
                // Cell (row i, column j) is stored at j * height + i, the order that LoadMap
                // undoes.
                ms.mapArray[j * mapHeight + i] = mapGrid[i, j];
            }
        }

        // MapSave's property names become the JSON keys that LoadMap reads back.
        string json = JsonConvert.SerializeObject(ms);

        try
        {

            using (FileStream fs = File.Open(path, FileMode.Create))
            {
                StreamWriter sw = new StreamWriter(fs);

                sw.Write(json);
                sw.Close();
            }
        }
        catch (System.Exception ex)
        {
            // Write failures are only logged, so the caller is not told that the save failed.
            Debug.LogError("MapHelper.SaveMap: " + ex.Message);
        }
    }

    private Vector3 parseVector3(JsonData data)
    {
        // Expects an object with x, y and z members. float.Parse uses the current culture's number
        // format.
        return new Vector3
        {
            x = float.Parse(data["x"].ToString()),
            y = float.Parse(data["y"].ToString()),
            z = float.Parse(data["z"].ToString())
        };
    }
}
