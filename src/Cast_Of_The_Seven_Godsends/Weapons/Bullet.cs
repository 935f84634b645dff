using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Anything shot: the base of Weapon (enemies keep and loop over their shots as Bullets).
    /// </summary>
    class Bullet
    {
        public bool isActive = false;

        /// <summary>
        /// Empty here, so a Bullet draws nothing unless a subclass overrides Draw.
        /// </summary>
        public virtual void Draw(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
        }
    }
}
