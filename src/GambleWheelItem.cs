/*
 * Stores a wheel item's sid and count, shows the sid's sprite and the count as text, and returns
 * both values through out parameters.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class GambleWheelItem : MonoBehaviour
{
	private int sid;

	private int count;

	public UI2DSprite sprite;

	public UILabel countLabel;

	public void Initialization(int sid, int count)
	{
		this.sid = sid;
		this.count = count;
		sprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		countLabel.text = count.ToString();
	}

	public void GetSidAndCount(out int sid, out int count)
	{
		sid = this.sid;
		count = this.count;
	}
}
