/*
 * Game event contract: initialize, open its window, and return save data.
 */
using UnityEngine;

public interface IGameEvent
{
    void Initialization();

    void OpenWindow();

    object GetSave();
}
