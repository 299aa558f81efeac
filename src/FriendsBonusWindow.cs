/*
 * Shows how many friends were added, counting the number up on screen, and lists the player's
 * in-game Facebook friends in a grid. OpenWindow reads the count from its parameters and calls
 * Initialization. Initialization starts the counter coroutine and spawns one item per friend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendsBonusWindow : Window
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel messegeLabel;
    [SerializeField] private UILabel autoSendLabel;
    [SerializeField] private UILabel secondTitle;
    [SerializeField] private UILabel counterLabel;
    [SerializeField] private UILabel okButtonLabel;
    
    [SerializeField] private UI2DSprite sprite;
    [SerializeField] private GameObject friendItem;
    [SerializeField] private UIScrollView scroll;

    private int counter;
    
    private void Awake()
    {
        SetLocales();
        // Labels and the icon are set once in Awake, not on each opening.
        SetSprite();
    }

    private void SetLocales()
    {
        autoSendLabel.text = Lang.localeDictionary["flash:1505288769610"];
        titleLabel.text = Lang.localeDictionary["flash:1505288813770"];
        messegeLabel.text = Lang.localeDictionary["flash:1504787615391"];
        secondTitle.text = Lang.localeDictionary["flash:1505209632359"];
        okButtonLabel.text = Lang.localeDictionary["flash:1382952380298"];
    }

    private void SetSprite()
    {
        sprite.sprite2D = SpriteManager.instance.GetSprite(312);
    }

    public void Initialization(int countOfAdded)
    {
        // Reset before the coroutine starts, so a reopened window counts up from zero again.
        counter = 0;
        counterLabel.text = "0";
        StartCoroutine(EffectCoro(countOfAdded));
        GenerateFriendsItemsInScroll();
    }

    private void GenerateFriendsItemsInScroll()
    {
        foreach (var kvp in FriendsManager.instance.inGameFacebookFriends)
        {
            // One item per friend entry, given its key and value.
            var itemPrefab = NGUITools.AddChild(grid, friendItem);
            itemPrefab.GetComponent<FriendsBonusItem>().Initialize(kvp.Key, kvp.Value);
        }
    }

    private IEnumerator EffectCoro(int addedCount)
    {
        // Steps up by one every 0.2 seconds until it reaches the target, so a count of 5 takes one
        // second.
        while (counter != addedCount)
        {
            yield return new WaitForSeconds(0.2f);
            counter++;
            counterLabel.text = counter.ToString();
        }
    }
    
    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id);
        
        Initialization((int)contentParams["count"]);
        iTween.ScaleFrom(gameObject,iTween.Hash("scale",Vector3.zero,"time",.5f));
    }
    
    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        // Restores full scale if the window closes during the half-second scale-in.
        if (transform.localScale.x < 1f)
        {
            transform.localScale = Vector3.one;
        }
    }
}
