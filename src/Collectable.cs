using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Track pickup that scales in after spawning, is pulled to the player by the magnet, and goes back
/// to its pool once collected.
/// </summary>
public class Collectable : MonoBehaviour
{
  public const int MythionBundleAmount = 20;
  [HideInInspector]
  protected Transform colTransform;
  [SerializeField]
  public Transform transformToRotate;
  [SerializeField]
  public Type type;
  [HideInInspector]
  public bool collected;
  public bool available, doubled;
  [HideInInspector]
  public bool magnetCollected;
  float magnetCollectSpeed;

  Vector3 targetPosition; //Not used

  //Tracking the closest collectables on the track the collectable is placed at
  //Only fetched when the collectable is spawned (ENABLED)
  TrackHandler track;

  //The distance along the bezier where the collectable spawns. This is matched to the track's closestDistance every time it is placed in a
  //new spawn window by the TrackLevelSpawner component
  public float spawnDistance;

	public static float SINGLE_SPAWN_INTERVAL = 10f;

  protected void Awake()
  {
    colTransform = transform;
  }
  protected void Start()
  {
    magnetCollected = false;
    magnetCollectSpeed = 8f;
    colTransform.localScale = Vector3.zero;
  }
  protected void Update()
  {
    if(!EnvironmentState.UpdateEnvironment)
      return;

    if(collected)
    {
      //Stop animation
      if(GetComponent<Animation>() != null)
        GetComponent<Animation>().Stop();
      
      // Power-ups are left active here so their own logic decides when they are reset.
      if(type != Type.PowerUp)
      {
        if(track != null && track.collectablesOnTrack != null)
        {
          track.collectablesOnTrack.Remove(this);
          track = null;
        }

        Reset(); 
      }
    }
    else
    {
      if(gameObject.activeInHierarchy)
      {
        //Fade in
        float d = 2*Time.deltaTime;
        // Grows at 2 units a second, so about 0.5 s to full size; the last frame can overshoot 1.
        if(colTransform.localScale.x < 1)
        {
          Vector3 newScale = colTransform.localScale;
          newScale.x += d;
          newScale.y += d;
          newScale.z += d;
          colTransform.localScale = newScale;
        }
      }

      if(magnetCollected)
      {
        // Pull speed builds by 36 per second, so the pickup keeps speeding up until it reaches the
        // player.
        magnetCollectSpeed += Time.deltaTime*36;
        colTransform.position = Vector3.Slerp(colTransform.position, PlayerController.Instance.playerTransform.position, Time.deltaTime*magnetCollectSpeed);
      }
    }
  }

  void OnTriggerEnter(Collider collider)
  {
    // Tokens are never pulled in by the magnet.
    if(type != Type.Token && collider.name.Equals("MythionMagnet"))
    {
      magnetCollected = true;
      return;
    }
  }

  void OnDestroy()
  {
    if(colTransform != null)
    {
      Destroy(colTransform.gameObject);
    }
  }

  //Use this method after the collectable has been placed in the world.
  //The track handler will then have its closestCollectables member updated.
  public void SetToTrack(TrackHandler track)
  {
    this.track = track;

    if(track != null && track.collectablesOnTrack != null)
    {
      track.collectablesOnTrack.Add(this);
    }
  }

  public void Reset()
  {
    if(colTransform == null)
    {
      colTransform = transform;
    }

    //Hides collectible
    colTransform.localScale = Vector3.zero;
    collected = false;
    available = true;
    magnetCollected = false;
    // Hidden at scale 0 and disabled; the animation is restarted so it runs when the pickup is
    // next shown.
    gameObject.SetActive(false);
    //Plays animation when made visiable
    if(GetComponent<Animation>() != null)
      GetComponent<Animation>().Play();
  }
  
  public enum Type{Mythion, StoryFragment, PowerUp, MythionBundle, SpiralMythion, SpiralMythionBundle, Token};
}
