/*
 * Checks single match rules on their own through the Match starter and the TestGame helpers:
 * keeper shot prediction and catch choice, pitch region mapping, the survival result, delayed
 * dispatch, the state machine's global and previous states, the object pool's timed return, stat
 * scaling and who wins a loose ball. Each test boots or starts a fresh scene first. It then
 * advances simulated time with EngineHost.Run so that frame-driven behaviour has happened before
 * the asserts read it.
 */
using UnityEngine;
using Xunit;
using static TestGame;

public class MatchRuleTests
{
	[Fact]
	public void ShotPredictionFindsWhereTheBallCrossesTheKeeper()
	{
		Match.Play();
		CGoalKeeper keeper = Match.Keeper(0);
		// The waiting state holds the keeper still while the predictions run, and the short run
		// lets that state take hold.
		keeper.SetIndividualState(CWaitKeeper.Instance);
		EngineHost.Run(0.1f);
		// The ball starts at x -10, 0.2 high and level with the keeper in z, so only the x and z
		// parts of each velocity decide where it crosses the keeper.
		Vector3 from = new Vector3(-10, 0.2f, keeper.Pos().z);
		float angle, time;
		Vector3 hit, diff;
		// At 15 units per second toward negative x the ball reaches the keeper's line in well
		// under a second, and the z velocity of -3 drifts the crossing to smaller z, which the
		// asserts expect to come with a negative angle.
		Assert.True(keeper.PredictBall(from, new Vector3(-15, 2, -3), out angle, out hit, out time));
		Assert.InRange(hit.x, keeper.Pos().x - 0.6f, keeper.Pos().x + 0.6f);
		Assert.True(hit.z < keeper.Pos().z && angle < 0);
		Assert.InRange(time, 0.55f, 0.8f);
		// A ball moving toward positive x never reaches this keeper, and one with a z velocity as
		// large as its x velocity passes too wide, so both predictions fail.
		Assert.False(keeper.PredictBall(from, new Vector3(15, 2, 0), out angle, out hit, out time));
		Assert.False(keeper.PredictBall(from, new Vector3(-10, 1, 10), out angle, out hit, out time));

		// A low ball straight at the keeper is met by a step with no height offset, the higher
		// angled shot needs a dive, and the wide shot is left alone.
		Assert.Equal((int)enIsCatch.JUMP_WALK, keeper.NeedCatchBall(from, new Vector3(-15, 1, 0), out time, out diff));
		Assert.Equal(0f, diff.y);
		Assert.Equal((int)enIsCatch.JUMP_JUMP, keeper.NeedCatchBall(from, new Vector3(-15, 2, -3), out time, out diff));
		Assert.Equal((int)enIsCatch.JUMP_NO, keeper.NeedCatchBall(from, new Vector3(-10, 1, 10), out time, out diff));
	}

	[Fact]
	public void RegionsMapCoordinatesAndClampToTheEdges()
	{
		Match.Start(GameMode.ArcadeMode);
		CSoccerPitch pitch = Match.Pitch;
		Assert.Equal(4f, pitch.RegionWidth);
		// The expected columns fit regions 4 wide counted from x = -24, e.g. (0 + 24) / 4 = 6, and
		// the rows are counted downward from z = 14, so z = -13 falls in row 6.
		Assert.Equal(new[] { 0, 6, 11 }, new[] { pitch.CoordToRegionX(-24), pitch.CoordToRegionX(0), pitch.CoordToRegionX(23.9f) });
		Assert.Equal(new[] { 0, 3, 6 }, new[] { pitch.CoordToRegionZ(14), pitch.CoordToRegionZ(0), pitch.CoordToRegionZ(-13) });
		// FindRegion clamps a point far off the pitch to the corner region, whose center sits half
		// a region in from both edges.
		CRegion corner = pitch.FindRegion(new Vector3(-100, 0, 100));
		Assert.Equal(0, corner.Index);
		Assert.Equal(new Vector3(-22, 0, 12), corner.Center);
		Assert.Equal(12, pitch.GetRegion(12, 0).Index);
		// Unlike FindRegion, GetRegion gives null for a negative column instead of clamping.
		Assert.Null(pitch.GetRegion(-1, 0));
		// The region at column 0, row 3 is team 0's goal region, and the keeper's home region has
		// the same center (-22, 0, 0).
		Assert.Same(pitch.GetRegion(0, 3), pitch._team[0].GoalRegion);
		Assert.Equal(new Vector3(-22, 0, 0), Match.Keeper(0).HomeRegion().Center);
		Assert.True(Match.Field(1).HomeRegion().Inside(new Vector3(11.9f, 0, -1.9f)));
		// 64 equals (2 × 4)², the square of two 4-unit region widths.
		Assert.Equal(64f, CSingleton<CSoccerParam>.Instance.SqrtRegion(2));
	}

	[Fact]
	public void SurvivalIsWonByBeatingEveryNationAndLostWithTheLastBall()
	{
		Match.Start(GameMode.SurvivalMode);
		CSoccerPitch pitch = Match.Pitch;
		// The nations are the characters minus the first and last, 14 of 16, so 13 goals with a
		// ball left gives no result yet and 14 wins.
		Setting.Statics[0, CStatics.SCORE] = 13;
		pitch.SurvivalBall = 1;
		Assert.Equal(CSoccerTeam.SoccerColor.NONE, pitch.GetSurvivalResult());
		Setting.Statics[0, CStatics.SCORE] = 14;
		Assert.Equal(CSoccerTeam.SoccerColor.A, pitch.GetSurvivalResult());
		pitch.SurvivalBall = 0;
		Assert.Equal(CSoccerTeam.SoccerColor.A, pitch.GetSurvivalResult());
		// With no goals and no balls left, team B wins.
		Setting.Statics[0, CStatics.SCORE] = 0;
		Assert.Equal(CSoccerTeam.SoccerColor.B, pitch.GetSurvivalResult());
	}

	[Fact]
	public void TheDispatcherDeliversAtOnceOrAfterItsDelay()
	{
		Boot();
		var got = new System.Collections.Generic.List<int>();
		GameObject receiver = new GameObject("Receiver");
		CDispatcher dispatcher = CSceneSingleton<CDispatcher>.Instance;
		// A zero delay delivers inside Dispatch itself, so message 1 is already recorded before
		// any frame runs.
		dispatcher.Dispatch(null, receiver, 1, 0f, t => { got.Add(t.Msg); return true; });
		dispatcher.Dispatch(null, receiver, 2, 0.5f, t => { got.Add(t.Msg); return true; });
		Assert.Equal(new[] { 1 }, got);
		// At 0.4 s the 0.5 s message is still held, and it arrives once the total passes 0.6 s.
		EngineHost.Run(0.4f);
		Assert.Equal(new[] { 1 }, got);
		EngineHost.Run(0.2f);
		Assert.Equal(new[] { 1, 2 }, got);
	}

	class CountingState : CState<object>
	{
		public int Executed, Exited;
		public override void Execute(object owner) { Executed++; }
		public override void Exit(object owner) { Exited++; }
	}

	[Fact]
	public void TheStateMachineRunsItsGlobalStateAndRevertsToNoState()
	{
		Boot();
		var machine = new GameObject("Machine").AddComponent<CStateMachine<object>>();
		var state = new CountingState();
		var global = new CountingState();
		machine.Init(null);
		machine.GlobalState = global;
		// The first change records the previous state as none.
		machine.ChangeState(state);
		EngineHost.Run(0.1f);
		Assert.True(global.Executed > 0);
		// The first revert leaves the counting state, calling its Exit once, and makes the empty
		// previous state current; the second revert swaps back to the counting state.
		machine.RevertToPreviousState();
		Assert.Null(machine.CurrentState);
		Assert.Equal(1, state.Exited);
		machine.RevertToPreviousState();
		Assert.Same(state, machine.CurrentState);
	}

	[Fact]
	public void APoolTakesItsCopiesBackAfterTheirLife()
	{
		Boot();
		// The pool holds a single copy, so the later Pop must hand back the same object once it
		// has been returned.
		CObjectPool pool = new GameObject("Pool").AddComponent<CObjectPool>().Init(new GameObject("Fx"), 1);
		GameObject copy = pool.Pop(Vector3.one, Quaternion.identity);
		// The copy stays active for its 0.5 s life and is deactivated and taken back only after
		// it.
		pool.Push(copy, 0.5f);
		EngineHost.Run(0.4f);
		Assert.True(copy.activeSelf);
		EngineHost.Run(0.2f);
		Assert.False(copy.activeSelf);
		Assert.Same(copy, pool.Pop(Vector3.zero, Quaternion.identity));
	}

	[Fact]
	public void StatsMapLinearlyFromMinAtZeroToMaxAtTen()
	{
		Match.Play();
		CGoalKeeper keeper = Match.Keeper(1);
		CStatInfo stat = new CStatInfo();
		// An interrupt stat of 10 gives the top values, a catch range of 2.3 and a jump level of
		// 2.5, and a tend interval of 0.
		stat.values[(int)STAT_TYPE.INTERRUPT] = 10;
		keeper.SetStat(stat);
		Assert.Equal(new[] { 2.3f, 2.5f, 0f }, new[] { keeper.CatchRange, keeper.JumpLevel, keeper.TendInterval });

		CFieldPlayer human = Match.Field(0);
		stat.values[(int)STAT_TYPE.SPEED] = stat.values[(int)STAT_TYPE.DRIBBLE] = 10;
		human.SetStat(stat);
		float x = human.Pos().x;
		EngineHost.SetAxis("Horizontal", 1);
		EngineHost.Run(1f);
		// With speed and dribble both at 10, one second of full horizontal input moves the player
		// 7 units, checked to whole units.
		Assert.Equal(7f, human.Pos().x - x, 0);
	}

	[Fact]
	public void TheBallGoesToTheNearestPlayerWhoFacesItWithinReach()
	{
		Boot();
		Setting.Mode = GameMode.QuickMode;
		Setting.InitPlayer();
		// Turning off player 0 of each team leaves one field player per side, so only a and b can
		// take the ball.
		Setting.PlayerEnable[0, 0] = Setting.PlayerEnable[1, 0] = false;
		Load("GameScene");
		Match.RunUntil(() => Match.Pitch.GameOn, 4);
		CFieldPlayer a = Match.Field(0), b = Match.Field(1);
		// b is made the human so its AI does not move it between the placement and the check.
		b.IsHuman = true;
		EngineHost.Run(1f);
		// Each call clears the holder and parks the ball far off at z 12 for 0.6 s. It then places
		// a and b on the x axis, with b always facing toward negative x, and drops the ball at the
		// origin with the given speed along z. After 0.1 s it returns whoever holds it.
		System.Func<float, float, float, Vector3, CPlayerBase> holder = (ax, bx, ballSpeed, aFaces) =>
		{
			Match.Pitch.BallPlayer = null;
			Match.Ball.transform.position = new Vector3(0, 0.2f, 12);
			EngineHost.Run(0.6f);
			a.transform.position = new Vector3(ax, 0, 0);
			b.transform.position = new Vector3(bx, 0, 0);
			a.transform.rotation = Quaternion.LookRotation(aFaces);
			b.transform.rotation = Quaternion.LookRotation(-Vector3.right);
			Match.Ball.transform.position = new Vector3(0, 0.2f, 0);
			Match.Ball.rigidbody.velocity = new Vector3(0, 0, ballSpeed);
			EngineHost.Run(0.1f);
			return Match.Pitch.BallPlayer;
		};
		// a stands 1 unit away facing the ball and b 1.2 units away, so the nearer a takes it.
		Assert.Same(a, holder(-1f, 1.2f, 0, Vector3.right));
		b.transform.position = new Vector3(0.3f, 0, 0);
		// A tackle from 0.3 units takes the ball from the holder.
		b.Tackle();
		EngineHost.Run(0.1f);
		Assert.Same(b, Match.Pitch.BallPlayer);
		// With a turned away from the ball, the farther b takes it.
		Assert.Same(b, holder(-1f, 1.2f, 0, -Vector3.right));
		// At 2 units away neither player can reach the ball, and at 9 units per second it runs
		// past both.
		Assert.Null(holder(-2f, 2f, 0, Vector3.right));
		Assert.Null(holder(-1f, 1.2f, 9f, Vector3.right));
	}
}
