/*
 * Serializable pair of a title and a button handler argument.
 */
using System;

[Serializable]
public class ButtonHoldWindow
{
	public string Title;
	public SimpleArgs.button  handlerArg;

	public ButtonHoldWindow (string _title, SimpleArgs.button _args)
	{
		this.Title = _title;
		this.handlerArg = _args;
	}
}
