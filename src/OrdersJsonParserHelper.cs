/*
 * Reads one order entry's levels array into OrdersLevels objects, each holding the order number
 * and one OrderParameters per material.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Globalization;

public class OrdersJsonParserHelper : JsonParserHelper {

	public OrdersJsonParserHelper (JsonData dataToSearch) {
		this.dataToSearch = dataToSearch;
	}

	public List<OrdersLevels> GetOrdersLevels() {
		List<OrdersLevels> ordersLevels = new List<OrdersLevels> ();
		// A missing levels key gives an empty list.
		if (dataToSearch.Keys.Contains ("levels")) {
			for (int i = 0; i < dataToSearch["levels"].Count; i++) {
				ordersLevels.Add (GetLevel(dataToSearch["levels"][i]));
			}
		}
		return ordersLevels;
	}

	OrdersLevels GetLevel (JsonData jsonData) {
		OrdersLevels levelOrder = new OrdersLevels ();

		if (jsonData.Keys.Contains ("order")) {
			levelOrder.level = int.Parse (jsonData ["order"].ToString ());
		}
		if (jsonData.Keys.Contains ("items")) {
			if (jsonData ["items"].Keys.Contains ("material")) {
			}
			OrderParameters ordersParameters = new OrderParameters ();
			// The items object holds parallel arrays read at the same index i. The loop is bounded
			// by the material array, so every other array needs at least as many elements.
			for (int i = 0; i < jsonData ["items"]["material"].Count; i++) {
				ordersParameters.materialSid						= int.Parse (jsonData ["items"]["material"][i].ToString ());
				ordersParameters.countFrom							= int.Parse (jsonData ["items"]["count"][i]["from"].ToString ());
				ordersParameters.countTo							= int.Parse (jsonData ["items"]["count"][i]["to"].ToString ());
				ordersParameters.materialEnergy						= int.Parse (jsonData ["items"]["mEnergy"][i].ToString ());
				// Commas become dots and parsing uses the invariant culture, so both "1,5" and
				// "1.5" give 1.5.
				ordersParameters.expCoof								= float.Parse (jsonData ["items"]["coefExp"][i].ToString ().Replace(",", "."), CultureInfo.InvariantCulture);
				ordersParameters.coinsCoof							= float.Parse (jsonData ["items"]["coefCent"][i].ToString ().Replace(",", "."), CultureInfo.InvariantCulture);
				ordersParameters.description						= jsonData ["items"]["description"][i].ToString ();
				ordersParameters.tier								= int.Parse (jsonData ["items"]["difficult"][i].ToString ());
				levelOrder.ordersParameters.Add (ordersParameters);
				// A fresh object after each Add keeps the list entries from sharing one instance.
				ordersParameters									= new OrderParameters ();
			}
		}
		return levelOrder;
	}
}
