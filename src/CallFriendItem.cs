/*
 * One slot in a friend-invite list. A slot stays empty unless Initialization is called before
 * Start, which clears isFree. Start then loads the friend's photo, or shows the empty look.
 * Clicking sends a Facebook app request to that one friend.
 */
using UnityEngine;
using System.Collections;

public class CallFriendItem : MonoBehaviour
{
	public GameObject button;
	public UITexture photo;
	public UILabel nameLabel;
	public UILabel buttonLabel;
	string userId;
	string socialId;
	string name;
	string photoLink;
	string fbRequestTitle;
	string fbRequestMessage;
	/// <summary>
	/// Start reads this only once, so an Initialization call after Start fills the name and button
	/// but never loads the photo.
	/// </summary>
	bool isFree = true;
	
	void Start()
	{
        buttonLabel.text = Lang.localeDictionary["flash:1407159700409"];

		if (!isFree)
		{
			StartCoroutine(WaitLoad());
		}
		else
		{
			InitializationForEmpty();
		}
	}
	
	public void Initialization(string userId, InGameFriendData inData, string title, string message)
	{
	    isFree = false;
	    // Filled slots get their collider back, which InitializationForEmpty turns off.
	    GetComponent<Collider>().enabled = true;
		NGUITools.SetActive(nameLabel.gameObject, true);
		NGUITools.SetActive(button, true);

		this.userId = userId;
		name = inData.aka;
		nameLabel.text = name;
		socialId = inData.uid;
		photoLink = inData.photoLink;
		fbRequestTitle = title;
		fbRequestMessage = message;
	}
	
	void InitializationForEmpty()
	{
	    GetComponent<Collider>().enabled = false;
		NGUITools.SetActive(nameLabel.gameObject, false);
		NGUITools.SetActive(button, false);

		UniversalFriendManager.instance.SetPhoto(photo,
		                                         UniversalFriendManager.stateIcon.DEFAULT,
		                                         UniversalFriendManager.additionalState.NONE);
	}
	
	/// <summary>
	/// Shows the downloading icon, fetches photoLink, and on any error falls back to the default
	/// Facebook icon instead of a texture.
	/// </summary>
	IEnumerator WaitLoad()
	{
		UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DOWNLOADING, 
			UniversalFriendManager.additionalState.NONE);
		WWW www = new WWW(photoLink);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			photo.mainTexture = www.texture;
		}
		else
		{
			UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON, 
				UniversalFriendManager.additionalState.NONE);
		}
	}
	
	public void CallFriend()
	{
		SoundManager.Instance.PlaySingle("Click");
		// Started by its name string, so renaming the coroutine below breaks this call without a
		// compile error.
		StartCoroutine("CallFriendCorroutine");
	}

	IEnumerator CallFriendCorroutine()
	{
		// The request goes only to this slot's socialId, with the title and message given at
		// Initialization.
		FacebookManager.instance.FacebookAppRequest(fbRequestMessage, new[] { socialId }, null, null, null, string.Empty, fbRequestTitle);
		yield break;
	}
}
