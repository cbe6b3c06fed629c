/*
 * Pairs an enemy barrack type with a minor-enemy lane.
 */
using UnityEngine;
using LevelDecoder;

namespace LevelDecoder
{
    public struct EnemySpawn
    {
        public EnemyBarrack.EnemyTypes type;
        public MinorEnemy.Lane lane;
    }
}
