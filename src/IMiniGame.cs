/*
 * Mini-game contract with IGameEvent's members: initialize, open window, give save.
 */
using UnityEngine;

public interface IMiniGame
{

    void Initialization();

    void OpenWindow();

    object GetSave();
}
