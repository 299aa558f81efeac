/*
 * Fills a friend entry with a name and a photo. The id "1" gets the offline friend texture at
 * once. Any other id takes the friend's photo link, decodes it when it is base64-encoded, and
 * starts a coroutine that downloads it, falling back to the default icon on error.
 */
using UnityEngine;

public class FriendsBonusItem : MonoBehaviour
{
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private UITexture photo;

    private string photoLink;
    private string friendId;

    public void Initialize(string id, InGameFriendData friendData)
    {
        this.friendId = id;

        label.text = friendData.aka;
        if (friendId == "1")
        {
            photo.mainTexture = UniversalFriendManager.instance.offlineFriendSprite;
            photo.SetDimensions(60, 60);
        }
        else
        {
            photoLink = friendData.photoLink;
            // An empty link shows the default icon and stays empty, so the check below logs a
            // warning instead of downloading.
            if (photoLink == string.Empty)
            {
                UniversalFriendManager.instance.SetPhoto(photo, UniversalFriendManager.stateIcon.DEFAULTFBICON, UniversalFriendManager.additionalState.NONE);
            }
            else
            {
                if (SocialNetworking.IsBase64Encoded(photoLink))
                    photoLink = SocialNetworking.DecodingPhotoLink(photoLink);
            }

            if (!string.IsNullOrEmpty(photoLink))
            {
                StartCoroutine(WaitLoad());
            }
            else
            {
                Debug.LogWarning("FriendBonusItem:\nphotoLink is null");
            }
        }
    }

    /// <summary>
    /// Shows the downloading state and waits for the request. It then sets the downloaded texture,
    /// or the default icon on any error, and in both cases sizes the photo to 60 by 60.
    /// </summary>
    System.Collections.IEnumerator WaitLoad()
    {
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

        photo.SetDimensions(60, 60);
    }
}
