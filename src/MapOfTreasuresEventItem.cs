/*
 * Represents one choosable route on a treasure map. Its button calls back with the route and
 * treasure, and a countdown driven by Timer.OnTick ends the game event when it reaches zero.
 * Active adds or removes the click delegate, Light sets the button's default color, and Delete
 * hides the item.
 */
using System;
using System.Linq;
using UnityEngine;

public class MapOfTreasuresEventItem : MonoBehaviour
{
    [SerializeField]
    private UIButton button;
    [SerializeField]
    private UILabel timeLabel;
    [SerializeField]
    private UISprite markSprite;

    [HideInInspector]
    public int travelTime;

    private int route;
    private int treasure;
    private int time;

    private Action<int, int> callBack;

    public void Initialization(int route, int treasure, int travelTime, Action<int, int> callBack)
    {
        this.route = route;
        this.treasure = treasure;
        this.travelTime = travelTime;
        this.callBack = callBack;

        Active(true);
    }

    private void CallBack()
    {
        callBack(route, treasure);
        Debug.Log("TIME: " + time);
    }

    public void Active(bool isActive)
    {
        if(!isActive)
        {
            // Removes the first delegate in onClick, while each Active(true) adds one more, so
            // calls must pair up to leave none registered.
            button.onClick.Remove(button.onClick.FirstOrDefault());
        }
        else
        {
            button.onClick.Add(new EventDelegate(CallBack));
        }
    }

    public void Light(bool isLight)
    {
        button.defaultColor = isLight ? Color.white : Color.gray;
    }

    public void Delete()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public void StartTimer(int _time)
    {
        time = _time;
        timeLabel.text = TimeConverter.timeToString(time);
        NGUITools.SetActive(timeLabel.gameObject, true);

        // Unsubscribing before subscribing keeps a repeated StartTimer from running the handler
        // twice per tick.
        Timer.OnTick -= Timer_OnTick;
        Timer.OnTick += Timer_OnTick;
    }

    private void Timer_OnTick()
    {
        time--;
        timeLabel.text = TimeConverter.timeToString(time);

        // At zero or below, the label hides, the mark shows, the handler unsubscribes and the game
        // event ends; StartTimer(2) ends it on the second tick.
        if(time <= 0)
        {
            NGUITools.SetActive(timeLabel.gameObject, false);
            NGUITools.SetActive(markSprite.gameObject, true);

            Timer.OnTick -= Timer_OnTick;
            GameEventManager.instance.EndGameEvent();
        }
    }
}
