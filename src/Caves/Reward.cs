/*
 * Displays one cave reward with its count and a chance bar whose fill and sprite follow a percent.
 * SetObject sets the starting percent, CavesWindow.IncreaseRewardChance adds to it each time a
 * booster is used, and CavesWindow.WindowCompleted destroys the reward.
 */
using UnityEngine;

namespace Caves
{
    public class Reward : MonoBehaviour
    {
        [SerializeField] private UI2DSprite sprite;
        [SerializeField] private UILabel name;
        [SerializeField] private UILabel count;
        [SerializeField] private UISprite progressBar;
        [SerializeField] private Texture lowChance;
        [SerializeField] private Texture medChance;
        [SerializeField] private Texture highChance;

        /// <summary>
        /// Running chance in percent; UpdatePercent adds to it rather than replacing it.
        /// </summary>
        int percent = 0;
        
        public void SetObject(int sid, int count, int percent)
        {
            var mat = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(sid);
            sprite.sprite2D = SpriteManager.instance.GetSprite(sid);
            name.text = Lang.localeDictionary[mat.Title];
            this.count.text = count.ToString();
            this.percent = percent;
            UpdateProgressBar();
            // These subscriptions are removed in destroy and whenever the Reward is destroyed.
            CavesWindow.IncreaseRewardChance += UpdatePercent;
            CavesWindow.WindowCompleted += destroy;
        }

        private void destroy()
        {
            CavesWindow.IncreaseRewardChance -= UpdatePercent;
            CavesWindow.WindowCompleted -= destroy;
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // Removing a handler that is not subscribed has no effect in C#, so this also works
            // after destroy has unsubscribed.
            CavesWindow.IncreaseRewardChance -= UpdatePercent;
            CavesWindow.WindowCompleted -= destroy;
        }

        private void UpdatePercent(int percent)
        {
            // Increments add up: a start of 20 plus a 15 booster gives 35.
            this.percent += percent;
            UpdateProgressBar();
        }

        private void UpdateProgressBar()
        {
            // Fill is percent over 100, so 45 fills 0.45 and takes the medium sprite; below 35 is
            // low, 70 and above is high. Sprite names come from the three Texture fields.
            progressBar.fillAmount = (float)percent/100;
            if (percent < 35)
            {
                progressBar.spriteName = lowChance.name;
            }
            else if (percent < 70)
            {
                progressBar.spriteName = medChance.name;
            }
            else
            {
                progressBar.spriteName = highChance.name;
            }
        }
    }
}
