/*
 * Shows the booster a cave offers and whether the player can apply it or must go find its
 * material. SetObject stores the material sid, the required count and the shared cave data, then
 * UpdateStae chooses between the boost and find buttons, and OnEnable repeats that choice when the
 * panel is shown again. Once the cave data lists a used booster, the boost button stays visible
 * but grey and not clickable.
 */
using UnityEngine;

namespace Caves
{
    public class Booster : MonoBehaviour
    {
        [SerializeField] private UI2DSprite sprite;
        [SerializeField] private UILabel nameLable;
        [SerializeField] private UILabel countLable;
        [SerializeField] private UILabel findLabel;
        [SerializeField] private UILabel useLabel;
        [SerializeField] private UILabel descriptionLabel;
        [SerializeField] private GameObject BoostButton;
        [SerializeField] private GameObject FindButton;

        [SerializeField] private UISprite boostBtnSprite;

        private int sid;
        private int count;

        private GameDataModel.CavesData data;

        /// <summary>
        /// Set by SetObject; OnEnable checks it so no state update runs before sid and data exist.
        /// </summary>
        private bool isInitialized;

        public void SetObject(int sid, int count, int percent, GameDataModel.CavesData data )
        {
            sprite.sprite2D = SpriteManager.instance.GetSprite(sid);
            var mat = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);
            nameLable.text = Lang.localeDictionary[mat.Title];
            countLable.text = "x" + count;
            this.sid = sid;
            this.count = count;
            this.data = data;
            
            isInitialized = true;
            UpdateStae();
            SetLocales();
        }

        private void SetLocales()
        {
            findLabel.text = Lang.localeDictionary["flash:1405687705056"];
            useLabel.text = Lang.localeDictionary["flash:1536052981457"];
            descriptionLabel.text = Lang.localeDictionary["flash:1535619179224"];
        }

        private void OnEnable()
        {
            if (isInitialized)
            {
                UpdateStae();
            }
            
        }

        private void UpdateStae()
        {
            // CheckMaterial runs first, so the stock is indexed by sid only when it passes. The
            // boost button also stays up after a booster has been used so it can show greyed out;
            // needing 3 with 2 in stock and none used shows the find button.
            if ((Stock.instance.CheckMaterial(sid) && Stock.instance.GetStock(false)[sid] >= count) || data.boostersUsed.Length>0)
            {
                BoostButton.SetActive(true);
                FindButton.SetActive(false);
                UpdateBoostButtonColor();
            }
            else
            {
                BoostButton.SetActive(false);
                FindButton.SetActive(true);
            }
        }

        private void UpdateBoostButtonColor()
        {
            if (data.boostersUsed.Length > 0)
            {
                // A used booster disables the UIButton component so clicks no longer register, and
                // the grey sprite marks that state.
                boostBtnSprite.spriteName = "GrayBttn64";
                BoostButton.SetActive(false);
                BoostButton.SetActive(true);
                BoostButton.GetComponent<UIButton>().enabled = false;
                boostBtnSprite.spriteName = "GrayBttn64";
                
            }
            else
            {
                boostBtnSprite.spriteName = "GreenBttn64";
                BoostButton.SetActive(false);
                BoostButton.SetActive(true);
                BoostButton.GetComponent<UIButton>().enabled = true;
            }
        }

        public void OnFindClick()
        {
            SoundManager.Instance.PlaySingle("Click");
            Others.FindUtil.Find(sid);
        }

    }
}
