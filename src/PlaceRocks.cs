/*
 * At startup, places rockCount rocks, each a random prefab from rocks. Each goes at a random point
 * inside the axis-aligned box whose opposite corners are the first and second transforms. Each
 * rock is tilted by −30° about X and its sprite is put on the configured sorting layer.
 */
using UnityEngine;

public class PlaceRocks : MonoBehaviour
{
	public GameObject[] rocks;

	public int rockCount;

	public Transform first;

	public Transform second;

	public string sortingLayerName;

	public int sortingOrderMin;

	public int sortingOrderMax;

	private void Start()
	{
		CreateRandomRocks();
	}

	private void CreateRandomRocks()
	{
		for (int i = 0; i < rockCount; i++)
		{
			// The integer overload of Random.Range excludes its upper bound, so the index stays
			// within rocks.
			GameObject prefab = rocks[Random.Range(0, rocks.Length)];
			Vector3 position = new Vector3(Random.Range(first.position.x, second.position.x), Random.Range(first.position.y, second.position.y), Random.Range(first.position.z, second.position.z));
			GameObject rock = Object.Instantiate(prefab, position, Quaternion.identity);
			rock.transform.Rotate(new Vector3(-30f, 0f, 0f));
			SpriteRenderer spriteRenderer = rock.GetComponent<SpriteRenderer>();
			spriteRenderer.sortingLayerName = sortingLayerName;
			// Sorting order is the truncated absolute z, so a rock at z = -7.6 gets order 7.
			spriteRenderer.sortingOrder = (int)Mathf.Abs(rock.transform.position.z);
		}
	}
}
