/*
 * Receives mouse press and release through MouseDown and MouseUp.
 */
using UnityEngine;

public interface IClickable
{
    void MouseDown();
    void MouseUp();
}
