/*
 * Drives whole runs through the game's host to check events inside a run: a god encounter and its
 * volleys, a charm spent by a double tap, death with its continue offer paid, refused or
 * unaffordable, retry, pause and quitting, and a double tap with no charge left. Each test begins
 * with Relaunch and returns at once when it reports true, sets the player's prefs, then calls
 * StartLevel. RunInto and RunCountingVolleys run frames until a condition and fail the test when
 * their frame limit runs out. The volleys list is shared by every RunCountingVolleys call within
 * one test, so its counts build up across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using LevelDecoder;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>A god encounter, a charm, and death with what follows it.</summary>
public class RunEventTests : GameTest
{
    /// <summary>The tests' own Resources folder, merged with the game's as a project merges its Resources folders.</summary>
    static string TestResources([CallerFilePath] string file = "") { return Path.Combine(Path.GetDirectoryName(file), "TestResources"); }

    /// <summary>A returning player who has seen the god challenge before, from the start to a running level, with the calls a tap on the endless gate makes (MainMenu.PlayInfinity), then the items menu's play.</summary>
    void StartLevel(string name)
    {
        // Appends the tests' folder after a path separator, so a name such as
        // "Levels/Custom/Barricade" is looked up there as well as in the game's own Resources.
        Resources.Folder += Path.PathSeparator + TestResources();
        ReturningPlayer();
        // Marks the CHALLENGE element as introduced, so the run treats the god challenge as one
        // she has already seen.
        Soldevia.PlayerPrefs.SetElementIntroduced("CHALLENGE");
        StartGame();
        Soldevia.Cloud.Instance.ClearLevelData();
        Soldevia.Cloud.Instance.levelName = name;
        Difficulty.Instance.Reset();
        Core.Clear();
        // A false result fails the test here, before any frame of the level runs.
        Assert.True(Core.ParseLevelData("Levels/" + name));
        // Chapter 0 and level 0 are what the endless gate's play sets before the items menu loads
        // the level.
        PlayerRunStats.chapter = 0;
        PlayerRunStats.level = 0;
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("Level");
        Host.RunFrames(10);
    }

    /// <summary>The number of projectiles each shot of a god launched.</summary>
    readonly List<int> volleys = new List<int>();

    /// <summary>Runs frames, counting the projectiles each shot of the gods launches (a shot is its animation's event).</summary>
    bool RunCountingVolleys(Func<bool> until, int maxFrames)
    {
        // Holds projectiles already counted that are still active, so one that stays active over
        // many frames is counted once.
        HashSet<Transform> flying = new HashSet<Transform>();
        return Host.RunUntil(() =>
        {
            // Checked on every frame for each God in the scene.
            foreach (God god in UnityEngine.Object.FindObjectsOfType<God>())
            {
                HashSet<Transform> now = new HashSet<Transform>();
                // The active children of the god's sibling GodObstacleParent are the projectiles
                // in flight.
                foreach (Transform child in god.transform.parent.Find("GodObstacleParent")) if (child.gameObject.activeSelf) now.Add(child);
                now.ExceptWith(flying);
                // Only children that became active since the last frame form the volley: five
                // newly active children add one entry of 5.
                if (now.Count > 0) volleys.Add(now.Count);
                flying.UnionWith(now);
                // Dropping children that went inactive lets a child activated again later count in
                // a new volley.
                flying.RemoveWhere(child => !child.gameObject.activeSelf);
            }
            // The condition is checked after counting, so the frame that meets it still has its
            // volley recorded.
            return until();
        }, maxFrames);
    }

    [Fact]
    public void GodChallengeStartsOnItsPieceAndEndsWhenTheGodLeaves()
    {
        if (Relaunch()) return;
        // One magnet charge is given and equipped, so the double tap below would spend it if the
        // charm could be used.
        Item magnet = Lists.Instance.GetItemByID((int)Item.ID.MYTHION_MAGNET, Item.Type.PowerUp);
        Soldevia.PlayerPrefs.AddItemCount(magnet, 1);
        Soldevia.PlayerPrefs.SetActivePowerUp(magnet);
        StartLevel("Custom/GodEncounter");

        Assert.True(RunCountingVolleys(() => Encounter.inProgress, 900), "the encounter did not begin");
        ChallengeEncounter challenge = Assert.IsType<ChallengeEncounter>(EnvironmentState.CurrentEncounter);
        Assert.Equal(LevelDecoder.TrackType.CHALLENGE, PlayerController.Instance.CurrentTrack.trackPieceType);
        God god = UnityEngine.Object.FindObjectOfType<God>();
        Assert.Equal(EnemyBarrack.GodTypes.Amaterasu, god.godType);
        DoubleTap();
        // The count is still 1 after the double tap, so no charm was used during the encounter.
        Assert.Equal(1, Soldevia.PlayerPrefs.GetItemCount(magnet));

        Assert.True(RunCountingVolleys(() => volleys.Count >= 3, 900), "the god did not attack");
        // Every recorded volley, not only the last, must have launched exactly five projectiles.
        Assert.All(volleys, launched => Assert.Equal(5, launched));
        Assert.True(RunCountingVolleys(() => EnvironmentState.CurrentEncounter == null, 1800), "the encounter did not end");
        Assert.False(Encounter.inProgress);
        // The god is deactivated rather than destroyed, so the reference found above can still be
        // checked.
        Assert.False(god.gameObject.activeInHierarchy);
        Assert.Equal(PlayerController.LiveState.Alive, PlayerController.IsAlive);
        AssertNoExceptions();
    }

    /// <summary>Runs until the player reaches the first placed object with the tag, in her lane.</summary>
    static void RunInto(string tag)
    {
        GameObject thing = null;
        // Only objects with a parent count, so a tagged object that sits loose at the scene root
        // is skipped.
        Assert.True(Host.RunUntil(() => (thing = Array.Find(GameObject.FindGameObjectsWithTag(tag), go => go.transform.parent != null)) != null, 300), "no " + tag + " placed");
        Transform player = PlayerController.Instance.playerTransform;
        // Stops once she is within 2 units short of it along z: for an object at z 100 the wait
        // ends when her z passes 98.
        Assert.True(Host.RunUntil(() => player.position.z > thing.transform.position.z - 2f, 900), thing.name + " not reached");
        // Compared to one decimal place, so she must be in the object's lane, not merely near it.
        Assert.Equal(thing.transform.position.x, player.position.x, 1);
        // Two more frames carry her into the object before the caller checks her state.
        Host.RunFrames(2);
    }

    /// <summary>
    /// Looked up on each use rather than stored, so it always returns the menu the MenuManager
    /// currently holds.
    /// </summary>
    static RejuvenateMenu Rejuvenate { get { return (RejuvenateMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Rejuvenate); } }

    [Fact]
    public void DoubleTapUsesTheEquippedCharmWhichCarriesThePlayerThroughABarricade()
    {
        if (Relaunch()) return;
        Item ghostform = Lists.Instance.GetItemByID((int)Item.ID.GHOSTFORM, Item.Type.PowerUp);
        // Two charges, so the check after the double tap can show exactly one was spent.
        Soldevia.PlayerPrefs.AddItemCount(ghostform, 2);
        Soldevia.PlayerPrefs.SetActivePowerUp(ghostform);
        StartLevel("Custom/Barricade");
        Host.RunFrames(60);

        DoubleTap();
        Assert.Equal(1, Soldevia.PlayerPrefs.GetItemCount(ghostform));
        Assert.Equal(PowerUp.PowerUpType.Ghostform, PlayerController.Instance.powerUps.activeMajor);
        Host.RunFrames(10);
        // The charm lifts her to the low levitation height while it is active.
        Assert.True(PlayerMovement.Instance.Levitating[(int)PlayerMovement.LevitationHeight.Low]);

        RunInto("Smashable");
        Assert.Equal(PlayerController.LiveState.Alive, PlayerController.IsAlive);
        // Waits for the charm to run out by itself, up to 900 frames.
        Assert.True(Host.RunUntil(() => PlayerController.Instance.powerUps.activeMajor == PowerUp.PowerUpType.None, 900), "the charm never ended");
        Host.RunFrames(10);
        Assert.False(PlayerController.Instance.Immortality);
        Assert.False(PlayerMovement.Instance.Levitating[(int)PlayerMovement.LevitationHeight.Low]);
        // The charm ending neither spends nor returns a charge.
        Assert.Equal(1, Soldevia.PlayerPrefs.GetItemCount(ghostform));
        Assert.Equal(1f, PlayerRunStats.PowerUpCooldown);
        AssertNoExceptions();
    }

    [Fact]
    public void DeathOffersAContinueThatSpendsStoryFragmentsAndTheRunGoesOn()
    {
        if (Relaunch()) return;
        Soldevia.PlayerPrefs.StoryFragments = 20;
        StartLevel("Custom/Barricade");
        // Cost and bank are read before the death, so the payment can be checked against them.
        int cost = Soldevia.PlayerPrefs.RejuvenateCost, bank = Soldevia.PlayerPrefs.StoryFragments;

        RunInto("Collectable");
        RunInto("Smashable");
        // With no charm equipped the barricade stops her, leaving her Hit rather than dead.
        Assert.Equal(PlayerController.LiveState.Hit, PlayerController.IsAlive);
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Rejuvenate), 120), "no continue offered");
        // The environment stops updating while the continue offer is up.
        Assert.False(EnvironmentState.UpdateEnvironment);

        Rejuvenate.Rejuvenate((int)RejuvenateMenu.RejuvenateType.StoryFragments);
        // With 20 banked and a cost of c, exactly 20 minus c must remain.
        Assert.Equal(bank - cost, Soldevia.PlayerPrefs.StoryFragments);
        // Paying for a continue raises the price of the next one.
        Assert.True(Soldevia.PlayerPrefs.RejuvenateCost > cost);
        Assert.True(Host.RunUntil(() => PlayerController.IsAlive == PlayerController.LiveState.Alive, 300), "not revived");
        float distance = PlayerMovement.Instance.Distance;
        Host.RunFrames(60);
        Assert.True(PlayerMovement.Instance.Distance > distance);
        // The Mythion taken before the death is still counted after the continue.
        Assert.Equal(1, PlayerRunStats.CollectedMythions);
        AssertNoExceptions();
    }

    [Fact]
    public void GivingUpBanksTheRunAndRetryStartsItAgain()
    {
        if (Relaunch()) return;
        StartLevel("Custom/Barricade");
        int mythions = Soldevia.PlayerPrefs.Mythions;
        int levelLoads = 0;
        // Subscribed after StartLevel, so the load that began this run is not counted and the
        // count reaches 1 only on the retry.
        Host.SceneLoaded += name => { if (name == "Level") levelLoads++; };

        RunInto("Collectable");
        RunInto("Smashable");
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Rejuvenate), 120), "no continue offered");
        Rejuvenate.Rejuvenate((int)RejuvenateMenu.RejuvenateType.No);
        // Refusing the continue banks the one Mythion collected in this run.
        Assert.Equal(mythions + 1, Soldevia.PlayerPrefs.Mythions);
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Dead), 60), "no game-over screen");

        // A player past the charms' guide picks a charm again before the run.
        InGameGUI.Instance.Retry();
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        // Exactly one Level load must follow the retry.
        Assert.True(Host.RunUntil(() => levelLoads == 1, 300), "the level was not loaded again");
        Host.RunFrames(60);
        Assert.Equal(PlayerController.LiveState.Alive, PlayerController.IsAlive);
        Assert.Equal(0, PlayerRunStats.CollectedMythions);
        // After 60 frames a fresh run has covered a little ground, between 1 and 60 units.
        Assert.InRange(PlayerMovement.Instance.Distance, 1f, 60f);
        AssertNoExceptions();
    }

    [Fact]
    public void PauseStopsTheRunAndQuittingReachesTheMainMenu()
    {
        if (Relaunch()) return;
        StartLevel("Custom/Barricade");
        RunInto("Collectable");
        // Read after the Mythion is collected, so quitting later must not add to this bank.
        int mythions = Soldevia.PlayerPrefs.Mythions;

        InGameGUI.Instance.Pause();
        // Straight after pausing the volume has not yet fallen to 0.3.
        Assert.True(AudioListener.volume > 0.3f, "the volume dropped at once");
        Host.RunFrames(2);
        float distance = PlayerMovement.Instance.Distance;
        // Two frames in, the volume lies between full and the paused level, so it fades.
        Assert.InRange(AudioListener.volume, 0.31f, 0.99f);
        Host.RunFrames(120);
        // The distance is frozen for all 120 paused frames.
        Assert.Equal(distance, PlayerMovement.Instance.Distance);
        Assert.True(MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Pause));
        Assert.Equal(0.3f, AudioListener.volume);

        // A second Pause call resumes the run.
        InGameGUI.Instance.Pause();
        Assert.True(Host.RunUntil(() => PlayerMovement.Instance.Distance > distance, 600), "the run did not resume");

        InGameGUI.Instance.Pause();
        Host.RunFrames(60);
        Assert.Equal(0.3f, AudioListener.volume);
        // Going to the main menu asks first through one popup, which is accepted below.
        InGameGUI.Instance.GoToMainMenu();
        Assert.Equal(1, Popup.PopupCount);
        PressPopup("AcceptMessageButton");
        RunUntilScene("MainMenu");
        Assert.Equal(mythions, Soldevia.PlayerPrefs.Mythions);
        // The volume climbs back to exactly 1 within 120 frames in the main menu.
        Assert.True(Host.RunUntil(() => AudioListener.volume == 1f, 120), "the volume stayed at " + AudioListener.volume);
        AssertNoExceptions();
    }

    [Fact]
    public void AContinueThePlayerCannotPayForLeavesHerDownAndTheOfferRunsOut()
    {
        if (Relaunch()) return;
        StartLevel("Custom/Barricade");
        RunInto("Smashable");
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Rejuvenate), 120), "no continue offered");

        // With no fragments banked, choosing to pay opens a popup instead of reviving her.
        Rejuvenate.Rejuvenate((int)RejuvenateMenu.RejuvenateType.StoryFragments);
        Assert.Equal(1, Popup.PopupCount);
        Host.RunFrames(600);
        Assert.Equal(PlayerController.LiveState.Hit, PlayerController.IsAlive);
        // The offer's timer is held while the popup is open, even over 600 frames.
        Assert.True(Rejuvenate.WaitRejuvenateDecision, "the offer ran out while the popup was open");
        Assert.Equal(0, Soldevia.PlayerPrefs.StoryFragments);

        PressPopup("AcceptMessageButton");
        // Once the popup is closed the offer runs out and the game-over menu shows.
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Dead), 600), "the offer did not run out");
        Assert.Equal(PlayerController.LiveState.Hit, PlayerController.IsAlive);
        AssertNoExceptions();
    }

    [Fact]
    public void DoubleTapWithoutAChargeLeftDoesNothing()
    {
        if (Relaunch()) return;
        Item ghostform = Lists.Instance.GetItemByID((int)Item.ID.GHOSTFORM, Item.Type.PowerUp);
        // The charm is equipped but no charge is given, so its count starts at 0.
        Soldevia.PlayerPrefs.SetActivePowerUp(ghostform);
        StartLevel("Custom/Barricade");
        Host.RunFrames(60);

        DoubleTap();
        Assert.Equal(PowerUp.PowerUpType.None, PlayerController.Instance.powerUps.activeMajor);
        Assert.Equal(0, Soldevia.PlayerPrefs.GetItemCount(ghostform));
        RunInto("Smashable");
        // With no charm active the barricade stops her.
        Assert.Equal(PlayerController.LiveState.Hit, PlayerController.IsAlive);
        AssertNoExceptions();
    }
}
