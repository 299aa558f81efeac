/*
 * A unit whose window is the helper's simple window of the update type for its sid.
 */
using UnityEngine;

public class UnavailableUnit : Unit
{
    public override void OpenWindow()
    {
        WindowManager.instance.helper.OpenSimpleWindow(sid, WindowPriority.Normal, null, SimpleWindowType.Update);
    }
}
