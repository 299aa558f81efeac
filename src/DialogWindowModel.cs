/*
 * Turns a list of quest ids into a queue of dialog lines and hands them out in order. Each quest's
 * character becomes a sprite path and its description the text key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using UnityEngine;

public class DialogWindowModel
{
    private readonly Queue<DialogItemDTO> _dialogs;

    public DialogWindowModel(QuestDataModel questsDataSO, List<int> questIDs)
    {
        if (questIDs == null)
        {
            throw new ArgumentNullException("DialogWindowModel! questIDs is null");
        }

        if (questsDataSO == null)
        {
            throw new ArgumentNullException("DialogWindowModel! QuestsDataSO is null");
        }

        // The queue keeps the order of questIDs.
        _dialogs = new Queue<DialogItemDTO>(questIDs.Count);
        ConvertToDialogItemsDTO(questsDataSO, questIDs);
    }

    private void ConvertToDialogItemsDTO(QuestDataModel questsDataSO, List<int> questIDs)
    {
        foreach (int questID in questIDs)
        {
            // Each id is looked up in the quest data; the line stores the quest's character and
            // description.
            QuestData quest = questsDataSO.GetQuest(questID);

            var dailyData = new DialogItemDTO
            {
                CharacterSpriteName = "BigSprites/Quests/QuestPic_" + quest.character,
                DialogText = quest.description
            };

            _dialogs.Enqueue(dailyData);
        }
    }

    /// <summary>
    /// Dequeues up to questCount lines: with 3 queued, asking for 1 returns one line and leaves 2;
    /// with none left it returns an empty list.
    /// </summary>
    public List<DialogItemDTO> GetDialogQuests(int questCount)
    {
        var questResult = new List<DialogItemDTO>(questCount);
        // questResult is new and empty, so the loop always starts at 0.
        for (int i = questResult.Count; i < questCount; i++)
        {
            if (_dialogs.Count != 0)
            {
                DialogItemDTO daily = _dialogs.Dequeue();
                questResult.Add(daily);
            }
            else
                break;
        }
        return questResult;
    }
}
