using UnityEngine;

/// <summary>
/// Finger tapping in place: it presses down to PRESS_SCALE of its size and comes back, once per
/// period.
/// </summary>
public class FingerTweenClick : MonoBehaviour
{
	private const float PERIOD = 1f;
	private const float PRESS_SCALE = 0.8f;

	private Vector3 baseScale;
	private float time;
	private bool isRunning;

	public void Initialize()
	{
		baseScale = transform.localScale;
		time = 0f;
		isRunning = true;
	}

	private void Update()
	{
		if (!isRunning)
		{
			return;
		}

		time = (time + Time.deltaTime) % PERIOD;
		float press = Mathf.Sin(time / PERIOD * Mathf.PI);
		transform.localScale = baseScale * Mathf.Lerp(1f, PRESS_SCALE, press);
	}
}
