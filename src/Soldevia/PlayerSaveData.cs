/*
 * Holds constant strings for a class name and three keys whose values match their identifiers.
 */
using UnityEngine;

namespace Soldevia
{
    public struct PlayerSaveData
    {
        public const string ClassName = "PlayerSaveData";
        public const string FBID = "FBID";
        public const string PlayerPrefs = "PlayerPrefs";
        public const string NonConsumables = "NonConsumables";
    }
}
