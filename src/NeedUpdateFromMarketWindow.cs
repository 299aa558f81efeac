/*
 * Prompt whose buttons only run the callbacks the caller hands to Init; the window never closes or
 * hides itself. Start fills the labels from the locale dictionary, and Init chooses whether the
 * close button is shown.
 */
using System;
using UnityEngine;

public class NeedUpdateFromMarketWindow : MonoBehaviour
{
	public delegate void Callback();

	[SerializeField] private UILabel messege;

	[SerializeField] private UILabel buttonLabel;

	[SerializeField] private GameObject closeButton;

	private NeedUpdateFromMarketWindow.Callback OnOkClick;

	private NeedUpdateFromMarketWindow.Callback OnCloseClick;

	private void Start()
	{
		SetLocales();
	}

	private void SetLocales()
	{
		// Any exception while reading the locale keys is caught and logged, and the labels keep
		// their prefab text.
		try
		{
			buttonLabel.text = Lang.localeDictionary["flash:1382952379731"];
			messege.text = Lang.localeDictionary["flash:1484326024764"];
		}
		catch (Exception)
		{
			Debug.LogWarning("Window NeedUpdateFromMarketWindow run without locales");
		}
	}

	/// <summary>
	/// Stores both callbacks and shows the close button only when canClose is true; either callback
	/// may be null.
	/// </summary>
	public void Init(NeedUpdateFromMarketWindow.Callback okButtonDelegate, NeedUpdateFromMarketWindow.Callback closeButtonDelegate, bool canClose)
	{
		this.OnOkClick = okButtonDelegate;
		this.OnCloseClick = closeButtonDelegate;
		NGUITools.SetActive(this.closeButton, canClose);
	}

	/// <summary>
	/// Does nothing if no OK callback was given.
	/// </summary>
	public void OkClick()
	{
		if (this.OnOkClick != null)
		{
			this.OnOkClick();
		}
	}

	/// <summary>
	/// Runs the close callback without closing this object.
	/// </summary>
	public void CloseWindow()
	{
		if (this.OnCloseClick != null)
		{
			this.OnCloseClick();
		}
	}
}
