/*
 * Shows a row of daily bonus cards, picks out the card for the current day and grants that day's
 * reward when the player takes it. OpenWindow reads the day number from its parameters and calls
 * Init. Init spawns the cards, reads the reward from the day's data and starts CardsAnim, which
 * enables the take button only at its end. TakeBonus credits the reward, records it through
 * EverydayBonusManager and swaps the take button for the confirm and close controls.
 * OnCloseButtonClick closes the window only after that swap.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using SaveManagerNamespace;
using UnityEngine;

public class EverydayBonusWindow : Window
{
    [SerializeField] private UILabel windowTitle;
    [SerializeField] private UILabel ribbonLabel;
    [SerializeField] private GameObject closeTap;
    [SerializeField] private GameObject takeButton;
    [SerializeField] private GameObject confirmButton;
    [SerializeField] private GameObject item;
    [SerializeField] private UIGrid gridScript;

    /// <summary>
    /// Number of day cards Init builds; cards are numbered from 1 up to this value.
    /// </summary>
    [SerializeField] private int itemsCount = 5;

    private GameObject todayItem;
    private List<EverydayBonusItem> _itemsList;
    private int _dayNumber;
    private int _takeMaterialSid;
    private int _takeMaterialCount;
    /// <summary>
    /// Cell width CardsAnim applies after its first second, so the cards spread out from the width
    /// the grid had when they were spawned.
    /// </summary>
    private float _cellWidth = 175f;
    private int _firstBackDepth = 20;
    private bool _isBonusTaken;
    private EverydayBonusData dayData;

    public void Init(int dayNumber)
    {
        // The take button is shown but disabled until CardsAnim enables it; the close tap and
        // confirm button stay hidden until TakeBonus.
        NGUITools.SetActive(takeButton, true);
        takeButton.GetComponent<UIButton>().isEnabled = false;
        NGUITools.SetActive(closeTap, false);
        NGUITools.SetActive(confirmButton, false);

        _isBonusTaken = false;
        _dayNumber = dayNumber;
        dayData = GameData.GetModel<EverydayBonusDataModel>().GetData(_dayNumber);
        _itemsList = new List<EverydayBonusItem>();

        for (var i = 1; i <= itemsCount; i++)
        {
            GameObject itemPrefab = NGUITools.AddChild(grid, item);
            objectsToClear.Add(itemPrefab);
            // Card numbers start at 1, so the card whose number equals the day becomes today's
            // card.
            if (_dayNumber == i)
            {
                todayItem = itemPrefab;
            }
            EverydayBonusItem itemScript = itemPrefab.GetComponent<EverydayBonusItem>();

            itemScript.Initialization(_dayNumber, i, _firstBackDepth);
            _itemsList.Add(itemScript);
            
            // Each card takes depths below the base in steps of two, so earlier cards draw over
            // later ones: with base 20, card 1 gets back 19, background 18 and glow 17, and card 5
            // gets 11, 10 and 9.
            itemScript.background.depth = _firstBackDepth - (i*2);
            foreach (var obj in itemScript.glow)
            {
                obj.GetComponent<UISprite>().depth = _firstBackDepth - 1 - (i*2);
            }
            itemScript.back.GetComponentInChildren<UISprite>().depth = _firstBackDepth + 1 - (i*2);
        }

        // Uses Unity's object-to-bool check; when no card number matched the day, today's card
        // falls back to the first card.
        if (todayItem == false)
        {
            todayItem = _itemsList.First().gameObject;
        }

        // Only the last key and count enumerated from the day's bonus are kept, so one material is
        // granted.
        foreach (var i in dayData.Bonus.Keys)
        {
            _takeMaterialSid = i;
            _takeMaterialCount = dayData.Bonus[i];
        }

        gridScript.Reposition();
        StartCoroutine(CardsAnim());
        
        SetLocales();
    }

    private void SetLocales()
    {
        windowTitle.text = Lang.localeDictionary["flash:1382952380042"];
        ribbonLabel.text = Lang.localeDictionary["flash:1397115227646"];
        takeButton.GetComponentInChildren<UILabel>().text = Lang.localeDictionary["flash:1382952379737"];
        confirmButton.GetComponentInChildren<UILabel>(true).text = Lang.localeDictionary["flash:1382952380298"];
    }
    
    public void TakeBonus()
    {
        SoundManager.Instance.PlaySingle("Click");
        todayItem.GetComponentInChildren<TweenRotation>().PlayForward();
        todayItem.GetComponent<EverydayBonusItem>().MakePrticles();
        Stock.instance.Add(_takeMaterialSid, _takeMaterialCount);

        Dictionary<int, int> treasure = new Dictionary<int, int>();
        treasure.Add(_takeMaterialSid, _takeMaterialCount);
        
        // The reward fly-out starts two units above the main camera, flattened onto z 0.
        Vector3 startPosition = Camera.main.gameObject.transform.position + new Vector3(0, 2, 0);
        startPosition.z = 0;
        Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(treasure), startPosition, true));

        EverydayBonusManager.instance.SetNewPrefs();
        
        _isBonusTaken = true;
        NGUITools.SetActive(closeTap, true);
        NGUITools.SetActive(confirmButton, true);
        NGUITools.SetActive(takeButton, false);
    }
    
    private IEnumerator CardsAnim()
    {
        // The sequence lasts 3.5 seconds: spread the cards, move today's card forward, set up
        // every card, then enable the take button.
        yield return new WaitForSeconds(1);
        gridScript.cellWidth = _cellWidth;
        gridScript.Reposition();
        yield return new WaitForSeconds(1);
        EverydayBonusItem todayItemScript = todayItem.GetComponent<EverydayBonusItem>();
        todayItemScript.ForwardMoveAnim(9);
        yield return new WaitForSeconds(1);

        foreach (EverydayBonusItem item in _itemsList)
        {
            item.SetupComponents();
        }

        yield return new WaitForSeconds(.5f);
        takeButton.GetComponent<UIButton>().isEnabled = true;
    }

    public void OnCloseButtonClick()
    {
        // Clicks before TakeBonus are ignored, so the window cannot be dismissed without taking
        // the reward.
        if (_isBonusTaken)
        {
            SoundManager.Instance.PlaySingle("Click");
            CloseWindow();
        }
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        // The parameters are not passed to the base; the day number is read from them here
        // instead.
        base.OpenWindow(id, null);
        
        Init((int)contentParams[PrefsTypes.DayNumber.ToString()]);
        iTween.ScaleFrom(gameObject,iTween.Hash("scale",Vector3.zero,"time",.5f));
    }
    
    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        // If the window closes during the half-second scale-in, its scale is set back to 1 so the
        // next opening animates to full size.
        if (transform.localScale.x < 1f)
        {
            transform.localScale = new Vector3(1f,1f,1f);
        }
        // Releases the cards Init registered in objectsToClear.
        ClearObjects();
    }
}
