using System.Collections.Generic;
using ParticlePlayground;
using UnityEngine;

/// <summary>
/// Grants rewards to the player's saved progress and holds the reward displays: the mythion and
/// story fragment particle systems and the reward HUD's animator. A plain object made on first
/// use; InGameGUI updates it every frame.
/// </summary>
public class RewardSystem
{
    /// <summary>
    /// What a reward gives. Messages from the cloud name their rewards with these names.
    /// </summary>
    public enum RewardType
    {
        StoryFragment,
        Mythion,
        FlashFreeze,
        Ghostform,
        MythionMagnet,
        WingedLeap,
        StoryPiece
    }

    /// <summary>
    /// The largest particle burst shown for one reward.
    /// </summary>
    private const int MaxBurstParticles = 100;

    private static RewardSystem instance;

    /// <summary>
    /// Set when the run that ended completed a level challenge; the reward screen clears it once the
    /// challenge reward has been collected.
    /// </summary>
    public bool challengeCompleted;

    private PlaygroundParticlesC mythionParticles;
    private PlaygroundParticlesC storyFragmentParticles;

    /// <summary>
    /// Bursts of single rewards waiting for their particle count to be set.
    /// </summary>
    private readonly List<PlaygroundParticlesC> burstsToPlay = new List<PlaygroundParticlesC>();

    /// <summary>
    /// False while input is blocked (a guide or popup holds the screen); bursts wait meanwhile.
    /// </summary>
    private bool listening = true;

    /// <summary>
    /// The reward system, made on first use.
    /// </summary>
    public static RewardSystem GetInstance()
    {
        if (instance == null)
        {
            instance = new RewardSystem();
        }
        return instance;
    }

    /// <summary>
    /// The scene's "MythionParticles" system, looked up again after a scene load destroyed it.
    /// </summary>
    public PlaygroundParticlesC MythionParticles
    {
        get
        {
            if (mythionParticles == null)
            {
                mythionParticles = FindParticles("MythionParticles");
            }
            return mythionParticles;
        }
    }

    /// <summary>
    /// The scene's "StoryFragmentParticles" system, looked up again after a scene load destroyed it.
    /// </summary>
    public PlaygroundParticlesC StoryFragmentParticles
    {
        get
        {
            if (storyFragmentParticles == null)
            {
                storyFragmentParticles = FindParticles("StoryFragmentParticles");
            }
            return storyFragmentParticles;
        }
    }

    /// <summary>
    /// The animator of the reward HUD, which plays the end-of-level reward.
    /// </summary>
    public Animator RewardAnimator
    {
        get { return InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Reward).GetComponent<Animator>(); }
    }

    /// <summary>
    /// Grants the reward; the caller shows it. For a story piece the amount is the chapter.
    /// </summary>
    public void GiveReward(RewardType type, int amount)
    {
        switch (type)
        {
            case RewardType.StoryFragment:
                Soldevia.PlayerPrefs.AddStoryFragments(amount);
                break;
            case RewardType.Mythion:
                Soldevia.PlayerPrefs.AddMythions(amount);
                break;
            case RewardType.FlashFreeze:
                Soldevia.PlayerPrefs.AddItemCount(Item.Type.PowerUp, (int)Item.ID.FLASHFREEZE, amount);
                break;
            case RewardType.Ghostform:
                Soldevia.PlayerPrefs.AddItemCount(Item.Type.PowerUp, (int)Item.ID.GHOSTFORM, amount);
                break;
            case RewardType.MythionMagnet:
                Soldevia.PlayerPrefs.AddItemCount(Item.Type.PowerUp, (int)Item.ID.MYTHION_MAGNET, amount);
                break;
            case RewardType.WingedLeap:
                Soldevia.PlayerPrefs.AddItemCount(Item.Type.PowerUp, (int)Item.ID.WINGEDLEAP, amount);
                break;
            case RewardType.StoryPiece:
                // A piece already read stays read.
                if (Soldevia.PlayerPrefs.GetStoryPieceStatus(1, amount) == Soldevia.PlayerPrefs.StoryPieceStatus.Locked)
                {
                    Soldevia.PlayerPrefs.SetStoryPieceStatus(1, amount, Soldevia.PlayerPrefs.StoryPieceStatus.Unlocked);
                }
                break;
        }
    }

    /// <summary>
    /// Grants a reward given on its own (daily reward, video, message, purchase) and plays a burst
    /// of its currency's particles, one per unit up to MaxBurstParticles. While the currency
    /// counters are held back, the caller's own reward screen shows the gain instead.
    /// </summary>
    public void GiveSingleReward(RewardType type, int amount)
    {
        GiveReward(type, amount);

        if (!InGameGUI.realTimeCurrencyUpdate)
        {
            return;
        }

        PlaygroundParticlesC particles = null;
        if (type == RewardType.Mythion)
        {
            particles = MythionParticles;
        }
        else if (type == RewardType.StoryFragment)
        {
            particles = StoryFragmentParticles;
        }

        if (particles == null)
        {
            return;
        }

        PlaygroundParticlesC.SetParticleCount(particles, Mathf.Min(MaxBurstParticles, amount));
        if (!burstsToPlay.Contains(particles))
        {
            burstsToPlay.Add(particles);
        }
    }

    /// <summary>
    /// Shows the end-of-level reward screen; the run's currency is banked by the caller.
    /// </summary>
    public void GiveEndOfLevelRewards()
    {
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Reward, true);
    }

    /// <summary>
    /// Input is allowed again: waiting bursts play.
    /// </summary>
    public void EnableListeners()
    {
        listening = true;
    }

    /// <summary>
    /// Input is blocked: bursts wait until it is allowed.
    /// </summary>
    public void DisableListeners()
    {
        listening = false;
    }

    /// <summary>
    /// Plays each waiting burst once its particle count has been set. Called every frame.
    /// </summary>
    public void Update()
    {
        if (!listening)
        {
            return;
        }

        for (int i = burstsToPlay.Count - 1; i >= 0; i--)
        {
            PlaygroundParticlesC particles = burstsToPlay[i];
            // A system destroyed with its scene has nothing left to play.
            if (particles == null)
            {
                burstsToPlay.RemoveAt(i);
                continue;
            }
            if (particles.IsSettingParticleCount())
            {
                continue;
            }

            // Stopping first restarts a burst that is still running.
            particles.Emit(false);
            particles.Emit(true);
            burstsToPlay.RemoveAt(i);
        }
    }

    private static PlaygroundParticlesC FindParticles(string name)
    {
        GameObject particlesObject = GameObject.Find(name);
        return particlesObject != null ? particlesObject.GetComponent<PlaygroundParticlesC>() : null;
    }
}
