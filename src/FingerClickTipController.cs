/*
 * Shows a tapping finger on a target unit: Initialize stores the target, prefab and offset, Handle
 * places the finger, and UnHandle removes both the finger and this controller.
 */
using UnityEngine;

/// <summary>
/// Finger tapping on a unit until the quest is done.
/// </summary>
public class FingerClickTipController : TipController
{
	private GameObject target;
	private GameObject fingerPrefab;
	private Vector3 offset;
	private Tip finger;

	public void Initialize(GameObject target, GameObject fingerPrefab, Vector3 offset)
	{
		this.target = target;
		this.fingerPrefab = fingerPrefab;
		this.offset = offset;
	}

	public override void Handle(object param = null, int sid = 0)
	{
		// Without a target or prefab no finger is placed, so UnHandle then only removes the
		// controller.
		if (target == null || fingerPrefab == null)
		{
			return;
		}
		finger = Tip.PutTip(target, fingerPrefab, "locPos", offset, "tweenType", FingerTip.TweenType.Click);
	}

	public override void UnHandle()
	{
		if (finger != null)
		{
			Destroy(finger.gameObject);
		}
		Destroy(this);
	}
}
