using UnityEngine;

/// <summary>
/// One item opened by an update in the news window; a click shows its tooltip.
/// </summary>
public class UpdateWindowItem : MonoBehaviour
{
	public UI2DSprite sprite;
	public UILabel titleLabel;
	public int sid;

	private void OnClick()
	{
		// The tooltip is parented to the item's grandparent, as in the other item lists.
		ToolTipManager.instance.ShowToolTipBySidAuto(transform.parent.parent.gameObject, gameObject, sid.ToString(), Vector2.zero, Vector2.zero, true);
	}
}
