/*
 * Holds the player's and the current world's data in public fields, reached through a scene
 * singleton that is located lazily, and reads bundled default save text from Resources.
 * ReadDefaultSaveFile loads a TextAsset under DefaultSaveData and returns its text. The click
 * event passes the clicked resource through UserClickResourceEventArgs.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using GameDataModel;
using LitJson;
using Newtonsoft.Json;
using System.Security.Cryptography;

/**
 * Контроллер игрока, отвечает за сохранение, загрузку - данных игрока
 */
public class UserController : MonoBehaviour
{
	private static UserController _instance;
	/// <summary>
	/// Found with FindObjectOfType on first access and cached. While no UserController is in the
	/// scene, every access searches again and returns null.
	/// </summary>
	public static UserController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<UserController>();
			}

			return _instance;
		}
	}

	public const string BACKPACK_CONTAINER = "765";
	public TipsController tipsController;

    public bool isTutorial;

    public static Action onHardTutorialComplete, onSoftTutorialComplete;

	public int id; // id текущего мира
	public int backPackLevel;

	// данные юзера
	public Dictionary<string, object> userData;

	// данные текущего мира
	public Dictionary<string, object> currentWorldData;

	// все данные по всем мирам
	public Dictionary<string, object> allWorldsData;

	public List<int> openZones;

	public Dictionary<string, UnitData> unitData;
	public Dictionary<string, string> tradeData;
    public Dictionary<string, string> instanceData;

	public Dictionary<int, int> stockData;

	public Dictionary<string, int> unitsCount;

	public string userDataFile;
	public string userWorldsFile;

	public JsonData userJsonFile;
    public JsonData userCurrentWorldFile;
    public JsonData userWorldsJsonFile;
	public JsonData friendJsonFile;

	public JsonData serverUserJsonFile;

	public List<Island> Islands = new List<Island>();

	public string loadedLevelName;
    public bool DontSave;

	public JsonData[] islandData;
	// Load save files
	private string ReadDefaultSaveFile(string fileName)
	{
		// A missing asset leaves textAsset null, and the next line throws NullReferenceException.
		var textAsset = (TextAsset)Resources.Load("DefaultSaveData/" + fileName, typeof(TextAsset));
		var stream = new MemoryStream(textAsset.bytes);

		var reader = new StreamReader(stream);

		var file = string.Empty;
		// Lines are joined with no separator, so line breaks are dropped: lines "{" and "}" give
		// "{}".
		while (!reader.EndOfStream)
		{
			file += reader.ReadLine();
		}
		reader.Close();

		return file;
	}

    public event EventHandler<UserClickResourceEventArgs> UserClickResource;
}

public class UserClickResourceEventArgs : EventArgs
{
    public Resource resource { get; set; }
}
