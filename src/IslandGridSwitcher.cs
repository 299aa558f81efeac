/*
 * Polls the public SwitchGrid flag every frame after Initialize and shows or hides the island
 * markup grid when it changes, creating the grid on first use.
 */
using System.Collections;
using UnityEngine;

public class IslandGridSwitcher : MonoBehaviour
{
    public bool SwitchGrid = false;

    bool isInit = false;
    IslandMarkup islMark;
    IslandMarkup.Grid grid;

    bool isShown = false;

    public void Initialize(IslandMarkup.Grid grid, IslandMarkup isl_mark) {
        islMark = isl_mark;
        this.grid = grid;
        StartCoroutine("listenShow");
    }

    void showGrid(bool show) {
        if (!isInit) {
            islMark.CreateGrid(grid.mapCont, grid.island);
            isInit = true;
        }
        islMark.ShowGrid(grid.mapCont, show);
    }

    /// <summary>
    /// Runs for the object's lifetime; isShown starts false, so nothing happens until SwitchGrid
    /// first becomes true.
    /// </summary>
    IEnumerator listenShow() {
        while (true) {
            if (SwitchGrid != isShown) {
                isShown = SwitchGrid;
                showGrid(SwitchGrid);
            }
            yield return null;
        }
    }
}
