/*
 * Displays guest-bonus progress on a button: it listens to the manager's view updates and shows
 * the label text and the sprite of the given stock id at 62 by 62. Its two click handlers open the
 * guest reward information window or a purchase window.
 */
using UnityEngine;

public class GuestBonusButton : MonoBehaviour
{
    private UI2DSprite buttonSprite;
    private UILabel buttonLabel;

    private void Awake()
    {
        GuestBonusManager.instance.OnButtonViewUpdate += UpdateView;
        buttonLabel = GetComponentInChildren<UILabel>();
        buttonSprite = GetComponentInChildren<UI2DSprite>();
    }

    public void UpdateView(ButtonUpdateParametr param)
    {
        buttonLabel.text = param.messageText;
        buttonSprite.sprite2D = SpriteManager.instance.GetSprite(param.sidForSprite);
        SpriteManager.MakeSpritePerfect(buttonSprite, 62, 62);
    }

    public void ButtonClick()
    {
        GuestBonusManager.instance.OpenInformationWindow();
    }
    public void GuestActionsButtonClick()
    {
        WindowManager.instance.helper.OpenPurchaseWindow(5);
    }

    void OnDisable ()
    {
        // The manager may already be gone during teardown, so the unsubscribe is guarded.
        if (GuestBonusManager.instance != null)
        {
            GuestBonusManager.instance.OnButtonViewUpdate -= UpdateView;
        }

    }
}
