using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows materials being used up on a unit: they fall onto it from above, or fly off it sideways
/// and down. Each material shows up to MAX_PER_SID icons; the object removes itself when done.
/// </summary>
public class FallingProduct : MonoBehaviour
{
	private const int MAX_PER_SID = 3;
	private const float FLIGHT_TIME = 0.8f;
	private const float DELAY = 0.15f;

	public void InitializationFalling(Dictionary<int, int> dict, GameObject parent)
	{
		StartCoroutine(Play(dict, parent, true));
	}

	public void InitializationAskance(Dictionary<int, int> dict, GameObject parent)
	{
		StartCoroutine(Play(dict, parent, false));
	}

	private IEnumerator Play(Dictionary<int, int> dict, GameObject parent, bool falling)
	{
		Vector3 target = parent.transform.position;
		int side = 1;
		foreach (KeyValuePair<int, int> item in dict)
		{
			for (int i = 0; i < Mathf.Min(item.Value, MAX_PER_SID); i++)
			{
				Vector3 from = falling ? target + new Vector3(Random.Range(-0.5f, 0.5f), 3f, 0f) : target + new Vector3(0f, 1f, 0f);
				Vector3 to = falling ? target : target + new Vector3(side * Random.Range(1.5f, 2.5f), -1f, 0f);
				StartCoroutine(Fly(CreateIcon(item.Key, from), from, to, falling));
				side = -side;
				yield return new WaitForSeconds(DELAY);
			}
		}

		yield return new WaitForSeconds(FLIGHT_TIME);
		Destroy(gameObject);
	}

	private GameObject CreateIcon(int sid, Vector3 position)
	{
		GameObject icon = new GameObject("FallingProduct" + sid);
		icon.transform.parent = transform;
		icon.transform.position = position;
		SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = SpriteManager.instance.GetSprite(sid);
		iconRenderer.sortingLayerName = "OverUnits";
		iconRenderer.sortingOrder = 32000;
		return icon;
	}

	/// <summary>
	/// A falling icon speeds up towards the unit; a sideways one rises a little first, then drops
	/// and fades.
	/// </summary>
	private IEnumerator Fly(GameObject icon, Vector3 from, Vector3 to, bool falling)
	{
		SpriteRenderer iconRenderer = icon.GetComponent<SpriteRenderer>();
		float time = 0f;
		while (time < FLIGHT_TIME)
		{
			time += Time.deltaTime;
			float t = Mathf.Clamp01(time / FLIGHT_TIME);
			Vector3 position = Vector3.Lerp(from, to, falling ? t * t : t);
			if (!falling)
			{
				position.y += Mathf.Sin(t * Mathf.PI) * 0.7f;
				Color color = iconRenderer.color;
				color.a = 1f - t;
				iconRenderer.color = color;
			}
			icon.transform.position = position;
			yield return null;
		}
		Destroy(icon);
	}
}
