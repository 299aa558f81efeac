/*
 * Reports its takeSid and handles hand, harvest, feed and plant actions by sid.
 */
using UnityEngine;

interface IHandCaller
{
     int takeSid
    {
        get;
    }

    void TakeHand(int inSid);
    void OnHarvest(int inSid);
    void OnFeed(int inSid);
    void OnPlant(int inSid);
}
