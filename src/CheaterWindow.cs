using System.Collections;
using UnityEngine;

/// <summary>
/// Ban notice that SocialNetworking.CheckBan keeps open: the ban's message and, for a save that can
/// be repaired, the button that asks the server to lift the ban.
/// </summary>
public class CheaterWindow : Window
{
    public UILabel messageLabel;
    public GameObject repairButton;

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, contentParams);
        messageLabel.text = (string)contentParams["message"];
        NGUITools.SetActive(repairButton, (bool)contentParams["needButton"]);
    }

    public void OnRepairClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        TimeTraveler.instance.RepairSave();
    }
}
