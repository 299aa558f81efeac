/*
 * Holds a height-by-width integer grid indexed [row, col] and tells listeners when it changes.
 * SetMapBlock writes one cell and raises MapBlockSetEvent. ClearMapWith resets every cell and
 * raises ClearMapWithEvent once. CreateMap must run first, because Grid and both dimensions stay
 * unset until then.
 */
using UnityEngine;
using System;

public class Map
{
    private int _defID = 0;
    public int mapDefaultID
    {
        get
        {
            return _defID;
        }
        set
        {
            _defID = value;
        }
    }

    public int[,] Grid { get; protected set; }
    public int MapWidth { get; protected set; }
    public int MapHeight { get; protected set; }

    public event EventHandler<SetMapBlockEventArgs> MapBlockSetEvent;
    public event EventHandler<ClearMapWithEventArgs> ClearMapWithEvent;

    public int [,] CreateMap(int width, int height)
    {
        MapWidth = width;
        MapHeight = height;
        // The first index is the row and the second is the column, so callers pass (col, row) but
        // the grid is read as Grid[row, col].
        Grid = new int[height, width];

        for (int h = 0; h < height; h++)
        {
            for (int w = 0; w < width; w++)
            {
                Grid[h, w] = mapDefaultID;
            }
        }
        return Grid;
    }

    public void SetMapBlock(int col, int row, int id)
    {
        // A col or row outside the grid throws IndexOutOfRangeException here, before any event is
        // raised.
        Grid[row, col] = id;
        EventHandler<SetMapBlockEventArgs> eh = MapBlockSetEvent;

        if (eh != null)
        {
            eh(this,new SetMapBlockEventArgs {Grid = Grid, ID = id, Row = row, Col = col });
        }
    }

    public void ClearMapWith(int id)
    {
        for (int h = 0; h < MapHeight; h++)
        {
            for (int w = 0; w < MapWidth; w++)
            {
                // Cells are reset to mapDefaultID. The id argument is only passed on in the event,
                // and no per-cell MapBlockSetEvent fires, so cell listeners are not recoloured by
                // this loop.
                Grid[h, w] = mapDefaultID;
            }
        }

        EventHandler<ClearMapWithEventArgs> eh = ClearMapWithEvent;
        if (eh!=null)
        {
            eh(this, new ClearMapWithEventArgs { ID = id });
        }
    }
}

public class SetMapBlockEventArgs : EventArgs
{
    public int[,] Grid { get; set; }
    public int ID { get; set; }
    public int Row { get; set; }
    public int Col { get; set; }
}

public class ClearMapWithEventArgs : EventArgs
{
    public int ID { get; set; }
}
