using UnityEngine;

public static class EdgeUtility
{
	/// <summary>
	/// Returns true with either a vertex as a zero-length edge or the nearest side. Returns false
	/// with the closest interior point as a zero-length edge. The triangle must not be degenerate.
	/// </summary>
	public static bool ClosestEdge( Vector3 p, Vector3 a, Vector3 b, Vector3 c, out Edge edge )
	{
		Vector3 result;
		result = new Vector3();
		float v, w;
		
		// Check if P in vertex region outside A
		Vector3 ab = b - a;
		Vector3 ac = c - a; 
		Vector3 ap = p - a;
		float d1 = Vector3.Dot(ab, ap);
		float d2 = Vector3.Dot(ac, ap);
		// Vertex regions are tested before the adjacent edge regions, because the edge tests
		// assume those cases are already excluded.
		if (d1 <= 0.0f && d2 <= 0.0f)
		{
			edge = new Edge(a);
			return true;
		}

		Vector3 bp = p - b;
		float d3 = Vector3.Dot(ab, bp);
		float d4 = Vector3.Dot(ac, bp);
		if (d3 >= 0.0f && d4 <= d3)
		{
			edge = new Edge(b);
			return true;
		}

		// Check if P in edge region of AB
		float vc = d1 * d4 - d3 * d2;
		if ( vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f )
		{
			edge = new Edge(a, b);
			return true;
		}

		// Check if P in vertex region outside C
		Vector3 cp = p - c;
		float d5 = Vector3.Dot(ab, cp);
		float d6 = Vector3.Dot(ac, cp);
		if (d6 >= 0.0f && d5 <= d6)
		{
			edge = new Edge(c);
			return true;
		}

		// Check if P in edge region of AC
		float vb = d5 * d2 - d1 * d6;
		if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f)
		{
			// Stored as (c, a), not (a, c).
			edge = new Edge(c, a);
			return true;
		}

		// Check if P in edge region of BC
		float va = d3 * d6 - d5 * d4;
		if (va <= 0.0f && (d4 - d3) >= 0.0f && (d5 - d6) >= 0.0f)
		{
			edge = new Edge(b, c);
			return true;
		}

		// P inside face region. Compute Q through its barycentric coordinates (u, v, w)
		float denom = 1.0f / (va + vb + vc);
		v = vb * denom;
		w = vc * denom;

		result.x = a.x + ab.x * v + ac.x * w;
		result.y = a.y + ab.y * v + ac.y * w;
		result.z = a.z + ab.z * v + ac.z * w;
		
		edge = new Edge(result);
		return false;
	}

	/// <summary>
	/// Closest point on triangle abc to p. Example: a=(0,0,0), b=(1,0,0), c=(0,1,0), p=(0.5,-1,0)
	/// gives d1=0.5, d3=-0.5 and vc=-1, so the AB branch returns (0.5,0,0).
	/// </summary>
	public static Vector3 ClosestPoint( Vector3 p, Vector3 a, Vector3 b, Vector3 c )
	{
		Vector3 result;
		result = new Vector3();
		float v, w;

		// Check if P in vertex region outside A
		Vector3 ab = b - a;
		Vector3 ac = c - a; 
		Vector3 ap = p - a;
		float d1 = Vector3.Dot(ab, ap);
		float d2 = Vector3.Dot(ac, ap);
		if (d1 <= 0.0f && d2 <= 0.0f)
		{
			return a;
		}

		Vector3 bp = p - b;
		float d3 = Vector3.Dot(ab, bp);
		float d4 = Vector3.Dot(ac, bp);
		if (d3 >= 0.0f && d4 <= d3)
		{
			return b;
		}

		// Check if P in edge region of AB, if so return projection of P onto AB
		float vc = d1 * d4 - d3 * d2;
		if ( vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f )
		{
			v = d1 / (d1 - d3);
			result.x = a.x + v * ab.x;
			result.y = a.y + v * ab.y;
			result.z = a.z + v * ab.z;
			return result;
		}

		// Check if P in vertex region outside C
		Vector3 cp = p - c;
		float d5 = Vector3.Dot(ab, cp);
		float d6 = Vector3.Dot(ac, cp);
		if (d6 >= 0.0f && d5 <= d6)
		{
			return c;
		}

		// Check if P in edge region of AC, if so return projection of P onto AC
		float vb = d5 * d2 - d1 * d6;
		if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f)
		{
			w = d2 / (d2 - d6);
			result.x = a.x + w * ac.x;
			result.y = a.y + w * ac.y;
			result.z = a.z + w * ac.z;
			return result;
		}

		// Check if P in edge region of BC, if so return projection of P onto BC
		float va = d3 * d6 - d5 * d4;
		if (va <= 0.0f && (d4 - d3) >= 0.0f && (d5 - d6) >= 0.0f)
		{
			w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
			result.x = b.x + w * (c.x - b.x);
			result.y = b.y + w * (c.y - b.y);
			result.z = b.z + w * (c.z - b.z);
			return result;
		}

		// P inside face region. Compute Q through its barycentric coordinates (u, v, w)
		float denom = 1.0f / (va + vb + vc);
		v = vb * denom;
		w = vc * denom;

		result.x = a.x + ab.x * v + ac.x * w;
		result.y = a.y + ab.y * v + ac.y * w;
		result.z = a.z + ab.z * v + ac.z * w;

		return result;
	}

	private static bool FindMeshCollider( Vector3 point, MeshCollider meshCollider, int triangleIndex, ref Edge edge )
	{
		Mesh mesh = meshCollider.sharedMesh;
		Transform transform = meshCollider.transform;
		
		Vector3[] vertices = mesh.vertices;
		int[] triangles = mesh.triangles;
		
		Vector3 t1, t2, t3;
		// Each triangle uses three consecutive indices, so triangleIndex n reads entries 3n to
		// 3n+2.
		t1 = vertices[triangles[(triangleIndex * 3)]];
		t2 = vertices[triangles[(triangleIndex * 3) + 1]];
		t3 = vertices[triangles[(triangleIndex * 3) + 2]];			
		
		// Vertices are in mesh space; they are moved to world space to match the hit point.
		t1 = transform.TransformPoint(t1);
		t2 = transform.TransformPoint(t2);
		t3 = transform.TransformPoint(t3);
		
		float d1 = LineSegment.Distance(t2, t1, point);
		float d2 = LineSegment.Distance(t3, t2, point);
		float d3 = LineSegment.Distance(t1, t3, point);
		
		// The comparisons are strict, so ties fall to side t3-t1. edge must be non-null, and this
		// path always returns true.
		if (d1 < d2 && d1 < d3)
		{
			edge.p1 = t1;
			edge.p2 = t2;
			return true;
		}
		else if (d2 < d1 && d2 < d3)
		{
			edge.p1 = t2;
			edge.p2 = t3;
			return true;
		}
		
		edge.p1 = t3;
		edge.p2 = t1;
		return true;
	}

	private static bool FindBoxCollider( Vector3 point, BoxCollider boxCollider, ref Edge edge )
	{
		return false;
	}

	/// <summary>
	/// Only mesh colliders can return true. Box and other colliders leave edge unchanged and return
	/// false.
	/// </summary>
	public static bool FindNearestEdge( RaycastHit hit, ref Edge edge )
	{
		if ( hit.collider is MeshCollider )
		{
			return FindMeshCollider(hit.point, (MeshCollider) hit.collider, hit.triangleIndex, ref edge);
		}
		else if ( hit.collider is BoxCollider )
		{
			return FindBoxCollider(hit.point, (BoxCollider) hit.collider, ref edge);
		}
		
		return false;
	}
}
