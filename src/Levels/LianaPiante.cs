/*
 * Holds one vine piece that is drawn at Position with a light-green tint around a 16,16 pivot,
 * plus the fields needed to place it relative to a segment and to Kandar.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    class LianaPiante
    {
        public Animation lianaAnimation;
        AnimationPlayer spriteLiana;
        public float timeBeforeStart;

        Vector2 Pivot = new Vector2(16, 16);

        Rectangle hitBox;
        public Rectangle HitBox
        {
            get
            {
                // Example: Position (100, 50) gives a 16×32 box at (95, 45).
                hitBox.X = ((int)Position.X) - 5;
                hitBox.Y = ((int)Position.Y) - 5;
                hitBox.Width = 16;
                hitBox.Height = 32;
                return hitBox;
            }
        }

        public Vector2 Position = Vector2.Zero;
        public int indexSegment = -1;
        public float xDistFromSegment = 0f;
        public float xDistFromKandar = 0f;
        public int facing = 1;
        public SpriteEffects flip = SpriteEffects.None;

        public int jumpFactor = 5;

        public LianaPiante()
        {
        }

        public void LoadContent(ContentManager cm)
        {
        }

        public void Update(GameTime gt)
        {
        }

        public void Draw(SpriteBatch sb, GameTime gt, bool isGameAnimatingSprites)
        {
            // Draw uses whatever lianaAnimation holds. It is a public field, so the caller assigns
            // it before drawing.
            spriteLiana.PlayAnimation(lianaAnimation);
            spriteLiana.Draw(gt, sb, Position, Pivot, 0, 1.0f, flip, Color.LightGreen, isGameAnimatingSprites);
        }

    }
}
