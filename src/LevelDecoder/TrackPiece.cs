/*
 * Pairs a track segment type with a theme; TrackType starts at NONE = 0, so each later value
 * follows declaration order.
 */
using UnityEngine;

namespace LevelDecoder
{
    public struct TrackPiece {

        public TrackType type;
        public Theme.ThemeType theme;

    }
    public enum TrackType
    {
        NONE = 0, STRAIGHT, STRAIGHTPLATFORM, HILLDOWN, HILLUP, TURNLEFT, TURNRIGHT, JUMP,
        TRIPLEJUMP, ENTRANCE, EXIT, DEMIGOD, CHALLENGE, COMMUNAL, CHASE, INTRO, RANDOM
    }
}
