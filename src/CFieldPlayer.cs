using UnityEngine;
using System.Collections.Generic;

public class CFieldPlayerStateMachine : CStateMachine<CFieldPlayer> {
}

/// <summary>
/// The outfield player: carries the ball, shoots, tackles, fires its weapon and jumps. Team A's
/// is the human player, driven by the input axes and the game buttons.
/// </summary>
public class CFieldPlayer : CPlayerBase {
	private class CBullet {
		public Vector3 Pos;
		public Vector3 Velocity;
		public float DieTime;
	}

	private CFieldPlayerStateMachine _stateMachine;
	private CWeaponInfo _weapon;
	private List<CBullet> _bullets = new List<CBullet>();
	private float _attackReady;

	protected float _ShootForce = 18f;
	protected float _DribbleRatio = 0.8f;
	protected float _TackleRange = 1.5f;
	protected float _JumpForce = 5f;
	protected float _AttackRatio = 1f;

	public float TackleRange { get { return _TackleRange; } }

	public CFieldPlayerStateMachine GetFSM() {
		return _stateMachine;
	}

	protected override void Awake() {
		base.Awake();
		MaxChaseDistance = 60f;
		_stateMachine = gameObject.AddComponent<CFieldPlayerStateMachine>();
	}

	protected override void Start() {
		base.Start();
		_stateMachine.Init(this);
		SetIndividualState(CWait.Instance);
	}

	protected override void Update() {
		base.Update();
		updateBullets();
	}

	public void SetIndividualState(CState<CFieldPlayer> state) {
		GetFSM().ChangeState(state);
	}

	public override string GetStateName() {
		return (GetFSM().CurrentState == null) ? "null" : GetFSM().CurrentState.ToString();
	}

	public override bool MessageHandler(CTelegram msg) {
		return _stateMachine.HandleMessage(msg);
	}

	public override void SetStat(CStatInfo info) {
		base.SetStat(info);
		_ShootForce = getStatValue(12f, 28f, info.values[(int)STAT_TYPE.SHOOT]);
		_DribbleRatio = getStatValue(0.6f, 1f, info.values[(int)STAT_TYPE.DRIBBLE]);
		_TackleRange = getStatValue(1f, 2.5f, info.values[(int)STAT_TYPE.TACKLE]);
		_JumpForce = getStatValue(4f, 7f, info.values[(int)STAT_TYPE.JUMP]);
		_AttackRatio = getStatValue(0.5f, 1.5f, info.values[(int)STAT_TYPE.ATTACK]);
	}

	protected override float DribbleRatio() {
		return _DribbleRatio;
	}

	/// <summary>
	/// The weapon of the team's selected character, by its Weapon.csv number.
	/// </summary>
	public void BuildWeapon() {
		CPlayerSetting setting = CMonoSingleton<CPlayerSetting>.Instance;
		CCharacter character = CPlayerSetting.FindCharacter(setting.SelectedCharacter[Team.Index]);
		_weapon = setting.GameData.Weapons.Find(w => w.no.ToString() == character.weapon);
	}

	/// <summary>
	/// Kicks the held ball along dir, raised by value degrees, at power times the SHOOT stat's
	/// speed. The other keeper then decides whether to step or dive.
	/// </summary>
	public void Shoot(Vector3 dir, float power, float value) {
		if (CSceneSingleton<CSoccerPitch>.Instance.BallPlayer != this) {
			return;
		}
		dir.y = 0f;
		float rad = value * Mathf.Deg2Rad;
		Vector3 velocity = (dir.normalized * Mathf.Cos(rad) + Vector3.up * Mathf.Sin(rad)) * _ShootForce * power;
		Kick(velocity);
		CMonoSingleton<CPlayerSetting>.Instance.Statics[Team.Index, CStatics.SHOOT]++;

		CGoalKeeper keeper = Team.Opponent.Players[0] as CGoalKeeper;
		if (keeper == null || !keeper.gameObject.activeInHierarchy) {
			return;
		}
		float matchTime;
		Vector3 matchDiff;
		switch ((enIsCatch)keeper.NeedCatchBall(CSceneSingleton<CSoccerBall>.Instance.Pos(), velocity, out matchTime, out matchDiff)) {
		case enIsCatch.JUMP_WALK:
			keeper.SetIndividualState(CCatchBallMove.Instance);
			keeper.MoveToCatch(matchTime, matchDiff);
			break;
		case enIsCatch.JUMP_JUMP:
			keeper.SetIndividualState(CCatchBallJump.Instance);
			keeper.JumpToCatch(matchTime, matchDiff);
			CMonoSingleton<CPlayerSetting>.Instance.Statics[keeper.Team.Index, CStatics.JUMP]++;
			break;
		}
	}

	/// <summary>
	/// Shoots at the opponent's best target. The AI misses it by more the lower its level.
	/// </summary>
	public void ShootAtGoal() {
		Vector3 target = Team.Opponent.FindBestShootTarget();
		if (!IsHuman) {
			target.z += Random.Range(-1f, 1f) * (5f - AILevel) * 0.3f;
		}
		Shoot(target - CSceneSingleton<CSoccerBall>.Instance.Pos(), 1f, 8f);
	}

	/// <summary>
	/// The shoot button shoots with the ball and tackles without it.
	/// </summary>
	public void OnShootButton() {
		if (CSceneSingleton<CSoccerPitch>.Instance.BallPlayer == this) {
			ShootAtGoal();
		} else {
			Tackle();
		}
	}

	/// <summary>
	/// Fires the weapon's bullets in a fan ahead. A bullet stuns the first opponent within its
	/// stun range.
	/// </summary>
	public void Attack() {
		if (_weapon == null || Time.time < _attackReady || IsStunned()) {
			return;
		}
		_attackReady = Time.time + _weapon.bulletlife;
		for (int i = 0; i < _weapon.bulletCount; i++) {
			float spread = (i - (_weapon.bulletCount - 1) * 0.5f) * 10f;
			CBullet bullet = new CBullet();
			bullet.Pos = Pos();
			bullet.Velocity = Quaternion.Euler(0f, spread, 0f) * _t.forward * _weapon.bulletSpeed;
			bullet.DieTime = Time.time + _weapon.bulletlife;
			_bullets.Add(bullet);
		}
		CMonoSingleton<CPlayerSetting>.Instance.Statics[Team.Index, CStatics.ATTACK]++;
	}

	private void updateBullets() {
		foreach (CBullet bullet in _bullets.ToArray()) {
			bullet.Pos += bullet.Velocity * Time.deltaTime;
			foreach (CPlayerBase other in Team.Opponent.Players) {
				Vector3 diff = other.Pos() - bullet.Pos;
				diff.y = 0f;
				if (other.gameObject.activeInHierarchy && diff.magnitude <= _weapon.bulletStunRange) {
					other.Stun(_weapon.bulletStunForce * _AttackRatio);
					bullet.DieTime = 0f;
					break;
				}
			}
			if (bullet.DieTime <= Time.time) {
				_bullets.Remove(bullet);
			}
		}
	}

	/// <summary>
	/// The jump camera follows a human jump.
	/// </summary>
	public void Jump() {
		if (Pos().y > 0f || IsStunned()) {
			return;
		}
		Jump(_JumpForce);
		CMonoSingleton<CPlayerSetting>.Instance.Statics[Team.Index, CStatics.JUMP]++;
		if (IsHuman && CGameUI.JumpCamera != null) {
			CGameUI.JumpCamera.GetComponent<CJumpCamera>().StartJumpFollow();
		}
	}
}


/// <summary>
/// Shared message handling for field player states. The AI looks again every 0.5 s divided by
/// its level.
/// </summary>
public class CFieldState : CState<CFieldPlayer> {
	public override float GetInterval(CFieldPlayer player) {
		return 0.5f / Mathf.Max(1f, player.AILevel);
	}

	public override bool OnMessage(CFieldPlayer player, CTelegram telegram) {
		switch (telegram.Msg) {
		case CPlayerMsg.GoHome:
			player.SetIndividualState(CGoHome.Instance);
			return true;
		case CPlayerMsg.Wait:
		case CPlayerMsg.GoalWin:
		case CPlayerMsg.GoalLose:
			player.SetIndividualState(CWait.Instance);
			return true;
		}
		return false;
	}
}


public class CWait : CFieldState {
	private static CWait _instance;

	public static CWait Instance {
		get {
			if (_instance == null) {
				_instance = new CWait();
			}
			return _instance;
		}
	}

	public override void Enter(CFieldPlayer player) {
		player.Stop();
	}
}


public class CGoHome : CFieldState {
	private static CGoHome _instance;

	public static CGoHome Instance {
		get {
			if (_instance == null) {
				_instance = new CGoHome();
			}
			return _instance;
		}
	}

	public override float GetInterval(CFieldPlayer player) {
		return 0f;
	}

	public override void Enter(CFieldPlayer player) {
		player.StartArrive(player.HomeRegion().Center);
	}

	public override void Execute(CFieldPlayer player) {
		if (player.AtTarget(0.3f)) {
			player.Stop();
		}
	}
}


/// <summary>
/// Runs at the ball and tackles an opponent who holds it within reach.
/// </summary>
public class CChaseBall : CFieldState {
	private static CChaseBall _instance;

	public static CChaseBall Instance {
		get {
			if (_instance == null) {
				_instance = new CChaseBall();
			}
			return _instance;
		}
	}

	public override void Execute(CFieldPlayer player) {
		if (!player.CanChaseBall()) {
			player.Stop();
			return;
		}
		if (!player.IsTackle()) {
			player.StartPursuitBall();
		}
		CPlayerBase holder = CSceneSingleton<CSoccerPitch>.Instance.BallPlayer;
		if (holder != null && holder.Team != player.Team && (holder.Pos() - player.Pos()).magnitude < player.TackleRange) {
			player.Tackle();
		}
	}

	public override void Exit(CFieldPlayer player) {
		player.StopPursuitBall();
	}
}


/// <summary>
/// Carries the ball at the opponent's goal and shoots once in range.
/// </summary>
public class CDribble : CFieldState {
	private static CDribble _instance;

	public static CDribble Instance {
		get {
			if (_instance == null) {
				_instance = new CDribble();
			}
			return _instance;
		}
	}

	public override void Execute(CFieldPlayer player) {
		if (CSceneSingleton<CSoccerPitch>.Instance.BallPlayer != player) {
			return;
		}
		Vector3 goal = player.Team.Opponent.HomeGoal;
		if ((goal - player.Pos()).magnitude < CSingleton<CSoccerParam>.Instance.ShootRange) {
			player.ShootAtGoal();
		} else {
			player.StartArrive(goal);
		}
	}
}
