/*
 * Handles choosing between the local game and saves stored on the server. OpenSyncWindow parses
 * the server's JSON user list and either opens the sync window with it or, when the list is empty,
 * keeps the current version. Loading another save posts a sync pop request for a device id, polls
 * it in a coroutine and passes any response containing json to LoadUserSaveSingleton. A last good
 * save string can also be kept and reloaded within the session.
 */
using System.Collections;
using System.Collections.Generic;
using CustomLogger;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class SyncManager : MonoBehaviour
{
	private static SyncManager _instance;
	private string _lastSuccessSave;

	/// <summary>
	/// Found in the scene on first access; returns null if no SyncManager exists.
	/// </summary>
	public static SyncManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<SyncManager>();
			}

			return _instance;
		}
	}

	public void OpenSyncWindow(string serverInfo)
	{
		JsonData data = JsonMapper.ToObject(serverInfo);
		var adressedDataUsers = data["data"]["users"];

		// With no users on the server there is nothing to choose between, so the current version
		// is kept.
		if (adressedDataUsers.Count <= 0)
		{
            ChooseCurrentVersion();
			return;
		}

		var h = new Hashtable();
		h.Add("data", adressedDataUsers);

		WindowManager.instance.AddWindowToQueue(WindowUtility.gameSyncWindow, WindowPriority.Normal, h);
	}

	public void ChooseCurrentVersion()
	{
		PrefsManager.SetObj(PrefsTypes.NeedSyncSave, 1);
		SocialNetworking.instance.SyncUserDataWithTimeTravelerCheck();
	}

	public void LoadLastSuccessSaveWithoutChoice()
	{
		// Requests the save keyed by this device's own identifier.
		LoadAnotherSave(SystemInfo.deviceUniqueIdentifier);
	}

	public void LoadAnotherSave(string devId)
	{
		LoadAnotherSaveWebRequest(devId);
	}

	void LoadAnotherSaveWebRequest(string devID)
	{
		Debug.Log("LOAD SAVE for:\n " + devID);

		var aDic = new Dictionary<string, string>();
		aDic.Add("ctr", "sync");
		aDic.Add("act", "pop");
		aDic.Add("uID", devID);

		var result = WebRequestPost.StartSocketWebRequest(aDic);

		StartCoroutine(LoadAnotherSaveWebRequestCoro(result, null));
	}


	private IEnumerator LoadAnotherSaveWebRequestCoro(WebRequestResult res, Hashtable h)
	{
		// Checks every 0.1 seconds until the request finishes, then handles the result.
		while (!res.finish)
		{
			yield return new WaitForSeconds(0.1f);
		}

		LoadAnotherSave_RequestComplete(null, res, h);
	}


	void LoadAnotherSave_RequestComplete(object sender, WebRequestResult e, Hashtable h)
	{
		string resultString = e.resultString;
		
		DebugLogger.Log(this, resultString, LogColor.magenta);

		if (resultString != string.Empty)
		{
			var ban = BanType.NO_BAN;

			// Reads the ban state from the current user data before the response is handled;
			// Enum.Parse throws if the stored value is not a BanType name.
			if (SceneGameData.instance != null && SceneGameData.instance.userJsonFile.Keys.Contains("user") &&
			    SceneGameData.instance.userJsonFile["user"].Keys.Contains("ban"))
			{
				ban = (BanType) System.Enum.Parse(typeof(BanType), SceneGameData.instance.userJsonFile["user"]["ban"].ToString());
			}

			App.WriteFile("LOAD_ANOTHER_SAVE", resultString);

			// A response containing json is loaded as a save. Otherwise a ban clears loaded
			// bundles and all PlayerPrefs and loads scene 150, and without a ban the server save
			// is reported as empty.
			if (resultString.Contains("json"))
			{
				Debug.Log("LoadAnotherSave - Compete - Load");
				LoadUserSaveSingleton.Instance.Load(resultString);
			}
			else
			{
				if (ban != BanType.NO_BAN)
				{
					Debug.Log("LoadAnotherSave - for - no NO_BAN");
					AssetBundleLoader.instance.ClearLoadedBundlesList();
					PlayerPrefs.DeleteAll();
					SceneManager.LoadScene("150");
				}
				else
				{
					Debug.LogWarning("Server save is Empty\n");
					Debug.Log("Server save is Empty\n");
				}
			}
		}
		else
		{
			Debug.LogError("Error LoadSave:" + resultString);
		}
	}

	public void SetLastSuccessSave(string save)
	{
		_lastSuccessSave = save;
	}

	public void LoadLastSuccessSaveInThisSession()
	{
		if (_lastSuccessSave != null)
		{
			// Wraps the stored save in the same data.json envelope the server response has, so
			// Load reads both the same way; for example, {...} becomes {"data":{"json":{...}}}.
			var loadString = "{\"data\":{\"json\":" + _lastSuccessSave + "}}";

			App.WriteFile("LOAD_LAST_SUCCESS_SAVE", loadString);

			LoadUserSaveSingleton.Instance.Load(loadString);
		}
	}
}
