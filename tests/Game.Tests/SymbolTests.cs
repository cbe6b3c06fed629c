/*
 * Plays short runs of story level 1-1 with chosen symbols unlocked, then touches the screen and
 * feeds stroke point lists to check which symbol powers start and whether bullet time ends. The
 * last test saves three labelled strokes as Parse ShapeData rows and steps the ShapeTest component
 * through them. Each test returns at once when Relaunch() reports true. Waits on Parse go through
 * WaitForFrames, which sleeps each frame so replies from other threads can arrive.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Symbols drawn in a run trigger their powers; the shape-recognition tool.
/// Strokes are drawn on the 1080×1920 screen (y up), a touch sample every 25 px.
/// </summary>
public class SymbolTests : GameTest
{
    /// <summary>
    /// Eleven corners that cross back and forth; the tests expect it to match no symbol, and it is
    /// saved with the label EMPTY.
    /// </summary>
    static readonly List<Vector2> Scribble = Polyline(new Vector2(450, 1000), new Vector2(780, 1350), new Vector2(320, 1250), new Vector2(700, 760),
        new Vector2(560, 1390), new Vector2(300, 820), new Vector2(790, 1080), new Vector2(410, 700), new Vector2(640, 1200), new Vector2(350, 1100), new Vector2(760, 900));
    static readonly List<Vector2> Spiral = ClockwiseSpiral();

    [Fact]
    public void DrawnSymbolsTriggerTheirPowersInARun()
    {
        if (Relaunch()) return;
        PlayerController player = StartRun(SymbolDetection.Power.TRIANGLE_DEFENCE);

        // Touching 300 px below the start opens the drawing, and bullet time stays on while a
        // drawing is open.
        TouchScreen(0, -300);
        Assert.True(player.bulletTime.IsActive);
        Draw(Scribble);
        Assert.True(player.bulletTime.IsActive, "a scribble ends no drawing");
        Assert.False(player.SymbolPowers.IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE));

        // A triangle is matched, so its power starts and bullet time ends.
        Draw(Triangle);
        Assert.True(player.SymbolPowers.IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE));
        Assert.False(player.bulletTime.IsActive);

        // The spiral is drawn when a spiral power-up is picked up: the spawner places one ahead
        // in her lane and she runs into it.
        CollectableSpawner spawner = GameObject.FindGameObjectWithTag("LevelConstructor").GetComponent<CollectableSpawner>();
        spawner.StartCoroutine(spawner.SpawnCollectablesAtCurrentDistance(Collectable.Type.PowerUp, 1, 20, PlayerMovement.Instance.currentRunningLane));
        // Bullet time is the sign that the power-up was picked up, since it opens a drawing; up to
        // 300 frames are run.
        Assert.True(Host.RunUntil(() => player.bulletTime.IsActive, 300), "the spiral power-up was not picked up");
        Draw(Spiral);
        Assert.True(PlayerRunStats.spiralSymbolActive, "the spiral starts the flight");
        Assert.False(player.bulletTime.IsActive);
        AssertNoExceptions();
    }

    [Fact]
    public void SpiralWithoutItsPowerUpGivesNothing()
    {
        if (Relaunch()) return;
        PlayerController player = StartRun(SymbolDetection.Power.TRIANGLE_DEFENCE);
        TouchScreen(0, -300);
        // With no spiral power-up collected the spiral starts no flight, and the drawing stays
        // open.
        Draw(Spiral);
        Assert.True(player.bulletTime.IsActive);
        Assert.False(PlayerRunStats.spiralSymbolActive);
        AssertNoExceptions();
    }

    [Fact]
    public void DownSwipeOpensNoDrawingWithoutAUsableSymbol()
    {
        if (Relaunch()) return;
        // Only the spiral is unlocked, and it is no slot power.
        PlayerController player = StartRun(SymbolDetection.Power.SPIRAL);
        // SPIRAL is the only symbol unlocked, so the swipe opens nothing and bullet time stays
        // off.
        TouchScreen(0, -300);
        Assert.False(player.bulletTime.IsActive);
        AssertNoExceptions();
    }

    [Fact]
    public void ShapeTestToolClassifiesStrokeFilesAgainstTheirLabels()
    {
        if (Relaunch()) return;
        // The spiral is labelled ELLIPSE, so the tool's answer for it differs from its label.
        SaveStrokeFile(Triangle, "TRIANGLE");
        SaveStrokeFile(Spiral, "ELLIPSE");
        SaveStrokeFile(Scribble, "EMPTY");
        Host.CreateSceneObject("Main Camera", "MainCamera", typeof(Camera));
        GameObject toolObject = Host.CreateSceneObject("ShapeTest", null, typeof(ShapeTest));
        ShapeTest tool = toolObject.GetComponent<ShapeTest>();
        Host.Frame();

        tool.CallCoroutine(tool);
        // The private counter is read by reflection, and the wait ends once it equals 3, the
        // number of rows saved above.
        FieldInfo shapesToLoad = typeof(ShapeTest).GetField("shapesToLoad", BindingFlags.Instance | BindingFlags.NonPublic);
        WaitForFrames(() => (int)shapesToLoad.GetValue(tool) == 3, 600);
        tool.startShapeTest();
        Text detected = toolObject.transform.Find("Detected Shape").GetComponent<Text>();
        WaitForFrames(() => detected.text.StartsWith("Algorithm"), 600);

        // Each counter reads " 1", with a leading space: one triangle, one spiral, one pass, one
        // rejection and one empty result across the three files.
        Assert.StartsWith("Algorithm TRIANGLE VS NCO TRIANGLE", detected.text);
        Assert.Equal(" 1", Counter(toolObject, "TriangleCounter"));
        Assert.Equal(" 1", Counter(toolObject, "SpiralCounter"));
        Assert.Equal(" 1", Counter(toolObject, "NCO pass"));
        Assert.Equal(" 1", Counter(toolObject, "NCO rejected"));
        Assert.Equal(" 1", Counter(toolObject, "NCO empty"));
        // DrawNext moves on to the spiral; it is detected as SPIRAL against the label ELLIPSE, and
        // the text turns red.
        tool.DrawNext();
        Assert.StartsWith("Algorithm SPIRAL VS NCO ELLIPSE", detected.text);
        Assert.Equal(Color.red, detected.color);
        AssertNoExceptions();
    }

    /// <summary>A player with these symbols unlocked in the run of story level 1-1.</summary>
    PlayerController StartRun(params SymbolDetection.Power[] unlocked)
    {
        // The symbols are unlocked before the level loads, and 30 frames run before
        // PlayerController.Instance is returned.
        foreach (SymbolDetection.Power power in unlocked) Soldevia.PlayerPrefs.UnlockSymbol(power);
        PlayStoryLevel(1, 1);
        Host.RunFrames(30);
        return PlayerController.Instance;
    }

    /// <summary>A stroke file (#resolution, #originalData) as Parse ShapeData with its label.</summary>
    static void SaveStrokeFile(List<Vector2> stroke, string label)
    {
        // The header lines give the resolution, and point lines follow as x,y integers on a 64×128
        // grid.
        StringBuilder file = new StringBuilder("#resolution\n1080,1920\n#originalData\n");
        int lastX = -1, lastY = -1;
        foreach (Vector2 p in stroke)
        {
            int x = Mathf.RoundToInt(Soldevia.MathFunc.ScaleFromTo(p.x, 0, 1080, 0, 64));
            int y = Mathf.RoundToInt(Soldevia.MathFunc.ScaleFromTo(p.y, 0, 1920, 0, 128));
            // If two points in a row round to the same grid cell, the cell is written only once.
            if (x == lastX && y == lastY) continue;
            file.Append(x).Append(',').Append(y).Append('\n');
            lastX = x;
            lastY = y;
        }
        ParseObject row = new ParseObject("ShapeData");
        row["File"] = new ParseFile("stroke.txt", Encoding.UTF8.GetBytes(file.ToString()));
        row["NCO"] = label;
        row["UnityEditor"] = false;
        // Waiting on the save keeps a row from arriving after the tool starts loading.
        row.SaveAsync().Wait();
    }

    static string Counter(GameObject tool, string name)
    {
        return tool.transform.Find(name).GetComponent<Text>().text;
    }

    /// <summary>Runs frames while Parse answers arrive on other threads.</summary>
    static void WaitForFrames(System.Func<bool> condition, int maxFrames)
    {
        // The one-millisecond sleep inside the condition runs every frame and lets other threads
        // deliver Parse replies.
        Host.RunUntil(() => { Thread.Sleep(1); return condition(); }, maxFrames);
    }

    /// <summary>Clockwise from the centre: (540 + 32t·cos(−t), 1000 + 32t·sin(−t)), t 0.5..4π.</summary>
    static List<Vector2> ClockwiseSpiral()
    {
        List<Vector2> points = new List<Vector2>();
        // t runs from 0.5 to 4π (about 12.57) in steps of 0.005, and the radius 32t grows to about
        // 402 px around (540, 1000). Using −t turns the angle clockwise on a y-up screen.
        for (float t = 0.5f; t <= 4 * Mathf.PI; t += 0.005f)
        {
            Vector2 p = new Vector2(540 + 32 * t * Mathf.Cos(-t), 1000 + 32 * t * Mathf.Sin(-t));
            // A point is kept only once it is at least 25 px from the last kept one. The first
            // point, at t = 0.5, is about (554, 992).
            if (points.Count == 0 || Vector2.Distance(p, points[points.Count - 1]) >= 25) points.Add(p);
        }
        return points;
    }
}
