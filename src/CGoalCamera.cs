/*
 * Turns the camera after each frame's movement so that it faces the target.
 */
using UnityEngine;

public class CGoalCamera : MonoBehaviour
{    
    public Transform target;
    
	private Transform _t;
    private void Start()
    {
        _t = transform;
    }
	
    private void LateUpdate()
    {
        _t.LookAt(target.position);
    }
}
