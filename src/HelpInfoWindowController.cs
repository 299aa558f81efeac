/*
 * Opens the step-by-step help window. OpenWindow reads a HelpInfoWindowModel from
 * contentParams["windowData"], and the view sets the title and button text, makes its item pool,
 * then builds the items.
 */
#define LOGGING
using System.Collections;
using UnityEngine;

public class HelpInfoWindowController : Window
{
	[SerializeField]
	HelpInfoWindowView view;

	HelpInfoWindowModel data;
	
	protected override void Initialization()
	{
		base.Initialization();
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow (id, contentParams);

		// contentParams must be non-null, and its "windowData" entry must be a
		// HelpInfoWindowModel, or the cast throws.
		data = (HelpInfoWindowModel)contentParams ["windowData"];

		view.UpdateTitle (data.title);
		view.UpdateButton (Lang.localeDictionary ["flash:1382952380298"]);
		// The pool has to exist before UpdateView, which takes every item from it.
		view.CreatePool ();
		view.UpdateView (data);
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
	}
}
