// Stand-in for the iOS Native plug-in: StoreKit (answers unpaid) and Game Center; the game never starts them.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }
public enum IOSDialogResult { RATED, REMIND, DECLINED }

public class IOSProductTemplate
{
	public string id;
	public string title;
	public float price;
	public string localizedPrice;
}

public class IOSStoreKitResponse
{
	public InAppPurchaseState state;
	public string productIdentifier;
}

public class IOSStoreKitVerificationResponse
{
	public int status;
	public string productIdentifier;
}

public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager>
{
	public Action<IOSStoreKitResponse> OnTransactionComplete;
	public List<IOSProductTemplate> products { get; } = new List<IOSProductTemplate>();
	public void loadStore() { dispatch("store_kit_initialized"); }
	public void buyProduct(string productId)
	{
		OnTransactionComplete?.Invoke(new IOSStoreKitResponse { state = InAppPurchaseState.Failed, productIdentifier = productId });
	}
}

public class ISN_Result
{
	public bool IsSucceeded { get; protected set; }
}

public class GCScore
{
	public string leaderboardId { get; private set; }
	long score;
	/// <summary>
	/// Always gives 0 here, as nothing sets score; Game Center's score holds the player's submitted
	/// value.
	/// </summary>
	public long GetLongScore() { return score; }
}

public class ISN_PlayerScoreLoadedResult : ISN_Result
{
	public GCScore loadedScore { get; private set; }
}

public class GameCenterManager
{
	public static void showLeaderBoards() { EngineHost.Out.WriteLine("Game Center leaderboards"); }
}
