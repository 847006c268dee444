/*
 * Drives the start menu by clicks and keys: the mode locks and gem unlocks, the options volumes,
 * the quit prompt, the like-page bonus and the Google Play dialog, including a dialog queued
 * behind it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class StartSceneTests
{
	[Fact]
	public void ShowsTheVersionAndLocksTheClosedModes()
	{
		Boot();
		Assert.Equal("VER 1.0.0", Text("VersionLabel"));
		// A new profile opens only arcade mode.
		Assert.False(Active("ArcadeButton/Lock"));
		Assert.True(Active("TournamentButton/Lock") && Active("SurvivalButton/Lock") && Active("QuickButton/Lock"));
		Assert.False(Active("LiteLabel"));
		NoErrors();
	}

	[Fact]
	public void ArcadeGoesStraightToCharacterSelection()
	{
		Boot();
		Click("ArcadeButton");
		Assert.Equal(GameMode.ArcadeMode, Setting.Mode);
		Assert.Contains("CharacterScene", Output.ToString());
	}

	[Fact]
	public void ALockedModeIsBoughtWithGemsOrSendsToTheStore()
	{
		Boot();
		Click("SurvivalButton");
		Assert.Equal("Survival", Text("UnlockDialog(Clone)/Title/Label"));
		// Survival costs 10 gems; with none, OK offers the store, opened on the gem tab and set to
		// return here.
		Assert.Equal("10", Text("UnlockDialog(Clone)/GemPrice"));
		Click("UnlockDialog(Clone)/OkButton");
		Assert.Equal("Not enough gems. Go to the store?", Text("CommonDialog(Clone)/Message"));
		Click("CommonDialog(Clone)/OkButton");
		Assert.Contains("StoreScene", Output.ToString());
		Assert.Equal(StoreCategory.Gem, Setting.StoreSelect);
		Assert.Equal("StartScene", Setting.PrevStoreScene);

		Boot();
		User.Gem = 12;
		Click("SurvivalButton");
		Click("UnlockDialog(Clone)/OkButton");
		Assert.True(User.SurvivalUnlock);
		// 12 gems minus 10 leaves 2, and the unlock lasts through a restart.
		Assert.Equal(2, User.Gem);
		Assert.False(Active("SurvivalButton/Lock"));
		Restart();
		Assert.False(Active("SurvivalButton/Lock"));
		Assert.Equal(2, User.Gem);
	}

	[Fact]
	public void OptionVolumesApplyLiveAndOkKeepsWhileCancelRollsBack()
	{
		Boot();
		AudioSource music = CAudioMgr.Instance.GetComponent<AudioSource>();
		Click("OptionButton");
		Assert.Equal("Cancel", Text("OptionPanel(Clone)/CancelButton/Label"));
		Scenes.Find("MusicSlider").GetComponent<UISlider>().value = 0.3f;
		EngineHost.Run(0.1f);
		// Moving the slider sets the volume at once; Cancel puts back the saved 1.0.
		Assert.Equal(0.3f, music.volume);
		Click("OptionPanel(Clone)/CancelButton");
		Assert.Equal(1f, User.MusicVolume);
		Assert.Equal(1f, music.volume);

		Click("OptionButton");
		Scenes.Find("SoundSlider").GetComponent<UISlider>().value = 0.4f;
		EngineHost.Run(0.1f);
		// OK saves the new sound volume, which then survives a restart.
		Click("OptionPanel(Clone)/OkButton");
		Restart();
		Assert.Equal(0.4f, User.SoundVolume);
	}

	[Fact]
	public void EscapeAsksBeforeQuitting()
	{
		Boot();
		EngineHost.Key(KeyCode.Escape);
		EngineHost.Run(0.1f);
		Assert.Equal("Exit?", Text("CommonDialog(Clone)/Message"));
		Click("CancelButton");
		// Cancel keeps the game running; OK on a second prompt quits.
		Assert.False(EngineHost.Quitted);
		EngineHost.Key(KeyCode.Escape);
		EngineHost.Run(0.1f);
		Click("OkButton");
		Assert.True(EngineHost.Quitted);
	}

	[Fact]
	public void TheLikePageBonusPaysOnce()
	{
		Boot();
		Click("FacebookButton");
		Click("CommonDialog(Clone)/OkButton");
		// The bonus pays 1000 gold once, and a second click shows no dialog and pays nothing.
		Assert.Equal(1000, User.Gold);
		Assert.Contains("OpenURL http://m.facebook.com/", Output.ToString());
		Assert.Equal("Thank you! +1000 Gold!", Text("CommonDialog(Clone)/Message"));
		Click("OkCenterButton");
		Click("FacebookButton");
		Assert.False(Active("CommonDialog(Clone)"));
		Assert.Equal(1000, User.Gold);
	}

	[Fact]
	public void GooglePlayDialogLogsInAndOut()
	{
		Boot();
		Click("GameCenterButton");
		Assert.False(Active("GooglePlayDialog(Clone)/LogoutButton"));
		// Logging in closes the dialog and turns on auto-login; logging out turns it off.
		Click("GooglePlayDialog(Clone)/LoginButton");
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
		Assert.True(User.GooglePlayAutoLogin);
		Assert.False(Active("GooglePlayDialog(Clone)"));
		Click("GameCenterButton");
		Assert.False(Active("GooglePlayDialog(Clone)/LoginButton"));
		Click("GooglePlayDialog(Clone)/LeaderButton");
		Assert.Contains("Leaderboards:", Output.ToString());
		Click("GameCenterButton");
		Click("GooglePlayDialog(Clone)/LogoutButton");
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.state);
		Assert.False(User.GooglePlayAutoLogin);
	}

	[Fact]
	public void ADialogQueuedBehindGooglePlayKeepsTheGamePausedAfterLeader()
	{
		Boot();
		Click("GameCenterButton");
		// The exit prompt is queued behind the Google Play dialog and shows once the leaderboard
		// button closes that dialog.
		EngineHost.Key(KeyCode.Escape);
		EngineHost.Run(0.1f);
		Click("GooglePlayDialog(Clone)/LeaderButton");
		Assert.Equal("Exit?", Text("CommonDialog(Clone)/Message"));
		// Time stays stopped, and exactly one popup is active.
		Assert.Equal(0f, Time.timeScale);
		Assert.Single(Scenes.Find("PopupPanel").transform.Cast<Transform>(), t => t.gameObject.activeSelf);
	}
}
