// Stand-in for NGUI's UI2DSprite: a sprite widget that shows a Sprite.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] private Sprite mSprite;

    public Sprite sprite2D
    {
        get => mSprite;
        set => mSprite = value;
    }

    protected override Vector2 NativeSize => mSprite != null ? new Vector2(mSprite.rect.width, mSprite.rect.height) : Vector2.zero;
}
