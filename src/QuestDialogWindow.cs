/*
 * Shows a quest's dialog text with a character picture and enables the OK button after a delay.
 * When several dialog quests arrive together, the window shows the first one. On close it
 * completes that quest and queues a new window with the rest, so each close moves one quest down
 * the list. The picture loaded for a quest is unloaded again in CloseWindow.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class QuestDialogWindow : Window
{
    
    public UILabel titleLabel;
    public UILabel messageLabel;
    public UILabel okButtonLabel;
    public UI2DSprite characterSprite;

    private Sprite _loadedSprite;

    /// <summary>
    /// Quest shown now; CloseWindow completes it.
    /// </summary>
    private int qid;
    /// <summary>
    /// Quests still to show, starting with qid.
    /// </summary>
    private List<int> dialogQuests;

    public void Initialization(int questId)
    {
        qid = questId;
        var data = GameData.GetModel<GameDataModel.QuestDataModel>().GetQuest(questId);
        titleLabel.text = Lang.localeDictionary[data.title];
        messageLabel.text = Lang.localeDictionary[data.description];
        SetPersonage(data.character);
        SetLocales();
        // The OK button is hidden in SetLocales and comes back after 1.5 seconds.
        StartCoroutine(ShowButtonWithDelay());
    }

    private void SetLocales()
    {
        // The button is the label's parent object; hiding it stops the dialog from being dismissed
        // at once.
        NGUITools.SetActive(okButtonLabel.transform.parent.gameObject, false);
        okButtonLabel.text = Lang.localeDictionary["flash:1382952380242"];
    }

    private void SetPersonage(int personageID)
    {
        // The picture path is built from the character number of the quest data.
        var charId = "BigSprites/Quests/QuestPic_v_" + personageID;
        _loadedSprite = Resources.Load<Sprite>(charId);
        characterSprite.sprite2D = _loadedSprite;
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        // QuestManager hands the dialog quests that opened together as "dialogQuests", a single one as a boxed int "questId".
        dialogQuests = contentParams["dialogQuests"] as List<int> ?? new List<int> { (int)contentParams["questId"] };
        Initialization(dialogQuests[0]);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", .5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        characterSprite.sprite2D = null;
        Resources.UnloadAsset(_loadedSprite);
        base.CloseWindow(CascadeClose);
        // Restores full scale when a close interrupts the opening tween.
        if (transform.localScale.x < 1)
        {
            transform.localScale = Vector3.one;
        }

        // The close event fires before the quest is completed.
        QuestManager.instance.CallNoneMissionsQuestCloseEvent(this, new QuestEventArgs() { QuestID = qid, });
        QuestManager.instance.CompleteQuest(qid);
        // Queues the remaining quests at high priority. For example, [5, 8, 9] shows 5, then
        // queues [8, 9], then [9], and the last close queues nothing.
        if (dialogQuests.Count > 1)
            WindowManager.instance.AddWindowToQueue(WindowUtility.questDialogWindow, WindowPriority.High,
                new Hashtable { { "dialogQuests", dialogQuests.GetRange(1, dialogQuests.Count - 1) } });
    }

    private IEnumerator ShowButtonWithDelay()
    {
        yield return new WaitForSeconds(1.5f);
        NGUITools.SetActive(okButtonLabel.transform.parent.gameObject, true);
    }
}
