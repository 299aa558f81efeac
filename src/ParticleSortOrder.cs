using UnityEngine;

/// <summary>
/// Keeps a unit's particles drawn just above the unit after its sorting order changes.
/// </summary>
public class ParticleSortOrder : MonoBehaviour
{
	[SerializeField]
	private int orderOffset = 1;

	public void SortOrder()
	{
		Unit unit = GetComponentInParent<Unit>();
		if (unit == null)
		{
			return;
		}

		SpriteRenderer unitSprite = unit.GetComponent<SpriteRenderer>();
		if (unitSprite == null)
		{
			return;
		}

		foreach (ParticleSystemRenderer particleRenderer in GetComponentsInChildren<ParticleSystemRenderer>(true))
		{
			particleRenderer.sortingLayerName = unitSprite.sortingLayerName;
			particleRenderer.sortingOrder = unitSprite.sortingOrder + orderOffset;
		}
	}
}
