/*
 * Checks the current Android update once asked: it sends the update's quest to QuestManager
 * whenever the stored quest id differs, and queues the update news window once per new update
 * time. The window is shown only to players at level 4 or higher in their own main world;
 * otherwise nothing is stored, so the check repeats on a later call. For example, stored time 100
 * and current 200 at level 5 stores 200 and queues the window, so the next call skips it.
 */
using System.Collections;
using UnityEngine;
using GameDataModel;
using SaveManagerNamespace;

public class UpdateNewsManager : MonoBehaviour
{
    private static UpdateNewsManager _instance;

    public static UpdateNewsManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<UpdateNewsManager>();

            return _instance;
        }
    }

	/// <summary>
	/// Query that we create when build update, specially for this.
	/// </summary>
	public int updateQuestId;

    //when player is get level - queue start showing
    private const int openLevelWindow = 4;

    /// <summary>
    /// Zero, and updateId null, until CheckMaxUpdate runs.
    /// </summary>
    int maxTime;

    public int MaxTime
    {
        get { return maxTime; }
    }

    string updateId;

    public string UpdateId
    {
        get { return updateId; }
    }

    public void CheckUpdatesInQuests()
    {
        CheckMaxUpdate();
    }

    void CheckMaxUpdate()
    {
        var updateManager = GameData.GetModel<UpdateDataModels>();

        maxTime = updateManager.GetCurrentUpdateTime("Android");

        updateId = updateManager.GetCurrentUpdateId("Android");

        updateQuestId = updateManager.GetUpdateData(updateId).Quest;
        // Runs before the level and world checks, so the quest is sent even when the window is not
        // shown.
        SendUpdateQuestToQuestManager();

        int openCount = (int)PrefsManager.GetObj(PrefsTypes.OpenCount);
        int onceAtDay = (int)PrefsManager.GetObj(PrefsTypes.OnceAtDay);
        int lastTime = (int)PrefsManager.GetObj(PrefsTypes.LastUpdateTime);

        // Gates are checked only for a newer update; the stored time is updated only after all of
        // them pass.
        if (lastTime < maxTime)
        {
            if (User.instance.userLevel < openLevelWindow)
                return;

            if (WorldManager.instance.IsFriendWorld)
                return;

            if (!WorldManager.instance.IsMainWorld)
                return;

            PrefsManager.SetObj(PrefsTypes.LastUpdateTime, maxTime);
            PrefsManager.SetObj(PrefsTypes.OpenCount, 1);
            int tommorowTime = UnixTime.instance.GetTommorowTime();
            PrefsManager.SetObj(PrefsTypes.OnceAtDay, tommorowTime);
            OpenWindow();

        }
    }

    //send the new update quest to the questmanager
    void SendUpdateQuestToQuestManager()
    {
        var quest = PrefsManager.GetObj(PrefsTypes.NewUpdateQ).ToString();
        // Compares as strings because the stored value is read back as an object.
        if (quest != updateQuestId.ToString())
        {
            PrefsManager.SetObj(PrefsTypes.NewUpdateQ, updateQuestId);
            QuestManager.instance.NewUpdateQuestComing(updateQuestId.ToString());
        }
    }

    void OpenWindow()
    {
        // Invoked by method name, so renaming InvokedOpenWindow silently stops the window from
        // opening.
        Invoke("InvokedOpenWindow", 2f);
    }

    void InvokedOpenWindow()
    {
        Hashtable hash = new Hashtable();
        // The window receives the update id under the "updateId" key.
        hash.Add("updateId", updateId);
        WindowManager.instance.AddWindowToQueue(WindowUtility.updateNewsWindow, WindowPriority.Normal, hash);
    }
}
