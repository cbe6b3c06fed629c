using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soldevia
{
    /// <summary>
    /// Geometry and random helpers for the symbol recogniser and the track path, and the InRange
    /// extension on int and float.
    /// </summary>
    public static class MathFunc
    {
        private static System.Random unseeded = new System.Random();

        /// <summary>
        /// An int in [min, max): RandomInt(0, 2) is 0 or 1.
        /// </summary>
        public static int RandomInt(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// A double in [0, 1) from a generator seeded with seed; a negative seed uses the shared
        /// unseeded generator.
        /// </summary>
        public static double RandomDouble(int seed)
        {
            if (seed < 0)
            {
                return unseeded.NextDouble();
            }
            return new System.Random(seed).NextDouble();
        }

        /// <summary>
        /// A normally distributed value around the middle of [min, max], with a standard deviation
        /// of a sixth of the range, clamped to the range. The same seed gives the same value.
        /// </summary>
        public static float GaussianRandom(float min, float max, int seed)
        {
            System.Random random = new System.Random(seed);
            // Box-Muller transform of two uniform values.
            double u1 = 1.0 - random.NextDouble();
            double u2 = random.NextDouble();
            double normal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
            float value = (min + max) / 2f + (float)normal * (max - min) / 6f;
            return Mathf.Clamp(value, Mathf.Min(min, max), Mathf.Max(min, max));
        }

        /// <summary>
        /// Maps v linearly from [fromMin, fromMax] to [toMin, toMax]: 540 from [0, 1080] to [0, 64] is 32.
        /// </summary>
        public static float ScaleFromTo(float v, float fromMin, float fromMax, float toMin, float toMax)
        {
            return toMin + (v - fromMin) * (toMax - toMin) / (fromMax - fromMin);
        }

        /// <summary>
        /// True when value lies between min and max, ends included when inclusive.
        /// </summary>
        public static bool InRange(this float value, float min, float max, bool inclusive = true)
        {
            if (inclusive)
            {
                return value >= min && value <= max;
            }
            return value > min && value < max;
        }

        /// <summary>
        /// Int form of InRange: 2.InRange(2f, 2f) is true, InRange(2, 2, 3, false) is false.
        /// </summary>
        public static bool InRange(this int value, float min, float max, bool inclusive = true)
        {
            return ((float)value).InRange(min, max, inclusive);
        }

        /// <summary>
        /// True when p lies inside triangle abc or on its edges, whichever way the corners wind.
        /// </summary>
        public static bool PointInsideTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            float d1 = Side(p, a, b);
            float d2 = Side(p, b, c);
            float d3 = Side(p, c, a);
            bool negative = d1 < 0 || d2 < 0 || d3 < 0;
            bool positive = d1 > 0 || d2 > 0 || d3 > 0;
            return !(negative && positive);
        }

        private static float Side(Vector2 p, Vector2 a, Vector2 b)
        {
            return (p.x - b.x) * (a.y - b.y) - (a.x - b.x) * (p.y - b.y);
        }

        /// <summary>
        /// The point of segment lineStart-lineEnd nearest to point.
        /// </summary>
        public static Vector3 ProjectPointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
        {
            Vector3 line = lineEnd - lineStart;
            float length = line.magnitude;
            if (length < 0.000001f)
            {
                return lineStart;
            }
            Vector3 direction = line / length;
            float along = Mathf.Clamp(Vector3.Dot(point - lineStart, direction), 0f, length);
            return lineStart + direction * along;
        }

        /// <summary>
        /// The point of segment lineStart-lineEnd nearest to point, in the plane.
        /// </summary>
        public static Vector2 ProjectPointLine(Vector2 point, Vector2 lineStart, Vector2 lineEnd)
        {
            return ProjectPointLine((Vector3)point, (Vector3)lineStart, (Vector3)lineEnd);
        }

        /// <summary>
        /// Distance from point to the segment lineStart-lineEnd.
        /// </summary>
        public static float DistancePointLine(Vector2 point, Vector2 lineStart, Vector2 lineEnd)
        {
            return Vector2.Distance(ProjectPointLine(point, lineStart, lineEnd), point);
        }

        /// <summary>
        /// The angle in radians at center between the directions to left and right: π for three
        /// points on a straight line, 0 when both lie the same way; 0 when a point coincides with center.
        /// </summary>
        public static float AngleBetweenPoints(Vector2 left, Vector2 center, Vector2 right)
        {
            Vector2 a = left - center;
            Vector2 b = right - center;
            float lengths = a.magnitude * b.magnitude;
            if (lengths == 0f)
            {
                return 0f;
            }
            return Mathf.Acos(Mathf.Clamp(Vector2.Dot(a, b) / lengths, -1f, 1f));
        }

        /// <summary>
        /// Finds the path segment nearest to pos: nextIndex is its point further along the path,
        /// previousIndex = nextIndex - 1 the one before. A path of fewer than two points gives 0 and 0.
        /// </summary>
        public static void IsBetween(BezierPath.PathPoint[] path, Vector3 pos, out int nextIndex, out int previousIndex)
        {
            nextIndex = 0;
            previousIndex = 0;
            float nearest = float.MaxValue;
            for (int i = 1; i < path.Length; i++)
            {
                float distance = Vector3.Distance(ProjectPointLine(pos, path[i - 1].p1, path[i].p1), pos);
                if (distance < nearest)
                {
                    nearest = distance;
                    nextIndex = i;
                    previousIndex = i - 1;
                }
            }
        }

        /// <summary>
        /// The grid cells of the line from a to b, both ends included, one cell per step along the
        /// longer axis: (0,0) to (3,1) gives (0,0), (1,0), (2,1), (3,1).
        /// </summary>
        public static void FillPointsBetween(out List<Vector2> points, Vector2 a, Vector2 b)
        {
            points = new List<Vector2>();
            int x0 = Mathf.RoundToInt(a.x);
            int y0 = Mathf.RoundToInt(a.y);
            int x1 = Mathf.RoundToInt(b.x);
            int y1 = Mathf.RoundToInt(b.y);
            int steps = Mathf.Max(Mathf.Abs(x1 - x0), Mathf.Abs(y1 - y0));
            if (steps == 0)
            {
                points.Add(new Vector2(x0, y0));
                return;
            }
            for (int i = 0; i <= steps; i++)
            {
                float t = (float)i / steps;
                points.Add(new Vector2(Mathf.Round(x0 + (x1 - x0) * t), Mathf.Round(y0 + (y1 - y0) * t)));
            }
        }
    }
}
