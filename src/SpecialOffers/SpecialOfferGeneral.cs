/*
 * View for offers that have a picture. It shows a title from the first item, an optional extra
 * item, a timer, and a price. The big picture is loaded from Resources when the view is enabled or
 * initialized and unloaded on disable, so it is held only while the page is active. SpecialOffer
 * calls the setters through ISpecialOfferView.
 */
using System.Linq;
using UnityEngine;

namespace SpecialOffers
{
    public class SpecialOfferGeneral : MonoBehaviour, ISpecialOfferView
    {
        [SerializeField]
        private UILabel timerLabel;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UIButton buyButton;
        [SerializeField]
        private UILabel priceLabel;

        [SerializeField]
        private SpecialOfferSetItem extraItem;
        [SerializeField]
        private UIGrid grid;
        [SerializeField]
        private UI2DSprite butySprite;
        private Sprite loadedSprite;
        private string butySpriteName;

        public OfferType OfferType
        {
            get
            {
                return OfferType.generalObject;
            }
        }

        public void SetTime(string time)
        {
            this.timerLabel.text = time;
        }

        public void SetBuyAction(System.Action action)
        {
            // Clearing first means only the latest buy action runs, even when the view is reused
            // for another offer.
            this.buyButton.onClick.Clear();

            this.buyButton.onClick.Add(new EventDelegate(() => action.Invoke()));
        }

        public void SetPrice(string price)
        {
            // The price text is a localized prefix, a space, and the store's price string.
            this.priceLabel.text = Lang.localeDictionary["flash:1382952379751"] + " " + price;
        }

        public void Initialization(GameDataModel.ActionData actionData)
        {
            // The old picture is released only when the name changes; the same picture is simply
            // reloaded below.
            if(butySpriteName != actionData.picture)
            {
                UnloadSprite();
            }
            butySpriteName = actionData.picture;

            // The extra slot is shown only for a non-empty extra table, and only its first
            // enumerated entry is displayed.
            var hasExtra = actionData.extra != null && actionData.extra.Count != 0;
            NGUITools.SetActive(extraItem.gameObject, hasExtra);
            if (hasExtra)
            {
                var extraSid = actionData.extra.FirstOrDefault().Key;
                var count = actionData.extra.FirstOrDefault().Value;
                extraItem.IsExtra = true;
                extraItem.ItemCount = "x" + count;
                extraItem.ItemName = Lang.GetTitle(extraSid);
                extraItem.ItemSprite = SpriteManager.instance.GetSprite(extraSid);
            }

            this.titleLabel.text = Lang.GetTitle(actionData.items.FirstOrDefault().Key);
            LoadSprite();
            // Re-enabling the grid lets it lay out its children again after the contents change.
            this.grid.enabled = true;
        }

        /// <summary>
        /// Reloads the picture that OnDisable released, if Initialization has already set a name.
        /// </summary>
        private void OnEnable()
        {
            LoadSprite();
        }

        private void OnDisable()
        {
            UnloadSprite();
        }

        private void LoadSprite()
        {
            if(string.IsNullOrEmpty(butySpriteName))
            {
                return;
            }

            loadedSprite = Resources.Load<Sprite>("BigSprites/Actions/" + butySpriteName);
            butySprite.sprite2D =  loadedSprite;
        }

        private void UnloadSprite()
        {
            if(loadedSprite == null)
            {
                return;
            }

            butySprite.sprite2D = null;
            Resources.UnloadAsset(loadedSprite);
            loadedSprite = null;
        }

        public void SetVisibleState(bool isVisible)
        {
            NGUITools.SetActive(this.gameObject, isVisible);
        }
    }
}
