using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// The gameplay screen, opened by Play Game through LoadingScreen. Esc (Start) opens the pause menu, whose Quit brings back the main menu.
    /// Its level, player and enemies come later.
    /// </summary>
    class Main : GameScreen
    {
        #region Fields

        ContentManager content;

        #endregion

        public Main()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #region Load

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Pause → Quit → Yes: back to the main menu.
            if (ScreenManager.mustUnloadAndReturnToMainMenu)
            {
                ScreenManager.mustUnloadAndReturnToMainMenu = false;
                ScreenManager.isPaused = false;
                LoadingScreen.Load(ScreenManager, false, null, new MainMenuScreen());
                return;
            }

            // Resume Game closes the pause menu without clearing the flag.
            if (!otherScreenHasFocus && !coveredByOtherScreen)
                ScreenManager.isPaused = false;
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsPauseGame(ControllingPlayer))
            {
                ScreenManager.isPaused = true;
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(TransitionPosition);
        }

        #endregion
    }
}
