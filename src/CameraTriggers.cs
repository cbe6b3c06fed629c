/*
 * Maps a track type to a camera preset of follow offset, look offset and follow speed; for demigod
 * tracks the preset is chosen by theme instead. The preset is pushed into CameraFollow. Follow
 * offsets are applied relative to CameraFollow.DefaultFollowOffset with the player offset enabled.
 * Unmapped types fall back to zero offsets at speed 3, and encounter tracks leave the camera as it
 * is.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraTriggers
{
    private struct CameraTrigger
    {
        public Vector3 followOffset, lookOffset;

        public float followSpeed;

        /// <summary>
        /// Chains to the two-offset constructor, then overrides its default speed of 3.
        /// </summary>
        public CameraTrigger(Vector3 followOffset, Vector3 lookOffset, float followSpeed) : this(followOffset, lookOffset)
        {
            this.followSpeed = followSpeed;
        }

        public CameraTrigger(Vector3 followOffset, Vector3 lookOffset)
        {
            this.followOffset = followOffset;
            this.lookOffset = lookOffset;

            // Matches the value of CameraFollow.DefaultFollowSpeed.
            followSpeed = 3;
        }

        public CameraTrigger(float followSpeed)
        {
            followOffset = Vector3.zero;
            lookOffset = Vector3.zero;

            this.followSpeed = followSpeed;
        }
    }

    private CameraFollow cameraFollow;

    Dictionary<LevelDecoder.TrackType, CameraTrigger> commonTriggers;
    Dictionary<Theme.ThemeType, CameraTrigger> demigodTriggers;
    CameraTrigger defaultTrigger;
    
    public CameraTriggers(CameraFollow cameraFollow)
    {
        this.cameraFollow = cameraFollow;

        defaultTrigger = new CameraTrigger(3);
        
        commonTriggers = new Dictionary<LevelDecoder.TrackType, CameraTrigger>();
        demigodTriggers = new Dictionary<Theme.ThemeType, CameraTrigger>();

        // Example: TRIPLEJUMP gives a final follow offset of (0,24,-40), because
        // ApplyCameraSettings adds it to the default.
        commonTriggers[LevelDecoder.TrackType.TRIPLEJUMP] = new CameraTrigger(new Vector3(0, 10, 0), new Vector3(0, -1, 0));
        commonTriggers[LevelDecoder.TrackType.HILLDOWN] = new CameraTrigger(new Vector3(0, 8, 0), new Vector3(0, -1, 0));
        commonTriggers[LevelDecoder.TrackType.TURNLEFT] = new CameraTrigger(Vector3.zero, new Vector3(0, 0, -2));
        // The struct is copied, so TURNRIGHT gets the same values as TURNLEFT.
        commonTriggers[LevelDecoder.TrackType.TURNRIGHT] = commonTriggers[LevelDecoder.TrackType.TURNLEFT];

        demigodTriggers[Theme.ThemeType.JapanGarden] = new CameraTrigger(new Vector3(0, 2, -15), Vector3.zero);        
    }

    public void CheckTrigger(Theme.ThemeType themeType, LevelDecoder.TrackType trackType)
    {
        if (trackType == LevelDecoder.TrackType.DEMIGOD)
        {
            if (demigodTriggers.ContainsKey(themeType))
                ApplyCameraSettings(demigodTriggers[themeType]);
            else
                ResetCamera();
        }
        else if (!TrackHandler.IsEncounter(trackType))
        {
            if(commonTriggers.ContainsKey(trackType))
                ApplyCameraSettings(commonTriggers[trackType]);
            else
                ResetCamera();
        }
    }

    private void ApplyCameraSettings(CameraTrigger trigger)
    { 
        // While CameraFollow is locked, both offset calls are ignored but the follow speed still
        // changes.
        cameraFollow.SetFollowOffset(trigger.followOffset, true, true);
        cameraFollow.SetLookOffset(trigger.lookOffset);
        cameraFollow.SetFollowSpeed(trigger.followSpeed);
    }

    private void ResetCamera()
    {
        ApplyCameraSettings(defaultTrigger);
    }
}
