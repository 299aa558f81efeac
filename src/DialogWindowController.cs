/*
 * Runs a quest dialog window: on open it builds a DialogWindowModel queue from the "dialogQuests"
 * ids and shows the first line. Each UpdateDialogs call takes the next line from the queue and
 * passes it to the view, closing the window once the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomLogger;
using GameDataModel;
using UnityEngine;

public class DialogWindowController : Window
{
    [SerializeField]
    private DialogWindowView view;

    private DialogWindowModel _model;

    private void Initialize(List<int> dialogQuests)
    {
        var quests = GameData.GetModel<QuestDataModel>();
        _model = new DialogWindowModel(quests, dialogQuests);
        
        // Takes one line; an empty list means no quest ids were given, which is only logged.
        List<DialogItemDTO> daili = _model.GetDialogQuests(1);
        if (daili.Count != 0)
            view.Initialize(daili[0]);
        else
            DebugLogger.Log(null, "Failed to initialize DialogWindowView!", LogColor.red, LogPriority.low);
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        NGUITools.SetActive(gameObject, true);

        // The parameter must be a List<int>; anything else becomes null and throws below.
        var dialogQuests = contentParams["dialogQuests"] as List<int>;
        if (dialogQuests == null)
        {
            throw new ArgumentNullException("DialogWindowController! DialogQuests is null");
        }

        Initialize(dialogQuests);
    }

    public void UpdateDialogs()
    {
        // Each call consumes one queued line.
        List<DialogItemDTO> daili = _model.GetDialogQuests(1);
        if (daili.Count == 0)
        {
            CloseWindow();
        }
        else
            view.UpdateDialogs(daili[0]);
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
    }
}
