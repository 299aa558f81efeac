/*
 * Fades the SpriteRenderer on this GameObject from its current alpha down to fully transparent
 * when the component starts. Each coroutine step changes alpha by deltaTime times speed, clamps it
 * to the 0–1 range, and rewrites only the alpha channel of the color. It then waits for the next
 * physics tick.
 */
using System.Collections;
using UnityEngine;

public class AlphaCoro : MonoBehaviour
{
	private void Start()
	{
		StartCoroutine(FadeOutSprite(base.gameObject, 1f));
	}

	private IEnumerator FadeInSprite(GameObject obj, float speed)
	{
		SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();
		float alpha = renderer.color.a;
		while (alpha < 1f)
		{
			if (!(bool)renderer)
			{
				break;
			}
			// With speed 1, a fade from alpha 1 lasts about one second of accumulated deltaTime,
			// and speed 2 halves that time.
			alpha += Time.deltaTime * speed;
			if (alpha > 1f)
			{
				alpha = 1f;
			}
			renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, alpha);
			yield return new WaitForFixedUpdate();
		}
	}

	private IEnumerator FadeOutSprite(GameObject obj, float speed)
	{
		SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();
		float alpha = renderer.color.a;
		while (alpha > 0f)
		{
			if (!(bool)renderer)
			{
				break;
			}
			alpha -= Time.deltaTime * speed;
			if (alpha < 0f)
			{
				alpha = 0f;
			}
			renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, alpha);
			yield return new WaitForFixedUpdate();
		}
	}
}
