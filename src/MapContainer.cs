/*
 * Builds and owns the editor grid. It spawns one CellEdit per map cell, routes their clicks
 * through the selected brush into the Map, and recolours cells from the Map's set events using the
 * shared id-to-color table. Initialize must run first to supply the table and the prefab.
 * CreateNewMap then replaces the map and every cell object, optionally copying values from an
 * older map.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MapContainer : MonoBehaviour {
    public GameObject cellPrefab { get; protected set; }
    public Map map { get; protected set; }
    public CellEdit [,] Cells { get; protected set; }

    public int selectedID = 0;
    public Brush selectedBrush;

    private Dictionary<int, Color> idColor;

	public void Initialize(Dictionary<int,Color> idColor, GameObject cell)
	{
	    this.idColor = idColor;
        cellPrefab = cell;
        map = new Map();

        map.MapBlockSetEvent += mapIdSetHandler;

        // At radius 1 the brush paints only the clicked cell, because RadiusBrush returns before
        // spreading when Radius is below 2.
        selectedBrush = new RadiusBrush(1);
	}
    
    public void CreateNewMap(int width,int height,Map mapOld = null)
    {
        CellEdit[] childs = transform.GetComponentsInChildren<CellEdit>();

        if (childs != null)
        {
            for (int i = 0; i < childs.Length; i++)
            {
                // Unity's Destroy is deferred to the end of the frame, so the old cells still
                // exist while the new ones are created.
                Destroy(childs[i].gameObject);
            }
        }

        // A new map of the given size; mapOld's values are replayed into it below.
        map = new Map();
        // The handler is attached before any value is written, so every later SetMapBlock,
        // including the copy from mapOld, recolours the matching cell.
        map.MapBlockSetEvent += mapIdSetHandler;
        map.CreateMap(width, height);
        Cells = new CellEdit[map.MapHeight, map.MapWidth];

        Vector2 pos = Vector2.zero;

        int rowcnt = 0;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                GameObject go = Instantiate(cellPrefab, pos, Quaternion.identity);

                CellEdit ce = go.GetComponent<CellEdit>();

                ce.Initialize(i, j);
                ce.transform.parent = transform;

                // Cells within a column step by (-22, -12), and column i starts at (22i, -12i).
                // This lays out a diagonal lattice; for example, column 1, row 2 lands at (-22,
                // -36).
                pos += new Vector2(-22, -12);

                // The lambda reads map and selectedID through this at click time, so it uses
                // whatever map and selection are current. A left click paints selectedID and a
                // right click paints 0.
                ce.CellClickedEvent += (object o, CellClickEventArgs e) =>
                {
                    if (e.button == 0)
                    {
                        selectedBrush.putMarker(map, e.Col, e.Row, selectedID);
                    }
                    else if (e.button == 1)
                    {
                        selectedBrush.putMarker(map, e.Col, e.Row, 0);
                    }
                };

                // Cells is indexed [row, col] like Map.Grid, which lets the set handler use e.Row
                // and e.Col directly.
                Cells[j, i] = ce;
            }

            rowcnt++;
            pos = new Vector2(22 * rowcnt, -12 * rowcnt);
        }
        if (mapOld != null)
        {
            // Only the overlap is copied. For example, copying a 3-wide, 2-high old map into a 5
            // by 4 map breaks each row at column 3. Row 2 makes mapOld.Grid throw, the catch turns
            // that into a break, and the check after the row then ends the loop.
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    try
                    {
                        if(j<mapOld.MapWidth)
                            map.SetMapBlock(j, i, mapOld.Grid[i, j]);
                        else
                        {
                            break;
                        }
                    }
                    catch
                    {
                        break;
                    }
                }
                if (i >= mapOld.MapHeight)
                    break;
            }
        }
    }

    private void mapIdSetHandler(object obj, SetMapBlockEventArgs e)
    {
        try
        {
            // Ids without a registered color are drawn half-transparent black. An exception, such
            // as one thrown while Cells is still null, is logged and not rethrown.
            if (idColor.ContainsKey(e.ID))
            {
                Cells[e.Row, e.Col].color = idColor[e.ID];
            }
            else
            {
                Cells[e.Row, e.Col].color = new Color(0, 0, 0, 0.5f);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("MapContainer.mapIdSetHandler: " + ex.Message);
        }
    }
}
