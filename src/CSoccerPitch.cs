/*
 * Runs the match-wide state of a two-team soccer game: the region grid, the clock, the player list
 * and the ball owner. Awake sizes the grid from the scene's field object. Start registers both
 * teams' players, applies the chosen mode's stats and AI levels to team B, builds the regions with
 * goal-distance scores, starts the ownership loop and moves both teams into CTeamEnter. The
 * ownership loop writes BallPlayer, whose setter switches the ball's physics, updates the UI and
 * messages both teams.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TalsaVan;

public class CSoccerPitch : CSceneSingleton<CSoccerPitch>
{
	public CGameUI		GameUI;
	public	NewCameraWork	MainCamera;

	/// <summary>
	/// Grid size in columns and rows; a region's index is always z*RegionX + x, with row 0 at the
	/// field's +z edge.
	/// </summary>
	public int			RegionX= 0;
	public int			RegionZ= 0;

	public GameObject	FieldArea = null;
	/// <summary>
	/// Set in Awake as field size divided by the column or row count, e.g. width 100 with RegionX
	/// 10 gives 10.
	/// </summary>
	public float		RegionWidth =0.0f;
	public float		RegionHeight =0.0f;
	
	public static float	FieldWidth = 0.0f;
	public static float	FieldHeight = 0.0f;


	/// <summary>
	/// Match length in seconds: GameTimeMinute * 60, e.g. 3 gives 180.
	/// </summary>
	public float		GameTime = 0.0f;
	public float		TimeLeft = 0.0f;
	public float		StartTime = 0.0f;

	public CSoccerTeam.SoccerColor NextAttackTeam = CSoccerTeam.SoccerColor.A;

	public int			SurvivalBonusRound = 0;							//생존모드 추가 골기회
	public int			SurvivalBall = 3;		//생존모드에서 평가전 승리수

	[HideInInspector]
	public List<CPlayerBase>	Players;			//모든필드라인(출전캐릭터)
	private List<CRegion>	_Regions = new List<CRegion>();

	public CSoccerTeam[] _team = new CSoccerTeam[2];						//팀 캐릭터 정보들	

	[HideInInspector]
	private CPlayerBase	ballPlayer = null;
	/// <summary>
	/// Every set runs the full handover, even with the same value. The old owner is told only if it
	/// differs, and a non-null new owner is told it holds the ball. The UI gets the owner's team
	/// colour or NONE, and both teams get HaveBall with no delay.
	/// </summary>
	public CPlayerBase	BallPlayer{
			get{
				return ballPlayer;
			}
			set{
				if(ballPlayer != null && ballPlayer != value){
					ballPlayer.OnHaveBallChange(false);
				}

				ballPlayer = value;

				GameUI.OnBallOWnerChange(ballPlayer == null ? CSoccerTeam.SoccerColor.NONE : ballPlayer.Team.TeamColor);

				// A held ball becomes a kinematic trigger with gravity off; a freed ball gets
				// collisions, gravity and dynamics back.
				if(ballPlayer != null){
					ballPlayer.OnHaveBallChange(true);

					CSceneSingleton<CSoccerBall>.Instance.collider.isTrigger = true;	//공중력의 적용을 방지한다.
					CSceneSingleton<CSoccerBall>.Instance.rigidbody.useGravity = false;
					CSceneSingleton<CSoccerBall>.Instance.rigidbody.isKinematic = true;
				}else{
					CSceneSingleton<CSoccerBall>.Instance.collider.isTrigger = false;
					CSceneSingleton<CSoccerBall>.Instance.rigidbody.useGravity = true;
					CSceneSingleton<CSoccerBall>.Instance.rigidbody.isKinematic = false;
				}
				
				CSceneSingleton<CDispatcher>.Instance.Dispatch(null,
				                                               _team[0].gameObject,
				                                               CTeamMsg.HaveBall,
				                                               0.0f,
				                                               _team[0].MessageHandler);
				CSceneSingleton<CDispatcher>.Instance.Dispatch(null,
				                                               _team[1].gameObject,
				                                               CTeamMsg.HaveBall,
				                                               0.0f,
				                                               _team[1].MessageHandler);
		}
	}

	public bool		GameOn{ 
		get; 
		set; 
	}		
	public CGameState GameState;
	
	void Reset(){
		RegionX = 10;
		RegionZ = 7;
	}

	void Awake()
	{
		GameState = CGameState.GAME_READY;
		Players = new List<CPlayerBase>(); 
		
		//몇개의 Region으로 구성되어있는지
		//Field
		FieldArea = GameObject.Find("Stadium/FieldArea"); 
		if (FieldArea != null){
			CPlayerBase.FieldAreaScale = FieldArea.transform.localScale;
		}

		FieldWidth = FieldArea.transform.lossyScale.x;
		FieldHeight = FieldArea.transform.lossyScale.z;
		
		RegionWidth = FieldWidth / RegionX;
		RegionHeight = FieldHeight / RegionZ;
	}

	/// <summary>
	/// After one second, checks every 0.02 seconds and gives the ball to the eligible player with
	/// the lowest weighted squared distance.
	/// </summary>
	private System.Collections.IEnumerator jobHaveBall() {
		yield return new WaitForSeconds ( 1.0f );
		float interval = 0.02f;
		bool pass = false;
		while(true) {
			pass = false;
			float minDistance = float.MaxValue;
			CPlayerBase havePlayer = null;

			// This is squared speed, so HaveBallSpeed works as a squared threshold. At or above
			// it, or while a keeper holds the ball, or while the game is off, ownership is left as
			// it is.
			float ballSpeed = CSceneSingleton<CSoccerBall>.Instance.rigidbody.velocity.sqrMagnitude;
			
			if( ballSpeed >= CSingleton<CSoccerParam>.Instance.HaveBallSpeed){
				pass = true;
			}

			if(BallPlayer != null && BallPlayer.Role == CPlayerRole.goal_keeper){
				pass = true;
			}

			if( GameOn == false ){
				pass = true;
			}

			if(pass == false){
				for (int i = 0; i < 2; i++) {
					foreach (CPlayerBase player in _team[i].Players) {
						if (player.CanHaveBall() == false) {
							continue;
						}

						//골키퍼는 각도체크에서 판단.
						Vector3 lineToBall = CSceneSingleton<CSoccerBall>.Instance.Pos()-player.Pos();
						
						// The player must face the ball: at most 120 degrees between forward and
						// the line to the ball for a keeper, and 90 for others.
						Vector2 dir1 = GUtil.GetVector2(lineToBall);
						Vector3 dir2 = GUtil.GetVector2(player.transform.forward);
						float angle = Vector2.Angle(dir1, dir2);
						if(player.Role == CPlayerRole.goal_keeper && angle > 120){
							continue;
						}else if(player.Role != CPlayerRole.goal_keeper && angle > 90){
							continue;
						}
						// Outfield players also need the ball below 0.4 of the threshold.
						if(player.Role != CPlayerRole.goal_keeper && ballSpeed >= CSingleton<CSoccerParam>.Instance.HaveBallSpeed * 0.4f){
							continue;
						}
						Vector3 diff = player.Pos() - CSceneSingleton<CSoccerBall>.Instance.Pos();
						
						float distance = diff.sqrMagnitude;
						
						// The weights multiply. An outfield player at squared distance 4 who is
						// tackling scores 2 and beats a keeper at 3, who scores 2.4; a tackling
						// keeper scores 0.4 of its distance.
						if(player.Role == CPlayerRole.goal_keeper){
							distance *= 0.8f;
						}
						
						if (player.IsTackle() == true) {
							distance *= 0.5f; //강제로 볼을 갖게
						}
						if (distance < minDistance) {
							minDistance = distance;
							havePlayer = player;
						}

					}
				}
				
				// If the nearest player is the current owner's teammate the ball is freed rather
				// than handed over; otherwise that player becomes the owner.
				if (havePlayer != null && BallPlayer != havePlayer) {
					if(BallPlayer != null && havePlayer.Team == BallPlayer.Team){
						BallPlayer = null; //같은 팀끼리는 공을 갖지못하게
					}else{
						BallPlayer = havePlayer;
					}
				}
			}
			yield return new WaitForSeconds ( interval );
		}
	}

	/// <summary>
	/// Every 0.1 seconds resets each region's TeamScores to MaxScore/2. Then each player zeroes the
	/// other team's score in its own region and in the four regions next to it along x and z.
	/// FindRegion clamps, so steps past the edge land on edge regions.
	/// </summary>
	private System.Collections.IEnumerator jobRegionScore() {
		while(true) {
			yield return new WaitForSeconds ( 0.1f );
			foreach (CRegion region in _Regions) {
				region.TeamScore[0] = CRegion.MaxScore * 0.5f;
				region.TeamScore[1] = CRegion.MaxScore * 0.5f;
			}
			for(int i = 0; i < 2; i++){
				foreach(CPlayerBase player in _team[i].Players){
					
					CRegion region = FindRegion(player.Pos ());
					if(region != null){
						region.TeamScore[(i+1)%2] = 0f;
					}
					
					region = FindRegion(player.Pos() + new Vector3(RegionWidth,0.0f,0.0f));
					if(region != null){
						region.TeamScore[(i+1)%2] = 0f;
					}
					
					region = FindRegion(player.Pos() + new Vector3(-RegionWidth,0.0f,0.0f));
					if(region != null){
						region.TeamScore[(i+1)%2] = 0f;
					}
					
					region = FindRegion(player.Pos() + new Vector3(0.0f,0.0f,RegionHeight));
					if(region != null){
						region.TeamScore[(i+1)%2] = 0f;
					}
					
					region = FindRegion(player.Pos() + new Vector3(0.0f,0.0f,-RegionHeight));
					if(region != null){
						region.TeamScore[(i+1)%2] = 0f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the flat index is checked, so with RegionX 10, (10,0) returns region (0,1); null only
	/// when the index is outside the list.
	/// </summary>
	public CRegion GetRegion(int x, int z){
		if(z * RegionX + x < 0 || _Regions.Count <= z * RegionX + x){
			return null;
		}
		return _Regions[z * RegionX + x];
	}

	/// <summary>
	/// Clamping sends points off the field to the nearest edge region, so this never returns null
	/// once Start has built the grid.
	/// </summary>
	public CRegion FindRegion(Vector3 point){
		int x = CoordToRegionX(point.x);
		int z = CoordToRegionZ(point.z);

		x = Mathf.Clamp(x,0,RegionX - 1);
		z = Mathf.Clamp(z,0,RegionZ - 1);

		return _Regions[z * RegionX + x];
	}

	public bool IsSingleGame(){
		return CSceneSingleton<CSoccerPitch>.Instance._team[0].Players[1].IsHuman &&
				CSceneSingleton<CSoccerPitch>.Instance._team[1].Players[1].IsHuman == false;
	}

	//psx = point -> region x
	public int CoordToRegionX(float px){
		 // Treats x = 0 as the field's centre, then truncates. With 10 regions of width 10: x -50
		 // gives 0, x 0 gives 5, and x 50 gives 10, which FindRegion clamps to 9.
		 return (int)((px + RegionWidth * RegionX * 0.5f) / RegionWidth );
	}

	//psz = point -> region z
	public int CoordToRegionZ(float pz){
		// z is negated so row 0 is the +z edge, as Start builds it. With 7 rows of height 10: z 35
		// gives 0, z 0 gives 3, z -34 gives 6.
		return (int)((-pz + RegionHeight * RegionZ * 0.5f) / RegionHeight );
	}

	public CRegion GetRegion(int index){
		if(0 <= index && index < _Regions.Count){
			return _Regions[index];
		}
		return null;
	}

	void Start()
	{
		//캐릭터 등록
		for(int i = 0; i < 2; i++){
			foreach(CPlayerBase player in _team[i].Players){
				Players.Add(player);
			}
			
			// Clearing the statistics also resets each team's Score, which reads the same table.
			for(int j = 0; j< CStatics.MAX_COUNT; j++){
				//통계초기화
				CMonoSingleton<CPlayerSetting>.Instance.Statics[i,j] = 0;
			}
		}
		
		//on/off를 선택하고 게임을 시작했을 때를 위한 활성화 셋팅
		for(int i = 0; i < 2; i++){ //team
			for(int j = 0; j < 2; j ++){
				_team[i].Players[j].gameObject.SetActive(CMonoSingleton<CPlayerSetting>.Instance.PlayerEnable[i,j]);
			}
		}

		string charName = CMonoSingleton<CPlayerSetting>.Instance.SelectedCharacter[0];
		
		CStatInfo stat;
		if (CPlayerSetting.GetStat(charName, out stat) == true) {
			for(int i = 0; i < 2; i++){
				_team[0].Players[i].SetStat(stat);
			}
		}
		
		// All four listed modes make team B's second player AI; other modes leave team B as
		// configured.
		switch(CMonoSingleton<CPlayerSetting>.Instance.Mode) {
			case GameMode.ArcadeMode:
				_team[1].Players[1].IsHuman = false;

				CArcadeStage stage = CMonoSingleton<CPlayerSetting>.Instance.GetCurrentArcadeStage();
				if(stage != null){
					int level  = CMonoSingleton<CPlayerSetting>.Instance.GetCurrentArcadeStage().league*2 - 1;
					foreach(CPlayerBase player in _team[1].Players){
						player.AILevel =level;
						player.SetStat(stage.statInfo);
					}
				}
				break;
			case GameMode.SurvivalMode:
				_team[1].Players[1].IsHuman = false;

				for(int i = 0; i <CStatDefine.MAX_STAT; i++){
					stat.values[i] = 6;
				}
				foreach(CPlayerBase player in _team[1].Players){	
					player.AILevel = 5;
					player.SetStat(stat);
				}
				
				break;
			case GameMode.QuickMode:
				_team[1].Players[1].IsHuman = false;
				if(CMonoSingleton<CPlayerSetting>.Instance.SelectedQuick != null){
					CQuickLevel selectQuick = CMonoSingleton<CPlayerSetting>.Instance.SelectedQuick;
					
					foreach(CPlayerBase player in _team[1].Players){
						player.AILevel = selectQuick.level;
						player.SetStat(selectQuick.statInfo);

					}
				}
				break;
			case GameMode.Tournament:
				_team[1].Players[1].IsHuman = false;
				
				CStatInfo sinfo = new CStatInfo();
				for(int i = 0; i <CStatDefine.MAX_STAT; i++){
					sinfo.values[i] = 10;
				}
				foreach(CPlayerBase player in _team[1].Players){	
					player.AILevel = 5;
					player.SetStat(sinfo);
				}
				
				break;
		}

		CMonoSingleton<CPlayerSetting>.Instance.IsSuddenDeath = false;

		//분석에 필요한 AI정보
		CMonoSingleton<CPlayerSetting>.Instance.AILevel = (int)_team[1].Players[0].AILevel;
		CMonoSingleton<CPlayerSetting>.Instance.ArcadeClearType = CArcadeClearType.NONE;

		//The selection of the weapon.
		for(int i = 0; i < 2; i++){
			// Each team's second player must be a CFieldPlayer; the as-cast yields null otherwise.
			CFieldPlayer fb = _team[i].Players[1] as CFieldPlayer;
			fb.BuildWeapon();
		}
		
		//The selection of the camera
		MainCamera.SetCameraMode();

		if(FieldArea != null ){
			int x,z,index;
			index = 0;
			float cX,cZ;
			// targets[0] is team A's HomeGoal moved three region widths along +x, and targets[1]
			// is team B's moved three along -x. Each team sets HomeGoal in its own Start.
			Vector3 [] targets = new Vector3[2];
			float totalGoalDistance = 0.0f;

			targets[0] = _team[0].HomeGoal;
			targets[0] = new Vector3(targets[0].x +RegionWidth * 3, targets[0].y,targets[0].z);
			targets[1] = _team[1].HomeGoal;
			targets[1] = new Vector3(targets[1].x - RegionWidth * 3, targets[1].y,targets[1].z);

			for(z = 0; z < RegionZ; z++){
				for(x = 0; x < RegionX; x++){
					// Corner on the field's -x and +z sides; the region spans one width toward +x
					// and one height toward -z.
					cX = FieldArea.transform.position.x - FieldArea.transform.lossyScale.x * 0.5f + x * RegionWidth;
					cZ = FieldArea.transform.position.z + FieldArea.transform.lossyScale.z * 0.5f - z * RegionHeight;
					
					CRegion region = new CRegion(index,
				                              new Vector3(cX,0,cZ),
					                          new Vector3(cX+RegionWidth,0,cZ-RegionHeight),
					                             x,z);
					_Regions.Add(region);
					
					region.TeamScore[0] =0.0f;
					region.TeamScore[1] =0.0f;

					if(x == 0 && z ==0){
						totalGoalDistance = (region.Center - targets[1]).magnitude;
					}
					
					// GroundScore = (total - distance)/total * MaxScore/2 + MaxScore/2, where
					// total is region (0,0)'s distance to targets[1] and is used for both teams.
					// Team A scores closeness to targets[1] and team B to targets[0]. A region on
					// its target scores MaxScore, and one at distance total scores MaxScore/2.
					region.GroundScore[0] = totalGoalDistance - (region.Center - targets[1]).magnitude;
					region.GroundScore[1] = totalGoalDistance - (region.Center - targets[0]).magnitude;
					region.GroundScore[0] = region.GroundScore[0]/totalGoalDistance * CRegion.MaxScore * 0.5f + CRegion.MaxScore * 0.5f;
					region.GroundScore[1] = region.GroundScore[1]/totalGoalDistance * CRegion.MaxScore * 0.5f + CRegion.MaxScore * 0.5f;
					index ++;

				}
			}

			// The middle row of the first and last columns, e.g. row 3 of 7.
			_team[0].GoalRegion = GetRegion(0, RegionZ/2);
			
			_team[1].GoalRegion = GetRegion(RegionX-1, RegionZ/2);
		}
		
		CSingleton<CSoccerParam>.Instance.SetupParameter();

			GameTime = CMonoSingleton<CPlayerSetting>.Instance.GameTimeMinute * 60;
		TimeLeft = GameTime;
		StartTime = Time.time;

		NextAttackTeam = CSoccerTeam.SoccerColor.A;

		StartCoroutine("jobHaveBall");

		for(int i =0; i < 2; i++){
			_team[i].GetFSM().ChangeState(CTeamEnter.Instance);
		}

		GameUI.SendMessage("InitUI");
	}

	void SetupRegionScore(){
		int x;
		int z;
		for(z = 0; z < RegionZ; z++){
			for(x = 0; x < RegionX; x++){
				CRegion  region= GetRegion(x,z);
				region.GroundScore[0] = 0.0f;
				region.GroundScore[1] = 0.0f;
				region.TeamScore[0] = 0.0f;
				region.TeamScore[1] = 0.0f;
			}
		}
	}

	public bool GoalKeeperHasBall(){
		return false;
	}

	
	/// <summary>
	/// Draws the grid in red at y = 0 starting from the field's -x, -z corner, plus a wire sphere
	/// at team B's second player's steering target.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		if(null == FieldArea){
			return;
		}
		
		float x = FieldArea.transform.position.x - FieldArea.transform.lossyScale.x * 0.5f;
		float z = FieldArea.transform.position.z - FieldArea.transform.lossyScale.z * 0.5f;
		
		float fRW = FieldArea.transform.lossyScale.x / RegionX;
		float fRH = FieldArea.transform.lossyScale.z / RegionZ;
		
		int iX, iZ;
		for(iZ = 0; iZ <= RegionZ; iZ++){
			Vector3 pointA = new Vector3(x, 0, z+iZ*fRH);
			Vector3 pointB = new Vector3(x+FieldArea.transform.lossyScale.x, 0, z+iZ*fRH);
			Gizmos.DrawLine(pointA,pointB);
		}
		
		for(iX = 0; iX <= RegionX; iX++){
			Vector3 pointA = new Vector3(x+iX*fRW, 0, z);
			Vector3 pointB = new Vector3(x+iX*fRW, 0, z+FieldArea.transform.lossyScale.z);
			Gizmos.DrawLine(pointA,pointB);
		}

		foreach(CRegion region in _Regions){
			Gizmos.color = Color.blue;
		}
		Gizmos.color = Color.red;

		if(_team != null && _team[1] != null && _team[1].Players[1] != null && _team[1].Players[1].Steering != null){

			Gizmos.DrawWireSphere(_team[1].Players[1].Steering.Target, 0.5f);
		}
	}

	/// <summary>
	/// Team A wins once its score reaches the survival nation count, e.g. 5 of 5, and team B wins
	/// when SurvivalBall is 0 or less. A is checked first.
	/// </summary>
	public CSoccerTeam.SoccerColor GetSurvivalResult(){
		if(CMonoSingleton<CPlayerSetting>.Instance.SurvivalNations.Count <= _team[0].Score){			
			return CSoccerTeam.SoccerColor.A;
		}
		if(SurvivalBall <= 0){
			return CSoccerTeam.SoccerColor.B;
		}
		return CSoccerTeam.SoccerColor.NONE;
	}
}
