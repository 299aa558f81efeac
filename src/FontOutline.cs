/*
 * Outlines a TextMesh with four child copies in the outline colour, each shifted by outlineSize
 * left, right, up or down. Awake builds them once; UpdateFont makes sure they exist, then copies
 * the main text into each, so it must be called after the main text changes.
 */
using UnityEngine;

/// <summary>
/// Outline for a TextMesh: four dark copies of the text, shifted to each side and drawn just below
/// it. UpdateFont copies the current text into them.
/// </summary>
public class FontOutline : MonoBehaviour
{
	[SerializeField]
	private float outlineSize = 0.03f;

	[SerializeField]
	private Color outlineColor = Color.black;

	private TextMesh mainText;
	private TextMesh[] outlines;

	private void Awake()
	{
		CreateOutlines();
	}

	public void UpdateFont()
	{
		CreateOutlines();
		foreach (TextMesh outline in outlines)
		{
			outline.text = mainText.text;
		}
	}

	private void CreateOutlines()
	{
		// Built only once; later calls return here, so repeated UpdateFont calls add no extra
		// children.
		if (outlines != null)
		{
			return;
		}

		mainText = GetComponent<TextMesh>();
		Renderer mainRenderer = GetComponent<Renderer>();
		Vector3[] offsets = { Vector3.left, Vector3.right, Vector3.up, Vector3.down };
		outlines = new TextMesh[offsets.Length];
		for (int i = 0; i < offsets.Length; i++)
		{
			GameObject copy = new GameObject("Outline" + i);
			copy.transform.parent = transform;
			// With outlineSize 0.03 the left copy sits at (-0.03, 0, 0.001); the small z shift
			// sets it just behind the text.
			copy.transform.localPosition = offsets[i] * outlineSize + new Vector3(0f, 0f, 0.001f);
			copy.transform.localRotation = Quaternion.identity;
			copy.transform.localScale = Vector3.one;
			MeshRenderer copyRenderer = copy.AddComponent<MeshRenderer>();
			if (mainRenderer != null)
			{
				copyRenderer.sortingLayerName = mainRenderer.sortingLayerName;
				// One below the main order, so the copies draw beneath the text on the same
				// sorting layer.
				copyRenderer.sortingOrder = mainRenderer.sortingOrder - 1;
			}
			outlines[i] = copy.AddComponent<TextMesh>();
			outlines[i].color = outlineColor;
			outlines[i].text = mainText.text;
		}
	}
}
