/*
 * Puts an arrow tip on a window's tip button while that window is open. Initialize stores the
 * settings, and Handle subscribes to window open or full-load events plus close. handleOpen places
 * the arrow, handleClose destroys it, and UnHandle unsubscribes everything, destroys any arrow and
 * removes the component.
 */
using UnityEngine;

public class UIArrowController : TipController
{

	private string windowName;
	private GameObject arrowPrefab;
	private ArrowUITip.Direction direction;
	private Tip arrow;
	private int maxLvl;
	private bool needFullInit;
	private Unit unit;

	public void Initialize(string windowName, GameObject arrowPrefab, ArrowUITip.Direction direction, Unit unit, bool needFullInit = false,  int maxLvl = -1)
	{
		// Unity names instantiated objects with a "(Clone)" suffix, so the stored name matches the
		// opened window's name.
		this.windowName = windowName +"(Clone)";
		this.arrowPrefab = arrowPrefab;
		this.direction = direction;
		this.maxLvl = maxLvl;
		this.needFullInit = needFullInit;
		this.unit = unit;
	}

	public override void Handle(object param = null, int sid = 0)
	{
		if(needFullInit)
		{
			Window.windowLoadFully += handleLoadFully;
		}
		else
		{
			Window.OnOpenWindow += handleOpen;
		}

		Window.OnCloseWindow += handleClose;
	}

	public override void UnHandle()
	{
		if(needFullInit)
		{
			Window.windowLoadFully -= handleLoadFully;
		}
		else
		{
			Window.OnOpenWindow -= handleOpen;
		}

		Window.OnCloseWindow -= handleClose;

		if(arrow != null)
		{
			Destroy(arrow.gameObject);
		}

		Destroy(this);
	}

	private void handleLoadFully(object sender, System.EventArgs e)
	{
		var wnd = sender as Window;
		handleOpen(wnd);
	}

	private void handleOpen(Window wnd = null)
	{
		// The level check runs for every opened window before the name match, so any open past
		// maxLvl removes the controller; -1 disables the check.
		if(maxLvl != -1 && User.instance.userLevel > maxLvl)
		{
			UnHandle();
			return;
		}

		if(wnd == null || wnd.name != windowName)
			return;

		// The matching window is cast to IButtonTip, and the first UISprite found under its button
		// sizes the arrow.
		IButtonTip btn = wnd as IButtonTip;
		GameObject creator = btn.GetButtonForTip;

		UISprite sprite = creator.GetComponentInChildren<UISprite>();

		arrow = Tip.PutTipUI(sprite.gameObject, arrowPrefab, "parSize", new Vector2((float)sprite.width, (float)sprite.height), "dir", direction);
	}

	private void handleClose(Window wnd, bool CascadeClose)
	{
		if(wnd.name == windowName && arrow != null)
		{
			Destroy(arrow.gameObject);
		}
	}
}
