/*
 * Shows a frame-rate readout on the attached GUIText. OnGUI draws a text overlay of match state:
 * whether the game is on, each team's FSM state, every player's state and animation, and the ball
 * holder. Update adds up per-frame rates and, every updateInterval seconds, shows their average
 * and resets the counters that Start primes.
 */
using UnityEngine;
using TalsaVan;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;
	private float accum; // FPS accumulated over the interval
	private int frames; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	void Start()
	{
		// Without a GUIText component the script disables itself, which stops both Update and
		// OnGUI from being called.
		if( !guiText )
		{
			enabled = false;
			return;
		}
		
		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Each frame adds timeScale divided by deltaTime. For example, 30 frames at deltaTime 1/60
		// and timeScale 1 sum to 1800, and 1800/30 gives 60 FPS, shown in green.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			guiText.text = format;
			
			if(fps < 10)
				guiText.material.color = Color.red;
			else if(fps < 30)
				guiText.material.color = Color.yellow;
			else
				guiText.material.color = Color.green;

			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
	
	void OnGUI()
	{
		if(UnityEngine.Profiler.enabled) return;

		float x = 0;
		float first = 0;
		float second = 0;
		float boxHeight = 20;
		string str = string.Empty;
		first = 0;
		second = 0;

		GUI.color = Color.red;
		GUI.Label(new Rect(250, first, 100, boxHeight), CSceneSingleton<CSoccerPitch>.Instance.GameOn ? "ON" : "OFF");

		x = 100;
		if( CSceneSingleton<CSoccerPitch>.Instance._team[0].GetFSM().CurrentState != null )
			str = CSceneSingleton<CSoccerPitch>.Instance._team[0].GetFSM().CurrentState.ToString();
		else 
			str = "null";
		GUI.Label(new Rect(x, first, 100, boxHeight), str);
		x = 400;
		if( CSceneSingleton<CSoccerPitch>.Instance._team[1].GetFSM().CurrentState != null)
			str = CSceneSingleton<CSoccerPitch>.Instance._team[1].GetFSM().CurrentState.ToString();
		else
			str = "null";
		GUI.Label(new Rect(x, second, 100, boxHeight), str);

		// Team A rows stack under x 100 and all others under x 400, each 20 pixels below the
		// previous one. The ball label then sits at x 300 on team A's last row.
		foreach(CPlayerBase player in CSceneSingleton<CSoccerPitch>.Instance.Players)
		{
			str = player.GetStateName() + "-" + player.CurrentAnimation;

			if(player.Team.TeamColor == CSoccerTeam.SoccerColor.A)
			{
				x = 100;
				first += boxHeight;
				GUI.Label(new Rect(x, first, 150, boxHeight), str);
			}
			else
			{
				x = 400;
				second += boxHeight;
				GUI.Label(new Rect(x, second, 150, boxHeight), str);
			}
		}

		string str2 = "NULL";
		if(CSceneSingleton<CSoccerPitch>.Instance.BallPlayer != null)
			str2 = CSceneSingleton<CSoccerPitch>.Instance.BallPlayer.name;
		GUI.Label(new Rect(300, first, 100, boxHeight), "Ball = " + str2);
	}
}
