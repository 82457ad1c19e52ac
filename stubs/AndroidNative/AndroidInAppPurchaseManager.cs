// Stand-in for the Android plug-in's in-app billing: a local store answering on a later frame.
// Purchases answer unpaid; only a test's call to PayNextPurchaseForTest makes the next one paid.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

public class GooglePurchaseTemplate
{
	public string SKU;
	public string originalJson;
}

public class AndroidInventory
{
	public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
}

public class BillingResult
{
	public bool isSuccess;
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;
}

public class AndroidInAppPurchaseManager : MonoBehaviour
{
	public AndroidInventory inventory = new AndroidInventory();
	// Paid purchases not yet consumed.
	List<GooglePurchaseTemplate> owned = new List<GooglePurchaseTemplate>();
	Dictionary<string, DataEventHandlerFunction> listeners = new Dictionary<string, DataEventHandlerFunction>();
	bool payNext;

	public void addEventListener(string name, DataEventHandlerFunction f)
	{
		DataEventHandlerFunction d;
		listeners.TryGetValue(name, out d);
		listeners[name] = d + f;
	}

	public void removeEventListener(string name, DataEventHandlerFunction f)
	{
		DataEventHandlerFunction d;
		if (listeners.TryGetValue(name, out d))
			listeners[name] = d - f;
	}

	public void loadStore()
	{
		// This stub reports setup as successful on the next frame and connects to nothing. The
		// plug-in's loadStore connects to Google Play billing, and that connection can fail.
		Answer("on_billing_setup_finished", 0, "Setup successful", null);
	}

	public void retrieveProducDetails()
	{
		inventory.purchases = new List<GooglePurchaseTemplate>(owned);
		Answer("on_retrieve_produc_finished", 0, "Inventory refresh done", null);
	}

	public void purchase(string sku)
	{
		var p = new GooglePurchaseTemplate { SKU = sku, originalJson = "{\"productId\":\"" + sku + "\"}" };
		if (!payNext)
		{
			Answer("on_product_purchased", 1, "Purchase not paid", p);
			return;
		}
		payNext = false;
		owned.Add(p);
		Answer("on_product_purchased", 0, "Purchase successful", p);
	}

	public void consume(string sku)
	{
		var p = owned.Find(x => x.SKU == sku);
		if (p == null)
		{
			Answer("on_product_consumed", 8, "Item not owned", new GooglePurchaseTemplate { SKU = sku, originalJson = "" });
			return;
		}
		owned.Remove(p);
		Answer("on_product_consumed", 0, "Consume successful", p);
	}

	// For tests only: the store answers the next purchase as paid.
	public void PayNextPurchaseForTest()
	{
		payNext = true;
	}

	void Answer(string name, int response, string message, GooglePurchaseTemplate p)
	{
		var r = new BillingResult { isSuccess = response == 0, response = response, message = message, purchase = p };
		StartCoroutine(Later(new CEvent(name, r)));
	}

	IEnumerator Later(CEvent e)
	{
		yield return null;
		DataEventHandlerFunction d;
		if (listeners.TryGetValue(e.name, out d) && d != null)
			d(e);
	}
}
