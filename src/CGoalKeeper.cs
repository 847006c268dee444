/*
 * Drives the goalkeeper: it adds its own state machine on Awake and chooses the active state from
 * two slots, a team state and an individual state that overrides it. It predicts an incoming shot
 * by stepping the ball's arc until it crosses the jump-box layer. It then either slides sideways
 * or jumps toward the hit point, and Update applies the stored velocity each frame. Timed Invoke
 * calls end the move, the jump and the catch animation, and return the individual slot to the none
 * state so the team state resumes. The singleton state classes below share one message handler
 * that maps player messages onto either slot.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Closes the generic state machine over the keeper so Awake can add it as a component.
/// </summary>
public class CGoalKeeperStateMachine : CStateMachine<CGoalKeeper> {
}

public class CGoalKeeper : CPlayerBase 
{	
	private CGoalKeeperStateMachine _stateMachine;
	public GameObject			Predict;
	public float				CatchMoveSpeed;
	public float				CatchRotateSpeed;
	public CParticleObject		FxKeeperCapture;
	public CParticleObject		FxKeeperDrop;
	public Transform			TargetCube;
	/// <summary>
	/// While set, Update moves the keeper and drags the catch collider toward the ball;
	/// CanChaseBall and CanHaveBall also refuse while either catch flag is set.
	/// </summary>
	public bool					IsCatchJump 	= false;
	public bool					IsCatchMove		= false;
	/// <summary>
	/// Farthest distance the catch collider is pulled from its rest position toward the ball during
	/// a jump.
	/// </summary>
	public float				CatchRange;
	public float				TendInterval;
	/// <summary>
	/// Compared against squared distances: CTendGoal starts an intercept inside it, and
	/// CInterceptBall gives up beyond 1.4 times it.
	/// </summary>
	public float				IntercetSqrt;
		
	[HideInInspector]
	public float				RotationY;
	
	/// <summary>
	/// Single-bit mask of the jump box's layer, so PredictBall's Linecast only reports hits on that
	/// layer.
	/// </summary>
	private int					_jumpBoxLayerMask;
	private Transform			_jumpBox;
	private Transform			_catchCollider;
	private Vector3				_catchCenter;
	/// <summary>
	/// Negated signed angle from PredictBall; its sign chooses the left or right jump animation and
	/// its size chooses the jump type.
	/// </summary>
	private float				_jumpAngle;
	private Vector3				_jumpTarget;			//	目標
	private float				_jumpCatchTime;			//	到達時間
	private float				_jumpStartTime;			//	ジャンプ開始時間
	private float				_jumpPeakTime;			//	ジャンプ最高点時間
	private float 				_jumpMatchTime;			//	滞空時間
	private Vector3				_jumpVelocity;			//	速度
	public float				JumpLevel 		= 1f;	//	飛ぶ速度倍率
	
	private int					_jumpHash;
	private int					_jumpTransitionName;
	
	public enum CatchState{
		CATCH_NONE,
		CATCH_WAIT,
		CATCH_START,
	};
	
	/// <summary>
	/// Stops PlayCatchAnimation from restarting while a catch animation is running;
	/// EndCatchAnimation resets it two seconds later.
	/// </summary>
	private CatchState			_catchState = CatchState.CATCH_NONE;
	private int _jumpIndex;
	[HideInInspector]
	public 	float				CatchMove		= 0;		//	捕球移動判定
	public					AudioClip	CatchSound		= null;
	public float				MoveSpeed		= 1f;
	public float				TendSpeedRatio	= 0.05f;
	
	/// <summary>
	/// Slot 0 holds the team state and slot 1 the individual state; the individual state runs
	/// unless it is CNoneKeeper.
	/// </summary>
	private CState<CGoalKeeper>[]	States = new CState<CGoalKeeper>[]{
		CNoneKeeper.Instance,
		CNoneKeeper.Instance
	};
	
	/// <summary>
	/// Full-path hashes of the six jump animator states; Update compares them with the current
	/// state to clear the Jump trigger integer once a jump has started.
	/// </summary>
	static int[] jumpHash = new int[]{
		Animator.StringToHash("Jump.LeftHigh"),
		Animator.StringToHash("Jump.LeftMiddle"),
		Animator.StringToHash("Jump.LeftLow"),
		Animator.StringToHash("Jump.RightHigh"),
		Animator.StringToHash("Jump.RightMiddle"),
		Animator.StringToHash("Jump.RightLow")
	};
	
	public CGoalKeeperStateMachine GetFSM()
	{
		return _stateMachine;
	}
	
	protected override void Reset()
	{
		base.Reset();
		
		CatchMoveSpeed		= 0.3f;
		CatchRotateSpeed	= 6f;
		CatchRange			= 1f;
	}
	
	/// <summary>
	/// The state machine must exist before the two Set calls below, because both call ChangeState
	/// through GetFSM.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		_stateMachine		= gameObject.AddComponent<CGoalKeeperStateMachine>();
		_jumpBox			= _t.FindChild("JumpBox");
		if(_jumpBox == null) {
			
		}
		
		SetIndividualState(CNoneKeeper.Instance);
		SetTeamState(CNoneKeeper.Instance);
	}
	
	protected override void Start()
	{
		base.Start();
		// Team A faces +90 degrees about Y, every other team -90.
		RotationY = (Team.TeamColor == CSoccerTeam.SoccerColor.A) ? 90 : -90;
		MaxChaseDistance 	= 25f;
		
		_catchCollider		= _t.FindChild("CatchCollider");
		if(_catchCollider == null) {
			
		}
		// Rest local position of the catch collider; Update offsets the collider from it and keeps
		// its local z.
		_catchCenter = _catchCollider.localPosition;
		
		_stateMachine.Init(this);
		_stateMachine.CurrentState = null;
		
		_jumpBoxLayerMask	= 1 << _jumpBox.gameObject.layer;
		_jumpHash			= Animator.StringToHash("Base Layer.LeftHigh");
		_jumpTransitionName	= Animator.StringToHash("Base Layer.AnyState -> JumpBlend");
		
		// One pooled effect of each kind, spawned by OnCaptureBall and OnJumpDrop.
		FxKeeperDrop.CreatePool(1);
		FxKeeperCapture.CreatePool(1);
	}
	
	protected override void Update()
	{
		base.Update();
		
		// Draws the trajectory last predicted by PredictBall as red segments; at least two points
		// are needed for a segment.
		if(shootLine.Count >= 2) {
			for(int i = 0; i < shootLine.Count - 1; ++i) {
				Debug.DrawLine(shootLine[i], shootLine[i+1], Color.red);
			}
		}
		_anim.SetFloat("ZSpeed", rigidbody.velocity.z);
		
		if(IsCatchJump) {
			// Once the animator has entered any jump state, Jump is reset to 0 so the jump is not
			// triggered again.
			foreach(var jh in jumpHash) {
				if(jh == _anim.GetCurrentAnimatorStateInfo(0).nameHash) {
					_anim.SetInteger("Jump", 0);
					break;
				}
			}
			// Velocity is applied only between the delayed start and the peak time, so the keeper
			// holds still during the wind-up and stops rising after the peak.
			if(_jumpStartTime <= Time.time && Time.time <= _jumpPeakTime) {
				_t.position += _jumpVelocity * Time.deltaTime;
			}
			
			// The collider is placed along the line from the catch centre to the ball, capped at
			// CatchRange; with the ball 3 units away and CatchRange 1, it sits 1 unit toward the
			// ball.
			Vector3 diff			= CSceneSingleton<CSoccerBall>.Instance.Pos() - (_t.position + _catchCenter);
			float len				= Mathf.Clamp(diff.magnitude, 0, CatchRange);
			var pos					= _t.position + _catchCenter + diff.normalized * len;
			_catchCollider.position	= pos;
			
			// Restoring the local z keeps the collider from drifting out of its original local z
			// plane.
			var localPos			= _catchCollider.localPosition;
			localPos.z				= _catchCenter.z;
			_catchCollider.localPosition = localPos;
		}
		// The side move uses the same velocity field; it runs every frame until EndMoveToCatch
		// clears the flag.
		if(IsCatchMove) {
			_t.position += _jumpVelocity * Time.deltaTime;
		}
	}
	
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
	}
	
	void LateUpdate() 
	{
	}
	
	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);
	}
	
	//	パラメーターアベレージ表示
	public override void SetStat(CStatInfo info)
	{
		//	ここで個別にステータス反映
		base.SetStat(info);
		
		// Every keeper value below comes from the same INTERRUPT stat, each with its own pair of
		// bounds; the TendInterval pair runs from 0.2 down to 0.
		CatchRange			= getStatValue(0.2f, 2.3f, info.values[(int)STAT_TYPE.INTERRUPT]);
		JumpLevel			= getStatValue(0.2f, 2.5f, info.values[(int)STAT_TYPE.INTERRUPT]);
		TendInterval		= getStatValue(0.2f, 0f, info.values[(int)STAT_TYPE.INTERRUPT]);
		
		// Starts from the pitch region width passed through CSoccerParam.Sqrt, then is scaled by
		// the stat factor on the next line.
		IntercetSqrt		= CSingleton<CSoccerParam>.Instance.Sqrt(CSceneSingleton<CSoccerPitch>.Instance.RegionWidth);
		IntercetSqrt		*= getStatValue(0.6f, 0.9f, info.values[(int)STAT_TYPE.INTERRUPT]);
		_SpeedForce			*= getStatValue(0.3f, 1f, info.values[(int)STAT_TYPE.INTERRUPT]);
	}
	
	public override string GetStateName()
	{
		return GetFSM().CurrentState.ToString();
	}
	
	//	チームステート
	public void SetTeamState(CState<CGoalKeeper> state)
	{
		// A new team state takes effect at once only when no individual state is active; otherwise
		// it waits in slot 0 until the individual slot returns to none.
		States[0]	= state;
		if(States[1] == CNoneKeeper.Instance) {
			GetFSM().ChangeState(States[0]);
		}
	}
	
	//	個人ステート
	public void SetIndividualState(CState<CGoalKeeper> state)
	{
		// Setting CNoneKeeper falls back to whatever team state is stored; any other state
		// overrides it.
		States[1]	= state;
		if(States[1] == CNoneKeeper.Instance) {
			GetFSM().ChangeState(States[0]);
		} else {
			GetFSM().ChangeState(States[1]);
		}
	}
	
	//	ボール制御変更
	public override void OnHaveBallChange(bool isGet)
	{
		base.OnHaveBallChange(isGet);
		// Gaining the ball switches ball control to Catch and starts the catch animation; losing
		// it does nothing extra here.
		if(isGet) {
			_ballControl = BallControl.Catch;
			PlayCatchAnimation();
		} else {
		}
	}
	
	//	インターセプト可能な距離か
	public bool 	BallWithinRangeForIntercept()
	{
		return (false);
	}
	
	//	ボール追跡状態に移行できるか
	public override bool CanChaseBall()
	{
		// Chasing is refused while a catch jump or catch move is in progress, even if the base
		// check allows it.
		if(!base.CanChaseBall()) {
			return false;
		}
		if(IsCatchJump || IsCatchMove) {
			return false;
		}
		return true;
	}
	
	//	ボール所持状態に移行できるか
	public override bool CanHaveBall()
	{
		if(!base.CanHaveBall()) {
			return false;
		}
		if(IsCatchJump || IsCatchMove) {
			return false;
		}
		return true;
	}
	
	//	プレイヤーが一人もいない時の後ろにいるかどうか
	public Vector3 GetRearInterposeTarget()
	{
		Vector3 target = Vector3.zero;
		
		return (target);
	}
	
	//	メッセージハンドラ
	public override bool MessageHandler(CTelegram msg)
	{
		// Messages go through the state machine; for keeper states they reach the shared switch in
		// CKeeperState.OnMessage.
		return _stateMachine.HandleMessage(msg);
	}
	
	
	public void OnCaptureBall()
	{
		// The effect plays at the keeper's position and is reserved for recycling into the
		// one-slot pool made in Start.
		CParticleObject obj = FxKeeperCapture.Spawn(_t.position);
		obj.Play();
		obj.ReserveRecycle();
	}
	
	public void OnJumpDrop()
	{
		CParticleObject obj = FxKeeperDrop.Spawn(_t.position);
		obj.Play();
		obj.ReserveRecycle();
	}
	
	public override bool CanTackle()
	{
		// Tackling is refused while the state machine is in either catch state.
		if(GetFSM().CurrentState == CCatchBallJump.Instance || GetFSM().CurrentState == CCatchBallMove.Instance) {
			return false;
		}
		return base.CanTackle();
	}
	
	/// <summary>
	/// Points of the last predicted trajectory, filled by PredictBall and drawn by Update.
	/// </summary>
	List<Vector3> shootLine = new List<Vector3>();
	
	/// <summary>
	/// ボールの飛んでくる線を取る
	/// </summary>
	/// <returns>
	/// 角度,ボールの目標点,到達時間
	/// </returns>
	public bool PredictBall(Vector3 ballPos, Vector3 ballVelocity, out float angle, out Vector3 hitPoint, out float matchTime)
	{
		// The step time is the ball-to-keeper distance divided by the ball's horizontal speed, cut
		// into 15 steps; for example, 20 units at 10 units per second gives 2 s / 15, about 0.133
		// s.
		Vector3 dir	= ballVelocity;
		dir.y		= 0;
		float dt	= ((ballPos - _t.position).magnitude / dir.magnitude);
		dt			= dt / 15f;
		
		// Gravity is flipped upward and its y is scaled by 1 plus the ball's drag; with drag 0.5
		// it becomes 14.715, so after 1 s the point drops 0.4 * 14.715, about 5.9 units.
		Vector3 gravity		= -1f * Physics.gravity;
		gravity.y			*= 1f + CSceneSingleton<CSoccerBall>.Instance.rigidbody.drag;
		// The prediction looks at most 5 seconds ahead, and matchTime stays 5 when nothing is hit.
		float castTime		= 5;
		
		shootLine.Clear();
		
		float t			= 0;
		Vector3 nextPos	= Vector3.zero;
		Vector3 prePos	= ballPos;
		angle			= 0f;
		matchTime		= castTime;
		hitPoint		= Vector3.zero;
		
		//	自陣から撃たれている場合キャンセル
		if(ballVelocity.x * (2 * Team.Index - 1) < 0f) {
			return false;
		}
		
		shootLine.Add(prePos);
		while(t < castTime) {
			t		+= dt;
			nextPos	 = ballPos + (ballVelocity * t) - (0.4f * Mathf.Pow(t, 2f) * gravity);
			// Below the keeper's height the point is held at that height, and later steps use
			// plain gravity without the drag scaling.
			if(nextPos.y < Pos().y) {
				nextPos.y	= Pos().y;
				gravity		= -1 * Physics.gravity;
			}
			shootLine.Add(nextPos);
			// Points from the first 0.1 s are recorded but not tested for hits.
			if(t < 0.1f) {
				continue;
			}
			
			RaycastHit hit;
			// Each segment between consecutive predicted points is tested against the jump box;
			// the first hit fixes the target and ends the search.
			if(Physics.Linecast(prePos, nextPos, out hit, _jumpBoxLayerMask)) {
				hitPoint		= hit.point;
				_jumpTarget		= hitPoint;
				
				// Unsigned angle between the keeper-to-hit offset in the z/y plane and straight
				// up; a hit 1 unit sideways and 1 unit up gives 45 degrees, after which the side
				// of the hit sets the sign per team colour.
				angle	 		= Vector2.Angle(new Vector2(hitPoint.z - Pos().z, hitPoint.y - Pos().y), Vector2.up);
				angle			= Mathf.Clamp(angle, -90f, 90f);
				if(Team.TeamColor == CSoccerTeam.SoccerColor.A) {
					if(hitPoint.z < Pos().z) {
						angle =  -angle;
					}
				}
				if(Team.TeamColor == CSoccerTeam.SoccerColor.B) {
					if (hitPoint.z > Pos().z) {
						angle = -angle;
					}
				}
				_jumpAngle		= -angle;
				// matchTime is the start of the step whose segment hit, not its end.
				matchTime		= t - dt;
				break;
			}
			
			//	ゴールマウスを外れている場合
			if(Mathf.Abs(Pos().x) < Mathf.Abs(nextPos.x)) {
				t				= castTime + 1f;
				break;
			}
			prePos				= nextPos;
		}
		// t stays below castTime only when the loop broke on a hit.
		if(t < castTime) {
			//既にヒットしている
			return (true);
		}
		//ヒット予測なし
		return (false);
	}
	
	/// <summary>
	/// 飛べないときは1
	/// 飛ぶなら2
	/// </summary>
	public int NeedCatchBall(Vector3 ballPos, Vector3 force, out float matchTime, out Vector3 matchDiff)
	{
		// Returns an enIsCatch value as an int: JUMP_NO with no prediction, JUMP_WALK for a target
		// under 2.5 units up and within 0.8 horizontally, otherwise JUMP_JUMP.
		int needJump		= 0;
		float		angle	= 0f;
		Vector3		hitPoint;
		
		float matchDistance = 0f;
		
		matchDiff			= Vector3.zero;
		//	予測が出なかった
		if(PredictBall(ballPos, force, out angle, out hitPoint, out matchTime) == false) {
			needJump	= (int)(enIsCatch.JUMP_NO);
			return (needJump);
		} else {
			//	止めれる
			Vector3 diff		= _jumpTarget - _t.position;
			Vector3 retdiff		= new Vector3(diff.x, 0, diff.z);
			float reachDistance = 2.5f;
			//	近い
			if(diff.y < reachDistance && retdiff.magnitude < 0.8f) {
				needJump		= (int)(enIsCatch.JUMP_WALK);
				matchDiff		= retdiff;
			} else {
				needJump		= (int)(enIsCatch.JUMP_JUMP);
				matchDiff		= diff;
				
				// The jump covers only the height beyond 90% of reach; a target 3 units up gives 3
				// - 2.25 = 0.75, and one 1 unit up gives 0.
				matchDiff.y		= Mathf.Clamp(diff.y - reachDistance * 0.9f, 0f, diff.y);
			}
		}
		return (needJump);
	}
	
	/// <summary>
	/// ジャンプキャッチ出来ないボールかどうか
	/// </summary>
	public void MoveToCatch(float matchTime, Vector3 matchDiff)
	{
		// A 0.3 s prediction becomes 0.5 s, so a 0.6 unit sideways offset gives a z speed of 1.2
		// times JumpLevel; x is zeroed so the keeper never moves along the goal line.
		matchTime		= Mathf.Clamp(matchTime, 0.5f, 2f);
		
		IsCatchMove		= true;
		
		_jumpVelocity	= matchDiff / matchTime * JumpLevel;
		_jumpVelocity.x	= 0f;
		Invoke("EndMoveToCatch", matchTime);
	}
	
	void EndMoveToCatch()
	{
		// The individual slot is cleared only if the move state is still current, so a state that
		// has taken over is kept; the flag is always cleared.
		if(GetFSM().CurrentState == CCatchBallMove.Instance) {
			SetIndividualState(CNoneKeeper.Instance);	//	状態を戻す
		}
		IsCatchMove		= false;
	}
	
	//	捕球時間待ち
	public void PlayCatchAnimation()
	{
		if(_catchState == CatchState.CATCH_START) {
			return;
		}
		_catchState		= CatchState.CATCH_START;
		// Starts the catch blend 30% in and feeds it the ball's current height.
		_anim.Play("Base Layer.CatchBlend", 0, 0.3f);
		_anim.SetFloat("BallHeight", CSceneSingleton<CSoccerBall>.Instance.Pos().y);
		
		Invoke("EndCatchAnimation", 2f);
	}
	
	public void EndCatchAnimation()
	{
		_catchState		= CatchState.CATCH_NONE;
	}
	
	/// <summary>
	/// ジャンプキャッチ
	/// </summary>
	public void JumpToCatch(float matchTime, Vector3 matchDiff)
	{
		// 先行入力をベースに作られている
		float[]	jumpTimelength = new float[]{
			41.00f/15f,
			44.00f/15f,
			37.00f/15f,
		};
		
		//	滞在時間
		int type					= 0;
		// The catch collider is only active while the jump lasts; EndJumpToCatch disables it
		// again.
		IsCatchJump					= true;
		_catchCollider.gameObject.SetActive(true);
		
		float angle					= Mathf.Abs(_jumpAngle);
		// Steep angles above 70 degrees give type 2, above 30 give type 1, otherwise type 0.
		type						= (angle > 70f) ? 2 : ((angle > 30) ? 1 : 0);
		_jumpCatchTime				= Time.time;
		_jumpPeakTime				= Time.time + matchTime;
		_jumpStartTime				= Time.time + CSingleton<CSoccerParam>.Instance.JumpStartTime[type];
		// The delayed start is kept between now and 0.05 s before the peak, so the flight time
		// used below is at least 0.05 s.
		_jumpStartTime				= Mathf.Clamp(_jumpStartTime, _jumpCatchTime, _jumpPeakTime - 0.05f);
		//	MatchTimeだけで飛ばせる速度
		
		_jumpVelocity				= matchDiff / (_jumpPeakTime - _jumpStartTime) * (JumpLevel);
		_jumpVelocity				= Vector3.ClampMagnitude(_jumpVelocity, CSingleton<CSoccerParam>.Instance.MaxJumpSpeed);
		if(_jumpAngle < 0f) {
			// Negative angles trigger Jump values -1 to -3, positive ones 1 to 3; for type 1 the
			// body is also tilted by 50 minus the angle, so 40 degrees tilts 10 degrees.
			_anim.SetInteger("Jump", -(type + 1));
			if(type == 1) {
				_t.Rotate(0.0f, 0.0f, -(50f - angle));
			}
		} else {
			_anim.SetInteger("Jump", (type + 1));
			if(type == 1) {
				_t.Rotate(0.0f, 0.0f, 50f - angle);
			}
		}
		// The animation frame counts are converted at 15 per second and then shortened by 1.5;
		// type 0 ends after 41/15/1.5, about 1.82 s.
		Invoke("EndJumpToCatch", jumpTimelength[type] / 1.5f);
	}
	
	void EndJumpToCatch()
	{
		_anim.speed						= 1f;
		IsCatchJump						= false;
		_catchCollider.gameObject.SetActive(false);
		
		// The individual slot returns to none only if the jump state is still stored, leaving any
		// newer individual state in place.
		if(States[1] == CCatchBallJump.Instance) {
			SetIndividualState(CNoneKeeper.Instance);	//	状態を戻す
		}
		OnJumpDrop();
	}
	
	protected override void EndKickJob()
	{
		base.EndKickJob();
		
		//	キーパーがボールを持っている
		//	状態を戻す
		if(States[1] == CPutBallBackInPlay.Instance) {
			SetIndividualState(CNoneKeeper.Instance);
		}
	}
}


public class CKeeperState : CState<CGoalKeeper>
{
	/// <summary>
	/// Shared by every keeper state: GoHome and RecevieBall replace the team state, while Wait,
	/// GoalWin and GoalLose override through the individual slot; the method always returns false.
	/// </summary>
	public override bool OnMessage(CGoalKeeper keeper, CTelegram telegram)
	{
		switch(telegram.Msg) {
		case CPlayerMsg.GoHome:
			keeper.SetDefaultHomeRegion();
			keeper.SetTeamState(CReturnHome.Instance);
			break;
		case CPlayerMsg.RecevieBall:
			keeper.SetTeamState(CInterceptBall.Instance);
			break;
		case CPlayerMsg.Wait:
			keeper.SetIndividualState(CWaitKeeper.Instance);
			break;
		case CPlayerMsg.GoalWin:
			keeper.SetIndividualState(CKeeperWin.Instance);
			break;
		case CPlayerMsg.GoalLose:
			keeper.SetIndividualState(CKeeperLose.Instance);
			break;
		}
		return false;
	}
}


/// <summary>
/// 何もステートを持たないのでこのステートビヘイバーは削除しても良い。
/// 設計上残しておいただけ。
/// </summary>
public class CNoneKeeper : CKeeperState
{
	/// <summary>
	/// One instance per state class is created on first access and shared by all keepers, so
	/// per-keeper data lives on CGoalKeeper.
	/// </summary>
	private  static CNoneKeeper _instance;
	
    public static CNoneKeeper Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CNoneKeeper();
			}
            return _instance;
		}
	}
}


public class CWaitKeeper : CKeeperState
{
	private  static CWaitKeeper _instance;
	
    public static CWaitKeeper Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CWaitKeeper();
			}
            return _instance;
		}
	}

    public override void Enter(CGoalKeeper keeper)
    {
        keeper.Stop();
		keeper.StopAll();
		// A zero maximum speed keeps the keeper in place while waiting.
		keeper.ChangeMaxSpeed(0f);
    }
    
	public override void Execute(CGoalKeeper keeper)
    {
    }
    
    public override void Exit(CGoalKeeper keeper)
    {
    }
}


/// <summary>
/// ゴールキーパー専用の追跡するステート
/// </summary>
public class CTendGoal : CKeeperState
{
	private  static CTendGoal _instance;
	
    public static CTendGoal Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CTendGoal();
			}
            return _instance;
		}
	}
	
	public override float GetInterval(CGoalKeeper keeper)
	{
		// The state's update interval comes from the stat-derived TendInterval.
		return keeper.TendInterval;
	}

    public override void Enter(CGoalKeeper keeper)
    {
        if(keeper.Team.TeamColor == CSoccerTeam.SoccerColor.A) {
            // The keeper interposes between its home goal, taken at its own height, and the ball,
            // at 3.5 units.
            keeper.Steering.TargetA	= new Vector3(keeper.Team.HomeGoal.x, keeper.Pos().y, keeper.Team.HomeGoal.z);
        } else {
            keeper.Steering.TargetA = new Vector3(keeper.Team.HomeGoal.x, keeper.Pos().y, keeper.Team.HomeGoal.z);
        }
        keeper.Steering.TargetB = CSceneSingleton<CSoccerBall>.Instance.transform.position;
        
        keeper.Stop();
        keeper.StartInterpose(3.5f, false);
		keeper.LookAt			= new Vector3(-1f, -1f, -1f);
		
        keeper._anim.SetBool("SideStep", true);
    }

    public override void Execute(CGoalKeeper keeper)
    {
        float len				= 2f;
        Vector3 forwardFar		= CSceneSingleton<CSoccerBall>.Instance.transform.position;
        // Doubling the ball's z pushes the second interpose point outward; a ball at z 4 becomes
        // 8.
        forwardFar				= new Vector3(forwardFar.x, forwardFar.y, forwardFar.z * len);
        keeper.Steering.TargetB = forwardFar;
        keeper.LookAt			= CSceneSingleton<CSoccerBall>.Instance.Pos();
        
        if(keeper.CanChaseBall()) {
			// Intercepts only when the ball is loose or held by the other team, and within the
			// squared IntercetSqrt range.
			if(CSceneSingleton<CSoccerPitch>.Instance.BallPlayer == null ||
				CSceneSingleton<CSoccerPitch>.Instance.BallPlayer.Team != keeper.Team) {
		        var diff	= (CSceneSingleton<CSoccerBall>.Instance.transform.position - keeper.Pos()).sqrMagnitude;
		        if(diff < keeper.IntercetSqrt) {
		            keeper.SetTeamState(CInterceptBall.Instance);
		        }
			}
        }
    }

    public override void Exit(CGoalKeeper keeper)
    {
        keeper.StopInterpose();
		keeper.LookAt			= new Vector3(-1f, -1f, -1f);
		
		keeper._anim.SetFloat("ZSpeed", 0f);
		keeper._anim.SetBool("SideStep", false);
    }
}


public class CBackHome : CKeeperState
{
	private  static CBackHome _instance;
	
    public static CBackHome Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CBackHome();
			}
            return _instance;
		}
	}
	
	public override void Enter(CGoalKeeper keeper)
	{
		keeper.StartArrive(keeper.HomeRegion().Center);
        keeper._anim.SetBool("SideStep", true);
	}
	
	public override void Execute(CGoalKeeper keeper)
	{
		keeper.LookAt			= CSceneSingleton<CSoccerBall>.Instance.Pos();
		// Within 2 units of the home centre the keeper stops, and it tends the goal only once play
		// is on.
		if(keeper.AtTarget(2f)) {
			keeper.Stop();
			if(CSceneSingleton<CSoccerPitch>.Instance.GameOn == true) {
                keeper.SetTeamState(CTendGoal.Instance);
			}
		}
	}
	
	public override void Exit(CGoalKeeper keeper)
	{
		keeper._anim.SetBool("SideStep", false);
		keeper.StopAll();
		keeper.Stop();
	}
}


public class CReturnHome : CKeeperState
{
	private  static CReturnHome _instance;
	
    public static CReturnHome Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CReturnHome();
			}
            return _instance;
		}
	}
	
	public override void Enter(CGoalKeeper keeper)
	{
		keeper.StartArrive(keeper.HomeRegion().Center);
		keeper.ChangeMaxSpeed(1f);
	}
	
	public override void Execute(CGoalKeeper keeper)
	{
		// Uses a wider 4 unit arrival radius than CBackHome.
		if(keeper.AtTarget(4f)) {
			keeper.Stop();
			keeper.LookAt			= Vector3.zero;
			if(CSceneSingleton<CSoccerPitch>.Instance.GameOn == true) {
                keeper.SetTeamState(CTendGoal.Instance);
			}
		}
	}
	
	public override void Exit(CGoalKeeper keeper)
	{
		// Snaps the keeper onto the steering target in x and z, keeping its height, so it ends
		// exactly at home.
		keeper.transform.position = new Vector3(keeper.Steering.Target.x, keeper.Pos().y, keeper.Steering.Target.z);
		keeper.StopAll();
		keeper.Stop();
	}
}


//	ゴールキーパー専用の迎撃ステート
public class CInterceptBall : CKeeperState
{
	private  static CInterceptBall _instance;
	
    public static CInterceptBall Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CInterceptBall();
			}
            return _instance;
		}
	}

    public override void Enter(CGoalKeeper keeper)
    {
        keeper.StartPursuitBall();
    }
    
	public override void Execute(CGoalKeeper keeper)
    {
        //	自分が自分の固定位置から離れている場合
        keeper.Steering.Target	= CSceneSingleton<CSoccerBall>.Instance.Pos();
        var keeperDiff			= keeper.Pos() - keeper.HomeRegion().Center;
        // Squared offset from home; beyond 1.4 times IntercetSqrt the keeper gives up and heads
        // back.
        if((keeper.IntercetSqrt * 1.4f) < keeperDiff.sqrMagnitude) {
            keeper.SetTeamState(CBackHome.Instance);
            return;
        }
		
		var diff				= keeper.Pos() - CSceneSingleton<CSoccerBall>.Instance.Pos();
		// Tackles only while the team is defending and the ball is within the squared range
		// derived from 70% of the region width.
		if(keeper.Team.GetFSM().CurrentState == CDefending.Instance && keeper.CanTackle()) {
			if(diff.sqrMagnitude < CSingleton<CSoccerParam>.Instance.Sqrt(CSceneSingleton<CSoccerPitch>.Instance.RegionWidth * 0.7f)) {
					keeper.Tackle();
			}
		}
    }
    
    public override void Exit(CGoalKeeper keeper)
    {
        keeper.StopPursuitBall();
    }
}


//	ゴールキーパー専用のボールを手投げするステート
public class CPutBallBackInPlay : CKeeperState
{
	private  static CPutBallBackInPlay _instance;
	
    public static CPutBallBackInPlay Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CPutBallBackInPlay();
			}
            return _instance;
		}
	}
	
	public override float GetInterval(CGoalKeeper keeper)
	{
		// Updates at most once per second.
		return 1f;
	}

    public override void Enter(CGoalKeeper keeper)
    {
		keeper.LookAt			= Vector3.zero;
		keeper.OnCaptureBall();
    }
    
	public override void Execute(CGoalKeeper keeper)
    {
		keeper.LookAt			= keeper.Team.Players[1].Pos();
        // Waits at least 1 s in the state, then passes only once facing within 45 degrees of
        // player 1 before returning home.
        if(keeper.GetFSM().StateElapsed >= 1f && keeper.CanKick()) {
				var angle = Vector3.Angle(keeper.transform.forward, keeper.LookAt - keeper.Pos());
				if (angle < 45f) {
					keeper.PassAuto();
					keeper.SetTeamState(CBackHome.Instance);
				}
		}
    }
    
    public override void Exit(CGoalKeeper keeper)
    {
    }
}


//	キーパー勝利
public class CKeeperWin : CKeeperState
{
	private  static CKeeperWin _instance;
	
    public static CKeeperWin Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CKeeperWin();
			}
            return _instance;
		}
	}
    
	public override void Enter(CGoalKeeper keeper)
	{
		keeper.Stop();
		keeper.StopAll();
		keeper._anim.SetTrigger("Cheering");
	}
	
	public override void Execute(CGoalKeeper keeper)
	{
	}
	
	public override void Exit(CGoalKeeper keeper)
	{
		keeper._anim.SetTrigger("EndClap");
	}
}


//	キーパー敗北
public class CKeeperLose : CKeeperState
{
	private static CKeeperLose _instance;
	
	public static CKeeperLose Instance
	{
		get
		{
			if(_instance == null) {
				_instance = new CKeeperLose();
			}
			return _instance;
		}
	}
	
	public override void Enter(CGoalKeeper keeper)
	{
		keeper.StopAll();
		keeper.Stop();
		keeper._anim.SetTrigger("Lose");
	}
	
	public override void Execute(CGoalKeeper keeper)
	{
	}
	
	public override void Exit(CGoalKeeper keeper)
	{
	}
}

//	滞空判定
public class CCatchBallMove : CKeeperState
{
	private  static CCatchBallMove _instance;
	
    public static CCatchBallMove Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CCatchBallMove();
			}
            return _instance;
		}
	}
	
	public override void Enter(CGoalKeeper keeper)
	{
		// Side-step animation plays during the catch move; Exit turns it off and zeroes the speed
		// parameter.
		keeper._anim.SetBool("SideStep", true);
	}
	
	public override void Execute(CGoalKeeper keeper)
	{
	}
	
	public override void Exit(CGoalKeeper keeper)
	{
        keeper._anim.SetBool("SideStep", false);
        keeper._anim.SetFloat("ZSpeed", 0f);
	}
}


//	滞空判定
public class CCatchBallJump : CKeeperState
{
	private  static CCatchBallJump _instance;
	
    public static CCatchBallJump Instance
	{
		get
		{
			if(_instance == null) {
                _instance = new CCatchBallJump();
			}
            return _instance;
		}
	}
	
	public override void Enter(CGoalKeeper keeper)
	{
	}
	
	public override void Execute(CGoalKeeper keeper)
	{
	}
	
	public override void Exit(CGoalKeeper keeper)
	{
		// Clears the jump animator value so the jump does not replay after the state ends.
		keeper._anim.SetInteger("Jump", 0);
	}
}
