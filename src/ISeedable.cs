using UnityEngine;

/// <summary>
/// Interface to enable multiple types of classes to be SetSeed. Just a showcase.
/// </summary>
public interface ISeedable  {

    /// <summary>
    /// The signature accepts any int, including zero and negative seeds.
    /// </summary>
    void SetSeed(int seed);
}
