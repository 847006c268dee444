using System.Linq;
using Xunit;
using static TestGame;

public class ProfileTests
{
	[Fact]
	public void TablesLoadAndLinkTheDefaultCostumes()
	{
		Boot();
		CGameData data = Setting.GameData;
		Assert.Equal(16, data.Characters.Count);
		Assert.Equal("kor", data.Characters[0].code);
		Assert.Equal(new[] { 5, 5, 5 }, data.LeageStageCount);
		Assert.Equal("esp", data.ArcadeStage[3001].nation);
		Assert.Equal(4, data.QuickLevel.Count);
		Assert.Equal(15f, data.Weapons[2].bulletSpeed);
		CCharacter usa = CPlayerSetting.FindCharacter("usa");
		Assert.Equal("LV1_HEAD_ITEM_usa", usa.head);
		Assert.Equal("LV1_GLOVE_ITEM_basic", usa.glove);
		Assert.NotNull(CPlayerSetting.FindCostume(usa.foot));
	}

	[Fact]
	public void FreshProfileOwnsTheFreeCharacterDressedInItsCostumes()
	{
		Boot();
		CUserCharacter kor = Assert.Single(User.UserCharacter);
		Assert.Equal("kor", kor.name);
		Assert.Equal("LV1_BODY_ITEM_kor", kor.Body);
		Assert.True(CPlayerSetting.HasEquip("LV1_FOOT_ITEM_basic", "kor"));
		Assert.Equal(0, User.Gold);
		Assert.True(User.ArcadeUnlock);
		Assert.False(User.TournamentUnlock || User.SurvivalUnlock || User.QuickUnlock);
		Assert.Equal(4, User.TutorialRewardCount);
		Assert.Equal(1f, User.MusicVolume);
	}

	[Fact]
	public void ProfileAndMoneySurviveARestart()
	{
		Boot();
		User.Gold = 1234;
		User.Gem = 56;
		User.GetPlayInfo("kor").Win = 3;
		Setting.BuyCostume(CPlayerSetting.FindCostume("LV2_GLOVE_ITEM_pro"), true);
		Restart();
		Assert.Equal(1234, User.Gold);
		Assert.Equal(56, User.Gem);
		Assert.True(CPlayerSetting.HasCostume("LV2_GLOVE_ITEM_pro"));
		Assert.Equal(3, User.GetPlayInfo("kor").Win);
		Assert.Single(User.UserCharacter);
	}

	[Fact]
	public void BuyCharacterChecksOwnershipThenFunds()
	{
		Boot();
		User.Gem = 19;
		Assert.Equal(CPlayerSetting.BuyCharacterResult.NotEnough, Setting.BuyCharacter("jpn"));
		Assert.Null(CPlayerSetting.FindUserCharacter("jpn"));
		User.Gem = 25;
		Assert.Equal(CPlayerSetting.BuyCharacterResult.OK, Setting.BuyCharacter("jpn"));
		Assert.Equal(5, User.Gem);
		CUserCharacter jpn = CPlayerSetting.FindUserCharacter("jpn");
		Assert.True(jpn.showUnlock);
		Assert.Equal("LV1_HEAD_ITEM_jpn", jpn.Head);
		Assert.True(CPlayerSetting.HasCostume("LV1_BODY_ITEM_jpn"));
		Assert.Equal(CPlayerSetting.BuyCharacterResult.Duplicate, Setting.BuyCharacter("jpn"));
		Assert.Equal(5, User.Gem);
		Assert.Equal(CPlayerSetting.BuyCharacterResult.NotFound, Setting.BuyCharacter("xyz"));
	}

	[Fact]
	public void BuyCostumeChargesOnceForWhatIsNotOwned()
	{
		Boot();
		User.Gold = 350;
		CCostume pro = CPlayerSetting.FindCostume("LV2_GLOVE_ITEM_pro");
		Assert.True(Setting.BuyCostume(pro, false));
		Assert.Equal(50, User.Gold);
		Assert.False(Setting.BuyCostume(pro, false));
		Assert.Equal(50, User.Gold);
		Assert.True(CPlayerSetting.EquipCostume(pro, "kor"));
		Assert.True(CPlayerSetting.HasEquip(pro.id, "kor"));
	}

	[Fact]
	public void UpgradeStatCostsGoldByLevelUpToTen()
	{
		Boot();
		CUserCharacter kor = CPlayerSetting.FindUserCharacter("kor");
		User.Gold = 35;
		Assert.Equal(CUserCharacter.UpgradeResultType.Ok, kor.UpgradeStat(STAT_TYPE.SHOOT));
		Assert.Equal(25, User.Gold);
		Assert.Equal(CUserCharacter.UpgradeResultType.NotEnough, kor.UpgradeStat(STAT_TYPE.SHOOT));
		Assert.Equal(2, kor.upgrade.values[(int)STAT_TYPE.SHOOT]);
		kor.upgrade.values[(int)STAT_TYPE.SPEED] = 10;
		User.Gold = 100000;
		Assert.Equal(CUserCharacter.UpgradeResultType.MaxUpgrade, kor.UpgradeStat(STAT_TYPE.SPEED));
		Assert.Equal(100000, User.Gold);
	}

	[Fact]
	public void FullUpgradeUnlocksTheFirstAchievementThroughGooglePlay()
	{
		Boot();
		Assert.Null(GooglePlayManager.instance.GetAchievement("ACHIEVEMENT_ID_1"));
		CUserCharacter kor = CPlayerSetting.FindUserCharacter("kor");
		for (int i = 0; i < 8; i++) kor.upgrade.values[i] = 7;
		User.Gold = 1000;
		Assert.Equal(0, User.GetMaxUpgradeCount());
		kor.UpgradeStat(STAT_TYPE.SPEED);
		Assert.Equal(0, User.GetMaxUpgradeCount());
		for (int i = 0; i < 8; i++) kor.upgrade.values[i] = 8;
		Setting.CheckAchievement();
		Assert.Equal(1, User.GetMaxUpgradeCount());
		Assert.Equal(GPAchievementState.STATE_UNLOCKED, GooglePlayManager.instance.GetAchievement("ACHIEVEMENT_ID_1").state);
		Assert.Null(GooglePlayManager.instance.GetAchievement("ACHIEVEMENT_ID_2"));
	}

	[Fact]
	public void ArcadeProgressUnlocksModesAndCharacters()
	{
		Boot();
		User.AddArcadePlay("kor", 2, 1, false, CArcadeClearType.LEAGUE, 1, 5);
		User.UnlockGameMode();
		Assert.True(User.TournamentUnlock);
		Assert.False(User.SurvivalUnlock || User.QuickUnlock);
		User.UnlockChacracter("kor");
		Assert.Single(User.UserCharacter);

		User.AddArcadePlay("kor", 1, 1, false, CArcadeClearType.NONE, 3, 5);
		User.AddArcadePlay("kor", 3, 0, false, CArcadeClearType.ALL_LEAGE, 3, 5);
		User.UnlockGameMode();
		Assert.True(User.SurvivalUnlock);
		User.UnlockChacracter("kor");
		CUserCharacter jpn = CPlayerSetting.FindUserCharacter("jpn");
		Assert.NotNull(jpn);
		Assert.False(jpn.showUnlock);
		Assert.Null(CPlayerSetting.FindUserCharacter("usa"));
		CCharacterPlayInfo info = User.GetPlayInfo("kor");
		Assert.Equal(3, info.ArcadeLeage);
		Assert.Equal(5, info.ArcadeStage[2]);
		Assert.Equal(new[] { 2, 0 }, new[] { info.Win, info.Lose });
	}
}
