/*
 * Match starts a game scene from the same lobby selections the mode scenes leave and gives the
 * tests short ways to hand over the ball, score and wait. The MatchTests cases then drive whole
 * matches through the real update loop: kick-off, AI play, catches, goals and re-entry, the clock,
 * rewards, survival rounds and the input buttons. State crosses scenes through the shared Setting
 * and User objects, so each test begins with Boot or Match.Start to reset it.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>Starts matches from the lobby's selections, as the mode scenes leave them.</summary>
static class Match
{
	/// <summary>
	/// The pitch and ball are scene singletons, so after a reload these give the new scene's
	/// objects.
	/// </summary>
	public static CSoccerPitch Pitch { get { return CSceneSingleton<CSoccerPitch>.Instance; } }
	public static CSoccerBall Ball { get { return CSceneSingleton<CSoccerBall>.Instance; } }
	/// <summary>
	/// Player 0 of each team is its keeper and player 1 its field player, which the casts rely on.
	/// </summary>
	public static CGoalKeeper Keeper(int team) { return (CGoalKeeper)Pitch._team[team].Players[0]; }
	public static CFieldPlayer Field(int team) { return (CFieldPlayer)Pitch._team[team].Players[1]; }

	public static void Start(GameMode mode)
	{
		Boot();
		Setting.Mode = mode;
		// The survival nations are every character except the first and last.
		Setting.SurvivalNations.AddRange(Setting.GameData.Characters.Skip(1).SkipLast(1).Select(c => c.code));
		// Nation i gets stat 7 + i clamped to 10, so the first three get 7, 8 and 9 and the rest
		// 10.
		Setting.SurvivalStat.AddRange(Setting.SurvivalNations.Select((c, i) => Mathf.Clamp(7 + i, 7, 10)));
		// In survival the opponent is the first nation; in other modes it is usa.
		Setting.SelectedCharacter[1] = mode == GameMode.SurvivalMode ? Setting.SurvivalNations[0] : "usa";
		// Quick mode plays the third quick level.
		if (mode == GameMode.QuickMode) Setting.SelectedQuick = Setting.GameData.QuickLevel[2];
		Setting.InitPlayer();
		Load("GameScene");
	}

	/// <summary>Kick-off done and play on.</summary>
	public static void Play(GameMode mode = GameMode.ArcadeMode)
	{
		Start(mode);
		EngineHost.Run(1f);
		Assert.True(Pitch.GameOn);
	}

	/// <summary>Hands the ball to a player where it stands.</summary>
	public static void Give(CPlayerBase player)
	{
		Ball.transform.position = player.Pos();
		// The ball is moved before the holder is set, so the new holder takes it where it stands.
		Pitch.BallPlayer = player;
	}

	/// <summary>Sends the free ball into a team's goal box.</summary>
	public static void ScoreAgainst(int team)
	{
		// Team 0's goal is at negative x: the ball starts at x ±23.5 moving outward at 10, so it
		// crosses the goal line within the 0.2 s run.
		float side = team == 0 ? -1 : 1;
		Pitch.BallPlayer = null;
		Ball.transform.position = new Vector3(side * 23.5f, 0.5f, 0);
		Ball.rigidbody.velocity = new Vector3(side * 10, 0, 0);
		EngineHost.Run(0.2f);
	}

	public static void RunUntil(System.Func<bool> done, float seconds)
	{
		// The frame budget is seconds divided by the frame step, and the loop stops as soon as
		// done holds; the assert fails the test if it never did.
		for (int i = 0; i < seconds / EngineHost.FrameStep && !done(); i++) EngineHost.Frame();
		Assert.True(done());
	}
}

public class MatchTests
{
	[Fact]
	public void TheMatchStartsWithTheNamesTheClockAndTheButtons()
	{
		Match.Start(GameMode.ArcadeMode);
		// The team names come from the selected characters, and the clock starts at 2:00.
		Assert.Equal("Korea Republic", Text("NameA"));
		Assert.Equal("United States", Text("NameB"));
		Assert.Equal("2:00", Text("TimeLabel"));
		Match.RunUntil(() => Match.Pitch.GameOn, 4);
		// After kick-off, 1.2 s of play takes the clock down one second.
		EngineHost.Run(1.2f);
		Assert.Equal("1:59", Text("TimeLabel"));
		Assert.Equal("CTendGoal", Match.Keeper(0).GetStateName());
		Assert.Equal(CAttacking.Instance, Match.Pitch._team[0].GetFSM().CurrentState);
		Assert.True(Active("ShootButton") && Active("AttackButton") && Active("JumpButton"));
		NoErrors();
	}

	[Fact]
	public void TheAIChasesDribblesTacklesAndShootsWhileTheKeeperDives()
	{
		Match.Play();
		// The AI field player chases and wins the ball within 5 s and then dribbles.
		Match.RunUntil(() => Match.Pitch.BallPlayer == Match.Field(1), 5);
		Assert.Equal("CDribble", Match.Field(1).GetStateName());
		Assert.Equal(CAttacking.Instance, Match.Pitch._team[1].GetFSM().CurrentState);
		// By the AI's first shot it has tackled once and team 0's keeper has dived once.
		Match.RunUntil(() => Setting.Statics[1, CStatics.SHOOT] == 1, 15);
		Assert.Equal(1, Setting.Statics[1, CStatics.TACKLE]);
		Assert.Equal(1, Setting.Statics[0, CStatics.JUMP]);
		Assert.Equal("CCatchBallJump", Match.Keeper(0).GetStateName());
		Match.RunUntil(() => Match.Pitch._team[1].Score == 1, 3);
		NoErrors();
	}

	[Fact]
	public void AShotAtTheKeeperIsSteppedIntoAndCaughtThenPassedBackIntoPlay()
	{
		Match.Play();
		CFieldPlayer shooter = Match.Field(1);
		// From x -12, straight in front of team 0's keeper, the shot is aimed right at the keeper,
		// so the keeper steps into the catch in the same call.
		shooter.transform.position = new Vector3(-12, 0, 0);
		Match.Give(shooter);
		shooter.Shoot(Match.Keeper(0).Pos() - Match.Ball.Pos(), 0.6f, 4f);
		Assert.Equal("CCatchBallMove", Match.Keeper(0).GetStateName());
		Match.RunUntil(() => Match.Pitch.BallPlayer == Match.Keeper(0), 2);
		Assert.Equal(CAttacking.Instance, Match.Pitch._team[0].GetFSM().CurrentState);
		EngineHost.Run(0.2f);
		Assert.Equal("CPutBallBackInPlay", Match.Keeper(0).GetStateName());
		Match.RunUntil(() => Match.Pitch.BallPlayer == null, 3);
		// The keeper's throw moves the ball toward positive x, back into play.
		Assert.True(Match.Ball.rigidbody.velocity.x > 0);
		EngineHost.Run(0.5f);
		Assert.Equal("CBackHome", Match.Keeper(0).GetStateName());
	}

	[Fact]
	public void GoalsCountAndPlayKicksOffAgainOnceEveryoneIsHome()
	{
		Match.Play();
		// Team 1's field player is moved out of the way before the goal.
		Match.Field(1).transform.position = new Vector3(-15, 0, 8);
		Match.ScoreAgainst(1);
		Assert.Equal(1, Match.Pitch._team[0].Score);
		Assert.False(Match.Pitch.GameOn);
		Assert.Equal("GOAL!", Text("MessageLabel"));
		Assert.Equal("CKeeperWin", Match.Keeper(0).GetStateName());
		Assert.Equal("CKeeperLose", Match.Keeper(1).GetStateName());
		Assert.Equal("1 : 0", Text("ScoreLabel"));
		// After a 3.1 s pause the teams re-enter and the ball is reset to the center spot.
		EngineHost.Run(3.1f);
		Assert.Equal(CTeamEnter.Instance, Match.Pitch._team[1].GetFSM().CurrentState);
		Assert.Equal("CGoHome", Match.Field(1).GetStateName());
		Assert.Equal(new Vector3(0, 0.2f, 0), Match.Ball.Pos());
		Assert.False(Match.Pitch.GameOn);
		Match.RunUntil(() => Match.Pitch.GameOn, 8);
		Assert.True(Match.Field(1).InHomeRegion());
		// One more frame after play resumes clears the goal message.
		EngineHost.Frame();
		Assert.Equal("", Text("MessageLabel"));
	}

	[Fact]
	public void TheTeamThatConcededKicksOff()
	{
		Match.Play();
		// The human team 0 kicks off first, and after each goal the team that conceded has the
		// ball.
		Assert.Same(Match.Field(0), Match.Pitch.BallPlayer);
		Match.ScoreAgainst(1);
		Match.RunUntil(() => Match.Pitch.GameOn, 8);
		Assert.Same(Match.Field(1), Match.Pitch.BallPlayer);
		Match.ScoreAgainst(0);
		Match.RunUntil(() => Match.Pitch.GameOn, 8);
		Assert.Same(Match.Field(0), Match.Pitch.BallPlayer);
	}

	[Fact]
	public void OnlyABallFromThePitchScoresThroughTheGoalMouth()
	{
		Match.Play();
		Match.Pitch.BallPlayer = null;
		// x -25.2 is beyond team 0's goal line, so a ball rolling along z there does not count,
		// while the same goal from inside the pitch does.
		Match.Ball.transform.position = new Vector3(-25.2f, 0.5f, -5.8f);
		Match.Ball.rigidbody.velocity = new Vector3(0, 0, 10);
		EngineHost.Run(0.5f);
		Assert.Equal(0, Match.Pitch._team[1].Score);
		Match.ScoreAgainst(0);
		Assert.Equal(1, Match.Pitch._team[1].Score);
	}

	[Fact]
	public void TheClockEndsTheMatchWithTheArcadeResultAndTheReward()
	{
		Match.Play();
		// A 2-goal lead as the clock runs out wins the stage and moves the selection from stage 1
		// to 2.
		Setting.Statics[0, CStatics.SCORE] = 2;
		Match.Pitch.TimeLeft = 0.5f;
		EngineHost.Run(0.6f);
		Assert.False(Match.Pitch.GameOn);
		Assert.Equal(CArcadeClearType.STAGE, Setting.ArcadeClearType);
		Assert.Equal(2, Setting.SelectedArcadeStage);
		Assert.Equal("WIN", Text("MessageLabel"));
		Assert.Equal("CWaitKeeper", Match.Keeper(1).GetStateName());
		Assert.True(Active("RewardPanel"));
		// The close button stays hidden until the reward screen has counted up, which the 3.5 s
		// run waits for.
		Assert.False(Active("RewardPanel/CloseButton"));
		EngineHost.Run(3.5f);
		Assert.Equal("Tutorial reward", Text("ItemGrid/Item0/Name"));
		Assert.Equal(500, User.Gold);
		Assert.Equal("500", Text("TotalGold"));
		Assert.Equal(3, User.TutorialRewardCount);
		Click("RewardPanel/CloseButton");
		Assert.Equal("ArcadeScene", Application.loadedLevelName);
		NoErrors();

		// The next reward screen alone hears the ads, and its ad button pays once.
		Click("NextButton");
		Match.RunUntil(() => Match.Pitch.GameOn, 4);
		Setting.Statics[0, CStatics.SCORE] = 1;
		Match.Pitch.TimeLeft = 0.1f;
		EngineHost.Run(4f);
		// Twenty ad-loaded events arrive, but the ad button must still pay only once and then
		// hide.
		for (int i = 0; i < 20; i++) SA_Singleton<AndroidAdMobController>.instance.dispatch("on_interstitial_ad_loaded");
		int gold = User.Gold;
		Click("RewardPanel/ShowAdsButton");
		Assert.Equal(gold + 100, User.Gold);
		Assert.False(Active("RewardPanel/ShowAdsButton"));
		NoErrors();
	}

	[Fact]
	public void ATieGoesToSuddenDeathWhereAGoalEndsIt()
	{
		Match.Play();
		// Stage 5 is the last of a league's 5 stages, so ending a 0–0 draw there leads to sudden
		// death with the clock held at 0:00.
		Setting.SelectedArcadeStage = 5;
		Match.Pitch.TimeLeft = 0.3f;
		EngineHost.Run(0.5f);
		Assert.True(Setting.IsSuddenDeath);
		Assert.True(Match.Pitch.GameOn);
		Assert.Equal("SUDDEN DEATH", Text("MessageLabel"));
		EngineHost.Run(1f);
		Assert.Equal("0:00", Text("TimeLabel"));
		Match.ScoreAgainst(1);
		Assert.False(Active("RewardPanel"));
		// After the sudden-death goal the reward panel appears after a 2 s delay, and the league
		// counts as cleared.
		EngineHost.Run(2f);
		Assert.True(Active("RewardPanel"));
		Assert.Equal(CArcadeClearType.LEAGUE, Setting.ArcadeClearType);
		EngineHost.Run(4f);
		Assert.Contains(Scenes.Find("ItemGrid").transform.Cast<Transform>(), t => t.FindChild("Name").GetComponent<UILabel>().text == "Sudden death bonus");
		Click("RewardPanel/CloseButton");
		Assert.Equal("LeagueScene", Application.loadedLevelName);
	}

	[Fact]
	public void SurvivalBeatsANationPerGoalAndEndsWhenTheBallsRunOut()
	{
		Match.Play(GameMode.SurvivalMode);
		Assert.Equal(Localization.Get(Setting.SurvivalNations[0].ToUpper()), Text("NameB"));
		Match.ScoreAgainst(1);
		Assert.Equal(Setting.SurvivalNations[1], Setting.SelectedCharacter[1]);
		Assert.Equal(Localization.Get(Setting.SurvivalNations[1].ToUpper()), Text("NameB"));
		CFieldPlayer next = Match.Field(1);
		// Reads a non-public instance field of the new opponent by reflection.
		System.Func<System.Type, string, object> field = (type, name) => type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(next);
		// The second nation has stat 8, so its speed force is 3 + 4 × 8 / 10 = 6.2.
		Assert.Equal(3f + 4f * Setting.SurvivalStat[1] / 10, (float)field(typeof(CPlayerBase), "_SpeedForce"), 3);
		Assert.Equal(2, ((CWeaponInfo)field(typeof(CFieldPlayer), "_weapon")).no);
		Assert.Equal(1.05f, next.transform.localScale.x, 3);
		// Each of the three goals against team 0 uses one survival ball, and with none left team B
		// wins.
		for (int ball = 3; ball > 0; ball--)
		{
			Match.RunUntil(() => Match.Pitch.GameOn, 8);
			Match.ScoreAgainst(0);
			Assert.Equal(ball - 1, Match.Pitch.SurvivalBall);
		}
		Assert.Equal(CSoccerTeam.SoccerColor.B, Match.Pitch.GetSurvivalResult());
		EngineHost.Run(2.1f);
		Assert.Equal(1, Setting.SurvivalRound);
		Assert.Equal(1, User.GetSurvivalBestRound("kor"));
		EngineHost.Run(3.5f);
		Click("RewardPanel/CloseButton");
		Assert.Equal("SurvivalScene", Application.loadedLevelName);
		// One round reached pays 10 gold, as ProcessSurvival pays 10 per round.
		Assert.Equal("10", Text("RewardPanel(Clone)/Gold"));
	}

	[Fact]
	public void TournamentAndQuickMatchesReportTheirResults()
	{
		Boot();
		Load("Tournament");
		Match.Play(GameMode.Tournament);
		// Tournament opponents play at AI level 5, and quick mode's third level at 3.
		Assert.Equal(5f, Match.Field(1).AILevel);
		Setting.Statics[0, CStatics.SCORE] = 1;
		Match.Pitch.TimeLeft = 0.1f;
		EngineHost.Run(4f);
		Click("RewardPanel/CloseButton");
		Assert.Equal("Tournament", Application.loadedLevelName);

		Match.Play(GameMode.QuickMode);
		Assert.Equal(3f, Match.Field(1).AILevel);
		Match.Pitch.TimeLeft = 0.1f;
		Setting.Statics[1, CStatics.SCORE] = 1;
		EngineHost.Run(4f);
		// Losing a quick match gives the consolation reward.
		Assert.Equal("Consolation", Text("ItemGrid/Item0/Name"));
		Click("RewardPanel/CloseButton");
		Assert.Equal("QuickScene", Application.loadedLevelName);
	}

	[Fact]
	public void TheHumanRunsByTheInputAxes()
	{
		Match.Play();
		float x = Match.Field(0).Pos().x;
		EngineHost.SetAxis("Horizontal", 1);
		EngineHost.Run(0.5f);
		Assert.True(Match.Field(0).Pos().x > x + 1);
	}

	[Fact]
	public void TheShootButtonShootsWithTheBallAndTacklesWithoutIt()
	{
		Match.Play();
		CFieldPlayer human = Match.Field(0), ai = Match.Field(1);
		Match.Give(human);
		Click("ShootButton");
		Assert.Equal(1, Setting.Statics[0, CStatics.SHOOT]);
		Assert.True(Match.Ball.rigidbody.velocity.x > 10);
		// With the AI holding the ball 1 unit away, the same button tackles instead of shooting.
		ai.transform.position = human.Pos() + new Vector3(1, 0, 0);
		Match.Give(ai);
		Click("ShootButton");
		Assert.Equal(1, Setting.Statics[0, CStatics.TACKLE]);
		Assert.True(human.IsTackle());
	}

	[Fact]
	public void TheWeaponStunsAnOpponentInRange()
	{
		Match.Play();
		// The opponent stands 3 units ahead of the human, who faces it, so the attack hits.
		Match.Field(1).transform.position = Match.Field(0).Pos() + new Vector3(3, 0, 0);
		Match.Field(0).transform.rotation = Quaternion.LookRotation(Vector3.right);
		Click("AttackButton");
		Assert.Equal(1, Setting.Statics[0, CStatics.ATTACK]);
		Assert.True(Match.Field(1).IsStunned());
	}

	[Fact]
	public void TheJumpIsFollowedByTheJumpCameraInSlowMotion()
	{
		Match.Play();
		Click("JumpButton");
		Assert.Equal(1, Setting.Statics[0, CStatics.JUMP]);
		Assert.True(Match.Field(0).Pos().y > 0);
		Assert.True(CGameUI.JumpCamera.enabled && !CGameUI.MainCamera.enabled);
		// While the jump camera shows, time runs at a tenth of its normal speed, and 1.6 s later
		// normal speed and the main camera come back.
		Assert.Equal(0.1f, Time.timeScale);
		EngineHost.Run(1.6f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(CGameUI.MainCamera.enabled);
		EngineHost.Run(0.5f);
		Assert.Equal(0f, Match.Field(0).Pos().y);
		NoErrors();
	}

	[Fact]
	public void TestShootKeysPlaceThePlayersAndShoot()
	{
		Match.Play();
		// Key 0 gives the ball to the AI and places the human at region (2, 3); key 1 makes the
		// human holder shoot.
		EngineHost.Key(KeyCode.Alpha0);
		EngineHost.Run(0.1f);
		Assert.Equal(Match.Field(1), Match.Pitch.BallPlayer);
		Assert.Equal(Match.Pitch.GetRegion(2, 3).Center, Match.Field(0).Pos());
		Assert.Equal("CDribble", Match.Field(1).GetStateName());

		Match.Give(Match.Field(0));
		EngineHost.Key(KeyCode.Alpha1);
		EngineHost.Run(0.1f);
		Assert.Equal(1, Setting.Statics[0, CStatics.SHOOT]);
		Assert.Null(Match.Pitch.BallPlayer);
	}
}
