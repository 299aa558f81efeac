using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Keeps the progress of every fair row, per fair sid and row material, and saves it under the user
/// key "fair". The rows change the objects they are handed, so the save always holds their state.
/// </summary>
public class FairManager : MonoBehaviour, IStartManager, ISaveManager
{
    private const string SAVE_KEY = "fair";

    private static FairManager _instance;

    private Dictionary<int, Dictionary<int, FairBarSaveData>> bars = new Dictionary<int, Dictionary<int, FairBarSaveData>>();

    /// <summary>
    /// Finds the scene instance or creates a bare GameObject with one, so this never returns null.
    /// </summary>
    public static FairManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<FairManager>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("FairManager").AddComponent<FairManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// A missing or unreadable save leaves every row at zero.
    /// </summary>
    public void LoadGameData()
    {
        bars = new Dictionary<int, Dictionary<int, FairBarSaveData>>();
        if (!SceneGameData.instance.userJsonFile.Keys.Contains(SAVE_KEY) || SceneGameData.instance.userJsonFile[SAVE_KEY] == null)
        {
            return;
        }

        try
        {
            JsonData save = SceneGameData.instance.userJsonFile[SAVE_KEY];
            foreach (string fairSid in save.Keys)
            {
                var rows = new Dictionary<int, FairBarSaveData>();
                foreach (string material in save[fairSid].Keys)
                {
                    JsonData row = save[fairSid][material];
                    rows.Add(int.Parse(material), new FairBarSaveData
                    {
                        kicks = int.Parse(row["kicks"].ToString()),
                        receivedPrizes = int.Parse(row["receivedPrizes"].ToString())
                    });
                }
                bars.Add(int.Parse(fairSid), rows);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Fair save is broken, progress starts over. " + e.Message);
            bars = new Dictionary<int, Dictionary<int, FairBarSaveData>>();
        }
    }

    /// <summary>
    /// Creates an empty entry for a row seen for the first time.
    /// </summary>
    public FairBarSaveData GetBarSaveBySid(int fairSid, int materialSid)
    {
        if (!bars.ContainsKey(fairSid))
        {
            bars.Add(fairSid, new Dictionary<int, FairBarSaveData>());
        }
        if (!bars[fairSid].ContainsKey(materialSid))
        {
            bars[fairSid].Add(materialSid, new FairBarSaveData());
        }
        return bars[fairSid][materialSid];
    }

    public object GetSaveData()
    {
        return bars;
    }
}
