/*
 * Checks that a first start, from a reset game to island scene "150", places units and logs no
 * exception.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
    // JOBS.md §1: the program's start, from the preloader's ApplicationLoader to the loaded island.
    [Fact]
    public void FirstStartLoadsTheIslandWithoutAnException()
    {
        TestGame.Reset();
        var exceptions = new List<string>();
        // Only exceptions count here, not errors; the finally block detaches the handler so it
        // does not outlive the test.
        System.Action<LogType, string> onLog = (type, text) => { if (type == LogType.Exception) exceptions.Add(text); };
        Debug.Logged += onLog;
        bool unitsLoaded = false;
        UnitPool.OnAllUnitsLoad += () => unitsLoaded = true;
        try
        {
            TestGame.StartIsland();
            TestGame.RunUntil(() => unitsLoaded, 300, false);
        }
        finally
        {
            Debug.Logged -= onLog;
        }
        Assert.Equal("150", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotEmpty(Object.FindObjectsOfType<Unit>());
        Assert.Empty(exceptions);
    }
}
