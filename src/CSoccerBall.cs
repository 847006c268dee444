using UnityEngine;

/// <summary>
/// The ball. It follows its holder, bounces back from the pitch's sides and scores when it goes
/// into a goal box through the goal mouth.
/// </summary>
public class CSoccerBall : MonoBehaviour {
	public float Radius = 0.2f;
	/// <summary>
	/// Slowing per second while the ball rolls on the ground.
	/// </summary>
	public float RollFriction = 0.6f;
	/// <summary>
	/// In play on the pitch side of the goal lines. Beyond a line the ball stays in play only in
	/// the goal mouth, between the posts and under the bar; only a ball in play scores.
	/// </summary>
	private bool _inPlay = true;

	public Vector3 Pos() {
		return transform.position;
	}

	/// <summary>
	/// Frees the ball and sends it off.
	/// </summary>
	public void Kick(Vector3 velocity) {
		CSceneSingleton<CSoccerPitch>.Instance.BallPlayer = null;
		rigidbody.velocity = velocity;
	}

	void FixedUpdate() {
		Vector3 p = transform.position;
		Vector3 v = rigidbody.velocity;
		if (p.y <= Radius + 0.01f) {
			v.x *= 1f - RollFriction * Time.deltaTime;
			v.z *= 1f - RollFriction * Time.deltaTime;
		}
		// The sides and the ends behind the goals bounce the ball back into play.
		float halfX = CSoccerPitch.FieldWidth * 0.5f + 2.5f;
		float halfZ = CSoccerPitch.FieldHeight * 0.5f;
		if (Mathf.Abs(p.x) > halfX) {
			p.x = Mathf.Sign(p.x) * halfX;
			v.x = -v.x * 0.5f;
		}
		if (Mathf.Abs(p.z) > halfZ) {
			p.z = Mathf.Sign(p.z) * halfZ;
			v.z = -v.z * 0.5f;
		}
		transform.position = p;
		rigidbody.velocity = v;
		if (Mathf.Abs(p.x) <= CSoccerPitch.FieldWidth * 0.5f) {
			_inPlay = true;
		} else {
			Transform goal = CSceneSingleton<CSoccerPitch>.Instance._team[(p.x < 0f) ? 0 : 1].GoalBox;
			_inPlay &= Mathf.Abs(p.z - goal.position.z) <= goal.lossyScale.z * 0.5f && p.y <= goal.position.y + goal.lossyScale.y * 0.5f;
		}
	}

	void OnTriggerEnter(Collider other) {
		CSoccerPitch pitch = CSceneSingleton<CSoccerPitch>.Instance;
		if (!pitch.GameOn) {
			return;
		}
		// A diving keeper's catch collider takes the ball.
		if (other.name == "CatchCollider") {
			pitch.BallPlayer = other.GetComponentInParent<CPlayerBase>();
			return;
		}
		if (pitch.BallPlayer != null && pitch.BallPlayer.Role == CPlayerRole.goal_keeper) {
			return;
		}
		foreach (CSoccerTeam team in pitch._team) {
			if (other.transform == team.GoalBox && _inPlay) {
				pitch.GameUI.Goal(team.Opponent);
			}
		}
	}
}
