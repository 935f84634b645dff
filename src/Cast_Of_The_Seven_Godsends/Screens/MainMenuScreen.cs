/*
 * Runs the title menu. It builds five image-backed entries and loads the backdrop art, the looping
 * sea and light animations, three demo videos and a bloom component. It also reads the player's
 * settings from the executable's config file into shared settings properties. Each Update advances
 * two timers; after ten idle seconds it starts the next demo in rotation and sets the
 * ScreenManager's attract flag, and Draw checks that flag to choose between the full-screen video
 * and the layered, glowing backdrop. Any key or the first pad's X button resets the idle countdown
 * and stops a playing demo, and Exit asks for confirmation before closing the game.
 */
#region Using Statements
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Configuration;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Cast_Of_The_Seven_Godsends
{

    /// <summary>
    /// The main menu screen
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields
        // Animations

        Video videoAttract1;
        Video videoAttract2;
        Video videoAttract3;

        /// <summary>
        /// Index 0 to 2 of the demo to play. It is incremented before each start, so the first demo
        /// shown is videoAttract2, then videoAttract3, then it wraps past 2 back to 0 for
        /// videoAttract1.
        /// </summary>
        int videoToPlay = 0;

        VideoPlayer player;
        /// <summary>
        /// Last frame fetched from the player. It is kept between draws, so once playback stops the
        /// previous frame is still drawn while the attract flag remains set.
        /// </summary>
        Texture2D videoTexture;

        Texture2D bgTexture;

        Texture2D fondoCastleTexture;
        Texture2D fondoVillainsTexture;

        /// <summary>
        /// Idle seconds summed in Update. Input, the end of a demo or a drawing failure resets it,
        /// and passing maxTimeBeforeShowVideo (10) starts a demo.
        /// </summary>
        float timeBeforeShowVideo = 0f;
        float maxTimeBeforeShowVideo = 10f;

        /// <summary>
        /// Cycles from 0 to just over 1 second. Draw shows the attract banner only while it is
        /// below 0.8, so the banner blinks about 0.8 s on and 0.2 s off.
        /// </summary>
        float timeBeforeShowAttractText = 0f;
        float maxTimeBeforeShowAttractText = 1f;

        MenuEntry playGameMenuEntry;
        MenuEntry purchaseGameMenuEntry;
        MenuEntry howToMenuEntry;
        MenuEntry optionsMenuEntry;
        MenuEntry exitMenuEntry;

        /// <summary>
        /// Each player drives one Animation in Draw; the five sea players are drawn side by side
        /// along the same row.
        /// </summary>
        AnimationPlayer spriteMare1;
        AnimationPlayer spriteMare2;
        AnimationPlayer spriteMare3;
        AnimationPlayer spriteMare4;
        AnimationPlayer spriteMare5;
        AnimationPlayer spriteRiflessi;
        AnimationPlayer spriteMagoLight;
        AnimationPlayer spriteCastleLight;



        /// <summary>
        /// Created in LoadContent, each from one texture plus the two values passed there: 0.4 for
        /// the sea strips, 0.3 for the reflections and 0.2 for both lights.
        /// </summary>
        Animation mare1Animation;
        Animation mare2Animation;
        Animation mare3Animation;
        Animation mare4Animation;
        Animation mare5Animation;
        Animation riflessiAnimation;
        Animation magoLightAnimation;
        Animation castleLightAnimation;


        Texture2D logoStoreTexture;


        /// <summary>
        /// Destination for the demo video and the villains overlay, so both are stretched to
        /// 1280x720 whatever the viewport size.
        /// </summary>
        Rectangle screen = new Rectangle(0, 0, 1280, 720);



        BloomComponent bloom;

        /// <summary>
        /// Sized to the viewport in LoadContent. The glow pass leaves its result here, and Draw
        /// adds it over the finished backdrop.
        /// </summary>
        RenderTarget2D bloomTarget;
        /// <summary>
        /// Cached in Update because Draw receives no such flags and must skip all drawing while
        /// another screen is on top.
        /// </summary>
        bool anotherScreenHasFocus;
        bool coveredByOtherScreens;

        static Random random = new Random();

        #endregion

        #region Initialization
        /// <summary>
        /// Konstruktor
        /// </summary>
        public MainMenuScreen()
            : base("", new Texture2D[] { })
        {

            // If ScreenManager is still null at this point, LoadContent stops right after
            // base.LoadContent and loads nothing.
            LoadContent();

            // Create our menu entries.
            playGameMenuEntry = new MenuEntry("Play Game");
            // Unlike the other four entries, this one is not flagged as an image here; LoadContent
            // sets its flag together with its texture.
            purchaseGameMenuEntry = new MenuEntry("Purchase Game");
            howToMenuEntry = new MenuEntry("How To Play");
            optionsMenuEntry = new MenuEntry("Options");
            exitMenuEntry = new MenuEntry("Exit");

            // Only the flags are set here; the textures are assigned in LoadContent.
            playGameMenuEntry.isImage = true;
            howToMenuEntry.isImage = true;
            optionsMenuEntry.isImage = true;
            exitMenuEntry.isImage = true;

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            purchaseGameMenuEntry.Selected += PurchaseGameMenuEntrySelected;
            howToMenuEntry.Selected += HowToMenuSelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            // Exit goes through the overridden OnCancel below, so it shows the same confirmation
            // box.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(purchaseGameMenuEntry);
            MenuEntries.Add(howToMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// Carica le texture
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();


            // Everything below needs the game's content manager and graphics device, both reached
            // through ScreenManager.
            if (ScreenManager == null)
                return;

            // Chiede il GC alla ScreenManager
            ContentManager gameContent = this.ScreenManager.Game.Content;

            // RenderTarget 
            bloomTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, ScreenManager.GraphicsDevice.Viewport.Width,
                 ScreenManager.GraphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.DiscardContents);

            // The high-quality flag is true only when GFXQuality is Maximum. The config file is
            // read further down in this same method, so this uses whatever GFXQuality held before
            // the call.
            bloom = new BloomComponent(this.ScreenManager.Game, GFXQuality == GFXquality.Maximum);

            // Aggiunte bloom per l'effetto luce
            ScreenManager.Game.Components.Add(bloom);


            // sfondo
            bgTexture = gameContent.Load<Texture2D>("Graphics/Screens/FondoMainMenu");

            // Store logo
            logoStoreTexture = gameContent.Load<Texture2D>("Graphics/Screens/SteamLogo64x64");

            // Each entry gets its own texture to draw in place of its text.
            playGameMenuEntry.isImage = true;
            playGameMenuEntry.image = gameContent.Load<Texture2D>("Graphics/Screens/MenuEntryStart");

            purchaseGameMenuEntry.isImage = true;
            purchaseGameMenuEntry.image = gameContent.Load<Texture2D>("Graphics/Screens/Purchase");

            howToMenuEntry.isImage = true;
            howToMenuEntry.image = gameContent.Load<Texture2D>("Graphics/Screens/HowToPlay");

            optionsMenuEntry.isImage = true;
            optionsMenuEntry.image = gameContent.Load<Texture2D>("Graphics/Screens/MenuEntryOptions");

            exitMenuEntry.isImage = true;
            exitMenuEntry.image = gameContent.Load<Texture2D>("Graphics/Screens/MenuEntryExit");

            // Clears the shared flag so the menu starts in backdrop mode rather than video mode.
            ScreenManager.isAttractModePlaying = false;

            // Plays the demos; it is disposed in UnloadContent.
            player = new VideoPlayer();


            videoAttract1 = gameContent.Load<Video>("Videos/AttractDemo");
            videoAttract2 = gameContent.Load<Video>("Videos/AttractDemo2");
            videoAttract3 = gameContent.Load<Video>("Videos/AttractDemo3");

            fondoCastleTexture = gameContent.Load<Texture2D>("Graphics/Screens/FondoCastle");
            fondoVillainsTexture = gameContent.Load<Texture2D>("Graphics/Screens/FondoVillains");

            // Eight animations: five sea strips drawn in a row, the water reflections, the wizard
            // light and the castle light.
            mare1Animation = new Animation(gameContent.Load<Texture2D>("Graphics/Screens/Mare1"), 0.4f, true);
            mare2Animation = new Animation(gameContent.Load<Texture2D>("Graphics/Screens/Mare2"), 0.4f, true);
            mare3Animation = new Animation(gameContent.Load<Texture2D>("Graphics/Screens/Mare3"), 0.4f, true);
            mare4Animation = new Animation(gameContent.Load<Texture2D>("Graphics/Screens/Mare4"), 0.4f, true);
            mare5Animation = new Animation(gameContent.Load<Texture2D>("Graphics/Screens/Mare5"), 0.4f, true);
            riflessiAnimation = new Animation(gameContent.Load<Texture2D>("Graphics/Screens/FondoRiflessi"), 0.3f, true);
            magoLightAnimation = new Animation(gameContent.Load<Texture2D>("Graphics/Screens/FondoMagoLight"), 0.2f, true);
            castleLightAnimation = new Animation(gameContent.Load<Texture2D>("Graphics/Screens/FondoCastleLight"), 0.2f, true);


            spriteMare1 = new AnimationPlayer();
            spriteMare2 = new AnimationPlayer();
            spriteMare3 = new AnimationPlayer();
            spriteMare4 = new AnimationPlayer();
            spriteMare5 = new AnimationPlayer();
            spriteRiflessi = new AnimationPlayer();
            spriteCastleLight = new AnimationPlayer();

            // Impostazioni
            string exeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The config path is built next to the executing assembly and opened as a mapped exe
            // configuration, so settings are read from that file by name rather than from the
            // default config lookup.
            string configPath = Path.Combine(exeFolder, "Cast_Of_The_Seven_Godsends.exe.config");

            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = configPath;
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            // Fullscreen?
            KeyValueConfigurationElement keyValue = config.AppSettings.Settings["fullscreen"];
            // Every key read below must exist in the file; a missing key gives a null element, and
            // reading its Value throws.
            String fullscreen = keyValue.Value;
            // Antialiasing ON/OFF
            keyValue = config.AppSettings.Settings["antialiasing"];
            String antialiasing = keyValue.Value;
            // GFX Quality
            keyValue = config.AppSettings.Settings["bloom"];
            String bloomSetting = keyValue.Value;
            // Difficoltà
            keyValue = config.AppSettings.Settings["difficulty"];
            String diff = keyValue.Value;

            keyValue = config.AppSettings.Settings["music"];
            String music = keyValue.Value;

            keyValue = config.AppSettings.Settings["sound"];
            String sound = keyValue.Value;

            // Pulsanti
            keyValue = config.AppSettings.Settings["shotbutton"];
            String shotButton = keyValue.Value;
            keyValue = config.AppSettings.Settings["jumpbutton"];
            String jumpButton = keyValue.Value;
            keyValue = config.AppSettings.Settings["shotkey"];
            String shotKey = keyValue.Value;
            keyValue = config.AppSettings.Settings["jumpkey"];
            String jumpKey = keyValue.Value;
            // Values are compared in lower case, so "ON" and "On" both count; any other value,
            // including an empty one, switches the option off.
            if (fullscreen.ToLower() == "on")
                Fullscreen = true;
            else
                Fullscreen = false;

            if (antialiasing.ToLower() == "on")
                Aliasing = true;
            else
                Aliasing = false;


            // Unlike the on/off options, an unrecognised bloom value leaves GFXQuality unchanged,
            // because only a matching branch assigns it. For example, "MAX" gives Maximum, but
            // "high" keeps the previous quality.
            if (bloomSetting.ToLower() == "max")
                GFXQuality = GFXquality.Maximum;

            if (bloomSetting.ToLower() == "mild")
                GFXQuality = GFXquality.Mild;

            if (bloomSetting.ToLower() == "none")
                GFXQuality = GFXquality.None;

            // Difficoltà
            if (diff.ToLower() == "e")
                GetDifficulty = Difficulty.Easy;

            // Difficulty uses single-letter codes: e, n, h and r give Easy, Normal, Hard and
            // Retrogamer. Any other letter keeps the current difficulty.
            if (diff.ToLower() == "n")
                GetDifficulty = Difficulty.Normal;

            if (diff.ToLower() == "h")
                GetDifficulty = Difficulty.Hard;

            if (diff.ToLower() == "r")
                GetDifficulty = Difficulty.Retrogamer;

            // Musica/SFX
            if (music.ToLower() == "on")
                GameScreen.musicOn = true;
            else
                GameScreen.musicOn = false;

            // These are static on GameScreen, so the music and sound choices are shared by every
            // screen.
            if (sound.ToLower() == "on")
                GameScreen.sfxOn = true;
            else
                GameScreen.sfxOn = false;



            // The type converters parse enum member names, for example "A" into Buttons.A or
            // "Space" into Keys.Space. A name that matches no member makes the conversion throw.
            var converterButtons = TypeDescriptor.GetConverter(typeof(Buttons));
            ShotButton = (Buttons)(converterButtons.ConvertFromString(shotButton));
            JumpButton = (Buttons)(converterButtons.ConvertFromString(jumpButton));
            var converterKeyboards = TypeDescriptor.GetConverter(typeof(Keys));
            ShotKey = (Keys)(converterKeyboards.ConvertFromString(shotKey));
            JumpKey = (Keys)(converterKeyboards.ConvertFromString(jumpKey));



            // Apply modified settings
            if (this.ScreenManager.graphics.IsFullScreen != Fullscreen)
            {
                // The mode is changed only when it differs, which avoids a needless ApplyChanges
                // on every load.
                this.ScreenManager.graphics.IsFullScreen = Fullscreen;
                this.ScreenManager.graphics.ApplyChanges();

            }



        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Removes the bloom from the game's component list before disposing it, so the game no
            // longer holds a disposed component.
            ScreenManager.Game.Components.Remove(bloom);

            // distrugge la luce del bloom
            if (bloom != null)
            {
                bloom.Dispose();
                bloom = null;
            }


            if (bloomTarget != null)
                bloomTarget.Dispose();

            // Cleared so that no later draw can reuse the disposed target.
            bloomTarget = null;

            // Releases the demo player created in LoadContent.
            player.Dispose();


        }



        #endregion

        #region Handle Input

        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Replaces the menu with a loading screen that brings up the Main gameplay screen for
            // the player who chose the entry.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[] { new Main() });

        }

        void PurchaseGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                // Opens the store page through the shell, which uses the default browser, and then
                // exits the game. If the launch throws, the exception is swallowed, Exit is never
                // reached and the menu stays open.
                Process.Start(new ProcessStartInfo("http://store.steampowered.com/app/STEAM_APP_ID") { UseShellExecute = true });
                ScreenManager.Game.Exit();
            }
            catch (Exception)
            {
            }

        }

        void HowToMenuSelected(object sender, PlayerIndexEventArgs e)
        {
            // Pushed on top of this menu, which stays underneath. While the new screen has focus,
            // Update returns early and Draw draws nothing.
            ScreenManager.AddScreen(new HowToPlayScreen(), e.PlayerIndex);
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Works the same way as How To Play: the options screen sits above this menu until it
            // closes.
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }


        void WorldMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }


        /// <summary>
        /// Update dello schermo
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Stored before anything else so Draw can see this frame's focus state.
            anotherScreenHasFocus = otherScreenHasFocus;
            coveredByOtherScreens = coveredByOtherScreen;

            // Update della ScreenManager
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // While another screen has focus, neither timer advances, so the idle countdown pauses
            // behind dialogs and submenus.
            if (otherScreenHasFocus)
                return;



            // Update del bloom
            ((IUpdateable)bloom).Update(gameTime);

            // Video attract

            timeBeforeShowVideo = timeBeforeShowVideo + (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Both timers use the same elapsed time, so they stay in step.
            timeBeforeShowAttractText = timeBeforeShowAttractText + (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Wraps the blink timer back to 0 once it passes 1 second.
            if (timeBeforeShowAttractText > maxTimeBeforeShowAttractText)
                timeBeforeShowAttractText = 0f;


            // Starts a demo only when none is already running. The shared flag then switches Draw
            // to video mode.
            if (timeBeforeShowVideo > maxTimeBeforeShowVideo && ScreenManager.isAttractModePlaying == false)
            {
                ScreenManager.isAttractModePlaying = true;
                // Get the next video in a circular list.

                videoToPlay++;

                // Wraps the rotation index: after 2 it returns to 0.
                if (videoToPlay > 2)
                    videoToPlay = 0;

                // Stops any previous playback before the new demo starts.
                player.Stop();

                // Play it!
                if (videoToPlay == 0)
                    player.Play(videoAttract1);
                else if (videoToPlay == 1)
                    player.Play(videoAttract2);
                else
                    player.Play(videoAttract3);
            }

            TimeSpan durata;

            // A playback position that reaches the clip's duration ends the demo: the flag is
            // cleared and the countdown restarts from zero.
            if (player.State == MediaState.Playing)
            {
                if (videoToPlay == 0)
                    durata = videoAttract1.Duration;
                else if (videoToPlay == 1)
                    durata = videoAttract2.Duration;
                else
                    durata = videoAttract3.Duration;

                if (player.PlayPosition >= durata)
                {
                    ScreenManager.isAttractModePlaying = false;
                    timeBeforeShowVideo = 0f;
                }
            }

            // Covers demos stopped another way while the flag is still set. For example, a key
            // press stops the player in one frame, and the next Update lands here and returns the
            // menu to backdrop mode.
            if (player.State == MediaState.Stopped && ScreenManager.isAttractModePlaying == true)
            {

                ScreenManager.isAttractModePlaying = false;
                timeBeforeShowVideo = 0f;

            }

            // A key counts as pressed when more than one key is down, or when the first reported
            // key is not Keys.None.
            bool anyKeyPressed = false;
            KeyboardState keyboardState = Keyboard.GetState();

            if (keyboardState.GetPressedKeys().Length > 1)
                anyKeyPressed = true;

            if (keyboardState.GetPressedKeys().Length > 0)
                if (keyboardState.GetPressedKeys()[0] != Keys.None)
                    anyKeyPressed = true;


            // Only player one's X button counts on the gamepad. Any counted input restarts the
            // idle countdown and stops a demo that is playing.
            if (anyKeyPressed || GamePad.GetState(PlayerIndex.One).Buttons.X == ButtonState.Pressed)
            {
                timeBeforeShowVideo = 0f;
                if (player.State == MediaState.Playing)
                    player.Stop();

            }




        }

        #endregion


        #region Draw
        /// <summary>
        /// Draw the screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            // Returning here also skips base.Draw, so the menu entries are not drawn either while
            // another screen covers or holds focus.
            if (anotherScreenHasFocus || coveredByOtherScreens)
                return;

            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;



            // Video mode: draws the demo frame full screen plus the overlay text instead of the
            // backdrop.
            if (ScreenManager.isAttractModePlaying == true)
            {

                try
                {


                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                    // A new frame is fetched only while the player is not stopped; otherwise the
                    // texture from the last fetch is drawn again.
                    if (player.State != MediaState.Stopped)
                        videoTexture = player.GetTexture();


                    if (videoTexture != null)
                    {
                        // Drawn tne video.


                        spriteBatch.Draw(videoTexture, screen, Color.White);

                    }


                    // The banner is drawn only during the first 0.8 s of each blink cycle.
                    if (timeBeforeShowAttractText < 0.8f)
                        spriteBatch.DrawString(ScreenManager.Font20, "- ATTRACT MODE -",
                             new Vector2(500, 350), Color.Yellow);

                    // Drawn every frame in video mode, unlike the blinking banner.
                    spriteBatch.DrawString(ScreenManager.Font20, "(C) Copyright DorteTor 2015 - All rights reserved",
                             new Vector2(260, 100), Color.Yellow);


                    spriteBatch.End();


                }
                catch (Exception ex)
                {
                    // Any failure while drawing the video clears the flag and both timers, so the
                    // next frame draws the backdrop and the countdown starts over.
                    ScreenManager.isAttractModePlaying = false;
                    timeBeforeShowVideo = 0f;
                    timeBeforeShowAttractText = 0f;
                    System.Diagnostics.Debug.WriteLine("Exception playing Video " + ex.ToString());
                }
            }
            else
            {
                // codice originale

                // Attiva render targets
                spriteBatch = this.ScreenManager.SpriteBatch;

                // Glow pass: the wizard light is drawn additively after BeginDraw, and
                // DrawFixedGlow leaves the blurred result in bloomTarget.
                bloom.BeginDraw();



                // lanterne sul fondo
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, SamplerState.LinearWrap, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.Identity);

                // Four additive draws of the same frame stack its brightness before the blur. Only
                // the last call passes true.
                spriteMagoLight.PlayAnimation(magoLightAnimation);
                spriteMagoLight.Draw(gameTime, spriteBatch, new Vector2(0, 0), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), false);
                spriteMagoLight.Draw(gameTime, spriteBatch, new Vector2(0, 0), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), false);
                spriteMagoLight.Draw(gameTime, spriteBatch, new Vector2(0, 0), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), false);
                spriteMagoLight.Draw(gameTime, spriteBatch, new Vector2(0, 0), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), true);




                // blur
                bloom.DrawFixedGlow(gameTime, ref bloomTarget, Matrix.Identity, 2f, 2, 2, 2);


                // Closes the glow batch. The render target is then reset to the back buffer and
                // cleared before the visible scene is drawn.
                spriteBatch.End();

                // Fine render target

                // Ripristina rendering
                ScreenManager.GraphicsDevice.SetRenderTarget(null);

                // Pulisce il backbuffer
                ScreenManager.GraphicsDevice.Clear(Color.Transparent);


                // In Immediate mode each draw lands in call order, so the layers go back to front:
                // background, sea, wizard light, castle, castle lights and villains overlay.
                // Moving a call changes what covers what. Every tint puts TransitionAlpha in all
                // three channels, so the layers darken together during screen transitions.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                // prima main texture
                spriteBatch.Draw(bgTexture, Vector2.Zero, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

                // mare
                spriteMare1.PlayAnimation(mare1Animation);
                // The sea tiles sit at x = 0, 256, 512, 768 and 1024 along y = 466.
                spriteMare1.Draw(gameTime, spriteBatch, new Vector2(0, 466), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), true);
                spriteMare2.PlayAnimation(mare2Animation);
                spriteMare2.Draw(gameTime, spriteBatch, new Vector2(256, 466), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), true);
                spriteMare3.PlayAnimation(mare3Animation);
                spriteMare3.Draw(gameTime, spriteBatch, new Vector2(512, 466), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), true);
                spriteMare4.PlayAnimation(mare4Animation);
                spriteMare4.Draw(gameTime, spriteBatch, new Vector2(768, 466), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), true);
                spriteMare5.PlayAnimation(mare5Animation);
                spriteMare5.Draw(gameTime, spriteBatch, new Vector2(1024, 466), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), true);

                // lanterne sul fondo
                spriteMagoLight.PlayAnimation(magoLightAnimation);
                spriteMagoLight.Draw(gameTime, spriteBatch, new Vector2(0, 0), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), true);


                // castello distante
                spriteBatch.Draw(fondoCastleTexture, new Vector2(480, 120), new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

                // luci del castello
                spriteCastleLight.PlayAnimation(castleLightAnimation);
                spriteCastleLight.Draw(gameTime, spriteBatch, new Vector2(768, 256), 0f,
                               SpriteEffects.None, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha), true);

                // The overlay is stretched to the 1280x720 screen rectangle and drawn last, so it
                // covers all earlier layers.
                spriteBatch.Draw(fondoVillainsTexture, screen, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

                spriteBatch.End();


                // Bloom target rendering
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);


                // Adds the glow over the finished scene, stretched to the current viewport size.
                spriteBatch.Draw(bloomTarget, new Rectangle(0, 0, this.ScreenManager.GraphicsDevice.Viewport.Width, this.ScreenManager.GraphicsDevice.Viewport.Height), Color.White);
                spriteBatch.End();

                // Default batch for the store logo, drawn from its 64x64 source rectangle at half
                // scale, and the credits line, also at half scale.
                spriteBatch.Begin();

                // Steam store logo
                spriteBatch.Draw(logoStoreTexture, new Vector2(720, 470), new Rectangle(0, 0, 64, 64), new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha, TransitionAlpha),
                                     0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);

                spriteBatch.DrawString(this.ScreenManager.Font26, "DorteTor, QuaviTia, PritaRo., 2015",
                        new Vector2(800, 700), Color.Yellow, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);

                // The menu entries drawn by base.Draw after this point appear above the video or
                // the backdrop.
                spriteBatch.End();

            }


            // Il codice del main menu
            base.Draw(gameTime);


        }


        #endregion
        #region Utility

        protected override void OnCancel(PlayerIndex playerIndex)
        {

            // Replaces the base cancel behaviour: rather than closing at once, it asks for
            // confirmation.
            const string message = "Are you sure you want to exit?";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            // Only acceptance is handled here; nothing in this class reacts to declining, so the
            // menu stays as it was.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);

        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {

            // Closes the whole game once the player confirms.
            ScreenManager.Game.Exit();



        }

        #endregion
    }

}
