// Stand-in for NGUI's UITexture: a widget that shows a whole texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] private Texture mTexture;

    public override Texture mainTexture
    {
        get => mTexture;
        set => mTexture = value;
    }

    protected override Vector2 NativeSize => mTexture != null ? new Vector2(mTexture.width, mTexture.height) : Vector2.zero;
}
