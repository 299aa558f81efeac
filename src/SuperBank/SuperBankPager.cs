/*
 * Draws a page indicator for a scrollable bank list. OnScroll stores the page and total and hides
 * the pager at one page or fewer; otherwise Redraw labels the current page and up to prev.Length
 * and next.Length neighbours, and shows an infinity marker on a side where more pages lie beyond
 * them.
 */
namespace SuperBank {
	using UnityEngine;

	[RequireComponent(typeof(UIGrid))]
	public class SuperBankPager : MonoBehaviour {
		public GameObject prevInfinity;
		public GameObject[] prev;
		public GameObject current;
		public GameObject[] next;
		public GameObject nextInfinity;

		[SerializeField]private UIGrid grid;

		private int page = 1;
		private int total = 1;

		public void OnScroll(int page, int total) {
			this.page = page;
            this.total = total;

			if(total <= 1) {
                gameObject.SetActive(false);
                return;
			}
			gameObject.SetActive(true);
			Redraw();
        }

        public void Reset() {
            page = 1;
            total = 1;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// With page 5 of 10 and two slots each side, prev shows 4 and 3 and next shows 6 and 7.
        /// Both markers appear, since 5 - 2 &gt; 1 and 10 &gt; 7. The grid is repositioned after
        /// slots are hidden.
        /// </summary>
        private void Redraw() {
			SetText(current, page);

			if(page - prev.Length > 1) {
				prevInfinity.SetActive(true);
			} else {
                prevInfinity.SetActive(false);
            }

			for(int i = prev.Length - 1; i >= 0; i--) {
				if(page - i - 1 < total && page - i - 1 > 0) {
					SetText(prev[i], page - i - 1);
					prev[i].SetActive(true);
				} else {
					prev[i].SetActive(false);
				}
			}

			for(var i = 0; i < next.Length; i++) {
				if(page + i < total) {
					SetText(next[i], page + i + 1);
					next[i].SetActive(true);
				} else {
					next[i].SetActive(false);
				}
			}

			if(total > page + next.Length) {
				nextInfinity.SetActive(true);
			} else {
                nextInfinity.SetActive(false);
            }

            grid.Reposition();
		}

		private void SetText(GameObject go, int page) {
			var label = go.GetComponentInChildren<UILabel>();
			label.text = page.ToString();
		}
	}
}
