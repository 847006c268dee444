// Stand-in for the Android Native plug-in: billing (answers unpaid), Google Play games, AdMob interstitials, popups.
using System.Collections.Generic;
using System.Linq;
using UnionAssets.FLE;
using UnityEngine;

public abstract class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	static T _instance;
	public static T instance
	{
		get
		{
			if (_instance == null) _instance = (T)FindObjectOfType(typeof(T));
			if (_instance == null)
			{
				var go = new GameObject(typeof(T).Name);
				_instance = go.AddComponent<T>();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}
}

// ---- billing ----
public class GooglePurchaseTemplate
{
	public string SKU;
}

public class GoogleProductTemplate
{
	public string SKU;
	public string title;
	public string price;
	public long priceAmountMicros;
}

public class BillingResult
{
	public bool isSuccess { get; private set; }
	public GooglePurchaseTemplate purchase { get; private set; }
	internal BillingResult(bool isSuccess, string sku) { this.isSuccess = isSuccess; purchase = new GooglePurchaseTemplate { SKU = sku }; }
}

public class AndroidInventory
{
	internal readonly HashSet<string> purchased = new HashSet<string>();
	/// <summary>The product list; the caller fills it, as the store's console would.</summary>
	public List<GoogleProductTemplate> products { get; } = new List<GoogleProductTemplate>();
	public bool IsProductPurchased(string SKU) { return purchased.Contains(SKU); }
}

/// <summary>Setup and product retrieval succeed; a purchase is answered unpaid unless a test approved it.</summary>
public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	bool approveNext, silent;
	public AndroidInventory inventory { get; } = new AndroidInventory();

	/// <summary>For tests only: the next purchase is paid.</summary>
	public void ApproveNextPurchase() { approveNext = true; }
	/// <summary>For tests only: the store stops answering, as when the device has no store.</summary>
	public void StopAnswering() { silent = true; }

	public void loadStore() { if (!silent) dispatch("on_billing_setup_finished", new BillingResult(true, null)); }
	public void retrieveProducDetails() { dispatch("on_retrieve_produc_finished", new BillingResult(true, null)); }
	public void purchase(string SKU)
	{
		bool paid = approveNext;
		approveNext = false;
		if (paid) inventory.purchased.Add(SKU);
		dispatch("on_product_purchased", new BillingResult(paid, SKU));
	}
	public void consume(string SKU) { dispatch("on_product_consumed", new BillingResult(inventory.purchased.Remove(SKU), SKU)); }
}

// ---- Google Play games ----
public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	GPConnectionState _state = GPConnectionState.STATE_DISCONNECTED;
	public static GPConnectionState state { get { return instance._state; } }
	/// <summary>
	/// Connects at once and dispatches no event here; the plug-in connects asynchronously and
	/// reports the result through events.
	/// </summary>
	public void connect() { _state = GPConnectionState.STATE_CONNECTED; }
	public void disconnect() { _state = GPConnectionState.STATE_DISCONNECTED; }
}

public enum GPAchievementState { STATE_HIDDEN, STATE_UNLOCKED }

public class GPAchievement
{
	public string id { get; private set; }
	public GPAchievementState state { get; internal set; }
	internal GPAchievement(string id) { this.id = id; }
}

/// <summary>Keeps the best submitted score per leaderboard and the unlocked achievements; the Show calls print them.</summary>
public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	readonly Dictionary<string, GPAchievement> achievements = new Dictionary<string, GPAchievement>();

	public void SubmitScoreById(string leaderboardId, long score) { scores[leaderboardId] = System.Math.Max(score, scores.GetValueOrDefault(leaderboardId)); }
	public GPAchievement GetAchievement(string achievementId)
	{
		return achievements.TryGetValue(achievementId, out GPAchievement a) ? a : null;
	}
	public void UnlockAchievementById(string achievementId)
	{
		if (!achievements.ContainsKey(achievementId)) achievements[achievementId] = new GPAchievement(achievementId);
		achievements[achievementId].state = GPAchievementState.STATE_UNLOCKED;
	}
	public void ShowLeaderBoardsUI()
	{
		EngineHost.Out.WriteLine("Leaderboards: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)));
	}
	public void ShowAchievementsUI()
	{
		EngineHost.Out.WriteLine("Achievements: " + string.Join(", ", achievements.Keys));
	}
}

// ---- AdMob ----
public enum GoogleGender { Male }
public enum AndroidMonth { MARCH = 2 }

/// <summary>Loads a blank interstitial a second after asked; showing it opens and closes it.</summary>
public class AndroidAdMobController : SA_Singleton<AndroidAdMobController>
{
	readonly List<string> keywords = new List<string>();
	string adUnitId;
	public bool IsInited { get; private set; }
	public void Init(string ad_unit_id) { adUnitId = ad_unit_id; IsInited = true; }
	/// <summary>
	/// SetGender, SetBirthday and TagForChildDirectedTreatment ignore their arguments here, and the
	/// stored keywords and ad unit id are never used; the plug-in passes them to the ad requests.
	/// </summary>
	public void SetGender(GoogleGender gender) { }
	public void AddKeyword(string keyword) { keywords.Add(keyword); }
	public void SetBirthday(int year, AndroidMonth month, int day) { }
	public void TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) { }
	public void LoadInterstitialAd() { Invoke("interstitialLoaded", 1f); }
	void interstitialLoaded() { dispatch("on_interstitial_ad_loaded"); }
	public void ShowInterstitialAd()
	{
		dispatch("on_interstitial_ad_opened");
		dispatch("on_interstitial_ad_closed");
	}
}

// ---- popups ----
public enum AndroidDialogResult { RATED, REMIND, DECLINED }

public class AN_PoupsProxy
{
	/// <summary>
	/// Writes a line to the host output here instead of opening a native Android message dialog.
	/// </summary>
	public static void showMessage(string title, string message) { EngineHost.Out.WriteLine(title + ": " + message); }
}
