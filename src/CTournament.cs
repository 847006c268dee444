/*
 * Runs an eight-entry knockout tournament screen whose bracket and round live in UserData, so
 * progress survives between matches. Start checks that the saved bracket belongs to the selected
 * character, fills the labels and starts jobStart. In round 1, jobStart draws a new bracket; in
 * later rounds it replays each earlier result along the bracket lines. After the final round it
 * shows the reward dialog and clears the saved progress. OnClickNext charges the entry fee in
 * round 1, picks the opponent still alive in this round and loads the match scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TalsaVan;

public class CTournament : CCommonScene
{
	public Transform[] Items;
	/// <summary>
	/// Points at the same list as UserData.TournamentTeams, so clearing or filling either one
	/// changes both. The player's team is always index 0.
	/// </summary>
	public List<TournamentTeam> Teams;
	public float showInterval = 0.5f;
	public UIButton BackButton;
	public UIButton NextButton;
	public GameObject RewardPanelPrefab;
	public Transform CheckCurrent;
	public Transform[] CheckParent;
	public UILabel WinLabel;
	public UILabel NationLabel;
	public UILabel[] PrizeLabel;

	/// <summary>
	/// Set once the final reward has been shown; it lets OnClickBack leave without asking.
	/// </summary>
	private bool isEnd = false;

	protected override void Start ()
	{
		base.Start ();

		isEnd = false; 

		Teams = CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentTeams;
		string start = CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter [0];
		// Team 0 is the player, so a different code means the saved bracket was made for another
		// character. Round 1 makes jobStart draw a new bracket.
		if( 0 < Teams.Count && start.CompareTo( Teams[0].Code ) != 0 ) {
			CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentRound = 1;
		}

		// A round above the maximum means the tournament has been played out, so there is no next
		// match.
		if( CPlayerSetting.MAX_TOURNAMENT_ROUND < CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentRound ) {
			NextButton.gameObject.SetActive( false );
		}

		int winCount = CMonoSingleton<CPlayerSetting>.Instance.UserData.GetTournamentWinCount( start );
		WinLabel.text = string.Format( Localization.Get("TournamentWinCount"), winCount );
		NationLabel.text = Localization.Get( start.ToUpper() );
		for( int i = 0; i < CPlayerSetting.MAX_TOURNAMENT_ROUND; ++i ) {
			// TournamentReward is indexed by win count, so label i shows the prize for i+1 wins.
			// Both arrays must cover MAX_TOURNAMENT_ROUND entries.
			PrizeLabel[i].text = CMonoSingleton<CPlayerSetting>.Instance.TournamentReward[i+1].ToString();
		}

		StartCoroutine( jobStart() );
	}

	IEnumerator jobStart() 
	{
		int round = CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentRound;
		if( 1 == round ) {
			startTournament();
			initItems();
		} else { 
			initItems();
			yield return StartCoroutine( jobShowResult( CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentRound ) );
			if( CPlayerSetting.MAX_TOURNAMENT_ROUND < round ) {
				NextButton.gameObject.SetActive( false );
				// Last
				CDialog dialog = CSingleton<CDialogMgr>.Instance.AddModal( RewardPanelPrefab );
				int gold = 0;
				// The bounds check gives 0 gold for a win count outside the reward table instead
				// of throwing.
				if( 0 <= Teams[0].Win && Teams[0].Win < CMonoSingleton<CPlayerSetting>.Instance.TournamentReward.Length ) {
					gold = CMonoSingleton<CPlayerSetting>.Instance.TournamentReward[Teams[0].Win];
				}
				if( 1 <= Teams[0].Win && Teams[0].Win <= CPlayerSetting.MAX_TOURNAMENT_ROUND ) {
					dialog.gameObject.SetChildActive( "Trophy" + Teams[0].Win.ToString(), true );
				}
				dialog.gameObject.SetChildActive( "Medal", false );
				dialog.gameObject.SetChildLabel( "Gold", gold.ToString() );
				// Only a player who won every round gets the winner text; any smaller win count
				// gets the entry text.
				if( Teams[0].Win == CPlayerSetting.MAX_TOURNAMENT_ROUND ) {
					dialog.gameObject.SetChildLabel( "Label", Localization.Get( "WinPrize" ) );
				} else {
					dialog.gameObject.SetChildLabel( "Label", Localization.Get( "EntryPrize" ) );
				}
				isEnd = true;
				// Resetting the round and teams and saving means the next visit starts a fresh
				// bracket.
				CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentRound = 1;
				CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentTeams.Clear();
				CMonoSingleton<CPlayerSetting>.Instance.Save();
			}
		}

		if( 1 <= round && round <= CPlayerSetting.MAX_TOURNAMENT_ROUND ) {
			CheckCurrent.gameObject.SetActive( true );
			// Round 2, for example, moves the marker to CheckParent[1].
			CheckCurrent.position = CheckParent[ round - 1 ].position;
		} else {
			CheckCurrent.gameObject.SetActive( false );
		}

		yield return null;
	}

	protected override void Update ()
	{
		base.Update ();
		if( Input.GetKeyDown( KeyCode.Escape ) ) {
			OnClickBack();
		}
	}

	private void startTournament() 
	{
		Teams.Clear();
		List<string> codeList = new List<string>();
		foreach( CCharacter chara in CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters ) {
			if( chara.code != CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0]
			 && chara.code.CompareTo("boy") != 0 )
			{
				codeList.Add( chara.code );
			}
		}
		TournamentTeam team = new TournamentTeam();
		team.Code = CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0];
		team.Win = 0;
		CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentTeams.Add( team );

		// Seven opponents are drawn without replacement, which needs at least seven codes other
		// than the player and "boy".
		for(int i = 0; i < 7; ++i) {
			team = new TournamentTeam();
			int index = Random.Range(0, codeList.Count );
			team.Code = codeList[ index ];
			team.Win = 0;

			CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentTeams.Add( team );
			codeList.RemoveAt( index );
		}
	}

	private bool checkEnd() 
	{
		// True when any team has won as many rounds as the tournament has.
		TournamentTeam win = Teams.Find ( obj => obj.Win == CPlayerSetting.MAX_TOURNAMENT_ROUND );
		return null != win;
	}

	private void initItems() 
	{
		for( int i = 0; i < Items.Length; ++i ) {
			resetItem( Items[i] );
		}
		// Leaves are filled only when there is one item per team; Items[i] shows Teams[i].
		if( Items.Length == Teams.Count ) {
			for( int i = 0; i < Items.Length; ++i ) {
				Transform item = Items[i];
				TournamentTeam team = Teams[ i ];

				item.GetComponent<UISprite>().enabled = true;
				item.GetComponent<UISprite>().spriteName = team.Code;
				item.gameObject.SetChildLabel( "Label", team.Code.ToUpper() );
			}
		}
	}

	private IEnumerator jobShowResult( int round ) 
	{
		BackButton.gameObject.SetButtonEnable( false );
		NextButton.gameObject.SetButtonEnable( false );
		// With round 3, a team with 2 wins is drawn at i=1 and i=2, each draw taking showInterval
		// seconds. The buttons stay disabled until the replay ends.
		for( int i = 1; i <= round; ++i ) {
			for( int j = 0; j < Items.Length; ++j ) {
				TournamentTeam team = Teams[ j ];
				if( i <= team.Win ) {
					setItemWin( Items[j].gameObject, team, i );
					yield return new WaitForSeconds( showInterval );
				}
			}
		}
		BackButton.gameObject.SetButtonEnable( true );
		NextButton.gameObject.SetButtonEnable( true );

		yield return null;
	}

	private void setItemWin( GameObject item, TournamentTeam team, int round ) 
	{
		Transform next = item.transform;
		// Each step climbs one bracket level, so the loop runs round times. Round 2 reaches the
		// grandparent and uses Score[0],Score[1] and then Score[2],Score[3].
		for( int j = 0; j < round; ++j ) {
			if( 0 == j ) {
				next.gameObject.SetChildLabel( "Label", team.Code.ToUpper() );
			}
			next.gameObject.SetChildColor( "LineH", Color.red );
			next.gameObject.SetChildDepth( "LineH", 4 );

			next.gameObject.SetChildColor( "LineV1", Color.red );
			next.gameObject.SetChildDepth( "LineV1", 4 );

			next.gameObject.SetChildColor( "LineV2", Color.red );
			next.gameObject.SetChildDepth( "LineV2", 4 );

			next = next.parent;
			if( null != next.GetComponent<UISprite>() ) {
				next.GetComponent<UISprite>().enabled = true;
				next.GetComponent<UISprite>().spriteName = team.Code;
				next.gameObject.SetChildLabel( "Score", string.Format("{0}:{1}", team.Score[j*2], team.Score[j*2+1] ) );
			}
		}
	}

	private void resetItem( Transform t ) 
	{
		UISprite sprite = t.gameObject.GetComponent<UISprite>();
		if( null != sprite ) {
			sprite.enabled = false;
		}
		if( null != t.FindChild( "Label" ) ) {
			t.gameObject.SetChildLabel( "Label", string.Empty );
		}

		if( null != t.parent ) {
			// Recurses up to the scene root, so every level of the bracket is hidden and blanked.
			// Ancestors shared by several leaves are reset once per leaf.
			resetItem( t.parent );
		}
	}

	private void onConfirmExit( CDialog dlg ) 
	{
		// Changes the round and teams in memory and returns to the character screen.
		CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentRound = 1;
		CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentTeams.Clear();
		Application.LoadLevel( "CharacterScene" );
	}

	public void OnClickBack() 
	{
		// Before the end, leaving asks for confirmation; after the reward it exits at once.
		if( !isEnd ) {
			CSingleton<CDialogMgr>.Instance.ShowCommon( Localization.Get("Warning"), Localization.Get("TournamentExit"), onConfirmExit, null, CDialog.ButtonType.YES_NO );
		} else {
			onConfirmExit( null );
		}
	}

	public void OnClickNext() 
	{
		// Entry fee
		if( 1 == CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentRound ) {
			// The 50-gold fee is taken only in round 1; with less gold, the refill offer is shown
			// and the match does not start.
			if( CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold < 50 ) {
				CSingleton<CDialogMgr>.Instance.ShowCommon( Localization.Get("Information"),  Localization.Get("StoreNotEnoughGold"), OnClickRefillGold, null, CDialog.ButtonType.YES_NO );
				return;
			}
			
			CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold -= 50;
			CMonoSingleton<CPlayerSetting>.Instance.Save();
		}

		string rival = "usa";

		for( int i = 1; i < Teams.Count; ++i ) {
			// An opponent with round-1 wins is still alive; in round 2, for example, that is the
			// first one with 1 win. "usa" is used if none matches.
			if( Teams[i].Win + 1 == CMonoSingleton<CPlayerSetting>.Instance.UserData.TournamentRound ) {
				rival = Teams[i].Code;
				break;
			}
		}
		
		CMonoSingleton<CPlayerSetting>.Instance.InitPlayer();
		// Slot 0 keeps the player's character and slot 1 gets the opponent.
		CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[1] = rival;
		CMonoSingleton<CPlayerSetting>.Instance.GameTimeMinute = 2;
		Application.LoadLevel ("GameScene");
	}
}
