/*
 * A chapter popup with three modes chosen by contentParams["status"]. The start mode shows the
 * chapter target, the finish mode grants and lists the chapter bonus, and the story mode shows the
 * quest target. OpenWindow first loads the chapter and quest entries by id from GameData's JSON.
 * Each mode then activates the panel of the matching name in chapterObjests, loads a character
 * portrait from Resources and resizes the background. GetReward spawns one flying CollectedItem
 * per reward entry. CloseWindow unloads the portrait and clears the spawned reward cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class QuestWindowChapter : Window
{
	[SerializeField] GameObject[] chapterObjests;
	[SerializeField] GameObject chapterFinish;
	[SerializeField] UI2DSprite characterSprite;
    [SerializeField] UILabel titleLabel;
	[SerializeField] UILabel descriptionLabel;
	[SerializeField] UILabel targetText;
	[SerializeField] UI2DSprite targetSprite;
	[SerializeField] UILabel targetButtonLabel;
	[SerializeField] UILabel rewardText;
	[SerializeField] UILabel rewardButtonText;
	[SerializeField] GameObject collectedItem;
	[SerializeField] GameObject rewardItem;
	[SerializeField] GameObject rewardGrid;
	[SerializeField] UISprite backgroundSprite;
	[SerializeField] UISprite questRewardBacking;
	[SerializeField] UISprite roundBacking;
    [SerializeField] UI2DSprite storyTargerSprite;
    [SerializeField] UILabel storyTargerDescriptionLabel;
    [SerializeField] UILabel storyButtonLabel;

	/// <summary>
	/// Holds the portrait that ShowPersonage loaded, so CloseWindow can detach and unload it.
	/// </summary>
	Sprite loadedSprite;
	string chapterId;
	string questId;
	JsonData chapterData;
	JsonData questData;
	/// <summary>
	/// Only ChapterFinish fills this. GetReward iterates it, so it stays null unless the finish
	/// mode has run.
	/// </summary>
	Dictionary<int, int> reward;
	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		// The base receives null, so only this override reads contentParams.
		base.OpenWindow(id, null);
		// contentParams must be non-null and hold both ids; an unknown id makes the JSON lookup
		// throw.
		chapterId = contentParams["chapterId"] as String;
		questId = contentParams["questId"].ToString();
		chapterData = GameData.instance.jsonData["chapters"][chapterId];
		questData = GameData.instance.jsonData["quests"][questId];
	
		// With no status or an unknown one, no panel is switched and no portrait is loaded, but
		// the scale tween still runs.
		if (contentParams.ContainsKey("status"))
		{
			switch ((contentParams["status"] as string))
			{
				case "start":
					ChapterStart();
					break;
				case "finish":
					ChapterFinish();
					break;
                case "story":
                    ChapterStory();
                    break;
			}
		}
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

	void ChapterStart()
	{
		SwitchChapterType("StartPanel");
		ShowPersonage();

		// The target id is stored in the JSON and parsed with Int32.Parse, which throws
		// FormatException on a non-numeric value.
		var targetID = chapterData["target"].ToString();
		targetText.text = Lang.localeDictionary["flash:1426177901851"] + " " + Lang.GetTitle(Int32.Parse(targetID));
		targetSprite.sprite2D = SpriteManager.instance.GetSprite(Int32.Parse(targetID));
		SpriteManager.MakeSpritePerfect(targetSprite, 120, 120);
		targetButtonLabel.text = Lang.localeDictionary["flash:1424770409895"];
		titleLabel.text = chapterData["title"].ToString();
		descriptionLabel.text = chapterData["description"].ToString();

		SetWindowSize();
	}

	void ChapterFinish()
	{
		SwitchChapterType("FinishPanel");
		ShowPersonage();

		reward = new Dictionary<int, int>();

		// Each bonus key is parsed as a material id and each value as a count. For example,
		// {"5":"100"} becomes reward[5] = 100.
		foreach (string key in chapterData["bonus"].Keys)
		{
			reward.Add (Int32.Parse(key), Int32.Parse(chapterData["bonus"][key].ToString()));
		}

		// The bonus is added to Stock as soon as the finish panel opens. GetReward itself makes no
		// Stock call.
		Stock.instance.AddAll (reward);

		foreach (var item in reward)
		{
			GameObject ob = NGUITools.AddChild(rewardGrid, rewardItem);
			ob.GetComponent<UI2DSprite>().sprite2D = SpriteManager.instance.GetSprite(item.Key);
			ob.GetComponentInChildren<UILabel>().text = item.Value.ToString();
			objectsToClear.Add(ob);
		}
		rewardGrid.GetComponent<UIGrid>().Reposition();

		rewardText.text = Lang.localeDictionary["flash:1382952380000"];
		rewardButtonText.text = Lang.localeDictionary["flash:1404394519330"];

		titleLabel.text = questData["title"].ToString();
		descriptionLabel.text = questData["description"].ToString();

		SetWindowSize();
	}

    void ChapterStory() {
		SwitchChapterType("StoryPanel");
		ShowPersonage();

		// The story mode reads the target, title and description from the quest entry instead of
		// the chapter entry.
		var targetID = questData["target"].ToString();
        storyTargerDescriptionLabel.text = Lang.localeDictionary["flash:1426177901851"] + Lang.GetTitle(Int32.Parse(targetID));
		storyTargerSprite.sprite2D = SpriteManager.instance.GetSprite(Int32.Parse(targetID));
        UnityEngine.Debug.LogError(targetID);
        storyButtonLabel.text = Lang.localeDictionary["flash:1424770409895"];
        titleLabel.text = questData["title"].ToString();
        descriptionLabel.text = questData["description"].ToString();

		SetWindowSize();
	}

	/// <summary>
	/// Panels are matched by GameObject name, so they must be named "StartPanel", "FinishPanel" and
	/// "StoryPanel". Every other object in the array is deactivated.
	/// </summary>
	void SwitchChapterType(string enableObjName)
	{
		foreach (var obj in chapterObjests)
		{
			if (obj.name == enableObjName)
			{
				NGUITools.SetActive(obj, true);
			}
			else
			{
				NGUITools.SetActive(obj, false);
			}
		}
	}

	public void BeginChapter()
	{
		SoundManager.Instance.PlaySingle("Click");
		CloseWindow();
	}

	public void GetReward()
	{
		SoundManager.Instance.PlaySingle("Click");

		OverDepthItems.instance.SetActive(true);

		foreach (var item in reward)
		{
		    // collectedItem is the prefab itself. sid and achievement are set on it before
		    // AddChild, so each spawned copy carries the values for its reward.
		    GameObject collectedObj = collectedItem;
		    collectedObj.GetComponent<CollectedItem>().sid = item.Key;
		    collectedObj.GetComponent<CollectedItem>().achievement = false;
            collectedObj = NGUITools.AddChild(OverDepthItems.instance.gameObject, collectedObj);
            // Each copy starts at the window position, shifted by up to 0.2 in x and y, so several
            // rewards do not sit exactly on top of each other.
            collectedObj.transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f), 0);

            CollectedItem collectedItemScript = collectedObj.GetComponent<CollectedItem>();
  
		    collectedItemScript.StartCoroutine(collectedItemScript.boom(false, Vector3.zero, 1.5f, 0));
            OverDepthItems.instance.LastObjectSpawned(collectedObj);
        }
	    // The window closes right after spawning, while the coroutines run on the spawned objects
	    // under OverDepthItems.
	    CloseWindow();
	}

    /// <summary>
    /// Without an argument, the portrait comes from the chapter's personage field. Unlisted values
    /// such as "5" fall back to the same image as "2".
    /// </summary>
    void ShowPersonage(string character = "") {
		if (string.IsNullOrEmpty(character))
		{
			character = chapterData["personage"].ToString();
		}

        switch(character)
        {
            case "1":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharChief");
				characterSprite.sprite2D = loadedSprite;
                break;
            case "2":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharProf");
				characterSprite.sprite2D = loadedSprite;
                break;
			case "3":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharGirl");
				characterSprite.sprite2D = loadedSprite;
				break;
			case "4":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharBoy");
				characterSprite.sprite2D = loadedSprite;
				break;
            case "6":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharSpirit");
				characterSprite.sprite2D = loadedSprite;
				break;
			case "8":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharZikimus");
				characterSprite.sprite2D = loadedSprite;
				break;
			case "10":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharShaman");
				characterSprite.sprite2D = loadedSprite;
				break;
			case "11":
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharZikimund");
				characterSprite.sprite2D = loadedSprite;
				break;
			default:
				loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/GoalsCharProf");
				characterSprite.sprite2D = loadedSprite;
                break;
        }
		SpriteManager.MakeSpritePerfect(characterSprite, 350, 550);
    }

	void SetWindowSize()
	{
		int height;

		// Which backing height counts depends on whether chapterFinish is active. For example, a
		// 100 description, a 40 title and a 200 backing give 390.
		if (chapterFinish.activeSelf)
		{
			height = descriptionLabel.height + questRewardBacking.height + titleLabel.height + 50;
		}
		else
		{
			height = descriptionLabel.height + roundBacking.height + titleLabel.height + 50;
		}

		backgroundSprite.SetDimensions(backgroundSprite.width, height);
	}

	public override void CloseWindow (bool CascadeClose = false)
	{
		// The sprite reference is cleared before UnloadAsset, so the UI no longer points at the
		// unloaded asset.
		characterSprite.sprite2D = null;
		Resources.UnloadAsset(loadedSprite);
		base.CloseWindow (CascadeClose);
		// The scale reset covers a close during the opening tween, as in the other windows.
		if (transform.localScale.x < 1)
		{
			transform.localScale = Vector3.one;
		}
		ClearObjects ();
	}
}
