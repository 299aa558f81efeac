/// <summary>
/// Queues the ship window on click or help, except in a friend's world, and help always reports
/// success.
/// </summary>
public class Tent : Unit {
  public override bool OnHelp(object param) {
      base.OnHelp(param);
      Clicked();
      return true;
  }

  public override void Clicked()
  {
      if (WorldManager.instance.IsFriendWorld)
          return;
      WindowManager.instance.AddWindowToQueue(WindowUtility.shipWindow, WindowPriority.Normal);
  }
}
