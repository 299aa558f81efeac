/*
 * Creates a unit by sid and places it on the island at a grid cell. CreateUnit asks PrefabsManager
 * to load the unit and passes SetUnitOnIsland as the placement step. That step instantiates,
 * positions, flags and registers the unit, activates it, then runs the optional callback.
 */
using UnityEngine;

public static class UnitsCreator {

	public static void CreateUnit(int unitSid, Vector2 positionInGrid, System.Action<Unit> callback = null)
	{
		PrefabsManager.instance.TryLoadUnit(unitSid, positionInGrid, callback, SetUnitOnIsland);
	}

	private static void SetUnitOnIsland(int unitSid, Vector2 positionInGrid, System.Action<Unit> callback)
	{
        GameObject newUnitForPlace = InstanctiateObject(unitSid);
        Unit newUnit = newUnitForPlace.GetComponentInChildren<Unit>(true);
        SetPositionSettings(newUnitForPlace, newUnit.replace, positionInGrid);

	    newUnit.replace.isStatic = true;
	    newUnit.replace.IsCreated = true;
	    newUnit.unitData.sid = unitSid.ToString();

	    WorldManager.instance.BuyUnit(newUnit);
		newUnitForPlace.SetActive(true);

		if (callback != null) callback(newUnit);
    }

    /// <summary>
    /// The prefab is deactivated before Instantiate so the copy starts inactive and its components
    /// do not start before it is positioned and registered. The prefab itself is reactivated right
    /// afterwards.
    /// </summary>
    private static GameObject InstanctiateObject(int unitSid) 
	{
	    GameObject go = PrefabsManager.instance.GetUnit(unitSid);
	    go.SetActive(false);

	    GameObject parent = GameObject.Instantiate(go);
	    go.SetActive(true);

	    return parent;
	}

	private static void SetPositionSettings(GameObject parentGO, Replace replace, Vector2 positionInGrid) 
	{
		Island I = GameObject.FindObjectOfType<Island>();

	    parentGO.transform.parent = I.transform; 
	    // Converts the grid cell to a local position. Cell x 2, y 4 gives x = -(4 - 2) * 0.220875
	    // = -0.44175 and y = -(4 + 2) * 0.121125 = -0.72675, and the result then goes through
	    // CheckMaxCoords.
	    float x = -(Mathf.Abs(positionInGrid.y) - Mathf.Abs(positionInGrid.x)) * 0.44175f / 2; //0.88349 - ширина грани 
	    float y = -(Mathf.Abs(positionInGrid.y) + Mathf.Abs(positionInGrid.x)) * 0.24225f / 2; //0.4845 - высота грани 
		parentGO.transform.localPosition = MainCameraModel.Instance.CheckMaxCoords(new Vector3(x, y, 0f));

		replace.positionInGrid = positionInGrid;
		replace.unitIsland = I;
		replace.UpdateSortOrder();
	}
}
