using UnityEngine;

/// <summary>
/// Targets of a player's steering: Target for arriving and pursuing, TargetA and TargetB for
/// standing between two points.
/// </summary>
public class CSteering {
	public Vector3 Target;
	public Vector3 TargetA;
	public Vector3 TargetB;
}

/// <summary>
/// What keepers and field players share: steering on the pitch, stats, ball control, tackles and
/// stuns. A human player moves by the input axes instead of steering.
/// </summary>
public class CPlayerBase : MonoBehaviour {
	private enum Behaviour { None, Arrive, Pursuit, Interpose }

	public static Vector3 FieldAreaScale;
	/// <summary>
	/// LookAt set to this faces the way the player moves.
	/// </summary>
	public static readonly Vector3 NoLook = new Vector3(-1f, -1f, -1f);

	protected Transform _t;
	public Animator _anim;
	protected float _SpeedForce = 5f;
	protected BallControl _ballControl = BallControl.None;
	protected float MaxChaseDistance = 20f;

	public CSoccerTeam Team;
	public CPlayerRole Role;
	public bool IsHuman;
	public float AILevel = 3f;
	public int DefaultRegion;
	public CSteering Steering = new CSteering();
	public Vector3 LookAt = NoLook;
	public float TurnSpeed = 540f;

	private Behaviour _behaviour = Behaviour.None;
	private float _interposeDistance;
	private float _speedRatio = 1f;
	private float _verticalSpeed;
	private float _tackleUntil;
	private float _tackleReady;
	private float _kickReady;
	private float _stunUntil;
	private float _ballLostTime = -1f;
	protected float _stunRatio = 1f;

	public string CurrentAnimation {
		get { return _anim != null ? _anim.state : string.Empty; }
	}

	protected virtual void Reset() {
	}

	protected virtual void Awake() {
		_t = transform;
		_anim = GetComponent<Animator>();
	}

	protected virtual void Start() {
		FaceAttack();
	}

	protected virtual void Update() {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		Vector3 velocity = Vector3.zero;
		Vector3 facing = Vector3.zero;
		float speed = _SpeedForce * _speedRatio * (IsTackle() ? 1.8f : 1f) * (pitch.BallPlayer == this ? DribbleRatio() : 1f);

		if (IsStunned()) {
			velocity = Vector3.zero;
		} else if (IsHuman && pitch.GameOn && Role != CPlayerRole.goal_keeper) {
			velocity = Vector3.ClampMagnitude(new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical")), 1f) * speed;
		} else if (_behaviour != Behaviour.None) {
			Vector3 target = Steering.Target;
			if (_behaviour == Behaviour.Pursuit) {
				target = CSceneSingleton<CSoccerBall>.Instance.Pos();
			} else if (_behaviour == Behaviour.Interpose) {
				Vector3 line = Steering.TargetB - Steering.TargetA;
				line.y = 0f;
				target = Steering.TargetA + line.normalized * Mathf.Min(_interposeDistance, line.magnitude);
			}
			Vector3 diff = target - Pos();
			diff.y = 0f;
			// Arriving slows down within a unit of the target; pursuing stops short of the ball,
			// facing it.
			float slow = (_behaviour == Behaviour.Pursuit) ? 1f : Mathf.Clamp(diff.magnitude, 0f, 1f);
			float stop = (_behaviour == Behaviour.Pursuit) ? 0.3f : 0.05f;
			velocity = (diff.magnitude < stop) ? Vector3.zero : diff.normalized * speed * slow;
			facing = diff;
		}

		Vector3 p = _t.position + velocity * Time.deltaTime;
		if (p.y > 0f || _verticalSpeed > 0f) {
			_verticalSpeed += Physics.gravity.y * Time.deltaTime;
			p.y = Mathf.Max(0f, p.y + _verticalSpeed * Time.deltaTime);
			if (p.y <= 0f) {
				_verticalSpeed = 0f;
			}
		}
		_t.position = p;
		if (rigidbody != null) {
			rigidbody.velocity = velocity;
		}

		Face((LookAt != NoLook) ? LookAt - Pos() : (velocity != Vector3.zero) ? velocity : facing);
		if (pitch.BallPlayer == this) {
			carryBall();
		}
	}

	protected virtual void FixedUpdate() {
	}

	/// <summary>
	/// A keeper catches a free ball that hits its body.
	/// </summary>
	protected virtual void OnCollisionEnter(Collision collision) {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		if (Role == CPlayerRole.goal_keeper && pitch.GameOn && !IsStunned() && pitch.BallPlayer == null
			&& collision.gameObject.GetComponent<CSoccerBall>() != null) {
			pitch.BallPlayer = this;
		}
	}

	protected virtual void EndKickJob() {
		_ballControl = BallControl.None;
	}

	/// <summary>
	/// Linear from min at stat 0 to max at MAX_STAT_VALUE.
	/// </summary>
	protected float getStatValue(float min, float max, int stat) {
		return min + (max - min) * stat / CStatDefine.MAX_STAT_VALUE;
	}

	public virtual void SetStat(CStatInfo info) {
		_SpeedForce = getStatValue(3f, 7f, info.values[(int)STAT_TYPE.SPEED]);
		_stunRatio = getStatValue(1f, 0.4f, info.values[(int)STAT_TYPE.STAMINA]);
	}

	protected virtual float DribbleRatio() {
		return 1f;
	}

	public virtual string GetStateName() {
		return string.Empty;
	}

	public virtual void OnHaveBallChange(bool isGet) {
		_ballControl = isGet ? BallControl.Dribble : BallControl.None;
		if (isGet) {
			CSceneSingleton<CSoccerBall>.Instance.rigidbody.velocity = Vector3.zero;
		} else {
			_ballLostTime = Time.time;
		}
	}

	public virtual bool CanChaseBall() {
		return !IsStunned() && CSceneSingleton<CSoccerPitch>.Instance.GameOn
			&& (CSceneSingleton<CSoccerBall>.Instance.Pos() - HomeRegion().Center).magnitude < MaxChaseDistance;
	}

	/// <summary>
	/// Only a ball within reach can be taken: 2 units for a keeper, 1.5 for a field player. A
	/// player who has just lost the ball waits half a second before taking it back.
	/// </summary>
	public virtual bool CanHaveBall() {
		float reach = (Role == CPlayerRole.goal_keeper) ? 2f : 1.5f;
		return !IsStunned() && gameObject.activeInHierarchy && _ballLostTime + 0.5f <= Time.time
			&& (CSceneSingleton<CSoccerBall>.Instance.Pos() - Pos()).sqrMagnitude < reach * reach;
	}

	public virtual bool CanTackle() {
		return !IsStunned() && !IsTackle() && _tackleReady <= Time.time && CSceneSingleton<CSoccerPitch>.Instance.BallPlayer != this;
	}

	public virtual bool MessageHandler(CTelegram msg) {
		return false;
	}

	public Vector3 Pos() {
		return _t.position;
	}

	public void Stop() {
		_behaviour = Behaviour.None;
	}

	public void StopAll() {
		Stop();
		_tackleUntil = 0f;
	}

	public void ChangeMaxSpeed(float ratio) {
		_speedRatio = ratio;
	}

	public void SetDefaultHomeRegion() {
		Steering.Target = HomeRegion().Center;
	}

	public CRegion HomeRegion() {
		return CSceneSingleton<CSoccerPitch>.Instance.GetRegion(DefaultRegion);
	}

	public bool InHomeRegion() {
		return HomeRegion().Inside(Pos());
	}

	/// <summary>
	/// Puts the player on its home cell's centre, facing the opponent's goal.
	/// </summary>
	public void SetDefautPosition() {
		Stop();
		_t.position = HomeRegion().Center;
		FaceAttack();
	}

	public void StartInterpose(float distance, bool flag) {
		_interposeDistance = distance;
		_behaviour = Behaviour.Interpose;
	}

	public void StopInterpose() {
		if (_behaviour == Behaviour.Interpose) {
			_behaviour = Behaviour.None;
		}
	}

	public void StartArrive(Vector3 target) {
		Steering.Target = target;
		_behaviour = Behaviour.Arrive;
	}

	public bool AtTarget(float range) {
		Vector3 diff = Steering.Target - Pos();
		diff.y = 0f;
		return diff.magnitude <= range;
	}

	public void StartPursuitBall() {
		_behaviour = Behaviour.Pursuit;
	}

	public void StopPursuitBall() {
		if (_behaviour == Behaviour.Pursuit) {
			_behaviour = Behaviour.None;
		}
	}

	/// <summary>
	/// A short lunge at the ball. While it lasts the ball counts as nearer (see jobHaveBall).
	/// </summary>
	public void Tackle() {
		if (!CanTackle()) {
			return;
		}
		_tackleUntil = Time.time + 0.4f;
		_tackleReady = Time.time + 1f;
		StartPursuitBall();
		CMonoSingleton<CPlayerSetting>.Instance.Statics[Team.Index, CStatics.TACKLE]++;
	}

	public bool IsTackle() {
		return Time.time < _tackleUntil;
	}

	public bool CanKick() {
		return _kickReady <= Time.time && CSceneSingleton<CSoccerPitch>.Instance.BallPlayer == this;
	}

	/// <summary>
	/// Passes to the teammate FindPassTarget picks, or up the pitch when there is none.
	/// </summary>
	public void PassAuto() {
		CPlayerBase target = Team.FindPassTarget(this);
		Vector3 dir = (target != null) ? target.Pos() - Pos() : new Vector3(Team.AttackDir, 0f, 0f);
		dir.y = 0f;
		Kick(dir.normalized * Mathf.Clamp(dir.magnitude * 0.9f, 6f, 12f) + Vector3.up * 2f);
	}

	protected void Kick(Vector3 velocity) {
		_kickReady = Time.time + 0.5f;
		CSceneSingleton<CSoccerBall>.Instance.Kick(velocity);
		Invoke("EndKickJob", 0.3f);
	}

	/// <summary>
	/// Sizes the player from its team's selected character.
	/// </summary>
	public void LoadCharacter() {
		CCharacter character = CPlayerSetting.FindCharacter(CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[Team.Index]);
		if (character != null) {
			_t.localScale = Vector3.one * character.scale;
		}
	}

	/// <summary>
	/// A stunned player stands still and drops the ball. STAMINA shortens it.
	/// </summary>
	public void Stun(float seconds) {
		_stunUntil = Time.time + seconds * _stunRatio;
		Stop();
		if (CSceneSingleton<CSoccerPitch>.Instance.BallPlayer == this) {
			CSceneSingleton<CSoccerPitch>.Instance.BallPlayer = null;
		}
	}

	public bool IsStunned() {
		return Time.time < _stunUntil;
	}

	protected void Jump(float speed) {
		_verticalSpeed = speed;
	}

	private void carryBall() {
		Vector3 hold = (Role == CPlayerRole.goal_keeper) ? new Vector3(0f, 1.2f, 0.4f) : new Vector3(0f, 0f, 0.6f);
		Vector3 p = _t.position + _t.rotation * hold;
		p.y = Mathf.Max(p.y, CSceneSingleton<CSoccerBall>.Instance.Radius);
		CSceneSingleton<CSoccerBall>.Instance.transform.position = p;
	}

	private void FaceAttack() {
		_t.rotation = Quaternion.LookRotation(new Vector3((Team != null) ? Team.AttackDir : 1f, 0f, 0f));
	}

	private void Face(Vector3 dir) {
		dir.y = 0f;
		if (dir.sqrMagnitude < 1e-4f) {
			return;
		}
		Vector3 f = _t.forward;
		float current = Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg;
		float wanted = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
		float delta = wanted - current;
		while (delta > 180f) delta -= 360f;
		while (delta < -180f) delta += 360f;
		float step = TurnSpeed * Time.deltaTime;
		_t.rotation = Quaternion.Euler(0f, current + Mathf.Clamp(delta, -step, step), 0f);
	}
}
