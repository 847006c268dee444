using UnityEngine;

/// <summary>
/// One cell of the pitch grid. TeamScore and GroundScore hold one value per team.
/// </summary>
public class CRegion {
	public static float MaxScore = 100f;

	public int Index;
	public Vector3 LeftTop;
	public Vector3 RightBottom;
	public Vector3 Center;
	public float[] TeamScore = new float[2];
	public float[] GroundScore = new float[2];

	public CRegion(int index, Vector3 leftTop, Vector3 rightBottom, int x, int z) {
		Index = index;
		LeftTop = leftTop;
		RightBottom = rightBottom;
		Center = (leftTop + rightBottom) * 0.5f;
	}

	/// <summary>
	/// Whether a point lies in the cell, seen from above.
	/// </summary>
	public bool Inside(Vector3 point) {
		return LeftTop.x <= point.x && point.x <= RightBottom.x && RightBottom.z <= point.z && point.z <= LeftTop.z;
	}
}
