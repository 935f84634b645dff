/*
 * Forwards an achievement unlock to Steam user stats and swallows any exception so the game keeps
 * running.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Steamworks;
namespace Cast_Of_The_Seven_Godsends
{
    static class SteamAchievs
    {
        /// <summary>
        /// achievName is the achievement's Steam API name.
        /// </summary>
        public static void SetAchiev(string achievName)
        {
            try
            {
                SteamUserStats.SetAchievement(achievName);
            }
            catch (Exception) { }// devo prevenire crash quando steam non è attivo
        }
    }
}
