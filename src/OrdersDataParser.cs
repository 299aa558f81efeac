/*
 * Builds the orders collection from a JSON object keyed by numeric order id. Only enabled entries
 * of type Trades are kept, and each one's levels are read through OrdersJsonParserHelper.
 */
using UnityEngine;
using LitJson;

public class OrdersDataParser {

	LitJson.JsonData ordersJsonData;

	public OrdersDataParser (JsonData jsonData) {
		ordersJsonData = jsonData;
	}

	public GameDataModel.OrdersDataCollection GetOrdersData() {
		GameDataModel.OrdersDataCollection ordersData = new GameDataModel.OrdersDataCollection();
		OrdersJsonParserHelper helper = new OrdersJsonParserHelper (ordersJsonData);
		if (!helper.isDataValid (ordersJsonData)) {
			return null;
		}

		foreach (string ordersKey in ordersJsonData.Keys) {
			JsonData orderJsonData = ordersJsonData [ordersKey];
			// A new helper is created for each entry because the helper reads from the JSON it was
			// constructed with.
			helper = new OrdersJsonParserHelper (orderJsonData);

			bool isOrdersType = (orderJsonData ["type"].ToString () == "Trades");
			if (orderJsonData ["enabled"].ToString () == "0" || !isOrdersType) {
				continue;
			}

			GameDataModel.OrderData orderData = new GameDataModel.OrderData ();

			orderData.ID = int.Parse (ordersKey);
			orderData.OrdersLevels = helper.GetOrdersLevels ();

			ordersData.Add (int.Parse (ordersKey), orderData);
		}
		return ordersData;
	}
}
