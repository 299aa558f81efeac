/*
 * Shows the daily quest window: a totem character with repeating particle bursts and, unless the
 * quest stage is 4, the current stage arrow, one item per mission, one reward item per stage-bonus
 * entry and a countdown label. OpenWindow calls Initialization, which reads DailyQuestManager,
 * fills the two grids and subscribes Tick to Timer.OnTick. CloseWindow undoes this: it unloads the
 * sprite, stops the effect, destroys the spawned items and unsubscribes. Items built here are
 * tracked in dataToClear, so a later open starts from empty grids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DailyQuestWindow : Window
{
	public GameObject missionItem;
	public GameObject rewardItem;
	public GameObject[] stageArrows;
	public GameObject missionGrid;
	public GameObject rewardGrid;
	public UILabel time;
	public UILabel emptyLabel;
	public UILabel okButton;
	public UILabel titleLabel;
	public UILabel descriptionLabel;

	public UILabel[] stageLabel;

	public UILabel getRewardLabel;

	public UILabel kingShopButtonLabel;
	public UILabel kingShopDescriptionLabel;

	public GameObject full;
	public GameObject empty;

	public UISprite back;
	public UISprite paperBack;

	public GameObject[] particlesForPersonage;


	public UI2DSprite characterSprite;
	/// <summary>
	/// Kept so CloseWindow can release the same asset that Initialization loaded through Resources.
	/// </summary>
	private Sprite loadedSprite;

	/// <summary>
	/// Countdown value shown in the time label. It is set from the difference of the two UnixTime
	/// readings and lowered by one on each Timer tick.
	/// </summary>
	private int leftTime;
	/// <summary>
	/// Created only in the full branch, so it can be null after an empty-stage open; CloseWindow
	/// checks for that before clearing.
	/// </summary>
	private List<GameObject> dataToClear;

	protected override void Initialization ()
	{
		loadedSprite = Resources.Load<Sprite>("BigSprites/Quests/totem");
		characterSprite.sprite2D = loadedSprite;

		// Started by name so that StopCoroutine("Effect") in CloseWindow can stop it; Unity's
		// string overload only stops coroutines that were started with a string.
		StartCoroutine ("Effect");
		// Stage 4 shows the empty layout and skips all list building, the timer and the reposition
		// work.
		if (DailyQuestManager.instance.Stage == 4) {
			ShowEmpty();
		} else {
			ShowFull();
			dataToClear = new List<GameObject> ();
			for (int i = 0; i < stageArrows.Length; i++) {
				stageArrows [i].SetActive (false);
			}
			// Stage is used 1-based here: stage 1 lights stageArrows[0], so Stage must stay
			// between 1 and stageArrows.Length.
			stageArrows [DailyQuestManager.instance.Stage - 1].SetActive (true);

			for (int i = 0; i < DailyQuestManager.instance.MissionCount; i++) {
				GameObject new_item = missionItem;
				new_item = NGUITools.AddChild (missionGrid, new_item);
				DailyQuestItem cs = new_item.GetComponent<DailyQuestItem> ();
				// Each mission item gets its index, from 0 to MissionCount-1.
				cs.Init (i);
				dataToClear.Add (new_item);
			}

			// StageBonus keys are parsed with int.Parse for the sprite and tip lookups, so every
			// key must be a numeric string; each value is shown as the item's amount label.
			foreach (string id in DailyQuestManager.instance.StageBonus.Keys) {
				GameObject new_item = rewardItem;
				new_item = NGUITools.AddChild (rewardGrid, new_item);
				new_item.GetComponent<UI2DSprite> ().sprite2D = SpriteManager.instance.GetSprite (int.Parse (id));
				new_item.GetComponentInChildren<UILabel> ().text = DailyQuestManager.instance.StageBonus [id].ToString ();
				new_item.GetComponent<ClickTipOnCollider> ().Initialization (gameObject, int.Parse (id), false, false, null);
				dataToClear.Add (new_item);
			}
			// The countdown starts at the gap between the two UnixTime readings. From then on only
			// Tick decrements it, until RefreshTime recomputes it.
			leftTime = UnixTime.instance.GetTommorowTime () - UnixTime.instance.GetNowTime ();
			// Subscribed only here, in the full branch. CloseWindow removes it unconditionally,
			// and removing a handler that was never added leaves the event unchanged.
			Timer.OnTick += Tick;

			StartCoroutine(Reposition());
		}
	}

	/// <summary>
	/// Loops while the component is enabled and this is the only window in WindowManager's queue.
	/// Every 3.5 seconds it picks one of three effects (Range(0, 3) yields 0, 1 or 2), parents it
	/// under the character sprite and puts it on the OverUILayer sorting layer. Case 2 spawns five
	/// copies of the third prefab 0.7 seconds apart, so that cycle takes 3.5 + 3.5 = 7 seconds
	/// before the loop condition is checked again.
	/// </summary>
	public IEnumerator Effect(){
		while (enabled && WindowManager.instance.WindowsQueue.Count==1) {
			yield return new WaitForSeconds (3.5f);
			int randomValue = UnityEngine.Random.Range (0, 3);
			switch (randomValue) {
			case 0:
				GameObject fire1 = Instantiate (particlesForPersonage[0], Vector3.zero, Quaternion.identity);
				fire1.transform.parent = characterSprite.transform;
				fire1.transform.localPosition = new Vector3 (8, -12, 0);
				fire1.GetComponent<Renderer> ().sortingLayerName = "OverUILayer";
				break;
			case 1:
				GameObject fire2 = Instantiate (particlesForPersonage[1], Vector3.zero, Quaternion.identity);
				fire2.transform.parent = characterSprite.transform;
				fire2.transform.localPosition = new Vector3 (116, 25, 0);
				fire2.GetComponent<Renderer> ().sortingLayerName = "OverUILayer";
				break;
			case 2:
				GameObject fireGroup1 = Instantiate (particlesForPersonage[2], Vector3.zero, Quaternion.identity);
				fireGroup1.transform.parent = characterSprite.transform;
				fireGroup1.transform.localPosition = new Vector3 (0, 196, 0);
				fireGroup1.GetComponent<Renderer> ().sortingLayerName = "OverUILayer"; 
				yield return new WaitForSeconds (0.7f);
				GameObject fireGroup2 = Instantiate (particlesForPersonage[2], Vector3.zero, Quaternion.identity);
				fireGroup2.transform.parent = characterSprite.transform;
				fireGroup2.transform.localPosition = new Vector3 (20, 190, 0);
				fireGroup2.GetComponent<Renderer> ().sortingLayerName = "OverUILayer";
				yield return new WaitForSeconds (0.7f);
				GameObject fireGroup3 = Instantiate (particlesForPersonage[2], Vector3.zero, Quaternion.identity);
				fireGroup3.transform.parent = characterSprite.transform;
				fireGroup3.transform.localPosition = new Vector3 (37, 181, 0);
				fireGroup3.GetComponent<Renderer> ().sortingLayerName = "OverUILayer";
				yield return new WaitForSeconds (0.7f);
				GameObject fireGroup4 = Instantiate (particlesForPersonage[2], Vector3.zero, Quaternion.identity);
				fireGroup4.transform.parent = characterSprite.transform;
				fireGroup4.transform.localPosition = new Vector3 (48, 170, 0);
				fireGroup4.GetComponent<Renderer> ().sortingLayerName = "OverUILayer";
				yield return new WaitForSeconds (0.7f);
				GameObject fireGroup5 = Instantiate (particlesForPersonage[2], Vector3.zero, Quaternion.identity);
				fireGroup5.transform.parent = characterSprite.transform;
				fireGroup5.transform.localPosition = new Vector3 (50, 159, 0);
				fireGroup5.GetComponent<Renderer> ().sortingLayerName = "OverUILayer";
				yield return new WaitForSeconds (0.7f);
				break;
			}
		}
	}

	/// <summary>
	/// Waits until the end of the frame, then lays out both grids so the children added in
	/// Initialization are placed.
	/// </summary>
	IEnumerator Reposition ()
	{
		yield return new WaitForEndOfFrame();
		missionGrid.GetComponent<UIGrid> ().Reposition ();
		rewardGrid.GetComponent<UIGrid> ().Reposition ();
	}

	/// <summary>
	/// Destroys every item spawned by Initialization and empties the list, so a later close doesn't
	/// destroy them again.
	/// </summary>
	private void ClearItems ()
	{
		foreach (GameObject item in dataToClear) {
			Destroy (item);
		}
		dataToClear.Clear ();
	}

	void Tick ()
	{
		leftTime--;
		time.text = TimeConverter.timeToString(leftTime);
	}

	/// <summary>
	/// Recomputes the countdown from the clock, replacing the value Tick has been decrementing.
	/// </summary>
	public override void RefreshTime ()
	{
		leftTime = UnixTime.instance.GetTommorowTime () - UnixTime.instance.GetNowTime ();
	}

	public void OpenKingShopWindow ()
	{
		SoundManager.Instance.PlaySingle ("Click");
		WindowManager.instance.AddWindowToQueue(WindowUtility.valuablesShopWindow, WindowPriority.Normal, null);
	}

	/// <summary>
	/// contentParams is ignored; the content comes only from DailyQuestManager. After building, it
	/// plays a 0.5 second scale-up from zero.
	/// </summary>
	public override void OpenWindow (int id, System.Collections.Hashtable contentParams = null)
	{
		base.OpenWindow (id, null);
		Initialization ();
		iTween.ScaleFrom (gameObject, iTween.Hash ("scale", Vector3.zero, "time", 0.5f));
	}

	/// <summary>
	/// The full and empty layouts differ in the background heights (656 and 235 here, 480 and 145
	/// in ShowEmpty) and in which of the two containers is active.
	/// </summary>
	void ShowFull ()
	{
		back.SetDimensions (558, 656);
		paperBack.SetDimensions (475, 235);
		NGUITools.SetActive (empty.gameObject, false);
		NGUITools.SetActive (full.gameObject, true);
	}

	void ShowEmpty ()
	{
		back.SetDimensions (558, 480);
		paperBack.SetDimensions (475, 145);
		NGUITools.SetActive (empty.gameObject, true);
		NGUITools.SetActive (full.gameObject, false);
	}

	public override void CloseWindow (bool CascadeClose = false)
	{
		base.CloseWindow (CascadeClose);

		// The widget reference is cleared before the asset is unloaded, so the sprite isn't left
		// pointing at an unloaded asset.
		characterSprite.sprite2D = null;
		Resources.UnloadAsset (loadedSprite);

		StopCoroutine ("Effect");

		// Restores full scale in case the window closes while the opening scale tween is still
		// running.
		if (transform.localScale.x < 1f) {
			transform.localScale = Vector3.one;
		}

		if (dataToClear != null && dataToClear.Count != 0)
			ClearItems ();

		ClearObjects ();


		Timer.OnTick -= Tick;

	}
}
