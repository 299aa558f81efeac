using UnityEngine;

/// <summary>
/// Finger shown in a window each time it opens for the quest's unit: it slides from the start to
/// the finish point, or taps the start point when there is no finish. appendix is the offset of the
/// fingertip from the finger's pivot.
/// </summary>
public class FingerSlideWindowController : TipController
{
	private string windowName;
	private Unit unit;
	private GameObject fingerPrefab;
	private Vector3 appendix;
	private Vector3 startPos;
	private Vector3 finishPos;
	private Tip finger;

	public void Initialize(string windowName, Unit unit, GameObject fingerPrefab, Vector3 appendix, Vector3 startPos, Vector3 finishPos = default(Vector3))
	{
		// Window objects are compared by GameObject name, and instantiated prefabs carry the
		// "(Clone)" suffix.
		this.windowName = windowName + "(Clone)";
		this.unit = unit;
		this.fingerPrefab = fingerPrefab;
		this.appendix = appendix;
		this.startPos = startPos;
		this.finishPos = finishPos;
	}

	public override void Handle(object param = null, int sid = 0)
	{
		Window.OnOpenWindow += handleOpen;
		Window.OnCloseWindow += handleClose;
	}

	public override void UnHandle()
	{
		Window.OnOpenWindow -= handleOpen;
		Window.OnCloseWindow -= handleClose;
		RemoveFinger();
		Destroy(this);
	}

	private void handleOpen(Window wnd)
	{
		if (wnd == null || wnd.name != windowName)
			return;
		// The window must have been opened for this controller's unit.
		if (unit == null || RaycastThrow.Instance.pickedUnit != unit.gameObject)
			return;

		RemoveFinger();
		if (finishPos == Vector3.zero)
		{
			finger = Tip.PutTipUI(wnd.gameObject, fingerPrefab, "locPos", startPos + appendix, "tweenType", FingerTip.TweenType.Click);
		}
		else
		{
			finger = Tip.PutTipUI(wnd.gameObject, fingerPrefab, "from", startPos + appendix, "to", finishPos + appendix, "tweenType", FingerTip.TweenType.Slide);
		}
	}

	private void handleClose(Window wnd, bool CascadeClose)
	{
		if (wnd.name == windowName)
		{
			RemoveFinger();
		}
	}

	private void RemoveFinger()
	{
		if (finger != null)
		{
			Destroy(finger.gameObject);
			finger = null;
		}
	}

	private void OnDestroy()
	{
		Window.OnOpenWindow -= handleOpen;
		Window.OnCloseWindow -= handleClose;
	}
}
