/*
 * Parses the first story level through the core parser and checks what the loader then holds: its
 * type, its single theme, six pieces, the turn at piece 2 with that piece's first obstacle row,
 * and two mythion spawns. A path with no level file makes the parser return false.
 */
using LevelDecoder;
using Xunit;

/// <summary>Level files decode through the code's own reader.</summary>
public class LevelFileTests : GameTest
{
    [Fact]
    public void StoryLevelDecodesPiecesThemesObstaclesAndCollectables()
    {
        if (Relaunch()) return;
        CreateCloud();
        Assert.True(Core.ParseLevelData("Levels/Story/1-1"));

        // The parser leaves its result in the loader's static field, so this read is only valid
        // after the successful parse above.
        LevelFile level = Loader.levelToLoad;
        Assert.Equal(LevelType.Story, level.meta.type);
        Assert.Equal(new[] { Theme.ThemeType.JapanNature }, level.themesToUse.ToArray());
        Assert.Equal(6, level.trackPieces.Count);
        Assert.Equal(TrackType.TURNLEFT, level.GetNextTrackPiece(2).Type);
        Assert.Equal(new[] { Theme.ObstacleTypes.None, Theme.ObstacleTypes.SingleLow, Theme.ObstacleTypes.None, Theme.ObstacleTypes.SingleLow, Theme.ObstacleTypes.None },
            level.GetObstaclesForPiece(2)[0]);
        Assert.Equal(2, level.collectableSpawns[Collectable.Type.Mythion].Count);
        Assert.False(Core.ParseLevelData("Levels/Story/missing"));
    }
}
