using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Keeps the stack of screens: updates them top-down (only the top active one gets the input), draws them bottom-up.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Screens are stacked in the order they were added, so the last one is the top. Update
        /// walks from the end of the list and Draw walks from the start.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();
        bool isInitialized;

        public InputState input = new InputState();
        public GraphicsDeviceManager graphics;
        public SpriteBatch SpriteBatch;
        public SpriteFont Font20;
        public SpriteFont Font26;
        // 1x1 white, for fades and boxes.
        public Texture2D blankTexture;

        // Set by MainMenuScreen while an attract video plays: menus hide their entries and ignore input.
        public bool isAttractModePlaying = false;
        // Set while the pause menu is open over the game.
        public bool isPaused = false;
        // Set by the pause menu's Quit: the game screen unloads and goes back to the main menu.
        public bool mustUnloadAndReturnToMainMenu = false;

        #endregion

        public ScreenManager(Game game, GraphicsDeviceManager graphics)
            : base(game)
        {
            this.graphics = graphics;
        }

        #region Load

        /// <summary>
        /// base.Initialize triggers LoadContent, which loads every screen added so far. The flag is
        /// set only afterwards, so AddScreen does not load those screens a second time.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            Font20 = Game.Content.Load<SpriteFont>("Fonts/Font20");
            Font26 = Game.Content.Load<SpriteFont>("Fonts/Font26");
            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new[] { Color.White });

            foreach (GameScreen screen in screens)
                screen.LoadContent();
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
                screen.UnloadContent();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            input.Update();

            // Update works on a copy, so screens added or removed while a screen updates do not
            // break the loop.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Each screen is told whether a screen above it has already taken the input and
                // whether a non-popup screen above it covers it.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // Only the topmost screen that is transitioning on or active gets HandleInput.
                    // Every screen below it sees otherScreenHasFocus as true.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }
                    // A popup leaves the screens beneath it uncovered. Any other screen marks all
                    // lower screens as covered.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Iterating over a snapshot keeps the loop valid if a screen is added or removed
            // during Draw.
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.Draw(gameTime);
            }
        }

        #endregion

        #region Screens

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // Before Initialize, LoadContent loads the screen later. After Initialize, it has to
            // be loaded here.
            if (isInitialized)
                screen.LoadContent();

            screens.Add(screen);
        }

        // Removes at once, with no transition (GameScreen.ExitScreen transitions off first).
        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
                screen.UnloadContent();

            screens.Remove(screen);
            // Removing it from the pending list too stops a screen removed during Update from
            // being updated later in the same frame.
            screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        // Darkens what is drawn so far (under popups).
        public void FadeBackBufferToBlack(float alpha)
        {
            SpriteBatch.Begin();
            // alpha runs from 0 (no change) to 1 (full black). 0.5 halves the brightness of what
            // lies beneath.
            SpriteBatch.Draw(blankTexture, GraphicsDevice.Viewport.Bounds, Color.Black * alpha);
            SpriteBatch.End();
        }

        #endregion
    }
}
