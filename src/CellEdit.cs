/*
 * A grid cell component that exposes its sprite color and raises CellClickedEvent with its column,
 * its row and a button number while the cursor is over it. Left is 0 and right is 1. Initialize
 * must run before color is used, because it caches the SpriteRenderer.
 */
using UnityEngine;
using System;

public class CellEdit : MonoBehaviour
{
    public event EventHandler<CellClickEventArgs> CellClickedEvent;

    public int Row, Col;

    private SpriteRenderer spriteRen;

    public Color color
    {
        get { return spriteRen.color; }
        set { spriteRen.color = value; }
    }

    public void Initialize(int col, int row)
    {
        Col = col;
        Row = row;
        spriteRen = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Unity calls this every frame the cursor stays over the collider, so holding a button and
    /// dragging fires the event for every cell passed over. Left wins when both buttons are held.
    /// </summary>
    private void OnMouseOver()
    {
        if (Input.GetMouseButton(0))
        {
            EventHandler<CellClickEventArgs> eh = CellClickedEvent;

            if (eh != null)
            {
                eh(this, new CellClickEventArgs { button = 0, Col = Col, Row = Row });
            }
        }
        else if (Input.GetMouseButton(1))
        {
            EventHandler<CellClickEventArgs> eh = CellClickedEvent;

            if (eh != null)
            {
                eh(this, new CellClickEventArgs { button = 1, Col = Col, Row = Row });
            }
        }
    }
}

public class CellClickEventArgs : EventArgs
{
    public int button { get; set; }
    public int Col { get; set; }
    public int Row { get; set; }
}
