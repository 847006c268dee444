using UnityEngine;

/// <summary>
/// Match tuning. Distances that are compared with sqrMagnitude are kept squared.
/// </summary>
public class CSoccerParam : CSingleton<CSoccerParam> {
	/// <summary>
	/// Squared ball speed (8 m/s) from which nobody can take the ball.
	/// </summary>
	public float HaveBallSpeed = 64f;
	public float DangerDistance = 12f;
	/// <summary>
	/// Delay before a dive leaves the ground, per dive type: high, middle, low.
	/// </summary>
	public float[] JumpStartTime = new float[] { 0.25f, 0.2f, 0.15f };
	public float MaxJumpSpeed = 8f;
	/// <summary>
	/// AI shooters shoot from this far from the goal.
	/// </summary>
	public float ShootRange = 14f;

	public float Sqrt(float value) {
		return value * value;
	}

	/// <summary>
	/// The squared length of regionCount region widths.
	/// </summary>
	public float SqrtRegion(float regionCount) {
		return Sqrt(regionCount * CSceneSingleton<CSoccerPitch>.Instance.RegionWidth);
	}

	/// <summary>
	/// Scales the distances to the pitch: danger from a quarter of its width, shots from three
	/// and a half regions.
	/// </summary>
	public void SetupParameter() {
		DangerDistance = CSoccerPitch.FieldWidth * 0.25f;
		ShootRange = CSceneSingleton<CSoccerPitch>.Instance.RegionWidth * 3.5f;
	}
}
