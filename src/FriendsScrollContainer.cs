/*
 * Holds the friend item slots that the presenter fills in index order.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class FriendsScrollContainer : MonoBehaviour
{
	public FriendScrollItem[] FriendsItems;
}
