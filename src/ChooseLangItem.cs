/*
 * Language option in the language window; shows a tick when its code matches the current language.
 */
using UnityEngine;

public class ChooseLangItem : MonoBehaviour
{
	public string langCode;
	public UISprite langFlag;
	public GameObject tick;
	
	void Start()
	{
		// At startup the item matching the current language tells the window to select it.
		if(langCode == Lang.GetCurrLanguage())
		{
			(WindowManager.instance.GetWindow(WindowUtility.chooseLangWindow) as ChooseLangWindow).SetLang(langCode);
		}
		CheckTick();
	}
	
	void OnEnable()
	{
		CheckTick();
	}
	
	void CheckTick()
	{
		if(langCode == Lang.GetCurrLanguage())
		{
			NGUITools.SetActive(tick, true);
		}
		else
		{
			NGUITools.SetActive(tick, false);
		}
	}
	
	public void SetLang()
	{
		(WindowManager.instance.GetWindow(WindowUtility.chooseLangWindow) as ChooseLangWindow).SetLang(langCode);
		NGUITools.SetActive(tick, true);
	}
}
