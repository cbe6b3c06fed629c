/*
 * Holds three constant strings: a class name and two field keys.
 */
using UnityEngine;

namespace Soldevia
{
    public struct DailyDareSubmit
    {
        public const string ClassName = "DailyDareSubmits";
        public const string Used = "Used";
        public const string Country = "Country";
    }

}
