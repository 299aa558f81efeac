/*
 * Context-menu command that passes the island's grid to a new Wind and runs WindTest; Start logs
 * an error to flag the component.
 */
using Core.Territory.AdditionalEffects;
using UnityEngine;

public class WindTestActivator : MonoBehaviour
{
    [SerializeField] private Island island;

    [ContextMenu("Test WIND")]
    private void Test()
    {
        GridNode[,] gridTMP = island.grid;
        IGridNode[,] grid = gridTMP;


        Wind wind = new Wind(grid);
        WindTest test = new WindTest(wind);
    }

    private void Start()
    {
        Debug.LogError("Delete this component " + this + "\non " + name);
    }
}
