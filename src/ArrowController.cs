/*
 * Initialize must run before Handle, which otherwise does nothing; Handle places a new arrow under
 * the unit and starts its punch animation, and UnHandle destroys that arrow and then this
 * component.
 */
using UnityEngine;

/// <summary>
/// Bobbing arrow above the quest's unit, removed when the quest is done.
/// </summary>
public class ArrowController : TipController
{
	private Unit unit;
	private GameObject arrowPrefab;
	private GameObject arrow;

	public void Initialize(Unit unit, GameObject arrowPrefab)
	{
		this.unit = unit;
		this.arrowPrefab = arrowPrefab;
	}

	public override void Handle(object param = null, int sid = 0)
	{
		if (unit == null || arrowPrefab == null)
		{
			return;
		}

		arrow = Instantiate(arrowPrefab);
		arrow.transform.parent = unit.transform;
		arrow.transform.localPosition = Cloud.getTopOfSprite(unit.gameObject, arrow, Cloud.CloudPos.BOTTOMCENTER);

		MarkArrow markArrow = arrow.GetComponent<MarkArrow>();
		if (markArrow != null)
		{
			markArrow.StartPunchArrow(true);
		}
	}

	public override void UnHandle()
	{
		if (arrow != null)
		{
			Destroy(arrow);
		}
		// Destroying this removes only the component, leaving the unit's GameObject in place.
		Destroy(this);
	}
}
