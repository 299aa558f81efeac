/*
 * Serializable data for one order: its display state, slot number, required materials and rewards,
 * with two helpers that turn them into int-to-int dictionaries.
 */
using System;
using System.Collections.Generic;
using GameDataModel;

[Serializable]
public class OrderItemVO
{
	public bool isOpen;

	/// <summary>
	/// state holds one of these five codes, and OrderItem.updateItemToState picks the card layout
	/// from it.
	/// </summary>
	public const int Reload = 0;
	public const int Ready = 1;
	public const int InProgress = 2;
	public const int Closed = 3;
	public const int WaitingInitialization = 4;

	public int state;

	public int order;

	public string description = string.Empty;

	public List<OrderRequireVO> requireList = new List<OrderRequireVO>();

	public int coinsReward;

	public int expReward;

	public int reloadTime;
	public int reloadCompleteTime;

	public int characterID;

	/// <summary>
	/// Dictionary.Add throws ArgumentException if two requirements share a sid, so requireList must
	/// hold each material once.
	/// </summary>
	public Dictionary<int, int> getRequireList()
	{
		var retVal = new Dictionary<int, int>();
		foreach (var item in requireList)
		{
			retVal.Add(item.sid, item.count);
		}

		return retVal;
	}

	public Dictionary<int, int> getReward()
	{
		// Coins go under key 2 and experience under key 1.
		return new Dictionary<int, int> { {2, coinsReward}, {1, expReward}};
	}
}
