/*
 * Trades one unit of a material for rating points. The add button takes one of sid from stock and
 * adds count of the rating material named in the GameRatingData. Either the add or the search
 * button is visible, depending on whether the material is in stock, and this is rechecked after
 * each add.
 */
using UnityEngine;

public class PointsItem : MonoBehaviour
{
    [SerializeField]
    private UILabel countLabel;
    [SerializeField]
    private UI2DSprite materialSprite;
    [SerializeField]
    private UILabel addButtonLabel;
    [SerializeField]
    private GameObject addButton;
    [SerializeField]
    private UILabel searchButtonLabel;
    [SerializeField]
    private GameObject searchButton;
    
    private GameDataModel.GameRatingData gameRatingData;
    private int sid;
    private int count;

    void Start()
    {
        SetLocales();
    }

    private void SetLocales()
    {
        addButtonLabel.text = Lang.localeDictionary["flash:1518003947560"];
        searchButtonLabel.text = Lang.localeDictionary["flash:1405687705056"];
    }

    public void Initialization(int sid, int count, GameDataModel.GameRatingData gameRatingData)
    {
        this.gameRatingData = gameRatingData;

        this.sid = sid;
        this.count = count;
        
        UpdateLocales();
        UpdateSprite();
        UpdateButtons();
    }

    private void UpdateLocales()
    {
        // A count of 10 shows as "+10".
        countLabel.text = "+" + this.count.ToString();
    }

    private void UpdateSprite()
    {
        materialSprite.sprite2D = SpriteManager.instance.GetSprite(this.sid);
    }

    private void UpdateButtons()
    {
        NGUITools.SetActive(addButton, (Stock.instance.GetMaterialCount(sid) > 0));
        NGUITools.SetActive(searchButton, (Stock.instance.GetMaterialCount(sid) <= 0));
    }
   
    public void AddButton()
    {
        // Stock is checked again on click, so an add button left over from an earlier state does
        // nothing once the material has run out.
        if (Stock.instance.GetMaterialCount(sid) > 0)
        {
            Stock.instance.Take(sid, 1);
            Stock.instance.Add(gameRatingData.RatingMaterialSid, count);
        }
        
        UpdateButtons();
    }

    public void SearchButton()
    {
        Others.FindUtil.Find(sid, null);
    }
    
}
