using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// The gameplay screen, opened by Play Game through LoadingScreen. Esc (Start) opens the pause menu, whose Quit brings back the main menu.
    /// It loads level 1 and Kandar with the managers he needs (Engine drives him, his weapons and the enemies), and draws them through a camera that follows him.
    /// </summary>
    class Main : GameScreen
    {
        #region Fields

        ContentManager content;

        /// <summary>
        /// Names the level's folder and file: 1 loads Content/Levels/Livello1/Livello1.xml.
        /// </summary>
        int levelNumber = 1;
        /// <summary>
        /// The stretch of the level Kandar is in. LevelBonusManager can move it on by ref, and
        /// Respawn matches it against the lanterns.
        /// </summary>
        float levelPosition = 1f;
        Level level;
        /// <summary>
        /// Level.FromFile fills these through ref. Grounds is then passed by ref to the mobile
        /// platforms, the enemies, the bonuses and Engine.
        /// </summary>
        GroundTile[] groundsWalls, grounds, groundsHalf1, groundsHalf2;
        AlphaTestEffect alphaEffect;

        internal Player player;
        // Where Kandar starts level 1 (Player.SetUp puts him there too), and comes back with no lantern lit.
        static readonly Vector2 kandarStart = new Vector2(509, 300);
        internal Engine engine;
        internal EnemyManager enemies;
        internal LevelEventManager levelEvents;
        internal LevelBonusManager levelBonus;
        internal AudioManager audio;
        Cinemation cine;
        TextPointDraw txt;
        ImageViewer imageViewer;
        LightingManager fulmini;
        StatusBar statusBar;
        internal CharacterDialogScene charDialog;
        // The intro (cut scene 0) plays before level 1; null once it is over.
        internal CutScenesManager cutScenes;

        // The level's countdown (Engine counts what is left into the score at the level end).
        internal int passedSeconds = 0, timeMainMinutes = 5;
        float secondTime;

        // Camera: the world top-left of the screen, kept within the level's limits.
        internal Vector2 cameraPosition;
        float zoom = 1f;
        /// <summary>
        /// FollowCamera clamps cameraPosition to these: X in 0..27000 and Y in -2800..200, so the
        /// view can rise far above the level's origin but only 200 below it.
        /// </summary>
        float minCameraPositionX = 0, maxCameraPositionX = 27000, minCameraPositionY = -2800, maxCameraPositionY = 200;

        #endregion

        public Main()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #region Load

        public override void LoadContent()
        {
            // An existing ContentManager is kept if LoadContent runs again. UnloadContent unloads
            // everything it loaded.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            Game game = ScreenManager.Game;
            GraphicsDevice device = ScreenManager.GraphicsDevice;

            Art.Load(content);
            WeaponAudioManager.Load(content);
            Accelerometer.Initialize();
            // The menu's music and sound settings are copied here, once, at load time.
            audio = new AudioManager { musicOn = GameScreen.musicOn, soundOn = GameScreen.sfxOn };

            level = Level.FromFile(string.Format("Content/Levels/Livello{0}/Livello{0}.xml", levelNumber), levelNumber, content, device,
                ref groundsWalls, ref grounds, ref groundsHalf1, ref groundsHalf2, ScreenManager, ScreenManager.Font20);
            // This runs before EnemyManager takes grounds, so the enemies get the array with the
            // mobile platforms already set.
            level.SetMobilePlatforms(level, ref grounds);
            alphaEffect = new AlphaTestEffect(device);

            player = new Player(content, kandarStart, ScreenManager, ScreenManager.Font20, JumpButton, ShotButton, JumpKey, ShotKey);
            player.SetUp();
            cutScenes = new CutScenesManager();
            // Intro scene 0 belongs to level 1 and starts at Kandar's position.
            cutScenes.LoadContent(0, content, device, false);
            cutScenes.SetCutScene(null, player.Position, 0, 0);
            engine = new Engine(content);
            engine.SetUp();
            enemies = new EnemyManager(GetDifficulty, content, levelNumber, levelPosition, ref grounds, game);
            levelEvents = new LevelEventManager(game, content);
            levelEvents.LoadContent(game, device, content, levelNumber);
            levelEvents.LoadContentPlayer(game, device, content, levelNumber);
            levelBonus = new LevelBonusManager(content);
            levelBonus.Init(levelNumber, content, GetDifficulty);
            levelBonus.SetUp();
            cine = new Cinemation();
            txt = new TextPointDraw(ScreenManager.Font20);
            imageViewer = new ImageViewer(5);
            fulmini = new LightingManager();
            statusBar = new StatusBar();
            statusBar.LoadContent(content);
            charDialog = new CharacterDialogScene();
            charDialog.LoadContent(content);

            // Places the camera before the first Draw, which may come before any Update.
            FollowCamera(player.HeadPointScrolling);
        }

        public override void UnloadContent()
        {
            Game game = ScreenManager.Game;
            // Null once the intro is over, and by then it has already been unloaded.
            if (cutScenes != null)
                cutScenes.UnloadContent();
            player.ShutSounds();
            enemies.ShutEnemySounds();
            levelEvents.StopSounds(levelNumber);
            levelEvents.Dispose(levelNumber, game);
            enemies.UnloadEnemies(game);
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
                ReturnToMainMenu();
                return;
            }

            // Resume Game closes the pause menu without clearing the flag.
            if (!otherScreenHasFocus && !coveredByOtherScreen)
                ScreenManager.isPaused = false;

            // The particle systems are game components drawn over everything: hidden while the game is paused.
            bool paused = ScreenManager.isPaused || otherScreenHasFocus;
            // Set every frame, not only on pausing, because the intro (cutScenes not null) hides
            // them too.
            foreach (IGameComponent component in ScreenManager.Game.Components)
                if (component is ParticleSystem)
                    ((ParticleSystem)component).Visible = !paused && cutScenes == null;

            if (paused)
                return;

            // The intro: the shot key or Enter moves through its scenes.
            if (cutScenes != null)
            {
                cutScenes.Update(gameTime, 0, player, audio, ShotKey);
                if (cutScenes.isFinished)
                {
                    cutScenes.UnloadContent();
                    cutScenes = null;
                    // The intro turned Kandar around: level 1 starts him afresh.
                    player.SetUp();
                }
                return;
            }

            Viewport view = ScreenManager.GraphicsDevice.Viewport;
            // With no controlling player, the pad of player one is read.
            PlayerIndex index = ControllingPlayer ?? PlayerIndex.One;

            // The countdown runs while Kandar plays; from the boss's fall Engine counts it into points.
            if (player.IsAlive && !engine.isBossBeaten && (passedSeconds > 0 || timeMainMinutes > 0))
            {
                // The countdown stops at 0:00, so the clock never goes below zero.
                secondTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (secondTime >= 1f)
                {
                    // Subtracting instead of zeroing keeps the part past the second: a 1.02 s sum
                    // leaves 0.02 s for the next one.
                    secondTime -= 1f;
                    // Borrows a minute when the seconds run out: 5:00 becomes 4:59, and 1:00
                    // becomes 0:59.
                    if (--passedSeconds < 0)
                    {
                        passedSeconds = 59;
                        timeMainMinutes--;
                    }
                }
            }

            // The Mago beaten, the gods speak; when they are done the demo's level 1 ends through Engine.
            if (enemies.mago.isBossBeaten && !charDialog.charDialogPlayed[0])
            {
                // Set before loading, so the dialog starts only once.
                charDialog.charDialogPlayed[0] = true;
                charDialog.LoadSpecificDialog((int)DialogSceneNumber.DIO_DOPO_MAGO_LIVELLO_1, player.armourWear, 0.5f, 5f);
            }
            if (charDialog.isOnAir)
            {
                charDialog.Update(gameTime, ShotKey);
                if (charDialog.completed)
                {
                    charDialog.isOnAir = false;
                    engine.isBossBeaten = true;
                }
            }

            // Before Engine: it places the bonuses Kandar collides with this frame.
            levelBonus.Update(gameTime, player, ref levelPosition, cine, txt, ref grounds, audio, levelNumber, grounds.Length);
            engine.Update(levelNumber, levelPosition, player, gameTime, Keyboard.GetState(), GamePad.GetState(index), TouchPanel.GetState(),
                maxCameraPositionX, maxCameraPositionY, minCameraPositionX, zoom, ref passedSeconds, ref timeMainMinutes, cameraPosition,
                Accelerometer.GetState(), ScreenManager.Game.Window.CurrentOrientation, ref grounds, ref groundsWalls, enemies, levelEvents, fulmini,
                cine, imageViewer, txt, levelBonus, GetDifficulty, godmode, charDialog.isOnAir, audio);
            levelEvents.Update(levelNumber, player, gameTime, cine, fulmini, false, charDialog.isOnAir, false, audio);
            fulmini.Update(gameTime);
            if (player.isInSmartBomb)
            {
                enemies.DoSmartBombOnEnemies(txt, player, cameraPosition, cine, WeaponAudioManager.CommonBulletHitSoundInstance, audio);
                // Cleared after the enemies took the hit, so one smart bomb strikes them once.
                player.isInSmartBomb = false;
            }

            // The score counted at the level's end, or no life left: the demo returns to the main menu.
            if (engine.isScoreCounted)
            {
                ReturnToMainMenu();
                return;
            }
            // A life lost: Kandar floats away, then comes back at the last lantern he lit.
            if (!player.IsAlive && player.PlayDead(gameTime, cameraPosition.Y))
            {
                // Checked only once the float away is over: with no life left the demo ends
                // instead of respawning.
                if (player.lives <= 0)
                {
                    ReturnToMainMenu();
                    return;
                }
                Respawn(gameTime);
            }

            // Runs after a possible respawn, so the level updates around the camera's new place.
            level.update(cameraPosition, view, zoom != 1f, zoom, player.Position);
            level.moveMobilePlatforms(ScreenManager.SpriteBatch, (float)gameTime.ElapsedGameTime.TotalSeconds);
            level.updateOffingPlatforms(player.HitBox);
            // While Kandar floats away, the camera stays put.
            if (player.IsAlive)
                FollowCamera(player.HeadPointScrolling);
            // After the camera moved: the HUD's world positions follow it.
            statusBar.Update(gameTime, player.weaponToLaunch, player.magicMarbleWear, cameraPosition,
                player.manaCharged >= player.maxManaCharge || player.armourWear > 1, view);
        }

        void Respawn(GameTime gameTime)
        {
            // Kandar respawns at the lantern of the current stretch, and the last match in the
            // list wins. With no lantern, or none matching, he goes back to the start of level 1.
            Vector2 start = kandarStart;
            if (levelBonus.lanterna != null)
                foreach (Lanterna lanterna in levelBonus.lanterna)
                    if (lanterna.levelPosition == levelPosition)
                        start = lanterna.position;
            player.Reset(start);
            enemies.ResetEnemies(gameTime, levelNumber, levelPosition, player, GetDifficulty);
            levelBonus.Reset(levelNumber);
            level.resetPlatforms();
            cine.SetUp();
            txt.SetUp();
            FollowCamera(player.HeadPointScrolling);
        }

        void ReturnToMainMenu()
        {
            // isPaused lives on ScreenManager and would outlast this screen.
            ScreenManager.isPaused = false;
            audio.StopMusic();
            LoadingScreen.Load(ScreenManager, false, null, new MainMenuScreen());
        }

        // Puts the target at the centre of the screen, within the camera limits.
        void FollowCamera(Vector2 target)
        {
            Viewport view = ScreenManager.GraphicsDevice.Viewport;
            // With a 1280-wide viewport at zoom 1, a target at X 2000 puts the camera at 1360.
            cameraPosition.X = MathHelper.Clamp(target.X - view.Width / (2 * zoom), minCameraPositionX, maxCameraPositionX);
            cameraPosition.Y = MathHelper.Clamp(target.Y - view.Height / (2 * zoom), minCameraPositionY, maxCameraPositionY);
        }

        public override void HandleInput(InputState input)
        {
            // Sounds are stopped here because Update returns early while paused and would leave
            // them playing.
            if (input.IsPauseGame(ControllingPlayer))
            {
                ScreenManager.isPaused = true;
                player.ShutSounds();
                enemies.ShutEnemySounds();
                levelEvents.StopSounds(levelNumber);
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            SpriteBatch sb = ScreenManager.SpriteBatch;
            Vector2 kandarPosition = player.Position;
            // False while paused, which freezes the animations of everything drawn below.
            bool animating = !ScreenManager.isPaused;
            // The translation comes before the scale: world points are shifted by the camera
            // first, then zoomed about the screen's top-left.
            Matrix camera = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, 0) * Matrix.CreateScale(zoom);

            // The intro draws alone over the cleared screen.
            if (cutScenes != null)
            {
                cutScenes.Draw(sb, gameTime, player, camera);
                return;
            }

            // Each level pass opens its own SpriteBatch with the layer's camera.
            level.draw(sb, cameraPosition, gameTime, kandarPosition, null, 0);
            level.drawAlpha(sb, gameTime, kandarPosition);
            level.drawCollision(sb, cameraPosition, gameTime, kandarPosition, null);

            // The world: bonuses, enemies, Kandar with his weapons and familiars, the effects.
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera);
            levelBonus.Draw(sb, gameTime, animating);
            enemies.Draw(sb, gameTime, cameraPosition, animating);
            enemies.DrawHit(sb, gameTime, cameraPosition, animating);
            enemies.DrawFront(sb, gameTime, cameraPosition, animating);
            player.DrawWeapons(gameTime, sb, false, animating);
            player.DrawAura(sb, gameTime, animating);
            player.Draw(gameTime, sb, animating, charDialog.isOnAir);
            player.DrawFamiglio(gameTime, sb, animating);
            player.DrawWeapons(gameTime, sb, true, animating);
            player.DrawSymbols(sb, gameTime, animating);
            cine.Draw(sb, gameTime, animating);
            levelBonus.DrawAttractive(sb, gameTime, animating);
            txt.DrawText(sb, gameTime, false);
            cine.DrawFront(sb, gameTime, animating);
            fulmini.Draw(sb);
            sb.End();

            // A separate additive pass, so the glows brighten the world already drawn beneath
            // them.
            sb.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, camera);
            player.DrawAdditiveWeapons(gameTime, sb, animating);
            player.DrawAdditiveFrontWeapons(gameTime, sb, animating);
            enemies.DrawFrontWeapons(sb, gameTime, cameraPosition, animating);
            sb.End();

            // Its own pass, so these weapons lie over the additive glow.
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera);
            player.DrawOverAlphaWeapons(gameTime, sb, animating);
            sb.End();

            // Level layers in front of Kandar and the enemies come next, then the lights.
            level.drawIsInFront(sb, cameraPosition, alphaEffect, gameTime, kandarPosition, false);
            level.drawFront(sb, cameraPosition, alphaEffect, gameTime, kandarPosition, false);
            level.drawAlphaFront(sb, gameTime, kandarPosition);
            level.drawLights(sb, alphaEffect, false, gameTime, kandarPosition);
            level.drawLights(sb, alphaEffect, true, gameTime, kandarPosition);

            levelEvents.DrawParticles(sb, gameTime, levelNumber, cameraPosition, zoom != 1f, zoom);

            // The HUD: StatusBar keeps its positions in world coordinates (Update adds the camera).
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera);
            statusBar.DrawShadow(sb, player);
            statusBar.Draw(gameTime, sb, animating, player);
            sb.End();

            // What StatusBar leaves out: score, lives, the countdown, and the time bonus while Engine counts it; the gods' dialog.
            sb.Begin();
            // D9 pads the score to nine digits and D2 pads the seconds to two. For example, 1234
            // points, 3 lives and 4:05 read "000001234   x3   4:05".
            sb.DrawString(ScreenManager.Font20, string.Format("{0:D9}   x{1}   {2}:{3:D2}", player.scorePoints, player.lives, timeMainMinutes, passedSeconds),
                new Vector2(880, 20), Color.White);
            if (engine.isCountingScoreAtLevelEnd)
                sb.DrawString(ScreenManager.Font20, "BONUS " + engine.strBonusLevelScore, new Vector2(560, 300), Color.Yellow);
            if (charDialog.isOnAir)
                charDialog.Draw(gameTime, sb, new Vector2(128, 520), ScreenManager.Font20);
            sb.End();

            // Darkens the whole frame while the screen fades in or out.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(TransitionPosition);
        }

        #endregion
    }
}
