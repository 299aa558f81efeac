/*
 * Stays open until UnitPool reports all units loaded, then unsubscribes and closes itself.
 */
using UnityEngine;

public class EmptyPreloaderWindow : Window {

	void Awake () {
		UnitPool.OnAllUnitsLoad += CloseWindow;
	}
	
	void CloseWindow () {
		UnitPool.OnAllUnitsLoad -= CloseWindow;
		base.CloseWindow (false);
	}
}
