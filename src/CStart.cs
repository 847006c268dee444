/*
 * Drives the title screen. Start picks a localization language on first run, shows the version,
 * and locks each mode button whose unlock flag in the player settings is false. The button
 * handlers then either load the next scene or open an unlock dialog. A locked mode's handler
 * records the mode in currentMode, which onUnlockMode later reads to find the gem price, set the
 * matching flag and hide the lock, so the handler must run before its dialog's OK. The Facebook,
 * Google Play, Game Center and web-view callbacks share the dummyDialog and googlePlayDialog
 * fields and persist rewards or login choices through the player settings singleton.
 */
using UnityEngine;
using System.Collections.Generic;
using TalsaVan;
using UnionAssets.FLE;

public class CStart : MonoBehaviour {

	public GameObject OptionPanel;
	public UILabel VersionLabel;
	/// <summary>
	/// Indexed by the integer value of GameMode. Each element needs a child named Lock, which Start
	/// and onUnlockMode toggle.
	/// </summary>
	public GameObject[] SelectButton;
	public GameObject TestButtons;
	public GameObject UnlockDialogPrefab;

	public UISprite GameCenterSprite;

	public GameObject GooglePlayPrefab;

	// 
	// Lite 전용 처리
	// 
	public GameObject LiteLabel;

	// 
	// GameCenter 전용 처리
	//
	public GameObject FacebookButton, GameCenterButton;


	/// <summary>
	/// Major, minor and patch numbers joined with dots into the version label. Start reads exactly
	/// three entries, so a shorter array throws an index exception.
	/// </summary>
	public int[] Version = new int[3]{ 0,0,0 };
	/// <summary>
	/// Gem cost to unlock each mode, indexed like SelectButton by the integer value of GameMode.
	/// onUnlockMode subtracts the entry for currentMode from the player's gems.
	/// </summary>
	private int[] ModePrice = new int[]{ 0, 10,10,10 };

	/// <summary>
	/// Written only by the four mode button handlers and read when an unlock dialog's OK fires, so
	/// it refers to the last mode handler called.
	/// </summary>
	private int currentMode;

	// 
	// Facebook Feed 전용 처리
	// 
	public bool IncludeFeedProperties;
	
	public string FeedToId = string.Empty;
	public string FeedLink = string.Empty;
	public string FeedLinkName = string.Empty;
	public string FeedLinkCaption = string.Empty;
	public string FeedLinkDescription = string.Empty;
	public string FeedPicture = string.Empty;
	public string FeedMediaSource = string.Empty;
	public string FeedActionName = string.Empty;
	public string FeedActionLink = string.Empty;
	public string FeedReference = string.Empty;

	/// <summary>
	/// Passed to the feed call only when IncludeFeedProperties is set; otherwise null is sent.
	/// </summary>
	private Dictionary<string,string[]> FeedProperties = new Dictionary<string,string[]>();

	/// <summary>
	/// Waiting dialog shown while a Facebook login or feed request is pending. Callback closes it
	/// and clears the field, and the null checks before showing it keep a second request from
	/// stacking another.
	/// </summary>
	private CDialog dummyDialog;

	//
	// 게임센터 전용 처리
	// 
	private CDialog googlePlayDialog;


	/// <summary>
	/// Clears the first-launch flag as soon as this scene wakes, so later reads of IsFirst see
	/// false.
	/// </summary>
	void Awake() {
		if (CMonoSingleton<CPlayerSetting>.Instance.IsFirst) {
			CMonoSingleton<CPlayerSetting>.Instance.IsFirst = false;
		}
	}

	// Use this for initialization
	void Start () {
		LiteLabel.SetActive (false);
		GameCenterSprite.spriteName = "games_controller_icon";

		// 언어 설정 초기화
		if (CMonoSingleton<CPlayerSetting>.Instance.UserData.Langugae.Length == 0) {
			// Runs only when no language is stored. English is the fallback, overridden for
			// Korean, Japanese and Chinese system languages. The choice is written back, so later
			// runs of Start skip this block while the stored value stays non-empty.
			Localization.language = "English";
			switch (Application.systemLanguage) {
				case SystemLanguage.Korean : Localization.language = "Korean"; break;
				case SystemLanguage.Japanese : Localization.language = "Japanese"; break;
				case SystemLanguage.Chinese : Localization.language = "ChineseSimple"; break;
			}
			CMonoSingleton<CPlayerSetting>.Instance.UserData.Langugae = Localization.language;
		}

		VersionLabel.text = "VER " + Version[0].ToString() + "." + Version[1].ToString() + "." + Version[2].ToString();
		// Each Lock child is shown exactly when that mode's unlock flag is false.
		SelectButton[(int)GameMode.ArcadeMode].SetChildActive("Lock",!CMonoSingleton<CPlayerSetting>.Instance.UserData.ArcadeUnlock);
		SelectButton[(int)GameMode.Tournament].SetChildActive("Lock",!CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentUnlock);
		SelectButton[(int)GameMode.SurvivalMode].SetChildActive("Lock",!CMonoSingleton<CPlayerSetting>.Instance.UserData.SurvivalUnlock);
		SelectButton[(int)GameMode.QuickMode].SetChildActive("Lock",!CMonoSingleton<CPlayerSetting>.Instance.UserData.QuickUnlock);
	}
	
	// Update is called once per frame
	void Update () {
		// Escape, which also carries the Android back key, only asks for confirmation; quitting
		// happens in the dialog's callback.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			CSingleton<CDialogMgr>.Instance.ShowCommon(Localization.Get("Confirm"),Localization.Get("Exit") + "?",onClickQuit);
		}
	}

	protected void OnDestroy()
	{

	}
    void onClickQuit(CDialog dlg) {
        Application.Quit();
    }
	
	public void OnButtonOption() {
		// AddModal may return null, in which case no handlers are attached.
		CDialog dlg = CSingleton<CDialogMgr>.Instance.AddModal(OptionPanel);
		if (dlg != null) {
			dlg.GetComponent<COptionPanel>().SetLabelKey("Cancel","Ok");
			dlg.eventButtonOk += new CDialog.OnButtonEvent(OnClickOptionOk);
			dlg.eventButtonCancel += new CDialog.OnButtonEvent(OnClickOptionCancel);
		}
	}

	/// <summary>
	/// Ok keeps the edited options by saving, and Cancel calls Rollback. Both need the dialog
	/// passed in to be a COptionPanel and do nothing otherwise.
	/// </summary>
	void OnClickOptionOk(CDialog dlg) {
		COptionPanel opt = dlg as COptionPanel;
		if (opt != null) {
			opt.Save ();
		}
	}
	void OnClickOptionCancel(CDialog dlg) {
		COptionPanel opt = dlg as COptionPanel;
		if (opt != null) {
			opt.Rollback();
		}
	}

	public void OnButtonHelp() {
		Application.LoadLevel ("HelpScene");
	}

	public void OnButtonArcade() {
		// Arcade has no unlock check here and goes straight to character selection with the mode
		// stored in the settings.
		currentMode = (int)GameMode.ArcadeMode;
		CMonoSingleton<CPlayerSetting>.Instance.Mode = GameMode.ArcadeMode;
		Application.LoadLevel ("CharacterScene");
	}
	
	public void OnButtonTournament() {
		currentMode = (int)GameMode.Tournament;
		// When the mode is locked, an unlock dialog is filled with the mode title, a message made
		// of the UnlockCondition text, " : " and the mode's condition text, a store label on OK
		// and the gem price. Its OK is routed to onUnlockMode.
		if (CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentUnlock) {
			CMonoSingleton<CPlayerSetting>.Instance.Mode = GameMode.Tournament;			
			Application.LoadLevel ("CharacterScene");
		} else {
			CDialog dlg = CSingleton<CDialogMgr>.Instance.AddModal(UnlockDialogPrefab);
			string condition = Localization.Get("UnlockCondition") + " : " + Localization.Get("UnlockTournament");
			dlg.gameObject.SetChildLabel("Title/Label",Localization.Get("Tournament"));
			dlg.gameObject.SetChildLabel("Message",condition);
			dlg.gameObject.SetChildLabel("OkButton/Label",Localization.Get("StoreUnlock"));
			// currentMode was set at the top of this handler, so the price shown matches the one
			// onUnlockMode charges.
			dlg.gameObject.SetChildLabel("GemPrice",ModePrice[currentMode].ToString());
			dlg.eventButtonOk += new CDialog.OnButtonEvent(onUnlockMode);
		}
	}
	
	public void OnButtonSurvival() {
		currentMode = (int)GameMode.SurvivalMode;
		if (CMonoSingleton<CPlayerSetting>.Instance.UserData.SurvivalUnlock) {
			CMonoSingleton<CPlayerSetting>.Instance.Mode = GameMode.SurvivalMode;			
			Application.LoadLevel ("CharacterScene");
		} else {
			CDialog dlg = CSingleton<CDialogMgr>.Instance.AddModal(UnlockDialogPrefab);
			dlg.gameObject.SetChildLabel("Title/Label",Localization.Get("Survival"));
			string condition = Localization.Get("UnlockCondition") + " : " + Localization.Get("UnlockSurvival");
			dlg.gameObject.SetChildLabel("Message",condition);
			dlg.gameObject.SetChildLabel("OkButton/Label",Localization.Get("StoreUnlock"));
			dlg.gameObject.SetChildLabel("GemPrice",ModePrice[currentMode].ToString());
			dlg.eventButtonOk += new CDialog.OnButtonEvent(onUnlockMode);
		}
	}

	public void OnClickPaidVersion(CDialog dlg) {
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.telsania.manofsoccerpro");
	}
	
	public void OnButtonQuick() {
		currentMode = (int)GameMode.QuickMode;
		// Quick mode loads its own scene instead of character selection.
		if (CMonoSingleton<CPlayerSetting>.Instance.UserData.QuickUnlock) {
			CMonoSingleton<CPlayerSetting>.Instance.Mode = GameMode.QuickMode;			
			Application.LoadLevel ("QuickScene");
		} else {
			CDialog dlg = CSingleton<CDialogMgr>.Instance.AddModal(UnlockDialogPrefab);
			dlg.gameObject.SetChildLabel("Title/Label",Localization.Get("Quick"));
			string condition = Localization.Get("UnlockCondition") + " : " + Localization.Get("UnlockQuick");
			dlg.gameObject.SetChildLabel("Message",condition);
			dlg.gameObject.SetChildLabel("OkButton/Label",Localization.Get("StoreUnlock"));
			dlg.gameObject.SetChildLabel("GemPrice",ModePrice[currentMode].ToString());
			dlg.eventButtonOk += new CDialog.OnButtonEvent(onUnlockMode);
		}
	}

	void onUnlockMode(CDialog dlg) {
		// Example: with a price of 10 and 25 gems, the mode's flag is set, gems drop to 15, its
		// Lock child is hidden and the settings are saved. With 7 gems nothing changes, and a
		// prompt offers the gem store.
		int unlockGem = ModePrice[currentMode];
		if (unlockGem <= CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem) {
			switch((GameMode)currentMode) {
			case GameMode.ArcadeMode : CMonoSingleton<CPlayerSetting>.Instance.UserData.ArcadeUnlock = true; break;
			case GameMode.Tournament : CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentUnlock = true; break;
			case GameMode.SurvivalMode : CMonoSingleton<CPlayerSetting>.Instance.UserData.SurvivalUnlock = true; break;
			case GameMode.QuickMode : CMonoSingleton<CPlayerSetting>.Instance.UserData.QuickUnlock = true; break;
			}
	
			// Flag, gem deduction and lock icon change together before Save, so the stored
			// settings and the screen agree.
			CMonoSingleton<CPlayerSetting>.Instance.UserData.Gem -= unlockGem;
			SelectButton[currentMode].SetChildActive("Lock",false);
			CMonoSingleton<CPlayerSetting>.Instance.Save();
		} else {
			CSingleton<CDialogMgr>.Instance.ShowCommon(Localization.Get("Information"),Localization.Get("StoreNotEnoughGem"),onGoStore);
		}
	}

	void onGoStore(CDialog dlg) {
		// Records the current scene name as PrevStoreScene and selects the gem category with an
		// empty product before loading the store.
		CMonoSingleton<CPlayerSetting>.Instance.PrevStoreScene = Application.loadedLevelName;
		CMonoSingleton<CPlayerSetting>.Instance.StoreSelect = StoreCategory.Gem;
		CMonoSingleton<CPlayerSetting>.Instance.StoreProduct = string.Empty;
		Application.LoadLevel("StoreScene");
	}

	//
	// Facebook Feed Test
	// 

	void CallFBFeed() {
		string html = "http://manofsoccer.example";
		// Link fields are overwritten on every call, replacing any inspector values; the remaining
		// fields are sent as configured.
		FeedLink = "www.facebook.com/manofsoccer";		
		FeedLinkName = "Man of Soccer";
		FeedLinkCaption = "Get Man of Soccer";
		html = "http://details?id=com.telsania.manofsoccer";		
		FeedLinkDescription = html;

		Dictionary<string, string[]> properties = null;
		if (IncludeFeedProperties)
		{
			properties = FeedProperties;
		}
		FB.Feed(
			toId: FeedToId,
			link: FeedLink,
			linkName: FeedLinkName,
			linkCaption: FeedLinkCaption,
			linkDescription: FeedLinkDescription,
			picture: FeedPicture,
			mediaSource: FeedMediaSource,
			actionName: FeedActionName,
			actionLink: FeedActionLink,
			reference: FeedReference,
			properties: properties,
			callback: FeedCallback
			);

		// The dummy dialog may already exist from the login step that led here, and the null check
		// keeps that one instead of opening another.
		if (null == dummyDialog) {
			dummyDialog = CSingleton<CDialogMgr>.Instance.ShowDummy();
		}
	}


	/// <summary>
	/// Shared by login and feed results. Whatever the outcome, it closes the pending dummy dialog
	/// and clears the field so the next request can show a new one.
	/// </summary>
	protected void Callback(FBResult result) 
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
		}
		else if (!string.IsNullOrEmpty(result.Text))
		{
		}
		else if (result.Texture != null)
		{
		}
		else
		{
		}

		if (dummyDialog != null) {
			dummyDialog.OnFinishPlay();
			dummyDialog = null;
		}
	}

	protected void FeedCallback(FBResult result) {

		// Callback runs first to close the waiting dialog. The bonus is granted only when the
		// result has text and PostFacebook is still false, so gold goes from 500 to 1500 once and
		// a second post earns nothing.
		Callback(result);
		// Bonus 지급!
		if (!string.IsNullOrEmpty(result.Text) && !CMonoSingleton<CPlayerSetting>.Instance.UserData.PostFacebook) {
			CMonoSingleton<CPlayerSetting>.Instance.UserData.PostFacebook = true;
			CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold += 1000;
			CMonoSingleton<CPlayerSetting>.Instance.Save();
			CSingleton<CDialogMgr>.Instance.ShowCommon("Man of Soocer", "Feed Ok, +1000 Gold!",null, null, CDialog.ButtonType.OK);
		}
	}
	
	//
	// Facebook Login, Logout Test
	// 

	void CallFBInit() {
		// Init completion triggers login, and a login that leaves a session triggers the feed
		// post, so this one call can lead through the whole posting flow.
		FB.Init( OnInitComplete,OnHideUnity);
	}
	
	void OnInitComplete() {

		CallFBLogin();
	}

	void OnHideUnity(bool isGameShown) {
	}
	
	void CallFBLogin() {
		if (null == dummyDialog) {
			dummyDialog = CSingleton<CDialogMgr>.Instance.ShowDummy();
		}

		// Requests profile, email, friends and publishing permissions in a single login, with the
		// waiting dialog already on screen.
		FB.Login("public_profile,email,user_friends,publish_actions", LoginCallback);
	}
	
	void LoginCallback(FBResult result) {
		Callback(result);
		// The feed is posted only if the login left an active session.
		if (FB.IsLoggedIn) {
			CallFBFeed();
		}
	}
	
	void CallFBLogout() {
		FB.Logout();
	}

	/// <summary>
	/// Grants the same 1000 gold as a feed post without checking any result: confirming is enough.
	/// Setting PostFacebook makes OnClickFacebook skip the offer afterwards.
	/// </summary>
	void onOkFeedFacebook(CDialog dlg) {
		Application.OpenURL("http://m.facebook.com/ManOfSoccer");

		CMonoSingleton<CPlayerSetting>.Instance.UserData.PostFacebook = true;
		CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold += 1000;
		CMonoSingleton<CPlayerSetting>.Instance.Save();
		CSingleton<CDialogMgr>.Instance.ShowCommon("Man of Soocer", "Thank you! +1000 Gold!",null, null, CDialog.ButtonType.OK);
	}

	public void OnClickFacebook() {
		// Before the reward is claimed, the page opens only through the confirmation dialog;
		// afterwards it opens directly.
		if (!CMonoSingleton<CPlayerSetting>.Instance.UserData.PostFacebook) {
			CSingleton<CDialogMgr>.Instance.ShowCommon("Man of Soccer", "Like Man of Soccer\nand Get +1000 Gold ?",onOkFeedFacebook);
		} else {
			Application.OpenURL("http://m.facebook.com/ManOfSoccer");
		}
	}

	//
	// Game Center Test
	// 

	public void OnClickGameCenter() {
		// Kept in googlePlayDialog so each of its buttons can close it before acting.
		googlePlayDialog = CSingleton<CDialogMgr>.Instance.AddModal(GooglePlayPrefab);
		if(googlePlayDialog != null) {
			// Login is shown only while disconnected, and Logout only while connected.
			bool isLoggedIn = GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED ? true : false;

			Transform child = googlePlayDialog.transform.FindChild("LoginButton");
			if(child != null) {
				// Handlers are added to the new dialog instance each time it opens; a missing
				// child is skipped.
				EventDelegate.Add(child.GetComponent<UIButton>().onClick, OnClickGooglePlayLogin);
			}
			child = googlePlayDialog.transform.FindChild("LogoutButton");
			if(child != null) {
				EventDelegate.Add(child.GetComponent<UIButton>().onClick, OnClickGooglePlayLogout);
			}
			child = googlePlayDialog.transform.FindChild("AchieveButton");
			if(child != null) {
				EventDelegate.Add(child.GetComponent<UIButton>().onClick, OnClickAchievement);
			}
			child = googlePlayDialog.transform.FindChild("LeaderButton");
			if(child != null) {
				EventDelegate.Add(child.GetComponent<UIButton>().onClick, OnClickLeaderBoard);
			}

			googlePlayDialog.gameObject.SetChildActive("LoginButton",!isLoggedIn);
			googlePlayDialog.gameObject.SetChildActive("LogoutButton",isLoggedIn);
		}
	}

	public void OnClickGooglePlayLogin() {
		if(googlePlayDialog != null) {
			googlePlayDialog.OnFinishPlay();
		}
		if( GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED ) {
			GooglePlayConnection.instance.connect();
		}
		// Stores the player's choice in GooglePlayAutoLogin even when already connected. Logout
		// clears it.
		CMonoSingleton<CPlayerSetting>.Instance.UserData.GooglePlayAutoLogin = true;
	}

	public void OnClickGooglePlayLogout() {
		if(googlePlayDialog != null) {
			googlePlayDialog.OnFinishPlay();
		}
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED ) {
			GooglePlayConnection.instance.disconnect();
		}
		CMonoSingleton<CPlayerSetting>.Instance.UserData.GooglePlayAutoLogin = false;
	}
	
	public void OnClickLeaderBoard() 
	{
		if(googlePlayDialog != null) {
			googlePlayDialog.OnFinishPlay();
		}
		// When not connected, the leaderboard is not shown in this call; a connection is started
		// and auto-login turned on instead.
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED ) {
			GooglePlayManager.instance.ShowLeaderBoardsUI();
		} else {
			GooglePlayConnection.instance.connect();
			CMonoSingleton<CPlayerSetting>.Instance.UserData.GooglePlayAutoLogin = true;
		}
	}
	
	public void OnClickAchievement() 
	{
		if(googlePlayDialog != null) {
			googlePlayDialog.OnFinishPlay();
		}		
		// Same pattern as the leaderboard: show when connected, otherwise connect and set
		// auto-login.
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED ) {
			GooglePlayManager.instance.ShowAchievementsUI();
		} else {
			GooglePlayConnection.instance.connect();
			CMonoSingleton<CPlayerSetting>.Instance.UserData.GooglePlayAutoLogin = true;
		}
	}
	
	/// <summary>
	/// Shows the Game Center leaderboards only on the first successful authentication, since
	/// GameCenterInit is set afterward.
	/// </summary>
	private void OnAuthFinished(ISN_Result res) {
		if(res.IsSucceeded) {
			if(!CMonoSingleton<CPlayerSetting>.Instance.GameCenterInit) {
				GameCenterManager.showLeaderBoards();
			}
			CMonoSingleton<CPlayerSetting>.Instance.GameCenterInit = true;
		}
	}
	
	private void OnLeaderBoarScoreLoaded(CEvent e) {
		// Both score handlers store the loaded score under its leaderboard id in GameCenterScores;
		// this one receives the result wrapped in an event's data.
		ISN_PlayerScoreLoadedResult res = e.data as ISN_PlayerScoreLoadedResult;
		if(res.IsSucceeded) {
			GCScore score = res.loadedScore;
			CMonoSingleton<CPlayerSetting>.Instance.GameCenterScores.Add(score.leaderboardId,score.GetLongScore());
		}
	}
	
	private void OnPlayerScoreLoaded(ISN_PlayerScoreLoadedResult result) {
		if(result.IsSucceeded) {
			GCScore score = result.loadedScore;
			CMonoSingleton<CPlayerSetting>.Instance.GameCenterScores.Add(score.leaderboardId,score.GetLongScore());
		}
	}

	//
	// WebView
	// 
	public UniWebView _webView; 

	void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
	{
		// Only a successful load shows the view.
		if (success) {
			// Because the default Web View is transparent, you have to call Show manually when it
			// loads a web page. Otherwise, UniWebView will automatically show the web view after loading completed.
			_webView.Show();
		}
	}
	
	public void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
		// Any message from the page hides the view, and a finished script evaluation shows it
		// again.
		_webView.Hide();
	}
	
	public void OnEvalJavaScriptFinished(UniWebView webView, string result) {
		_webView.Show();
	}

	public void OnClickEmail() {
		// Opens the device mail client with a preset subject and body.
		Application.OpenURL ("mailto:admin@manofsoccer.example?subject=About ManOfSoccer&body=ManOfSoccer");
	}
}
