/*
 * Drives the end of a level at a track piece placed at a given path distance. An Altar piece
 * stages the player's approach by distance: it removes input, then moves the camera onto the
 * altar, then stops the player. After 1.5 seconds of GameTime it unlocks the chosen symbol and
 * shows a popup, then waits for a tap before fading to white and completing the level. FadeToWhite
 * raises a HUD overlay as the player nears the piece and calls back once the overlay is fully
 * white. The static FlowInProgress reports that an altar sequence is under way.
 */
using UnityEngine;
using System.Collections;
using Soldevia;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class LevelEndPiece : MonoBehaviour
{
    /// <summary>
    /// The thresholds nest along path distance: at 10 units away, input is off and the lane is
    /// forced to 0; at 7 the camera switches to the altar; at 2.5 the player stops.
    /// </summary>
    private const float DisableInputDistance = 17;
    private const float ChangeCameraSettingsDistance = 8;
    private const float StopPlayerDistance = 3; // Stops player when close enough to altar

    [SerializeField]
    public LevelEndPiece.Type type;

    public enum Type
    {
        Portal,
        Altar
    }

    /// <summary>
    /// Static, so it reflects whichever piece last changed it; enabling or disabling any piece
    /// clears it.
    /// </summary>
    public static bool FlowInProgress { get; private set; }

    /// <summary>
    /// This piece's position along the path, compared with PlayerMovement.Distance; it is set from
    /// outside this class.
    /// </summary>
    [HideInInspector]
    public float distance;
    private float distanceToPlayer;

    private SymbolDetection.Power symbolToUnlock;
    private float altarReachTime;
    private bool symbolUnlocked;
    private bool cameraSettingsSet;

    private GameObject symbolPopup;

    private readonly Vector3 AltarCamFollowOffset = new Vector3(7, 2, -10);
    private readonly Vector3 AltarCamLookOffset = new Vector3(0, 0, 0);

    private void OnEnable()
    {
        // -1 marks the altar as not yet reached; Update treats any value at or below zero the same
        // way.
        altarReachTime = -1;
        FlowInProgress = false;
        symbolUnlocked = false;
        cameraSettingsSet = false;
    }

    private void OnDisable()
    {
        FlowInProgress = false;
    }

    void Update()
    {
        // The whole altar sequence, including the unlock timer check, waits while environment
        // updates are off.
        if (!EnvironmentState.UpdateEnvironment)
            return;

        if (type == Type.Altar)
        {
            if (altarReachTime <= 0)
            {
                UpdateDistanceToPlayer();
                if (distanceToPlayer < DisableInputDistance)
                {
                    PlayerMovement.Instance.AllowMovement = false;
                    PlayerController.Instance.SymbolPowers.DisableAll();
                    PlayerController.Instance.powerUps.DisableActivePowerUp();

                    PlayerMovement.Instance.currentRunningLane = 0;

                    if (distanceToPlayer < ChangeCameraSettingsDistance)
                    {
                        // The flag keeps the camera from being reset every frame;
                        // PlayerReachedAltar applies the settings once more.
                        if (!cameraSettingsSet)
                        {
                            SetAltarCameraSettings();
                        }
                        if (distanceToPlayer < StopPlayerDistance)
                        {
                            PlayerMovement.Instance.SetSpeedMultiplier(0);
                            PlayerReachedAltar();
                        }
                    }
                }
            }
            else if (GameTime.time - altarReachTime > 1.5f && !symbolUnlocked)
            {
                UnlockSymbol();
            }
        }
    }

    public void SetAltarSymbol(SymbolDetection.Power symbolToUnlock)
    {
        this.symbolToUnlock = symbolToUnlock;
        // LOLLIPOP shows the leaf child, TRIANGLE_DEFENCE shows the shield child, and any other
        // value hides both.
        transform.FindChild("LeafSymbol").gameObject.SetActive(symbolToUnlock == SymbolDetection.Power.LOLLIPOP);
        transform.FindChild("ShieldSymbol").gameObject.SetActive(symbolToUnlock == SymbolDetection.Power.TRIANGLE_DEFENCE);
    }

    public void FadeToWhite(System.Action callback)
    {
        StartCoroutine(FadeToWhiteRoutine(callback));
    }

    private IEnumerator FadeToWhiteRoutine(System.Action callback)
    {
        var fadeToWhite = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.FadeToWhite).GetComponent<Image>();
        fadeToWhite.gameObject.SetActive(true);
        Color color = fadeToWhite.color;
        color.a = 0;
        float lastAlpha = 0;
        // Inside 50 units the alpha follows 1 - d/50, giving 0.6 at 20 units; outside that range
        // it stays 0.
        while (color.a < 1)
        {
            // A stopped environment clears the overlay and exits without the callback; a missing
            // player also exits without it.
            if (EnvironmentState.Stopped)
            {
                color.a = 0;
                fadeToWhite.color = color;
                yield break;
            }
            if (!EnvironmentState.UpdateEnvironment)
            {
                yield return null;
                continue;
            }
            float newAlpha = 0;
            if (PlayerController.Instance == null)
                yield break;
            UpdateDistanceToPlayer();
            if (distanceToPlayer < 50)
            {
                newAlpha = Mathf.Min((1 - (distanceToPlayer / 50)), 1);
            }
            // Because the distance is absolute, it grows again once the player passes the piece;
            // the first drop in alpha jumps to fully white, which ends the loop.
            if (newAlpha < lastAlpha)
            {
                newAlpha = 1;
            }
            color.a = newAlpha;
            fadeToWhite.color = color;
            lastAlpha = newAlpha;
            yield return Wait.EndOfFrame;
        }
        callback();
        gameObject.SetActive(false);
    }

    private void UpdateDistanceToPlayer()
    {
        // An absolute difference along the path, so it reads the same before and after the player
        // passes.
        distanceToPlayer = Mathf.Abs(distance - PlayerMovement.Instance.Distance);
    }

    private void PlayerReachedAltar()
    {
        altarReachTime = GameTime.time;
        SetAltarCameraSettings();
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Alive, false);
        InGameGUI.Instance.HideDistanceMeter();
        FlowInProgress = true;
        InGameGUISwitcher.Instance.EnablePauseButton(false);
    }

    private void SetAltarCameraSettings()
    {
        CameraFollow cameraFollow = Camera.main.GetComponent<CameraFollow>();
        if (cameraFollow == null)
            return;

        cameraSettingsSet = true;
        cameraFollow.SetFollowSpeed(2);
        // Both the follow target and the look target are the LeafSymbol child, whichever symbol is
        // shown.
        cameraFollow.SetFollowTarget(transform.FindChild("LeafSymbol"));
        cameraFollow.SetFollowOffset(AltarCamFollowOffset, false, false);
        cameraFollow.SetLookTarget(transform.FindChild("LeafSymbol"));
        cameraFollow.SetLookOffset(AltarCamLookOffset);
    }

    private void UnlockSymbol()
    {
        symbolUnlocked = true;
        Soldevia.PlayerPrefs.UnlockSymbol(symbolToUnlock);
        // The unlock is saved before this check, so it is recorded even if a popup already exists.
        if (symbolPopup != null)
            return;
        symbolPopup = Instantiate(ResourceManager.Instance.GetResource<GameObject>("prefabs/PopUpCollectSymbol"));
        symbolPopup.transform.SetParent(InGameGUI.Instance.transform);
        symbolPopup.transform.localScale = Vector3.one;
        symbolPopup.transform.localPosition = Vector3.zero;
        symbolPopup.transform.Find("Symbols/LeafSymbol").gameObject.SetActive(symbolToUnlock == SymbolDetection.Power.LOLLIPOP);
        symbolPopup.transform.Find("Symbols/ShieldSymbol").gameObject.SetActive(symbolToUnlock == SymbolDetection.Power.TRIANGLE_DEFENCE);

        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.SymbolCollected);
        // Cleared only after the popup has read symbolToUnlock to pick its icon.
        SetAltarSymbol(SymbolDetection.Power.NONE);
        Gestures.Instance.tap.AddSingleTapListener(AcceptNewSymbol);
    }

    private void AcceptNewSymbol()
    {
        // Unregisters first so that one tap accepts the symbol only once.
        Gestures.Instance.tap.RemoveSingleTapListener(AcceptNewSymbol);
        if (symbolPopup == null)
            return;
        Destroy(symbolPopup);
        InGameGUI.Instance.ShowUnlockedSymbols();
        // Waits half a second after the unlocked symbols are shown before starting the fade.
        Invoke("EndLevel", 0.5f);
    }

    private void EndLevel()
    {
        // The level completes only once the white fade-in finishes, after which the piece
        // deactivates itself.
        EffectManager.Instance.FadeWhiteIn(.5f, true, delegate(bool temp)
        {
            EnvironmentState.Instance.LevelCompleted(true);
            gameObject.SetActive(false);
        });
    }
}
