// The engine's part of the start: the events of the animation clips that the absent animator
// controllers held, read off the code. A trigger, bool or state that the code sets or plays on an
// animator starts the clip of that name; at the clip's end the engine sends its events to the
// animator's own object, where the behaviour below holds the handlers that nothing in the code
// calls. The lengths are plain guesses of a clip's time. Holds no game logic.
using UnityEngine;

public static class AnimationClips
{
    public static void Register()
    {
        // God.cs ("Called as an animation event"): the triggers that ChallengeEncounter and
        // CommunalEncounter set on godScript.animator, each ending in its God handler.
        Host.RegisterClip(typeof(God), "shoot", 0.5f, "OnShootAnimation");
        Host.RegisterClip(typeof(God), "speak", 1f, "OnSpeakAnimation");
        Host.RegisterClip(typeof(God), "drawCorrect", 1f, "OnDrawCorrectAnimation");
        Host.RegisterClip(typeof(God), "drawIncorrect", 1f, "OnDrawIncorrectAnimationEnd");
        Host.RegisterClip(typeof(God), "win", 1f, "OnFinishAnimationEnd");
        Host.RegisterClip(typeof(God), "lose", 1f, "OnFinishAnimationEnd");
        Host.RegisterClip(typeof(God), "exit", 1f, "OnExitAnimationEnd");
        // InariAnimFx.cs ("Interfaces between Inari animator and game"): the same triggers on Inari's animator.
        Host.RegisterClip(typeof(InariAnimFx), "speak", 1f, "BlowSmoke", "Speak");
        Host.RegisterClip(typeof(InariAnimFx), "drawCorrect", 1f, "DrawCorrect");
        Host.RegisterClip(typeof(InariAnimFx), "drawIncorrect", 1f, "DrawInorrect");
        Host.RegisterClip(typeof(InariAnimFx), "win", 1f, "Win");
        Host.RegisterClip(typeof(InariAnimFx), "exit", 1f, "BlowSmokeExit", "Exit");
        // RewareGuiFuncs.cs: the reward HUD's default reward (ToggleDefaultRewardAnimator) and, with
        // mythions collected, RewardMytheons (OnEnable), which counts them up; each ends the reward, and
        // the story fragment popup follows unless EndRewarding closed the HUD.
        Host.RegisterClip(typeof(RewareGuiFuncs), Host.EntryState, 2f, "StartRewarding", "EndRewarding", "ShowStoryFragmentReward");
        Host.RegisterClip(typeof(RewareGuiFuncs), "RewardMytheons", 2f, "StartRewarding", "Startmytheons", "Stopmytheons", "EndRewarding", "ShowStoryFragmentReward");
        // ChallengeElement.cs ("reached by name, as from animation events"): CompleteChallenge
        // (RewareGuiFuncs.EndRewarding) and ResetChallenge (UpdateChallengeAndGiveReward).
        Host.RegisterClip(typeof(ChallengeElement), "CompleteChallenge", 1f, "Complete", "CompleteText");
        Host.RegisterClip(typeof(ChallengeElement), "ResetChallenge", 1f, "NewChallenge");
        // UnlockLevelFuncs.cs: UnlockLevel on a level button's lock graphic (LevelIntroMenu.UnlockNextLevel).
        Host.RegisterClip(typeof(UnlockLevelFuncs), "UnlockLevel", 1f, "Unlock", "UnlockComplete");
        // AdamController.cs: Catch turns on "stop"; the end of the stop is the transition to the outro.
        Host.RegisterClip(typeof(AdamController), "stop", 1f, "KissCamTransitionIn");
        // IntroPieceFuncs.cs: the intro piece's "Landing" plays on the hero's jump
        // (TrackEventDb.HeroJumpCallback); once she has landed the altar shows the shield.
        Host.RegisterClip(typeof(IntroPieceFuncs), "play", 1.5f, "ShowShieldSymbolPopup");
    }
}
