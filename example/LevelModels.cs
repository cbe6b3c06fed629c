// The engine's part of the start: what the level-model prefabs in Resources hold, in their plainest
// working form, as the code reads them (Theme.cs, TrackInitializer.cs, ObstaclePool.cs): a Theme of
// its type with a "PathSet" of track pieces, each with a "Path" child whose TrackHandler has the
// piece's type and whose mesh is the centre line the runner follows (straight, 100 units) and an
// "ObstacleGroup" of five obstacle rows (TrackHandler.cs), a "PlatformSet" and a "BlockSet" of
// obstacles named after their types and tagged as Lists.dangersList names them. Every theme but
// JapanDream, which holds them beside its PathSet (TrackInitializer.InitializeTheme), holds the
// ENTRANCE and EXIT pieces that the theme switcher asks for (TrackExpander). An obstacle is a
// trigger box on the "Obstacles" layer (Danger.ObstacleMask) standing in its lane, a little
// narrower than the lane's 5 units (TrackHandler.PositionObstacle), two units deep: a low one the
// runner jumps over (the jump peaks at about 6, GameSettings.PLAYER_JUMP_FORCE), high ones she can't,
// a DoubleHigh over two lanes. The end pieces that TrackInitializer puts under the level
// constructor: "LevelEndPiece", a portal, and "SymbolAltar", an altar holding the symbols it can
// unlock (LevelEndPiece.cs, TrackHandler.CreateEndPiece). The intro piece holds the "Landing" that
// TrackEventDb.HeroJumpCallback plays, with the altar's IntroPieceFuncs. Holds no game logic.
using System;
using System.Reflection;
using LevelDecoder;
using UnityEngine;

public static class LevelModels
{
    /// <summary>The piece types every theme holds; encounters only where PieceRules places them.</summary>
    static readonly TrackType[] pieces =
    {
        TrackType.STRAIGHT, TrackType.HILLDOWN, TrackType.HILLUP, TrackType.TURNLEFT, TrackType.TURNRIGHT,
        TrackType.JUMP, TrackType.TRIPLEJUMP, TrackType.CHASE, TrackType.CHALLENGE, TrackType.COMMUNAL
    };

    public static void Register()
    {
        foreach (Theme.ThemeType type in Enum.GetValues(typeof(Theme.ThemeType)))
        {
            if (type == Theme.ThemeType.None) continue;
            Host.RegisterPrefab("levelmodels/" + type + "Theme", null, go => BuildTheme(go, type));
        }
        Host.RegisterPrefab("levelmodels/IntroPiece", null, go =>
        {
            Piece(go.transform, TrackType.INTRO);
            Host.CreateSceneChild(go.transform, "Landing", typeof(Animator), typeof(IntroPieceFuncs));
        });
        Host.RegisterPrefab("levelmodels/LevelEndPiece", null, go => EndPiece(go, LevelEndPiece.Type.Portal));
        Host.RegisterPrefab("levelmodels/SymbolAltar", null, go =>
        {
            EndPiece(go, LevelEndPiece.Type.Altar);
            Host.CreateSceneChild(go.transform, "LeafSymbol");
            Host.CreateSceneChild(go.transform, "ShieldSymbol");
        });
    }

    static void BuildTheme(GameObject go, Theme.ThemeType type)
    {
        Theme theme = (Theme)Host.AddPrefabComponent(go, typeof(Theme));
        typeof(Theme).GetField("type", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(theme, type);
        Transform pathSet = Host.CreateSceneChild(go.transform, "PathSet").transform;
        foreach (TrackType piece in pieces) Piece(Host.CreateSceneChild(pathSet, piece.ToString()).transform, piece);
        Transform doors = type == Theme.ThemeType.JapanDream ? go.transform : pathSet;
        Piece(Host.CreateSceneChild(doors, "Entrance").transform, TrackType.ENTRANCE);
        Piece(Host.CreateSceneChild(doors, "Exit").transform, TrackType.EXIT);
        Transform platforms = Host.CreateSceneChild(go.transform, "PlatformSet").transform;
        Host.CreateSceneChild(platforms, Theme.ObstacleTypes.Platform.ToString());
        Host.CreateSceneChild(platforms, Theme.ObstacleTypes.HousePlatform.ToString());
        Transform blocks = Host.CreateSceneChild(go.transform, "BlockSet").transform;
        Obstacle(blocks, Theme.ObstacleTypes.SingleLow, "LowObstacle", 4, 2);
        Obstacle(blocks, Theme.ObstacleTypes.SingleHigh, "HighObstacle", 4, 10);
        Obstacle(blocks, Theme.ObstacleTypes.DoubleHigh, "HighObstacle", 9, 10);
        Obstacle(blocks, Theme.ObstacleTypes.Smashable, "Smashable", 4, 8);
    }

    static void Obstacle(Transform blocks, Theme.ObstacleTypes type, string tag, float width, float height)
    {
        GameObject obstacle = Host.CreateSceneChild(blocks, type.ToString());
        obstacle.tag = tag;
        obstacle.layer = LayerMask.NameToLayer("Obstacles");
        GameScenes.Box(obstacle, new Vector3(width, height, 2), height / 2, true);
    }

    /// <summary>A track piece: its "Path" with the piece's type and a straight centre line.</summary>
    static void Piece(Transform piece, TrackType type)
    {
        GameObject path = Host.CreateSceneChild(piece, "Path", typeof(MeshFilter), typeof(TrackHandler));
        path.GetComponent<TrackHandler>().trackPieceType = type;
        GameObject areas = Host.CreateSceneChild(piece, "EnemySpawnAreas");
        areas.tag = "EnemySpawnArea";
        Host.CreateSceneChild(areas.transform, "Area0");
        Mesh line = new Mesh { name = type + "Path" };
        Vector3[] vertices = new Vector3[5];
        for (int i = 0; i < vertices.Length; i++) vertices[i] = new Vector3(0, 0, 25 * i);
        line.vertices = vertices;
        path.GetComponent<MeshFilter>().sharedMesh = line;
        // The five obstacle rows along the piece that TrackHandler places obstacles on.
        Transform rows = Host.CreateSceneChild(piece, "ObstacleGroup").transform;
        rows.tag = "ObstacleGroup";
        string[] rowNames = { "FirstObstacles", "SecondObstacles", "ThirdObstacles", "FourthObstacles", "FifthObstacles" };
        for (int i = 0; i < rowNames.Length; i++) Host.CreateSceneChild(rows, rowNames[i]).transform.localPosition = new Vector3(0, 0, 10 + 20 * i);
    }

    static void EndPiece(GameObject go, LevelEndPiece.Type type)
    {
        ((LevelEndPiece)Host.AddPrefabComponent(go, typeof(LevelEndPiece))).type = type;
    }
}
