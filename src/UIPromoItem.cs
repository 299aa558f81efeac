/*
 * Fills one promotional reward entry: title, item sprite, click tip, the count as "x" followed by
 * the number, and a ribbon and plus sign for bonus items. Certain sids get a replacement shop
 * sprite, and some also get a repeating particle effect. Every item gets a repeating scale punch.
 * UniversalFriendItem, also in this file, holds static photo textures and applies one to a
 * UITexture according to a state enum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class UIPromoItem : MonoBehaviour {

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel countLable;
    [SerializeField] private UI2DSprite image;
    [SerializeField] private GameObject ribbon;
    [SerializeField] private GameObject plus;

    private bool _isBonus;

    public void Initialize(int sid, int count, bool isBonus) 
    {
        _isBonus = isBonus;
        titleLabel.text = Lang.GetTitle(sid);
        image.sprite2D  = SpriteManager.instance.GetSprite(sid);
        image.GetComponent<ClickTipOnCollider>().Initialization(transform.parent.parent.gameObject, sid, true, true);
        // For sids 2, 3, 4 and 6, the generic sprite set above is replaced with a named shop
        // sprite. Only 2, 3 and 4 also start a particle loop, each with its own offset. Any other
        // sid keeps the generic sprite.
        switch (sid)
        {
            case 2:
                image.sprite2D  = SpriteManager.instance.GetShopSpriteByName("w_coins_3"); 
                StartCoroutine(EffectStarCor(new Vector2(1.7f,36.4f),ParticleType.CoinsStar));
                break;
           case 3:
                image.sprite2D  = SpriteManager.instance.GetShopSpriteByName("bax_3"); 
                StartCoroutine(EffectStarCor(new Vector2(5.8f,20f),ParticleType.GemsStar));
                break;
			
           case 4:
                image.sprite2D  = SpriteManager.instance.GetShopSpriteByName("energy1"); 
                StartCoroutine(EffectStarCor(new Vector2(10f,11.8f),ParticleType.StarWhite));
                break;
			
           case 6:
                image.sprite2D  = SpriteManager.instance.GetShopSpriteByName("food1"); 
                break;
        }
        // Sizing runs after the switch, so a replaced sprite is also fitted to 110 by 110.
        SpriteManager.MakeSpritePerfect(image, 110, 110);
        countLable.text = "x" + count;

        NGUITools.SetActive(ribbon, isBonus);
        NGUITools.SetActive(plus, isBonus);
        // Each Initialize call starts its own effect coroutines without stopping ones started
        // earlier.
        StartCoroutine(ItemEffect());
    }

    private IEnumerator ItemEffect()
    {
        yield return new WaitForSeconds(1f);
        iTween.PunchScale(image.gameObject, iTween.Hash("y", 0.4f, "time", 1.5f, "easetype", iTween.EaseType.easeOutElastic));
        // Disabling only the component doesn't stop a coroutine, so the loop checks enabled
        // itself. Deactivating the GameObject stops it outright. The first punch comes after 1
        // second, and later ones every 2 to 6 seconds.
        while (this.enabled)
        {
            float delay = UnityEngine.Random.Range(2f, 6f);
            yield return new WaitForSeconds(delay);
            iTween.PunchScale(image.gameObject, iTween.Hash("y", 0.4f, "time", 1.5f, "easetype", iTween.EaseType.easeOutElastic));
        }
    }

    private IEnumerator EffectStarCor(Vector2 offset, ParticleType type)
    {
        // Emits one particle burst, then waits 3 to 6 seconds, and ends once the component is
        // disabled.
        while (this.enabled)
        {
            ParticleManager.instance.GenerateParticleForSprite(type, image, offset, "OverUILayer");
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 6f));
        }
        yield return null;
    }

 }

public class UniversalFriendItem
{
    public enum stateIcon { DEFAULTFBICON, DOWNLOADING, DEFAULT };
    public enum additionalState { QUESTIONMARK, ADDICON, NONE };

    public static Texture defaultFBSprite;
    public static Texture downloadingSprite;
    public static Texture defaultSprite;
    public static Texture defaultAddSprite;
    public static Texture defaultQuestionMark;

    /// <summary>
    /// Until this runs, every texture is null, and SetPhoto would assign a null texture.
    /// </summary>
    public static void SetTextures(Texture _defaultFBSprite, Texture _downloadingSprite, Texture _defaultSprite,
                                    Texture _defaultAddSprite, Texture _defaultQuestionMark)
    {
        defaultFBSprite = _defaultFBSprite;
        downloadingSprite = _downloadingSprite;
        defaultSprite = _defaultSprite;
        defaultAddSprite = _defaultAddSprite;
        defaultQuestionMark = _defaultQuestionMark;
    }

    private static Texture GetAdditionalTexture(additionalState addState)
    {
        Texture tex = null;

        switch (addState)
        {
            case additionalState.ADDICON:
                tex = defaultAddSprite;
                break;
            case additionalState.QUESTIONMARK:
                tex = defaultQuestionMark;
                break;
            case additionalState.NONE:
                tex = defaultSprite;
                break;
        }

        return tex;
    }

    /// <summary>
    /// addState matters only for the DEFAULT state. Example: DEFAULT with ADDICON shows
    /// defaultAddSprite, while DOWNLOADING ignores addState and shows downloadingSprite.
    /// </summary>
    public static void SetPhoto(UITexture photo, stateIcon state, additionalState addState = additionalState.NONE)
    {
        Texture tex = null;

        switch (state)
        {
            case stateIcon.DEFAULTFBICON:
                tex = defaultFBSprite;
                break;
            case stateIcon.DOWNLOADING:
                tex = downloadingSprite;
                break;
            case stateIcon.DEFAULT:
                tex = GetAdditionalTexture(addState);
                break;
        }
        photo.mainTexture = tex;
    }

}
