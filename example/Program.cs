// The start: does the engine's part and no more. It points the stand-in engine at the Resources
// folder and a data folder, registers the scenes the game loads (GameScenes), loads the first
// scene (or the one named on the command line), runs frames, and prints the log and each scene
// change. Usage: dotnet run --project example -- [scene] [frames]
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "SplashScreen";
        int frames = args.Length > 1 ? int.Parse(args[1]) : 900;

        GameScenes.Setup(Path.Combine(Path.GetTempPath(), "game-start"));
        Host.SceneLoaded += name => Console.WriteLine("[start] scene: " + name + " at frame " + Time.frameCount);
        Host.LoadFirstScene(scene);
        Host.RunFrames(frames);
        Application.Quit();

        Console.WriteLine("[start] ran " + frames + " frames; scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name
            + "; " + Host.Exceptions.Count + " exception(s) from project code");
        return Host.Exceptions.Count == 0 ? 0 : 1;
    }
}
