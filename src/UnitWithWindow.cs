using System.Collections;

public class UnitWithWindow : Unit
{
    public string windowName;

    //world, friend, neighbor world, !!! not random neighbor !!!
    // false = open only for owner(cat, decor...), allow open for friend's units(resources...)
    public bool canOpenWithFriends;

    public override void Clicked()
    {
        // In a friend's world only units marked canOpenWithFriends respond.
        if (!this.canOpenWithFriends && WorldManager.instance.IsFriendWorld)
        {
            return;
        }

        // Skips queueing when this window is already open, so repeated taps do not stack copies.
        if (WindowManager.instance.IsWindowOpen(this.windowName) == false)
        {
            var argumetns = new Hashtable();
            argumetns.Add("unit", this);
            argumetns.Add("sid", this.sid);
            WindowManager.instance.AddWindowToQueue(this.windowName, WindowPriority.Normal, argumetns);
        }
    }
}
