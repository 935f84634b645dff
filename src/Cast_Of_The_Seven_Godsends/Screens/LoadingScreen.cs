/*
 * Load calls ExitScreen on every screen on the stack and pushes a LoadingScreen. Draw marks the
 * old screens as gone once this screen is fully on and alone on the stack. The next Update then
 * removes it, adds the waiting screens, and resets elapsed time, so the time spent loading is not
 * passed to the first update as one long frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Between two sets of screens: the old ones transition off, "Loading..." is drawn once, then the new ones are added (and load).
    /// </summary>
    class LoadingScreen : GameScreen
    {
        bool loadingIsSlow;
        bool otherScreensAreGone;
        GameScreen[] screensToLoad;

        LoadingScreen(bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            screenManager.AddScreen(new LoadingScreen(loadingIsSlow, screensToLoad), controllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Draw has shown the loading text with the old screens gone: now load.
            if (otherScreensAreGone)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                    if (screen != null)
                        ScreenManager.AddScreen(screen, ControllingPlayer);

                ScreenManager.Game.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // This flag is set in Draw, so when loadingIsSlow the text is drawn at least once
            // before loading starts in the following Update. The length check waits until every
            // exiting screen has been removed.
            if (ScreenState == ScreenState.Active && ScreenManager.GetScreens().Length == 1)
                otherScreensAreGone = true;

            if (loadingIsSlow)
            {
                const string message = "Loading...";
                SpriteFont font = ScreenManager.Font26;
                Vector2 size = font.MeasureString(message);

                ScreenManager.SpriteBatch.Begin();
                // Centred on the GameRes size using the measured message, so the text stays
                // centred whatever its length.
                ScreenManager.SpriteBatch.DrawString(font, message, (new Vector2((int)GameRes.WIDTH, (int)GameRes.HEIGHT) - size) / 2, Color.White * TransitionAlpha);
                ScreenManager.SpriteBatch.End();
            }
        }
    }
}
