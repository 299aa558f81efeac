/*
 * One category tab in the shop window. InitButton sets its icon and the owning window, then shows
 * it inactive. A click reports the category back to the window. The window decides which tab to
 * make active.
 */
using UnityEngine;

public class ChooseItemTypeButton : MonoBehaviour
{
	public UISprite BackgroundSprite;
	public UISprite IconSprite;

	public int     BackgroundSpriteDepth_Active   = 30;
	public int     BackgroundSpriteDepth_Inactive = 15;

	public string  BackgroundSpriteActiveName     = "ActiveTab";
	public string  BackgroundSpriteInactiveName   = "Tab";

	/// <summary>
	/// Added on activation and subtracted on deactivation, relative to the current position each
	/// time.
	/// </summary>
	public Vector3 ActivePositionOffset = new Vector3(0, 4, 0);

	private ShopItemType _shopItemType;
	private ShopWindow   _shopWindow;
	
	public ShopItemType ShopItemType
	{
		get { return _shopItemType; }
	}
	
	public void Awake()
	{

	}

	public void InitButton(ShopItemType itemType, ShopWindow parentWindow)
	{
		string iconSpriteName = string.Empty;
		
		// If the type has no entry in the dictionary, TryGetValue sets the name to null.
		ShopWindow.IconsSpriteNames.TryGetValue(itemType, out iconSpriteName);
		this.IconSprite.spriteName = iconSpriteName;
		this.IconSprite.MakePixelPerfect();

		_shopItemType = itemType;
		_shopWindow   = parentWindow;

		MakeInactive();
	}

	/// <summary>
	/// Only here is the click sound played; MakeInactive is silent.
	/// </summary>
	public void MakeActive()
	{
		SoundManager.Instance.PlaySingle("Click");
		SetSpriteActive();
	}

	public void MakeInactive()
	{
		SetSpriteInactive();
	}

	public void OnClick()
	{
		_shopWindow.OnChooseItemCategory(this.ShopItemType);
	}

	public void SetSpriteActive()
	{
		this.BackgroundSprite.spriteName = this.BackgroundSpriteActiveName;
		this.BackgroundSprite.depth      = this.BackgroundSpriteDepth_Active;

		string iconSpriteName = string.Empty;
		ShopWindow.IconsSpriteNames.TryGetValue(this.ShopItemType, out iconSpriteName);
		this.IconSprite.spriteName = iconSpriteName;
		this.IconSprite.MakePixelPerfect();

		// Moves by the offset relative to where the sprite now sits, so repeated calls of the same
		// method keep moving it.
		this.BackgroundSprite.transform.localPosition += this.ActivePositionOffset;
	}

	public void SetSpriteInactive()
	{
		this.BackgroundSprite.spriteName = this.BackgroundSpriteInactiveName;
		this.BackgroundSprite.depth      = this.BackgroundSpriteDepth_Inactive;
		this.IconSprite.MakePixelPerfect();
		this.BackgroundSprite.transform.localPosition -= this.ActivePositionOffset;
	}
}
