// Stand-in for Boo.Lang.Runtime (the runtime of scripts converted from UnityScript), which no
// registry serves: only the members that the scripts in src/ call.
using System;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        /// <summary>Compares by value, so a boxed 50 equals another boxed 50.</summary>
        public static bool EqualityOperator(object lhs, object rhs) => Equals(lhs, rhs);

        public static int UnboxInt32(object value) => Convert.ToInt32(value);
    }
}
