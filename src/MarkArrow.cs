/*
 * Places a bouncing pointer arrow near a target and stops it. Both setup methods tilt the arrow
 * and start an iTween horizontal punch, and Stop removes the tween and parks the arrow.
 */
using System.Collections;
using UnityEngine;

public class MarkArrow : Cloud
{
	private Transform thisTransform;

	protected override void Start()
	{
		this.thisTransform = base.transform;
	}

	public void Initialization(Transform targetTranfsorm, Vector3 targetLocalPosition)
	{
		this.thisTransform = base.transform;
		this.thisTransform.parent = targetTranfsorm;
		this.thisTransform.localPosition = targetLocalPosition;
		// Positions the arrow at the offset inside the target, then reparents it to the target's
		// parent. World position is kept, so the arrow stays there without following the target
		// itself.
		this.thisTransform.parent = targetTranfsorm.parent;
		this.thisTransform.localEulerAngles = new Vector3(-30f, 0f, 90f);
		this.PunchPosition(false);
	}

	public void InitializationArrow(Vector3 targetLocalPosition)
	{
		this.thisTransform = base.transform;
		// The argument is applied as a world position; the arrow is resized by 2 and stops itself
		// after 3 seconds.
		this.thisTransform.position = targetLocalPosition;
		this.thisTransform.localEulerAngles = new Vector3(-20f, 0f, 90f);
		this.PunchPosition(false);
		base.Resize(2f);
		InvokeProxy.Invoke(this, delegate
		{
			this.Stop();
		}, 3f);
	}

	public void StartPunchArrow(bool looping = false)
	{
		this.PunchPosition(looping);
	}

	private void PunchPosition(bool looping = false)
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("x", 1);
		hashtable.Add("looptype", iTween.LoopType.loop);
		hashtable.Add("time", 3f);
		if (looping)
		{
			hashtable.Add("onComplete", "PunchPosition");
		}
		iTween.PunchPosition(base.gameObject, hashtable);
	}

	public void Stop()
	{
		UnityEngine.Object.Destroy(base.GetComponent<iTween>());
		this.thisTransform.parent = null;
		// With no parent, this local position is the world position (100, 100, 0).
		this.thisTransform.localPosition = new Vector3(100f, 100f, 0f);
	}
}
