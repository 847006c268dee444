/*
 * Loads the game tables and checks the saved profile: costume links, persistence over a restart,
 * purchase refusals and the full-upgrade achievement.
 */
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
		// Three leagues of 5 stages each.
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
	public void ProfileAndMoneySurviveARestart()
	{
		Boot();
		User.Gold = 1234;
		User.Gem = 56;
		User.GetPlayInfo("kor").Win = 3;
		// The costume is bought before the restart, so buying it again after reload is refused as
		// already owned.
		Setting.BuyCostume(CPlayerSetting.FindCostume("LV2_GLOVE_ITEM_pro"), true);
		Restart();
		Assert.False(Setting.BuyCostume(CPlayerSetting.FindCostume("LV2_GLOVE_ITEM_pro"), false));
		Assert.Equal(1234, User.Gold);
		Assert.Equal(56, User.Gem);
		Assert.Equal(3, User.GetPlayInfo("kor").Win);
		Assert.Single(User.UserCharacter);
	}

	[Fact]
	public void BuyCharacterRefusesOwnedAndUnknownCharacters()
	{
		Boot();
		User.Gem = 100;
		// Both refusals leave the 100 gems untouched.
		Assert.Equal(CPlayerSetting.BuyCharacterResult.Duplicate, Setting.BuyCharacter("kor"));
		Assert.Equal(CPlayerSetting.BuyCharacterResult.NotFound, Setting.BuyCharacter("xyz"));
		Assert.Equal(100, User.Gem);
	}

	[Fact]
	public void FullUpgradeUnlocksTheFirstAchievementThroughGooglePlay()
	{
		Boot();
		Assert.Null(GooglePlayManager.instance.GetAchievement("ACHIEVEMENT_ID_1"));
		CUserCharacter kor = CPlayerSetting.FindUserCharacter("kor");
		// All eight stats at 7 are not yet a full upgrade, and one more stat upgrade does not make
		// one either.
		for (int i = 0; i < 8; i++) kor.upgrade.values[i] = 7;
		User.Gold = 1000;
		Assert.Equal(0, User.GetMaxUpgradeCount());
		kor.UpgradeStat(STAT_TYPE.SPEED);
		Assert.Equal(0, User.GetMaxUpgradeCount());
		// With every stat at 8 the character counts as fully upgraded, which unlocks only the
		// first achievement.
		for (int i = 0; i < 8; i++) kor.upgrade.values[i] = 8;
		Setting.CheckAchievement();
		Assert.Equal(1, User.GetMaxUpgradeCount());
		Assert.Equal(GPAchievementState.STATE_UNLOCKED, GooglePlayManager.instance.GetAchievement("ACHIEVEMENT_ID_1").state);
		Assert.Null(GooglePlayManager.instance.GetAchievement("ACHIEVEMENT_ID_2"));
	}
}
