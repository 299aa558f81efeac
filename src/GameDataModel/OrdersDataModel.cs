/*
 * ScriptableObject that holds order data keyed by ID in a serialized field, with no parsing step
 * of its own; UpdateObject does nothing.
 */
using UnityEngine;

namespace GameDataModel{
    public class OrdersDataModel : ScriptableObject, IUpdatebleScriptableObject
{
    [SerializeField]
    private OrdersDataCollection _ordersData;

    public int GetCount()
    {
        return _ordersData.Count;
    }
    public OrderData GetOrder(int orderID)
    {
        if (_ordersData == null)
        {
            Debug.LogError("Error");
        }

        return _ordersData[orderID];
    }

    /// <summary>
    /// Tests the argument against the keys of the order collection.
    /// </summary>
    public bool Contains(int materialID)
    {
        if (_ordersData.ContainsKey(materialID))
        {
            return true;
        }

        return false;
    }

    public void UpdateObject()
    {
    }
}
}
