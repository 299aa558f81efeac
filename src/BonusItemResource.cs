using System.Collections;
using UnityEngine;

/// <summary>
/// A loot icon dropped on the island for something already added to stock: it hops out, then flies
/// to its counter on the top panel and disappears. A tap sends it at once.
/// </summary>
public class BonusItemResource : MonoBehaviour
{
	private const float JUMP_TIME = 0.4f;
	private const float WAIT_TIME = 1.2f;
	private const float FLIGHT_TIME = 0.8f;

	public int sid;

	private bool isFlying;

	public SpriteRenderer SpriteRenderer
	{
		get { return GetComponent<SpriteRenderer>(); }
	}

	private void Start()
	{
		SpriteRenderer.sprite = SpriteManager.instance.GetSprite(sid);
		StartCoroutine(Jump());
	}

	public void MouseUp()
	{
		FlyToPanel();
	}

	private IEnumerator Jump()
	{
		Vector3 from = transform.position;
		Vector3 to = from + new Vector3(Random.Range(-1f, 1f), 0f, 0f);
		float time = 0f;
		while (time < JUMP_TIME)
		{
			time += Time.deltaTime;
			float t = Mathf.Clamp01(time / JUMP_TIME);
			Vector3 position = Vector3.Lerp(from, to, t);
			position.y += Mathf.Sin(t * Mathf.PI) * 1f;
			transform.position = position;
			yield return null;
		}

		yield return new WaitForSeconds(WAIT_TIME);
		FlyToPanel();
	}

	private void FlyToPanel()
	{
		if (isFlying)
		{
			return;
		}
		isFlying = true;
		StopAllCoroutines();
		StartCoroutine(Fly());
	}

	/// <summary>
	/// The counter's screen point is taken at the icon's distance from the camera.
	/// </summary>
	private IEnumerator Fly()
	{
		SoundManager.Instance.PlaySingle("MaterialFly");
		Camera cam = Camera.main;
		Vector3 from = transform.position;
		Vector3 screenPoint = TopPanelBridge.UIPanel.GetPixelPosition(sid);
		screenPoint.z = cam.WorldToScreenPoint(from).z;
		Vector3 to = cam.ScreenToWorldPoint(screenPoint);

		float time = 0f;
		while (time < FLIGHT_TIME)
		{
			time += Time.deltaTime;
			float t = Mathf.Clamp01(time / FLIGHT_TIME);
			transform.position = Vector3.Lerp(from, to, t * t);
			yield return null;
		}
		Destroy(gameObject);
	}
}
