using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// The gameplay screen, opened by Play Game through LoadingScreen. Esc (Start) opens the pause menu, whose Quit brings back the main menu.
    /// It loads the level with Level.FromFile and draws its layers through a camera; its player and enemies come later.
    /// </summary>
    class Main : GameScreen
    {
        #region Fields

        ContentManager content;

        int levelNumber = 1;
        Level level;
        GroundTile[] groundsWalls, grounds, groundsHalf1, groundsHalf2;
        AlphaTestEffect alphaEffect;

        // Camera: the world top-left of the screen, kept within the level's limits.
        Vector2 cameraPosition;
        float zoom = 1f;
        float minCameraPositionX = 0, maxCameraPositionX = 27000, minCameraPositionY = -2100, maxCameraPositionY = 200;

        // Where Kandar starts (Player.SetUp puts him there).
        Vector2 kandarPosition = new Vector2(509, 300);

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

            level = Level.FromFile(string.Format("Content/Levels/Livello{0}/Livello{0}.xml", levelNumber), levelNumber, content, ScreenManager.GraphicsDevice,
                ref groundsWalls, ref grounds, ref groundsHalf1, ref groundsHalf2, ScreenManager, ScreenManager.Font20);
            level.SetMobilePlatforms(level, ref grounds);
            alphaEffect = new AlphaTestEffect(ScreenManager.GraphicsDevice);
            FollowCamera(kandarPosition);
        }

        public override void UnloadContent()
        {
            level.UnloadContent();
            level = null;
            alphaEffect.Dispose();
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

            if (ScreenManager.isPaused || otherScreenHasFocus)
                return;

            FollowCamera(kandarPosition);
            level.update(cameraPosition, ScreenManager.GraphicsDevice.Viewport, zoom != 1f, zoom, kandarPosition);
            level.moveMobilePlatforms(ScreenManager.SpriteBatch, (float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        // Puts the target at the centre of the screen, within the camera limits.
        void FollowCamera(Vector2 target)
        {
            Viewport view = ScreenManager.GraphicsDevice.Viewport;
            cameraPosition.X = MathHelper.Clamp(target.X - view.Width / (2 * zoom), minCameraPositionX, maxCameraPositionX);
            cameraPosition.Y = MathHelper.Clamp(target.Y - view.Height / (2 * zoom), minCameraPositionY, maxCameraPositionY);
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
            SpriteBatch sb = ScreenManager.SpriteBatch;

            // Each level pass opens its own SpriteBatch with the layer's camera.
            level.draw(sb, cameraPosition, gameTime, kandarPosition, null, 0);
            level.drawAlpha(sb, gameTime, kandarPosition);
            level.drawCollision(sb, cameraPosition, gameTime, kandarPosition, null);
            level.drawIsInFront(sb, cameraPosition, alphaEffect, gameTime, kandarPosition, false);
            level.drawFront(sb, cameraPosition, alphaEffect, gameTime, kandarPosition, false);
            level.drawAlphaFront(sb, gameTime, kandarPosition);
            level.drawLights(sb, alphaEffect, false, gameTime, kandarPosition);
            level.drawLights(sb, alphaEffect, true, gameTime, kandarPosition);

            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(TransitionPosition);
        }

        #endregion
    }
}
