/*
 * Public-field data holder for one piece of on-screen text; it has no methods, so its behaviour
 * lies in the code that reads it.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class textToDraw
    {
        public Vector2 postion;
        public SpriteFont font;
        public float maxTime;
        public float time;
        public StringBuilder text;
        public bool isActive;
        public float speed;
        public Color color;
        public Color backColor;
        /// <summary>
        /// Defaults: scale 1.7, rising on, the other three flags off.
        /// </summary>
        public float scale = 1.7f;
        public int facing;
        public bool mustRaise = true;
        public bool isInFront = false;
        public bool mustFadeColor = false;
        public bool mustMoveDiagonal = false;
    }
}
