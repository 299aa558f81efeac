/*
 * Generic popup that shows a title, a message and an optional item sprite with a slightly larger
 * outline copy, plus a style that decides whether the close button shows. A cached instance is
 * fetched from WindowManager. OpenWindow reads its content from the params table. CloseWindow
 * raises the static CloseSimpleEvent, then runs a one-shot CloseSimpleAction registered by
 * SetPurchaseActionParams, and only then performs the base close.
 */
using System;
using System.Collections;
using UnityEngine;


public class SimpleWindow : Window
{
	public delegate void simpleWinDelegate();

	public UILabel titleLabel;

	public UILabel messageLabel;

	public UILabel okButtonLabel;

	public UI2DSprite defaultSprite;

	public UI2DSprite sprite;

	public UI2DSprite outline;

	public GameObject closeButton;

	public UISprite backGround;

	public Action<int, WindowPriority, Hashtable> CloseSimpleAction;

	private int actionParamSid;

	private WindowPriority actionParamPriority;

	private Hashtable actionParamTable;

	private static SimpleWindow _instance;

	public static event simpleWinDelegate CloseSimpleEvent;

	/// <summary>
	/// The Unity bool check fetches the window again if the cached one was destroyed.
	/// </summary>
	public static SimpleWindow instance
	{
		get
		{
			if (_instance)
			{
				return _instance;
			}
			_instance = (WindowManager.instance.GetWindow(WindowUtility.simpleWindow) as SimpleWindow);
			return _instance;
		}
	}

	/// <summary>
	/// A sid of 0 shows the default sprite; otherwise the outline gets the same sprite at 105%
	/// width using integer maths, so 200 becomes 210.
	/// </summary>
	public void Initialization(string title, string message, int sidForSprite, WindowStyle windowStyle = WindowStyle.NormalStyle)
	{
		okButtonLabel.text = Lang.localeDictionary["flash:1382952380242"];
		titleLabel.text = title;
		messageLabel.text = message;
		if (sidForSprite == 0)
		{
			NGUITools.SetActive(defaultSprite.gameObject, true);
			NGUITools.SetActive(sprite.gameObject, false);
			NGUITools.SetActive(outline.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(defaultSprite.gameObject, false);
			NGUITools.SetActive(sprite.gameObject, true);
			sprite.sprite2D = SpriteManager.instance.GetSprite(sidForSprite);
			NGUITools.SetActive(outline.gameObject, true);
			outline.sprite2D = SpriteManager.instance.GetSprite(sidForSprite);
			outline.width = sprite.width * 105 / 100;
		}
		CheckStyle(windowStyle);
	}

	/// <summary>
	/// PinkStyle also hides the default sprite; any style other than these two leaves the
	/// visibility unchanged.
	/// </summary>
	private void CheckStyle(WindowStyle style)
	{
		switch (style)
		{
			case WindowStyle.NormalStyle:
				NGUITools.SetActive(closeButton, true);
				return;
			case WindowStyle.PinkStyle:
				NGUITools.SetActive(closeButton, false);
				NGUITools.SetActive(defaultSprite.gameObject, false);
				return;
			default:
				return;
		}
	}

	/// <summary>
	/// Ignored while an action is already pending, so the first registration's parameters stay
	/// until the window closes.
	/// </summary>
	public void SetPurchaseActionParams(int sid, WindowPriority priority = WindowPriority.Normal, Hashtable table = null)
	{
		if (CloseSimpleAction != null)
		{
			return;
		}
		actionParamSid = sid;
		actionParamPriority = priority;
		actionParamTable = table;
		CloseSimpleAction += WindowManager.instance.helper.OpenPurchaseWindow;
	}

	/// <summary>
	/// With null params the labels keep their previous text. A missing or non-string title or
	/// message becomes null, and incomeSprite must be a numeric string.
	/// </summary>
	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id, null);
		if (contentParams != null)
		{
			string title = contentParams["title"] as string;
			string message = contentParams["message"] as string;
			int sidForSprite = 0;
			WindowStyle windowStyle = WindowStyle.NormalStyle;
			if (contentParams.Contains("incomeSprite") && !string.IsNullOrEmpty(contentParams["incomeSprite"] as string))
			{
				sidForSprite = int.Parse(contentParams["incomeSprite"] as string);
			}
			else
			{
				sidForSprite = 0;
			}
			if (contentParams.Contains("style"))
			{
				windowStyle = (WindowStyle)contentParams["style"];
			}
			Initialization(title, message, sidForSprite, windowStyle);
		}
		base.gameObject.transform.localScale = Vector3.one;
		iTween.ScaleFrom(base.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
	}

	/// <summary>
	/// The action is cleared after it runs, so each registration fires once.
	/// </summary>
	public override void CloseWindow(bool casscade = false)
	{
		if (CloseSimpleEvent != null)
		{
			CloseSimpleEvent();
		}
		if (CloseSimpleAction != null)
		{
			CloseSimpleAction(actionParamSid, actionParamPriority, actionParamTable);
			CloseSimpleAction = null;
		}
		base.CloseWindow(casscade);
	}
}
