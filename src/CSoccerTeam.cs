/*
 * Gives each team its side of the match. In Awake a team finds its opponent and attack direction.
 * In Start it starts its state machine, assigns keeper and field roles, loads characters, fixes
 * default regions, and builds a home goal point with nine shooting points across it. Messages sent
 * to a team reach MessageHandler, which passes them to the state machine, while its queries read
 * the ball position and the pitch's BallPlayer.
 */
using UnityEngine;

/// <summary>
/// Integer message ids passed to the dispatcher; the pitch sends HaveBall whenever the ball owner
/// is set.
/// </summary>
public class CTeamMsg{
	public const int HaveBall = 0;
	public const int Goal = 1;
	public const int KickOff = 2;
	public const int TimeOver = 3;
}


public class CSoccerTeamMachine:CStateMachine<CSoccerTeam>{
}


public class CSoccerTeam : MonoBehaviour {

	public enum SoccerColor {
		A,
		B,
		NONE = 2,
	}

	public const int MaxShootTarget = 9;						//슈팅팅
	public int Index;										//배열을위한 값 A = 0, B = 1 (임시)
	/// <summary>
	/// Stored in the shared statistics table at row Index, so Index must match this team; the
	/// pitch's Start clears it to 0.
	/// </summary>
	public int Score { get { return CMonoSingleton<CPlayerSetting>.Instance.Statics[Index,CStatics.SCORE]; } set { CMonoSingleton<CPlayerSetting>.Instance.Statics[Index,CStatics.SCORE] = value; } }
	private CSoccerTeamMachine	_stateMachine;							//상태값
	private Vector3[]			_shootTarget;


	public Vector3	HomeGoal = Vector3.zero;							//패스시 사용
	public Transform GoalBox = null;
	public Transform FieldArea = null;

	public float 	AttackDir{ get; private set; }						//1 : 우측, -1 : 좌측
	public CSoccerTeam Opponent{ get; set; }							//상대팀 A는 B로, B는 A로 셋팅
	public SoccerColor TeamColor;										//팀 색상(A : 우측, B: 좌측)
	public CPlayerBase SupportingPlayer{ get; set; }					//현재 지원플레이어
	public CPlayerBase Receiver{ get; set; }							//공을받는 사람
	public CPlayerBase[] Players;

	float 	_checkTime = 0.0f;
	
	public float CheckInterval;

	public CRegion GoalRegion = null;
	
	void Reset(){							//초기값 설정
		CheckInterval = 0.1f;
		_checkTime = 0.0f;
	}

	public Vector3 GetShootTarget(int i){
		return _shootTarget[i];
	}

	public CSoccerTeamMachine GetFSM(){
		return _stateMachine;
	}

	//vector to region
	private int VectorToRegion(int x, int z){
		return z * CSceneSingleton<CSoccerPitch>.Instance.RegionX + x;
	}

	public float CheckTime{
		get{
			return _checkTime;
		}
		set{
			_checkTime = value;
		}
	}

	/// <summary>
	/// The GameObject named TeamA gets Index 0, AttackDir 1 and TeamB as opponent; any other name
	/// gets Index 1, AttackDir -1 and TeamA. TeamColor is set separately, so it must agree with the
	/// name.
	/// </summary>
	void Awake(){
		_stateMachine = gameObject.AddComponent<CSoccerTeamMachine>();

		if(this.name == "TeamA"){			//Note: Awoke sequence(Hierarchy).
			Opponent = GameObject.Find("TeamB").GetComponent<CSoccerTeam>();
			AttackDir = 1.0f;
			Index = 0;
		}else{
			Opponent = GameObject.Find("TeamA").GetComponent<CSoccerTeam>();
			AttackDir = -1.0f;
			Index = 1;
		}

		_shootTarget = new Vector3[MaxShootTarget];
	}

	public bool IsBallArea(){
		// A ball at exactly x = 0 counts as team A's area.
		if(CSceneSingleton<CSoccerBall>.Instance.Pos().x <= 0.0f && TeamColor == SoccerColor.A){
			return true;
		}else if(CSceneSingleton<CSoccerBall>.Instance.Pos().x > 0.0f && TeamColor == SoccerColor.B){
			return true;
		}

		return false;
	}

	public bool IsBallDangerArea(){
		if(TeamColor == SoccerColor.A){
			// With DangerDistance 20, a ball at x -25 is danger for A and a ball at x 25 is danger
			// for B.
			if(CSceneSingleton<CSoccerBall>.Instance.Pos().x <= -CSingleton<CSoccerParam>.Instance.DangerDistance){
				return true;
			}
		}
		if(TeamColor == SoccerColor.B){
			if(CSceneSingleton<CSoccerBall>.Instance.Pos().x >= CSingleton<CSoccerParam>.Instance.DangerDistance){
				return true;
			}
		}
		return false;
	}

	// Use this for initialization
	void Start () {

		_stateMachine.Init(this);

		_stateMachine.CurrentState = null;
		_stateMachine.PreviousState = null;
		_stateMachine.GlobalState = null;

		//Role설정, 예전코드는 가나다 순으로 넘버링...
		Players[0].Role = CPlayerRole.goal_keeper;
		Players[1].Role = CPlayerRole.single;

		foreach(CPlayerBase player in Players){
			player.Team = this;
			//캐릭터 장착
			player.LoadCharacter();
		}

		if(TeamColor == SoccerColor.A){
			// Default regions use index z*RegionX + x, e.g. team B's keeper at column 11, row 3 is
			// 3*RegionX + 11.
			Players[0].DefaultRegion = VectorToRegion(0,3);
			Players[1].DefaultRegion = VectorToRegion(3,3);
		}else{
			Players[0].DefaultRegion = VectorToRegion(11,3);
			Players[1].DefaultRegion = VectorToRegion(8,3);
		}

		//가상의 골대 설정하기
		if(TeamColor == CSoccerTeam.SoccerColor.A){
			GoalBox = GameObject.Find("Ground/GoalPostA/GoalBox").transform;
			// HomeGoal lies 0.7 of the goal box's x-scale from its centre, toward +x for A and -x
			// for B, at y 0.
			HomeGoal = new Vector3(GoalBox.position.x + GoalBox.lossyScale.x * 0.7f,0.0f,GoalBox.position.z);
		}else{
			GoalBox = GameObject.Find("Ground/GoalPostB/GoalBox").transform;
			HomeGoal = new Vector3(GoalBox.position.x - GoalBox.lossyScale.x * 0.7f,0.0f,GoalBox.position.z);
		}
		
		//정면 슈팅 포인트 설정
		if(Players.Length > 1){
			for(int i = 0; i < MaxShootTarget; i++){
				_shootTarget[i] = HomeGoal;
				// Nine points spread along z with offset (i-4)*scale/10.5. i = 4 sits on
				// HomeGoal's z, and i = 0 and 8 lie about 0.38 of the goal box z-scale to either
				// side, all at the second player's height.
				_shootTarget[i] = new Vector3(_shootTarget[i].x, Players[1].transform.position.y, _shootTarget[i].z +( i - 4)*GoalBox.lossyScale.z/10.5f);
			}
		}
	}

	protected virtual void FixedUpdate(){

	}

	public virtual bool MessageHandler(CTelegram msg){
		return GetFSM().HandleMessage(msg);
	}

	public float GetBallDanger(){
		float sqrDis = (CSceneSingleton<CSoccerBall>.Instance.Pos()-HomeGoal).sqrMagnitude;
		// Squared ball-to-goal distance over squared goal-to-origin distance: 1 with the ball at
		// the origin, 0 with it on HomeGoal.
		return sqrDis / HomeGoal.sqrMagnitude;
	}

	public bool HasBall(){
		if(CSceneSingleton<CSoccerPitch>.Instance.BallPlayer != null && CSceneSingleton<CSoccerPitch>.Instance.BallPlayer.Team == this){
			return true;
		}
		
		return false;
	}

	public void ReturnAllFieldPlayersToHome(bool isForce){
		//약속동작
		foreach(CPlayerBase player in Players){
			// When forced, players outside their home region are placed at their default position
			// at once; otherwise each gets a GoHome message with no delay.
			if(isForce == true){
				if(player.InHomeRegion()==false){
					player.SetDefautPosition();
				}
			}else{
				CSceneSingleton<CDispatcher>.Instance.Dispatch(this.gameObject, player.gameObject, CPlayerMsg.GoHome, 0.0f, player.MessageHandler);
			}
		}
	}

	public void RequestPass(){
	
	}

	public CPlayerBase FindPassTarget(CPlayerBase passer){
		CPlayerBase passTarget = null;

		if(HasBall() == false){
			return null;
		}
		Vector3 diff;
		float sqrDis = float.MaxValue;
		float mDis;
		foreach(CPlayerBase receiver in Players){
			if( receiver == passer){
				continue;
			}

			diff = receiver.Pos()- passer.Pos();
			mDis = diff.sqrMagnitude;
			// AI teammates closer than SqrtRegion(2.0f) in squared distance are skipped, but human
			// ones never are. Null if the team lacks the ball or nobody is left.
			if(receiver.IsHuman == false && mDis < CSingleton<CSoccerParam>.Instance.SqrtRegion(2.0f)){	//2 셀나누기 이내일때 자신
				continue;
			}	
			if(mDis < sqrDis){
				sqrDis = mDis;
				passTarget = receiver;
			}
		}
		return passTarget;
	}

	public bool IsOpponentWithinRange(Vector3 pos,float rad){
		return false;
	}

	public void UpdateTargetsOfWaitingPlayer(){
		foreach(CPlayerBase player in Players){
			if(player.Role !=  CPlayerRole.goal_keeper){
			}
		}
	}

	public void CalculateClosestPlayerToBall(){
		float distSoFar = float.MaxValue;
		foreach(CPlayerBase player in Players){
			float dist = Vector3.SqrMagnitude(player.Pos() - CSceneSingleton<CSoccerBall>.Instance.Pos());
			if(dist < distSoFar){
				distSoFar = dist;
			}
		}
	}

	public bool AllPlayersAtHome(){
		foreach(CPlayerBase player in Players){
			if(player.InHomeRegion() == false){
				return false;
			}
		}
		return true;
	}

	public Vector3 FindBestShootTarget(){
		Vector3 result = HomeGoal;
		float longestDis = float.MinValue;
		Vector3 from = Players[0].Pos();

		// Picks the shooting point farthest from the first player; ties keep the lower index.
		for(int i = 0; i < MaxShootTarget; i++){
			float fDis = (_shootTarget[i] - from).sqrMagnitude;
			
			if(longestDis < fDis){
				longestDis = fDis;
				result = _shootTarget[i];
			}
		}
		return result;
	}
}
