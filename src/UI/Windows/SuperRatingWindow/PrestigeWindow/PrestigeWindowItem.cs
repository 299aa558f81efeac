/*
 * Renders one leaderboard row: name, rating, level, rank ribbon and photo, plus an optional button
 * that reports the row's rank to a callback. Initialization can run again on the same instance
 * when a pooled page is refilled. So each call resets the photo, cancels any earlier photo
 * download and replaces the button's click handlers. The photo is fetched asynchronously and
 * swapped in only when the download succeeds.
 */
using System;
using System.Collections;
using UI.Windows.SuperRatingWindow.PrestigeWindow;
using UnityEngine;

namespace UI.Windows.SuperRatingWindow.PrestigeWindow
{
    public class PrestigeWindowItem : MonoBehaviour
    {
        #region VARIABLES

        private const string DefaultPlaceSprite = "Ribbon";
        private const string FirstPlaceSprite = "Ribbon1";
        private const string SecondPlaceSprite = "Ribbon2";
        private const string ThirdPlaceSprite = "Ribbon3";
        private const string DefaultPlayerName = "Golden Frontier";

        [SerializeField] private UILabel titleLable;
        [SerializeField] private UILabel ratingLabel;
        [SerializeField] private UILabel levelLabel;
        [SerializeField] private UILabel buttonLabel;
        [SerializeField] private UILabel rankLabel;
        [SerializeField] private UISprite rankBackSprite;
        [SerializeField] private UIButton button;
        [SerializeField] private UITexture fbPhoto;
        [SerializeField] private UITexture defaultPhoto;
        
        private Action<int> OnButtonClicked;

        private int playerId;
        #endregion
        
        #region METHODS
        public  void Initialization(PrestigePlayerData data, Action<int> onButtonClicked = null)
        {
            // The button reports the rank rather than an id; PrestigeWindow.TravelToPlayer turns
            // the rank into the data key rank-1.
            playerId = data.Rank;
            var correctRank = data.Rank;
            // An empty name falls back to the default title.
            titleLable.text = data.Name != string.Empty ? data.Name : DefaultPlayerName;
            // Digits are grouped in threes separated by spaces, so 1234567 becomes "1 234 567".
            ratingLabel.text = string.Format("{0:### ### ###}", data.Rating);
            levelLabel.text = data.Level.ToString();
            rankLabel.text = correctRank.ToString();
            
            NGUITools.SetActive(defaultPhoto.gameObject, true);
            NGUITools.SetActive(fbPhoto.gameObject, false);
            
            // Stops a download started for earlier data, so it cannot replace this row's photo
            // later.
            StopAllCoroutines();
            StartCoroutine(LoadFacebookPhoto(data.PhotoLink));
            
            if(button != null)
            {
                buttonLabel.text = Lang.localeDictionary["flash:1495621369151"];
                OnButtonClicked = onButtonClicked;
                
                // Handlers are cleared so a reused row does not fire earlier callbacks; the button
                // is hidden on the local player's own row.
                if(button.onClick.Count > 0)
                {
                    button.onClick.Clear();
                }
                
                NGUITools.SetActive(button.gameObject, data.Id != User.instance.userID);
                
                button.onClick.Add(new EventDelegate(OnButtonClick));
            }
            
            SetRankBack(correctRank);
        }
        
        private void OnButtonClick()
        {
            Debug.Log($"Click. name: {titleLable.text }\n rank: {playerId}");
            OnButtonClicked(playerId);
        }
        
        private void SetRankBack(int rank)
        {
            // Ranks 1 to 3 get their own ribbons; any other rank, including zero or negative, gets
            // the default one.
            switch (rank)
            {
                case 1:
                    rankBackSprite.spriteName = FirstPlaceSprite;
                    break;
                case 2:
                    rankBackSprite.spriteName = SecondPlaceSprite;
                    break;
                case 3:
                    rankBackSprite.spriteName = ThirdPlaceSprite;
                    break;
                default:
                    rankBackSprite.spriteName = DefaultPlaceSprite;
                    break;
            }
            
            // Resizes the sprite to the native size of the chosen ribbon.
            rankBackSprite.MakePixelPerfect();
        }

        private IEnumerator LoadFacebookPhoto(string photoLink)
        {
            // With no link, the default photo stays visible.
            if(string.IsNullOrEmpty(photoLink))
            {
                yield break;
            }
            
            string decodedPhotoLink = SocialNetworking.DecodingPhotoLink(photoLink);
            WWW www = new WWW(decodedPhotoLink);
            yield return www;
            if(string.IsNullOrEmpty(www.error))
            {
                fbPhoto.mainTexture = www.texture;       
                NGUITools.SetActive(defaultPhoto.gameObject, false);
                NGUITools.SetActive(fbPhoto.gameObject, true);
            }
            else
            {
                Debug.Log("PrestigeWindowItem facebookPhoto doesn't downloaded coz of: " + www.error);
            }
        }
        #endregion
    }
}
