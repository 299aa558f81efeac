/*
 * Slot in a set offer. Its write-only properties push a name, a count text and an icon into their
 * widgets, and they toggle the plus marker that flags an extra item.
 */
using UnityEngine;

namespace SpecialOffers
{
    public class SpecialOfferSetItem : MonoBehaviour
    {
        [SerializeField]
        private UI2DSprite itemSprite;
        [SerializeField]
        private UILabel itemName;
        [SerializeField]
        private UILabel itemCount;
        [SerializeField]
        private GameObject plusGO;

        public string ItemName
        {
            set
            {
                this.itemName.text = value;
            }
        }

        public string ItemCount
        {
            set
            {
                this.itemCount.text = value;
            }
        }

        public Sprite ItemSprite
        {
            set
            {
                this.itemSprite.sprite2D = value;
            }
        }

        public bool IsExtra
        {
            set
            {
                // Marks the extra item with a visible plus sign; regular items hide it.
                NGUITools.SetActive(plusGO, value);
            }
        }
    }
}
