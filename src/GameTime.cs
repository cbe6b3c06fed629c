using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game clock that encounters, projectiles and storms read. It runs with Time (so it follows
/// Time.timeScale) but stands still while the level's environment is stalled (draw mode, pause,
/// death), so timers measured on it leave stalled time out. It is brought up to date when read, at
/// most once a frame.
/// </summary>
public static class GameTime
{
    private static float gameTime;
    private static float lastEngineTime;
    private static int lastFrame = -1;

    /// <summary>
    /// Seconds the game has run, stalled time left out.
    /// </summary>
    public static float time
    {
        get
        {
            Advance();
            return gameTime;
        }
    }

    /// <summary>
    /// Time.deltaTime, or 0 while the environment is stalled.
    /// </summary>
    public static float deltaTime
    {
        get { return Stalled ? 0f : Time.deltaTime; }
    }

    /// <summary>
    /// Time.fixedDeltaTime, or 0 while the environment is stalled.
    /// </summary>
    public static float fixedDeltaTime
    {
        get { return Stalled ? 0f : Time.fixedDeltaTime; }
    }

    /// <summary>
    /// The environment exists, and is stalled, only in the level scene.
    /// </summary>
    private static bool Stalled
    {
        get
        {
            return SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level && !EnvironmentState.UpdateEnvironment;
        }
    }

    /// <summary>
    /// Adds the engine time passed since the last read, unless the environment is stalled now.
    /// </summary>
    private static void Advance()
    {
        if (Time.frameCount == lastFrame)
        {
            return;
        }

        // The engine clock started over (a new run of the engine): so does the game clock.
        if (Time.frameCount < lastFrame)
        {
            gameTime = 0f;
            lastEngineTime = 0f;
        }

        if (!Stalled)
        {
            gameTime += Time.time - lastEngineTime;
        }
        lastEngineTime = Time.time;
        lastFrame = Time.frameCount;
    }
}
