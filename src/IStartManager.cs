/*
 * Start-up manager that loads game data through LoadGameData.
 */
using UnityEngine;

public interface IStartManager
{

    void LoadGameData();

}
