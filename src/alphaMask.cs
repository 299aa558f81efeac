/*
 * On start, replaces the alpha of the first up to three mip levels of this sprite's texture with a
 * ramp, keeping RGB. The texture must be readable for GetPixels and SetPixels.
 */
using UnityEngine;

public class AlphaMask : MonoBehaviour
{
	public Texture2D targetTexture;

	public Texture2D originalTexture;

	public Texture2D tmpTexture;

	private void Start()
	{
		Texture2D texture = GetComponent<SpriteRenderer>().sprite.texture;
		Color[] colors = new Color[3]
		{
			Color.red,
			Color.green,
			Color.blue
		};
		int mipCount = Mathf.Min(3, texture.mipmapCount);
		for (int i = 0; i < mipCount; i++)
		{
			Color[] pixels = texture.GetPixels(i);
			float alpha = 0f;
			int counter = 0;
			for (int j = 0; j < pixels.Length; j++)
			{
				if (counter == 100)
				{
					counter = 0;
				}
				pixels[j] = new Color(pixels[j].r, pixels[j].g, pixels[j].b, alpha);
				// Pixel j gets an alpha of about j × 5e-6, so pixel 200,000 reaches 1.
				alpha += 5E-06f;
				counter++;
			}
			texture.SetPixels(pixels, i);
		}
		// Passing updateMipmaps false keeps each written level as set instead of regenerating it
		// from level 0.
		texture.Apply(updateMipmaps: false);
	}
}
