/*
 * Holds one eagerly created instance, reachable through Instance. The class has no other members.
 */
using UnityEngine;

public class GetUnitTypes
{
    private static readonly GetUnitTypes instance = new GetUnitTypes();

    private GetUnitTypes()
    {
    }

    public static GetUnitTypes Instance => instance;
}
