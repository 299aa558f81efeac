/*
 * Placeholder row in the worker feed window that asks for a hut upgrade instead of showing a
 * worker. Initialization finds the feed window and must run before the upgrade click. The hut
 * taken from that window feeds both the labels and the queued upgrade window. The IWorkerFeedItem
 * members it has no use for are empty.
 */
namespace WorkerFeed {
	using System.Collections;
	using UnityEngine;
	using Workers;

	public class EmptyWorkerItem : MonoBehaviour, IWorkerFeedItem {

		[SerializeField]
		private UILabel titleRequireLabel;

		[SerializeField]
		private UILabel levelLabel;

		[SerializeField]
		private UILabel upgradeButtonLabel;

		private WorkerFeedWindow _workerFeedWindow;

		public void Initialization(TechnoController techno) {
			_workerFeedWindow = WindowManager.instance.GetWindow(WindowUtility.workerFeedWindow) as WorkerFeedWindow;
			TranslateLabels();
		}

		public void UpdateItem() {}

		public void Tick() {}

		private void OnPress(bool isDown) {
            if (isDown)
            {
                // Pressing gives the label's parent widget a one-second elastic shrink punch;
                // release does nothing.
                iTween.PunchScale(upgradeButtonLabel.parent.gameObject,
                                  iTween.Hash("x", -0.2f, "y", -0.2f,
                                              "time", 1.0f, "easetype", iTween.EaseType.easeOutElastic));
            }
		}

		public void OnUpgradeClick() {
			SoundManager.Instance.PlaySingle("Click");
			Hashtable args;
			args = new Hashtable() { { "unit", _workerFeedWindow.GetCalledHut() } };
			WindowManager.instance.AddWindowToQueue(WindowUtility.hutUpgradeWindow, WindowPriority.OverOtherWindows, args);
		}

		private void TranslateLabels() {
			// Names the stage after the hut's current one, so stage 2 shows 3.
			var nextStageNum = _workerFeedWindow.GetCalledHut().Stage + 1;
			levelLabel.text = Locale.Concat(Lang.localeDictionary["flash:1504708096847"], new string[] { nextStageNum.ToString() });
			titleRequireLabel.text = Lang.localeDictionary["flash:1504708024841"];
			upgradeButtonLabel.text = Lang.localeDictionary["flash:1396963489306"];

		}

		public void OnStatusSwitch(WorkerStatus newStatus) {}

		public void PlayAppearAnimation() {}

		public void Highlight() {}

		public string PharseLocaleKey {
			get { return string.Empty; }
			set { }
		}

		public Vector3 FoodFlyFromPosition {
			get { return Vector3.zero; }
			set { }
		}
	}
}
