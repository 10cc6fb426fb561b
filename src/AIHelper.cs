/*
 * Geometry helpers for AI: a random point around a position on the XZ plane, a vector with its
 * height removed, and the signed turn angle toward a target. It also has gizmo outlines for
 * wedges, ring sections, circles, cylinders and capsules, which AIRegulator calls from
 * OnDrawGizmos. The wedge routines build the right half of a shape in 5-degree steps and mirror
 * each point across local X for the left half. DrawWedgeSegment and DrawGizmoCapsule change
 * drawing matrices and restore them before returning.
 */
using UnityEngine;

public static class AIHelper
{
    /// <summary>
    /// Creates a random point near the given position
    /// </summary>
    /// <remarks>
    /// This can be used when you want to create a destination instead
    /// of using waypoints
    /// </remarks>
    /// <param name="point">Origin position</param>
    /// <param name="radius">Maximum radius</param>
    /// <returns></returns>
    public static Vector3 RandomPoint(Vector3 point, float radius)
    {
        float distance = Random.Range(0.0f, radius);
        float angle = Random.Range(-180.0f, 180.0f);
        // Rotating world forward about world up gives a unit direction on the XZ plane, so the
        // result keeps the origin's height. Angle 90 gives (1, 0, 0), so distance 3 from (0, 5, 0)
        // returns (3, 5, 0).
        Vector3 random = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;
        return (random * distance) + point;
    }


    public static Vector3 FlattenY(Vector3 v)
    {
        return new Vector3(v.x, 0, v.z);
    }


    /// <summary>
    /// Calculates the angle on the XZ plane relative to the transform's current local position.
    /// 
    /// Returns the angle in degrees.
    /// </summary>
    /// <param name="turn"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public static float RelativeTurnAngle(Transform turn, Vector3 target)
    {
        // InverseTransformPoint puts the target in the transform's local space, including its
        // scale, so z runs along its forward and x to its right.
        Vector3 dir = turn.InverseTransformPoint(target);
        // Atan2(x, z) measures from local forward, positive to the right, between -180 and 180. A
        // target at local (1, 0, 1) gives 45, and one straight to the left gives -90.
        return Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Outlines the band of a wedge between minDistance and maxDistance, spanning angle degrees
    /// centred on forward. It draws in a local frame set through Gizmos.matrix, with +z along
    /// forward.
    /// </summary>
    public static void DrawWedgeSegment(
        Vector3 center, Vector3 forward, float angle, float minDistance, float maxDistance
        )
    {
        // A zero inner distance is a full wedge, so DrawWedge draws it; this returns before
        // Gizmos.matrix is changed, so nothing needs restoring.
        if (minDistance == 0.0f)
        {
            DrawWedge(center, forward, angle, maxDistance);
            return;
        }

        Matrix4x4 local = Gizmos.matrix;
        forward.Normalize();
        Quaternion rot = Quaternion.LookRotation(forward);
        Gizmos.matrix = Matrix4x4.TRS(center, rot, Vector3.one);

        float halfRad = (angle * 0.5f) * Mathf.Deg2Rad;
        Vector3 dirMaxF = Vector3.forward * maxDistance;
        Vector3 dirMinF = Vector3.forward * minDistance;
        // Right edge at half the angle: angle 90 and maxDistance 4 give about (2.83, 0, 2.83), and
        // the mirror dirMaxM is (-2.83, 0, 2.83).
        Vector3 dirMax = new Vector3((Mathf.Sin(halfRad)), 0.0f, (Mathf.Cos(halfRad)));
        dirMax *= maxDistance;
        Vector3 dirMaxM = dirMax;
        dirMaxM.x = -dirMax.x;
        Vector3 dirMin = dirMax.normalized * minDistance;
        Vector3 dirMinM = dirMin;
        dirMinM.x = -dirMinM.x;

        Gizmos.DrawLine(dirMin, dirMax);
        Gizmos.DrawLine(dirMinM, dirMaxM);

        float segDeg = 5.0f;
        // Counts 5-degree steps in the half angle. Angle 90 gives 9, so each arc is drawn in steps
        // to 40 degrees, then one last piece to the 45-degree edge. Angles under 20 give at most 1
        // and use the straight-line branch.
        int segments = Mathf.FloorToInt(angle / segDeg * 0.5f);
        segDeg *= Mathf.Deg2Rad;

        if (segments > 1)
        {
            // Each arc starts on the centre line and walks outward, drawing every step on the
            // right and its mirror on the left.
            Vector3 prev = dirMinF;
            Vector3 prevMax = dirMaxF;
            Vector3 temp;

            for (int i = 1; i < segments; ++i)
            {
                temp.x = (Mathf.Sin(segDeg * i)) * minDistance;
                temp.y = 0;
                temp.z = (Mathf.Cos(segDeg * i)) * minDistance;

                Gizmos.DrawLine(prev, temp);

                Vector3 prevM = prev;
                prevM.x = -prevM.x;
                
                prev = temp;
                temp.x = -temp.x;

                Gizmos.DrawLine(prevM, temp);
            }
            // The last piece may be shorter than 5 degrees. It joins the arc to both side edges.
            Gizmos.DrawLine(prev, dirMin);
            prev.x = -prev.x;
            Gizmos.DrawLine(prev, dirMinM);

            prev = dirMaxF;

            for (int i = 1; i < segments; ++i)
            {
                temp.x = (Mathf.Sin(segDeg * i)) * maxDistance;
                temp.y = 0;
                temp.z = (Mathf.Cos(segDeg * i)) * maxDistance;

                Gizmos.DrawLine(prev, temp);
                Vector3 prevM = prev;
                prevM.x = -prevM.x;
                
                prev = temp;
                temp.x = -temp.x;

                Gizmos.DrawLine(prevM, temp);
            }
            Gizmos.DrawLine(prev, dirMax);
            prev.x = -prev.x;
            Gizmos.DrawLine(prev, dirMaxM);
            
        }
        else
        {
            // With too few steps, each arc becomes two straight lines from the centre-line point
            // to the edges.
            Gizmos.DrawLine(dirMinF, dirMin);
            Gizmos.DrawLine(dirMinF, dirMinM);
            Gizmos.DrawLine(dirMaxF, dirMax);
            Gizmos.DrawLine(dirMaxF, dirMaxM);
        }

        Gizmos.matrix = local;
    }

    /// <summary>
    /// Outlines a pie slice from center out to distance, spanning angle degrees around forward.
    /// Points are built in local space and then rotated by rot and offset by center directly, so
    /// Gizmos.matrix is not used.
    /// </summary>
    public static void DrawWedge(
        Vector3 center, Vector3 forward, float angle, float distance
        )
    {
        forward.Normalize();
        Quaternion rot = Quaternion.LookRotation(forward);
        float halfAngle = (angle * 0.5f) * Mathf.Deg2Rad;
        Vector3 edgeR = forward * distance;
        edgeR += center;
        Vector3 right = new Vector3(
            Mathf.Sin(halfAngle) * distance, 0.0f, Mathf.Cos(halfAngle) * distance
            );
        Vector3 left = right;
        left.x = -right.x;

        // Get the local forward as a pivot point and convert
        // the local forward into world space
        right = (rot * right) + center;
        left = (rot * left) + center;

        Gizmos.DrawLine(center, right);
        Gizmos.DrawLine(center, left);

        // The angle now is the angle for each segment
        float segDeg = 5.0f;

        // Same step count as DrawWedgeSegment: angle 60 gives 6 steps.
        int segments = Mathf.FloorToInt(angle / segDeg * 0.5f);

        segDeg *= Mathf.Deg2Rad;

        if (segments > 1)
        {
            // Only the current edge of the pie slice
            // as we want the outline only.
            Vector3 prevR = Quaternion.Inverse(rot) * forward * distance;
            Vector3 temp;
            // prevR starts as local (0, 0, distance), because undoing rot on the normalized
            // forward gives local forward. The final lines after the loop join both arcs to the
            // radius ends.
            for (int i = 1; i < segments; ++i)
            {
                temp.x = (Mathf.Sin(segDeg * i)) * distance;
                temp.y = 0;
                temp.z = (Mathf.Cos(segDeg * i)) * distance;

                Gizmos.DrawLine((rot * prevR) + center, (rot * temp) + center);

                Vector3 prevL = prevR;
                prevL.x = -prevL.x;

                prevR = temp;
                temp.x = -temp.x;

                Gizmos.DrawLine((rot * prevL) + center, (rot * temp) + center);
            }
            Gizmos.DrawLine((rot * prevR) + center, right);
            prevR.x = -prevR.x;
            Gizmos.DrawLine((rot * prevR) + center, left);
        }
        else
        {
            // Pie slice outline
            Gizmos.DrawLine(edgeR, right);
            Gizmos.DrawLine(edgeR, left);
        }
    }

    /// <summary>
    /// Draws a circle perpendicular to world X, starting at (0, radius, 0) from center. The loop
    /// runs until i equals segments, where the angle reaches 360 degrees, so the last line returns
    /// to the start. Segments 16 gives 22.5-degree steps. With zero or negative segments the loop
    /// never runs and nothing is drawn.
    /// </summary>
    public static void DrawGizmoCircleX(Vector3 center, float radius, int segments)
    {
        float segDeg = 360.0f / segments;
        float segRad = segDeg * Mathf.Deg2Rad;

        Vector3 pos = new Vector3(0, radius);
        Vector3 prev = pos;
        for (int i = 1; i <= segments; ++i)
        {
            pos.y = Mathf.Cos(segRad * i) * radius;
            pos.z = Mathf.Sin(segRad * i) * radius;

            Gizmos.DrawLine(center + prev, center + pos);

            prev = pos;
        }
    }

    /// <summary>
    /// Same as DrawGizmoCircleX but in the horizontal XZ plane, starting at (radius, 0, 0).
    /// </summary>
    public static void DrawGizmoCircleY(Vector3 center, float radius, int segments)
    {
        float segDeg = 360.0f / segments;
        float segRad = segDeg * Mathf.Deg2Rad;

        Vector3 pos = new Vector3(radius, 0);
        Vector3 prev = pos;
        for (int i = 1; i <= segments; ++i)
        {
            pos.x = Mathf.Cos(segRad * i) * radius;
            pos.z = Mathf.Sin(segRad * i) * radius;

            Gizmos.DrawLine(center + prev, center + pos);

            prev = pos;
        }
    }

    /// <summary>
    /// Draws a base ring, a second ring at height above it, and segments vertical lines joining
    /// them. A negative height extends downward.
    /// </summary>
    public static void DrawGizmoCylinderY(
        Vector3 center, float radius, float height, int segments
        )
    {
        DrawGizmoCircleY(center, radius, segments);
        // With zero height both rings would coincide, so only one is drawn; the vertical lines
        // still run but have zero length.
        if (height != 0.0f)
        {
            Vector3 newCenter = center;
            newCenter.y += height;
            DrawGizmoCircleY(newCenter, radius, segments);
        }

        float segDeg = 360.0f / segments;
        float segRad = segDeg * Mathf.Deg2Rad;

        Vector3 pos = new Vector3(radius, 0);
        Vector3 top = new Vector3(radius, height, 0);
        for (int i = 1; i <= segments; ++i)
        {
            top.x = pos.x = Mathf.Cos(segRad * i) * radius;
            top.z = pos.z = Mathf.Sin(segRad * i) * radius;

            Gizmos.DrawLine(center + pos, center + top);

        }
    }

    /// <summary>
    /// Outlines a capsule of total height along X (direction 0) or Y (direction 1). Rings mark the
    /// centres of the two end caps. Two profiles in perpendicular planes show the half-circle caps
    /// joined by straight sides.
    /// </summary>
    public static void DrawGizmoCapsule(Vector3 center, float height, float radius, int direction)
    {
        // A height under two radii leaves no straight section, so a wire sphere is drawn instead;
        // this returns before the GL matrix is pushed.
        if (height < radius * 2.0f)
        {
            Gizmos.DrawWireSphere(center, radius);
            return;
        }

        // segment is 10 degrees in radians, so 36 steps make a full turn and 18 make a half. dist
        // is the offset from center to each cap's centre: height 4 and radius 1 give 1.
        float halfHeight = height * 0.5f;
        float segment = (360.0f / 36) * Mathf.Deg2Rad;
        float dist = halfHeight - radius;

        // GL drawing is only moved to center, with no rotation or scale. PopMatrix at the end
        // stops this offset from affecting later GL drawing.
        GL.PushMatrix();
        Matrix4x4 m = Matrix4x4.TRS(center, Quaternion.identity, Vector3.one);
        GL.MultMatrix(m);

        switch (direction)
        {
            // X-Axis
            case 0:
                GL.Begin(GL.LINES);
                GL.Color(Gizmos.color);

                // Rings lie in YZ planes at x = -dist and x = +dist, and each ring ends with a
                // line back to its first point.
                Vector3 prev = new Vector3(-(dist), (Mathf.Sin(segment) * radius), (Mathf.Cos(segment) * radius));
                Vector3 first = prev;
                for (float i = 1; i <= 36; ++i)
                {
                    Vector3 next = new Vector3(-(dist), (Mathf.Sin(segment * i) * radius), (Mathf.Cos(segment * i) * radius));
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                GL.Vertex(first);

                prev = new Vector3((dist), (Mathf.Sin(segment) * radius), (Mathf.Cos(segment) * radius));
                first = prev;
                for (float i = 1; i <= 36; ++i)
                {
                    Vector3 next = new Vector3((dist), (Mathf.Sin(segment * i) * radius), (Mathf.Cos(segment * i) * radius));
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                GL.Vertex(first);

                // Steps 0 to 18 trace the +x cap from (dist, 0, radius) through (dist + radius, 0,
                // 0) to (dist, 0, -radius). The next loop's first line jumps to the -dist side,
                // drawing the side at z = -radius. Closing to first draws the side at z = +radius.
                prev = new Vector3((Mathf.Sin(0) * radius) + (dist), 0.0f, (Mathf.Cos(0) * radius));
                first = prev;
                for (float i = 1; i <= 18; ++i)
                {
                    Vector3 next = new Vector3((Mathf.Sin(segment * i) * radius) + (dist), 0.0f, (Mathf.Cos(segment * i) * radius));
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                for (float i = 19; i <= 36; ++i)
                {
                    Vector3 next = new Vector3((Mathf.Sin(segment * i) * radius) - (dist), 0.0f, (Mathf.Cos(segment * i) * radius));
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                GL.Vertex(first);

                prev = new Vector3((Mathf.Sin(0) * radius) + (dist), (Mathf.Cos(0) * radius), 0.0f);
                first = prev;
                for (float i = 1; i <= 18; ++i)
                {
                    Vector3 next = new Vector3((Mathf.Sin(segment * i) * radius) + (dist), (Mathf.Cos(segment * i) * radius), 0.0f);
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                prev = new Vector3((Mathf.Sin(segment * 18) * radius) + (dist), (Mathf.Cos(segment * 18) * radius), 0.0f);
                GL.Vertex(prev);
                for (float i = 19; i <= 36; ++i)
                {
                    Vector3 next = new Vector3((Mathf.Sin(segment * i) * radius) - (dist), (Mathf.Cos(segment * i) * radius), 0.0f);
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                GL.Vertex(first);

                GL.End();
                break;

            // Y-Axis
            case 1:
                GL.Begin(GL.LINES);
                GL.Color(Gizmos.color);
                prev = new Vector3(Mathf.Sin(0) * radius, dist, Mathf.Cos(0) * radius);
                first = prev;
                for (float i = 1; i <= 36; ++i)
                {
                    Vector3 next = new Vector3(Mathf.Sin(segment * i) * radius, dist, Mathf.Cos(segment * i) * radius);
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                GL.Vertex(first);

                prev = new Vector3(Mathf.Sin(0) * radius, -dist, Mathf.Cos(0) * radius);
                first = prev;
                for (float i = 1; i <= 36; ++i)
                {
                    Vector3 next = new Vector3(Mathf.Sin(segment * i) * radius, -dist, Mathf.Cos(segment * i) * radius);
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                GL.Vertex(first);

                // Steps 0 to 18 trace the upper cap from (radius, dist) to (-radius, dist). The
                // extra vertex pair draws the left side down to -dist, and steps 19 to 36 trace
                // the lower cap. Closing to first draws the right side.
                prev = new Vector3(Mathf.Cos(0) * radius, Mathf.Sin(0) * radius + dist, 0.0f);
                first = prev;
                for (float i = 1; i <= 18; ++i)
                {
                    Vector3 next = new Vector3(Mathf.Cos(segment * i) * radius, Mathf.Sin(segment * i) * radius + dist, 0.0f);
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                prev = new Vector3(Mathf.Cos(segment * 18) * radius, Mathf.Sin(segment * 18) * radius - dist, 0.0f);
                GL.Vertex(prev);
                for (float i = 19; i <= 36; ++i)
                {
                    Vector3 next = new Vector3(Mathf.Cos(segment * i) * radius, Mathf.Sin(segment * i) * radius - dist, 0.0f);
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                GL.Vertex(first);

                // Here the lower cap walks from -170 to 0 degrees, so z runs from -radius back to
                // +radius beneath; closing to first draws the last side.
                prev = new Vector3(0.0f, Mathf.Sin(0) * radius + dist, Mathf.Cos(0) * radius);
                first = prev;
                for (float i = 1; i <= 18; ++i)
                {
                    Vector3 next = new Vector3(0.0f, Mathf.Sin(segment * i) * radius + dist, Mathf.Cos(segment * i) * radius);
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                prev = new Vector3(0.0f, Mathf.Sin(segment * 18) * radius - dist, Mathf.Cos(segment * 18) * radius);
                GL.Vertex(prev);
                for (float i = -17; i <= 0; ++i)
                {
                    Vector3 next = new Vector3(0.0f, Mathf.Sin(segment * i) * radius - dist, Mathf.Cos(segment * i) * radius);
                    GL.Vertex(prev);
                    GL.Vertex(next);
                    prev = next;
                }
                GL.Vertex(prev);
                GL.Vertex(first);

                GL.End();
                break;

            // Z-Axis
            case 2:

                break;
        }

        GL.PopMatrix();
    }

}
