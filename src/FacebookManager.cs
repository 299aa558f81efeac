using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using LitJson;
using Newtonsoft.Json.Linq;
using UnityEngine;
using StateMachine;
using System.Text;
using SaveManagerNamespace;
public class FacebookManager : MonoBehaviour
{
    public static event Action FirstLoginFBAction = () => { };

    public static event Action FriendsReadComplete = () => { };

    #region static

    private static FacebookManager _instance;

    public static FacebookManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<FacebookManager>();
            }

            return _instance;
        }
    }

    #endregion

    #region Query

    private const string queryMe = "/me?fields=id,name,gender,email,first_name,last_name,birthday";
    private const string PICTURE_RESOLUTION = "85";
    private const string pictureFB = "/picture?width=" + PICTURE_RESOLUTION + "&height=" + PICTURE_RESOLUTION;

    private const string queryMePicture = "/me/picture?width=" + PICTURE_RESOLUTION + "&height=" + PICTURE_RESOLUTION;

    private const string queryAppFriends = "/me/friends";
    private const string queryFeed = "/me/feed";

    #endregion
    private const string appURL = "https://play.google.com/store/apps/details?id=com.drasarex.GoldenFrontier";

    public bool facebookFriendsComplete = false;
    public bool needFB;

    public bool isFriendsReadComplete;

    private readonly List<string> perm = new List<string>() { "public_profile", "email", "user_friends", "user_birthday" };
    public Dictionary<string, FacebookFriendData> facebookFriends = new Dictionary<string, FacebookFriendData>();

    void Start()
    {
        var a = PrefsManager.GetObj(PrefsTypes.NeedConnectFb);
        var connect = int.Parse(a.ToString());
        needFB = connect == 1;
        if (needFB)
            FacebookInitialization();
    }

    public void FacebookInitialization()
    {
        if (!FB.IsInitialized)
        {
            Debug.Log("FB Init\n");
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            OnInitComplete();
        }
    }

    private void OnInitComplete()
    {
        if (!FB.IsLoggedIn)
        {
            LoginToFacebook();
        }
        else
        {
            PrefsManager.SetObj(PrefsTypes.NeedConnectFb, 1);

            FB.API(queryMe, HttpMethod.GET, CallbackText);
            FB.API(queryAppFriends, HttpMethod.GET, CallbackFriend);
        }
    }

    private void LoginToFacebook()
    {
        FB.LogInWithReadPermissions(perm, LoginCallback);
    }

    //Логин окончен
    public void LoginCallback(ILoginResult result)
    {
        if (!FB.IsLoggedIn)
        {
            SocialNetworking.instance.SyncUserDataWebRequest();
            return;
        }

        var needAdCongr = PrefsManager.GetObj(PrefsTypes.NeedConnectFb);
        var need = int.Parse(needAdCongr.ToString());
        if (need == 0)
            FirstLoginFBAction.Invoke();
        LoginNoticeWindow.LoginChecked();


        FacebookStateMachine.Instance.SetState(FacebookState.Init);
        FacebookStateMachine.Instance.InitCallbackForState(FacebookState.FBComplete, FbAllInitComplete);

        FB.API(queryMe, HttpMethod.GET, CallbackText);
        FB.API(queryAppFriends, HttpMethod.GET, CallbackFriend);
    }

    private void CallbackText(IGraphResult result)
    {
        if (!String.IsNullOrEmpty(result.Error))
        {
            CustomLogger.DebugLogger.Log(this, "Error Response:\n" + result.Error, CustomLogger.LogColor.FACEBOOK_COLOR);
        }

        else if (!String.IsNullOrEmpty(result.RawResult))

        {
            App.instance.EnableDisableCamera(false);
            SocialNetworking.instance.ParseUserData(result.RawResult);
        }

        else
        {
            CustomLogger.DebugLogger.Log(this, "Empty Response\n",
                CustomLogger.LogColor.FACEBOOK_COLOR);
        }


        FacebookStateMachine.Instance.SetState(FacebookState.FBMeComplete);
    }

    private void CallbackFriend(IGraphResult result)
    {
        if (!String.IsNullOrEmpty(result.RawResult))
        {
            ParseFriend(result.RawResult);
        }

        FacebookStateMachine.Instance.SetState(FacebookState.FBFriendsComplete);
    }

    private void ParseFriend(string data)
    {
        JObject friendResult = JObject.Parse(data);

        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteArrayStart();

        JToken array = friendResult["data"] ?? new JArray();
        foreach (var toFriendData in from friendData in array.Select(CreateFriend)
            select new {fbData = friendData, facebookFriendContains = facebookFriends.ContainsKey(friendData.uid)}
            into a
            where !a.facebookFriendContains
            select a.fbData)
        {
            facebookFriends.Add(toFriendData.uid, toFriendData);
        }

        jw.WriteArrayEnd();
        StartCoroutine(ReadNextFriend(data));
    }

    IEnumerator ReadNextFriend(string result)
    {
        var j = JsonMapper.ToObject(result);

        if (!j.Keys.Contains("paging") || !j["paging"].Keys.Contains("next"))
        {
            if (!isFriendsReadComplete)
            {
                isFriendsReadComplete = true;

                var needAdCongr = (int) PrefsManager.GetObj(PrefsTypes.NeedSyncSave);
                if (needAdCongr == 0)
                {
                    SocialNetworking.instance.GetSyncInfoFromServerWebRequest(null);
                    FriendsReadComplete.Invoke();
                    yield break;
                }
                else
                {
                    SocialNetworking.instance.SyncUserDataWebRequest();
                }
            }

            FriendsReadComplete.Invoke();
            yield break;
        }

        WWW www = new WWW(j["paging"]["next"].ToString());
        yield return www;
        if (String.IsNullOrEmpty(www.error) && !String.IsNullOrEmpty(www.text))
        {
            ParseFriend(www.text);
        }
        else
        {
            StartCoroutine(ReadNextFriend("{}"));
        }
    }

    private static FacebookFriendData CreateFriend(JToken friendToken)
    {
        var name = friendToken["name"].ToString();
        var id = friendToken["id"].ToString();
        var photo = "https://graph.facebook.com/" + id + "/picture?width=75&height=75";
        var photoLink = SocialNetworking.EncodingPhotoLink(photo);

        return new FacebookFriendData {aka = name, uid = id, level = 0, photoLink = photoLink};
    }


    public void DisconnectFB()
    {
        needFB = false;
        FB.LogOut();
    }

    public static bool IsLoggedToFB => FB.IsLoggedIn;

    static void FbAllInitComplete()
    {
        SocialNetworking.instance.SyncUserDataWithTimeTravelerCheck();
    }

    #region Callbacks

    static void OnHideUnity(bool isGameShown)
    {
    }


    #endregion

    #region FacebookAppRequest

    public void FacebookAppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters = null,
        IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "test", string title = "")
    {
        Debug.Log("try FB request: " + message);
        if (FB.IsLoggedIn)
        {
            Debug.Log("request - ok");
            FB.AppRequest(message, to, filters, excludeIds, maxRecipients, data, title, AppRequestCallback);
        }
        else
        {
            Debug.Log("StartSyncUserData");
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    public void FacebookAppRequest(string message, IEnumerable<string> to, OGActionType actionType, string objectID,
        string data = "", string title = "")
    {
        if (FB.IsLoggedIn)
        {
            if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                FB.AppRequest(message, actionType, string.Empty, to, data, title, AppRequestCallback);
            }
            else
            {
                FB.LogInWithPublishPermissions(new List<string>() {"publish_actions"}, LoginCallback);
            }
        }
        else
        {
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    public void FacebookAppRequest(string message, OGActionType actionType, string objectID,
        IEnumerable<string> excludeIds = null, IEnumerable<object> filters = null, int? maxRecipients = null,
        string data = "", string title = "")
    {
        if (FB.IsLoggedIn)
        {
            if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
            {
                FB.AppRequest(message, actionType, objectID, filters, excludeIds, maxRecipients, data, title,
                    AppRequestCallback);
            }
            else
            {
                FB.LogInWithPublishPermissions(new List<string>() {"publish_actions"}, LoginCallback);
            }
        }
        else
        {
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    //Callback после запроса
    static void AppRequestCallback(IAppRequestResult result)
    {
        if (String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("app request sent");
        }
        else
        {
            Debug.LogError(result.Error);
        }
    }

    #endregion

    #region FacebookShare

    public void ShareSelf(string massage, string link = null, string imageURL = null)
    {
        var data = new Dictionary<string, string>()
        {
            {"message", massage},
        };
        if (link != null)
        {
            data.Add("link", link);
        }

        if (imageURL != null)
        {
            data.Add("photo", imageURL);
        }

        if (FB.IsLoggedIn)
        {
            FB.API(queryFeed, HttpMethod.POST, null, data);
        }
        else
        {
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    public void ShareOnFriend(int friendId, string massage, string link = null, string imageURL = null)
    {
        var data = new Dictionary<string, string>()
        {
            {"message", massage},
        };
        if (link != null)
        {
            data.Add("link", link);
        }

        if (imageURL != null)
        {
            data.Add("photo", imageURL);
        }

        if (FB.IsLoggedIn)
        {
            FB.API("/" + friendId + "/feed", HttpMethod.POST, null, data);
        }
        else
        {
            SocialNetworking.instance.StartSyncUserData();
        }
    }

    void ShareCallback(IGraphResult result)
    {
        if (String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("FB share");
        }
        else
        {
            Debug.LogError(result.Error + " / " + result.RawResult);
        }
    }

    #endregion

    #region InviteToApp

    public void InviteToApp()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            FB.Mobile.AppInvite(new Uri(appURL), null, InviteToAppCallback);
        }
        else
        {
            FacebookInitialization();
        }
    }

    static void InviteToAppCallback(IAppInviteResult result)
    {
    }

    #endregion

    public List<string> PushFriendsList()
    {
        return new List<string>(instance.facebookFriends.Keys);
    }
}
