using UnityEngine;

/// <summary>
/// Finger sliding from one point to another to show a drag; in the UI when a parent is given,
/// otherwise in the world.
/// </summary>
public class FingerSlideTipController : TipController
{
	private GameObject parent;
	private GameObject fingerPrefab;
	private Vector3 from;
	private Vector3 to;
	private Vector3 scaleFrom;
	private Vector3 scaleTo;
	private Tip finger;

	public void Initialize(GameObject parent, GameObject fingerPrefab, Vector3 from, Vector3 to, Vector3 scaleFrom, Vector3 scaleTo)
	{
		this.parent = parent;
		this.fingerPrefab = fingerPrefab;
		this.from = from;
		this.to = to;
		this.scaleFrom = scaleFrom;
		this.scaleTo = scaleTo;
	}

	public override void Handle(object param = null, int sid = 0)
	{
		if (fingerPrefab == null)
		{
			return;
		}

		object[] args = { "from", from, "to", to, "scaleFrom", scaleFrom, "scaleTo", scaleTo, "tweenType", FingerTip.TweenType.Slide };
		finger = parent != null ? Tip.PutTipUI(parent, fingerPrefab, args) : Tip.PutTip(null, fingerPrefab, args);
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
