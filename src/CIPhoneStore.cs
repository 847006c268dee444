/*
 * Connects the iOS in-app purchase manager to the game's store. init subscribes the handlers once
 * and loads the store. When StoreKit reports it is ready, OnStoreKitInited turns each product into
 * a store item and then tells CStore that the catalogue is built. buyItem starts a purchase, and
 * purchased, restored or verified transactions grant the product through CStore.GiveProduct.
 */
using UnityEngine;
using System;
using UnionAssets.FLE;

public class CIPhoneStore : MonoBehaviour 
{
	
	/// <summary>
	/// Stops the handlers from being subscribed twice when init is called again.
	/// </summary>
	private static bool IsInited = false;

	public static void init() 
	{

		if (!IsInited)
		{
			IOSInAppPurchaseManager.instance.addEventListener("restore_transaction_failed", onRestoreTransactionFailed);
			IOSInAppPurchaseManager.instance.addEventListener("verification_response", onVerificationResponce);
			IOSInAppPurchaseManager.instance.addEventListener("store_kit_initialized", OnStoreKitInited);

			IOSInAppPurchaseManager.instance.OnTransactionComplete += OnTransactionComplete;

			IsInited = true;
		}
		
		// Runs on every call, so a repeated init reloads the store without adding more listeners.
		IOSInAppPurchaseManager.instance.loadStore();

	}

	private static void OnStoreKitInited() 
	{
		
		for(int i = 0; i < IOSInAppPurchaseManager.instance.products.Count; i++) 
		{
			IOSProductTemplate tpl = IOSInAppPurchaseManager.instance.products [i];
			
			float price = Convert.ToSingle(tpl.price);
			char[] delimite = new char[]{'_'};
			string[] words = tpl.id.Split(delimite);

			// Ids are split on underscores and must have four parts, and the second part picks the
			// category. For example, an id shaped like a_GEM_100_10 gives 100 gems and 10 free
			// gems. Ids of any other shape are skipped.
			if(words.Length == 4 && words[1].CompareTo("GEM") == 0) 
			{
				int gem = Convert.ToInt32(words[2]);
				int freeGem = Convert.ToInt32(words[3]);

				CPlayerSetting.Instance.addStoreItem( tpl.id, tpl.title, price, StoreCategory.Gem, gem, freeGem, tpl.localizedPrice, string.Empty, string.Empty);
				
			}else if(words.Length == 4 && words[1].CompareTo("CHR") == 0) 
			{

				// For characters, the third part is upper-cased to give the type, and the fourth
				// part is passed on unchanged.
				string charType = words[2].ToUpper();
				string sHero = words[3];

				CPlayerSetting.Instance.addStoreItem( tpl.id, tpl.title, price, StoreCategory.Character, 0, 0, tpl.localizedPrice, charType, sHero);
			} 
			else 
			{
			}
		}
		
		CStore.Instance.AfterProudctInit();
		
	}

	public static void buyItem( string productId ) 
	{
		IOSInAppPurchaseManager.instance.buyProduct(productId);
	}

	
	private static void OnTransactionComplete (IOSStoreKitResponse responce) 
	{
		// Purchased and Restored both grant the product, while Deferred and Failed do nothing.
		switch (responce.state) 
		{
		case InAppPurchaseState.Purchased:
			CStore.Instance.GiveProduct(responce.productIdentifier);
			break;
		case InAppPurchaseState.Restored:
			CStore.Instance.GiveProduct(responce.productIdentifier);
			break;
		case InAppPurchaseState.Deferred:
			break;		
		case InAppPurchaseState.Failed:
			break;		
		}
	}

	private static void onRestoreTransactionFailed() 
	{		
		CSingleton<CDialogMgr>.Instance.ShowCommon( Localization.Get("StoreRestore"), Localization.Get("Completed"), null, null, 
			CDialog.ButtonType.OK, 0);
	}

	private static void onVerificationResponce( CEvent e) 
	{
		IOSStoreKitVerificationResponse r = e.data as IOSStoreKitVerificationResponse;
		// A status of 0 grants the product, and any other status is shown to the player instead.
		if (r.status == 0) 
		{
			CStore.Instance.GiveProduct(r.productIdentifier);
		} 
		else 
		{
			CSingleton<CDialogMgr>.Instance.ShowCommon( Localization.Get("Information"), Localization.Get("Receipt") + " " + Localization.Get(" status : ") + r.status.ToString(), null, null, 
				CDialog.ButtonType.OK, 0);
		}
		
	}
	
	private static string getVerificationServer() 
	{
		return "https://buy.itunes.apple.com/verifyReceipt";
	}



}
