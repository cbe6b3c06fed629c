using System.Collections.Generic;
using System.Linq;
using LevelDecoder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A story level's end altar, the endless track, the story finale.</summary>
public class RunTests : GameTest
{
    /// <summary>True where an obstacle or an enemy stands in the lane at x within 25 units ahead of z.</summary>
    static bool Blocked(float x, float z)
    {
        foreach (string tag in new[] { "LowObstacle", "HighObstacle", "Smashable", "Tenglin" })
            foreach (GameObject thing in GameObject.FindGameObjectsWithTag(tag))
            {
                Vector3 p = thing.transform.position;
                if (thing.transform.parent != null && Mathf.Abs(p.x - x) < 3 && p.z - z > -2 && p.z - z < 25) return true;
            }
        return false;
    }

    /// <summary>Swipes to a free lane beside her when something stands in the runner's lane ahead.</summary>
    static void Dodge()
    {
        int lane = PlayerMovement.Instance.currentRunningLane;
        float z = PlayerController.Instance.playerTransform.position.z;
        if (!Blocked(lane * 5, z)) return;
        foreach (int side in new[] { -1, 1 })
            if (Mathf.Abs(lane + side) <= 2 && !Blocked((lane + side) * 5, z)) { TouchScreen(300 * side); return; }
    }

    /// <summary>Runs until the player is on the track, dodging what stands in her lane and closing the cards of what she meets.</summary>
    static bool RunUntilTrack(int track, int maxFrames)
    {
        return RunClosingCards(() =>
        {
            Dodge();
            return CurrentTrackNumber() >= track;
        }, maxFrames);
    }

    static int CurrentTrackNumber()
    {
        return PlayerController.Instance.CurrentTrack == null ? 0 : PlayerController.Instance.CurrentTrack.TrackNumber;
    }

    /// <summary>Notes the lane and the height over the track of each Mythion ahead of the runner by its distance along the track (NaN where two share one).</summary>
    static void NoteMythionsAhead(Dictionary<float, Vector2> seen)
    {
        BezierPath path = MainBezierController.Instance.path;
        foreach (Collectable mythion in Object.FindObjectsOfType<Collectable>())
        {
            float d = mythion.spawnDistance;
            if (mythion.type != Collectable.Type.Mythion || d < PlayerMovement.Instance.Distance + 10) continue;
            Vector3 offset = mythion.transform.position - path.GetPositionByDistance(d);
            Vector3 right = -Vector3.Cross(path.GetRotationAtDistance(d), Vector3.up).normalized;
            Vector2 spot = new Vector2(Mathf.Round(Vector3.Dot(offset, right) / 5), offset.y);
            Vector2 noted;
            seen[d] = seen.TryGetValue(d, out noted) && noted != spot ? new Vector2(float.NaN, 0) : spot;
        }
    }

    /// <summary>The longest row of Mythions one every SINGLE_SPAWN_INTERVAL, all at one height, that moves over once to the lane beside.</summary>
    static int LaneChangingRow(Dictionary<float, Vector2> seen)
    {
        int longest = 0;
        foreach (float start in seen.Keys.Where(d => !seen.ContainsKey(d - Collectable.SINGLE_SPAWN_INTERVAL)))
        {
            List<Vector2> row = new List<Vector2>();
            for (float d = start; seen.ContainsKey(d); d += Collectable.SINGLE_SPAWN_INTERVAL) row.Add(seen[d]);
            int changes = Enumerable.Range(1, row.Count - 1).Count(i => row[i].x != row[i - 1].x);
            if (changes == 1 && Mathf.Abs(row[0].x - row[row.Count - 1].x) == 1 && row.All(spot => Mathf.Abs(spot.y - row[0].y) < .01f))
                longest = Mathf.Max(longest, row.Count);
        }
        return longest;
    }

    [Fact]
    public void ShieldedRunnerKnocksOutTheTenglingInHerLane()
    {
        if (Relaunch()) return;
        Soldevia.PlayerPrefs.UnlockSymbol(SymbolDetection.Power.TRIANGLE_DEFENCE);
        PlayStoryLevel(2, 1);
        // Level 2-1's Tenglings stand in the lane to her right; she moves into it and draws the shield before the first.
        Assert.True(RunClosingCards(() => PlayerMovement.Instance.Distance > 250, 1000), "the Tenglings' piece not reached");
        TouchScreen(300);
        TouchScreen(0, -300);
        Draw(Triangle);
        Assert.True(RunClosingCards(() => PlayerRunStats.EnemiesDestroyed == 1, 300), "the Tengling was not knocked out");
        Assert.Equal(PlayerController.LiveState.Alive, PlayerController.IsAlive);
        AssertNoExceptions();
    }

    [Fact]
    public void SymbolAltarHoldsThePlayerUntilATapThenUnlocksTheShield()
    {
        if (Relaunch()) return;
        PlayStoryLevel(1, 2);

        Assert.True(Host.RunUntil(() => LevelEndPiece.FlowInProgress, 2000), "altar not reached");
        Host.RunFrames(120);
        Assert.Equal(0, PlayerMovement.Instance.Speed);
        Assert.True(Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.TRIANGLE_DEFENCE));
        Assert.False(PlayerRunStats.levelCompleted);

        Tap();
        Host.RunFrames(60);
        Assert.True(PlayerRunStats.levelCompleted);
        Assert.Equal(3, Soldevia.PlayerPrefs.GetUnlockedLevels(1, 1));
        AssertNoExceptions();
    }

    [Fact]
    public void EndlessTrackKeepsBuildingPieceSetsAheadAndTheScoreGrows()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        StartGame();
        Tap();
        Assert.True(MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Items));
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("Level");
        Assert.Equal(LevelType.Infinite, Loader.levelToLoad.meta.type);

        Assert.True(RunUntilTrack(4, 2000));
        int score = PlayerRunStats.GetScore();
        Assert.True(RunUntilTrack(9, 3000));

        Assert.Equal(PlayerController.LiveState.Alive, PlayerController.IsAlive);
        Assert.True(PlayerRunStats.GetScore() > score);
        Assert.True(PlayerMovement.Instance.Distance > 800);
        Assert.True(EnvironmentState.Instance.LevelLength > PlayerMovement.Instance.Distance + 200, "no pieces ahead");
        string[] categories = EnvironmentState.Instance.TrackExpander.PieceSetsUsed.Select(set => set.Category).ToArray();
        Assert.True(categories.Length >= 3);
        Assert.Subset(new[] { "hills", "lanes", "turns" }.ToHashSet(), categories.ToHashSet());
        // A set's category is not used again while it is one of the last two (PieceRules.IsPieceSetTooRecent).
        for (int i = 1; i < categories.Length; i++)
            Assert.True(categories[i] != categories[i - 1] && (i < 2 || categories[i] != categories[i - 2]), string.Join(",", categories));
        // The hills set places its Tengling on its straight piece.
        Assert.NotNull(EnemyBarrack.Instance.GetComponentInChildren<Tenglins>(true));
        AssertNoExceptions();
    }

    [Fact]
    public void EndlessMythionRowMovesToTheNextLaneWithAllItsMythions()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        StartGame();
        Tap();
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("Level");

        // A row of 6 Mythions or more may move over to the lane beside part way (its lane change
        // point), at the height it had; the whole row is laid out, in the two lanes.
        Dictionary<float, Vector2> seen = new Dictionary<float, Vector2>();
        Assert.True(RunClosingCards(() =>
        {
            Dodge();
            if (Time.frameCount % 10 == 0) NoteMythionsAhead(seen);
            return LaneChangingRow(seen) >= 6;
        }, 3000), "no row of Mythions moved over to the next lane");
        Assert.Equal(PlayerController.LiveState.Alive, PlayerController.IsAlive);
        AssertNoExceptions();
    }

    [Fact]
    public void StoryFinaleCatchesAdamAndMarksTheStoryCompleted()
    {
        if (Relaunch()) return;
        for (int chapter = 1; chapter < 7; chapter++)
            Soldevia.PlayerPrefs.UnlockLevel(1, chapter, LevelData.levels[chapter].Length);
        PlayStoryLevel(7, 6);
        Assert.NotNull(AdamController.Instance);

        // The catch stops the runner short of the level's end piece; Adam's stop leads into the outro.
        Assert.True(Host.RunUntil(() => PlayerMovement.Instance.Speed == 0, 4000), "Adam not caught");
        Assert.False(PlayerController.Instance.CurrentTrack.IsEndPiece);
        Assert.True(Host.RunUntil(() => OutroConversation.OutroInProgress, 300));
        for (int i = 0; i < 5; i++) Tap();
        Assert.False(Soldevia.PlayerPrefs.IsStoryCompleted(1));
        RunUntilScene("MainMenu", 1200);

        Assert.True(Soldevia.PlayerPrefs.IsStoryCompleted(1));
        Assert.Equal(1, PlayerRunStats.storyRecentlyCompleted);
        Host.RunFrames(10);
        int fragments = Soldevia.PlayerPrefs.StoryFragments;
        Assert.Equal(1, Popup.PopupCount);
        Popup.PopupStack[0].transform.Find("ButtonGroup/AcceptMessageButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(fragments + LevelQuests.StoryCompleteReward, Soldevia.PlayerPrefs.StoryFragments);
        Host.RunFrames(10);
        InGameGUI.Instance.transform.Find("PopupCollectRewardFragment(Clone)/ButtonGroup/Collect").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(10);
        Assert.Equal(0, PlayerRunStats.storyRecentlyCompleted);
        AssertNoExceptions();
    }
}
