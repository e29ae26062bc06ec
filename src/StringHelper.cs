/*
 * Applies each key-to-value substitution from a dictionary to a string, in the dictionary's
 * enumeration order.
 */
using System.Linq;

namespace PlayerBuildProgramLibrary
{
    public static class StringHelper
    {
        public static string Replace(this string text,System.Collections.Generic.Dictionary<string,string> replace)
        {
            // Each pair works on the previous result, so with "a"→"b" then "b"→"c", "a" becomes
            // "c".
            return replace.Aggregate(text, (current, keyValuePair) => current.Replace(keyValuePair.Key, keyValuePair.Value));
        }
    }
}
