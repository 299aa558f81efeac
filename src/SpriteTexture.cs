/*
 * Makes the renderer's material show exactly the sprite's region of its texture. Awake applies
 * this once.
 */
using UnityEngine;

public class SpriteTexture : MonoBehaviour
{
	public Sprite sprite;

	public void Awake() {
		Apply();
	}

	public void Apply()
	{
		sprite = GetComponent<SpriteRenderer>().sprite;
		GetComponent<Renderer>().material.mainTexture = sprite.texture;
		// Scale and offset are the sprite rectangle as fractions of the texture. For example, a
		// 128 by 64 rectangle at (256, 0) in a 1024 by 512 texture gives a scale of (0.125, 0.125)
		// and an offset of (0.25, 0).
		GetComponent<Renderer>().material.mainTextureScale = new Vector2(sprite.textureRect.width / sprite.texture.width, sprite.textureRect.height / sprite.texture.height);
		GetComponent<Renderer>().material.mainTextureOffset = new Vector2(sprite.textureRect.x / sprite.texture.width, sprite.textureRect.y / sprite.texture.height);
	}
}
