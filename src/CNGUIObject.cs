/*
 * Keeps a UI element over a player. Each frame it projects the player's position plus offset
 * through the first camera and smooth-damps toward that point, as seen by the camera found among
 * its parents. It hides itself when the player goes inactive.
 */
using UnityEngine;

public class CNGUIObject : MonoBehaviour
{
	public Camera _camera;
	public CPlayerBase	Target;

    public Vector3 offset;

    public Vector3 _velocity = Vector3.zero;
    Transform _target;
    void Start()
    {
		_camera = transform.GetComponentInParent<Camera>();
        _target = Target.transform;

        _velocity = Vector3.one * 10f;		
    }

    void Update()
    {		
		if ( _target.gameObject.activeInHierarchy == false )
		{
			// Update still finishes this frame's move after the object is deactivated.
			gameObject.SetActive(false);
		}	
		
        Vector3 enemyPos = _target.position;

        enemyPos = new Vector3(enemyPos.x + offset.x, enemyPos.y + offset.y, enemyPos.z + offset.z);

        Camera[] cameras = Camera.allCameras;
        if (cameras.Length > 0)
        {
            // The Vector2 cast drops the depth, so ScreenToWorldPoint gets z = 0.
            Vector3 screenPoint = (Vector2)cameras[0].WorldToScreenPoint(enemyPos);
            // With Time.deltaTime as the smooth time, each frame closes most of the gap; _velocity
            // carries over between frames.
            transform.position = Vector3.SmoothDamp(transform.position, _camera.ScreenToWorldPoint(screenPoint), ref _velocity, Time.deltaTime);
        }
    }
}
