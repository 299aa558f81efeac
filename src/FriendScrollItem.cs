/*
 * Fills one slot of a friend scroll list, either with a friend or as a blank free slot.
 * Initialization stores the friend, decodes a base64 photo link and starts the photo download, and
 * ResetToBlank returns the slot to the free look. Clicking a friend slot loads that friend's data,
 * while a static flag blocks every slot until the server data event fires. Clicking a free slot,
 * or the slot matching FriendData's fbId, opens the invite flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendScrollItem : MonoBehaviour 
{
	public UITexture photo;
	public UILabel levelLabel;
	public UILabel nameLabel;
	public GameObject freeBackSprite;
	public GameObject[] disabledObjectsIfFree;
	public bool IsHighlight;
	
	string name;
	int level;
	public string photoLink;
	public GameObject tracks;

	/// <summary>
	/// This flag is shared by all slots, so one pending load blocks clicks on every item.
	/// </summary>
	public static bool canClick = true;
	bool isFree = true;
	
	public string Id { get; private set; }

	void Awake()
	{
		nameLabel.text = Lang.localeDictionary["flash:1497339119637"];
		levelLabel.text = string.Empty;		
	}
	
	public void Initialization(string id, InGameFriendData inData)
	{
		Id = id;
		isFree = false;
		
		name = inData.aka;
		level = inData.level;
		
		levelLabel.text = level.ToString();
		nameLabel.text = name;
		
		photoLink = inData.photoLink;
		
		if (photoLink == string.Empty)
		{
			UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON, UniversalFriendManager.additionalState.NONE);
		}
		else if(SocialNetworking.IsBase64Encoded(photoLink))
		{
			photoLink = SocialNetworking.DecodingPhotoLink(photoLink);
		}

		// Stops a download still running for a friend this slot showed earlier, so that photo
		// cannot overwrite the new one.
		StopAllCoroutines();
		
		if (!string.IsNullOrEmpty(photoLink))
		{
			StartCoroutine(WaitLoad());
		}

		foreach (var item in disabledObjectsIfFree)
		{
			NGUITools.SetActive(item,true);
		}
		NGUITools.SetActive(freeBackSprite, false);
	}
	
	public void Highlight(bool light)
	{
		photo.color = light ? Color.red : Color.white;
		IsHighlight = light;

	}

	IEnumerator WaitLoad()
	{
		//start DEBUG 
		if (Id == "1")
		{
			photo.mainTexture = UniversalFriendManager.instance.offlineFriendSprite;
			photo.SetDimensions(90, 90);
			yield break;
		}
		//finish DEBUG 
		UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DOWNLOADING, UniversalFriendManager.additionalState.NONE);
		
		WWW www = new WWW(photoLink);
		
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			photo.mainTexture = www.texture;
		}
		else
		{
			UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON, UniversalFriendManager.additionalState.NONE);
		}
	}

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			InvokeProxy.Invoke(this, ShowPressTip, 0.2f);
		}
		else
		{
			// Stops every coroutine on this slot, including an unfinished photo download.
			StopAllCoroutines();
		}
	}

	void ShowPressTip()
	{
		if (!string.IsNullOrEmpty(name))
		{
			ToolTipManager.instance.ShowToolTip(gameObject, "  " + name, new Vector2(1f, 1f), new Vector2(-20f, 50), false, false);
		}
	}

	void OnClick()
	{
		if(!canClick) return;
		
		SoundManager.Instance.PlaySingle("Click");
		
		// A slot whose Id equals FriendData's fbId falls through to the invite branch, the same as
		// a free slot.
		if (!isFree && FriendData.instance.fbId != Id)
		{
			if (WorldManager.instance.IsFriendWorld)
			{
				FriendData.instance.ClearFriendData();
			}

			BlockFriendButtons();
			
			TravelManager.instance.LoadFriendDataWebRequest(Id, Id, photoLink, name);
		}
		else
		{
			OpenAddFriendChecked();
		}
	}
	
	static void BlockFriendButtons()
	{
		canClick = false;
		// FreeFriendButtons unsubscribes itself, so the block lifts on the first
		// ReadFriendServerData event only.
		FriendsManager.instance.ReadFriendServerData += FreeFriendButtons;
	}

	static void FreeFriendButtons()
	{
		canClick = true;
		FriendsManager.instance.ReadFriendServerData -= FreeFriendButtons;
	}
	
	static void OpenAddFriendChecked()
	{
		Debug.Log(NetworkManager.checkInternetQuick());
		// With no internet, a no-internet window is queued. When online but not logged in to
		// Facebook, the window queue is cleared before the login notice is added. Otherwise an app
		// request filtered to non-users is sent.
		if(NetworkManager.checkInternetQuick())
		{
			Debug.Log(FacebookManager.IsLoggedToFB);
			if (FacebookManager.IsLoggedToFB)
			{
				List<object> filters = new List<object>(){"app_non_users"};
				FacebookManager.instance.FacebookAppRequest("Invited to play game", null, filters, null, 10, string.Empty, Lang.localeDictionary["flash:1382952379781"]);
			}
			else
			{
				WindowManager.instance.ClearQueue();
				WindowManager.instance.AddWindowToQueue(WindowUtility.loginNoticeWindow, WindowPriority.High);
			}
		}
		else
		{
			WindowManager.instance.AddWindowToQueue(WindowUtility.noInternetWindow, WindowPriority.Normal);
		}
	}

	/// <summary>
	/// Besides clearing the friend fields, this hides every object in disabledObjectsIfFree and the
	/// tracks object, and shows the free backing.
	/// </summary>
	public void ResetToBlank()
	{
		Id = null;
		isFree = true;
		name = null;
		level = 0;
		levelLabel.text = null;
		photoLink = null;
		nameLabel.text = Lang.localeDictionary["flash:1497339119637"];
		levelLabel.text = string.Empty;
		foreach (GameObject o in disabledObjectsIfFree)
		{
			NGUITools.SetActive(o, false);
		}
		NGUITools.SetActive(freeBackSprite, true);
		NGUITools.SetActive(tracks, false);
	}
}
