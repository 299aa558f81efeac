/*
 * Configures a finger hint from the option table after base initialization. Its position and tween
 * endpoints come from optional keys, and the tween type chooses either a sliding path or a click
 * animation.
 */
using UnityEngine;

public class FingerTip : Tip {

	public TweenType tweenType;

	public enum TweenType
	{
		Slide,
		Click
	}

	private Vector3 initPos;
	private UISprite sprite;

	public override void Initialize (object[] args)
	{
		base.Initialize (args);

		Vector3 from = Vector3.zero;
		Vector3 to = Vector3.zero;
		Vector3 end = Vector3.zero;
		Vector3 scaleFrom = Vector3.zero;
		Vector3 scaleTo = Vector3.zero;
		// Without locPos the hint sits at the local origin; in both cases that position becomes
		// the start of the slide unless a from key overrides it.
		if (hash.ContainsKey("locPos"))
		{
			transform.localPosition = (Vector3) hash["locPos"];
			from = transform.localPosition;
		}
		else
		{
			transform.localPosition = Vector3.zero;
			from = transform.localPosition;
		}
		if (hash.ContainsKey("from"))
		{
			// Each value is unboxed directly, so a key must hold a Vector3 (or a TweenType for
			// tweenType) or the cast throws.
			Vector3 temp = (Vector3) hash["from"];
			from = temp;
		}
		if (hash.ContainsKey("to"))
		{
			Vector3 temp = (Vector3) hash["to"];
			to = temp;
		}
		if (hash.ContainsKey("tweenType"))
		{
			tweenType = (TweenType)hash["tweenType"];
		}
		if (hash.ContainsKey("end"))
		{
			Vector3 temp = (Vector3) hash["end"];
			end = temp;
		}
		if (hash.ContainsKey("scaleFrom"))
		{
			Vector3 temp = (Vector3) hash["scaleFrom"];
			scaleFrom = temp;
		}
		if (hash.ContainsKey("scaleTo"))
		{
			Vector3 temp = (Vector3) hash["scaleTo"];
			scaleTo = temp;
		}

		if (tweenType == TweenType.Slide)
		{
			FingerTweenPosition ftp = GetComponent<FingerTweenPosition>();
			// A zero scaleFrom means no scale tween. A zero end chooses the two-point slide over
			// the three-point one, and both run for 1.5.
			if (scaleFrom != Vector3.zero)
			{
				ftp.setScale(scaleFrom, scaleTo);
			}
			if (end == Vector3.zero)
			{
				ftp.Initialize(from, to, 1.5F);
			}
			else
			{
				ftp.Initialize(from, to, end, 1.5F);
			}

		}
		else if (tweenType == TweenType.Click)
		{
			FingerTweenClick ftp = GetComponent<FingerTweenClick>();
			ftp.Initialize();
		}
	}
}
