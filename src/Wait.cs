/// <summary>
/// A C# static class to cache instances of commonly used yield instructions to avoid the GC allocations.
/// </summary>


using UnityEngine;

/// <summary>
/// Holds shared yield instructions that are created once and reused, instead of allocating new ones
/// on every yield.
/// </summary>
public static class Wait
{
    private static WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
    private static WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

    public static WaitForEndOfFrame EndOfFrame { get { return waitForEndOfFrame; } }
    public static WaitForFixedUpdate FixedUpdate { get { return waitForFixedUpdate; } }
}
