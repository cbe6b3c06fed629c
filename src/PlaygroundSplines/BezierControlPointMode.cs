/*
 * Declares two enums, BezierControlPointMode with three values and SplineMode with two, and holds
 * no logic.
 */
using System;
using UnityEngine;
using Parse;

using Object = UnityEngine.Object;

namespace PlaygroundSplines
{
    public enum BezierControlPointMode
    {
        Aligned,
        Mirrored,
        Free
    }

    public enum SplineMode
    {
        Vector3,
        Transform
    }
}
