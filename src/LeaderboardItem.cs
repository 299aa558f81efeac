/*
 * Shows one leaderboard row: player name, score, photo, the reward icon for the row's place, and a
 * take-reward button. InitializationPlayerScore stores the row index id and the player's key fk,
 * loads the photo and picks the reward for place id at the current room level. The button shows
 * only for the local player, once rating has ended and the first saved rating value is 0.
 * TakeReward generates the treasure, adds it to stock, sets that saved value to 1 and asks the
 * manager to check the end of rating.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeaderboardItem : MonoBehaviour
{
    [SerializeField]
    private Texture defaultPhoto;
    [SerializeField]
    private UILabel facebookName;
    [SerializeField]
    private UITexture facebookPhoto;
    [SerializeField]
    private UILabel scoreLabel;
    [SerializeField]
    private UI2DSprite rewardSprite;
    [SerializeField]
    private UILabel resultTitleLabel;
    [SerializeField]
    private UILabel rewardTitleLabel;
    [SerializeField]
    private UILabel rewardPlaceLabel;
    [SerializeField]
    private UILabel takeRewardButtonLabel;
    [SerializeField]
    private GameObject takeRewardButton;
    [SerializeField]
    private UISprite glowSprite;
    [SerializeField]
    private LeaderboardWindow mainWindow;

    private int id;
    private string fk; 

    void Start()
    {
        SetLocales();
    }

    private void SetLocales()
    {
        // Static labels are set in Start, while row data arrives later through
        // InitializationPlayerScore.
        resultTitleLabel.text = Lang.localeDictionary["flash:1525336800533"] + ":";
        rewardTitleLabel.text = Lang.localeDictionary["flash:1521539520288"] + ":";
        takeRewardButtonLabel.text = Lang.localeDictionary["flash:1480443546989"];
    }

    private void UpdateLocales()
    {
        // The place is id + 1, so row index 0 shows place 1.
        rewardPlaceLabel.text = Locale.Concat("flash:1525258007023", (id + 1).ToString());
    }

    private void UpdateButtons()
    {
        // gameRatingSave is read through its first key, so First throws unless the dictionary
        // holds at least one entry.
        NGUITools.SetActive(takeRewardButton, GameRatingManager.instance.isRatingEnd && CheckUser() && GameRatingManager.instance.gameRatingSave[GameRatingManager.instance.gameRatingSave.Keys.First()] == 0);

        NGUITools.SetActive(glowSprite.gameObject, CheckUser());
    }

    /// <summary>
    /// A row belongs to the local player when its FK equals the signed-in user's platformId; this
    /// also decides whether the glow shows.
    /// </summary>
    private bool CheckUser()
    {
        if(fk == SocialNetworking.instance.userData.platformId)
        {
            return true;
        }
        return false;
    }

    public void InitializationPlayerScore(int id, GameRatingManager.PlayersScoreData item)
    {
        this.id = id;
        fk = item.FK;
        scoreLabel.text = item.Score.ToString();
        facebookName.text = item.Name;
        StartCoroutine(LoadFacebookPhoto(item.Photo));

        // Rewards are indexed by row id and by room level minus one, so level 1 uses
        // RewardByLevel[0]. The icon is looked up as a material sprite first, and as a shop sprite
        // when that returns null.
        rewardSprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName(GameRatingManager.instance.GetGameRatingData.gameRatingData.Rewards[id].RewardByLevel[GameRatingManager.instance.currentRoomLevel - 1].Icon) != null ? SpriteManager.instance.GetMaterialSpriteByName(GameRatingManager.instance.GetGameRatingData.gameRatingData.Rewards[id].RewardByLevel[GameRatingManager.instance.currentRoomLevel - 1].Icon) : SpriteManager.instance.GetShopSpriteByName(GameRatingManager.instance.GetGameRatingData.gameRatingData.Rewards[id].RewardByLevel[GameRatingManager.instance.currentRoomLevel - 1].Icon);
        
        UpdateLocales();
        UpdateButtons();
    }

    public void TakeReward()
    {
        Dictionary<int, int> temp = new Dictionary<int, int>();
        // Generate fills temp with sid-to-count pairs from the reward's treasure; each pair is
        // added to stock and flies from this row.
        Treasures.instance.Generate(GameRatingManager.instance.GetGameRatingData.gameRatingData.Rewards[id].RewardByLevel[GameRatingManager.instance.currentRoomLevel - 1].Treasure, false, ref temp, Treasures.TreasureType.SIMPLE);
        foreach (var ii in temp)
        {
            Stock.instance.Add(ii.Key, ii.Value);
            Window.MakeFly(ii.Key, transform);
        }
        // Setting the first saved value to 1 hides the button on the next UpdateButtons, so the
        // reward is taken once.
        GameRatingManager.instance.gameRatingSave[GameRatingManager.instance.gameRatingSave.Keys.First()] = 1;
        UpdateButtons();
        GameRatingManager.instance.CheckEndRating();
    }

    /// <summary>
    /// The default photo shows while the decoded link downloads, and again if the request reports
    /// an error.
    /// </summary>
    private IEnumerator LoadFacebookPhoto(string photoLink)
    {
        string decodedPhotoLink = SocialNetworking.DecodingPhotoLink(photoLink);
        facebookPhoto.mainTexture = defaultPhoto;

        WWW www = new WWW(decodedPhotoLink);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            facebookPhoto.mainTexture = www.texture;
        }
        else
        {
            facebookPhoto.mainTexture = defaultPhoto;
        }
    }
}
