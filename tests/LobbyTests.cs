/*
 * Drives the lobby scenes end to end through the TestGame helpers. Each test calls Boot first,
 * then moves between scenes by clicking named objects or calling Load, and reads back labels,
 * active flags and the shared User and Setting values. Paths name objects below a scene root, and
 * "(Clone)" marks dialogs and panels made at run time. Time-based behaviour such as countdowns,
 * spins and replays is advanced with EngineHost.Run. A scene beyond this lobby is detected in the
 * Output text rather than in loadedLevelName.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Character selection: the slot grid, the first-run dialog, buying characters and the buttons that
/// lead out of the scene.
/// </summary>
public class CharacterSceneTests
{
	[Fact]
	public void SlotsShowTheSelectedCharacterAndNewOnesOnce()
	{
		Boot();
		Click("ArcadeButton");
		Assert.Equal("CharacterScene", Application.loadedLevelName);
		Assert.Equal(15, Scenes.Find("PlayerSlotGrid").transform.childCount);
		Assert.Equal("Korea Republic", Text("NewCharacterDialog(Clone)/Name"));
		Click("NewCharacterDialog(Clone)/OkButton");
		// Reloading after OK shows whether the new-character dialog is remembered; it must not
		// open a second time.
		Load("CharacterScene");
		Assert.False(Active("NewCharacterDialog(Clone)"));

		User.GetPlayInfo("usa").Win = 2;
		User.GetPlayInfo("usa").Lose = 1;
		Click("PlayerSlotGrid/usa");
		Assert.Equal("usa", Setting.SelectedCharacter[0]);
		Assert.Equal("United States", Text("PlayerFullName"));
		// 2 wins out of 3 games is 66.67%, which must show as 66: the percentage is cut down, not
		// rounded up to 67.
		Assert.Equal("Win 66% (2W 1L)", Text("PlayerScore/Score/Label"));
		// The first stat bar of usa is expected at a fill of 1/8, which matches the "x/8" stat
		// scale used by the upgrade scene.
		Assert.Equal(1f / 8, Scenes.Find("StatCell_1/Bar").GetComponent<UIProgressBar>().value);
		Assert.True(Active("BuyButton") && Active("UI Root/Lock"));
		Assert.False(Active("RoomButton"));
		Assert.True(Active("PlayerSlotGrid/usa/Check"));
		NoErrors();
	}

	[Fact]
	public void CharactersAreBoughtWithGemsOrTheGemStoreIsOffered()
	{
		Boot();
		Click("ArcadeButton");
		Click("NewCharacterDialog(Clone)/OkButton");
		Click("PlayerSlotGrid/jpn");
		Click("BuyButton");
		Assert.Equal("20", Text("UnlockDialog(Clone)/Price"));
		Click("UnlockDialog(Clone)/OkButton");
		Assert.Equal("Not enough gems. Go to the store?", Text("CommonDialog(Clone)/Message"));
		Click("CommonDialog(Clone)/OkButton");
		Assert.Equal("StoreScene", Application.loadedLevelName);
		// The store is expected to remember which scene opened it, so that its back button can
		// return there.
		Assert.Equal("CharacterScene", Setting.PrevStoreScene);

		User.Gem = 25;
		Load("CharacterScene");
		Click("PlayerSlotGrid/jpn");
		Click("BuyButton");
		Click("UnlockDialog(Clone)/OkButton");
		// A bought character must start with its level-1 head item equipped.
		Assert.Equal("LV1_HEAD_ITEM_jpn", CPlayerSetting.FindUserCharacter("jpn").Head);
		// 25 gems minus the 20-gem price leaves 5, both in User.Gem and on the label.
		Assert.Equal(5, User.Gem);
		Assert.Equal("5", Text("GemLabel"));
		Assert.True(Active("RoomButton"));
		Assert.True(Scenes.Find("FxBuyCharacter").GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void NextFollowsTheModeWhileRoomAndBackLeave()
	{
		// Each mode gets a fresh Boot, so the Next target depends only on Setting.Mode and not on
		// leftovers from the previous pass.
		foreach (var (mode, scene) in new[] { (GameMode.ArcadeMode, "LeagueScene"), (GameMode.SurvivalMode, "SurvivalScene"), (GameMode.Tournament, "Tournament") })
		{
			Boot();
			Load("CharacterScene");
			Setting.Mode = mode;
			Click("NextButton");
			Assert.Equal(scene, Application.loadedLevelName);
		}
		// No Boot here: the state left by the last loop pass, in tournament mode, carries on into
		// the room, back and escape checks.
		Load("CharacterScene");
		Click("RoomButton");
		Assert.Equal("UpgradeScene", Application.loadedLevelName);
		Click("BackButton");
		Assert.Equal("CharacterScene", Application.loadedLevelName);
		EngineHost.Key(KeyCode.Escape);
		// The key press only has an effect once frames run, and LoadLevel defers the change to the
		// end of a frame, so time must pass before the level name is checked.
		EngineHost.Run(0.2f);
		Assert.Equal("StartScene", Application.loadedLevelName);
		Load("HelpScene");
		Click("HomeButton");
		Assert.Equal("StartScene", Application.loadedLevelName);
	}
}

/// <summary>
/// The upgrade room: stat upgrades paid in gold and costumes bought or equipped per slot.
/// </summary>
public class UpgradeSceneTests
{
	[Fact]
	public void StatsUpgradeForGoldUpToTheCharactersMaximum()
	{
		Boot();
		User.Gold = 45;
		Load("UpgradeScene");
		Assert.Equal("10", Text("2_SHOOT/Button/Label"));
		Click("2_SHOOT/Button");
		Assert.Equal(35, User.Gold);
		Assert.Equal("2/8", Text("2_SHOOT/Value"));
		Assert.Equal("30", Text("2_SHOOT/Button/Label"));
		Assert.Equal(Localization.Get("SHOOT"), Text("CommentLabel"));
		Click("2_SHOOT/Button");
		Click("2_SHOOT/Button");
		Assert.Equal(5, User.Gold);
		Assert.Equal("Not enough gold. Go to the store?", Text("CommonDialog(Clone)/Message"));
		Click("CommonDialog(Clone)/OkButton");
		Assert.Equal("StoreScene", Application.loadedLevelName);
		Assert.Equal(StoreCategory.Gold, Setting.StoreSelect);

		// Speed is set one below the maximum of 8, so a single click reaches the cap; its cost of
		// 200 is the only gold taken.
		CPlayerSetting.FindUserCharacter("kor").upgrade.values[0] = 7;
		User.Gold = 1000;
		Load("UpgradeScene");
		Click("1_SPEED/Button");
		Assert.Equal("8/8", Text("1_SPEED/Value"));
		Assert.True(Active("1_SPEED/Button/MaxLabel"));
		// At the cap the button must reject the click, which EngineHost.Click reports as false,
		// and gold must stay at 800.
		Assert.False(EngineHost.Click(Scenes.Find("1_SPEED/Button")));
		Assert.Equal(1000 - 200, User.Gold);
	}

	[Fact]
	public void CostumesListPerSlotEquipWhenOwnedAndBuyWhenNot()
	{
		Boot();
		Load("UpgradeScene");
		// The names are sorted before comparing, so the child order of the grid does not matter
		// here.
		Assert.Equal(new[] { "LV1_HEAD_ITEM_kor", "LV2_HEAD_ITEM_kor" },
			Scenes.Find("HeadGrid").transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
		Assert.True(Active("GloveGrid/LV1_GLOVE_ITEM_basic/Check"));
		Assert.True(Active("Player/RightHand/GLOVE_RIGHT(Clone)"));

		Click("GloveGrid/LV2_GLOVE_ITEM_pro");
		Assert.True(Active("CostumeDetail/BuyButton"));
		Assert.Equal("300", Text("CostumeDetail/Price/Label"));
		Assert.False(Active("GloveGrid"));
		Click("CostumeDetail/BuyButton");
		Assert.Equal("Not enough gold. Go to the store?", Text("CommonDialog(Clone)/Message"));
		Click("CommonDialog(Clone)/CancelButton");

		// The 300-gold price is paid exactly, leaving 0. After the purchase the detail panel
		// closes and the check mark moves to the new glove.
		User.Gold = 300;
		Click("CostumeDetail/BuyButton");
		Assert.Equal(0, User.Gold);
		Assert.True(CPlayerSetting.HasEquip("LV2_GLOVE_ITEM_pro", "kor"));
		Assert.False(Active("CostumeDetail"));
		Assert.True(Active("GloveGrid/LV2_GLOVE_ITEM_pro/Check"));
		Assert.False(Active("GloveGrid/LV1_GLOVE_ITEM_basic/Check"));

		Click("GloveGrid/LV1_GLOVE_ITEM_basic");
		Assert.True(CPlayerSetting.HasEquip("LV1_GLOVE_ITEM_basic", "kor"));
		// Equipping an owned costume is expected to leave the player's Animator in the "Equip"
		// state.
		Assert.Equal("Equip", Scenes.Find("UI Root/Player").GetComponent<Animator>().state);
		NoErrors();
	}
}

/// <summary>
/// The store: product lists and prices, gold bought with gems, and billed purchases that answer or
/// time out.
/// </summary>
public class StoreSceneTests
{
	/// <summary>
	/// Reaches the store through the gem refill button of the character scene. The callers run Boot
	/// first.
	/// </summary>
	static void OpenStore()
	{
		Load("CharacterScene");
		Click("RefillGem");
		Assert.Equal("StoreScene", Application.loadedLevelName);
	}

	[Fact]
	public void ProductsLoadAndThePreselectedCharacterIsOffered()
	{
		Boot();
		Load("CharacterScene");
		Click("NewCharacterDialog(Clone)/OkButton");
		Click("PlayerSlotGrid/usa");
		Click("BuyButton");
		Click("UnlockDialog(Clone)/StoreButton");
		Assert.Equal("StoreScene", Application.loadedLevelName);
		Assert.False(Active("WaitDialog(Clone)"));
		Assert.Equal("US$1.99", Text("GemGrid/id1_gem_20_0/Price/Label"));
		Assert.Equal("+10%", Text("GemGrid/id2_gem_33_10/Bonus"));
		Assert.Equal("2,000", Text("GoldGrid/ID_GOLD2000/Gold"));
		// The store grid holds 14 characters, one fewer than the 15 slots of the character grid.
		Assert.Equal(14, Scenes.Find("CharacterGrid").transform.childCount);
		Assert.True(Active("CharacterGrid/id_chr_usa_1/Lock"));
		Assert.True(Scenes.Find("CharacterTab").GetComponent<UIToggle>().value);
		Assert.Equal("Buy USA?", Text("BuyDialog(Clone)/Message"));
		Click("BuyDialog(Clone)/CancelButton");
		Click("BackButton");
		Assert.Equal("CharacterScene", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void GoldIsBoughtWithGems()
	{
		Boot();
		OpenStore();
		Click("GoldGrid/ID_GOLD3000");
		Assert.Equal("Not enough gems. Go to the store?", Text("CommonDialog(Clone)/Message"));
		Click("CommonDialog(Clone)/OkButton");
		Assert.True(Scenes.Find("GemTab").GetComponent<UIToggle>().value);

		User.Gem = 35;
		Click("GoldGrid/ID_GOLD3000");
		Assert.Equal("30", Text("BuyDialog(Clone)/GemPrice"));
		Click("BuyDialog(Clone)/OkButton");
		Assert.Equal(3000, User.Gold);
		Assert.Equal(5, User.Gem);
		Assert.Equal("3,000", Text("GoldLabel"));
	}

	[Fact]
	public void BillingGivesNothingUnpaidAndTheProductWhenPaid()
	{
		Boot();
		OpenStore();
		Click("GemGrid/id1_gem_20_0");
		Click("BuyDialog(Clone)/OkButton");
		Assert.Equal(0, User.Gem);

		AndroidInAppPurchaseManager.instance.ApproveNextPurchase();
		Click("GemGrid/id1_gem_20_0");
		Click("BuyDialog(Clone)/OkButton");
		Assert.Equal(20, User.Gem);

		Click("CharacterGrid/id_chr_usa_1");
		Click("BuyDialog(Clone)/OkButton");
		Assert.Null(CPlayerSetting.FindUserCharacter("usa"));
		AndroidInAppPurchaseManager.instance.ApproveNextPurchase();
		Click("CharacterGrid/id_chr_usa_1");
		Click("BuyDialog(Clone)/OkButton");
		Assert.NotNull(CPlayerSetting.FindUserCharacter("usa"));
		Assert.Equal("United States", Text("NewCharacterDialog(Clone)/Name"));
		Assert.False(Active("CharacterGrid/id_chr_usa_1/Lock"));
		// Buying a character is billed through the purchase, not paid in gems, so the 20 gems from
		// the earlier purchase stay.
		Assert.Equal(20, User.Gem);
	}

	[Fact]
	public void TheCountdownEndsInAnErrorWhenBillingNeverAnswers()
	{
		Boot();
		AndroidInAppPurchaseManager.instance.StopAnswering();
		OpenStore();
		Assert.Equal("7", Text("WaitDialog(Clone)/CountDown"));
		EngineHost.Run(3.05f);
		// After 3.05 s the count shows 7 - 3 = 4. The further 4 s pass the 7-second mark, so the
		// dialog has closed.
		Assert.Equal("4", Text("WaitDialog(Clone)/CountDown"));
		EngineHost.Run(4f);
		Assert.False(Active("WaitDialog(Clone)"));
		Assert.Equal("Error Store", Text("CommonDialog(Clone)/Message"));
	}
}

/// <summary>
/// League choice and the arcade or quick start that follows it.
/// </summary>
public class LeagueAndArcadeTests
{
	[Fact]
	public void LeaguesOpenByProgressAndKeepTheSavedChoice()
	{
		Boot();
		CCharacterPlayInfo info = User.GetPlayInfo("kor");
		info.ArcadeLeage = 1;
		info.ArcadeStage = new[] { 5, 2, 0 };
		Setting.SelectedArcadeLeague = 2;
		Load("LeagueScene");
		Assert.Equal("5 / 5", Text("League1/Stage"));
		Assert.Equal("2 / 5", Text("League2/Stage"));
		Assert.True(Active("League3/Lock"));
		Assert.False(Active("League2/Lock"));
		Assert.True(Scenes.Find("League2").GetComponent<UIToggle>().value);
		// A locked league must reject the click.
		Assert.False(EngineHost.Click(Scenes.Find("League3")));
		Click("League1");
		Assert.Equal(1, Setting.SelectedArcadeLeague);
		Assert.False(Scenes.Find("League2").GetComponent<UIToggle>().value);

		Setting.SelectedArcadeLeague = 3;
		Load("LeagueScene");
		Assert.True(Scenes.Find("League1").GetComponent<UIToggle>().value);
		Assert.Equal(1, Setting.SelectedArcadeLeague);
	}

	[Fact]
	public void ArcadePlaysTheStageAfterTheLastClearedAgainstItsNation()
	{
		Boot();
		User.GetPlayInfo("kor").ArcadeLeage = 1;
		User.GetPlayInfo("kor").ArcadeStage[1] = 2;
		Setting.SelectedArcadeLeague = 2;
		Load("LeagueScene");
		Click("NextButton");
		Assert.Equal("ArcadeScene", Application.loadedLevelName);
		// Two stages are cleared in league 2, so the next one, stage 3, is played. Its opponent is
		// fixed per stage, here rsa.
		Assert.Equal(3, Setting.SelectedArcadeStage);
		Assert.Equal("League 2 - Stage 3", Text("StageLabel"));
		Assert.Equal("rsa", Setting.SelectedCharacter[1]);
		Assert.Equal("South Africa", Text("OpponentFlag/Label"));
		// Button 2 is switched off before Next to check that starting the match turns it back on.
		Setting.ButtonEnable[2] = false;
		Click("NextButton");
		Assert.True(Setting.ButtonEnable[2]);
		Assert.Contains("GameScene", Output.ToString());
	}

	[Fact]
	public void QuickListsEachLevelAndStartsTheChosenOne()
	{
		Boot();
		User.QuickUnlock = true;
		Click("QuickButton");
		Assert.Equal(new[] { "Easy", "Normal", "Hard", "Expert" },
			Scenes.Find("QuickGrid").transform.Cast<Transform>().Select(t => t.name));
		Click("QuickGrid/Hard");
		Assert.Equal(3, Setting.SelectedQuick.level);
		Assert.Contains("GameScene", Output.ToString());
	}
}

/// <summary>
/// Survival spins and rewards, and the tournament draw, fee, replay, prize and leave flow.
/// </summary>
public class SurvivalAndTournamentTests
{
	[Fact]
	public void SurvivalSpinsTheOpponentsAndChargesToPlay()
	{
		Boot();
		User.Gold = 65;
		Load("SurvivalScene");
		Assert.False(Scenes.Find("NextButton").GetComponent<UIButton>().isEnabled);
		EngineHost.Run(6f);
		Assert.Equal(15, Setting.SurvivalNations.Count);
		// The drawn opponents must never include the "boy" entry.
		Assert.DoesNotContain("boy", Setting.SurvivalNations);
		Assert.Equal(Setting.SurvivalNations[14].ToUpper(), Scenes.Find("SurvivalGrid").transform.GetChild(14).gameObject.transform.FindChild("Back/Label").GetComponent<UILabel>().text);
		Assert.True(Scenes.Find("SpinButton").GetComponent<UIButton>().isEnabled);
		Click("SpinButton");
		Assert.Equal(55, User.Gold);
		EngineHost.Run(6f);
		Click("NextButton");
		Assert.Equal(5, User.Gold);
		Assert.Equal(GameMode.SurvivalMode, Setting.Mode);
		// The first nation drawn becomes the opponent.
		Assert.Equal(Setting.SurvivalNations[0], Setting.SelectedCharacter[1]);
		Assert.Contains("GameScene", Output.ToString());
	}

	[Fact]
	public void SurvivalShowsTheRewardAfterARun()
	{
		Boot();
		Setting.SurvivalShowReward = true;
		Setting.SurvivalRound = 3;
		Setting.SurvivalReward = 30;
		// Four entries are left over from a past run. After the reward is dismissed and the spin
		// runs, the list must hold exactly 15, so it is refilled and not appended to 19.
		Setting.SurvivalNations.AddRange(new[] { "a", "b", "c", "d" });
		Load("SurvivalScene");
		Assert.Equal("Round clear", Text("RewardPanel(Clone)/Label"));
		Assert.Equal("3", Text("RewardPanel(Clone)/Medal/Round"));
		Assert.Equal("30", Text("RewardPanel(Clone)/Gold"));
		Assert.False(Active("RewardPanel(Clone)/Trophy1"));
		Click("RewardPanel(Clone)/OkButton");
		EngineHost.Run(6f);
		Assert.Equal(15, Setting.SurvivalNations.Count);
	}

	[Fact]
	public void TournamentDrawsEightTakesTheFeeAndFindsTheRival()
	{
		Boot();
		User.Gold = 60;
		Load("Tournament");
		Assert.Equal(8, User.TournamentTeams.Count);
		Assert.Equal("kor", User.TournamentTeams[0].Code);
		Assert.Equal(8, User.TournamentTeams.Select(t => t.Code).Distinct().Count());
		Assert.Equal(User.TournamentTeams[5].Code, Scenes.Find("Item6").GetComponent<UISprite>().spriteName);
		Assert.Equal("50", Text("Prize2"));
		Click("NextButton");
		Assert.Equal(10, User.Gold);
		// The first opponent is team index 1, the one paired with kor in the first quarter-final.
		Assert.Equal(User.TournamentTeams[1].Code, Setting.SelectedCharacter[1]);
		Assert.Contains("GameScene", Output.ToString());

		Load("Tournament");
		Click("NextButton");
		Assert.Equal("Not enough gold. Go to the store?", Text("CommonDialog(Clone)/Message"));
	}

	[Fact]
	public void TournamentReplaysResultsAndPaysTheFinal()
	{
		Boot();
		Load("Tournament");
		// Records a 2:1 win for the current match before the scene is reloaded to replay it.
		Setting.ProcessTounament(2, 1, false, true);
		Load("Tournament");
		Assert.False(Scenes.Find("Quarter4").GetComponent<UISprite>().enabled);
		// Results are revealed over time, so the last quarter-final sprite stays hidden until
		// about 2.5 s have passed.
		EngineHost.Run(2.5f);
		Assert.True(Scenes.Find("Quarter4").GetComponent<UISprite>().enabled);
		Assert.Equal("kor", Scenes.Find("Quarter1").GetComponent<UISprite>().spriteName);
		Assert.Equal("2:1", Text("Quarter1/Score"));
		Assert.Equal(Color.red.ToString(), Scenes.Find("Item1/LineH").GetComponent<UIWidget>().color.ToString());

		// Two more wins complete the tournament. This pays 100 gold, counts one win for kor, and
		// clears the draw back to round 1 before the reload replays the final.
		Setting.ProcessTounament(3, 0, false, true);
		Setting.ProcessTounament(1, 0, false, true);
		Assert.Equal(100, User.Gold);
		Assert.Equal(1, User.GetTournamentWinCount("kor"));
		Load("Tournament");
		EngineHost.Run(8f);
		Assert.Equal("Winner's prize", Text("RewardPanel(Clone)/Label"));
		Assert.Equal("100", Text("RewardPanel(Clone)/Gold"));
		Assert.True(Active("RewardPanel(Clone)/Trophy3"));
		Assert.Equal(1, User.TournamentRound);
		Assert.Empty(User.TournamentTeams);
		Assert.Equal("kor", Scenes.Find("Final").GetComponent<UISprite>().spriteName);
		Click("RewardPanel(Clone)/OkButton");
		Click("BackButton");
		Assert.Equal("CharacterScene", Application.loadedLevelName);
	}

	[Fact]
	public void BackConfirmsBeforeLeavingAndResets()
	{
		Boot();
		Load("Tournament");
		Setting.ProcessTounament(2, 1, false, true);
		Click("BackButton");
		Assert.Equal("Leave the tournament? Its progress is lost.", Text("CommonDialog(Clone)/Message"));
		Click("CommonDialog(Clone)/CancelButton");
		Assert.Equal(2, User.TournamentRound);
		Click("BackButton");
		Click("CommonDialog(Clone)/OkButton");
		Assert.Equal("CharacterScene", Application.loadedLevelName);
		Assert.Equal(1, User.TournamentRound);
		Assert.Empty(User.TournamentTeams);
	}
}
