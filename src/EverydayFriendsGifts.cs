/*
 * Adds a daily stack of one stock item sized by the player's in-game friend count, then queues a
 * window showing that amount 1.5 seconds later. The count is stored in a field so the delayed
 * coroutine reports the same number that was added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EverydayFriendsGifts : MonoBehaviour
{
    private static EverydayFriendsGifts _instance;
    public static EverydayFriendsGifts instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<EverydayFriendsGifts>();
            }
            return _instance;
        }
    }

    private int allFlaskCount;
    private const int MERRY_BONUS_COUNT = 5;
    public void AddFriendsFlaskToStock()
    {
        // Friends minus one plus five; 3 friends give 7, and no friends give 4.
        allFlaskCount = FriendsManager.instance.inGameFacebookFriends.Count - 1 + MERRY_BONUS_COUNT;
        Stock.instance.Add(312, allFlaskCount);
        StartCoroutine(InvokedOpenWindow());
    }

    private IEnumerator InvokedOpenWindow()
    {
        yield return new WaitForSeconds(1.5f);
        Hashtable table = new Hashtable();
        table.Add("count", allFlaskCount);
        WindowManager.instance.AddWindowToQueue(WindowUtility.friendsBonusWindow, WindowPriority.Low, table);
    }
}
