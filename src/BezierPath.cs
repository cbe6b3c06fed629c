using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The centre line of the track: a chain of cubic Bezier segments through the points that the track
/// pieces add, with lookups between a distance along the line and a position on it. Distances are
/// counted from the first point; the lookups start at the calculation start point, which moves
/// forward as pieces are left behind.
/// </summary>
public class BezierPath
{
    /// <summary>
    /// One anchor of the path. The segment from this point to the next one has the control points
    /// p1, p1 + h1, next.p1 + next.h2 and next.p1.
    /// </summary>
    public class PathPoint
    {
        /// <summary>
        /// The anchor position in world space.
        /// </summary>
        public Vector3 p1;
        /// <summary>
        /// The handle toward the next point, as an offset from p1.
        /// </summary>
        public Vector3 h1;
        /// <summary>
        /// The handle toward the previous point, as an offset from p1.
        /// </summary>
        public Vector3 h2;
        /// <summary>
        /// The length of the segment from this point to the next one; 0 while there is no next point.
        /// </summary>
        public float distance;

        // Arc length from p1 at each of the Samples + 1 evenly spaced curve parameters.
        internal float[] arcLengths;
    }

    // Each segment is measured as a polyline of this many pieces.
    private const int Samples = 16;

    /// <summary>
    /// The path of the running game, set when it is created.
    /// </summary>
    public static BezierPath Instance;

    /// <summary>
    /// The anchors in path order. The track pieces add theirs and then call ExpandBezier.
    /// </summary>
    public List<PathPoint> points = new List<PathPoint>();

    private int startIndex;
    private float startDistance;

    public BezierPath()
    {
        Instance = this;
    }

    /// <summary>
    /// Measures the segments of the last pointCount points, including the segment from the point
    /// before them when it now has a next point.
    /// </summary>
    public void ExpandBezier(int pointCount)
    {
        for (int i = Mathf.Max(points.Count - pointCount, 0); i < points.Count; i++)
        {
            PathPoint point = points[i];
            point.arcLengths = new float[Samples + 1];
            if (i == points.Count - 1)
            {
                point.distance = 0f;
                continue;
            }

            Vector3 previous = point.p1;
            float length = 0f;
            for (int k = 1; k <= Samples; k++)
            {
                Vector3 next = Evaluate(i, (float)k / Samples);
                length += Vector3.Distance(previous, next);
                point.arcLengths[k] = length;
                previous = next;
            }
            point.distance = length;
        }
    }

    /// <summary>
    /// Lookups start at the point with this index, which lies this far along the path. An index the
    /// path does not hold (the path was cleared) is ignored.
    /// </summary>
    public void SetCalculationStartPoint(int index, float distance)
    {
        if (index < points.Count)
        {
            startIndex = index;
            startDistance = distance;
        }
    }

    /// <summary>
    /// The point of the path at this distance; before the first point or past the last one, that end
    /// point.
    /// </summary>
    public Vector3 GetPositionByDistance(float distance)
    {
        if (points.Count == 0)
        {
            return Vector3.zero;
        }
        if (points.Count == 1)
        {
            return points[0].p1;
        }

        int segment;
        float t;
        Locate(distance, out segment, out t);
        return Evaluate(segment, t);
    }

    /// <summary>
    /// The unit direction of travel at this distance (the tangent of the curve).
    /// </summary>
    public Vector3 GetRotationAtDistance(float distance)
    {
        if (points.Count < 2)
        {
            return Vector3.forward;
        }

        int segment;
        float t;
        Locate(distance, out segment, out t);

        Vector3 direction = Derivative(segment, t);
        if (direction.sqrMagnitude > 1e-8f)
        {
            return direction.normalized;
        }
        // A handle of zero length flattens the derivative at the segment's ends; the curve still
        // heads toward its neighbouring samples there.
        direction = Evaluate(segment, Mathf.Min(t + 0.05f, 1f)) - Evaluate(segment, Mathf.Max(t - 0.05f, 0f));
        if (direction.sqrMagnitude > 1e-8f)
        {
            return direction.normalized;
        }
        // A segment of zero length takes the direction of the nearest segment that has one.
        for (int offset = 1; offset < points.Count; offset++)
        {
            direction = Chord(segment - offset);
            if (direction.sqrMagnitude <= 1e-8f)
            {
                direction = Chord(segment + offset);
            }
            if (direction.sqrMagnitude > 1e-8f)
            {
                return direction.normalized;
            }
        }
        return Vector3.forward;
    }

    /// <summary>
    /// The distance of the path point nearest to this position, searched from the calculation start
    /// point on.
    /// </summary>
    public float GetDistanceByPosition(Vector3 position)
    {
        if (points.Count < 2)
        {
            return startDistance;
        }

        int i;
        float along;
        StartSegment(out i, out along);

        float bestDistance = along;
        float bestSqr = float.MaxValue;
        for (; i < points.Count - 1; i++)
        {
            float[] arc = points[i].arcLengths;
            if (arc == null || points[i].distance <= 0f)
            {
                float sqr = (position - points[i].p1).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    bestDistance = along;
                }
                along += points[i].distance;
                continue;
            }

            Vector3 a = points[i].p1;
            for (int k = 0; k < Samples; k++)
            {
                Vector3 b = Evaluate(i, (float)(k + 1) / Samples);
                Vector3 ab = b - a;
                float lengthSqr = ab.sqrMagnitude;
                float fraction = lengthSqr > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, ab) / lengthSqr) : 0f;
                float sqr = (position - (a + ab * fraction)).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    bestDistance = along + arc[k] + fraction * (arc[k + 1] - arc[k]);
                }
                a = b;
            }
            along += points[i].distance;
        }
        return bestDistance;
    }

    /// <summary>
    /// Empties the path and moves the calculation start back to its beginning.
    /// </summary>
    internal void Clear()
    {
        points.Clear();
        startIndex = 0;
        startDistance = 0f;
    }

    // The calculation start as a segment index (at most the last segment) and its distance.
    private void StartSegment(out int segment, out float along)
    {
        segment = Mathf.Min(startIndex, points.Count - 1);
        along = startDistance;
        while (segment > points.Count - 2)
        {
            segment--;
            along -= points[segment].distance;
        }
    }

    // Finds the segment that holds this distance and the curve parameter of it there.
    private void Locate(float distance, out int segment, out float t)
    {
        float along;
        StartSegment(out segment, out along);
        while (segment < points.Count - 2 && distance >= along + points[segment].distance)
        {
            along += points[segment].distance;
            segment++;
        }
        while (segment > 0 && distance < along)
        {
            segment--;
            along -= points[segment].distance;
        }

        PathPoint point = points[segment];
        float local = Mathf.Clamp(distance - along, 0f, point.distance);
        t = 0f;
        if (point.arcLengths == null || point.distance <= 0f)
        {
            return;
        }
        for (int k = 0; k < Samples; k++)
        {
            if (local <= point.arcLengths[k + 1] || k == Samples - 1)
            {
                float piece = point.arcLengths[k + 1] - point.arcLengths[k];
                float fraction = piece > 0f ? Mathf.Clamp01((local - point.arcLengths[k]) / piece) : 0f;
                t = (k + fraction) / Samples;
                return;
            }
        }
    }

    // The straight line from the start to the end of a segment; zero for an index with no segment.
    private Vector3 Chord(int segment)
    {
        if (segment < 0 || segment > points.Count - 2)
        {
            return Vector3.zero;
        }
        return points[segment + 1].p1 - points[segment].p1;
    }

    private Vector3 Evaluate(int segment, float t)
    {
        Vector3 p0, c0, c1, p3;
        ControlPoints(segment, out p0, out c0, out c1, out p3);
        float u = 1f - t;
        return u * u * u * p0 + 3f * u * u * t * c0 + 3f * u * t * t * c1 + t * t * t * p3;
    }

    private Vector3 Derivative(int segment, float t)
    {
        Vector3 p0, c0, c1, p3;
        ControlPoints(segment, out p0, out c0, out c1, out p3);
        float u = 1f - t;
        return 3f * u * u * (c0 - p0) + 6f * u * t * (c1 - c0) + 3f * t * t * (p3 - c1);
    }

    private void ControlPoints(int segment, out Vector3 p0, out Vector3 c0, out Vector3 c1, out Vector3 p3)
    {
        PathPoint a = points[segment];
        PathPoint b = points[segment + 1];
        p0 = a.p1;
        c0 = a.p1 + a.h1;
        c1 = b.p1 + b.h2;
        p3 = b.p1;
    }
}
