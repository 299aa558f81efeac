/*
 * Tutorial unit receiving mouse press and release, like IClickable.
 */
using UnityEngine;

interface ITutorialUnit
{
    void MouseDown();
    void MouseUp();
}
