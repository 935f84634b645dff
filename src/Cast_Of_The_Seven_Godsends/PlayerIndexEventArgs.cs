/*
 * Event payload carrying the PlayerIndex that raised a menu event. The index is fixed by the
 * constructor and only readable afterwards.
 */
using System;
using Microsoft.Xna.Framework;

namespace Cast_Of_The_Seven_Godsends
{
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
