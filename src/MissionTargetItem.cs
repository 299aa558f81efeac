/*
 * Shows one quest mission as a row with the target sprite, the localized title, have/need
 * progress, and buttons to search for the target or pay to skip it. Initialization stores the
 * quest id, mission data and owning view. CacheData then reads the needed count and the current
 * count from QuestManager's open quest, and UpdateView draws the row from those cached fields.
 * Search sends rate and facebook missions to FindUtil's openers and asks FindUtil to locate any
 * other target. ConfirmedSkip takes missionData.skip of item 3 from Stock, forces the mission
 * count high, asks QuestManager to recheck the quest, then either marks the row done or closes the
 * quest window.
 */
using GameDataModel;
using Others;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MissionTargetItem : MonoBehaviour
{
	[SerializeField] GameObject skipButton;
	[SerializeField] UILabel completeButtonLabel;
	[SerializeField] UI2DSprite itemSprite;
	[SerializeField] GameObject searchButton;
	[SerializeField] UILabel missionProgressLabel;
	[SerializeField] UISprite checkmarkSprite;
	[SerializeField] UILabel descriptionLabel;
	[SerializeField] UILabel skipByLabel;
	[SerializeField] UILabel skipCountLabel;

	QuestItemView questItemView;
	QuestData.MissionData missionData;

	/// <summary>
	/// These four are filled by Initialization and CacheData. UpdateView and SetComplete read them
	/// rather than the mission data, so they keep the values from the last Initialization.
	/// </summary>
	int currentQuestID;
	int needSid;
	int needCount;
	int haveCount;

	void Awake()
	{
		skipByLabel.text = "Пропустить";
		completeButtonLabel.text = Lang.localeDictionary ["flash:1493998313216"];
	}

	/// <summary>
	/// Initializes UI for missions.
	/// </summary>
	public void Initialization(int questID, QuestData.MissionData mData, QuestItemView view)
	{
		currentQuestID = questID;
		missionData = mData;
		questItemView = view;

		// The label shows the raw skip value from the mission data.
		skipCountLabel.text = missionData.skip.ToString();

		// CacheData must run before UpdateView, because UpdateView and SetComplete read the cached
		// counts.
		CacheData();
		UpdateView();
	}

	/// <summary>
	/// Cache initial.
	/// </summary>
	void CacheData()
	{
		// Only the first target id is used, so target must have at least one entry or this line
		// throws.
		needSid = missionData.target[0];
		needCount = missionData.need;
		// Both lookups throw KeyNotFoundException if the quest is not in openQuests or has no
		// entry for this mission id, so Initialization must run while the quest is open.
		haveCount = QuestManager.instance.openQuests[currentQuestID].missionAndCount[missionData.ID];
	}

	/// <summary>
	/// Refresh view.
	/// </summary>
	void UpdateView()
	{
		itemSprite.sprite2D = SpriteManager.instance.GetSprite(needSid);
		// When SpriteManager has no sprite for the target id, a fixed sprite is chosen by event
		// type. Any other event keeps the null sprite.
		if (itemSprite.sprite2D == null)
		{
			SearchAnotherSprite();
		}
		
		descriptionLabel.text = Lang.localeDictionary[missionData.title];
		// For example, haveCount 3 and needCount 5 show "3/5".
		missionProgressLabel.text = haveCount + "/" + needCount;
		
		// This runs after the fallback, so whichever sprite was chosen gets sized.
		SpriteManager.MakeSpritePerfect(itemSprite, 84, 84);

		SetComplete();
	}

	/// <summary>
	/// Search sprite for non design target.
	/// </summary>
	void SearchAnotherSprite()
	{
		if(missionData.mis_event == "visit")
		{
			itemSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("MaryQuest");
		}
		if (missionData.mis_event == "rate")
		{
			itemSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("RateQuest");
		}
		if (missionData.mis_event == "facebook")
		{
			itemSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName("FBQuest");
		}
	}

	public void Search()
	{
		// Rate and facebook missions return before the click sound and never reach FindUtil.Find.
		if (missionData.mis_event == "rate")
		{
			FindUtil.OpenRateChecked();
			return;
		}
		if (missionData.mis_event == "facebook")
		{
			FindUtil.OpenFacebookChecked();
			return;
		}

		// isFind starts false and changes only inside the first branch, so the else branch runs
		// whenever Find returns false.
		bool isFind = false;
		
		SoundManager.Instance.PlaySingle("Click");

		//Search by searchParameters
		if (!isFind && FindUtil.Find(needSid, missionData.searchParameters))
		{
			isFind = true;
			Debug.Log("Founded by SearchParameters");
		}
		//If not found any object
		else if (!isFind)
		{
			// The queue is cleared first, so the not-found window is the only queued window.
			WindowManager.instance.ClearQueue();
			WindowManager.instance.AddWindowToQueue(WindowUtility.notFindWindow, WindowPriority.Normal, null);
		}
	}

	public void SkipQuest()
	{
	}

	public void ConfirmedSkip()
	{
		// Shows the negative skip amount as a purchase hint at the skip button. This happens
		// before Stock is charged.
		PurchaseTip.InitHint(skipButton.transform, missionData.skip * -1, false);

		StatData stat = new StatData
		{
			StatType = StatisticType.actions,
			Controller = "quests",
			Action = "skip"
		};
		// Takes missionData.skip of item 3 and passes a quests/skip statistics record.
		Stock.instance.Take(3, missionData.skip, stat);
		
		//Although the target would not be completed via call of checkQuest, 99999 number should help with checkQuest.
		QuestManager.instance.openQuests[currentQuestID].missionAndCount[missionData.ID] = 99999;

		// Remove then Add re-stores the open quest under the same key without the duplicate-key
		// exception that Add alone would throw.
		QuestManager.instance.questDataDictionary.Remove(currentQuestID);
		QuestManager.instance.questDataDictionary.Add(currentQuestID, QuestManager.instance.openQuests[currentQuestID]);
		
		List<int> qList = new List<int>();
		qList.Add(currentQuestID);
		// StartCoroutine runs CheckQuestComplete only up to its first yield before returning, so
		// the openQuests check below sees only what the coroutine did by then.
		QuestManager.instance.StartCoroutine(QuestManager.instance.CheckQuestComplete(qList, 0));

		// If the quest has left openQuests, the quest window closes. Otherwise only this row
		// switches to the checkmark state.
		if (QuestManager.instance.openQuests.ContainsKey (currentQuestID))
		{
			UpdateMissionItem ();
		}
		else
		{
			WindowManager.instance.GetWindow(WindowUtility.questWindow).CloseWindow(false);
		}

	}

	void UpdateMissionItem()
	{
		NGUITools.SetActive(missionProgressLabel.gameObject, false);
		NGUITools.SetActive(searchButton, false);
		NGUITools.SetActive(skipButton, false);
		NGUITools.SetActive(checkmarkSprite.gameObject, true);
	}

	/// <summary>
	/// Returns an empty map when Stock already holds enough of the first target. Otherwise it maps
	/// that target id to the full need, not the shortfall. For example, need 10 and have 4 give
	/// {target: 10}.
	/// </summary>
	Dictionary<int, int> GetNotEnough()
	{
			Dictionary<int, int> notEnough = new Dictionary<int, int>();

			if (Stock.instance.GetMaterialCount(missionData.target[0]) >= missionData.need)
			{
				return notEnough;
			}
			if (!notEnough.Keys.Contains(missionData.target[0]))
			{
				notEnough.Add(missionData.target[0], missionData.need);
			}

			return notEnough;
	}

	public void SetComplete()
	{
		// For example, 5/5 shows the checkmark and hides the search button and the progress label,
		// while 4/5 does the reverse.
		bool complete = haveCount >= needCount;
		NGUITools.SetActive(checkmarkSprite.gameObject, complete);
		NGUITools.SetActive(searchButton.gameObject, !complete);
		// The skip button ends up hidden on every path through this method.
		NGUITools.SetActive(skipButton, false);
		NGUITools.SetActive(missionProgressLabel.gameObject, !complete);

		if (missionData.no_skip == 1 || missionData.skip == 0) 
		{
			NGUITools.SetActive(skipButton, false);
		}
	}
}
