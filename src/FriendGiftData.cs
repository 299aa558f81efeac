/*
 * Tracks one friend's free-gift count, refresh time and a cooldown timestamp for each action, so
 * that each action can be repeated only after its stored time has passed. AddAction stamps or
 * re-stamps an action with tomorrow's time from UnixTime, and CheckAction reports whether the
 * action is available again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel.Design;

public class FriendGiftData
{
    public enum friendActions
    {
        CASTLE,
        FAIR,
        NULL
    }

    public string friendId;
    public string friendName;
    public int freeGifts;
    public int refreshTime;
    public Dictionary<friendActions,int> actionDic;

    public FriendGiftData(string friendId, string friendName, int freeGifts, int refreshTime, Dictionary<friendActions,int> _actionDic)
    {
        this.friendId = friendId;
        this.friendName = friendName;
        this.freeGifts = freeGifts;
        this.refreshTime = refreshTime;
        this.actionDic = _actionDic;
    }

    /// <summary>
    /// Enum.Parse is case-sensitive here and throws for names that are not in the enum; for
    /// example, "FAIR" gives friendActions.FAIR. The loader uses it to turn saved keys back into
    /// enum values.
    /// </summary>
    public static friendActions getEnumAction(string id)
    {
        return (friendActions)System.Enum.Parse(typeof(friendActions), id);
    }

    public void AddAction(friendActions action)
    {
        if (!actionDic.ContainsKey(action))
        {
            actionDic.Add(action, UnixTime.instance.GetTommorowTime());
        }
        else
        {
            RefreshAction(action);
        }

    }

    /// <summary>
    /// An action that was never recorded counts as available. A recorded action becomes available
    /// only once its timestamp is strictly earlier than now.
    /// </summary>
    public bool CheckAction(friendActions action)
    {
        if (actionDic.ContainsKey(action))
        {
            if (actionDic[action] < UnixTime.instance.GetNowTime())
            {
                return true;
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    private void RefreshAction(friendActions action)
    {
        if (actionDic.ContainsKey(action))
        {
            actionDic[action] = UnixTime.instance.GetTommorowTime();
        }

    }



}
