/// <summary>
/// Brings the camera to the quest's unit each time the quest window closes.
/// </summary>
public class CameraTipController : TipController
{
	private Unit unit;

	public void Initialize(Unit unit)
	{
		this.unit = unit;
	}

	public override void Handle(object param = null, int sid = 0)
	{
		Window.OnCloseWindow -= handleClose;
		Window.OnCloseWindow += handleClose;
	}

	public override void UnHandle()
	{
		Window.OnCloseWindow -= handleClose;
		Destroy(this);
	}

	private void handleClose(Window wnd, bool CascadeClose)
	{
		// Window objects carry the "(Clone)" suffix of their prefab.
		if (unit == null || wnd.name != WindowUtility.questWindow + "(Clone)")
		{
			return;
		}
		CameraScale.Instance.cameraControl.CenterToGameObject(unit.gameObject, true);
	}

	private void OnDestroy()
	{
		Window.OnCloseWindow -= handleClose;
	}
}
