using UnityEngine;

/// <summary>
/// The main match camera: it follows the ball along the pitch from above and behind the side line.
/// </summary>
public class NewCameraWork : MonoBehaviour {
	public Vector3 Offset = new Vector3(0f, 14f, -18f);
	private Transform _target;

	public void SetCameraMode() {
		_target = CSceneSingleton<CSoccerBall>.Instance.transform;
	}

	void LateUpdate() {
		if (_target == null) {
			return;
		}
		transform.position = new Vector3(_target.position.x, 0f, 0f) + Offset;
		transform.LookAt(_target.position);
	}
}
