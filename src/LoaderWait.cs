/*
 * Drives a loading screen's progress bar and title. Coroutines first track asset bundle download
 * or scene load, and UnitPool unit checks then take over. The screen destroys itself when UnitPool
 * reports all units loaded.
 */
using System.Collections;
using UnityEngine;

public class LoaderWait : MonoBehaviour {
	[SerializeField]
	private UI2DSprite progressBar = null;
	[SerializeField]
	private UILabel loadTitleLabel = null;
	[SerializeField]
	private UILabel tipsLabel = null;

	private string downloadText;

	private AsyncOperation asyncOperation = null;

	public void StartShowBundlesLoad() {
		downloadText = "Downloading ";
		loadTitleLabel.text = downloadText;
		StartCoroutine(UpdateBundlesLoad());
	}

	public void StartShowProgress(AsyncOperation ao) {
		asyncOperation = ao;
		downloadText = "Loading ";
		loadTitleLabel.text = downloadText;
		StartCoroutine(UpdateSceneLoad());
	}

	void Awake() {
		Initialize();
		Subscribe();
		InitializeTips();
	}

	private void InitializeTips() {
		LoadGameTipsController loadGameTipsController = gameObject.AddComponent<LoadGameTipsController>();
		loadGameTipsController.Initialize(tipsLabel);
	}

	void Initialize() {
		// Keeps this object when a new scene loads, so the screen stays up through the switch.
		DontDestroyOnLoad(this.gameObject);
	}

	private void HideThisWindow() {
		Unscribe();
		// Unsubscribing first stops UnitPool events from calling into a destroyed object.
		Destroy(this.gameObject);
	}

	private void Subscribe() {
		UnitPool.OnAllUnitsLoad += HideThisWindow;
		UnitPool.OnUnitsCheck += UpdateUnitPlace;
	}

	private void Unscribe() {
		UnitPool.OnAllUnitsLoad -= HideThisWindow;
		UnitPool.OnUnitsCheck -= UpdateUnitPlace;
	}
	IEnumerator UpdateBundlesLoad() {
		while(!AssetBundleLoader.instance.IsBundlesLoaded) {
			progressBar.fillAmount = AssetBundleLoader.instance.DownloadProgress;
			loadTitleLabel.text = downloadText + AssetBundleLoader.instance.DownloadProgressString();
			yield return null;
		}
	}

	IEnumerator UpdateSceneLoad() {
		while (!asyncOperation.isDone) {
			progressBar.fillAmount = asyncOperation.progress;
			loadTitleLabel.text = downloadText + (int)(asyncOperation.progress * 100) + "%";
			yield return null;
		}
	}
	private void UpdateUnitPlace (float loadPercent) {
		// Maps unit progress onto 90 to 100 percent. For example, 0.55 gives (int)5.5 = 5, so 95,
		// a fill of 0.95 and the text "95%".
		float unitsProgressPercent = 90 + (int)(loadPercent * 10);
		progressBar.fillAmount  = unitsProgressPercent / 100f;
		loadTitleLabel.text = downloadText + unitsProgressPercent + "%";
	}
}
