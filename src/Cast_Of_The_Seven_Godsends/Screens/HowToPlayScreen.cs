/*
 * A menu screen whose only entry is Back. Its Draw writes a fixed block of control help before the
 * base menu is drawn. The jump and shoot lines read the current key and button settings from
 * GameScreen, so a redefined binding shows up here on the next draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// The controls, opened from the main menu; Back or Esc closes it.
    /// </summary>
    class HowToPlayScreen : MenuScreen
    {
        public HowToPlayScreen()
            : base("How To Play", new Texture2D[0])
        {
            MenuEntry backMenuEntry = new MenuEntry("Back");
            backMenuEntry.Selected += OnCancel;
            MenuEntries.Add(backMenuEntry);
        }

        public override void Draw(GameTime gameTime)
        {
            string text =
                "Move: Left / Right (pad: D-pad or left stick)\n" +
                "Duck: Down\n" +
                "Jump: " + JumpKey + " (pad: " + JumpButton + ")\n" +
                "Shoot: " + ShotKey + " (pad: " + ShotButton + "); Up + shoot shoots upwards, Down in the air downwards\n" +
                "Hold shoot to charge magic or to change armour with the prism\n" +
                "Pause: Esc (pad: Start)\n" +
                "Keys and buttons can be changed in Options, Redefine Input.";

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            // The help text fades with the screen's transition, and the base menu is drawn after
            // it in a separate batch.
            spriteBatch.DrawString(ScreenManager.Font20, text, new Vector2(160, 440), Color.White * TransitionAlpha);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
