/*
 * A palette button. Unless notColors is set, Start parses an integer id from the child label and
 * registers the child sprite's color for that id in the MapEditor's IDColor table. OnClick chooses
 * an action from the GameObject's name and updates the container's selected id.
 */
using UnityEngine;

public class ChooseAction : MonoBehaviour {
    private MapEditor editor;
    public Color color;
    public bool notColors;

	private int id;
	// Use this for initialization
	void Start () {
		editor = GameObject.Find("Map").GetComponent<MapEditor>();

	    try
	    {
	        if (notColors)
	        {
	            return;
	        }
	        UILabel lb =  this.GetComponentInChildren<UILabel>();
	        id = int.Parse(lb.text);

            UISprite sp = this.GetComponentInChildren<UISprite>();

            // Dictionary.Add throws on a duplicate id, and the catch below logs it.
            editor.IDColor.Add(id, sp.color);
        }
	    catch (System.Exception ex)
	    {
	        Debug.LogError("ChooseAction.Start: " + ex.Message);
	    }
	}
	
	void OnClick () {
	    switch (this.name)
	    {
            case "Clear":
                // Id 0 is the empty cell, the same value a right click paints.
                editor.mapCont.selectedID = 0;
                break;
            case "Fill":
                // Uses the id parsed in Start. It stays 0 for buttons with notColors set, because
                // Start returns before parsing.
                editor.mapCont.selectedID = id;
	            Debug.Log("Selected id = " + id);
                break;
            case "Radius_1":
	            break;
            case "Radius_5":
	            break;
	    }
	}
}
