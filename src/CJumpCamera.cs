/*
 * Gives a short slow-motion follow shot of one player. Normally the camera stays Height above and
 * Distance behind the target. StartJumpFollow switches to this camera unless cinema mode is on,
 * sets Time.timeScale to TimeScale and starts a coroutine. After StepDuration1 real seconds the
 * coroutine restores normal speed, and after StepDuration2 more it gives control back to the main
 * camera.
 */
using UnityEngine;
using System.Collections;

public class CJumpCamera : MonoBehaviour
{	
	private bool _isJumpFollow = false;
    private Transform _target;
	private Transform _t;
	
	private float _startTime;
	public float StepDuration1 = 1f;
	public float StepDuration2 = 0.5f;
	public float Distance = 10f;
	public float Height = 6f;
	public float TimeScale = 0.1f;
    private void Start()
    {
        _t = transform;
        // Fixed at Start to the second player of the first team.
        _target = CSceneSingleton<CSoccerPitch>.Instance._team[0].Players[1].transform;
    }

    private void LateUpdate()
    {
		if ( !_isJumpFollow )
		{
			// A target at (0,0,0) puts the camera at (0,6,-10) with the defaults.
			_t.position = (_target.position + new Vector3(0f, Height, -Distance) );

			_t.LookAt(_target);
		}
		else
		{
            // With rad at 0, cos is 1 and sin is 0, so a target at (2,1,5) gives (12,6,5); the
            // height is absolute, not relative to the target.
            float rad = 0f;
            
        Vector3 position = _target.position;
            position.x += Mathf.Cos(rad) * Distance;
            position.y = Height;
            position.z += Mathf.Sin(rad) * Distance;
            
        _t.position = position;
            _t.LookAt(_target);
		}		
    }
	
	// Start Follow.
	public void StartJumpFollow()
	{
		if ( !CGameUI.IsCinemaMode )
		{
			CGameUI.JumpCamera.enabled = true;
			CGameUI.MainCamera.enabled = false;
		}

		_isJumpFollow = true;

		Time.timeScale = TimeScale;

		_startTime = Time.realtimeSinceStartup;

		StartCoroutine("jobRotateCamera");
	}
	
	private void Step1()
	{
		Time.timeScale = 1f;
	}
	
	private void Step2()
	{
		_isJumpFollow = false;

		if ( !CGameUI.IsCinemaMode )
		{
			CGameUI.MainCamera.enabled = true;
			CGameUI.JumpCamera.enabled = false;
		}		
	}
	
	private IEnumerator jobRotateCamera()
    {
		// Real time is used so the waits are not slowed: at a time scale of 0.1, one real second
		// is only 0.1 game seconds.
		float endTime = Time.realtimeSinceStartup + StepDuration1;

		while( endTime > Time.realtimeSinceStartup )
		{	yield return null; }
		
		Step1();
		
		endTime = Time.realtimeSinceStartup + StepDuration2;

		while( endTime > Time.realtimeSinceStartup )
		{	yield return null; }
		
		Step2();
    }
}
