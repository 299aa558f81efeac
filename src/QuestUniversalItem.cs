/*
 * An item cell that shows a material sprite from SpriteManager and a count label. The three
 * initializers differ only in the size passed to MakeSpritePerfect: 110 for skip and large reward
 * cells, and 38 for small reward cells.
 */
using UnityEngine;

public class QuestUniversalItem : MonoBehaviour   
{
	[SerializeField] UI2DSprite materialSprite;
	[SerializeField] UILabel materialCountLabel;

	public void InitializationForSkip(int sid, int count)
	{
		materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		materialCountLabel.text = count.ToString();
		SpriteManager.MakeSpritePerfect(materialSprite, 110, 110);
	}

	public void InitializationForRewardSmall(int sid, int count)
	{
		materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		materialCountLabel.text = count.ToString();
		SpriteManager.MakeSpritePerfect(materialSprite, 38, 38);
	}

	public void InitializationForReward(int sid, int count)
	{
		materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		materialCountLabel.text = count.ToString();
		SpriteManager.MakeSpritePerfect(materialSprite, 110, 110);
	}
}
