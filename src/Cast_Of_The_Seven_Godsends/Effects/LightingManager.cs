using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Keeps the lightning bolts (fulmini) on screen: Add starts one between two world points,
    /// Update fades them and drops the complete ones, Draw draws them (inside the caller's
    /// SpriteBatch.Begin with the camera transform).
    /// </summary>
    public class LightingManager
    {
        internal List<ILightning> fulmini = new List<ILightning>();

        /// <summary>
        /// Starts a bolt from 'from' to 'to'; isBlue gives it a light-blue glow (the electrocuted
        /// enemies' death colour), otherwise white.
        /// </summary>
        public void Add(GameTime gameTime, Vector2 from, Vector2 to, bool isBlue)
        {
            Lightning fulmine = new Lightning();
            fulmine.StartUp(from, to, isBlue ? Color.LightBlue : Color.White);
            fulmini.Add(fulmine);
        }

        public void Update(GameTime gameTime)
        {
            for (int i = fulmini.Count - 1; i >= 0; i--)
            {
                fulmini[i].Update();
                if (fulmini[i].IsComplete) fulmini.RemoveAt(i);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (ILightning fulmine in fulmini)
                fulmine.Draw(spriteBatch);
        }
    }
}
