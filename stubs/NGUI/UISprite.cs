// Stand-in for NGUI's UISprite: a sprite widget that shows a named sprite of an atlas.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] private UIAtlas mAtlas;
    [SerializeField] private string mSpriteName;

    public UIAtlas atlas
    {
        get => mAtlas;
        set => mAtlas = value;
    }

    public string spriteName
    {
        get => mSpriteName;
        set => mSpriteName = value;
    }

    // Atlas art is not loaded, so a named sprite has no pixel size of its own.
    protected override Vector2 NativeSize => Vector2.zero;
}
