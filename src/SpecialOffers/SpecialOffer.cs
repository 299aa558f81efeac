/*
 * One offer page in the offers scroller. Initialization picks the view that matches the offer
 * type, fills it, and wires the buy button back to the callback it was given. It also loads the
 * background sprite. SetVisibleState shows the view and ties its countdown to the timer tick;
 * UnloadSprite frees the background when the window closes.
 */
using UnityEngine;

namespace SpecialOffers
{
    public class SpecialOffer : MonoBehaviour
    {
        /// <summary>
        /// Purchase item rebuilt each time a different action is shown; BuyAction hands it to the
        /// caller's buy callback.
        /// </summary>
        private PromoWindowIAP iap;

        [SerializeField]
        private UI2DSprite backSprite;
        private string backSpritename;
        private Sprite loadedSprite;
        private const string defaultBackSpriteName = "Fon1";

        public bool IsActive;
        private System.Action<PromoWindowIAP> buyAction;
        private string actionID;
        private int endTime;
        private OfferType currentOfferType;

        [SerializeField]
        private GameObject[] types;
        private System.Collections.Generic.Dictionary<OfferType, ISpecialOfferView> offersByType;

        public int ActionID
        {
            get
            {
                // Valid only after Initialization has stored a numeric action ID; otherwise
                // int.Parse throws.
                return int.Parse(actionID);
            }
        }

        public void Initialization(GameDataModel.ActionData actionData, int endTime, OfferType offerType, System.Action<PromoWindowIAP> buyAction)
        {
            // The type-to-view map is built once from the serialized objects. Objects without an
            // ISpecialOfferView are skipped, and a later view with the same OfferType replaces an
            // earlier one.
            if (offersByType == null)
            {
                offersByType = new System.Collections.Generic.Dictionary<OfferType, ISpecialOfferView>();
                foreach (var item in types)
                {
                    var view = item.GetComponent<ISpecialOfferView>();
                    if (view == null)
                    {
                        continue;
                    }
                    offersByType[view.OfferType] = view;
                }
            }

            // Repeat calls for the same action skip this rebuild and only reload the sprite, so
            // reopening the window does not reset the view.
            if (actionID != actionData.ID)
            {
                // Reset so that the next SetVisibleState(true) gets past its unchanged-state check
                // and subscribes the timer again.
                IsActive = false;

                backSpritename = actionData.BackGround;
                currentOfferType = offerType;
                this.endTime = endTime;
                this.buyAction = buyAction;
                iap = new PromoWindowIAP();
                // The price is read from the "Android" entry of the per-platform price table.
                var price = actionData.socialPlatformPrice["Android"].ToString();
                var id = actionData.ID;
                iap.UpdateData(price, id);

                foreach (var item in offersByType)
                {
                    if (item.Value.OfferType != offerType)
                    {
                        item.Value.SetVisibleState(false);
                        continue;
                    }

                    item.Value.Initialization(actionData);
                    item.Value.SetPrice(IAPNative.Instance.GetProductLocalizedPriceString(iap.GetIapType().IapName));
                    item.Value.SetBuyAction(BuyAction);
                    item.Value.SetVisibleState(true);
                    UpdateTime();
                }

                // Stored last, so the check above compares against the previously shown action for
                // the whole rebuild.
                actionID = actionData.ID;
            }

            LoadSprite();
        }

        public void SetVisibleState(bool isVisible)
        {
            if (isVisible == IsActive)
            {
                return;
            }

            IsActive = isVisible;
            // Removing before the conditional add keeps UpdateTime subscribed at most once,
            // however often visibility flips.
            Timer.OnTick -= UpdateTime;

            if (IsActive)
            {
                Timer.OnTick += UpdateTime;
            }

            var view = GetActiveType();
            if (view != null)
            {
                view.SetVisibleState(isVisible);
            }
        }

        private void LoadSprite()
        {
            // An empty name or a failed load both fall back to the "Fon1" background, so the
            // sprite slot is never left empty by a missing asset.
            if (string.IsNullOrEmpty(backSpritename))
            {
                backSpritename = defaultBackSpriteName;
            }

            Debug.Log("LoadSprite ID " + actionID + "backSpritename " + backSpritename);
            loadedSprite = Resources.Load<Sprite>("BigSprites/Actions/" + backSpritename);

            if (loadedSprite == null)
            {
                loadedSprite = Resources.Load<Sprite>("BigSprites/Actions/Fon1");
            }

            backSprite.sprite2D = loadedSprite;
        }

        public void UnloadSprite()
        {
            if (loadedSprite == null)
            {
                return;
            }
            Debug.Log("UnloadSprite ID " + actionID);

            // The widget reference is cleared before UnloadAsset, so it never points at a released
            // sprite.
            backSprite.sprite2D = null;
            Resources.UnloadAsset(loadedSprite);
            loadedSprite = null;
        }

        private ISpecialOfferView GetActiveType()
        {
            return offersByType.ContainsKey(currentOfferType) ? offersByType[currentOfferType] : null;
        }

        private void UpdateTime()
        {
            var view = GetActiveType();

            if (view == null)
            {
                return;
            }

            // The view receives the remaining seconds, end time minus current Unix time, converted
            // by TimeConverter.
            view.SetTime(TimeConverter.timeToDays(endTime - UnixTime.instance.GetNowTime()));
        }

        private void BuyAction()
        {
            if (this.buyAction == null)
            {
                return;
            }

            this.buyAction(this.iap);
        }
    }
}
