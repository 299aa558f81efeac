/*
 * Shows the player's rating score and the list of materials that can be exchanged for points.
 * Awake caches the rating data and title, and OpenWindow builds the items, shows the score, loads
 * the picture and asks the server for the player's room. When GameRatingManager raises OnGetRoom,
 * the leaderboard button is shown, and after the rating has ended the leaderboard either opens or
 * the rating is wrapped up. Stock updates refresh the score while the window is enabled.
 */
using System.Collections;
using GameDataModel;
using System.Linq;
using UnityEngine;

public class PointsWindow : Window
{
	
	[SerializeField] private UILabel titleLabel;

	[SerializeField] private UILabel scoreLabel;

	[SerializeField] private UI2DSprite otterSprite;

	[SerializeField] private GameObject leaderboardButton;

	[SerializeField] private GameObject pointsItemPrefab;

	[SerializeField] private UIGrid pointsItemGrid;

	/// <summary>
	/// Cached once in Awake, so later opens reuse the same rating data object.
	/// </summary>
	private GameRatingData gameRatingData;
	/// <summary>
	/// Kept so CloseWindow can unload the same asset it loaded.
	/// </summary>
	private Sprite loadedSprite;

	void Awake()
	{
		SetData();
		SetLocales();
	}

	private void SetData()
	{
		gameRatingData = GameRatingManager.instance.GetGameRatingData.gameRatingData;
	}

	private void SetLocales()
	{
		titleLabel.text = Lang.localeDictionary["flash:1524663447240"];
	}

	private void Initialization()
    {
		InitializationPointItems();
		UpdateLocales();
		LoadSprite();
		// The server request runs last; its answer comes back through OnGetRoom into
		// GetLeaderboardButton.
		IdentifyRoom();
	}

	private void IdentifyRoom()
    {
		GameRatingManager.instance.GetRoomByFkFromServer();
	}

	private void UpdateLocales()
	{
		// The score is the stock count of the rating material.
		scoreLabel.text = Stock.instance.GetMaterialCount(gameRatingData.RatingMaterialSid).ToString();
	}

	private void LoadSprite()
	{
		loadedSprite = Resources.Load<Sprite>("BigSprites/LevelUp/LevelUp");
		otterSprite.sprite2D = loadedSprite;
	}

	private void UnloadSprite()
	{
		otterSprite.sprite2D = null;
		Resources.UnloadAsset(loadedSprite);
	}

	private void InitializationPointItems()
	{
		if (gameRatingData.ExchangeMaterials != null)
		{
			for (int i = 0; i < gameRatingData.ExchangeMaterials.Count; i++)
			{
				var item = NGUITools.AddChild(pointsItemGrid.gameObject, pointsItemPrefab).GetComponent<PointsItem>();
				// Registered in objectsToClear so ClearObjects removes the items when the window
				// closes.
				objectsToClear.Add(item.gameObject);
				item.Initialization(gameRatingData.ExchangeMaterials[i].FromSid, gameRatingData.ExchangeMaterials[i].ToCount, gameRatingData);
			}
		}

		pointsItemGrid.enabled = true;
	}

	public void OpenLeaderboardWindow()
    {
		// Closes this window first when it is open, so the leaderboard is not opened on top of it.
		if (WindowManager.instance.IsWindowOpen(WindowUtility.pointsWindow))
        {
			CloseWindow();
		}

		GameRatingManager.instance.OpenLeaderboardWindow();
	}

	private void GetLeaderboardButton()
	{
		NGUITools.SetActive(leaderboardButton, true);

		// Until the rating has ended, the button is only made visible.
		if (GameRatingManager.instance.isRatingEnd)
        {
			// A room id longer than two characters counts as a valid room and opens the
			// leaderboard.
			if (GameRatingManager.instance.currentRoomId != string.Empty && GameRatingManager.instance.currentRoomId.Length > 2)
			{
                GameRatingManager.instance.OpenLeaderboardWindow();
			}
			else
			{
				// Without a valid room, the value under the first save key is set to 1, the
				// end-of-rating check runs again and the window closes.
				GameRatingManager.instance.gameRatingSave[GameRatingManager.instance.gameRatingSave.Keys.First()] = 1;
				GameRatingManager.instance.CheckEndRating();
				CloseWindow();
			}
		}
    }

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		Initialization();
	}

	/// <summary>
	/// Items are cleared and the sprite unloaded before the base close runs.
	/// </summary>
	public override void CloseWindow(bool CascadeClose = false)
	{
		ClearObjects();
		UnloadSprite();
		base.CloseWindow(CascadeClose);
	}

	/// <summary>
	/// Subscriptions are paired with OnDisable, so a hidden window gets neither room nor stock
	/// updates.
	/// </summary>
	private void OnEnable()
	{
		GameRatingManager.instance.OnGetRoom += GetLeaderboardButton;
		Stock.OnStockUpdate += this.UpdateLocales;
	}

	private void OnDisable()
	{
		Stock.OnStockUpdate -= this.UpdateLocales;
		GameRatingManager.instance.OnGetRoom -= GetLeaderboardButton;
	}

}
