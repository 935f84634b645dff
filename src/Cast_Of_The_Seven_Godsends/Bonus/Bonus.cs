using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A bonus icon dropped by a sphere or a lantern. LevelBonusManager makes it fall onto the ground and, once
    /// Kandar has taken it (isTaken), applies its effect (code) with its effectValue. It stays for MaxTimeToRest
    /// seconds, blinking at the end; timeToRest is the whole seconds left (0 once expired, so no effect is applied).
    /// </summary>
    class Bonus
    {
        public const float MaxTimeToRest = 10f;
        public const float BlinkTime = 3f;
        public const int Size = 64;

        public Vector2 Position;
        public int effect, effectValue;
        public bool isActive, isOnGround, isTaken;
        public int timeToRest;
        public int indexSegment;
        public float xDistFromSeg;

        public Animation stareAnimation;
        public AnimationPlayer sprite;
        protected Color color = Color.White;
        float timeOnScreen;

        public int Height { get { return Size; } }

        public Rectangle HitBox
        {
            get { return new Rectangle((int)Position.X, (int)Position.Y, Size, Size); }
        }

        /// <summary>Places the icon where it appears, ready to fall; the subclass has set effect, effectValue and stareAnimation.</summary>
        protected void StartUp(Vector2 pos)
        {
            Position = pos;
            isOnGround = false;
            isTaken = false;
            indexSegment = -1;
            xDistFromSeg = 0;
            timeOnScreen = 0;
            timeToRest = (int)MaxTimeToRest;
            sprite.PlayAnimation(stareAnimation);
        }

        public void Update(GameTime gameTime, Player kandar)
        {
            timeOnScreen += (float)gameTime.ElapsedGameTime.TotalSeconds;
            timeToRest = (int)Math.Ceiling(MaxTimeToRest - timeOnScreen);
            if (timeToRest <= 0)
            {
                timeToRest = 0;
                isActive = false;
                return;
            }

            if (!isTaken && kandar.IsAlive && kandar.HitBox.Intersects(HitBox))
                isTaken = true;
        }

        public void Draw(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
            if (MaxTimeToRest - timeOnScreen < BlinkTime && (int)(timeOnScreen * 10) % 2 == 0)
                return;
            sprite.PlayAnimation(stareAnimation);
            sprite.Draw(gameTime, sb, Position, 0f, (float)Size / stareAnimation.FrameHeight, SpriteEffects.None, color, isGameAnimatingSprites);
        }
    }
}
