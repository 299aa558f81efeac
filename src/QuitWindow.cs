/*
 * Confirmation window asking whether to exit the application. Start sets the four texts, Quit ends
 * the application, and NotQuit plays a click and closes. Each open restores full scale and
 * animates the window in from zero.
 */
using UnityEngine;
using System.Collections;

public class QuitWindow : Window
{

    public UILabel titleLabel;
    public UILabel messageLabel;

    public UILabel quitLabel;
    public UILabel noLabel;

    private void Start()
    {
        titleLabel.text = Lang.localeDictionary["flash:1480441377730"];
        messageLabel.text = Lang.localeDictionary["flash:1480441616658"];
        quitLabel.text = Lang.localeDictionary["flash:1480442133790"];
        noLabel.text = Lang.localeDictionary["flash:1480442323526"];
    }

    public void Quit()
    {
        Application.Quit();
    }
    public void NotQuit()
    {
        SoundManager.Instance.PlaySingle("Click");
        CloseWindow();
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        // Restores full scale first so ScaleFrom grows the window to its full size even after an
        // interrupted tween.
        if (transform.localScale.x < 1)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", .5f));
    }

    /// <summary>
    /// Only defers to the base close.
    /// </summary>
    public override void CloseWindow(bool CasscadeClose = false)
    {
        base.CloseWindow(CasscadeClose);
    }
}
