/*
 * Hands store queries and purchase requests to native functions as JSON. Each item is turned into
 * a dictionary by its ToDict and serialized with JsonFx before the extern call.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using JsonFx;

public sealed class AppstoreBinding
{
    /////////////////////////////////////////////////////
    // Bindings to call

    [DllImport("__Internal")]
    extern static private bool _canMakePurchase();

    [DllImport("__Internal")]
    extern static private bool _productListLoaded();
        
    [DllImport("__Internal")]
    extern static private void _loadProductList(string itemListJson);

    [DllImport("__Internal")]
    extern static private void _buyProduct(string appstoreItemJson);

    ////////////////////////////////////////////////////////////////
    // public methods invoked from static calls
    ////////////////////////////////////////////////////////////////
    
    public static bool CanMakePurchase()
    {
        return _canMakePurchase();
    }
	
	public static bool ProductListLoaded()
	{
		return _productListLoaded();
	}
	
	public static void LoadProductList(List<AppstoreItem> itemList)
	{
		Debug.Log("Serializing item list");
		// Builds the JSON array by hand from separately serialized items. An empty list gives
		// "[]".
		string itemListString = "[";
		for (int index=0; index<itemList.Count; index++)
		{
			string serializedItem = JsonFx.Json.JsonWriter.Serialize(itemList[index].ToDict());
			itemListString += serializedItem;
			// A comma goes only between items, so three items get two commas and the array has no
			// trailing comma.
			if (index < itemList.Count-1)
			{
				itemListString += ",";
			}
		}
		
		
		itemListString += "]";
		Debug.Log("Serialized item string: "+ itemListString);
		_loadProductList(itemListString);
	}
	
	public static void BuyProduct(AppstoreItem appstoreItem)
	{
		string appstoreItemJson = JsonFx.Json.JsonWriter.Serialize(appstoreItem.ToDict());
		_buyProduct(appstoreItemJson);
	}
}
