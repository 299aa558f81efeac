using UnityEngine;

/// <summary>
/// Progress bar over a unit: the fill is scaled along x from 0 to 1.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	[SerializeField]
	private GameObject bar;

	[SerializeField]
	private Transform fill;

	public void SwitchBar(bool isOn)
	{
		bar.SetActive(isOn);
	}

	/// <summary>
	/// Values outside 0..1 are clamped.
	/// </summary>
	public void SetProgress(float progress)
	{
		Vector3 scale = fill.localScale;
		scale.x = Mathf.Clamp01(progress);
		fill.localScale = scale;
	}
}
