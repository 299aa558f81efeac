/*
 * Tile for one level-up reward; when pressed, it asks the level-up window, looked up on each
 * enable, to show a tip for its sid.
 */
using UnityEngine;

public class LevelUpItem : MonoBehaviour
{
	public int sid;
	public UILabel titleLabel;
	public UI2DSprite sprite;
	private LevelUpWindow window;

	void OnEnable()
	{
		this.window = (WindowManager.instance.GetWindow(WindowUtility.levelUpWindow) as LevelUpWindow);
	}

	public void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			this.window.ShowTipIfPressed(base.gameObject, this.sid.ToString());
		}
	}
}
