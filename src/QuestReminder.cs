/*
 * Shows a sliding mission-complete panel and keeps a badge counter of new quests, stored in
 * PlayerPrefs under "newQuests". QuestManager events drive it: a new quest raises the count, and a
 * completed mission lowers it, fills in the mission title and runs the show-then-hide panel
 * animation. UpdateLabel rereads the count from PlayerPrefs on each call, so the stored value, not
 * the field, decides what the badge shows.
 */
using UnityEngine;
using System.Collections;

public class QuestReminder : MonoBehaviour
{
	[SerializeField] private GameObject missionComplete;
	[SerializeField] private GameObject tick;
	[SerializeField] private UILabel missionTitle, missionDescription;
	[SerializeField] private GameObject counter;
	[SerializeField] private UILabel counterLabel;

	private int questsCount;
	public Vector3 hidePanelPos;
	private Vector3 showPanelPos;
	private TweenPosition tween;
	private float aspect;
	private GameDataModel.QuestData.MissionData missionData;
	

	private void Start()
	{
		aspect = Camera.main.aspect;
		missionTitle.text = Lang.localeDictionary["flash:1505997842799"];
		hidePanelPos = new Vector3(-900, -40, 0);
		// Picks the panel's shown x from the camera aspect ratio: 2 or more uses -581, 1.7 up to 2
		// uses -505, and anything below 1.7 uses -502.
		if(aspect >= 2f)
			showPanelPos = new Vector3(-581, -40, 0);
		else if(aspect >= 1.7)
			showPanelPos = new Vector3(-505, -40, 0);
		else if(aspect <= 1.5)
			showPanelPos = new Vector3(-502, -40, 0);
		else if(aspect < 1.7 && aspect > 1.5)
			showPanelPos = new Vector3(-502, -40, 0);
		
		tween = missionComplete.GetComponent<TweenPosition>();
		
		UpdateLabel();
	}

	private void AddOneQuest()
	{
		// Increments the last loaded count without rereading PlayerPrefs first, and UpdateLabel
		// then reloads the value that was just saved.
		questsCount++;
		PlayerPrefs.SetInt("newQuests", questsCount);
		UpdateLabel();
	}

	public void WindowWasOpened()
	{
		PlayerPrefs.SetInt("newQuests", 0);
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		questsCount = PlayerPrefs.GetInt("newQuests", 0);
		// A count of zero or below hides the badge, and any count above 99 is shown as "99+".
		if (questsCount > 0)
		{
			NGUITools.SetActive(counter, true);
		}
		else
		{
			NGUITools.SetActive(counter, false);
		}
		
		if(questsCount > 99)
		{
			counterLabel.text = "99+";
		}
		else
		{
			counterLabel.text = questsCount.ToString();
		}
	}

	private void OnEnable()
	{
		QuestManager.OnNewQuestAdded += AddOneQuest;
		QuestManager.instance.MissionCompleteEvent += Progress;
	}

	private void OnDisable()
	{
		QuestManager.OnNewQuestAdded -= AddOneQuest;
		// QuestManager.instance may already be null when this runs, so the instance event is only
		// unsubscribed while the instance still exists.
		if (QuestManager.instance != null)
		{
			QuestManager.instance.MissionCompleteEvent -= Progress;
		}
	}

	public void Progress(object sender, MissionEventArgs e)
	{
		var qId = e.QuestID;
		var mID = e.MissionID;
		missionData = GameData.GetModel<GameDataModel.QuestDataModel>().GetQuest(qId).GetMission(mID);

		var count=0;
		missionDescription.text = Lang.localeDictionary[missionData.title];
		var sb = new System.Text.StringBuilder(missionDescription.text);
		// A title longer than 20 characters gets one line break: its second space becomes a
		// newline and the font drops to 28, so "Build the big farm now" becomes "Build the" over
		// "big farm now". A shorter title, or one with fewer than two spaces, keeps its text and
		// font size.
		if(sb.Length > 20)
		{
			for(int i = 0; i < sb.Length; i++)
			{
				if(sb[i] == ' ')
				{
					count++;
					if (count > 1)
					{
						sb[i] = '\n';
						count = 0;
						missionDescription.fontSize = 28;
						missionDescription.text = sb.ToString();
						break;
					}
				}
			}
		}
		
		// Each finished mission takes one off the badge count. The count can go below zero, which
		// hides the badge.
		questsCount--;
		PlayerPrefs.SetInt("newQuests", questsCount);
		UpdateLabel();
		
		// The coroutine is started by name so that it can be stopped by name, and a new completion
		// restarts the sequence instead of overlapping the running one.
		StopCoroutine("Tween");
		StartCoroutine("Tween");
	}

	private IEnumerator Tween()
	{
		// Snaps the panel to the hidden position first so every run slides in from the same start,
		// then closes it 2.5 seconds later.
		missionComplete.transform.localPosition = hidePanelPos;
		OpenPanel();
		StartCoroutine(PunchTick());
		yield return new WaitForSeconds(2.5f);
		ClosePanel();
	}

	private IEnumerator PunchTick()
	{
		// Keeps the tick hidden for one second, then pops it in from double size over half a
		// second.
		NGUITools.SetActive(tick, false);
		yield return new WaitForSeconds(1);
		NGUITools.SetActive(tick, true);
		iTween.ScaleFrom(tick, iTween.Hash("scale", new Vector3(2, 2, 1), "time", 0.5f, "easetype", iTween.EaseType.easeInOutBack));
	}

	private void OpenPanel()
	{
		tween.from = hidePanelPos;
		tween.to = showPanelPos;
		// Both directions reset the factor and play forward with from and to swapped, instead of
		// playing the tween in reverse.
		tween.tweenFactor = 0;
		tween.PlayForward();
	}
	
	private void ClosePanel()
	{
		tween.from = showPanelPos;
		tween.to = hidePanelPos;
		tween.tweenFactor = 0;
		tween.PlayForward();
	}
}
