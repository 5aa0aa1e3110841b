// Stand-in for the engine's utilities (RenveBex.Torque.Util), only as far as SwordFish calls them.
using System;
using System.Collections.Generic;

namespace RenveBex.Torque.Util
{
    public class TypeInfo
    {
    }

    public static class ListUtils
    {
        public static T Find<T>(List<T> list, Predicate<T> match)
        {
            return list.Find(match);
        }
    }
}
