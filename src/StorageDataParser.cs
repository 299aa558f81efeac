/*
 * Converts the "storage" JSON section into an array of StorageData, one per enabled entry, sorted
 * by sID. Each field is read in its own try block with a fallback, so a missing or malformed field
 * affects only that field. GetSearchParameters supplies the search rules from the entry's "search"
 * object.
 */
using GameDataModel;
using LitJson;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Storage data parser.
/// </summary>
public class StorageDataParser
{
	private JsonData storageJsonData;

	/// <summary>
	/// Initializes a new instance of the <see cref="StorageDataParser"/> class.
	/// </summary>
	/// <param name="jsonData">Json data.</param>
	public StorageDataParser (JsonData jsonData)
	{
		storageJsonData = jsonData;
	}

	/// <summary>
	/// Gets the common storage data.
	/// </summary>
	/// <returns>The common storage data.</returns>
	public StorageData[] GetCommonStorageData ()
	{
		// Grows by one slot per kept entry, so a section with no enabled entries gives an empty
		// array.
		StorageData[] commonData = new StorageData[0];
	
        foreach (string currentKey in storageJsonData.Keys) {
			JsonData currentData = storageJsonData [currentKey];
			bool isCommon = (currentData ["enabled"].ToString () == ("1"));
			if (!isCommon) {
				continue;
			}
			StorageData currentStorageData = new StorageData ();
			try {
				currentStorageData.sID = int.Parse (currentKey);
			} catch {
				// A non-numeric key becomes sID 0, so several such entries end up sharing that ID.
				currentStorageData.sID = 0;
			}
			try {
				currentStorageData.Description = currentData ["description"].ToString ();
			} catch {
				currentStorageData.Description = "Something";
			}
			try {
				currentStorageData.Title = currentData ["title"].ToString ();
			} catch {
				currentStorageData.Title = "Something";
			}
			try {
				// The type is lowercased, so "Techno" is stored as "techno".
				currentStorageData.Type = currentData ["type"].ToString ().ToLower ();
			} catch {
				currentStorageData.Type = string.Empty;
			}
			try {
				currentStorageData.Preview = currentData ["preview"].ToString ();
			} catch {
				currentStorageData.Preview = string.Empty;
			}
			try {
				currentStorageData.Order = int.Parse (currentData ["order"].ToString ());
			} catch {
				currentStorageData.Order = 1000;
			}
			try {
				currentStorageData.Visible = (currentData ["visible"].ToString () == "1" ? true : false);
			} catch {
				currentStorageData.Visible = false;
			}
			try {
				currentStorageData.Level = int.Parse (currentData ["level"].ToString ());
			} catch {
				currentStorageData.Level = -1;
			}
			try {
				currentStorageData.SearchParameters = GetSearchParameters (currentData);
			} catch {
				currentStorageData.SearchParameters = new List<SearchParameter> ();
			}
			try {
				currentStorageData.SpeedUp = int.Parse (currentData ["boost"].ToString ());
			} catch {
				currentStorageData.SpeedUp = 1;
			}
			Array.Resize (ref commonData, commonData.Length + 1);
			commonData [commonData.Length - 1] = currentStorageData;
		}
		// OrderBy is stable, so entries with equal sID keep their JSON order.
		return commonData.OrderBy (i => i.sID).ToArray ();
	}


	// Gets from json stirage "search" data 
	#region Gets from json stirage "search" data
	public List<SearchParameter> GetSearchParameters (JsonData currentData)
	{
		List<SearchParameter> searchParams = new List<SearchParameter> ();
		SearchParameter searchParam = new SearchParameter ();
		if (currentData.Keys.Contains ("search")) {
			// "find", "obj" and "text" are parallel arrays read at the same index, and "find" sets
			// the count. A shorter "obj" or "text" ends in an exception, and the caller then
			// replaces the whole list with an empty one.
			for (int paramCounter = 0; paramCounter < currentData["search"]["find"].Count; paramCounter++) {
				searchParam.condition = int.Parse (currentData ["search"] ["find"] [paramCounter].ToString ());
				searchParam.target = int.Parse (currentData ["search"] ["obj"] [paramCounter].ToString ());
				searchParam.additional = currentData ["search"] ["text"] [paramCounter].ToString ();
				searchParams.Add (searchParam);
				// A fresh object is created per rule, so list entries never share an instance. For
				// example, find [2, 6], obj [34, 10] and text ["a", ""] give two rules: (2, 34,
				// "a") and (6, 10, "").
				searchParam = new SearchParameter ();
			}
		} 
		searchParam = null;
		return searchParams;
	}
	#endregion

}
