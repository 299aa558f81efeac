/*
 * Shows one material requirement of a cave with a have/needed counter and lets the player buy the
 * shortfall or hand the material over. SetObject stores the sid, the required count and the given
 * flag, fills in the price and labels, and subscribes to CavesWindow.WindowCompleted so the item
 * destroys itself when the cave is completed. UpdateState alone chooses among buy button, give
 * button and check mark, and it runs after each buy, give and re-enable. Giving takes the
 * materials from stock and raises the static ItemCompleted event with the sid.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Caves
{
    public class Item : MonoBehaviour
    {
        [SerializeField] private UI2DSprite sprite;
        [SerializeField] private UILabel nameLabel;
        [SerializeField] private UILabel countLabel;
        [SerializeField] private GameObject buyButton;
        [SerializeField] private GameObject giveButton;
        [SerializeField] private GameObject checkMark;
        [SerializeField] private UILabel priceLable;
        [SerializeField] private UILabel buyLabel;
        [SerializeField] private UILabel giveLabel;
        [SerializeField] private CollectedItem _collectedItem;

        private int materialSid;
        private int itemsNeeded;

        /// <summary>
        /// Once true the item only shows the check mark; it comes from SetObject or is set by
        /// OnGiveButtonClick.
        /// </summary>
        private bool isAlreadyGiven;

        private bool isInitialized;

        public void SetObject(int sid, int itemsNeeded, bool isAlreadyGiven)
        {
            isInitialized = true;
            sprite.sprite2D = SpriteManager.instance.GetSprite(sid);
            var mat = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);
            nameLabel.text = Lang.localeDictionary[mat.Title];
            materialSid = sid;
            this.itemsNeeded = itemsNeeded;
            this.isAlreadyGiven = isAlreadyGiven;
            UpdateState();
            SetPrice();
            // A static event keeps its handlers, so OnDestroy removes this one so that a destroyed
            // item is not called later.
            CavesWindow.WindowCompleted += destroy;
            SetLocales();

        }

        private void SetLocales()
        {
            buyLabel.text = Lang.localeDictionary["flash:1382952379751"];
            giveLabel.text = Lang.localeDictionary["flash:1536052088224"];
        }

        private void destroy()
        {
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            CavesWindow.WindowCompleted -= destroy;
        }

        private void SetPrice()
        {
            priceLable.text = GetPrice().ToString();
        }

        private int GetPrice()
        {
            // Uses the first entry of the material's price table and charges only for what is
            // missing: price 5, need 10, have 4 gives 5 * 6 = 30. With enough in stock the result
            // is zero or below.
            var price = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(materialSid).Price
                .Values.FirstOrDefault();
            var needToBuy = itemsNeeded - Stock.instance.GetMaterialCount(materialSid);
            return price * needToBuy;
        }

        public void OnBuyButtonClick()
        {
            var price = GetPrice();
            // The overlay that hosts the flying purchased item is switched on before any buy path
            // runs.
            OverDepthItems.instance.gameObject.SetActive(true);
            SoundManager.Instance.PlaySingle("Click");
            // Material 3 pays for purchases: too little of it opens the purchase window for it
            // instead, prices above 1000 ask for confirmation first, and smaller ones buy at once.
            if (Stock.instance.GetMaterialCount(3) < price)
            {
                WindowManager.instance.helper.OpenPurchaseWindow(3);
            }
            else
            {
                if (price > 1000)
                {
                    WindowManager.instance.helper.OpenConfirmWindow(
                        3,
                        price, ConfirmedBuyToStock);
                }
                else
                {
                    ConfirmedBuyToStock();
                }
            }
            // While a confirmation is pending this refresh runs before the purchase;
            // ConfirmedBuyToStock refreshes again after buying.
            UpdateState();
        }

        public void Search()
        {
            Others.FindUtil.Find(materialSid);
        }

        private void ConfirmedBuyToStock()
        {
            var _itemsCountToGive = 1;
            var statData = new StatData
            {
                StatType = StatisticType.objects,
                Controller = "shop",
                Action = "buy",
                Sid = materialSid.ToString()
            };

            // The payment is computed before Add, because after Add the shortfall and so GetPrice
            // drop to zero.
            Stock.instance.Take(3, GetPrice(), statData);
            // Adds exactly the missing amount so the stock reaches itemsNeeded.
            Stock.instance.Add(materialSid, itemsNeeded - Stock.instance.GetMaterialCount(materialSid));
            
            float dropItemsXPos = UnityEngine.Random.Range(-0.2f, 0.2f);
            float dropItemsYPos = UnityEngine.Random.Range(-0.4f, -0.2f) * (UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1);
            var pos = new Vector3(dropItemsXPos, dropItemsYPos, 0);
            var dropItemsXStep = UnityEngine.Random.Range(0.3f, 0.5f);
            var step = new Vector3(dropItemsXStep, 0, 0);
            var itemsScale = new Vector3(1.2f, 1.2f, 1.2f);
            // With one item to give the step term is zero, so the target offset is just the random
            // pos.
            pos += step*(_itemsCountToGive - 1);
            var _collectedPosition = pos;
            
            var go = NGUITools.AddChild(OverDepthItems.instance.gameObject, _collectedItem.gameObject);
            var script = go.GetComponent<CollectedItem>();
            try
            {
                script.sid = materialSid;
                script.achievement = false;
                go.transform.localScale = itemsScale;
                
                go.transform.position = transform.position + new Vector3(
                                            UnityEngine.Random.Range(-.2f, .2f), UnityEngine.Random.Range(-.2f, .2f), 0);

                // The fly target is the random offset added to the item's world spawn position.
                _collectedPosition += go.transform.position;
                script.StartCoroutine(script.boom(true, _collectedPosition, 1.5f));
                OverDepthItems.instance.LastObjectSpawned(go);
            }
            catch (Exception exc)
            {
                Debug.LogException(exc);
                Destroy(go);
            }
            

            UpdateState();
        }

        public void OnGiveButtonClick()
        {
            isAlreadyGiven = true;
            // Removes the full required amount, then ItemCompleted lets listeners such as
            // CavesWindow refresh.
            Stock.instance.Take(materialSid, itemsNeeded);
            ItemCompleted(materialSid);
            UpdateState();
        }

        private void OnEnable()
        {
            if (isInitialized)
            {
                UpdateState();
            }
        }

        private void UpdateState()
        {
            // Given items hide both buttons and the counter and skip the label update.
            if (isAlreadyGiven)
            {
                buyButton.SetActive(false);
                giveButton.SetActive(false);
                checkMark.SetActive(true);
                countLabel.gameObject.SetActive(false);
                return;
            }
            // Enough stock offers giving, anything less offers buying.
            if (Stock.instance.CheckMaterial(materialSid) && Stock.instance.GetStock(false)[materialSid] >= itemsNeeded)
            {
                buyButton.SetActive(false);
                giveButton.SetActive(true);
                checkMark.SetActive(false);
                countLabel.gameObject.SetActive(true);
            }
            else
            {
                buyButton.SetActive(true);
                giveButton.SetActive(false);
                checkMark.SetActive(false);
                countLabel.gameObject.SetActive(true);
            }

            UpdateLable();
        }

        private void UpdateLable()
        {
            // Shows 0 when the material is absent from stock, as in "0/10"; otherwise the stock
            // count, as in "4/10".
            var value = 0;
            if (Stock.instance.CheckMaterial(materialSid))
            {
                value = Stock.instance.GetStock(false)[materialSid];
            }
            countLabel.text = value + "/" + itemsNeeded;
        }

        /// <summary>
        /// Starts with an empty handler so raising it needs no null check even without subscribers;
        /// the argument is the sid of the material given.
        /// </summary>
        public static event Action<int> ItemCompleted = (int e) => { }; 

    }


}
