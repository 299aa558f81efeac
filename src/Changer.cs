/*
 * On start, a unit whose changer config asks for it creates a unit of the new sid at its grid
 * position, then destroys itself. Otherwise it stays, and opening it queues the notFindWindow.
 */
using GameDataModel;
using UnityEngine;




public class Changer : Unit
{
    public override void Start()
    {
        base.Start();
        ChangerData changer = GameData.GetModel<ChangerDataModel>().GetChanger(sid);
        if (changer.needChange)
        {
            ChangeOnNew(changer.newSID);
            return;
        }
    }

    void ChangeOnNew(int newSID)
    {
        // A zero target sid is logged and the unit is kept.
        if (newSID.Equals(0))
        {
            CustomLogger.DebugLogger.Log(this, "Input SID is zero! Changer can change on default SID!",
                CustomLogger.LogColor.Red);
            return;
        }

        UnitsCreator.CreateUnit(newSID, replace.positionInGrid);
        WorldManager.instance.DestroyUnit(replace);
        DestroyImmediate(this);
    }

    public override void OpenWindow()
    {
        WindowManager.instance.AddWindowToQueue(WindowUtility.notFindWindow, WindowPriority.Normal, null);
    }
}
