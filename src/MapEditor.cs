/*
 * Scene entry point for the editor. Awake creates the id-to-color table and attaches and
 * initializes a MapContainer. The class then offers reset, load and save over that container's
 * map. Loading rebuilds the grid from a MapSave and restores the model's transform, and saving
 * hands the grid and model to MapHelper.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapEditor : MonoBehaviour
{
    public int MapWidth;
    public int MapHeight;
    public GameObject cellPrefab;

    public Dictionary<int, Color> IDColor;

    public MapContainer mapCont { get; private set; }

    public GameObject MapObject;

    void Awake()
    {
        IDColor = new Dictionary<int, Color>();

        // Id 0 gets the prefab's own sprite color, so cleared cells look like freshly spawned
        // ones. Unity runs Awake before ChooseAction.Start adds the palette colors.
        IDColor.Add(0, cellPrefab.GetComponent<SpriteRenderer>().color);

        MapContainer mapCont = gameObject.AddComponent<MapContainer>();

        this.mapCont = mapCont;
        mapCont.selectedID = 0;

        mapCont.Initialize(IDColor, cellPrefab);
    }

    public void ResetMap()
    {
        for (int i = 0; i < mapCont.map.MapHeight; i++)
        {
            for (int j = 0; j < mapCont.map.MapWidth; j++)
            {
                // Cells are written one at a time through SetMapBlock, so each raises the set
                // event and is recoloured.
                mapCont.map.SetMapBlock(j, i, 0);
            }
        }
    }

    public void LoadMap(MapSave ms)
    {
        int w = ms.mapWidth,
            h = ms.mapHeight;
        MapWidth = w;
        MapHeight = h;

        // The current map is passed as mapOld, so the overlapping old values are copied in first
        // and then overwritten by the loop below.
        mapCont.CreateNewMap(w, h, mapCont.map);

        int cntElem = 0;

        for (int i = 0; i < h; i++)
        {
            for (int j = 0; j < w; j++)
            {
                // mapArray is read row-major, at index row * width + col. It must hold at least w
                // * h entries, which MapHelper.LoadMap supplies after reordering.
                int id = ms.mapArray[cntElem];
                mapCont.map.SetMapBlock(j, i, id);
                cntElem++;
            }
        }

        MapObject.transform.position = ms.objPosition;
        MapObject.transform.localScale = ms.objScale;
        MapObject.transform.eulerAngles = ms.objRotation;
    }

    public void SaveMap(string path)
    {
        MapHelper.Instance.SaveMap(path, mapCont.map.Grid, mapCont.map.MapWidth, mapCont.map.MapHeight, MapObject);
    }
}
