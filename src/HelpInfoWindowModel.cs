/*
 * Data for the help window: the list of steps to show and the title, both supplied whole by the
 * constructor.
 */
using System.Collections.Generic;

public class HelpInfoWindowModel
{
	public List<HelpInfoItemData> helpInfoItems;
	public string title;

	public HelpInfoWindowModel (List<HelpInfoItemData> data, string title)
	{
		helpInfoItems = data;
		this.title = title;
	}
}
