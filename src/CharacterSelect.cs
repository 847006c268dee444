/*
 * Builds the character selection screen. Start creates one slot per character except "boy" and
 * announces newly unlocked characters once. It then selects the stored character. selectChracter
 * does most of the work: it records the choice in SelectedCharacter[0], updates the slot
 * highlights, the model, the stat bars, the score labels and the buy/room buttons. OnClickNext
 * sends unowned characters to the buy flow and otherwise loads the scene for the current game
 * mode. OnDestroy writes the choice back to UserData and saves it.
 */
using UnityEngine;
using TalsaVan;

public class CharacterSelect : CCommonScene {
	public float Speed;
	public GameObject PlayerSlotPrefab;
	public UIGrid PlayerSlotGrid;
	public Transform PlayerSlot;
	public Transform PlayerStat;
	public Transform PlayerScore;
	public UILabel PlayerPrice;
	public GameObject PlayerGemIcon;
	public GameObject PlayerGoldIcon;
	public UICenterOnChild CenterOn;
	public GameObject RoomButton;
	public GameObject BuyButton;
	private string selectedFullName;
	public GameObject Lock;
	public GameObject NewCharacterDialog;
    public GameObject UpgradeTip;
    public UILabel[] RankLabel;

	protected override void Start () {
        base.Start();
		for (int i = 0; i < CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters.Count; i++) {
			CCharacter c = CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters[i];
			if( c.code.CompareTo("boy") == 0 ) {
				continue;
			}
			GameObject go = (GameObject)Instantiate( PlayerSlotPrefab );
			go.name = c.code;

			go.gameObject.SetChildSprite( "Label/Flag", c.code );
			go.gameObject.SetChildLabel( "Label", c.code.ToUpper() );

			UISprite face = go.transform.FindChild("Face").GetComponent<UISprite>();
			face.spriteName = "L1_" + c.code + "_hair";
			
			int w, h;
			int x = face.GetAtlasSprite().width;
			int y = face.GetAtlasSprite().height;

			// The longer side is fitted to 120 with integer math; a 200x100 sprite becomes 120x60.
			if( x > y ) {
				w = 120;
				h = w * y / x;
			} else {
				h = 120;
				w = h * x / y;
			}
			face.SetDimensions( w, h );

			go.transform.parent = PlayerSlotGrid.transform;
			go.transform.localScale = Vector3.one;

			CUserCharacter uc = CPlayerSetting.FindUserCharacter( c.code );
			// Setting showUnlock makes the dialog appear only once, and the Save after the loop
			// stores the flag.
			if( null != uc && !uc.showUnlock ) {
				showNewCharacter( c.code );
                uc.showUnlock = true;
			}
		}

		PlayerSlotGrid.Reposition();
        CMonoSingleton<CPlayerSetting>.Instance.Save();

		selectChracter( CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0] );


        if (CMonoSingleton<CPlayerSetting>.Instance.UserData.ShowUpgradeTip)
        {
            UpgradeTip.SetActive(true);
        }
	}

	protected override void Update () {
		// Spins the shown model around Y at Speed degrees per second.
		Player[0].transform.Rotate(0, Time.deltaTime * Speed, 0);

		if( Input.GetKeyUp( KeyCode.Escape ) ) {
			OnClickBack();
		}
	}
	
	public void OnClickBack() {
		Application.LoadLevel("StartScene");
	}
	
	public void OnClickNext() {
		bool hasIt = (null != CPlayerSetting.FindUserCharacter(selectedName)) ? true : false;
		
		if( !hasIt ) {
			OnClickBuyCharacter();
			return;
		}
		// Any mode not listed here leaves the player on this screen.
		if ( GameMode.ArcadeMode == CMonoSingleton<CPlayerSetting>.Instance.Mode ) {
			Application.LoadLevel ("LeagueScene");
        } else if (CMonoSingleton<CPlayerSetting>.Instance.Mode == GameMode.SurvivalMode) {
            CMonoSingleton<CPlayerSetting>.Instance.SurvivalShowReward = false;
            Application.LoadLevel("SurvivalScene");
        } else if (CMonoSingleton<CPlayerSetting>.Instance.Mode == GameMode.Tournament) {
            Application.LoadLevel("Tournament");
        }
	}
	
	public void OnClickRoom() {
	}

	public void onClickToggleSlot() {
		// Toggle group 1 holds the slots; the change is ignored when nothing is active or the
		// active toggle is named "PlayerSlot".
		if( null == UIToggle.GetActiveToggle( 1 ) ) {
			return;
		}
		if( UIToggle.GetActiveToggle(1).name.CompareTo( "PlayerSlot" ) == 0 ) {
			return;
		}
		selectChracter( UIToggle.GetActiveToggle(1).name );
	}

	protected override void selectChracter(string code){
		// The name is stored before the lookup, so an unknown code still changes selectedName but
		// returns before SelectedCharacter[0] or the UI change.
		selectedName = code;

		CCharacter c = CPlayerSetting.FindCharacter( selectedName );
		if( null == c ) {
			return;
		}
        CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0] = selectedName;

		RefreshCharacterSlot();

		CUserCharacter uc = CPlayerSetting.FindUserCharacter( c.code );
		SelectPlayer( selectedName, c, uc, 0 );
		
		Player[0]._anim.SetTrigger("ShowUp");

		CStatInfo si;
		if( CPlayerSetting.GetStat( selectedName, out si ) ) {
			Transform go;
			for (int l = 0; l < CStatDefine.MAX_STAT; l++)
			{
				go = PlayerStat.FindChild("StatCell_" + (l + 1).ToString());
	            if (go)
	            {
	                UIProgressBar currentStatProgress = go.GetComponentInChildren<UIProgressBar>();
	                if (currentStatProgress != null)
	                {
	                    // Fill is the stat over that character's cap; 3 out of 6 gives 0.5.
	                    currentStatProgress.value = (float)si.values[l] / c.maxStat[l];
						// maxStat이 상한치까지 도달하지 않아서...
						int right = -15 * ( 11 - c.maxStat[l] );
						
						// The right edge moves 15 units in for each point the cap falls short of
						// 11, so a cap of 6 gives -75 and the bar is shorter.
						currentStatProgress.GetComponent<UIWidget>().rightAnchor.Set( 1, right );
	                }
	            }
			}
		}

        CUserData ud = CMonoSingleton<CPlayerSetting>.Instance.UserData;
		CCharacterPlayInfo pi = ud.GetPlayInfo( selectedName );
		// ArcadeLeage is clamped to 0..2 so ArcadeStage is read in range and the league shown is 1
		// to 3.
		int arcadeIndex = Mathf.Clamp( pi.ArcadeLeage, 0, 2 );
		string scoreText = string.Format( Localization.Get("ArcadeScore"), arcadeIndex + 1, pi.ArcadeStage[arcadeIndex] );
		PlayerScore.gameObject.SetChildLabel( "Arcade/Label", scoreText );

		scoreText = string.Format( Localization.Get("TournamentScore"), ud.GetTournamentWinCount( selectedName ) );
		PlayerScore.gameObject.SetChildLabel( "Tournament/Label", scoreText );

        scoreText = string.Format(Localization.Get("SurvivalScore"), ud.GetSurvivalWinCount(selectedName));
        PlayerScore.gameObject.SetChildLabel("Survival/Label", scoreText);
		
		int percent = 0;
		int total = pi.Win + pi.Lose;
		if( 0 < total ) {
			// Integer percent: 7 wins and 3 losses give 70; with no games it stays 0 and avoids
			// dividing by zero.
			percent = pi.Win * 100 / total;
		}
		scoreText = string.Format( Localization.Get("TotalWinPercent"), percent, pi.Win, pi.Lose );
		PlayerScore.gameObject.SetChildLabel( "Score/Label", scoreText );

		refreshCharacterButton();
	}

	private void scrollToSlot( GameObject go ) {
		UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>( go );
		UIPanel panel = NGUITools.FindInParents<UIPanel>(go);
		
		// The centering component is turned on only for this call and turned off right after, so
		// it does not keep snapping later drags.
		center.enabled = true;
		center.CenterOn( go.transform );
		center.enabled = false;
	}

	private void RefreshCharacterSlot() {
		// Each slot child needs "Lock", "Back" and "Check" children. Only the selected slot gets
		// the check and is scrolled into view.
		for(int i = 0; i < PlayerSlot.childCount; i++) {
			Transform child = PlayerSlot.GetChild(i);
			CUserCharacter uc = CPlayerSetting.FindUserCharacter( child.name );
			bool hasIt = (null != uc) ? true : false;
			child.FindChild("Lock").gameObject.SetActive( !hasIt );
			if( hasIt ) {
                child.FindChild("Back").GetComponent<UISprite>().spriteName = "select player box_1";
			} else {
				child.FindChild("Back").GetComponent<UISprite>().spriteName = "select player box_lock_background";
			}
			
			if( child.name.CompareTo( selectedName ) == 0 ) {
				child.FindChild( "Check" ).gameObject.SetActive( true );
				scrollToSlot( child.gameObject );
			} else {
				child.FindChild( "Check" ).gameObject.SetActive( false );
			}
		}
	}

	protected override void refreshCharacterButton() {
		bool hasIt = (null != CPlayerSetting.FindUserCharacter(selectedName)) ? true : false;
		// An owned character shows the room button; one not owned shows the buy button and the
		// lock.
		RoomButton.SetActive( hasIt );
		BuyButton.SetActive( !hasIt );
		Lock.SetActive( !hasIt );
	}

	void OnDestroy() 
	{
		if(null != CMonoSingleton<CPlayerSetting>.Instance)
			{
			// Saves the last selection so it can be restored on a later visit; the null check
			// covers the settings object already being gone.
			CMonoSingleton<CPlayerSetting>.Instance.UserData.SelectedUserCharacter = CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0];
			CMonoSingleton<CPlayerSetting>.Instance.Save();
		}
	}

	public void OnButtonRoom() {
        // Records this scene so the upgrade screen knows where to return.
        CMonoSingleton<CPlayerSetting>.Instance.PrevUpgradeScene = Application.loadedLevelName;
        Application.LoadLevel("UpgradeScene");
	}

	private void onClickNewCharacter() {
	}

	private void showNewCharacter( string nation ) {
		CDialog dlg = CSingleton<CDialogMgr>.Instance.AddModal( NewCharacterDialog );
		dlg.gameObject.SetChildSprite( "Face", "L1_" + nation + "_hair" );
		dlg.gameObject.SetChildLabel( "Name", Localization.Get( nation.ToUpper() ) );
		// The reason text is cleared, leaving only the face and the localized name.
		dlg.gameObject.SetChildLabel( "Reason", string.Empty );
	}

	protected override void onOkBuyCharacter( CDialog dlg ) 
	{
		base.onOkBuyCharacter( dlg );

		Transform child = PlayerSlot.FindChild(selectedName);
		if( null != child ) {
			// After the purchase logic in the base class, the bought character's slot pops to 1.5
			// times its scale over half a second.
			iTween.PunchScale( child.gameObject, 1.5f * Vector3.one, 0.5f );
		}
	}
}
