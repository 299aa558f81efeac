/*
 * Sets the localized title and empty-list texts once at Start, and lets the controller show or
 * hide the empty label.
 */
using UnityEngine;

public class QuestWindowView : MonoBehaviour
{
	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel emptyLabel;

	void Start ()
    {
		emptyLabel.text = Lang.localeDictionary["flash:1494942973510"];
		titleLabel.text = Lang.localeDictionary["flash:1495631687381"];
	}

	public void UpdateEmptyLabel(bool enable)
    {
		NGUITools.SetActive(emptyLabel.gameObject, enable);
	}
}
