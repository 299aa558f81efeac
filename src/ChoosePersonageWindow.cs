using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Lets the player pick the hero's look. The choice is kept in SceneGameData, shown on the hero at
/// once and announced through OnPersonageChoose; a first choice (not opened by a click) cannot be
/// skipped.
/// </summary>
public class ChoosePersonageWindow : Window
{
	public static event Action OnPersonageChoose;

	[SerializeField]
	private GameObject closeButton;

	private PersonageView personageView;

	public override void OpenWindow(int id, Hashtable contentParams)
	{
		base.OpenWindow(id, contentParams);

		personageView = null;
		bool openByClick = false;
		if (contentParams != null)
		{
			if (contentParams.ContainsKey("personageView"))
			{
				personageView = contentParams["personageView"] as PersonageView;
			}
			if (contentParams.ContainsKey("openByClick"))
			{
				openByClick = (bool) contentParams["openByClick"];
			}
		}

		NGUITools.SetActive(closeButton, openByClick);
	}

	public void ChooseMale()
	{
		Choose(HeroView.Male);
	}

	public void ChooseFemale()
	{
		Choose(HeroView.Female);
	}

	private void Choose(HeroView view)
	{
		SoundManager.Instance.PlaySingle("Click");
		SceneGameData.instance.HeroView = view;
		if (personageView != null)
		{
			personageView.UpdateView();
		}

		CloseWindow();

		if (OnPersonageChoose != null)
		{
			OnPersonageChoose();
		}
	}
}
