/*
 * Describes a hazard: its tag, the player live state and death reason it causes, and an optional
 * sound clip.
 */
using UnityEngine;

public class Danger
{
  static LayerMask obstacleMask;

  public Danger(string tag, PlayerController.LiveState liveState, DeathBlurbs.DeathBy deathReason)
  {
    this.liveState = liveState;
    this.tag = tag;
    this.deathReason = deathReason;
  }
  /// <summary>
  /// Chains to the three-argument constructor, then stores the clip.
  /// </summary>
  public Danger(string tag, PlayerController.LiveState liveState, DeathBlurbs.DeathBy deathReason, Soldevia.AudioClipSettings audioClip) : this(tag, liveState, deathReason)
  {
    this.audioClip = audioClip;
  }

  public string tag
  {
    get;
    set;
  }

  public static LayerMask ObstacleMask
  {
    get
    {
      // Worked out on first read and cached, with zero meaning not yet set. The mask has only the
      // Obstacles layer bit, so layer 9 would give 512.
      if(obstacleMask == 0)
        obstacleMask = 1 << LayerMask.NameToLayer("Obstacles");

      return obstacleMask;
    }
  }

  public PlayerController.LiveState liveState
  {
    get;
    set;
  }

  public DeathBlurbs.DeathBy deathReason
  {
    get;
    set;
  }

  public Soldevia.AudioClipSettings audioClip
  {
    get;
    set;
  }
}
