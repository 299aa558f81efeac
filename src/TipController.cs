/*
 * Base component with empty virtual Handle and UnHandle hooks that tip controllers override.
 */
using UnityEngine;

public class TipController : MonoBehaviour {

	public virtual void Handle(object param = null, int sid = 0){}
	public virtual void UnHandle(){}

}
