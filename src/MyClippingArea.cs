/*
 * Caches shader property ids for four clip ranges and clip argument sets. RemoveClipping shows the
 * sprite again and then removes this component.
 */
using UnityEngine;

public class MyClippingArea : MonoBehaviour {

	public Vector2 soft;
	public Vector4 cr;
	void Start () {
	
	}
	
	private static int[] ClipRange = new int[] { Shader.PropertyToID("_ClipRange0"), Shader.PropertyToID("_ClipRange1"), Shader.PropertyToID("_ClipRange2"), Shader.PropertyToID("_ClipRange3") };
	private	static int[] ClipArgs = new int[] { Shader.PropertyToID("_ClipArgs0"), Shader.PropertyToID("_ClipArgs1"), Shader.PropertyToID("_ClipArgs2"), Shader.PropertyToID("_ClipArgs3") };
	private void SetClipping(int index, Vector4 cr, float angle) {
		angle *= -Mathf.Deg2Rad;
		Vector2 soft = new Vector2(1000f, 1000f);

		if (this.soft.x > 0f) soft.x = cr.z / this.soft.x;
		if (this.soft.y > 0f) soft.y = cr.w / this.soft.y;

		if (index < ClipRange.Length) {
			GetComponent<SpriteRenderer>().GetComponent<Renderer>().material.SetVector(ClipRange[index], new Vector4(-cr.x / cr.z, -cr.y / cr.w, 1f / cr.z, 1f / cr.w));
			GetComponent<SpriteRenderer>().GetComponent<Renderer>().material.SetVector(ClipArgs[index], new Vector4(soft.x, soft.y, Mathf.Sin(angle), Mathf.Cos(angle)));
		}
	}
	
	public void RemoveClipping()
	{
		// The sprite renderer is turned back on before this component is destroyed, so the sprite
		// stays visible afterwards.
		if (!GetComponent<SpriteRenderer>().enabled) {
			GetComponent<SpriteRenderer>().enabled = true;
		}
		Destroy(GetComponent<MyClippingArea>());
	}
}
