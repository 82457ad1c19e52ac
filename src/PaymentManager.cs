/*
 * Runs Android in-app purchases of gem packs through one instance whose event handlers are static.
 * Start subscribes to the purchase, consume and billing-setup events and opens the store. After
 * setup succeeds, product details are fetched, and any leftover purchases are consumed one by one
 * before IsReady lets buyItem start new purchases. A successful purchase is consumed at once. The
 * consume event adds the matching gems and saves the game, and when a session exists it reports
 * the item name and price through the AppStorePurchase component. The handlers pass data through
 * the static SKU, price and item-name fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ralvirel;

public class PaymentManager : MonoBehaviour
{
	/// <summary>
	/// Only the lower-case IDs further down are matched in OnProductConsumed when gems are
	/// credited.
	/// </summary>
	public const string TeaCupOfGems = "com.selrodor.RunBunnyRun.rbr_1000_gems";

	public const string TubOfGems = "com.selrodor.RunBunnyRun.rbr_2000_gems";

	public const string CrateOfGems = "com.selrodor.RunBunnyRun.rbr_5000_gems";

	public const string HandCrateOfGems = "com.selrodor.RunBunnyRun.rbr_10000_gems";

	public const string HugeTreasureChestOfGems = "com.selrodor.RunBunnyRun.rbr_30000_gems";

	public const string TeaCupOfGemsAndroid = "com.selrodor.runbunnyrun.rbr_1000_gems";

	public const string TubOfGemsAndroid = "com.selrodor.runbunnyrun.rbr_2000_gems";

	public const string CrateOfGemsAndroid = "com.selrodor.runbunnyrun.rbr_5000_gems";

	public const string HandCrateOfGemsAndroid = "com.selrodor.runbunnyrun.rbr_10000_gems";

	public const string HugeTreasureChestOfGemsAndroid = "com.selrodor.runbunnyrun.rbr_30000_gems";

	/// <summary>
	/// Set by the first Awake. The static handlers reach the coroutine runner and the
	/// AppStorePurchase component through it.
	/// </summary>
	private static PaymentManager Instance;

	/// <summary>
	/// Stays false until billing setup and product retrieval succeed and any leftover purchases are
	/// consumed, and buyItem refuses purchases until then.
	/// </summary>
	private static bool IsReady;

	private static string ProductSKU;

	private static string ProductPrice;

	private static string itemName;

	private void Awake()
	{
		// A destroyed Unity object converts to false, so a new instance can take over after the
		// earlier one has been destroyed.
		if (PaymentManager.Instance)
		{
			UnityEngine.Debug.LogError("Cannot create a second instance of the Payment Manager!");
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		PaymentManager.Instance = this;
	}

	private void Start()
	{
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_purchased", new UnionAssets.FLE.DataEventHandlerFunction(PaymentManager.onProductBought));
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_consumed", new UnionAssets.FLE.DataEventHandlerFunction(PaymentManager.OnProductConsumed));
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_billing_setup_finished", new UnionAssets.FLE.DataEventHandlerFunction(PaymentManager.OnBillingConnected));
		// loadStore starts the billing connection, and its result arrives at OnBillingConnected.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
	}

	public static void buyItem(string productId)
	{
		if (PaymentManager.IsReady)
		{
			// The outcome arrives later at onProductBought, not as a return value.
			SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(productId);
		}
		else
		{
			AndroidMessage.Create("Please wait", "Please try again later or check your connection");
		}
	}

	private static void NotifyRalvirel(Ralvirel.AppStorePurchase r)
	{
		if (!string.IsNullOrEmpty(r.error))
		{
			UnityEngine.Debug.Log(r.error);
		}
		else if (!string.IsNullOrEmpty(r.result.error))
		{
			UnityEngine.Debug.Log(r.result.error);
		}
		else
		{
			UnityEngine.Debug.Log(r.result.hid);
		}
	}

	private static void onProductBought(UnionAssets.FLE.CEvent e)
	{
		BillingResult billingResult = e.data as BillingResult;
		if (billingResult.isSuccess)
		{
			PaymentManager.ProductSKU = billingResult.purchase.SKU;
			// Gems are credited only when the consume event reports success, not here.
			SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(billingResult.purchase.SKU);
		}
		else
		{
			AndroidMessage.Create("Product Purchase Failed", string.Concat(new object[]
			{
				billingResult.response.ToString(),
				" ",
				billingResult.message
			}));
		}
		UnityEngine.Debug.Log("Purchased Responce: " + billingResult.response.ToString() + " " + billingResult.message);
		UnityEngine.Debug.Log(billingResult.purchase.originalJson);
	}

	private static void OnProductConsumed(UnionAssets.FLE.CEvent e)
	{
		BillingResult billingResult = e.data as BillingResult;
		if (billingResult.isSuccess)
		{
			// The price is cleared first so that an SKU matching no case does not carry over the
			// price of an earlier purchase.
			PaymentManager.ProductSKU = string.Empty;
			PaymentManager.ProductPrice = string.Empty;
			PaymentManager.ProductSKU = billingResult.purchase.SKU;
			string productSKU = PaymentManager.ProductSKU;
			if (productSKU != null)
			{
				switch (productSKU)
				{
				// Credited amounts are above the pack number from 2000 up: the 2000 pack adds 2200
				// and the 30000 pack adds 36000.
				case PaymentManager.TeaCupOfGemsAndroid:
					GameCtrl.Instance.Gems += 1000;
					PaymentManager.itemName = "Tea Cup Of Gems";
					PaymentManager.ProductPrice = "0.99";
					break;
				case PaymentManager.TubOfGemsAndroid:
					GameCtrl.Instance.Gems += 2200;
					PaymentManager.itemName = "Tub Of Gems";
					PaymentManager.ProductPrice = "1.99";
					break;
				case PaymentManager.CrateOfGemsAndroid:
					GameCtrl.Instance.Gems += 5500;
					PaymentManager.itemName = "Crate Of Gems";
					PaymentManager.ProductPrice = "4.99";
					break;
				case PaymentManager.HandCrateOfGemsAndroid:
					GameCtrl.Instance.Gems += 11000;
					PaymentManager.itemName = "Hand Crate Of Gems";
					PaymentManager.ProductPrice = "9.99";
					break;
				case PaymentManager.HugeTreasureChestOfGemsAndroid:
					GameCtrl.Instance.Gems += 36000;
					PaymentManager.itemName = "Huge Treasure Chest Of Gems";
					PaymentManager.ProductPrice = "29.99";
					break;
				}
			}
			AndroidMessage.Create("Gems Added", "You bought " + PaymentManager.itemName);
			// The game is saved only for a non-empty SKU. The server report is also skipped when
			// the player has no session ID.
			if (!string.IsNullOrEmpty(PaymentManager.ProductSKU))
			{
				GameCtrl.Instance.SaveGame();
				if (!string.IsNullOrEmpty(GameCtrl.Instance.sessionID))
				{
					Ralvirel.AppStorePurchase component = PaymentManager.Instance.GetComponent<Ralvirel.AppStorePurchase>();
					component.product = PaymentManager.itemName;
					component.price = PaymentManager.ProductPrice;
					component.Execute(new Ralvirel.AppStorePurchase.OnComplete(PaymentManager.NotifyRalvirel));
				}
			}
		}
		UnityEngine.Debug.Log("Cousume Responce: " + billingResult.response.ToString() + " " + billingResult.message);
	}

	private static void OnBillingConnected(UnionAssets.FLE.CEvent e)
	{
		BillingResult billingResult = e.data as BillingResult;
		// The listener is removed so that setup handling runs once.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_billing_setup_finished", new UnionAssets.FLE.DataEventHandlerFunction(PaymentManager.OnBillingConnected));
		// On failure, product retrieval is never requested, IsReady stays false and buyItem keeps
		// showing the wait message.
		if (billingResult.isSuccess)
		{
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_retrieve_produc_finished", new UnionAssets.FLE.DataEventHandlerFunction(PaymentManager.OnRetriveProductsFinised));
		}
		UnityEngine.Debug.Log("Connection Responce: " + billingResult.response.ToString() + " " + billingResult.message);
	}

	private static void OnRetriveProductsFinised(UnionAssets.FLE.CEvent e)
	{
		BillingResult billingResult = e.data as BillingResult;
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_retrieve_produc_finished", new UnionAssets.FLE.DataEventHandlerFunction(PaymentManager.OnRetriveProductsFinised));
		if (billingResult.isSuccess)
		{
			// Purchases still in the inventory were not consumed earlier, so their gems have not
			// been credited yet. They are consumed before new purchases are allowed.
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases.Count > 0)
			{
				AndroidMessage.Create("Unfinished purchases found", "Number of purchases " + SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases.Count);
				PaymentManager.Instance.StartCoroutine(PaymentManager.Instance.InitConsume());
			}
			else
			{
				PaymentManager.IsReady = true;
			}
		}
		UnityEngine.Debug.Log("Connection Responce: " + billingResult.response.ToString() + " " + billingResult.message);
	}

	private IEnumerator InitConsume()
	{
		// Each consume raises OnProductConsumed, which credits its gems. With two leftover
		// purchases, readiness comes 1.5 + 2 × 1.5 = 4.5 s later.
		yield return new WaitForSeconds(1.5f);
		for (int i = 0; i < SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases.Count; i++)
		{
			SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases[i].SKU);
			yield return new WaitForSeconds(1.5f);
		}
		PaymentManager.IsReady = true;
		yield break;
	}
}
