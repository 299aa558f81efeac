/*
 * Bank tab button whose title comes from the locale table by localeKey; it switches between
 * passive and active skins and toggles an attention marker.
 */
namespace SuperBank {
	using UnityEngine;

	public class SuperBankTab : MonoBehaviour {
		[SerializeField] UILabel label;
		[SerializeField] UILabel label2; // for gradient
		[SerializeField] GameObject attention;
		[SerializeField] GameObject attention2; // for gradient
		[SerializeField] GameObject passiveSkin;
		[SerializeField] GameObject activeSkin;

		[SerializeField] string localeKey;

		public BankTabsList tabId;

		public string Title { get { return Lang.localeDictionary[localeKey]; } }

		/// <summary>
		/// Both labels get the same text, and every tab starts passive and without attention, so a
		/// selected tab must be marked afterwards through SetCurrent.
		/// </summary>
		void Awake() {
            label.text = Lang.localeDictionary[localeKey];
			label2.text = Lang.localeDictionary[localeKey];
			SetCurrent(false);
			SetAttention(false);
        }

		public void SetAttention(bool val) {
			NGUITools.SetActive(attention, val);
			NGUITools.SetActive(attention2, val);
        }

        public void SetCurrent(bool val) {
            NGUITools.SetActive(passiveSkin, !val);
            NGUITools.SetActive(activeSkin, val);
        }
    }
}
