/*
 * Drives a match frame by frame through the CSoccerPitch and CPlayerSetting singletons, which hold
 * all the state it reads and writes. Update runs the clock down and, when it reaches zero, calls
 * timeOver. timeOver either starts sudden death or calls endMatch. Goal stops play and counts the
 * goal. It then either schedules endMatch or, through the CDispatcher, queues a kick-off for both
 * teams after KickOffDelay. endMatch gives the scores to the current mode's handler on
 * CPlayerSetting and opens the reward panel. The button handlers forward to team A's field player,
 * and only while play is on.
 */
using UnityEngine;

/// <summary>
/// The match screen: names, flags, score and clock, and the game buttons of the human player. It
/// also keeps the match going: the clock, goals, sudden death and, at the end, the mode's result
/// and the reward panel.
/// </summary>
public class CGameUI : MonoBehaviour {
	/// <summary>
	/// These are static so other code can reach the match cameras without a CGameUI reference. They
	/// are copied from the inspector fields in Awake, so the most recent instance's cameras win.
	/// </summary>
	public static bool IsCinemaMode = false;
	public static Camera MainCamera;
	public static Camera JumpCamera;

	public Camera MainView;
	public Camera JumpView;
	public UILabel NameA;
	public UILabel NameB;
	public UISprite FlagA;
	public UISprite FlagB;
	public UILabel ScoreLabel;
	public UILabel TimeLabel;
	public UILabel MessageLabel;
	public UILabel BallLabel;
	public GameObject ShootButton;
	public GameObject AttackButton;
	public GameObject JumpButton;
	public CReward Reward;
	public float KickOffDelay = 3f;

	void Awake() {
		MainCamera = MainView;
		JumpCamera = JumpView;
	}

	/// <summary>
	/// Each SelectedCharacter entry is a nation code. The same code is used as the flag sprite name
	/// and, upper-cased, as the localization key for the team name.
	/// </summary>
	void InitUI() {
		CPlayerSetting setting = CMonoSingleton<CPlayerSetting>.Instance;
		showNation(NameA, FlagA, setting.SelectedCharacter[0]);
		showNation(NameB, FlagB, setting.SelectedCharacter[1]);
		// ButtonEnable is read by position: index 0 is Shoot, 1 is Attack and 2 is Jump.
		ShootButton.SetActive(setting.ButtonEnable[0]);
		AttackButton.SetActive(setting.ButtonEnable[1]);
		JumpButton.SetActive(setting.ButtonEnable[2]);
		MessageLabel.text = string.Empty;
		Reward.gameObject.SetActive(false);
		refresh();
	}

	void Update() {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		// The clock stops once sudden death begins. A tied timeOver sets IsSuddenDeath, and
		// endMatch clears GameOn, so timeOver runs at most once for each time the clock reaches
		// zero.
		if (pitch.GameOn && !CMonoSingleton<CPlayerSetting>.Instance.IsSuddenDeath) {
			pitch.TimeLeft -= Time.deltaTime;
			if (pitch.TimeLeft <= 0f) {
				pitch.TimeLeft = 0f;
				timeOver();
			}
		}
		refresh();
	}

	private void refresh() {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		ScoreLabel.text = pitch._team[0].Score + " : " + pitch._team[1].Score;
		// Rounding up keeps a partial second on screen. For example, 75.3 seconds left becomes 76
		// and shows "1:16", and 0.2 seconds shows "0:01" rather than "0:00".
		int seconds = Mathf.Max(0, (int)Mathf.Ceil(pitch.TimeLeft));
		TimeLabel.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
		// The message changes only while play is on, so "GOAL!" or the final result stays on
		// screen while play is stopped.
		if (pitch.GameOn) {
			MessageLabel.text = CMonoSingleton<CPlayerSetting>.Instance.IsSuddenDeath ? "SUDDEN DEATH" : string.Empty;
		}
	}

	private void showNation(UILabel label, UISprite flag, string code) {
		label.text = Localization.Get(code.ToUpper());
		flag.spriteName = code;
	}

	public void OnBallOWnerChange(CSoccerTeam.SoccerColor color) {
		// Shows the owning team's displayed name by copying the text of NameA or NameB. NONE
		// clears the label.
		BallLabel.text = (color == CSoccerTeam.SoccerColor.NONE) ? string.Empty : ((color == CSoccerTeam.SoccerColor.A) ? NameA : NameB).text;
	}

	/// <summary>
	/// A goal for scorer. In survival A's goal beats a nation, whose successor comes in, and B's
	/// costs a ball; survival ends by its result and sudden death with this goal. Otherwise play
	/// kicks off again.
	/// </summary>
	public void Goal(CSoccerTeam scorer) {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		CPlayerSetting setting = CMonoSingleton<CPlayerSetting>.Instance;
		// When play is already stopped, a second goal is ignored, so the score cannot rise twice
		// for one goal.
		if (!pitch.GameOn) {
			return;
		}
		pitch.GameOn = false;
		scorer.Score++;
		// The team that conceded kicks off next.
		pitch.NextAttackTeam = scorer.Opponent.TeamColor;
		MessageLabel.text = "GOAL!";
		foreach (CSoccerTeam team in pitch._team) {
			foreach (CPlayerBase player in team.Players) {
				CSceneSingleton<CDispatcher>.Instance.Dispatch(gameObject, player.gameObject,
					(team == scorer) ? CPlayerMsg.GoalWin : CPlayerMsg.GoalLose, 0f, player.MessageHandler);
			}
		}

		// In sudden death, any goal ends the match.
		bool end = setting.IsSuddenDeath;
		if (setting.Mode == GameMode.SurvivalMode) {
			if (scorer.Index == 0) {
				// Team A's new score indexes the next nation. For example, after A's first goal
				// Score is 1 and SurvivalNations[1] comes in. Once Score reaches the list's Count,
				// no successor is loaded.
				if (scorer.Score < setting.SurvivalNations.Count) {
					setting.SelectedCharacter[1] = setting.SurvivalNations[scorer.Score];
					showNation(NameB, FlagB, setting.SelectedCharacter[1]);
					// The nation that comes in plays its own character at its round's stat.
					CStatInfo stat = new CStatInfo();
					for (int i = 0; i < CStatDefine.MAX_STAT; i++) {
						stat.values[i] = setting.SurvivalStat[scorer.Score];
					}
					foreach (CPlayerBase player in scorer.Opponent.Players) {
						player.SetStat(stat);
						player.LoadCharacter();
					}
					((CFieldPlayer)scorer.Opponent.Players[1]).BuildWeapon();
				}
			} else {
				pitch.SurvivalBall--;
			}
			// In survival mode, whether the match ends is decided only by the survival result, so
			// this replaces the sudden-death value.
			end = pitch.GetSurvivalResult() != CSoccerTeam.SoccerColor.NONE;
		}
		if (end) {
			// Invoke finds endMatch by name, so renaming that method would silently stop matches
			// from ending after a goal.
			Invoke("endMatch", 2f);
			return;
		}
		foreach (CSoccerTeam team in pitch._team) {
			// Kick-off is queued with a delay, so it arrives through CDispatcher.Update
			// KickOffDelay seconds later, while "GOAL!" stays on screen.
			CSceneSingleton<CDispatcher>.Instance.Dispatch(gameObject, team.gameObject, CTeamMsg.KickOff, KickOffDelay, team.MessageHandler);
		}
	}

	/// <summary>
	/// A tie outside survival goes to sudden death; anything else ends the match.
	/// </summary>
	private void timeOver() {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		CPlayerSetting setting = CMonoSingleton<CPlayerSetting>.Instance;
		// Only a tie outside survival mode leads to sudden death. A survival match ends when time
		// runs out, even on a tie.
		if (setting.Mode != GameMode.SurvivalMode && pitch._team[0].Score == pitch._team[1].Score) {
			setting.IsSuddenDeath = true;
			return;
		}
		endMatch();
	}

	private void endMatch() {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		CPlayerSetting setting = CMonoSingleton<CPlayerSetting>.Instance;
		pitch.GameOn = false;
		foreach (CSoccerTeam team in pitch._team) {
			CSceneSingleton<CDispatcher>.Instance.Dispatch(gameObject, team.gameObject, CTeamMsg.TimeOver, 0f, team.MessageHandler);
		}

		int a = pitch._team[0].Score;
		int b = pitch._team[1].Score;
		switch (setting.Mode) {
		case GameMode.ArcadeMode:
			setting.ProcessArcadeStage(a, b, setting.IsSuddenDeath);
			break;
		case GameMode.SurvivalMode:
			setting.ProcessSurvival(a, b, pitch.SurvivalBall);
			break;
		case GameMode.Tournament:
			setting.ProcessTounament(a, b, setting.IsSuddenDeath, true);
			break;
		case GameMode.QuickMode:
			setting.ProcessQuickStage(a, b);
			break;
		}
		// The result is worded from team A's side: "WIN" means A scored more.
		MessageLabel.text = (a > b) ? "WIN" : ((a < b) ? "LOSE" : "DRAW");
		Reward.gameObject.SetActive(true);
	}

	private CFieldPlayer human() {
		// The human player is team A's second player, index 1, after the keeper at index 0.
		return CSceneSingleton<CSoccerPitch>.Instance._team[0].Players[1] as CFieldPlayer;
	}

	public void OnClickShoot() {
		if (CSceneSingleton<CSoccerPitch>.Instance.GameOn) {
			human().OnShootButton();
		}
	}

	public void OnClickAttack() {
		if (CSceneSingleton<CSoccerPitch>.Instance.GameOn) {
			human().Attack();
		}
	}

	public void OnClickJump() {
		if (CSceneSingleton<CSoccerPitch>.Instance.GameOn) {
			human().Jump();
		}
	}
}
