/*
 * Serializable dictionary that maps integer order IDs to their OrderData records.
 */
using System;

namespace GameDataModel{
[Serializable]
public class OrdersDataCollection : SerializableDictionary<int, OrderData>
{

}
}
