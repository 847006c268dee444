/*
 * Debug helper for a soccer match scene: key 0 places two field players on pitch regions set in
 * the Inspector and starts a dribble, and key 1 makes one field player shoot toward the other. The
 * static Instance is set in Awake, and Setup runs one second after Start.
 */
using UnityEngine;

/// <summary>
/// 슈팅 테스트 클래스
/// </summary>
public class TestShoot : MonoBehaviour
{
    //----<< 공용 >>----
    // 사항 :
    // - 1번키 : 슈팅 테스트
    // - 0번키 : 선수 배치 테스트
    //             - 클래스의 Inspector에서 _x1, _z1, _x2, _z2 설정 기능

    private bool IsSetup;

    static TestShoot _instance;
    public int _x1 = 2;
    public int _z1 = 3;
    public int _x2 = 5;
    public int _z2 = 3;

    public static TestShoot Instance { get { return _instance; } }
    void Awake()
    {
        _instance = this;
    }
    public bool ShowLog;

	void Start()
	{
        Invoke("Setup", 1.0f);
	}

    

    void Setup()
    {
    }

    void Update()
	{
		if (Input.GetKeyDown(KeyCode.Alpha0))
		{
			DoTest();
		}
        else if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // Slot 1 of each team is cast to CFieldPlayer, so both slots must hold field players.
            CFieldPlayer f1 = CSceneSingleton<CSoccerPitch>.Instance._team[0].Players[1] as CFieldPlayer;
            CFieldPlayer f2 = CSceneSingleton<CSoccerPitch>.Instance._team[1].Players[1] as CFieldPlayer;

            // Aims along the normalized direction from f1 to f2, with strength arguments 0.5 and
            // 30.
            f1.Shoot( (f2.Pos() - f1.Pos()).normalized, 0.5f, 30);
        }
    }



    void DoTest()
    {
        // Slot 0 of team 0 is expected to be the goalkeeper. It is only stopped and is not moved.
        CGoalKeeper gk = CSceneSingleton<CSoccerPitch>.Instance._team[0].Players[0] as CGoalKeeper;
        CFieldPlayer o1 = CSceneSingleton<CSoccerPitch>.Instance._team[0].Players[1] as CFieldPlayer;
        CFieldPlayer o2 = CSceneSingleton<CSoccerPitch>.Instance._team[1].Players[1] as CFieldPlayer;
        
        // 플레이어의 움직임을 정지시킨다.
        gk.Stop();
        o1.Stop();
        o2.Stop();

        // 좌표값을 받아 위치를 설정한다.
        CRegion r1 =  CSceneSingleton<CSoccerPitch>.Instance.GetRegion(_x1, _z1);
        // The region coordinates come from the _x/_z Inspector fields. The defaults put o1 at
        // region (2,3) and o2 at region (5,3).
        CRegion r2 = CSceneSingleton<CSoccerPitch>.Instance.GetRegion(_x2, _z2);
        o1.transform.position = r1.Center;
        o2.transform.position = r2.Center;

        // 동작시킨다.
        o1.SetIndividualState(CWait.Instance);
        // o2 becomes the ball holder before it enters its chase and dribble states.
        CSceneSingleton<CSoccerPitch>.Instance.BallPlayer = o2;

        o2.SetIndividualState(CChaseBall.Instance);
        o2.SetIndividualState(CDribble.Instance);
    }

    void OnGUI()
    {
        
    }


}
