/// <summary>
/// Sits on the quest tip window: a click on the tip shows the quest's unit, and the tip goes away
/// with the quest.
/// </summary>
public class QuestTipsController : TipController
{
	private Unit unit;
	private QuestTipWindow tipWindow;

	/// <summary>
	/// param is the quest's unit, sid the quest id.
	/// </summary>
	public override void Handle(object param = null, int sid = 0)
	{
		unit = param as Unit;
		tipWindow = GetComponent<QuestTipWindow>();
		if (tipWindow != null)
		{
			tipWindow.ClickEvent -= OnTipClick;
			tipWindow.ClickEvent += OnTipClick;
		}
	}

	public override void UnHandle()
	{
		if (tipWindow != null)
		{
			tipWindow.ClickEvent -= OnTipClick;
		}
		Destroy(gameObject);
	}

	private void OnTipClick(object sender, System.EventArgs e)
	{
		if (unit == null)
		{
			return;
		}
		SoundManager.Instance.PlaySingle("Click");
		CameraScale.Instance.cameraControl.CenterToGameObject(unit.gameObject, true);
	}
}
