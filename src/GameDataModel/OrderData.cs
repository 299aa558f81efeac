/*
 * Serializable order record: an ID paired with its list of per-level order parameters.
 */
using GameDataModel;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameDataModel{
[Serializable]
public class OrderData
{
    public int ID;
    public List<OrdersLevels> OrdersLevels;

}
}
