/*
 * Static helpers that test whether s1 starts with, ends with, contains or matches s2, passing
 * straight to the string methods or to a Regex built from s2.
 */
using System;

namespace SwordFish.GameUtil
{
    /// <summary>
    /// Simple string matching helpers
    /// </summary>
    public class StringPatternMatchers
    {
        public static bool StartsWith(string s1, string s2)
        {
            return s1.StartsWith(s2);
        }

        public static bool EndsWith(string s1, string s2)
        {
            return s1.EndsWith(s2);
        }

        public static bool Contains(string s1, string s2)
        {
            return s1.Contains(s2);
        }

        public static bool Regex(string s1, string s2)
        {
            // s2 is the pattern and s1 the input; a new Regex object is built on every call.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(s2);
            return regex.IsMatch(s1);
        }
    }
}
