/*
 * Generates random orders for the order data selected by Sid and keeps the current orders in
 * OrderItemsVOs. generateOrder filters level entries by user level, and getItemFromList picks a
 * character and description. GetRequireList then chooses materials through getOrdersReq, weighting
 * the pool by the diapasons row for the user's progress tier, and sums the rewards. reinitItem
 * replaces one slot with a fresh order and raises OnModelChange. recursionCounter is static and
 * shared across instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataModel;
using UnityEngine;
using Enumerable = System.Linq.Enumerable;
using Random = UnityEngine.Random;

[Serializable]
public class OrdersModel
{
	[NonSerialized]
	public readonly Dictionary<int, OrderTierDiapasons> diapasons = new Dictionary<int, OrderTierDiapasons>
	{
		{1,new OrderTierDiapasons(100, 0, 0, 0)},
		{2,new OrderTierDiapasons(70, 30, 0, 0)},
		{3,new OrderTierDiapasons(50, 30, 20, 0)},
		{4,new OrderTierDiapasons(40, 30, 20, 10)},
	};
	
	[NonSerialized]
	public const int MAX_ITEMS = 9;

	[NonSerialized]
	public const int EASY = 0;

	[NonSerialized]
	public const int MEDIUM = 25;

	[NonSerialized]
	public const int HARD = 65;

	[NonSerialized]
	public const int VERY_HARD = 95;

	[NonSerialized]
	public int currentMaxItems;

	public int Sid;

	public List<OrderItemVO> OrderItemsVOs = new List<OrderItemVO>();

	public delegate void modeChangeDelegate();

	public static event modeChangeDelegate OnModelChange;

	public void CallChangeEvent()
	{
		if (OnModelChange != null)
		{
			OnModelChange();
		}
	}
	
    public OrderItemVO generateOrder()
    {
	    OrderItemVO attempt;
	    
	    OrderData data = GameData.GetModel<OrdersDataModel>().GetOrder(Sid);
	    
	    List<OrdersLevels> levelsList = new List<OrdersLevels>();
		// Only level entries unlocked at the user's current level feed the random selection.
		foreach (OrdersLevels item in data.OrdersLevels)
		{
			if (item.level <= User.instance.userLevel)
			{
				levelsList.Add(item);
			}
		}
		
		attempt = getItemFromList(levelsList);
		
		// The order is Ready when stock already covers every requirement and InProgress otherwise,
		// so only orders that can be completed now get the checkmark.
		if (Stock.instance.CheckMaterial(attempt.getRequireList()))
		{
			attempt.state = OrderItemVO.Ready;
		}
		else
		{
			attempt.state = OrderItemVO.InProgress;
		}
		
	    return attempt;
    }
    

    /// <summary>
    /// Static, so the retry count is shared by every OrdersModel; getItemFromList resets it before
    /// each new order.
    /// </summary>
    static int recursionCounter = 0;
    
    private OrderItemVO getItemFromList(List<OrdersLevels> listsToCheck)
    {
	    OrderItemVO retItem = new OrderItemVO();
	    
	    retItem.state = OrderItemVO.InProgress;
	    
	    // The int overload of Random.Range excludes its maximum, so characterID is 1 to 5 and the
	    // switch covers every value.
	    retItem.characterID = Random.Range(1,6);
	    
	    switch (retItem.characterID)
	    {
		    case 1: retItem.description = Lang.localeDictionary["personages:1:message"]; break;
		    case 2: retItem.description = Lang.localeDictionary["personages:2:message"]; break;
		    case 3: retItem.description = Lang.localeDictionary["personages:3:message"]; break;
		    case 4: retItem.description = Lang.localeDictionary["personages:4:message"]; break;
		    case 5: retItem.description = Lang.localeDictionary["personages:5:message"]; break;
	    }

	    // With equal bounds Random.Range returns that bound, so reloadTime is always 300.
	    retItem.reloadTime = Random.Range(300, 300);

	    recursionCounter = 0;

	    retItem.requireList = GetRequireList(listsToCheck, ref retItem.coinsReward, ref retItem.expReward);
	    
	    return retItem;
    }
    
    private List<OrderRequireVO> GetRequireList(
	    List<OrdersLevels> ordersLevels,
	    ref int coins,
	    ref int exp)
    {
        var retList = new List<OrderRequireVO>();
        // The int overload excludes 3, so an order needs one or two materials, and only one up to
        // user level 8.
        int reqItemsNum = Random.Range(1, 3);
        if (User.instance.userLevel <= 8)
        {
	        reqItemsNum = 1;
        }

        var ordersLevelsCopy = ordersLevels.ToList();
        downgradeLevelsTiers(ordersLevelsCopy);

        //userTier
        int userTier = getUserTier();
        //users max allowed order tier
        int maxTier = orderMaxTier(userTier);

		OrderTierDiapasons diapason;
		// getUserTier returns 0 for negative progress; that key has no row and falls back to row
		// 1.
		if (diapasons.ContainsKey(userTier))
		{
			diapason = diapasons[userTier];
		}
		else
		{
			diapason = diapasons[1];
		}
        var reqOrders = getOrdersReq(ordersLevelsCopy, reqItemsNum, maxTier, diapason);

        // An existing order clashes when the number of its requirements found among the new picks
        // equals the number of picks. Picks A and B clash with an order needing A and B (2 of 2),
        // and a single pick A clashes with any order needing A. A clash retries from the original
        // ordersLevels; after 1000 retries the last picks are kept.
        int matchItemsCount = 0;
        foreach (var item in OrderItemsVOs)
        {
	        matchItemsCount = 0;
	        foreach (var reqItem in item.requireList)
	        {
		        if (Enumerable.ToList(Enumerable.Where(
			        Enumerable.Select(reqOrders, x => x),
			        x => x.materialSid == reqItem.sid)).Count > 0)
		        {
			        matchItemsCount++;
		        }
	        }
	        if (matchItemsCount == reqOrders.Count())
	        {
		        recursionCounter++;
		        if (recursionCounter < 1000)
		        {
			        return GetRequireList(ordersLevels, ref coins, ref exp);
		        }
	        }
		}

        // coins and exp write straight into the order's reward fields and are summed over all
        // picks, so they start from zero.
        coins = 0;
        exp = 0;
        int randItemRequired;
		List<int> rndList = new List<int>();
        foreach (var item in reqOrders)
        {
	        rndList.Clear();
	        // rndList holds every count from countFrom to countTo inclusive and is shuffled before
	        // one is drawn.
	        for (int i = item.countFrom; i <= item.countTo; i++)
	        {
		        rndList.Add(i);
	        }
	        
	        System.Random rnd = new System.Random();
	        rndList = rndList.OrderBy(x => rnd.Next()).ToList();

	        // The upper bound Count - 1 is excluded, so the last shuffled count is never drawn
	        // unless only one exists, where Range(0, 0) returns 0. With countFrom 2 and countTo 4,
	        // two of the three shuffled values can be drawn.
	        randItemRequired = rndList[Random.Range(0, rndList.Count - 1)];

	        //coins amount calculation
	        coins += (int)(item.materialEnergy / item.tier * item.coinsCoof * randItemRequired);
	        //exp amount calculation
	        exp += (int)(item.materialEnergy / item.tier * item.expCoof * randItemRequired);
	        // Each reward is materialEnergy divided by tier, times the coefficient and the drawn
	        // count, truncated to int: energy 10, tier 2, coinsCoof 1.5 and count 4 give 30 coins.
	        retList.Add(new OrderRequireVO(item.materialSid, randItemRequired));
        }

        return retList;
    }
    
    private List<OrderParameters> getOrdersReq(
	    List<OrdersLevels> ordersLevelsCopy, 
	    int reqItemsNum, 
	    int maxTier,
	    OrderTierDiapasons diapason)
    {
        OrderParameters generatedItem;
        var retList = new List<OrderParameters>();
        var formedList = new List<OrderParameters>();
        var easyOrders = new List<OrderParameters>();
        var mediumOrders = new List<OrderParameters>();
        var hardOrders = new List<OrderParameters>();
        var veryHardOrders = new List<OrderParameters>();
        
        // Each level's parameters are bucketed by tier; entries with a tier outside 1 to 4 are
        // dropped.
        foreach (var levels in ordersLevelsCopy)
        {
	        easyOrders.AddRange(levels.ordersParameters.Where(x => x.tier == 1));
	        mediumOrders.AddRange(levels.ordersParameters.Where(x => x.tier == 2));
	        hardOrders.AddRange(levels.ordersParameters.Where(x => x.tier == 3));
	        veryHardOrders.AddRange(levels.ordersParameters.Where(x => x.tier == 4));
        }

        formedList = formListToRandomSelect(diapason, easyOrders, 
	        mediumOrders, hardOrders, veryHardOrders);

        // Each pick leaves the pool, and a pick whose material is already chosen is discarded and
        // the step repeated, so the result holds distinct materials. The bound Count - 1 excludes
        // the last pool entry unless only one remains.
        for (int i = 0; i < reqItemsNum; i++){
            generatedItem = formedList[Random.Range(0, formedList.Count - 1)];
            
            OrderParameters matchItem = retList.FirstOrDefault(item => 
	            item.materialSid == generatedItem.materialSid);
            if (matchItem != null)
            {
	            formedList.Remove(generatedItem);
                i--;
            }
            else
            {
                retList.Add(generatedItem);
                formedList.Remove(generatedItem);
            }
        }

        return retList;
    }

    private List<OrderParameters> formListToRandomSelect(OrderTierDiapasons diapason, List<OrderParameters> easyOrders, 
	    List<OrderParameters> mediumOrders,
	    List<OrderParameters> hardOrders,
	    List<OrderParameters> veryHardOrders)
    {
	    List<OrderParameters> retList = new List<OrderParameters>();
	    
	    retList.AddRange(getXFromList(easyOrders, diapason.easy));
	    retList.AddRange(getXFromList(mediumOrders, diapason.medium));
	    retList.AddRange(getXFromList(hardOrders, diapason.hard));
	    retList.AddRange(getXFromList(veryHardOrders, diapason.veryHard));
	    
	    return retList;
    }
    
    private IEnumerable<OrderParameters> getXFromList(List<OrderParameters> orders, int count)
    {
	    List<OrderParameters> newOrders = new List<OrderParameters>();
	    
	    System.Random rnd = new System.Random();
	    orders = orders.OrderBy(x => rnd.Next()).ToList();
	    
	    // The shuffled list is repeated in order until count entries are taken, so a short pool is
	    // duplicated: 3 entries and count 70 give the first entry 24 times and the others 23. An
	    // empty list or a count of 0 yields nothing.
	    while (newOrders.Count < count && orders.Count > 0)
	    {
		    foreach (var item in orders)
		    {
			    if (newOrders.Count >= count)
			    {
				    break;
			    }
			    newOrders.Add(item);
		    }
	    }

	    return newOrders;
    }
    
    //get order tier, which tier need for player's level
    private int getUserTier()
    {
	    int userTier;

	    // Progress through the current level as a percentage: prevNeedExp 100, needExp 300 and
	    // currentExp 250 give 150 / 200 = 75 percent. A zero span is replaced by 1 to avoid
	    // dividing by zero.
	    var levelDiff = User.instance.needExp - User.instance.prevNeedExp;
	    var userLvlDiff = User.instance.currentExp - User.instance.prevNeedExp;

	    if (levelDiff == 0)
	    {
		    levelDiff = 1;
	    }

	    var percentage = (float)userLvlDiff / levelDiff * 100f;
	    
	    userTier = 0;

	    // Thresholds are checked in rising order, so the last one passed wins; 75 percent gives
	    // tier 3, and a negative percentage leaves tier 0.
	    if (percentage >= 0)
	    {
		    userTier = 1;
	    }

	    if (percentage >= 25)
	    {
		    userTier = 2;
	    }

	    if (percentage >= 65)
	    {
		    userTier = 3;
	    }

	    if (percentage >= 95)
	    {
		    userTier = 4;
	    }
	    
	    return userTier;
    }

    private void downgradeLevelsTiers(List<OrdersLevels> ordersLevelsCopy)
    {
    }
    
     //method which downgrade or not
    private void downgradeOrdersTiersLevel(List<OrderParameters> ordersParameters, int levelDiff)
    {
	    // Tiers drop by levelDiff, by 3 when levelDiff exceeds 4, and never below 1: tier 4
	    // becomes 2 with levelDiff 2 and 1 with levelDiff 6. The OrderParameters objects are
	    // changed in place.
	    if (levelDiff > 4)
	    {
		    foreach (var item in ordersParameters)
		    {
			    item.tier -= 3;
			    if (item.tier < 1)
			    {
				    item.tier = 1;
			    }
		    }
	    }
	    else
	    {
		    foreach (var item in ordersParameters)
		    {
			    item.tier -= levelDiff;
			    if (item.tier < 1)
			    {
				    item.tier = 1;
			    }
		    }
	    }
    }

    public void reinitItem( OrderItem item )
    {
    	// The last order with a matching slot number wins; a card whose order is not in
    	// OrderItemsVOs throws before anything changes.
    	int idx = -1;
    	var newOrderOrder = item.OrderVO.order;
    	for (int i = 0; i < OrderItemsVOs.Count; i++)
    	{
    		if( OrderItemsVOs[i].order == newOrderOrder )
    			idx = i;
    	}
    	
    	if(idx==-1)
    		throw new Exception("Trying to reinit order that doesn't exist");
    	
    	// The replacement keeps the old slot number and is marked open before it is stored at the
    	// same index, then OnModelChange listeners are notified.
    	item.OrderVO = generateOrder();
    	item.OrderVO.isOpen = true;
    	item.OrderVO.order = newOrderOrder;
    	OrderItemsVOs[idx] = item.OrderVO;
    	CallChangeEvent();
    }
    
    /// <summary>
    /// Maps user tiers 1, 2, 3 and 4 to maximum order tiers 2, 3, 4 and 4; any other value gives 1.
    /// </summary>
    private int orderMaxTier(int userTier)
    {
	    int orderMaxTier;
	    switch (userTier)
	    {
		    case 1 : orderMaxTier = 2; break;
		    case 2 : orderMaxTier = 3; break;
		    case 3 : orderMaxTier = 4; break;
		    case 4 : orderMaxTier = 4; break;
		    default: orderMaxTier = 1; break;
	    }

	    return orderMaxTier;
    }
}

/// <summary>
/// One diapasons row: how many entries each of the four tier pools contributes.
/// </summary>
public class OrderTierDiapasons
{
	public int easy;
	public int medium;
	public int hard;
	public int veryHard;

	public OrderTierDiapasons(int easy= 0, int medium = 0, int hard = 0, int veryHard = 0)
	{
		this.easy = easy;
		this.medium = medium;
		this.hard = hard;
		this.veryHard = veryHard;
	}
}
