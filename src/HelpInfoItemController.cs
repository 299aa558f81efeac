/*
 * Holds one HelpInfoItemData and pushes it to its view; Initialize must run before UpdateItem
 * hands the data over.
 */
using UnityEngine;

public class HelpInfoItemController : MonoBehaviour
{

	[SerializeField]
	HelpInfoItemView view;
	HelpInfoItemData data;
	
	public void UpdateItem ()
	{
		view.UpdateView (data);
	}

	public void Initialize (HelpInfoItemData data ) {
		this.data = data;
	}
}
