using SwordFish.GameUtil;
using RenveBex.Torque.Materials;

namespace SwordFish.GameUtil {

    /// <summary>
    /// A delegate for a method that matches a pattern of the two string arguments.
    /// </summary>
    /// <param name="s1">The first string (or pattern) to match.</param>
    /// <param name="s2">The second string (or pattern) to match.</param>
    /// <returns>True if there is a match. False otherwise.</returns>
    public delegate bool StringPatternMatcher(string s1, string s2);
}
