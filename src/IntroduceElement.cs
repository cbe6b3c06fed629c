/*
 * Freezes a level run to show a one-time introduction card for an obstacle or event, then resumes
 * play. StartIntroduction looks up the tag's ElementData, hides the active HUDs, stops the player
 * and path followers and starts FocusToTarget, which moves the camera toward the target and then
 * sets ElementReached. Update reacts by showing the card and waiting for a tap. StopIntroduction
 * restores the saved HUDs, records the tag as introduced and starts ResetPosition, which rewinds
 * the camera and, one second later through Invoke, calls ResetPlayerSpeed to restore speeds and
 * clear IntroductionInProgress.
 */
using Soldevia;
using System;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;

public class IntroduceElement : MonoBehaviour
{
    /// <summary>
    /// Used in two roles: ObjectDestroyable compares it with the object-to-player distance to
    /// trigger an introduction, and FocusToTarget uses it as the camera follower's speed.
    /// </summary>
    [HideInInspector]
    public const float IntroductionDistance = 200;
    public static IntroduceElement Instance;

    /// <summary>
    /// True from the point StartIntroduction passes its checks until ResetPlayerSpeed finishes;
    /// ObjectDestroyable will not start another introduction while it is set.
    /// </summary>
    [HideInInspector]
    public bool IntroductionInProgress;

    /// <summary>
    /// Handshake from FocusToTarget to Update: it is set once the camera has settled, then consumed
    /// and cleared by the next Update in the level scene.
    /// </summary>
    [HideInInspector]
    public bool ElementReached;

    private CameraFollow cameraFollow;
    /// <summary>
    /// Holds the camera follower's path distance, not a time, saved before the camera moves so
    /// ResetPosition can return to it.
    /// </summary>
    private float cameraOriginalTime;
    private float playerOriginalSpeedMultiplier;

    /// <summary>
    /// The element currently being introduced; its data drives the camera, card text and animator
    /// trigger, and its tag is recorded when the card is dismissed.
    /// </summary>
    private Element elementToIntroduce;

    private struct Element
    {
        public Transform transform;
        public bool moveCamera;
        public ElementData data;
    }


    /// <summary>
    /// Awake fills slots 1 to 14 and never assigns slot 0, so that slot keeps default values (null
    /// strings, zero offset, FOV and distance) and serves as GetElementDataByTag's fallback.
    /// </summary>
    private ElementData[] elementDatas;

    private struct ElementData
    {
        public string tag;
        public string name;
        public string description;
        public string animatorTrigger;
        public Vector2 cameraOffset;
        public float introductionDistance;
        public float fov;

        /// <summary>
        /// Awake does not call this; it fills a local struct field by field, which C# accepts
        /// because every field is assigned before the struct is copied into the array.
        /// </summary>
        public ElementData(string tag, string name, string animatorTrigger, Vector2 cameraOffset, float fov, float introductionDistance, string description)
        {
            this.tag = tag;
            this.name = name;
            this.animatorTrigger = animatorTrigger;
            this.description = description;
            this.cameraOffset = cameraOffset;
            this.fov = fov;
            this.introductionDistance = introductionDistance;
        }
    }

    /// <summary>
    /// Snapshot of which HUDs were on when the introduction started, indexed by HUD enum value;
    /// StopIntroduction turns exactly those back on.
    /// </summary>
    private bool[] enabledGUIs;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            IntroductionInProgress = false;
            // Shared defaults for most entries; a few entries override them with their own offset,
            // FOV and distance.
            Vector3 cameraOffset = new Vector3(0, 16, 0);
            float cameraFOV = 40;
            float introductionDistance = 45;
            elementDatas = new ElementData[15]; 

            ElementData data;
            data.tag = "Tenglin";
            data.name = "Tenglin";
            data.animatorTrigger = "attack";
            data.cameraOffset = new Vector2(8.2f, 8f);
            data.fov = 90;
            data.introductionDistance = 35;
            data.description = "Jump over Tenglins, or dash through them with the Shield symbol!";
            elementDatas[1] = data;

            data.tag = "LanternGhost";
            data.name = "Lantern Ghosts";
            data.animatorTrigger = "attack";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "Stay on the ground to avoid Lantern Ghosts, or dash through them with the Shield symbol!";
            elementDatas[2] = data;

            data.tag = "BloodLeafTree";
            data.name = "Bloodleaf Tree";
            data.animatorTrigger = "attack";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "The Bloodleaf Trees shoot roots on the ground level.";
            elementDatas[3] = data;

            data.tag = "Komainu";
            data.name = "Komainu Statue";
            data.animatorTrigger = "attack";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "Avoid the fireballs they spit by jumping or changing lanes!";
            elementDatas[4] = data;

            data.tag = "Kappa";
            data.name = "Kappa";
            data.animatorTrigger = "attack";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "The Kappa lurk in the water. Don’t let them catch you!";
            elementDatas[5] = data;

            data.tag = "NightGlider";
            data.name = "Bazan";
            data.animatorTrigger = "attack";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "Avoid the Bazan's fireballs by jumping or changing lanes!";
            elementDatas[6] = data;

            data.tag = "WailingWaves";
            data.name = "Wailing Wave";
            data.animatorTrigger = "attack";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "You must dash through the Waves with the Shield symbol!";
            elementDatas[7] = data;

            data.tag = "Namazin";
            data.name = "Namazin";
            data.animatorTrigger = "attack";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "Don’t let the Namazins eat you!";
            elementDatas[8] = data;

            data.tag = "Smashable";
            data.name = "Barricade";
            // An empty trigger makes Update skip the animator call for this entry.
            data.animatorTrigger = "";
            data.cameraOffset = new Vector2(-10, 38f);
            data.fov = 80f;
            data.introductionDistance = 39f;
            data.description = "Use the Shield symbol to dash through barricades and small obstacles!";
            elementDatas[9] = data;

            data.tag = "TRIPLEJUMP";
            data.name = "Double Jump Pit";
            data.animatorTrigger = "";
            data.cameraOffset = new Vector2(-30, 40f);
            data.fov = 80f;
            // Evaluates to 33, since introductionDistance is 45 here.
            data.introductionDistance = introductionDistance - 12f;
            data.description = "Jump twice in a quick succession to get across!";
            elementDatas[10] = data;

            data.tag = "COMMUNAL";
            data.name = "Commune with the gods!";
            data.animatorTrigger = "";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "Converse with the divinity by drawing matching symbols.";
            elementDatas[11] = data;

            data.tag = "CHALLENGE";
            data.name = "Godly Challenge!";
            data.animatorTrigger = "";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "Survive by avoiding the divinity's attacks.";
            elementDatas[12] = data;

            data.tag = "BakuMelee";
            data.name = "Baku Pounder";
            data.animatorTrigger = "attack";
            data.cameraOffset = new Vector2(8.2f, 8f);
            data.fov = 90;
            data.introductionDistance = 35;
            data.description = "Jump over the Baku or use the Shield symbol to dash through!";
            elementDatas[13] = data;

            data.tag = "BakuFlying";
            data.name = "Baku Flyer";
            data.animatorTrigger = "attack";
            data.cameraOffset = cameraOffset;
            data.fov = cameraFOV;
            data.introductionDistance = introductionDistance;
            data.description = "Avoid them by staying on the ground or dash through them with the Shield symbol!";
            elementDatas[14] = data;
        }
    }

    void Update()
    {
        // Does nothing outside the level scene; the CameraFollow is looked up on the first Update
        // there and cached.
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
            return;
        if (cameraFollow == null)
            cameraFollow = Camera.main.GetComponent<CameraFollow>();
        // Runs once per introduction. Showing the card and registering the tap here, rather than
        // in StartIntroduction, means the dismissing tap is listened for only after the camera has
        // arrived.
        if (ElementReached)
        {
            InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Introduction, true);
            Gestures.Instance.tap.AddSingleTapListener(StopIntroduction);
            Animator animator = elementToIntroduce.transform.GetComponentInChildren<Animator>();
            // Skipped when the entry's trigger is empty or the element has no Animator among its
            // children.
            if (animator != null && elementToIntroduce.data.animatorTrigger != string.Empty)
                animator.SetTrigger(elementToIntroduce.data.animatorTrigger);
            ElementReached = false;
        }
    }

    public void Reset() 
    {
        // Clears introduction state and re-enables movement, but does not restore speeds, HUDs or
        // the camera the way the StopIntroduction path does.
        IntroductionInProgress = false;
        ElementReached = false;
        elementToIntroduce.transform = null;
        // The card's tap goes with the card, so a run that ends under it leaves no tap behind.
        Gestures.Instance.tap.RemoveSingleTapListener(StopIntroduction);
        if (PlayerController.Instance != null)
            PlayerMovement.Instance.AllowMovement = true;
    }


    /// <summary>
    /// Both overloads check the stored set of introduced tags; this form uses the object's own tag.
    /// </summary>
    public bool IsElementIntroduced(GameObject element) {
        return Soldevia.PlayerPrefs.IsElementIntroduced(element.tag);
    }

    public bool IsElementIntroduced(string tag) {
        return Soldevia.PlayerPrefs.IsElementIntroduced(tag);
    }

    public void StartIntroduction(Transform element, string tag = null, bool useCamera = true)
    {
        // Prevents introductions from running during the activation of an item, which would cause the player to be unable to move
        if (PlayerController.Instance.powerUps.PowerUpInActiveList(PowerUp.PowerUpType.Spiral))
            return;
        // A child named IntroductionTarget, when present, is what the camera looks at and what the
        // facing and range checks measure to; otherwise the element itself is used.
        Transform target = element.FindChild("IntroductionTarget");
        if (target == null)
            target = element;

        // Check if in front of player, but not immediately in front
        Vector3 diff = target.position - PlayerMovement.Instance.transform.position;
        // Both vectors are normalized, so the dot product is the cosine of the angle between the
        // player's facing and the target; 0.2 admits targets within roughly 78 degrees of straight
        // ahead.
        if (Vector3.Dot(PlayerMovement.Instance.transform.forward.normalized, diff.normalized) < 0.2f)
            return;
        // Targets closer than 40 units are skipped, so with ObjectDestroyable's 200-unit trigger
        // an introduction starts only while the element is roughly 40 to 200 units ahead. Rejected
        // calls change no state, so callers can retry every frame.
        if (diff.magnitude < 40)
            return;


        // From here on the run is frozen; StopIntroduction, ResetPosition and ResetPlayerSpeed
        // undo these changes in that order.
        EnvironmentState.UpdateEnvironment = false;
        IntroductionInProgress = true;
        InGameGUISwitcher.Instance.EnablePauseButton(false);

        // An explicit tag lets a caller introduce an element under a name other than its
        // GameObject tag.
        if (tag == null)
            tag = element.tag;
        elementToIntroduce.transform = element;
        elementToIntroduce.data = GetElementDataByTag(tag);
        elementToIntroduce.moveCamera = useCamera;

        // The copy is taken before the loop hides HUDs, so it records the state before the
        // introduction; the pause button is skipped because EnablePauseButton handles it above.
        enabledGUIs = new bool[InGameGUISwitcher.enabledHUDs.Length];
        Array.Copy(InGameGUISwitcher.enabledHUDs, enabledGUIs, InGameGUISwitcher.enabledHUDs.Length);
        for (int i = 0; i < enabledGUIs.Length; i++)
        {
            if (!enabledGUIs[i] || (InGameGUISwitcher.HUD)i == InGameGUISwitcher.HUD.PauseButton)
                continue;
            InGameGUISwitcher.Instance.ToggleHUD((InGameGUISwitcher.HUD)i, false);
        }

        InGameGUISwitcher.Instance.SetIntroductionText(elementToIntroduce.data.name, elementToIntroduce.data.description);
        ElementReached = false;

        // The current multiplier is saved so ResetPlayerSpeed can restore it; a zero multiplier
        // with AllowMovement false stops both running and input.
        playerOriginalSpeedMultiplier = PlayerMovement.Instance.GetSpeedMultiplier();
        PlayerMovement.Instance.SetSpeedMultiplier(0);
        PlayerMovement.Instance.AllowMovement = false;

        foreach (BezierController.Follower follower in MainBezierController.Instance.GetFollowers()) 
        {
            // BezierController bugs if two followers have the same transform.localPosition
            if (follower.transform.name.Equals("CameraPathFollower") || follower.transform.name.Equals("PathFollower"))                
                continue;
            follower.SetSpeed(0);
        }
        
        StartCoroutine(FocusToTarget(target));
    }

    /// <summary>
    /// Linear scan that returns the first entry with a matching tag; an unknown tag yields the
    /// unfilled slot 0.
    /// </summary>
    private ElementData GetElementDataByTag(string tag)
    {
        foreach (ElementData data in elementDatas)
        {
            if (data.tag == tag)
                return data;
        }
        return elementDatas[0];
    }

    /// <summary>
    /// Tap handler registered by Update; it unregisters itself first so that a second tap cannot
    /// run it again.
    /// </summary>
    public void StopIntroduction()
    {
        Gestures.Instance.tap.RemoveSingleTapListener(StopIntroduction);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Introduction, false);

        for (int i = 0; i < enabledGUIs.Length; i++)
        {
            if (!enabledGUIs[i])
                continue;
            InGameGUISwitcher.Instance.ToggleHUD((InGameGUISwitcher.HUD)i, true);
        }
        // Recording the tag is what makes ObjectDestroyable stop requesting this element's
        // introduction.
        Soldevia.PlayerPrefs.SetElementIntroduced(elementToIntroduce.data.tag);
        Animator animator = elementToIntroduce.transform.GetComponentInChildren<Animator>();
        // The reset trigger is set on any child Animator, even for entries whose start trigger is
        // empty.
        if (animator != null)
            animator.SetTrigger("reset");
        // IntroductionInProgress stays true through the camera rewind and the delayed speed
        // restore that follow.
        StartCoroutine("ResetPosition");
    }

    private IEnumerator FocusToTarget(Transform pos)
    {
        // ResetPosition restores these saved settings, so the save must come before every change
        // below.
        cameraFollow.SaveCameraSettings();

        cameraFollow.SetLookTarget(pos);
        cameraFollow.SetDefaultFollowSettings();
        cameraFollow.SetFollowOffset(elementToIntroduce.data.cameraOffset, false, false);
        cameraFollow.SetLookOffset(Vector3.zero);

        // When moveCamera is false, the camera holds its place and only its FOV changes.
        if (elementToIntroduce.moveCamera)
        {
            cameraOriginalTime = cameraFollow.follower.distance;
            // The follower advances at 200 until the camera is within the entry's
            // introductionDistance of the target, for example 45 units for most entries or 33 for
            // the double jump pit.
            cameraFollow.follower.SetSpeed(IntroductionDistance);
            cameraFollow.SetFollowSpeed(10);

            while (cameraFollow.GetDistanceToLookTarget() > elementToIntroduce.data.introductionDistance)
                yield return null;
        }
        else
        {
            cameraFollow.SetFollowSpeed(0);
        }
        cameraFollow.SetTargetFov(elementToIntroduce.data.fov);
        cameraFollow.follower.SetSpeed(0);

        // Half-second pause in scaled time before the card is shown.
        yield return new WaitForSeconds(0.5f);

        ElementReached = true;
    }

    private IEnumerator ResetPosition()
    {
        cameraFollow.RestoreSavedSettings();

        // Runs the follower backward at 100 units per second, adding to its distance by hand each
        // frame. For example, with a saved distance of 500 it rewinds until the distance is at
        // most 475, then snaps straight back to 500.
        if (elementToIntroduce.moveCamera)
        {
            cameraFollow.follower.SetSpeed(-100);
            while (cameraFollow.follower.distance > (cameraOriginalTime - 25))
            {
                cameraFollow.follower.distance += cameraFollow.follower.speed * Time.deltaTime;
                yield return Wait.EndOfFrame;
            }
            cameraFollow.follower.distance = cameraOriginalTime;
        }
        cameraFollow.follower.SetSpeed(0);
        // One-second delay before control returns; IntroductionInProgress remains set throughout.
        Invoke("ResetPlayerSpeed", 1);
    }

    /// <summary>
    /// Final step: undoes what StartIntroduction froze and clears IntroductionInProgress last,
    /// after which ObjectDestroyable may trigger another introduction.
    /// </summary>
    private void ResetPlayerSpeed()
    {
        cameraFollow.ResetSpeed();
        PlayerMovement.Instance.AllowMovement = true;
        PlayerMovement.Instance.SetSpeedMultiplier(playerOriginalSpeedMultiplier);

        foreach (BezierController.Follower follower in MainBezierController.Instance.GetFollowers())
        {
            // BezierController bugs if two followers have the same transform.localPosition
            if (follower.transform.name.Equals("CameraPathFollower") || follower.transform.name.Equals("PathFollower"))
                continue;
            follower.ResetPreviousSpeed();
        }
        InGameGUISwitcher.Instance.EnablePauseButton(true);
        EnvironmentState.UpdateEnvironment = true;
        IntroductionInProgress = false;
    }
}
