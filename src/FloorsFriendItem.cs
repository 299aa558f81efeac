/*
 * Shows one friend's name and photo. SetFriendInfo reads the friend by id and must run before
 * Start. Start sets the name and downloads the photo, showing a downloading icon meanwhile and the
 * default icon on error or when the link is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloorsFriendItem : MonoBehaviour
{
	public UITexture photo;
	
	public UILabel nameLabel;
		
	string photoLink;
	string name;
	
	public void SetFriendInfo(string id)
	{	
		// An id that is missing from the friend dictionary throws here.
		InGameFriendData data = FriendsManager.instance.inGameFacebookFriends[id];
		name = data.aka;
		photoLink = data.photoLink;
		
		if (photoLink == string.Empty)
		{
			UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON, UniversalFriendManager.additionalState.NONE);
		}
	}
	
	IEnumerator Start()
	{
		nameLabel.text = name;
		
		if (photoLink == string.Empty)
			yield break;
		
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
}
