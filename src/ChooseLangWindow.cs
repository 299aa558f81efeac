using System.Collections;
using SaveManagerNamespace;
using UnityEngine;

/// <summary>
/// Language list opened from the settings. Picking another language saves it, loads its locale and
/// reloads the scene, since every label takes its text when it starts.
/// </summary>
public class ChooseLangWindow : Window
{
	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f));
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
		// Restores full scale in case the window closes mid ScaleFrom tween.
		if (transform.localScale.x < 1f)
		{
			transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// The current language changes nothing, so items may report it when they start.
	/// </summary>
	public void SetLang(string langCode)
	{
		if (string.IsNullOrEmpty(langCode) || langCode == Lang.GetCurrLanguage())
		{
			return;
		}

		PrefsManager.SetObj(PrefsTypes.CurrentLanguage, langCode);
		Lang.pickedLanguage = langCode;
		Lang.LoadLanguage();
		CloseWindow();
		TravelManager.instance.ReloadScene();
	}
}
