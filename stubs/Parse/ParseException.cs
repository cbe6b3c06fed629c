// Stand-in for the Parse SDK's ParseException: the error that a faulted Parse task holds.
using System;

namespace Parse
{
    public class ParseException : Exception
    {
        internal ParseException(string message) : base(message)
        {
        }
    }
}
