/*
 * Asks the player to confirm an action about an item shown with its sprite and count, running a
 * caller-supplied delegate on confirm. OpenWindow reads sid, count and delegate from the parameter
 * table before the window is initialized; a count of zero confirms at once without waiting for
 * input.
 */
using System.Collections;
using UnityEngine;

public class ConfirmWindow : Window
{
    [SerializeField]
    private UILabel _messageLabel;
    [SerializeField]
    private UILabel _itemCount;
    [SerializeField]
    private UILabel _confirmLabel;
    [SerializeField]
    private UILabel _cancelLabel;
    [SerializeField]
    private UI2DSprite _itemSprite;

    private ConfirmWindowDelegate _confirmWindowDelegate;

    private void Initialization(int sid, int count)
    {
        // A sid of 0 falls back to sprite 3.
        _itemSprite.sprite2D = sid != 0
            ? SpriteManager.instance.GetSprite(sid)
            : SpriteManager.instance.GetSprite(3);

        // With nothing to confirm, the delegate runs and the window closes straight away.
        if (count == 0)
        {
            if (_confirmWindowDelegate != null)
            {
                _confirmWindowDelegate();
            }

            CloseWindow();
        }
        else
        {
            _itemCount.text = count.ToString();
        }

        SetLocales();
    }

    private void SetLocales()
    {
        _messageLabel.text = Lang.localeDictionary["flash:1410336571371"];
        _confirmLabel.text = Lang.localeDictionary["flash:1448460114881"];
        _cancelLabel.text = Lang.localeDictionary["flash:1477909119582"];
    }

    public void OnConfirmClick()
    {
        SoundManager.Instance.PlaySingle("Click");

        // The delegate runs before the window closes.
        if (_confirmWindowDelegate != null)
        {
            _confirmWindowDelegate();
        }
        CloseWindow();
    }

    public void OnCancelClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        CloseWindow();
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        // contentParams must be non-null despite its default, and "sid" and "count" must hold
        // boxed ints for these casts.
        var sid = contentParams.Contains("sid") ? (int)contentParams["sid"] : 0;
        var count = contentParams.Contains("count") ? (int)contentParams["count"] : 0;
        _confirmWindowDelegate = contentParams.Contains("delegate") ? contentParams["delegate"] as ConfirmWindowDelegate : null;

        base.OpenWindow(id);
        Initialization(sid, count);

        gameObject.transform.localScale = Vector3.one;
        // Grows the window from zero to full size over half a second.
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool casscade = false)
    {
        base.CloseWindow(casscade);
    }

    public delegate void ConfirmWindowDelegate();

}
