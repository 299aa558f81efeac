using UnityEngine;

/// <summary>
/// Sign over a unit that waits for the player: a hammer while it is still to be built, a bomb
/// while it is to be blown up.
/// </summary>
public class NotificationSample : Cloud
{
	[SerializeField]
	private SpriteRenderer icon;

	[SerializeField]
	private Sprite buildSprite;

	[SerializeField]
	private Sprite bombSprite;

	public void MakeBuildNotification()
	{
		icon.sprite = buildSprite;
		StartCoroutine(PunchPosition());
	}

	public void MakeBombNotification()
	{
		icon.sprite = bombSprite;
		StartCoroutine(PunchPosition());
	}

	public void SetPos(GameObject parent)
	{
		transform.localPosition = getTopOfSprite(parent, gameObject, CloudPos.BOTTOMCENTER);
	}
}
