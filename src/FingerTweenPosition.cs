using UnityEngine;

/// <summary>
/// Moves the finger from its start through one or two more points, over and over, optionally
/// shrinking as it goes (a press and drag).
/// </summary>
public class FingerTweenPosition : MonoBehaviour
{
	private const float PAUSE = 0.3f;

	private Vector3[] points;
	private float duration = 1.5f;
	private float time;
	private bool useScale;
	private Vector3 scaleFrom;
	private Vector3 scaleTo;

	public void setScale(Vector3 scaleFrom, Vector3 scaleTo)
	{
		useScale = true;
		this.scaleFrom = scaleFrom;
		this.scaleTo = scaleTo;
	}

	public void Initialize(Vector3 from, Vector3 to, float duration)
	{
		Begin(new[] { from, to }, duration);
	}

	public void Initialize(Vector3 from, Vector3 to, Vector3 end, float duration)
	{
		Begin(new[] { from, to, end }, duration);
	}

	private void Begin(Vector3[] points, float duration)
	{
		this.points = points;
		this.duration = duration;
		time = 0f;
		transform.localPosition = points[0];
		if (useScale)
		{
			transform.localScale = scaleFrom;
		}
	}

	/// <summary>
	/// Each leg takes an equal share of the duration; after a short pause at the end it starts
	/// again from the first point.
	/// </summary>
	private void Update()
	{
		if (points == null)
		{
			return;
		}

		time += Time.deltaTime;
		if (time > duration + PAUSE)
		{
			time = 0f;
		}

		float t = Mathf.Clamp01(time / duration);
		int legs = points.Length - 1;
		int leg = Mathf.Min((int) (t * legs), legs - 1);
		float legT = t * legs - leg;
		transform.localPosition = Vector3.Lerp(points[leg], points[leg + 1], legT);
		if (useScale)
		{
			transform.localScale = Vector3.Lerp(scaleFrom, scaleTo, t);
		}
	}
}
