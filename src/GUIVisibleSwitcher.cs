/*
 * Declares no fields or methods, so it only exists as an attachable component.
 */
using UnityEngine;

public class GUIVisibleSwitcher : MonoBehaviour
{
	
}
