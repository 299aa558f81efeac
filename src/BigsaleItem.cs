using UnityEngine;

/// <summary>
/// One item of the big sale window: its title, count, old and new gem prices, and its buy button.
/// </summary>
public class BigsaleItem : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel countLabel;
    public UILabel oldPriceLabel;
    public UILabel newPriceLabel;
    public UI2DSprite sprite;

    private BigsaleWindow window;
    private GameDataModel.BigsaleItemData data;

    public void Initialize(BigsaleWindow window, GameDataModel.BigsaleItemData data)
    {
        this.window = window;
        this.data = data;
        titleLabel.text = Lang.GetTitle(data.sid);
        countLabel.text = "x" + data.count;
        oldPriceLabel.text = data.priceOld.ToString();
        newPriceLabel.text = data.priceNew.ToString();
        sprite.sprite2D = SpriteManager.instance.GetSprite(data.sid);
    }

    public void OnBuyClick()
    {
        window.Buy(data);
    }
}
