/*
 * Sets a button's normal sprite to one of two configured names and enables or disables the button
 * to match.
 */
using UnityEngine;

public class SpriteSwitcher : MonoBehaviour
{
    public string EnabledSprite;
    public string DisabledSprite;

    public UIButton Button;

    public UISprite Sprite;

    public void SwitchSprite(bool isEnabled)
    {
        string spriteName = isEnabled ? EnabledSprite : DisabledSprite;
        Button.normalSprite = spriteName;
        Button.isEnabled = isEnabled;
    }
}
