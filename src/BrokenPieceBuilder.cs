/*
 * Controls a track piece whose meshes use a blend shape to look broken: weight 100 shows them
 * broken and 0 shows them whole. In the level scene the meshes are set broken whenever the piece
 * is enabled. After Break, FixedUpdate rebuilds the piece as the player nears the track's start,
 * playing the build animation from afar or snapping it whole when close. The meshes are the
 * parent's child "Mesh", or else "Mesh1" and "Mesh2", and are looked up on first use.
 */
using UnityEngine;

public class BrokenPieceBuilder : MonoBehaviour
{
  /// <summary>
  /// How far before the track start the player must be for the front mesh to start its build
  /// animation.
  /// </summary>
  const float BuildDistanceFar = 150;
  /// <summary>
  /// Closer than this the front mesh snaps whole instead, and the back mesh begins to rebuild.
  /// </summary>
  const float BuildDistanceNear = 50;

  struct BuildPiece
  {
    public Animation buildAnimation;
    public SkinnedMeshRenderer meshRenderer;
    public bool broken;
  }
  bool broken;

  BuildPiece[] buildPieces;
  TrackHandler track;

  void Awake()
  {
    broken = false;

    track = GetComponent<TrackHandler>();

    // Without a TrackHandler there is no start distance to measure against, so the component
    // removes itself.
    if(track == null)
      Destroy(this);
  }
  void OnEnable()
  {
    if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
    {
      BreakPieceInstantly();
    }
  }
  void FixedUpdate()
  {
    if(broken)
    {
      float currentPlayerDist = PlayerMovement.Instance.Distance;
      // Positive while the player is still before the track start. For example, start 400 and
      // player 300 gives 100, which is under 150, so the front mesh animates.
      float distToClosestPlayer = (track.startDistance - currentPlayerDist);
      if(buildPieces == null)
        InitBrokenPiece();
        
      //Front
      if(buildPieces[0].broken && distToClosestPlayer < BuildDistanceFar)
      {
        //if start / end of track is closing in, have it instant
        if(distToClosestPlayer < BuildDistanceNear)
        {
          FixPieceInstantly(0);
        }
        else
        {
          BuildAnimation(0);
        }

        // A single-mesh piece is finished once its front is handled; a two-mesh piece waits for
        // the back.
        if(buildPieces.Length == 1)
          broken = false;
      }
      //Back
      if(buildPieces.Length == 2 && (track.startDistance - currentPlayerDist) < BuildDistanceNear)
      {
        // The back mesh animates under 50 and snaps whole under about 16.7 (50 / 3). For example,
        // a gap of 40 animates and a gap of 10 snaps.
        if(distToClosestPlayer < BuildDistanceNear / 3)
        {
          FixPieceInstantly(1);
        }
        else
        {
          BuildAnimation(1);
        }
        broken = false;
      }
    }
  }
  
  public void Break()
  {
    broken = true;
    // Reads the meshes again so the list matches the current children before weights are set.
    InitBrokenPiece();
    BreakPieceInstantly();
  }
  public void Fix()
  {
    broken = false;
    FixPieceInstantly();
  }

  void BreakPieceInstantly(int piece = -1)
  {
    // A piece index of -1 means every mesh.
    SetBrokenValue(piece, 100);
  }
  void FixPieceInstantly(int piece = -1)
  {
    SetBrokenValue(piece, 0);
  }

  void BuildAnimation(int piece = -1)
  {
    Animation[] anim;
    if(piece >= 0)
    {
      anim = new Animation[]{buildPieces[piece].buildAnimation};
      // Cleared at once so the front check does not start the animation again on the next step.
      buildPieces[piece].broken = false;
    }
    else
    {
      anim = new Animation[buildPieces.Length];
      for(int i = 0; i < buildPieces.Length; i++)
      {
        anim[i] = buildPieces[i].buildAnimation;
        buildPieces[i].broken = false;
      }
    }

    foreach(Animation animation in anim)
    {
      // Meshes without an Animation component are skipped.
      if(animation != null)
        animation.Play();
    }
  }
  void InitBrokenPiece()
  {
    // Looks at siblings through the parent, so this component has to sit on a child of the track
    // piece.
    Transform mesh = transform.parent.Find("Mesh");

    Transform[] meshes;

    //Mesh
    if(mesh != null)
    {
      meshes = new Transform[]{mesh};
    }

    //mesh1 and mesh2
    else
    {
      //Meshes
      Transform mesh1 = transform.parent.Find("Mesh1");
      Transform mesh2 = transform.parent.Find("Mesh2");

      meshes = new Transform[]{mesh1, mesh2};
    }

    buildPieces = new BuildPiece[meshes.Length];
    BuildPiece piece;
    for(int i = 0; i < meshes.Length; i++)
    {
      piece = new BuildPiece();
      piece.meshRenderer = meshes[i].GetComponent<SkinnedMeshRenderer>();
      piece.buildAnimation = meshes[i].GetComponent<Animation>();
      // A mesh counts as broken only when its first blend shape weight is exactly 100.
      piece.broken = piece.meshRenderer.GetBlendShapeWeight(0) == 100;
      buildPieces[i] = piece;
    }
  }
  void SetBrokenValue(int piece, float value)
  {
    if(buildPieces == null)
    {
      InitBrokenPiece();
    }

    if(piece == -1)
    {
      for(int i = 0; i < buildPieces.Length; i++)
      {
        buildPieces[i].meshRenderer.SetBlendShapeWeight(0, value);

        // Only the two end values change the flag; a weight in between leaves it as it was.
        if(value == (float)100)
          buildPieces[i].broken = true;
        else if(value == 0)
          buildPieces[i].broken = false;
      }
    }
    else
    {
      buildPieces[piece].meshRenderer.SetBlendShapeWeight(0, value);

      if(value == (float)100)
        buildPieces[piece].broken = true;
      else if(value == 0)
        buildPieces[piece].broken = false;
    }
  }
}
