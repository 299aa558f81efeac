/*
 * Serializable list of order parameters for one level; the list starts empty.
 */
using GameDataModel;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OrdersLevels
{
    public int level;
    public List<OrderParameters> ordersParameters = new List<OrderParameters>();
}
