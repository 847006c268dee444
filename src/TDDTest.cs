/*
 * Sets up repeatable scenes for manual tests. A TestCategory holds a list of region coordinate
 * pairs and an index into it. DoTest places two field players at the centers of the chosen pair's
 * regions and puts the ball on one of them. TDD only schedules its Setup to run one second after
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;
using TalsaVan;

public class TestCategory {
	public struct Info {public int x1, z1, x2, z2;}
	List<Info> Infos = new List<Info>();
	public string Name;
	public int TestNo;
	
	public TestCategory(string name1) {
		Name = name1;
	}
	
	public void Add(int x1, int z1, int x2, int z2) {
		Info info;
		info.x1 = x1; info.x2 = x2;
		info.z1 = z1; info.z2 = z2;
		
		Infos.Add(info);
	}
	
	public void GoPrevious() {
		// Clamp keeps TestNo within the list's indices, so stepping past either end stays on the
		// first or last entry.
		TestNo = Mathf.Clamp(TestNo - 1, 0, Infos.Count - 1);
	}
	
	public void GoNext() {
		TestNo = Mathf.Clamp(TestNo + 1, 0, Infos.Count - 1);
	}
	
	public void DoTest() {
		CGoalKeeper goalKeeper = null;
		CFieldPlayer Alonso = null, Beckham = null;
		
		// The as cast yields null if the slot holds another type, and the Stop call below then
		// throws.
		goalKeeper = CSceneSingleton<CSoccerPitch>.Instance._team[(int)CSoccerTeam.SoccerColor.A].Players[0] as CGoalKeeper;
		Alonso = CSceneSingleton<CSoccerPitch>.Instance._team[(int)CSoccerTeam.SoccerColor.A].Players[1] as CFieldPlayer;
		Beckham = CSceneSingleton<CSoccerPitch>.Instance._team[(int)CSoccerTeam.SoccerColor.B].Players[1] as CFieldPlayer;
		goalKeeper.Stop();
		Alonso.Stop();
		Beckham.Stop();
		
		Debug.Log("Name=" + Name + ", TestNo=" + TestNo);
		// Throws if the list is empty or TestNo is out of range, and by then the players have
		// already been stopped.
		Info info = Infos[TestNo];
		CSceneSingleton<CSoccerPitch>.Instance.BallPlayer = Beckham;
		Alonso.SetIndividualState(CWait.Instance);
		CRegion fromRegion = CSceneSingleton<CSoccerPitch>.Instance.GetRegion(info.x1, info.z1);
		CRegion toRegion = CSceneSingleton<CSoccerPitch>.Instance.GetRegion(info.x2, info.z2);
		
		Alonso.transform.position = fromRegion.Center;
		Beckham.transform.position = toRegion.Center;
		// The ball is moved onto Beckham, matching the BallPlayer assignment above.
		CSceneSingleton<CSoccerBall>.Instance.transform.position = Beckham.Pos();
	}
}

public class TDD : MonoBehaviour {
	List<TestCategory> Categorys = new List<TestCategory>();
	int categoryNo = 0;
	bool IsSetup = false;

	void Start() {
		this.Invoke("Setup", 1);
	}
	
	void Setup() {
	}

	void Update() {
	}
	
	void OnGUI() {
	}
}
