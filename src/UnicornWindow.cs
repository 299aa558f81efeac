/*
 * Fills the title and description labels from the locale dictionary when the window starts.
 */
using UnityEngine;

public class UnicornWindow : MonoBehaviour
{
	public UILabel titleLabel;

	public UILabel descriptionLabel;

	private void Start()
	{
		titleLabel.text = Lang.localeDictionary["flash:1382952379793"];
		descriptionLabel.text = Lang.localeDictionary["flash:1406900643082"];
	}
}
