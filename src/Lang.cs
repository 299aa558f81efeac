/*
 * Holds the active locale strings and chooses the language. PickLanguage reuses the language
 * stored in prefs, or maps the system language to a code and saves it. It then subscribes
 * LoadLanguage to the bundle loader's locale event. LoadLanguage fetches the LocalesData for the
 * stored code. GetTitle and GetDescription turn a storage model key into localized text.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lang
{
	public static LocaleDictionary localeDictionary;
	public static string pickedLanguage;
	private static SerializableDictionaryStrStr _localeDictionary;
	private static Dictionary<string, string> languagesRelation;

	public class LocaleDictionary
	{
		/// <summary>
		/// Any failed lookup returns the key itself, including a missing key or a dictionary that
		/// is not yet loaded, so untranslated text shows the raw key.
		/// </summary>
		public string this[string index]
		{
			get
			{
				try
				{
					return _localeDictionary[index];	
				}
				catch
				{
					return index;
				}
			}
		}

		public bool ContainsKey(string key)
		{
			return _localeDictionary.ContainsKey(key);
		}
	}
	
	public static void LoadLanguage()
	{
		localeDictionary = new LocaleDictionary();
		_localeDictionary = new SerializableDictionaryStrStr();
		// Looks up bundle data by the code saved in prefs, so PickLanguage must have stored one
		// first.
		LocalesData localesData = AssetBundleLoader.instance.dataFromBundles[SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.CurrentLanguage).ToString()] as LocalesData;
		_localeDictionary = localesData.localeDictionary;
	}
	
	public static void PickLanguage()
	{
        string lastPickedLanguage = SaveManagerNamespace.PrefsManager.GetObj(SaveManagerNamespace.PrefsTypes.CurrentLanguage).ToString();
		// An empty stored value means no language has been chosen yet.
		if (lastPickedLanguage == string.Empty)
		{
			// Several system languages share "ru". For example, German gives "de", and any
			// language not listed falls back to "en".
			languagesRelation = new Dictionary<string, string>
			{
				{SystemLanguage.Russian.ToString(), "ru"},
				{SystemLanguage.Ukrainian.ToString(), "ru"},
				{SystemLanguage.Romanian.ToString(), "ru"},
				{SystemLanguage.Belarusian.ToString(), "ru"},
				{SystemLanguage.English.ToString(), "en"},
				{SystemLanguage.German.ToString(), "de"},
				{SystemLanguage.Polish.ToString(), "pl"},
				{SystemLanguage.Spanish.ToString(), "es"},
				{SystemLanguage.French.ToString(), "fr"},
				{SystemLanguage.Italian.ToString(), "it"},
				{SystemLanguage.Dutch.ToString(), "nl"},
				{SystemLanguage.Portuguese.ToString(), "pt"}
			};

			string systemLang = Application.systemLanguage.ToString ();
			if (languagesRelation.ContainsKey(systemLang))
				pickedLanguage = languagesRelation [systemLang];
			else
				pickedLanguage = "en";

			SaveManagerNamespace.PrefsManager.SetObj(SaveManagerNamespace.PrefsTypes.CurrentLanguage, pickedLanguage);
		}
		else
			pickedLanguage = lastPickedLanguage;

		// The dictionary is filled only when the loader raises OnLocalesLoaded.
		AssetBundleLoader.instance.OnLocalesLoaded += LoadLanguage;

	}

	public static string GetCurrLanguage()
	{
		return pickedLanguage;
	}

	/// <summary>
	/// Resolves sid to the storage model's title key and translates it; an unknown key is returned
	/// unchanged.
	/// </summary>
	public static string GetTitle(int sid)
	{
		return localeDictionary[GameData.GetModel<GameDataModel.StorageDataModel>().GetTitle(sid)];
	}

	public static string GetDescription(int sid)
	{
		return localeDictionary[GameData.GetModel<GameDataModel.StorageDataModel>().GetDescription(sid)];
	}
}
