using UnityEngine;

public static class LineSegment
{
	/// <summary>
	/// Distance from point to the closest point of the segment a-b. Past either end this is the
	/// distance to that end; a zero-length segment gives the distance to a.
	/// </summary>
	public static float Distance( Vector3 a, Vector3 b, Vector3 point )
	{
		Vector3 ab = b - a;
		float lengthSqr = Vector3.Dot(ab, ab);
		if (lengthSqr <= 0.0f)
		{
			return Vector3.Distance(a, point);
		}

		float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSqr);
		return Vector3.Distance(a + ab * t, point);
	}
}
