/*
 * Adds one item of the unit's sid to Stock, then deletes the unit.
 */
using UnityEngine;

public class StoreKeeper {
	public static void PutInStock(Unit unit){
		Stock.instance.Add(unit.sid, 1);
		unit.GetComponent<Replace>().DeleteUnit();
	}
}
