using System.Collections.Generic;
using UnityEngine;
using BezierController;

/// <summary>
/// Owns the track's BezierPath and moves every registered Follower along it each frame on the game
/// clock, so followers stand still while the environment is stalled. It lives on a scene object
/// and survives scene loads, as the player's follower does.
/// </summary>
public class MainBezierController : MonoBehaviour
{
    /// <summary>
    /// The controller that survives scene loads, set in Awake.
    /// </summary>
    public static MainBezierController Instance;

    /// <summary>
    /// The path the followers move along; the track pieces add their points to it.
    /// </summary>
    public BezierPath path;

    private List<Follower> followers = new List<Follower>();

    void Awake()
    {
        // Only the first instance survives scene loads; later copies destroy themselves.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            path = new BezierPath();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        // Without a segment there is nothing to move along, so distances wait for the first piece.
        if (Instance != this || path.points.Count < 2)
        {
            return;
        }

        // An introduction stalls the environment but flies the camera's follower to the element
        // (IntroduceElement stops every other follower itself), so then followers run on Time.
        float step = IntroduceElement.Instance != null && IntroduceElement.Instance.IntroductionInProgress ? Time.deltaTime : GameTime.deltaTime;
        for (int i = 0; i < followers.Count; i++)
        {
            followers[i].distance += followers[i].speed * step;
            Place(followers[i]);
        }
    }

    void OnLevelWasLoaded(int scene)
    {
        // Leaving the level drops its track: the next level builds its path from distance 0, and
        // the followers that stay (the player's) start over from where they were created.
        if (Instance != this || scene == GameSettings.Scenes.Level)
        {
            return;
        }

        path.Clear();
        foreach (Follower follower in followers)
        {
            follower.distance = follower.startDistance;
        }
    }

    /// <summary>
    /// Registers the follower and puts its transform on the path at once.
    /// </summary>
    public void AddFollower(Follower follower)
    {
        followers.Add(follower);
        if (path.points.Count >= 2)
        {
            Place(follower);
        }
    }

    /// <summary>
    /// Stops moving the follower.
    /// </summary>
    public void RemoveFollower(Follower follower)
    {
        followers.Remove(follower);
    }

    /// <summary>
    /// The registered followers.
    /// </summary>
    public IEnumerable<Follower> GetFollowers()
    {
        return followers;
    }

    // Puts the transform at its distance, shifted by its offset across and above the path, facing
    // along the path (or back along it).
    private void Place(Follower follower)
    {
        if (follower.transform == null)
        {
            return;
        }

        Vector3 forward = path.GetRotationAtDistance(follower.distance);
        Quaternion rotation = Quaternion.LookRotation(forward);
        follower.transform.position = path.GetPositionByDistance(follower.distance) + rotation * (Vector3)follower.positionOffset;
        follower.transform.rotation = follower.invertRotation ? Quaternion.LookRotation(-forward) : rotation;
    }
}
