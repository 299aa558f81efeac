using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using LitJson;
using SaveManagerNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// What the system, travel and monetisation tests share: a returning player's island, a scene's
/// managers added as the scene holds them, the data with the device's language, and requests to
/// the game server stand-in.
/// </summary>
public static class SystemSupport
{
    public static T Add<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    /// <summary>
    /// The program's start to the island, for a player past the tutorial: the default save with
    /// the tutorial done, the hero chosen and the given level, changed further by <paramref name="edit"/>.
    /// </summary>
    public static void StartIsland(int level = 5, Action<JsonData> edit = null)
    {
        TestGame.Reset();
        var save = JsonMapper.ToObject(((TextAsset)Resources.Load("DefaultSaveData/Save", typeof(TextAsset))).text);
        save["isTutorial"] = false;
        save["heroView"] = 1;
        save["levels"] = level;
        edit?.Invoke(save);
        PrefsManager.SetObj(PrefsTypes.User, save.ToJson());
        TestGame.StartIsland();
    }

    /// <summary>Loads the island scene again, as after a restore, and waits until its managers have loaded.</summary>
    public static void ReloadIsland(string scene = "150")
    {
        Travel(() => SceneManager.LoadScene(scene), false);
    }

    /// <summary>Does what takes the player to another island (a map's or a friend's button) and waits until its scene has loaded.</summary>
    public static void Travel(Action go, bool realTime = true)
    {
        bool loaded = false;
        Action onLoad = () => loaded = true;
        LoadManager.SceneLoad += onLoad;
        try
        {
            go();
            TestGame.RunUntil(() => loaded, 300, realTime);
        }
        finally
        {
            LoadManager.SceneLoad -= onLoad;
        }
    }

    /// <summary>The user record as the game last saved it in PlayerPrefs.</summary>
    public static JsonData SavedUser()
    {
        return JsonMapper.ToObject(PrefsManager.GetObj(PrefsTypes.User).ToString());
    }

    /// <summary>The preloader's data step: the language is picked before the locales load.</summary>
    public static void LoadDataWithLanguage()
    {
        new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
        Lang.PickLanguage();
        TestGame.RunUntil(() => AssetBundleLoader.instance.IsBundlesLoaded, 300, false);
    }

    /// <summary>Sends a request as the game does (NetworkManager signs it) and waits for the answer.</summary>
    public static JsonData Post(params string[] keysAndValues)
    {
        if (NetworkManager.instance == null)
            Add<NetworkManager>();
        var request = new Dictionary<string, string>();
        for (int i = 0; i < keysAndValues.Length; i += 2)
            request.Add(keysAndValues[i], keysAndValues[i + 1]);
        WebRequestResult result = WebRequestPost.StartSocketWebRequest(request);
        TestGame.RunUntil(() => result.finish, 300);
        return JsonMapper.ToObject(result.resultString);
    }

    /// <summary>An admin call to the game server stand-in (ctr=admin), made from outside the game, as before its start.</summary>
    public static void Admin(params string[] keysAndValues)
    {
        var data = new JsonObject { ["ctr"] = "admin" };
        for (int i = 0; i < keysAndValues.Length; i += 2)
            data[keysAndValues[i]] = keysAndValues[i + 1];
        using var http = new System.Net.Http.HttpClient();
        var reply = http.PostAsync(TestGame.ServerUrl, new System.Net.Http.StringContent("data=" + data.ToJsonString())).Result;
        Xunit.Assert.True(reply.IsSuccessStatusCode, reply.Content.ReadAsStringAsync().Result);
    }

    /// <summary>The save that the game server stand-in holds for a user id, or null.</summary>
    public static JsonData ServerSave(string uid)
    {
        JsonData data = Post("ctr", "sync", "act", "pop", "uID", uid)["data"];
        return data.Keys.Contains("json") ? data["json"] : null;
    }

    /// <summary>The game server stand-in's state file: users, reports, statistics, errors...</summary>
    public static JsonNode ServerState()
    {
        string path = Path.Combine(TestGame.Folder, "server-state.json");
        return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
    }

    /// <summary>As a player would, closes each window that the start left on screen (the rate prompt, the sales) until the queue is empty.</summary>
    public static void CloseWindows()
    {
        for (int i = 0; i < 20 && !WindowManager.instance.IsQueueEmpty(); i++)
        {
            WindowManager.instance.WindowsQueue[0].Window.CloseWindow();
            TestGame.RunUntil(() => true, 30);
        }
        Xunit.Assert.True(WindowManager.instance.IsQueueEmpty(), "windows left open");
    }

    /// <summary>Waits until the scene's window of that name, which its caller queued, is open, and gives its script.</summary>
    public static T Opened<T>(string name) where T : Window
    {
        WaitFor(() => WindowManager.instance.IsWindowOpen(name));
        return WindowManager.instance.GetWindow<T>(name);
    }

    /// <summary>Runs frames (real time, so that server replies arrive) until the condition holds.</summary>
    public static void WaitFor(Func<bool> condition, int seconds = 10)
    {
        TestGame.RunUntil(condition, seconds * 30);
    }

    /// <summary>A player's press on the shown button at that path under the object (the object itself for ""), as the UI kit delivers it: OnClick to the button's object.</summary>
    public static void Press(Component owner, string path = "")
    {
        Shown(owner, path).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>A press on the top panel's entry: the button named after its ButtonManager property (openShop, openMap, ...).</summary>
    public static void PressPanel(string entry) => Press(UnityEngine.Object.FindObjectOfType<ButtonManager>(), entry);

    /// <summary>A player types the text into the shown input at that path under the object.</summary>
    public static void Type(Component owner, string path, string text)
    {
        Shown(owner, path).GetComponent<UIInput>().value = text;
    }

    static Transform Shown(Component owner, string path)
    {
        Transform part = path == "" ? owner.transform : owner.transform.Find(path);
        Xunit.Assert.True(part != null && part.gameObject.activeInHierarchy, "nothing shown at " + path + " on " + owner.name);
        return part;
    }
}
