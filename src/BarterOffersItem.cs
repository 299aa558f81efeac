/*
 * Fills the received side of a barter row with the item's title, an "x" count, a 120-by-120 sprite
 * and a click tooltip.
 */
using UnityEngine;

public class BarterOffersItem : MonoBehaviour
{
	public UILabel titleLabel;
	public UI2DSprite itemSprite;
	public UILabel countLabel;
	public void Init(int sid, int count)
	{
		this.titleLabel.text = Lang.GetTitle(sid);
		this.countLabel.text = "x" + count;
		this.itemSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		SpriteManager.MakeSpritePerfect(this.itemSprite, 120, 120);
		
		// The tooltip is attached to the object three levels above this one.
		this.itemSprite.GetComponent<ClickTipOnCollider>().Initialization(base.transform.parent.parent.parent.gameObject, sid, true, true, null);
	}
}
