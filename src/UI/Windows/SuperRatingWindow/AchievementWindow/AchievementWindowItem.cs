/*
 * Draws one achievement cell: title, description tip, icon, score toward the current stage, that
 * stage's reward and claim button, and one star per stage that lights once the stage is claimed.
 * Initialization binds the cell to an achievement Id and a click callback, and UpdateItem fills
 * the rest from the manager's save. While enabled, the cell listens to the manager's change event
 * and redraws only for its own achievement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using UnityEngine;


 namespace UI.Windows.SuperRatingWindow.AchievementWindow
{
    public class AchievementWindowItem : MonoBehaviour
    {
        private Action<int, int> OnTakeButtonClicked;
        private int Id;
        private int StageId;
        
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UI2DSprite mainSprite;
        [SerializeField] private UILabel scoreLabel;


        [SerializeField] private GameObject reward;
        [SerializeField] private UI2DSprite rewardSprite;
        [SerializeField] private UILabel rewardLabel;
        [SerializeField] private UILabel buttonLabel;
        [SerializeField] private UISprite buttonSprite;
        [SerializeField] private UIButton takeButton;
        private const string DefaultAchievementStarSprite = "achstar2";
        private const string ActiveAchievementStarSprite = "achstar";
        
        [SerializeField] private GameObject itemStarGrid;
        [SerializeField] private GameObject itemStarPrefab;
        
        [SerializeField] private GameObject markSprite;
        [SerializeField] private ClickTipWithMessage clickTip;

        public void Initialization(IngameAchievementData achievementData, Action<int, int> onTakeButtonClicked)
        {
            Id = achievementData.Id;
            OnTakeButtonClicked = onTakeButtonClicked;

            // Cells are reused by the window's pool, so earlier click delegates are cleared and
            // only the newest callback runs.
            if (takeButton.onClick.Count > 0)
            {
                takeButton.onClick.Clear();
            }
            takeButton.onClick.Add(new EventDelegate(OnTakeButtonClick));

            
            clickTip.Initialization(Lang.localeDictionary[achievementData.Description], gameObject);
            titleLabel.text = Lang.localeDictionary[achievementData.Title];
            mainSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName(achievementData.Sprite);
            mainSprite.depth = 30;
            SpriteManager.MakeSpritePerfect(mainSprite, 180, 160);
            
            UpdateItem(achievementData);
        }

        /// <summary>
        /// Passes the stage read by the last UpdateItem; the window checks it against the save
        /// before paying out.
        /// </summary>
        private void OnTakeButtonClick()
        {
            OnTakeButtonClicked(Id, StageId);
        }
        
        private void UpdateItem(IngameAchievementData achievementData)
        {
            if (Id != achievementData.Id)
            {
                return;
            }
            Dictionary<int, IngameAchievementSaveData> ingameAchievementSave = IngameAchievementManager.IngameAchievementSave;

            StageId = ingameAchievementSave[Id].CurrentIndex;
            
            // Once every stage is claimed, StageId equals Missions.Count and the last target is
            // shown as both numbers. With targets 5 and 10, index 2 shows "10/10", while index 1
            // with a score of 7 shows "7/10".
            int maxScore = StageId < achievementData.Missions.Count
                ? achievementData.Missions[StageId].Count
                : achievementData.Missions[StageId - 1].Count;
            
            int currentScore = StageId < achievementData.Missions.Count
                ? ingameAchievementSave[Id].CurrentScore
                : maxScore;

            scoreLabel.text = currentScore + "/" + maxScore;

            {//Mission done
                NGUITools.SetActive(markSprite, StageId == achievementData.Missions.Count);
                
                
                NGUITools.SetActive(reward, StageId < achievementData.Missions.Count);
                NGUITools.SetActive(takeButton.gameObject, StageId < achievementData.Missions.Count);
                if (StageId < achievementData.Missions.Count)
                {
                    // Only the first bonus entry of the stage is shown.
                    var rewardItem = achievementData.Missions[StageId].Bonus.FirstOrDefault();
                    rewardSprite.sprite2D = SpriteManager.instance.GetSprite(rewardItem.Key);
                    rewardSprite.depth = 30;
                    rewardLabel.text = rewardItem.Value.ToString();
                    buttonLabel.text = Lang.localeDictionary["flash:1480443546989"];
                    // Gray while the score is below the stage target, yellow once it can be
                    // claimed.
                    buttonSprite.spriteName = currentScore < maxScore ? "GrayBttn64" : "YellowBttn64";
                }
            }
            
            {//Chek is reward take

                for (int i = 0; i < achievementData.Missions.Count; i++)
                {
                    // On an empty star grid every pass adds a star, giving one per mission; later
                    // passes reuse stars by index. A nonzero claimed flag lights the star.
                    UISprite gridItem = itemStarGrid.transform.childCount < achievementData.Missions.Count
                        ? NGUITools.AddChild(itemStarGrid, itemStarPrefab).GetComponent<UISprite>()
                        : itemStarGrid.transform.GetChild(i).GetComponent<UISprite>();
                    gridItem.spriteName = ingameAchievementSave[Id].TakeLastReward[i] != 0
                        ? ActiveAchievementStarSprite
                        : DefaultAchievementStarSprite;
                }
            }
        }

        private void OnEnable()
        {
            // Removing before adding stops repeated enables from subscribing twice. OnDisable
            // unsubscribes, so hidden pooled cells stop redrawing.
            IngameAchievementManager.OnAchievementProggresChange -= UpdateItem;
            IngameAchievementManager.OnAchievementProggresChange += UpdateItem;
        }

        private void OnDisable()
        {
            IngameAchievementManager.OnAchievementProggresChange -= UpdateItem;
        }
    }
}
