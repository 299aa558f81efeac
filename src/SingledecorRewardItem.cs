/*
 * Shows a single reward with its sprite fitted to 110 by 110, its plain count and a fixed
 * localized title.
 */
using UnityEngine;

public class SingledecorRewardItem : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite materialSprite;
    [SerializeField]
    private UILabel materialCountLabel;
    [SerializeField]
    private UILabel titleLabel;

    public void Initialization(int sid, int count)
    {
        materialSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
        materialCountLabel.text = count.ToString();

        SpriteManager.MakeSpritePerfect(materialSprite, 110, 110);
        SetLocales();
    }

    private void SetLocales()
    {
        titleLabel.text = Lang.localeDictionary["flash:1447939811359"];
    }


}
