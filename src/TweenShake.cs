/*
 * Shakes the object vertically with iTween in a loop: each one-second shake starts after interval
 * seconds, and its completion callback starts the next one. Disabling the object stops the loop
 * and enabling it starts the loop again.
 */
using UnityEngine;

public class TweenShake : MonoBehaviour 
{
	public float amplitude = 0.06f;
	public float interval = 3f; // time before next tween

	private void Anim()
	{
		iTween.ShakePosition(this.gameObject, 
		                     iTween.Hash("y", amplitude,
		            "time", 1,
		            "delay", this.interval,
		            "oncomplete", "OnComplete"));
	}

	private void OnComplete() 
	{
		this.Anim ();
	}

	void OnDisable()
	{
		iTween.Stop(this.gameObject);
	}

	void OnEnable() 
	{
		this.Anim();
	}
}
