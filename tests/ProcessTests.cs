/*
 * Runs the post-match processing directly, without playing: arcade stage and league progress,
 * survival payouts and tournament pairings. These tests check what each result writes into the
 * user profile, the unlocks, the achievements and the leaderboard scores.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static TestGame;

public class ProcessTests
{
	[Fact]
	public void ArcadeStagesAdvanceLeaguesAndUnlockModes()
	{
		Boot();
		Setting.Mode = GameMode.ArcadeMode;
		// The first two arguments are the two teams' goals, so 0–1 is a loss that leaves the stage
		// at 1 and counts a loss for kor.
		Setting.ProcessArcadeStage(0, 1, false);
		Assert.Equal(CArcadeClearType.NONE, Setting.ArcadeClearType);
		Assert.Equal(1, Setting.SelectedArcadeStage);
		Assert.Equal(1, User.GetPlayInfo("kor").Lose);

		// Four 2–1 wins clear stages 1 to 4, select stage 5 and unlock quick mode but not
		// tournament.
		for (int stage = 1; stage <= 4; stage++) Setting.ProcessArcadeStage(2, 1, false);
		Assert.Equal(CArcadeClearType.STAGE, Setting.ArcadeClearType);
		Assert.Equal(5, Setting.SelectedArcadeStage);
		Assert.Equal(4, Setting.ClearArcadeStageNo);
		Assert.True(User.TutorialFinish && User.QuickUnlock);
		Assert.False(User.TournamentUnlock);

		// Winning stage 5 clears the league, moving to league 2, stage 1, and makes 5 total wins.
		Setting.ProcessArcadeStage(3, 0, false);
		Assert.Equal(CArcadeClearType.LEAGUE, Setting.ArcadeClearType);
		Assert.Equal(new[] { 2, 1 }, new[] { Setting.SelectedArcadeLeague, Setting.SelectedArcadeStage });
		CCharacterPlayInfo info = User.GetPlayInfo("kor");
		Assert.Equal(1, info.ArcadeLeage);
		Assert.Equal(5, info.ArcadeStage[0]);
		Assert.Equal(5, CPlayerSetting.FindUserCharacter("kor").TotalWin);
		Assert.True(User.TournamentUnlock);
	}

	[Fact]
	public void ClearingEveryLeagueUnlocksACharacterAndReachesTheLeaderboards()
	{
		Boot();
		Setting.SelectedArcadeLeague = 3;
		Setting.SelectedArcadeStage = 5;
		// Two wins from league 3, stage 5 clear every league, unlock jpn and post 2 to both
		// leaderboards.
		Setting.ProcessArcadeStage(1, 0, false);
		Setting.ProcessArcadeStage(1, 0, false);
		Assert.Equal(CArcadeClearType.ALL_LEAGE, Setting.ArcadeClearType);
		Assert.Equal(3, User.GetPlayInfo("kor").ArcadeLeage);
		Assert.NotNull(CPlayerSetting.FindUserCharacter("jpn"));
		Assert.Equal(new[] { 2L, 2L }, new[] { Setting.GameCenterScores["LEADERBOARD_ID_KOR"], Setting.GameCenterScores["LEADERBOARD_ID_TOTAL"] });
	}

	[Fact]
	public void SurvivalPaysByRoundAndCountsAFullRun()
	{
		Boot();
		Setting.SurvivalNations.AddRange(Setting.GameData.Characters.Skip(1).SkipLast(1).Select(c => c.code));
		// Three rounds pay 30 gold, 10 per round, and with no full run the win count stays 0.
		Setting.ProcessSurvival(3, 1, 0);
		Assert.Equal(30, User.Gold);
		Assert.Equal(3, User.GetSurvivalBestRound("kor"));
		Assert.Equal(0, User.GetSurvivalWinCount("kor"));

		// 14 rounds beat all 14 nations, a full run, which adds 450 gold and counts a survival
		// win.
		Setting.ProcessSurvival(14, 0, 1);
		Assert.Equal(30 + 450, User.Gold);
		Assert.Equal(14, Setting.SurvivalRound);
		Assert.Equal(1, User.GetSurvivalWinCount("kor"));
		Assert.Equal(1, User.GetSurvivalWinCharacter());
		Assert.Equal(GPAchievementState.STATE_UNLOCKED, GooglePlayManager.instance.GetAchievement("ACHIEVEMENT_ID_7").state);
		Assert.Equal(5L, Setting.GameCenterScores["LEADERBOARD_ID_KOR"]);
	}

	[Fact]
	public void TournamentPairsTeamsAndCountsTheRoundsWon()
	{
		Boot();
		List<TournamentTeam> teams = User.TournamentTeams;
		// Eight teams are paired in order, (0, 1), (2, 3) and so on, and each pair gets exactly
		// one winner.
		foreach (string code in new[] { "kor", "usa", "jpn", "chn", "bra", "arg", "ger", "esp" })
			teams.Add(new TournamentTeam { Code = code });
		// A 2–1 win for kor over usa moves to round 2, and usa's first two score entries hold 2
		// and 1.
		Setting.ProcessTounament(2, 1, false, true);
		Assert.Equal(2, User.TournamentRound);
		Assert.Equal(new[] { 1, 0 }, new[] { teams[0].Win, teams[1].Win });
		Assert.Equal(new[] { 2, 1 }, teams[1].Score.Take(2));
		Assert.Equal(4, teams.Count(t => t.Win == 1));
		Assert.All(Enumerable.Range(0, 4), i => Assert.NotEqual(teams[2 * i].Win, teams[2 * i + 1].Win));

		// Losing round 2 keeps kor's single win and gives no tournament win.
		Setting.ProcessTounament(0, 1, false, true);
		Assert.Equal(1, teams[0].Win);
		Assert.Equal(0, User.GetTournamentWinCount("kor"));
	}
}
