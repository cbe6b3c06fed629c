/*
 * Holds two constant strings: a record name and a key.
 */
using UnityEngine;

namespace Soldevia
{
    public struct ShapeData
    {
        public const string name = "ShapeData";
        public const string file = "File";
    }
}
