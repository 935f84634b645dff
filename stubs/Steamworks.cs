// Stand-in for the Steam client library (Steamworks.NET's SteamUserStats), which is not available here:
// SetAchievement only records the achievement names that were set, so a run or a test can read them.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static readonly List<string> achievementsSet = new List<string>();

        public static bool SetAchievement(string name)
        {
            lock (achievementsSet)
            {
                if (!achievementsSet.Contains(name))
                    achievementsSet.Add(name);
            }
            return true;
        }
    }
}
