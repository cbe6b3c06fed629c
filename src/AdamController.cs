/*
 * Drives Adam, a character who in the level scene runs ahead of the player along the main bezier
 * path and in the main menu scene stands at a placed marker. Awake picks the mode from the active
 * scene's build index. In the level it registers a path follower that moves a little slower than
 * the player's base speed. FixedUpdate compares the two path distances every physics step and
 * calls Catch once the gap is small, which freezes Adam, the player and the camera.
 * KissCamTransitionIn, WhiteScreen, KissCamTransitionOut and StartConversation then chain through
 * fades and a delayed Invoke to spawn the end scene and start its conversation.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class AdamController : MonoBehaviour 
{
  public static AdamController Instance;

  /// <summary>
  /// Path distance at which Adam's follower is placed when the level starts.
  /// </summary>
  private const float SpawnDistance = 100f;
  /// <summary>
  /// Gap in path distance between player and Adam below which Adam counts as caught.
  /// </summary>
  private const float CatchDistance = 15f;
  //Fetching player speed gets weird with the stars and other hackish things
  private const float SpeedMultiplier = 0.94f;

  State state;

  Transform adamTransform;
  BezierController.Follower follower;
  Animator adamAnimator;
  CameraFollow cam;

  //Event objects
  GameObject endScene;

  //Cheap code to set adam to stop for a while
  bool waitingForInput;

  readonly Vector2 adamFollowerOffset = new Vector2(0, 0);

  void Awake()
  {
    Instance = this;

    adamTransform = transform;
    adamAnimator = GetComponent<Animator>();

    if(SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
    {
      state = State.Running;

      adamAnimator.SetBool("run", true);
      
      // With a base speed of 20 Adam moves at 18.8, so a player running at base speed closes 1.2
      // units of path per second.
      float newSpeed =  GameSettings.PLAYER_BASE_SPEED * SpeedMultiplier;
      follower = new BezierController.Follower(adamTransform, SpawnDistance, newSpeed, adamFollowerOffset); //This must be done or it will flash at the start on phones.
      MainBezierController.Instance.AddFollower(follower);
    }
    else if(SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu)
    {
      state = State.MainMenuIdle;
      adamAnimator.SetBool("run", false);
      GameObject position = GameObject.Find("AdamPosition");

      if(position != null)
      {
        adamTransform.parent = position.transform;
        adamTransform.position = adamTransform.parent.position;
        adamTransform.rotation = adamTransform.parent.rotation;
      }
      else
      {
        Debug.LogWarning("AdamPosition object wasn't found in scene.");
      }

    }

    // Cached so Catch can stop the camera from following.
    cam = Camera.main.GetComponent<CameraFollow>();
  }
  void Start()
  {
    if(SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
    {
      //Hack to hide button when resuming game
      HideUI();
    }
  }
  void HideUI()
  {
    InGameGUI.Instance.ShowMythionCounter(false);
    InGameGUI.Instance.HideSymbols();
    InGameGUI.Instance.HidePowerUpButton();
  }
  void FixedUpdate()
  {
    if(follower != null)
    {
      // No catch check until both the follower and the player have a positive path distance.
      if(follower.distance <= 0 || PlayerMovement.Instance.Distance <= 0)
        return;

      //Fetching from follower is not accurate enought especiall while transitioning.
      if(state == State.Running && Mathf.Abs(PlayerMovement.Instance.Distance - follower.distance) < CatchDistance)
      {
        // Catch sets the state to Caught, so this runs only once. For example, the player at 240
        // and Adam at 252 gives a gap of 12, which is under 15.
        Catch();
      }
    }
  }

  void Catch()
  {
    // Speeds are set to zero instead of disabling components, which halts Adam, the player and the
    // camera on the same step; the pause button is also turned off.
    adamAnimator.SetBool("stop", true);
    follower.SetSpeed(0);

    PlayerMovement.Instance.SetSpeedMultiplier(0);
    cam.SetFollowSpeedMultiplier(0);

    PlayerMovement.Instance.AllowMovement = false;
    InGameGUISwitcher.Instance.EnablePauseButton(false);
    state = State.Caught;
  }

  //Getting the quit timing right is important.
  void KissCamTransitionIn()
  {
    state = State.Conversation;
    // Fades to white over 0.8 seconds; WhiteScreen runs as the completion callback while the
    // screen is covered.
    EffectManager.Instance.FadeWhiteIn(0.8f, true, new System.Action<bool>(WhiteScreen));
    
    TrackEventDb.DisableTutorial();
  }
  void WhiteScreen(bool temp)
  {
    // Turned off before the end scene prefab is created so that only one AudioListener is active.
    Camera.main.GetComponent<AudioListener>().enabled = false;

    //ConversationEvent
    endScene = Instantiate(ResourceManager.Instance.GetResource<GameObject>("Prefabs/EndScenePrefab"));
    //IMPORTANT***There cannot be another AudioListener in the scene...

    EffectManager.LightSettings outdoorLights = new EffectManager.LightSettings(EffectManager.Instance.defaultOutdoorLightSettings.color, 1.4f);
    EffectManager.Instance.ChangeAmbientLight(outdoorLights, 0);

    // Stays white for 0.3 seconds before fading back. Invoke finds the method by name, so the
    // string must match KissCamTransitionOut.
    Invoke("KissCamTransitionOut", 0.3f);
  }
  public void KissCamTransitionOut()
  {
    EffectManager.Instance.FadeWhiteOut(0.8f, true, new System.Action<bool>(StartConversation));
  }
  void StartConversation(bool temp)
  {
    // Does nothing if the end scene was never created when the fade-out finishes.
    if(endScene != null)
      endScene.GetComponent<OutroConversation>().StartConversation();
  }

  void OnDisable()
  {
    // Only the level scene registered a follower in Awake, so only there is it removed.
    if(SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
    {
      TrackEventDb.DisableTutorial();
      MainBezierController.Instance.RemoveFollower(follower);
    }
  }

  enum State{Running, Caught, Conversation, Ended, MainMenuIdle};
}
