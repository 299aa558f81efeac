/*
 * Holds the duck shooter mini game's saved state and the operations on it. Initialization rebuilds
 * a DuckShooterSaveData from the MiniGameSave node of the user JSON. If parsing fails or the
 * stored id differs from the current mini game id, it creates a fresh save with that id and the
 * configured start lives instead. Windows then change that save through AddScores, TakeReward and
 * UseStartLife, and GetSave returns the same object for persisting. Reward counts come from
 * comparing the saved score with the configured reward thresholds.
 */
using UnityEngine;
using System;
using LitJson;


public class DuckShooterMiniGame : IMiniGame
{
	public DuckShooterSaveData miniGameSave;

	/// <summary>
	/// Static, so it is shared by every instance; each Initialization sets it to whether the
	/// configured Icon equals "Night".
	/// </summary>
	public static bool IsNightSkin;

	public void Initialization()
	{
		// An id of 0 returns before the save is touched, so miniGameSave keeps its earlier value,
		// which is null if Initialization never got further.
		if(MiniGameManager.instance.minigameId==0)
		{
			Debug.LogError("duck shooter fail initialization");
			return;
		}

		// Any exception in this block lands in the catch below, whether from a missing key, a
		// non-numeric value or the mismatched id thrown on purpose.
		try
		{
			JsonData rawSaveData = SceneGameData.instance.userJsonFile["MiniGameSave"];
			Debug.Log ("Duck shooter save:");
			Debug.Log (JsonMapper.ToJson(rawSaveData));

			miniGameSave = new DuckShooterSaveData ();
			miniGameSave.miniGameId = int.Parse(rawSaveData["miniGameId"].ToString());
			miniGameSave.score = int.Parse(rawSaveData["score"].ToString());
			miniGameSave.rewardTaken = int.Parse(rawSaveData["rewardTaken"].ToString());
			miniGameSave.startLifes = int.Parse(rawSaveData["startLifes"].ToString());
			miniGameSave.level = int.Parse(rawSaveData["level"].ToString());

			if(miniGameSave.miniGameId!=MiniGameManager.instance.minigameId)
			{
				// Empties the stored node inside userJsonFile before throwing, so its old fields
				// are dropped from the user data as well.
				rawSaveData.Clear();

				throw new System.Exception("save data is outdated");
			}
		}catch
		{
			Debug.LogWarning("MiniGame save data is null or outdated. New save created");
			miniGameSave = new DuckShooterSaveData ();
			miniGameSave.miniGameId = MiniGameManager.instance.minigameId;
			miniGameSave.startLifes = MiniGameManager.instance.GetMiniGameData.duckShooterData.StartLifes;
		}

		IsNightSkin = MiniGameManager.instance.GetMiniGameData.duckShooterData.Icon == "Night";
	}

	public void OpenWindow()
	{
		WindowManager.instance.AddWindowToQueue(WindowUtility.duckShooterMainWindow, WindowPriority.Normal, null);
	}

	public object GetSave()
	{
		Debug.Log("DuckShooter MiniGame Save:\n" + Newtonsoft.Json.JsonConvert.SerializeObject(miniGameSave));

		return miniGameSave;
	}

	public void AddScores(int value)
	{
		var data = GameRatingManager.instance.GetGameRatingData.gameRatingData;

		// Only a positive value is also added to the rating material stock; a negative value
		// lowers the saved score alone.
		if (value > 0)
		{
			Stock.instance.Add(data.RatingMaterialSid, value);
		}		

		var result = Stock.instance.GetMaterialCount(data.RatingMaterialSid);

		miniGameSave.score += value;
	}

	public void TakeReward()
	{
		miniGameSave.rewardTaken++;
	}

	public void UseStartLife()
	{
		// Keeps startLifes from going below zero.
		if (miniGameSave.startLifes > 0)
		{
			miniGameSave.startLifes--;
		}
	}

	public int GetRewardsWin()
	{
		var data = MiniGameManager.instance.GetMiniGameData.duckShooterData;
		var result = 0;

		// Counts the reward thresholds the saved score has reached; with thresholds 100, 300 and
		// 600 and a score of 350 the result is 2.
		for (int i = 0; i < data.DuckShooterRewards.Count; i++)
		{
			if (miniGameSave.score >= data.DuckShooterRewards[i].Score)
			{
				result++;
			}
		}

		return result;

	}

	public int GetRewardWaitTaken()
	{
		// Earned minus claimed, so 2 earned with rewardTaken 1 leaves 1 waiting.
		return GetRewardsWin() - miniGameSave.rewardTaken;
	}
}
