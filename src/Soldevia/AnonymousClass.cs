/*
 * Holds two constant strings: a record name and a field key.
 */
using UnityEngine;

namespace Soldevia
{
    public struct AnonymousClass
    {
        public const string name = "AnonymousData";
        public const string data = "data";
    }
}
