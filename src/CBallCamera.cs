/*
 * Turns this object to face Target every frame after movement has run.
 */
using UnityEngine;

public class CBallCamera : MonoBehaviour
{
    public Transform Target;
    Transform _t;
    Vector3 _prevTarget;

    void Start()
    {
        _t = transform;
        _prevTarget = Target.position;
    }

    void LateUpdate()
    {
        _t.LookAt(Target.position);
    }
}
