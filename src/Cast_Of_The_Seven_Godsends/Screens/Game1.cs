/*
 * Sizes the back buffer from GameRes, registers the video reader, and adds a ScreenManager
 * component holding a MainMenuScreen, so all later updating and drawing runs through the screen
 * stack.
 */
using Microsoft.Xna.Framework;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// The game: a 1280x720 window whose ScreenManager starts on the main menu.
    /// </summary>
    public class Game1 : Game
    {
        public GraphicsDeviceManager graphics;
        public ScreenManager screenManager;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = (int)GameRes.WIDTH;
            graphics.PreferredBackBufferHeight = (int)GameRes.HEIGHT;
            Content.RootDirectory = "Content";

            // Video playback stand-in (stubs/Video.cs).
            VideoReader.Register();

            screenManager = new ScreenManager(this, graphics);
            Components.Add(screenManager);
            screenManager.AddScreen(new MainMenuScreen(), null);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clears to black before the components, the screen manager among them, draw over it.
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
