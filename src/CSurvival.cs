/*
 * Runs the survival lobby: it shows the player's nation and records, then spins a
 * slot-machine-style grid of opponents. A spin shuffles the opponent order, rebuilds the grid,
 * then animates random faces with shrinking delays before settling on the shuffled order. The
 * settled order is written to SurvivalNations and SurvivalStat in CPlayerSetting, which
 * OnClickNext uses to start the game. A reward dialog for a finished round can run before the
 * first spin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalsaVan;
using UnityEngine;

public class CSurvival : CCommonScene 
{
	public GameObject PlayerSlot;
	public UIGrid Grid;
	public GameObject ItemPrefab;
	public GameObject WinPrefab;
	public UIButton SpinButton;
	public UIButton NextButton;
	public float SpinInterval = 0.5f;
	public float SpinRatio = 0.9f;
	/// <summary>
	/// Gold shown per opponent slot; slot i uses entry i + 1, so entry 0 is not shown and at most
	/// 15 opponents have a value.
	/// </summary>
	public static int[] RewardGold =
		{
		0,10,20,30,50,70,100,130,160,200,250,300,350,400,450,500
		};

	public UILabel RecordLabel;
	public UILabel NationLabel;
	public UILabel WinLabel;
	public UILabel MedalScore;
	public GameObject RewardPanelPrefab;
	
	/// <summary>
	/// Character indexes in the order they were drawn.
	/// </summary>
	List<int> opponents = new List<int>();
	
	protected override void Start() 
	{
		base.Start();
		
		NextButton.isEnabled = false;
		
		string nation = CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0];
		
		int record = CMonoSingleton<CPlayerSetting>.Instance.UserData.GetSurvivalBestRound(nation);
		int win = CMonoSingleton<CPlayerSetting>.Instance.UserData.GetSurvivalWinCount(nation);
 		
		NationLabel.text =  Localization.Get(nation.ToUpper());
		WinLabel.text = string.Format(Localization.Get("SurvivalWins"), win);
		MedalScore.text = win.ToString();
		
		string recordText = string.Format( Localization.Get("SurvivalRecord"), record );
		RecordLabel.text = recordText;

		PlayerSlot.SetChildLabel( "Back/Label", nation.ToUpper() );
		PlayerSlot.SetChildSprite( "Back/Face", "L1_" + nation.ToLower() + "_hair" );
		PlayerSlot.SetChildSprite( "Back/Label/Flag", nation.ToLower() );
		
		if( CMonoSingleton<CPlayerSetting>.Instance.SurvivalShowReward )
		{
			CDialog dlg = CDialogMgr.Instance.AddModal( RewardPanelPrefab );
			dlg.gameObject.SetChildActive( "Trophy3", false );
			dlg.gameObject.SetChildActive( "Trophy2", false );
			dlg.gameObject.SetChildActive( "Trophy1", false );
			dlg.gameObject.SetChildActive( "Medal", true );
			dlg.gameObject.SetChildLabel( "Medal/Round", CMonoSingleton<CPlayerSetting>.Instance.SurvivalRound.ToString() );
			// Round count at or above the number of survival nations shows the prize text;
			// otherwise the round-clear text.
			if( CMonoSingleton<CPlayerSetting>.Instance.SurvivalNations.Count <= CMonoSingleton<CPlayerSetting>.Instance.SurvivalRound )
			{
				dlg.gameObject.SetChildLabel( "Label", Localization.Get("WinPrize") );
				dlg.gameObject.SetChildLabel( "Gold", CMonoSingleton<CPlayerSetting>.Instance.SurvivalReward.ToString() );
			}
			else
			{
				dlg.gameObject.SetChildLabel( "Label", Localization.Get("RoundClear") );
				dlg.gameObject.SetChildLabel( "Gold", CMonoSingleton<CPlayerSetting>.Instance.SurvivalReward.ToString() );
			}
			// The spin starts only after the reward dialog's OK; with no reward to show it starts
			// at once.
			dlg.eventButtonOk += spin;
		}
		else
		{
			spin(null);
		}		
	}
	
	/// <summary>
	/// Each respin costs 10 gold; jobShowSpin re-enables the button only when at least 10 gold
	/// remain.
	/// </summary>
	public void OnClickSpin()
	{
		CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold -= 10;
		CMonoSingleton<CPlayerSetting>.Instance.Save();
		
		spin(null);
	}
	
	void spin( CDialog dlg )
	{
		SpinButton.isEnabled = false;
		
		shuffleOpponents();
		
		addOpponent();
		
		StartCoroutine( jobShowSpin() );
	}
	
	/// <summary>
	/// Draws without replacement to build a random order of indexes 0 to Characters.Count - 2;
	/// index Characters.Count - 1 never appears. Example: with 5 characters, count is 4 and
	/// opponents becomes an order of 0, 1, 2 and 3.
	/// </summary>
	void shuffleOpponents()
	{
		int count = CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters.Count - 1;
		opponents.Clear();
		List<int> indexes = new List<int>();
		for( int i = 0; i < count; ++i )
		{
			indexes.Add(i);
		}
		while( 0 < count )
		{
			int random = UnityEngine.Random.Range( 0, count );
			opponents.Add( indexes[random] );
			indexes.RemoveAt(random);
			--count;
		}
	}
	
	/// <summary>
	/// With the default settings the delay goes 0.5, 0.45, 0.405 and so on, for 38 random passes
	/// lasting about 4.9 seconds in total, before the real opponents are shown.
	/// </summary>
	IEnumerator jobShowSpin()
	{
		float interval = SpinInterval;

		// Spin all
		while( 0.01f < interval )
		{
			for( int i = 0; i < opponents.Count; ++i )
			{
				GameObject itemObject = Grid.transform.GetChild(i).gameObject;
				// Integer Random.Range excludes its upper bound, so these faces come from the same
				// indexes as the shuffle.
				int index = UnityEngine.Random.Range( 0, CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters.Count - 1 );
				CCharacter character = CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters[index];				
				itemObject.SetChildSprite( "Back/Face", "L1_" + character.code + "_hair" );
				itemObject.SetChildLabel( "Back/Label", character.code.ToUpper() );
				itemObject.SetChildSprite( "Back/Label/Flag", character.code.ToLower() );
			}
			yield return new WaitForSeconds(interval);
			interval *= SpinRatio;
		}

		CMonoSingleton<CPlayerSetting>.Instance.SurvivalNations.Clear();
		CMonoSingleton<CPlayerSetting>.Instance.SurvivalStat.Clear();
		int stat = 4;
		for( int i = 0; i < opponents.Count; ++i )
		{
			GameObject itemObject = Grid.transform.GetChild(i).gameObject;
			int index = opponents[i];
			CCharacter character = CMonoSingleton<CPlayerSetting>.Instance.GameData.Characters[index];
			itemObject.SetChildSprite( "Back/Face", "L1_" + character.code + "_hair" );
			itemObject.SetChildLabel( "Back/Label", character.code.ToUpper() );
			itemObject.SetChildSprite( "Back/Label/Flag", character.code.ToLower() );
			itemObject.SetChildLabel( "GoldLabel", RewardGold[i+1].ToString() );
			// Values by slot: 7, 8, 9, then 10 for the fourth slot and every slot after it.
			stat = Mathf.Clamp( 7 + i, 7, 10 );
			CMonoSingleton<CPlayerSetting>.Instance.SurvivalStat.Add( stat );
			CMonoSingleton<CPlayerSetting>.Instance.SurvivalNations.Add( character.code );
		}
		
		
		yield return new WaitForSeconds(0.3f);
		
		NextButton.isEnabled = true;
		if( 10 <= CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold )
			SpinButton.isEnabled = true;
	}

	/// <summary>
	/// Adds one item per opponent and then the win item, so child i matches opponents[i] in
	/// jobShowSpin.
	/// </summary>
	void addOpponent()
	{
		Grid.transform.DestroyChildren();
		Grid.enabled = true;
		for( int i = 0; i < opponents.Count; ++i )
		{
			NGUITools.AddChild(Grid.gameObject, ItemPrefab);
		}
		NGUITools.AddChild(Grid.gameObject, WinPrefab);
		
		Grid.Reposition();
	}

	protected override void Update()
	{
		base.Update();
		
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			OnClickBack();
		}
	}
	
	public void OnClickBack()
	{
		Application.LoadLevel( "CharacterScene" );
	}
	
	/// <summary>
	/// Entry costs 50 gold; with less, a yes/no dialog offers a gold refill instead.
	/// </summary>
	public void OnClickNext()
	{
		if( CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold < 50 )
		{
			CDialogMgr.Instance.ShowCommon( Localization.Get("Information"), Localization.Get("StoreNotEnoughGold"), OnClickRefillGold, null, CDialog.ButtonType.YES_NO );
			return;
		}
		
		CMonoSingleton<CPlayerSetting>.Instance.UserData.Gold -= 50;
		CMonoSingleton<CPlayerSetting>.Instance.Save();
		CMonoSingleton<CPlayerSetting>.Instance.Mode = GameMode.SurvivalMode;
		// The first settled opponent becomes the match opponent.
		CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[1] = CMonoSingleton<CPlayerSetting>.Instance.SurvivalNations[0];
		CMonoSingleton<CPlayerSetting>.Instance.InitPlayer();
		Application.LoadLevel( "GameScene" ); 
	}
}
