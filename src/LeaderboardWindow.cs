/*
 * Lists player scores, highest first, as rows under a grid. Each opening adds one row per score
 * entry and registers it in objectsToClear. CloseWindow removes those rows through ClearObjects,
 * then asks the rating manager to check whether the rating has ended.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeaderboardWindow : Window
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private GameObject leaderboardItemPrefab;
	[SerializeField]
	private UIGrid laederboardItemsGrid;
	private List<LeaderboardItem> leaderboardItems;
	private List<int> ratingsOfCurrentRoom;

	private void Start()
	{
		SetLocales();
	}

	private void SetData()
	{
		ratingsOfCurrentRoom = GameRatingManager.instance.GetAllRatingsOfRoom;
		leaderboardItems = new List<LeaderboardItem>();
	}

	private void SetLocales()
	{
		titleLabel.text = Lang.localeDictionary["flash:1524663434409"];
	}

	private void Initialization()
	{
		InitializationLeaderboardItems();
	}

	private void InitializationLeaderboardItems()
	{
		// Sorted descending by Score, so the list index is the 0-based rank passed to each row.
		List<GameRatingManager.PlayersScoreData> list = GameRatingManager.instance.playersScore.OrderByDescending((GameRatingManager.PlayersScoreData x) => x.Score).ToList();
		foreach (GameRatingManager.PlayersScoreData item in list)
		{
			LeaderboardItem component = NGUITools.AddChild(laederboardItemsGrid.gameObject, leaderboardItemPrefab).GetComponent<LeaderboardItem>();
			objectsToClear.Add(component.gameObject);
			component.InitializationPlayerScore(list.IndexOf(item), item);
		}
		// The grid is enabled only after all rows are added.
		laederboardItemsGrid.enabled = true;
	}

	private void Close()
	{
		CloseWindow();
	}

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		Initialization();
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		ClearObjects();
		GameRatingManager.instance.CheckEndRating();
	}
}
