/*
 * View for offers without a picture. It lays out item slots from the action's item table and
 * reserves the last slot for an optional extra item. The extra slot is then placed past the grid's
 * layout. Timer, price and buy button work like the general view.
 */
using System.Linq;
using UnityEngine;

namespace SpecialOffers
{
    public class SpecialOfferSet : MonoBehaviour, ISpecialOfferView
    {
        [SerializeField]
        private UIGrid grid;
        [SerializeField]
        private SpecialOfferSetItem[] items;
        [SerializeField]
        private UILabel timerLabel;
        [SerializeField]
        private UIButton buyButton;
        [SerializeField]
        private UILabel priceLabel;

        public OfferType OfferType
        {
            get
            {
                return OfferType.set;
            }
        }

        /// <summary>
        /// The grid moves this far left when an extra item is present; the extra item sits this far
        /// right of its neighbour.
        /// </summary>
        private const float gridWithExtraOffset = -28f;
        private const float extraItemOffset = 286f;

        public void SetTime(string time)
        {
            this.timerLabel.text = time;
        }

        public void SetBuyAction(System.Action action)
        {
            this.buyButton.onClick.Clear();

            this.buyButton.onClick.Add(new EventDelegate(() => action.Invoke()));
        }

        public void SetPrice(string price)
        {
            this.priceLabel.text = Lang.localeDictionary["flash:1382952379751"] + " " + price;
        }

        public void Initialization(GameDataModel.ActionData actionData)
        {
            bool extraExist = actionData.extra != null && actionData.extra.Count != 0;
            // With 4 slots and an extra, regular items stop once index passes 2. That leaves slots
            // 0 to 2 for items, and slot 3 takes the extra; with 2 regular items the extra lands
            // in slot 2.
            var maxItemsSame = extraExist ? 1 : 0;

            var index = 0;

            foreach (var sid in actionData.items)
            {
                if (index > items.Length - 1 - maxItemsSame)
                {
                    break;
                }

                UpdateItem(items[index], sid.Key, sid.Value, false);
                index++;
            }

            if (extraExist)
            {
                UpdateItem(items[index], actionData.extra.FirstOrDefault().Key, actionData.extra.FirstOrDefault().Value, true);
                // Nulling first drops any handler left by an earlier Initialization, so only this
                // offset runs.
                this.grid.onReposition = null;
                // Copied because the lambda would otherwise capture index, which is incremented
                // right after.
                var inexBuffer = index;
                this.grid.onReposition += () => ExtraItemOffset(inexBuffer);
                index++;
            }

            // Slots past the last filled one are hidden, so leftovers from a larger offer do not
            // show.
            for (int i = index; i < items.Length; i++)
            {
                NGUITools.SetActive(items[i].gameObject, false);
            }

            this.grid.transform.localPosition = extraExist ? new Vector3(gridWithExtraOffset, 0f, 0f) : Vector3.zero;
            this.grid.enabled = true;
        }

        private void ExtraItemOffset(int itemIndex)
        {
            // Runs once: the handler removes itself and stops the grid, so a later reposition does
            // not undo the manual offset.
            this.grid.onReposition = null;
            this.grid.enabled = false;

            if (itemIndex < 0 || itemIndex >= items.Length)
            {
                return;
            }

            // With no preceding slot, as when the extra is the only item, the extra is placed at x
            // = 286 from the origin.
            var newParent = itemIndex - 1 >= 0 && itemIndex - 1 < items.Length
                ? items[itemIndex - 1].transform.localPosition
                : Vector3.zero;

            items[itemIndex].transform.localPosition = newParent + Vector3.right * extraItemOffset;
        }

        private void UpdateItem(SpecialOfferSetItem item, int sid, int count, bool isExtra)
        {
            NGUITools.SetActive(item.gameObject, true);
            item.IsExtra = isExtra;
            item.ItemCount = "x" + count;
            item.ItemName = Lang.GetTitle(sid);
            item.ItemSprite = SpriteManager.instance.GetSprite(sid);
        }

        public void SetVisibleState(bool isVisible)
        {
            NGUITools.SetActive(this.gameObject, isVisible);
        }
    }
}
