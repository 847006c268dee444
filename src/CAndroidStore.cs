/*
 * Wraps the Android billing manager in static calls that keep the game's store list and granted
 * items in step with Google Play. init registers the purchase, consume and setup listeners once,
 * then either starts loading the store or, once loaded, replays the store data. The load goes from
 * billing setup, to product-detail retrieval, to UpdateStoreData, and only then sets _isInited.
 * Purchased GEM products are consumed first and granted only when the consume succeeds, while CHR
 * products are granted at once.
 */
using UnityEngine;
using UnionAssets.FLE;
using System;

public class CAndroidStore : MonoBehaviour
{
	/// <summary>
	/// Keeps repeated init calls from registering the three listeners again; it is set at the end
	/// of init, after registration.
	/// </summary>
	private static bool ListnersAdded = false;
	/// <summary>
	/// Becomes true only after product details are retrieved successfully, and decides whether init
	/// loads the store or re-runs UpdateStoreData.
	/// </summary>
	private static bool _isInited = false;

	public static void init()
	{
		if (!ListnersAdded)
		{
			AndroidInAppPurchaseManager.instance.addEventListener("on_product_purchased", OnProductPurchased);
			AndroidInAppPurchaseManager.instance.addEventListener("on_product_consumed", OnProductConsumed);
			AndroidInAppPurchaseManager.instance.addEventListener("on_billing_setup_finished", OnBillingConnected);
		}

		if (!_isInited)
		{
			AndroidInAppPurchaseManager.instance.loadStore();
		}
		else
		{
			UpdateStoreData();
		}

		ListnersAdded = true;
	}

	public static void purchase(string SKU)
	{
		AndroidInAppPurchaseManager.instance.purchase(SKU);
	}

	public static void consume(string SKU)
	{
		AndroidInAppPurchaseManager.instance.consume(SKU);
	}

	public static bool isInited
	{
		get { return _isInited; }
	}

	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
	{
		processProduct(purchase.SKU);
	}

	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
	{
		string type = CStore.GetProductType(purchase.SKU);
		if (type.CompareTo("GEM") == 0)
		{
			CStore.Instance.GiveProduct(purchase.SKU);
		}
	}

	private static void OnProductPurchased(CEvent e)
	{
		BillingResult result = e.data as BillingResult;
		if (result.isSuccess)
		{
			OnProcessingPurchasedProduct(result.purchase);
		}
		else
		{
		}
	}

	private static void OnProductConsumed(CEvent e)
	{
		BillingResult result = e.data as BillingResult;
		if (result.isSuccess)
		{
			OnProcessingConsumeProduct(result.purchase);
		}
		else
		{
		}
	}

	private static void OnBillingConnected(CEvent e)
	{
		BillingResult result = e.data as BillingResult;
		// The setup listener removes itself so it fires once per load; the retrieval listener is
		// attached before the request is started.
		AndroidInAppPurchaseManager.instance.removeEventListener("on_billing_setup_finished", OnBillingConnected);
		if (result.isSuccess)
		{
			AndroidInAppPurchaseManager.instance.addEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinised);
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
		}
	}

	private static void OnRetrieveProductsFinised(CEvent e)
	{
		BillingResult result = e.data as BillingResult;
		AndroidInAppPurchaseManager.instance.removeEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinised);
		if (result.isSuccess)
		{
			UpdateStoreData();
			_isInited = true;
		}
		else
		{
		}
	}

	/// <summary>
	/// GEM products go to consume and are granted later in OnProcessingConsumeProduct; CHR products
	/// are granted immediately; any other type is ignored.
	/// </summary>
	private static void processProduct(string productId)
	{
		string type = CStore.GetProductType(productId);

		if (type.CompareTo("GEM") == 0)
		{
			consume(productId);
		}
		else if (type.CompareTo("CHR") == 0)
		{
            CStore.Instance.GiveProduct(productId);
		}
		else
		{
		}
	}

	private static void UpdateStoreData()
	{
		foreach (GoogleProductTemplate template in AndroidInAppPurchaseManager.instance.inventory.products)
		{
			// Products the inventory still reports as purchased go through processProduct again,
			// so a GEM purchase that was never consumed gets consumed and granted on this pass.
			if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(template.SKU))
			{
				processProduct(template.SKU);
			}

			// priceAmountMicros is in millionths of the currency unit, so 1990000 becomes 1.99f.
			float price = Convert.ToSingle(template.priceAmountMicros) / 1000000;
			char[] separatingChars = { '_' };
			// Example: "x_gem_100_5" upper-cases to "X_GEM_100_5" and splits into four tokens,
			// giving gem 100 and credit 5. Only four-token SKUs are used, and Convert.ToInt32
			// throws if the third or fourth token is not numeric.
			string[] tokens = template.SKU.ToUpper().Split(separatingChars);

			// Gem
			if (tokens.Length == 4 && tokens[1].CompareTo("GEM") == 0)
			{
				int gem = Convert.ToInt32(tokens[2]);
				int credit = Convert.ToInt32(tokens[3]);

				CMonoSingleton<CPlayerSetting>.Instance.addStoreItem(
					template.SKU,
					template.title,
					price,
					StoreCategory.Gem, gem, credit, template.price, string.Empty, string.Empty);
			}
			// Character
			else if (tokens.Length == 4 && tokens[1].CompareTo("CHR") == 0)
			{
				// Both code and costume come from the upper-cased SKU, so both are already upper
				// case.
				string code = tokens[2].ToUpper();
				string costume = tokens[3];

				CMonoSingleton<CPlayerSetting>.Instance.addStoreItem(
					template.SKU,
					template.title,
					price,
					StoreCategory.Character, 0, 0, template.price, code, costume);
			}
			else
			{
				// Skip
			}
		}

		// Called once after the loop, even when the product list is empty.
		CStore.Instance.AfterProudctInit();
	}

}
