/*
 * Worker feed row for a premium worker. It shows a hungry tab with the invite cost, or a fed tab
 * with a timer while the worker is ready or crafting. Initialization binds the controller,
 * subscribes UpdateItem to server time sync and OnStatusSwitch to status changes, then applies the
 * current status; OnDestroy removes these and the stock subscription. UpdateItem reloads the
 * remaining seconds from the controller, and Tick counts them down locally between reloads.
 */
namespace WorkerFeed {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Workers;

	public class PremiumWorkerFeedItem : MonoBehaviour, IWorkerFeedItem {

		[SerializeField]
		private TweenScale tooltipTweenScale;

		[SerializeField]
		private TweenAlpha tooltipTweenAlpha;

		[SerializeField]
		private UILabel phraseLabel;

		[SerializeField]
		private TweenRotation hammerTween;

		[SerializeField]
		private UIProgressBar progressBar;

		[SerializeField]
		private GameObject hungryTab;

		[SerializeField]
		private GameObject fedTab;

		[SerializeField]
		private TweenAlpha tweenAlpha;

		[SerializeField]
		private TweenScale tweenScale;

		[SerializeField]
		private UISprite personageIcon;

		[SerializeField]
		private UISprite progressBarSprite;

		[SerializeField]
		private UILabel inviteButtonLabel;

		[SerializeField]
		private UILabel inviteButtonCountLabel;

		[SerializeField]
		private UILabel titleTimerLabel;

		[SerializeField]
		private UILabel timerLabel;

		[SerializeField]
		private UILabel alwaysFedLabel;

		[SerializeField]
		private UILabel workLabel;

		[SerializeField]
		private UILabel workTimeLabel;

		[SerializeField]
		private TweenScale highlightTweenScale;

		private Dictionary<int, int> _inviteRequire;

		private Workers.TechnoController _techno;
		private int _timeLeft;

		private WorkerStatus CurrentStatus {
			get { return _techno.Status; }
		}

		private string phrase = string.Empty;

		public void Initialization(Workers.TechnoController techno) {
			_techno = techno;

			var data = _techno.TechnoData;
			_inviteRequire = data.GetFoodsDictionary();
			personageIcon.spriteName = data.Preview;
			SpriteManager.MakeSpritePerfect(personageIcon, 103, 128);

			SetLabels();
			UnixTime.OnServerTimeSync += UpdateItem;
			_techno.OnStatusSwitch += OnStatusSwitch;
			OnStatusSwitch(CurrentStatus);
			UpdateItem();
		}

		private void SetLabels() {
			var workingTime = _techno.SatietyTime;
			workTimeLabel.text = TimeConverter.timeToCuts(workingTime);
			alwaysFedLabel.text = Lang.localeDictionary["flash:1504708141453"];
			workLabel.text = Lang.localeDictionary["flash:1504708122999"];
			inviteButtonLabel.text = Lang.localeDictionary["flash:1504708157038"];
			titleTimerLabel.text = Lang.localeDictionary["flash:1504708196580"];
			// Shows the amount of the first enumerated food entry; an empty requirement shows 0.
			inviteButtonCountLabel.text = _inviteRequire.FirstOrDefault().Value.ToString();
		}

		public void UpdateItem() {
			// Hungry leaves the old timer untouched; statuses other than these three only log.
			switch (CurrentStatus) {
			case WorkerStatus.Hungry:
				return;
			case WorkerStatus.Ready:
				_timeLeft = _techno.SatietyTimeLeft;
				UpdateProgressBar();
				break;
			case WorkerStatus.Crafting:
				_timeLeft = _techno.CraftingTimeLeft;
				UpdateProgressBar();
				break;
			default:
				ErrorStatusLog();
				break;
			}
		}

		public void Tick() {
			// Stops at zero and never refreshes from the controller; only UpdateItem does that.
			if (_timeLeft.Equals(0)) {
				return;
			}

			_timeLeft--;
			UpdateProgressBar();
		}

		private void UpdateProgressBar() {
			// Progress is the elapsed share: a satiety time of 3600 s with 900 left gives 0.75.
			// Max with 1 keeps a zero total from dividing by zero. Ready measures against satiety
			// time, any other status against crafting time.
			var totalTime = CurrentStatus.Equals(WorkerStatus.Ready) ? _techno.SatietyTime : _techno.FullCraftingTime;
			progressBar.value = 1.0f - (float)_timeLeft / (float)(Mathf.Max(totalTime, 1));

			UpdateTimerLabel();
		}

		private void UpdateTimerLabel() {
			switch (CurrentStatus) {
			case WorkerStatus.Crafting:
			case WorkerStatus.Ready:
				// Negative remaining time shows as zero.
				timerLabel.text = TimeConverter.timeToDays(Mathf.Max(0, _timeLeft));
				break;
			default:
				ErrorStatusLog();
				break;
			}
		}

		private void OnPress(bool isDown) {
			if (isDown) {
				// The tip coroutines are started by name so they can be stopped by name; pressing
				// again within 0.1 s restarts the show delay instead of queuing a second one.
				StopCoroutine("ShowTip");
				StartCoroutine("ShowTip");
			} else {
				StopCoroutine("HideTip");
				StartCoroutine("HideTip");
			}
		}

		private IEnumerator ShowTip() {
			yield return new WaitForSeconds(.1f);
			// PharseLocaleKey is used as the locale key for the tip text.
			phraseLabel.text = Lang.localeDictionary[PharseLocaleKey];
			tooltipTweenAlpha.ResetToBeginning();
			tooltipTweenAlpha.PlayForward();
			tooltipTweenScale.ResetToBeginning();
			tooltipTweenScale.PlayForward();
		}

		private IEnumerator HideTip() {
			yield return new WaitForSeconds(.1f);
			tooltipTweenScale.PlayReverse();
			tooltipTweenAlpha.PlayReverse();
		}

		public void OnStatusSwitch(WorkerStatus newStatus) {
			switch (newStatus) {
			case WorkerStatus.Hungry:
				// While hungry, stock updates call UpdateItem; a fed status removes that
				// subscription before switching tabs.
				Stock.SubscribeOnUpdate(UpdateItem);
				hungryTab.SetActive(true);
				fedTab.SetActive(false);
				break;
			case WorkerStatus.Crafting:
			case WorkerStatus.Ready:
				Stock.UnsubscribeOnUpdate(UpdateItem);
				hungryTab.SetActive(false);
				fedTab.SetActive(true);
				SwitchTabInner(newStatus);
				break;
			}

			UpdateItem();
		}

		private void SwitchTabInner(WorkerStatus status) {
			switch (status) {
			// Crafting shows the animated hammer and the green bar; ready hides the hammer and
			// uses the plain bar.
			case WorkerStatus.Crafting:
				SetActiveHammer(true);
				titleTimerLabel.text = Lang.localeDictionary["flash:1504708253420"];
				progressBarSprite.spriteName = "GreenBigBar";
				break;
			case WorkerStatus.Ready:
				SetActiveHammer(false);
				titleTimerLabel.text = Lang.localeDictionary["flash:1504777607170"];
				progressBarSprite.spriteName = "Bar";
				break;
			}
		}

		public void OnInviteButtonClick() {
			// Without enough food the purchase window opens and the achievement below is not
			// reported.
			if (Stock.instance.CheckMaterial(_inviteRequire)) {
				InviteWorker();
			} else {
				WindowManager.instance.helper.OpenPurchaseWindow(3, WindowPriority.Normal, null);
				return;
			}
			// Integer minutes, so 150 s counts as 2. The progress is reported only once the
			// worker is fed.
			var workingMinutes = _techno.SatietyTime / 60;
			IngameAchievementManager.SetIngameAchievementProgress("techno", "feed", 0, workingMinutes, true);
		}

		private void InviteWorker() {
			// Tags the spend as a feed action of this worker type for statistics.
			var statData = new StatData {
				StatType = StatisticType.actions,
				Controller = _techno.Type,
				Action = "feed"
			};

			// If Stock refuses the spend, the worker is not fed.
			if (!Stock.instance.TakeAll(_inviteRequire, statData)) {
				return;
			}

			SoundManager.Instance.PlaySingle("Click");
			_techno.OnWorkerFeed();
			UpdateItem();
		}

		private void SetActiveHammer(bool isActive) {
			hammerTween.gameObject.SetActive(isActive);
			hammerTween.enabled = isActive;
		}

		public void PlayAppearAnimation() {
			tweenAlpha.enabled = true;
		}

		/// <summary>
		/// Plays the highlight scale; after three seconds onCompleteCallback rewinds and disables
		/// it.
		/// </summary>
		public virtual void Highlight() {
			highlightTweenScale.ResetToBeginning();
			highlightTweenScale.PlayForward();
			StartCoroutine(onCompleteCallback());
		}

		public string PharseLocaleKey {
			get { return phrase; }
			set { phrase = value; }
		}

		public Vector3 FoodFlyFromPosition {
			get { return Vector3.zero; }
			set { }
		}

		public IEnumerator onCompleteCallback() {
			yield return new WaitForSeconds(3.0f);
			highlightTweenScale.ResetToBeginning();
			highlightTweenScale.enabled = false;
		}

		/// <summary>
		/// PlayAppearAnimation only enables the alpha tween; this enables the scale tween.
		/// </summary>
		public void OnAlphaFinish() {
			tweenScale.enabled = true;
		}

		private void ErrorStatusLog() {
			CustomLogger.DebugLogger.Log(this, "Status wrong! Such status in cases is not present: " + CurrentStatus, CustomLogger.LogColor.lightCoral);
		}

		private void OnDestroy() {
			Stock.UnsubscribeOnUpdate(UpdateItem);
			UnixTime.OnServerTimeSync -= UpdateItem;
			_techno.OnStatusSwitch -= OnStatusSwitch;
		}
	}
}
