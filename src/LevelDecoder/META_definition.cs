/*
 * Defines the level kinds and a Meta record of version, player, level type, length and score to
 * beat.
 */
using UnityEngine;

namespace LevelDecoder
{
    public enum LevelType { Infinite, Challenge, Story, Custom, Seed, None }

    public struct Meta
    {
        public int version;
        public string playerName;
        public string playerId;
        public LevelType type;
        public int length;
        public int scoreToBeat;
    }
}
