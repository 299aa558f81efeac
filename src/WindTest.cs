/*
 * Creates a single wind pass on construction, over a 20 by 20 area starting at cell (30, 30).
 */
using Core.Territory.AdditionalEffects;
using UnityEngine;

public class WindTest
{
    private Wind wind;

    public WindTest(Wind wind)
    {
        this.wind = wind;

        StartTest();
    }

    private void StartTest()
    {
        Vector2 startPoint = new Vector2(30, 30);
        Area area = new Area(20, 20);

        wind.MakeWind(startPoint, area);
    }
}
