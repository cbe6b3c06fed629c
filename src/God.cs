/*
 * Moves a god model relative to the player and passes its animation events on to its Encounter.
 * SetOffsets sets the hover distance, pushes the parent forward by that distance and shifts the
 * model by a spawn offset. UpdatePosition, when called repeatedly, keeps the parent near that
 * distance from the player on the floor plane and eases the model toward the target offset. When
 * the model comes within 5 units of that offset, an introduction may start. The animation event
 * handlers act according to whether EncounterScript is a ChallengeEncounter or a
 * CommunalEncounter, so EncounterScript must be set before the events fire.
 */
using System;
using UnityEngine;

public class God : MonoBehaviour
{

    [HideInInspector]
    public EnemyBarrack.GodTypes godType;

    [SerializeField]
    public Animator animator;

    public Encounter EncounterScript { get; set; }

    private Vector3 targetOffset;

    /// <summary>
    /// Is the God front or back facing.
    /// </summary>
    public bool Front { get; set; }

    /// <summary>
    /// Current hover distance.
    /// </summary>
    public float HoverDistance { get;  private set; }

    /// <summary>
    /// Hover distance that God strafes back to.
    /// </summary>
    public float MaxHoverDistance { get;  private set; }


    public bool ReachedIntroTargetLocation { get; private set; }

    private Action positionReachedCallback;

    private const float OffsetChangeSpeed = 1.9f;

    void OnTriggerEnter(Collider collider)
    {
        // EncounterScript must already be assigned, or a player contact here throws.
        if (collider.CompareTag("Player"))
        {
            EncounterScript.CollidedWithPlayer();
        }
    }

    void OnEnable()
    {
        // Resetting this on each enable lets the introduction check in UpdatePosition run once
        // more per activation.
        ReachedIntroTargetLocation = false;
        ToggleAllAnimators(true);
    }

    public void SetOffsets(Vector3 spawnOffset, Vector3 targetOffset, float hoverDistance)
    {
        // Both distances start equal, and only this method writes them.
        HoverDistance = MaxHoverDistance = hoverDistance;
        this.targetOffset = targetOffset;

        // Translate adds to the current position in local space, so calling SetOffsets twice
        // without resetting the transforms moves the god further each time.
        transform.parent.Translate(new Vector3(0, 0, HoverDistance));
        transform.Translate(spawnOffset);

    }

    public void RotateTowardsPlayer()
    {
        transform.parent.rotation = RotationToPlayer();
    }

    /// <summary>
    /// Distance to player in 2D space.
    /// </summary>
    /// <returns>Distance</returns>
    public float DistanceToPlayer()
    {
        // Both points have y set to 0, so height differences are ignored.
        return Vector3.Distance(GetFloorPosition(), GetPlayerFloorPosition());
    }

    private Quaternion RotationToPlayer()
    {
        return Quaternion.LookRotation(GetPlayerFloorPosition() - GetFloorPosition());
    }

    public Vector3 GetFloorPosition()
    {
        return new Vector3(transform.parent.position.x, 0, transform.parent.position.z);
    }

    private Vector3 GetPlayerFloorPosition()
    {
        return new Vector3(PlayerController.Instance.playerTransform.position.x, 0, PlayerController.Instance.playerTransform.position.z);
    }

    /// <summary>
    /// Only moves the parent along its own z axis and never rotates it. Call RotateTowardsPlayer
    /// first if that axis should point at the player.
    /// </summary>
    public void UpdatePosition()
    {
        //Strafe distance.
        float change = HoverDistance - DistanceToPlayer();

        //Inverse translation if front is false.
        if (!Front)
        {
            // With HoverDistance 40 and a player 30 away, change is 10. A front-facing god moves
            // +10 along z, and a back-facing god moves -10.
            change = -change;
        }
            //Min distance.
        else if (change < 0)
        {
            // With the player 50 away, change is -10. A front-facing god clamps this to 0 and does
            // not close the gap, while a back-facing god gets +10 with no clamp.
            change = 0;
        }

        transform.parent.Translate(new Vector3(0, 0, change));

        // This lerp eases toward targetOffset by a share of the remaining gap each frame and never
        // lands on it exactly, which is why 558 uses a distance threshold of 5 instead of
        // equality.
        transform.localPosition = Vector3.Lerp(transform.localPosition, targetOffset, Time.deltaTime * OffsetChangeSpeed);

        if (!ReachedIntroTargetLocation && Vector3.Distance(transform.localPosition, targetOffset) < 5)
        {
            ReachedIntroTargetLocation = true;
            // The introduction key is the current track's piece type as text, not this god's type.
            string introductionString = EncounterScript.CurrentTrack.trackPieceType.ToString();
            if (!Soldevia.PlayerPrefs.IsElementIntroduced(introductionString) && !IntroduceElement.Instance.IntroductionInProgress)
            {
                IntroduceElement.Instance.StartIntroduction(transform, introductionString, false);
                if (EncounterScript is CommunalEncounter)
                    ((CommunalEncounter)EncounterScript).showSymbolGuides = true;
            }
        }
    }

    public void ToggleAllAnimators(bool enable)
    {
        // Returns without touching the animators when the object is inactive in the hierarchy.
        if (gameObject.activeInHierarchy == false)
            return;

        foreach (var animator in GetComponentsInChildren<Animator>())
        {
            animator.enabled = enable;
        }
    }

    /// <summary>
    /// Private, but Unity animation events call methods by name, so this can still be reached from
    /// a clip.
    /// </summary>
    private void OnShootAnimation()
    {
        if (EncounterScript is ChallengeEncounter)
        {
            ((ChallengeEncounter)EncounterScript).Shoot();
        }
    }

    public void OnSpeakAnimation()
    {
        if (EncounterScript is CommunalEncounter)
        {
            ((CommunalEncounter)EncounterScript).ShowSymbol();
        }
    }

    public void OnFinishAnimationEnd()
    {
        if (EncounterScript is CommunalEncounter)
        {
            // For communal encounters the finish animation only resets the camera; ending the
            // encounter is left to the exit animation.
            Camera.main.GetComponent<CameraFollow>().ResetCameraSettings();
        }
        else if (EncounterScript is ChallengeEncounter)
        {
            EncounterScript.End();
        }
    }

    public void OnExitAnimationEnd()
    {
        EncounterScript.End();
    }

    public void OnDrawCorrectAnimation()
    {
        InGameGUI.Instance.UpdateRunMythionText();
    }

    public void OnDrawIncorrectAnimationEnd()
    {
        if(godType == EnemyBarrack.GodTypes.BakuGod && EncounterScript is CommunalEncounter)
        {
        }
    }
}
