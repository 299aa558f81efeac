/*
 * Item with an active flag that raises OnPressEvent when pressed.
 */
using UnityEngine;

public interface IPressableItem
{
    bool IsActive { get; set; }

    event System.EventHandler OnPressEvent;
}
