using UnityEngine;

/// <summary>
/// Shared message handling for team states: who attacks follows the ball, kick-off re-enters,
/// and at the end every player waits.
/// </summary>
public class CTeamState : CState<CSoccerTeam> {
	public override bool OnMessage(CSoccerTeam team, CTelegram telegram) {
		switch (telegram.Msg) {
		case CTeamMsg.HaveBall:
			if (CSceneSingleton<CSoccerPitch>.Instance.GameOn) {
				team.GetFSM().ChangeState(team.HasBall() ? (CState<CSoccerTeam>)CAttacking.Instance : CDefending.Instance);
			}
			return true;
		case CTeamMsg.KickOff:
			team.GetFSM().ChangeState(CTeamEnter.Instance);
			return true;
		case CTeamMsg.TimeOver:
			foreach (CPlayerBase player in team.Players) {
				CSceneSingleton<CDispatcher>.Instance.Dispatch(team.gameObject, player.gameObject, CPlayerMsg.Wait, 0f, player.MessageHandler);
			}
			return true;
		}
		return false;
	}
}


/// <summary>
/// Kick-off: the ball goes on the centre spot and everybody home. Once both teams are home the
/// game is on and the kick-off team's field player has the ball. Players still away after 3 s
/// are put home.
/// </summary>
public class CTeamEnter : CTeamState {
	private static CTeamEnter _instance;

	public static CTeamEnter Instance {
		get {
			if (_instance == null) {
				_instance = new CTeamEnter();
			}
			return _instance;
		}
	}

	public override void Enter(CSoccerTeam team) {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		pitch.GameOn = false;
		pitch.BallPlayer = null;
		CSoccerBall ball = CSceneSingleton<CSoccerBall>.Instance;
		ball.transform.position = new Vector3(0f, ball.Radius, 0f);
		ball.rigidbody.velocity = Vector3.zero;

		CGoalKeeper keeper = team.Players[0] as CGoalKeeper;
		if (keeper != null) {
			keeper.SetIndividualState(CNoneKeeper.Instance);
		}
		team.ReturnAllFieldPlayersToHome(false);
	}

	public override void Execute(CSoccerTeam team) {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		if (!pitch.GameOn) {
			if (!team.AllPlayersAtHome() || !team.Opponent.AllPlayersAtHome()) {
				if (team.GetFSM().StateElapsed > 3f) {
					team.ReturnAllFieldPlayersToHome(true);
				}
				return;
			}
			pitch.GameOn = true;
			pitch.StartTime = Time.time;
			// The team whose turn it is kicks off with the ball; HaveBall moves both teams on.
			pitch.BallPlayer = pitch._team[(int)pitch.NextAttackTeam].Players[1];
			return;
		}
		team.GetFSM().ChangeState(team.HasBall() ? (CState<CSoccerTeam>)CAttacking.Instance : CDefending.Instance);
	}
}


/// <summary>
/// The team holds the ball: a keeper puts it back in play, an AI holder dribbles, the other AI
/// player goes home. The human plays on by hand.
/// </summary>
public class CAttacking : CTeamState {
	private static CAttacking _instance;

	public static CAttacking Instance {
		get {
			if (_instance == null) {
				_instance = new CAttacking();
			}
			return _instance;
		}
	}

	public override void Enter(CSoccerTeam team) {
		CPlayerBase holder = CSceneSingleton<CSoccerPitch>.Instance.BallPlayer;
		foreach (CPlayerBase player in team.Players) {
			CGoalKeeper keeper = player as CGoalKeeper;
			CFieldPlayer field = player as CFieldPlayer;
			if (keeper != null && keeper == holder) {
				keeper.SetIndividualState(CPutBallBackInPlay.Instance);
			} else if (field != null) {
				field.SetIndividualState(field.IsHuman ? CWait.Instance : (field == holder) ? (CState<CFieldPlayer>)CDribble.Instance : CGoHome.Instance);
			}
		}
	}
}


/// <summary>
/// The team is without the ball: the AI field player chases it.
/// </summary>
public class CDefending : CTeamState {
	private static CDefending _instance;

	public static CDefending Instance {
		get {
			if (_instance == null) {
				_instance = new CDefending();
			}
			return _instance;
		}
	}

	public override void Enter(CSoccerTeam team) {
		foreach (CPlayerBase player in team.Players) {
			CFieldPlayer field = player as CFieldPlayer;
			if (field != null) {
				field.SetIndividualState(field.IsHuman ? (CState<CFieldPlayer>)CWait.Instance : CChaseBall.Instance);
			}
		}
	}
}
