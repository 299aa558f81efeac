/*
 * Removes itself on its first Start, so the component does not stay on the object beyond that
 * frame.
 */
using UnityEngine;
using System;
using System.Collections;

public class PaintCloud : MonoBehaviour
{

	private IslandMarkup islMark;
	Replace replace;
	SpriteRenderer rend;
	// Use this for initialization
	void Start()
	{
		Destroy(this);
	}


	private void setColor() {
		try {
			Vector2 position = replace.positionInGrid;
			int zoneId = replace.unitIsland.grid[(int)position.x,(int)position.y].zoneId;
			Color color = islMark.IDColor[zoneId];
			color.a = 1f;
			rend.color = color;
		}
		catch(Exception ex) {
			Debug.LogError("PaintCloud: " + ex.Message);
		}
	}

	System.Collections.IEnumerator mark() {
		while(true) {
			setColor();
			yield return null;
		}
	}
}
