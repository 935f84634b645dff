/*
 * Runs scripted cut scenes: an intro run of four timed scenes, and an ending run made of an
 * optional full-screen video, then four more scenes that close on either a firework ending or a
 * pulsing-glow ending. LoadContent must run first and decides which assets exist, based on the
 * level number and on whether the emperor movie is wanted. SetCutScene then resets positions and
 * flags, and the caller invokes Update and Draw every frame until isFinished becomes true. Update
 * advances the timers and writes the position fields and mustDraw flags, and Draw reads them to
 * build the frame. Scene changes share one fade: ExitScreen darkens colorFade to black and
 * advances sceneNumber, and EnterScreen brightens it and restarts the timers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;


namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Holds every asset, flag and timer for one cut scene run, so one instance is reused across
    /// scenes by advancing sceneNumber instead of being recreated.
    /// </summary>
    class CutScenesManager
    {
        
        
        // OOOOOOOO8 FEEEEEEEEEEEEEEEEEWWWWWWWWWWWWWWWWWWWWWWWWW OOOOOOOOOOOO
        //FIREWORK

        class fireWork 
        {
            /// <summary>
            /// Selects the colour and explosion animation: 0, 1 and 2 map to the blue, red and
            /// yellow branches in SetCutScene and UpdateFireWorks, and any other value matches none
            /// of them.
            /// </summary>
            public int intColor;
            public Color color;            
            /// <summary>
            /// Current screen position; Y decreases as the firework rises.
            /// </summary>
            public Vector2 pos;
            /// <summary>
            /// Launch target; once pos.Y reaches dest.Y the firework bursts and is respawned. X
            /// matches pos.X, so the flight is vertical.
            /// </summary>
            public Vector2 dest;
            /// <summary>
            /// Plays the rising shot animation while the firework climbs.
            /// </summary>
            public AnimationPlayer sprite;
            /// <summary>
            /// Explosion player that is handed to cine when the firework bursts.
            /// </summary>
            public AnimationPlayer spriteExpl;
            /// <summary>
            /// Whole-number explosion scale drawn from n.Next(1, 4), so 1, 2 or 3.
            /// </summary>
            public float scale;
            /// <summary>
            /// Pixels climbed per UpdateFireWorks call, so the rise speed depends on how often Draw
            /// runs.
            /// </summary>
            public float speed;

        }

        //VETTORE DEI FIREWORK
        private int MAX_FIREWORKS = 20;
        /// <summary>
        /// Created only by SetCutScene for cut scene 8, so UpdateFireWorks and the final-scene Draw
        /// path need that call first.
        /// </summary>
        private List<fireWork> fireWorks; // Vector of Fireworks

        //  F E E E E E E E E E E E E W W W W W W W W W W W W W W W W W W W W W W W W W W       O O O O O O O O O O O O O O O 
        //-------------------------------------------------------------------------------------

        static Random n = new Random();




        /// <summary>
        /// Ensures the ending video is started only once per SetCutScene; the flag is set even when
        /// Play was skipped because the player was not stopped.
        /// </summary>
        bool isVideoEndingPlayed = false;
        /// <summary>
        /// Also chooses the ending in Draw: when true the firework scene is drawn, and when false
        /// the bad-ending textures are drawn.
        /// </summary>
        bool videoEmpPlayed;
        
        // VIDEO INTRODUTTIVO DELL'IMPERATORE
        Video videoEmp;
        // VIDEO CASTELLO DISTRUTTO
        Video videoEnd;
        /// <summary>
        /// Created only in the non-zero-level branch of LoadContent, so the video paths need
        /// LoadContent with a level other than 0.
        /// </summary>
        VideoPlayer player;
        //Texture2D Video
        Texture2D videoTexture;

        /// <summary>
        /// Receives burst animations from UpdateFireWorks and draws them in the additive pass of
        /// the final scene.
        /// </summary>
        Cinemation cine = new Cinemation();

        //GESTIONE DELLE ANIMAZIONI


        AnimationPlayer spriteKandar = new AnimationPlayer();
        /// <summary>
        /// Each player keeps its own playback state, so switching the Animation on one character
        /// does not affect the others.
        /// </summary>
        AnimationPlayer spriteMoglie = new AnimationPlayer();
        AnimationPlayer spriteBlink = new AnimationPlayer();
        AnimationPlayer spriteMago = new AnimationPlayer();
        AnimationPlayer spriteLord = new AnimationPlayer();
        AnimationPlayer spriteAngelo1 = new AnimationPlayer();
        AnimationPlayer spriteAngelo2 = new AnimationPlayer();
        AnimationPlayer spriteBebe = new AnimationPlayer();
        AnimationPlayer spriteRaggio = new AnimationPlayer();
        AnimationPlayer spriteFireWork = new AnimationPlayer();




        /// <summary>
        /// Most of these are filled only in one branch of LoadContent, so a scene that plays them
        /// needs the matching level to have been loaded.
        /// </summary>
        Animation kandarAnimation;
        Animation magoIdleAnimation;
        Animation magoTranceAnimation;
        Animation magoShotAnimation;
        Animation angeloNeroFlyAnimation;
        Animation lordAnimation;
        Animation bebeAnimation;
        Animation bebeSferaAnimation;
        Animation moglieBebeAnimation;
        Animation moglieArmsUpAnimation;
        Animation moglieScaredAnimation;
        Animation moglieHappyAnimation;
        Animation raggioCastelloAnimation;
        Animation fireWorkBlueAnimation;
        Animation fireWorkRedAnimation;
        Animation fireWorkYellowAnimation;
        Animation fireShotAnimation;

        //END SPRITES
        Texture2D txtMoglieEyesClosed;
        /// <summary>
        /// The bad-ending pair and the good-ending sets of balcony and mountain textures are loaded
        /// only by the matching branch of LoadContent.
        /// </summary>
        Texture2D txtGuardia;
        Texture2D txtBadEnding;
        Texture2D txtBadEndingBaglioreVerde;
        Texture2D txtGoodEndingBalcone;
        Texture2D txtGoodEndingBalconeGlowBlue;
        Texture2D txtGoodEndingBalconeGlowRed;
        Texture2D txtGoodEndingBalconeGlowYellow;
        Texture2D txtGoodEndingMountain;
        Texture2D txtGoodEndingMountainGlowBlue;
        Texture2D txtGoodEndingMountainGlowRed;
        Texture2D txtGoodEndingMountainGlowYellow;

        //BOOL PER I VARI ELEMENTI DA DISEGNARE
        bool mustDrawMago = false;
        /// <summary>
        /// Update rewrites these flags every frame, and Draw skips any element whose flag is false;
        /// setting one false in a frame and true only on some frames produces the flicker effects.
        /// </summary>
        bool mustDrawAngelo = false;
        bool mustDrawKandar = false;
        bool mustDrawBebe = false;
        bool mustDrawDrago = false;
        bool mustDrawMoglie = false;
        bool mustDrawLord = false;
        bool mustDrawRaggio = false;
        bool mustDrawGods = false;
        bool mustBlink = false;
        bool mustDrawFinalScene = false;
        bool mustSkyOn = false;

        /// <summary>
        /// Tint shared by most draws: the fades change only R, G and B in steps of 10, so black
        /// hides the frame and about 250 grey shows it almost untinted.
        /// </summary>
        Color colorFade = Color.Black;
        

        // SPRITE POSITION
        Vector2 kandarPosition;
        /// <summary>
        /// Screen positions in pixels; Update moves most of them by fixed amounts per frame, so
        /// speeds follow the frame rate.
        /// </summary>
        Vector2 magoPosition;
        Vector2 angelo1Position;
        Vector2 angelo2Position;
        Vector2 mogliePosition;
        Vector2 bebePosition;
        Vector2 lordPosition;
        Vector2 dragoPosition;
        Vector2 guardiaPosition;
        Vector2 godFirePosition;
        Vector2 godIcePosition;
        Vector2 godWindPosition;
        Vector2 godPiaghePosition;
        Vector2 godPlantPosition;
        Vector2 godFulminePosition;
        Vector2 godBlackPosition;


        /// <summary>
        /// Starts flipped, and intro scene 1 switches it to None so the first angel faces the other
        /// way during the descent.
        /// </summary>
        SpriteEffects sfxAngelo1 = SpriteEffects.FlipHorizontally;

        
        /// <summary>
        /// Radian angles for the seven orbiting figures, spaced 0.85 apart by SetCutScene and
        /// advanced together in intro scene 3.
        /// </summary>
        double angleFire;
        double angleIce;
        double angleWind;
        double anglePiaghe;
        double anglePlant;
        double angleFulmine;
        double angleBlack;


        //BACKGROUNDS 
        Texture2D txtBackground;
        /// <summary>
        /// These four come from Texture2D.FromStream rather than ContentManager, which is why
        /// UnloadContent disposes them itself.
        /// </summary>
        Texture2D txtBGPalazzoKandar;
        Texture2D txtBGAltareCastello;        
        Texture2D txtBGCatacombe;
        Texture2D txtCielo;
        // ------------------------------------


        //TIMERS
        float timerGeneral; // generic timer
        /// <summary>
        /// timer1 times the events inside a scene and timerGeneral decides when the scene fades
        /// out; both go back to 0 when a fade finishes.
        /// </summary>
        float timer1;
        float timer2;
        float timer3;
        float timer4;
        float timer5;
        /// <summary>
        /// Adds up frame time so flickering elements are shown only on frames where it passes 0.05
        /// s, after which it restarts.
        /// </summary>
        float timerEnemiesFlash;

        //Our dialog box
        CharacterDialogScene charDialog;


        /// <summary>
        /// sceneNumber runs 0 to 3 within a run, and cutScNumber picks the run: 0 is the intro, and
        /// 8 is the ending that Draw and SetCutScene handle.
        /// </summary>
        int sceneNumber = 0;
        int cutScNumber = 0;
        /// <summary>
        /// Public state that the caller polls; isFinished and hasPlayed turn true when the fade
        /// after scene 3 completes.
        /// </summary>
        public bool isStarted;
        public bool isFinished;
        public bool isEnteringScreen;
        public bool isExtingScreen;
        public bool hasPlayed;
        float kandarRotation = 0.0f;
        
        /// <summary>
        /// Orbit radius passed to Art.pointOnCircle; intro scene 3 shrinks it by 1.5 per frame
        /// until it is 110 or less, then sets it to 0.
        /// </summary>
        float radiusGodCircle = 200; // false radius moved step by step

        //GOOD ENDING VAR
        int alphaGlow = 230;
        /// <summary>
        /// Direction of the bad-ending pulse: alphaGlow moves 5 per frame and flips direction when
        /// it leaves the 10 to 249 band.
        /// </summary>
        int alphaDir = 1; // 1 or -1
        /// <summary>
        /// Its alpha is the only channel changed, and it controls the glow overlays' opacity under
        /// NonPremultiplied blending.
        /// </summary>
        Color glowColor = Color.White; // this color must fade in and fade out
        /// <summary>
        /// Index of the current good-ending glow set: 0 blue, 1 red, anything else yellow, redrawn
        /// at random every 0.5 s.
        /// </summary>
        int g = 0;

        //GOOD ENDING

        bool mustPlayVideoEmp = false;


        /// <summary>
        /// Prepares a run: it keeps the given background unless it is null, places Kandar, clears
        /// the video flags and, for cut scene 8, builds the fireworks; the sceneNumber parameter
        /// hides the field and is only compared here.
        /// </summary>
        public void SetCutScene(Texture2D bg, Vector2 kandarPos, int cutSceneNumber, int sceneNumber)
        {
            // A null bg keeps the current background, which LoadContent set to txtBGPalazzoKandar.
            if (bg != null)
                txtBackground = bg;
            
            // isEnteringScreen makes the first Update calls run EnterScreen, so the run opens with
            // a fade-in.
            isFinished = false;
            isStarted = true;
            isEnteringScreen = true;
            isExtingScreen = false;
            kandarPosition = kandarPos;
            cutScNumber = cutSceneNumber;
            timer1 = 0.0f;
            // Clearing both flags lets the videos start again on a new run; it also makes Draw
            // choose the bad ending until the emperor video has begun again.
            isVideoEndingPlayed = false;
            videoEmpPlayed = false;

            // The very first intro scene overrides kandarPos with a fixed spot at (300, 500).
            if (cutSceneNumber == 0 && sceneNumber == 0)
            {
                kandarPosition.X = 300;
                kandarPosition.Y = 500;
            }

            // END GOD 
            if (cutSceneNumber == 8)
            {
                
                // Start points for ending scene 0: the Bebe drops from Y 150 toward 440, and the
                // drago enters from (-2400, -550).
                bebePosition.X = 680;
                bebePosition.Y = 150;
                dragoPosition.X = -2400;
                dragoPosition.Y = -550;
                guardiaPosition = new Vector2(1000, 508);
                mustDrawFinalScene = false;
                // Rebuilding the list on each call discards earlier fireworks; the loop then fills
                // MAX_FIREWORKS slots, 20 here.
                fireWorks = new List<fireWork>(MAX_FIREWORKS);
                int i = 0;
                for (; i < MAX_FIREWORKS; i++)
                {
                    fireWorks.Add(new fireWork());
                }

                i = 0;
                for (; i < MAX_FIREWORKS; i++)
                {
                    fireWorks[i].spriteExpl = new AnimationPlayer();
                    fireWorks[i].sprite = new AnimationPlayer();
                    // X is in 50..1199 and Y in 680..1199, so every firework starts below a
                    // 720-pixel-high screen and rises into view.
                    fireWorks[i].pos = new Vector2(n.Next(50, 1200), n.Next(680, 1200));
                    // Target height in 50..249; for example pos.Y 1000, dest.Y 200 and speed 10
                    // reach the burst after 80 updates.
                    fireWorks[i].dest = new Vector2(fireWorks[i].pos.X, n.Next(50, 250));
                    // Needs fireShotAnimation, which is loaded only when LoadContent ran with
                    // mustLoadEmperorMovie set.
                    fireWorks[i].sprite.PlayAnimation(fireShotAnimation);
                    // n.Next(3) returns 0, 1 or 2, so exactly one of the three colour branches
                    // below runs.
                    fireWorks[i].intColor = n.Next(3);
                    // Speed in 3..14 pixels per update, because the upper bound of Random.Next is
                    // exclusive.
                    fireWorks[i].speed = n.Next(3, 15);

                    // The explosion player is primed here, and UpdateFireWorks calls PlayAnimation
                    // again at the moment of the burst.
                    if (fireWorks[i].intColor == 0)
                    {
                        fireWorks[i].color = Color.Blue;
                        fireWorks[i].spriteExpl.PlayAnimation(fireWorkBlueAnimation);
                    }
                    if (fireWorks[i].intColor == 1)
                    {
                        fireWorks[i].color = Color.Red;
                        fireWorks[i].spriteExpl.PlayAnimation(fireWorkRedAnimation);
                    }
                    if (fireWorks[i].intColor == 2)
                    {
                        fireWorks[i].color = Color.Yellow;
                        fireWorks[i].spriteExpl.PlayAnimation(fireWorkYellowAnimation);
                    }
                    // Assigned after the colour so it matches the value used when UpdateFireWorks
                    // hands the burst to cine.
                    fireWorks[i].scale = n.Next(1, 4);
                }
            }




            // Resets on every call; the seven starting angles go from 0 to 5.1 in steps of 0.85,
            // which keeps them under a full turn of about 6.28.
            lordPosition = new Vector2(250, 300);
            angleFire = 0;
            angleIce = 0.85;
            angleWind = 1.7;
            anglePlant = 2.55;
            anglePiaghe = 3.4;
            angleFulmine = 4.25;
            angleBlack = 5.1;
            // Every figure gets the centre arguments (400, 150) and the shared radius, so changing
            // radiusGodCircle moves all seven together.
            godFirePosition = Art.pointOnCircle(400, 150, angleFire, radiusGodCircle);
            godIcePosition = Art.pointOnCircle(400, 150, angleIce, radiusGodCircle);
            godWindPosition = Art.pointOnCircle(400, 150, angleWind, radiusGodCircle);
            godPiaghePosition = Art.pointOnCircle(400, 150, anglePiaghe, radiusGodCircle);
            godPlantPosition = Art.pointOnCircle(400, 150, anglePlant, radiusGodCircle);
            godFulminePosition = Art.pointOnCircle(400, 150, angleFulmine, radiusGodCircle);
            godBlackPosition = Art.pointOnCircle(400, 150, angleBlack, radiusGodCircle);
            

        }

        // Caching vars
        SoundEffect introMusic;
        /// <summary>
        /// Created only for level 0; intro scene 0 reads its State, and ExitScreen stops it at the
        /// end of the intro.
        /// </summary>
        SoundEffectInstance introMusicInstance;



        /// <summary>
        /// Loads the assets for one kind of run: level 0 gets the intro sprites and music, and any
        /// other level gets the ending assets, the VideoPlayer, and either the good-ending set or
        /// the bad-ending set depending on mustLoadEmperorMovie.
        /// </summary>
        public void LoadContent(int levelNumber, ContentManager cm, GraphicsDevice graphics, bool mustLoadEmperorMovie)
        {
            // Starts every run at scene 0; SetCutScene does not reset the field, so the reset must
            // happen here.
            sceneNumber = 0;
            timer1 = 0.0f;
            timerGeneral = 0.0f;
            // Starting spots for the intro characters; the intro scenes move these fields by fixed
            // steps.
            angelo1Position = new Vector2(760, 150);
            angelo2Position = new Vector2(1000, 150);
            magoPosition = new Vector2(860, 300);
            mogliePosition = new Vector2(210, 508);
            bebePosition = new Vector2(250, 515);
            string contentPath = "./Content/";
            
            // The catacomb background appears only in intro scenes 1 and 3, so only level 0 reads
            // it from disk.
            if (levelNumber == 0)
            {
                using (Stream stream = TitleContainer.OpenStream(contentPath + "Cutscenes/bgCatacombe.png"))
                {
                    txtBGCatacombe = Texture2D.FromStream(graphics, stream);
                    stream.Close();
                }
            }

            // The file is opened through TitleContainer and decoded with FromStream; the
            // ContentManager does not track the resulting texture.
            using (Stream stream = TitleContainer.OpenStream(contentPath + "Cutscenes/bgPalazzoKandar.PNG"))
            {
                txtBGPalazzoKandar = Texture2D.FromStream(graphics, stream);
                stream.Close();
            }

            
            using (Stream stream = TitleContainer.OpenStream(contentPath + "Levels/Livello6/StanzaSacrificio.png"))
            {
                txtBGAltareCastello = Texture2D.FromStream(graphics, stream);
                stream.Close();
            }

            using (Stream stream = TitleContainer.OpenStream(contentPath + "Levels/Livello6/SfondoImmenso.png"))
            {
                txtCielo = Texture2D.FromStream(graphics, stream);
                stream.Close();
            }


            // Cleared before the branch so a level-0 load or a bad-ending load never plays the
            // emperor video.
            mustPlayVideoEmp = false;
            
            // Intro branch: the Update code for cutSceneNumber 0 uses every asset loaded here,
            // including introMusicInstance.
            if (levelNumber == 0) // Livello tutorial -> bisogna caricare anche le immagini di sfondo e gli ultimi sprite
            {
                raggioCastelloAnimation = new Animation(cm.Load<Texture2D>("Cutscenes/FLUSSOCASTELLO_Animated"), 0.07f, true);
                magoIdleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Walk"), 0.07f, true);
                magoTranceAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_RaiseDeath"), 0.07f, true);
                magoShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Drop_Sfera"), 0.07f, false);                
                angeloNeroFlyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Hunter/Hunterfly"), 0.07f, true);
                lordAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonFluttua"), 0.12f, true);
                spriteRaggio.PlayAnimation(raggioCastelloAnimation);
                spriteMago.PlayAnimation(magoIdleAnimation);
                introMusic = cm.Load<SoundEffect>("Sounds/Music/Cast_Intro_Game");
                // A separate instance is needed so Update can check its State and ExitScreen can
                // Stop it.
                introMusicInstance = introMusic.CreateInstance();
                introMusicInstance.IsLooped = false;

                moglieBebeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Bebe/MoglieBebe"), 0.07f, true);
                moglieScaredAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Bebe/MoglieScared"), 0.07f, true);
                moglieArmsUpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Bebe/MoglieArmsUp"), 0.07f, true);
                
            }
            else
            {
               //Sono in fondo, video distruzione castello
                cine.SetUp();

                // Ending branch: the VideoPlayer, the ending video and the shared ending sprites
                // are loaded here for both endings.
                videoEnd = cm.Load<Video>("Videos/2");
               // True selects the good ending: the emperor video plays first and the final scene
               // uses fireworks and the balcony and mountain layers.
               if (mustLoadEmperorMovie)
                {
                    //BUONE
                    mustPlayVideoEmp = true;
                    // Playing this clip is the only way videoEmpPlayed becomes true, which is what
                    // makes Draw pick the good ending.
                    videoEmp = cm.Load<Video>("Videos/1");
                    //textures
                    txtGoodEndingBalcone = cm.Load<Texture2D>("Cutscenes/GoodEndingBalcone");
                    txtGoodEndingBalconeGlowBlue = cm.Load<Texture2D>("Cutscenes/GoodEndingBalconeGlowBlue");
                    txtGoodEndingBalconeGlowRed = cm.Load<Texture2D>("Cutscenes/GoodEndingBalconeGlowRed");
                    txtGoodEndingBalconeGlowYellow = cm.Load<Texture2D>("Cutscenes/GoodEndingBalconeGlowYellow");
                    txtGoodEndingMountain = cm.Load<Texture2D>("Cutscenes/GoodEndingMountain");
                    txtGoodEndingMountainGlowBlue = cm.Load<Texture2D>("Cutscenes/GoodEndingMountainGlowBlue");
                    txtGoodEndingMountainGlowRed = cm.Load<Texture2D>("Cutscenes/GoodEndingMountainGlowRed");
                    txtGoodEndingMountainGlowYellow = cm.Load<Texture2D>("Cutscenes/GoodEndingMountainGlowYellow");

                    //animations
                    fireWorkBlueAnimation = new Animation(cm.Load<Texture2D>("Cutscenes/FireWorkBlue"), 0.07f, false);
                    fireWorkRedAnimation = new Animation(cm.Load<Texture2D>("Cutscenes/FireWorkYellow"), 0.07f, false);
                    fireWorkYellowAnimation = new Animation(cm.Load<Texture2D>("Cutscenes/FireWorkRed"), 0.07f, false);
                    fireShotAnimation = new Animation(cm.Load<Texture2D>("Cutscenes/FireWorkShot"), 0.07f, true);
                }
                else
                {
                    //CATTIVE
                    //textures
                    txtBadEnding = cm.Load<Texture2D>("Cutscenes/BadEnding");
                    txtBadEndingBaglioreVerde = cm.Load<Texture2D>("Cutscenes/BadEndingBagliore");
                    
                }
                // One player serves both videos; Update starts each one only while the player's
                // State is Stopped.
                player = new VideoPlayer();

                moglieHappyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Bebe/MoglieHappy"), 0.07f, true);
                //GUARDIA
                txtGuardia = cm.Load<Texture2D>("Cutscenes/Guardia");

            }
            // Loaded for every level because both runs show the Bebe.
            bebeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Bebe/Bebe"), 0.07f, true);
            bebeSferaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Kandar/Bebe/InsideSphere"), 0.07f, true);

            //MOGLIE
            txtMoglieEyesClosed = cm.Load<Texture2D>("Graphics/Kandar/Bebe/MoglieEyeClosed");
            // Sets the default background that SetCutScene keeps when its bg argument is null, and
            // primes the two players so they hold an animation from the start.
            txtBackground = txtBGPalazzoKandar;
            spriteMoglie.PlayAnimation(moglieBebeAnimation);
            spriteBebe.PlayAnimation(bebeAnimation);

        }

        /// <summary>
        /// Disposes only the textures made with FromStream or passed in through SetCutScene; the
        /// ones from cm.Load stay with the ContentManager.
        /// </summary>
        public void UnloadContent()
        {
            if (txtBGAltareCastello != null)
                txtBGAltareCastello.Dispose();
            if (txtBGPalazzoKandar != null)
                txtBGPalazzoKandar.Dispose();
            if (txtCielo != null)
                txtCielo.Dispose();
            if (txtBGCatacombe != null)
                txtBGCatacombe.Dispose();
            if (txtBackground != null)
                txtBackground.Dispose();
        }

        
        /// <summary>
        /// Advances every firework by one step: a rising one climbs by its speed, and one that has
        /// reached its target is handed to cine as a burst and respawned at a random spot below the
        /// screen.
        /// </summary>
        private void UpdateFireWorks()
        {
            // Vettore di fireWorks.
            for (int i = 0; i < fireWorks.Count; i++)
            {
                // Y grows downward, so pos.Y at or above dest.Y on screen means the climb is over.
                if (fireWorks[i].pos.Y <= fireWorks[i].dest.Y)
                {
                    if (fireWorks[i].intColor == 0)
                    {
                        fireWorks[i].color = Color.Blue;
                        fireWorks[i].spriteExpl.PlayAnimation(fireWorkBlueAnimation);
                        // The burst is placed 10 pixels right of the shot before being passed to
                        // cine with the firework's scale.
                        fireWorks[i].pos.X += 10;
                        cine.Add(fireWorkBlueAnimation, fireWorks[i].pos, fireWorks[i].spriteExpl, 1, fireWorks[i].scale, Color.White, 0);
                    }
                    if (fireWorks[i].intColor == 1)
                    {
                        fireWorks[i].color = Color.Red;
                        fireWorks[i].spriteExpl.PlayAnimation(fireWorkRedAnimation);
                        fireWorks[i].pos.X += 10;
                        cine.Add(fireWorkRedAnimation, fireWorks[i].pos, fireWorks[i].spriteExpl, 1, fireWorks[i].scale, Color.White, 0);
                    }
                    if (fireWorks[i].intColor == 2)
                    {
                        fireWorks[i].color = Color.Yellow;
                        fireWorks[i].spriteExpl.PlayAnimation(fireWorkYellowAnimation);
                        fireWorks[i].pos.X += 10;
                        cine.Add(fireWorkYellowAnimation, fireWorks[i].pos, fireWorks[i].spriteExpl, 1, fireWorks[i].scale, Color.White, 0);
                    }
                    // Respawn Y is in 680..1249, a slightly wider range than SetCutScene uses, so
                    // relaunches are staggered.
                    fireWorks[i].pos = new Vector2(n.Next(50, 1200), n.Next(680, 1250));
                    fireWorks[i].dest = new Vector2(fireWorks[i].pos.X, n.Next(50, 250));
                    fireWorks[i].scale = n.Next(1, 4);
                    // Sets mustAnimate on the shot sprite's current Animation again for the
                    // relaunch.
                    fireWorks[i].sprite.Animation.mustAnimate = true;
                    fireWorks[i].intColor = n.Next(3);
                    fireWorks[i].speed = n.Next(3, 15);
                }
                else
                {
                    // A firework rises speed pixels per call; with speed 3 and a 1200 to 50 trip,
                    // it takes about 384 calls.
                    fireWorks[i].pos.Y -= fireWorks[i].speed;
                }
                
                
                // cine.Update sits inside the loop, so it runs once for each firework on every
                // call.
                cine.Update();
                
            }
        }
        

        /// <summary>
        /// Runs one frame of the current scene: it reads skip input for the intro, advances the
        /// scene's timers, sets positions, animations and draw flags, and finally steps any fade in
        /// progress.
        /// </summary>
        public void Update(GameTime gt, int cutSceneNumber, Player kandar, AudioManager audioManager, Keys shotKey)
        {

            // Input is polled here only to let the player skip intro scenes.
            KeyboardState ks = Keyboard.GetState();
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
            cutScNumber = cutSceneNumber;

            bool b = false;
            // Any touch that is pressed or moving counts the same as a button press.
            TouchCollection tc = TouchPanel.GetState();
            foreach (TouchLocation tl in tc)
            {
                if ((tl.State == TouchLocationState.Pressed) || (tl.State == TouchLocationState.Moved))
                    b = true;

            }

            // Skipping works only in the intro and only when no fade is running; it starts the
            // fade-out, which moves on to the next scene, so each press skips one scene.
            if (cutSceneNumber == 0 && !isEnteringScreen && !isExtingScreen && (gamePadState.IsButtonDown(Buttons.A) || ks.IsKeyDown(shotKey) || ks.IsKeyDown(Keys.Enter) || b))
            {
                isExtingScreen = true;
            }
            else
            {
                // Intro run; its flags are reset to defaults at the start of every frame, and each
                // case then overrides them.
                if (cutSceneNumber == 0)
                {
                    //Check on every cutscene
                    mustDrawKandar = true;
                    mustDrawBebe = true;
                    mustDrawAngelo = true;
                    mustDrawMago = true;
                    mustDrawMoglie = true;
                    mustDrawLord = false;
                    mustDrawGods = false;

                    // Kandar is drawn upright in every intro scene.
                    kandarRotation = 0.0f;
                    // cut scene 1: tutorial, guardia e mago
                    switch (sceneNumber)
                    {
                        // Intro scene 0: a timeline on timer1 from 0 to 11 s in which the enemies
                        // flicker in, the Bebe is lifted away in its sphere, and Kandar runs, is
                        // hit and falls.
                        case 0:
                            // Scena in casa di kandar
                            if (introMusicInstance.State != SoundState.Playing)
                            {
                                if (audioManager.musicOn)
                                    audioManager.PlaySound(introMusicInstance);
                            }
                            // The music starts only if it is not already playing and music is
                            // enabled, so it keeps playing across scenes until ExitScreen stops it
                            // after scene 3.
                            timer1 += (float)gt.ElapsedGameTime.TotalSeconds;
                            timerGeneral += (float)gt.ElapsedGameTime.TotalSeconds;
                            txtBackground = txtBGPalazzoKandar;
                            
                            kandar.facing = -1;

                            // During the first 2 s Kandar idles facing left; from 3 s on the
                            // windows turn him to face 1.
                            if (timer1 >= 0.0 && timer1 <= 2.0)
                            {
                                kandarAnimation = kandar.cuoioIdleAnimation;
                                spriteKandar.PlayAnimation(kandarAnimation);

                                spriteMoglie.PlayAnimation(moglieBebeAnimation);
                            }

                            spriteAngelo1.PlayAnimation(angeloNeroFlyAnimation);
                            spriteAngelo2.PlayAnimation(angeloNeroFlyAnimation);

                            // These defaults for the case apply whenever no later window turns the
                            // characters on.
                            mustDrawMago = false;
                            mustDrawAngelo = false;
                            mustDrawBebe = false;
                            

                            // The enemies flicker in: flags are cleared above, and set only on
                            // frames where timerEnemiesFlash passes 0.05 s; at about 16.7 ms per
                            // frame they show roughly one frame in three or four.
                            if (timer1 > 2.0 && timer1 <= 3.0)
                            {
                                spriteMago.PlayAnimation(magoIdleAnimation);
                                timerEnemiesFlash += (float)gt.ElapsedGameTime.TotalSeconds;
                                if (timerEnemiesFlash > 0.05)
                                {
                                    mustDrawMago = true;
                                    mustDrawAngelo = true;
                                    timerEnemiesFlash = 0.0f;
                                }
                                spriteMoglie.PlayAnimation(moglieBebeAnimation);
                                mustDrawBebe = false;

                            }

                            // From 3.0 s the enemies stay visible and Kandar turns to face them.
                            if (timer1 > 3.0 && timer1 <= 3.8)
                            {
                                spriteMago.PlayAnimation(magoIdleAnimation);                                
                                spriteMoglie.PlayAnimation(moglieBebeAnimation);
                                mustDrawMago = true;
                                mustDrawAngelo = true;
                                mustDrawBebe = false;
                                kandar.facing = 1;

                            }


                            // From 3.8 s the Mago switches to its trance animation.
                            if (timer1 > 3.8 && timer1 <= 4.0)
                            {
                                spriteMago.PlayAnimation(magoTranceAnimation);
                                spriteMoglie.PlayAnimation(moglieBebeAnimation);
                                mustDrawMago = true;
                                mustDrawAngelo = true;
                                mustDrawBebe = false;
                                kandar.facing = 1;
                            }

                            // From 4.0 to 5.4 s the Bebe moves by (+6, -4) per frame in its
                            // sphere; at 60 frames per second that is about 84 frames, or 504
                            // pixels right and 336 up.
                            if (timer1 > 4.0 && timer1 <= 5.0)
                            {
                                spriteMago.PlayAnimation(magoTranceAnimation);
                                mustDrawMago = true;
                                mustDrawAngelo = true;
                                kandar.facing = 1;
                                bebePosition.X += 6.0f;
                                bebePosition.Y -= 4.0f;
                                spriteBebe.PlayAnimation(bebeSferaAnimation);
                                mustDrawBebe = true;                                

                                spriteMoglie.PlayAnimation(moglieArmsUpAnimation);
                            }

                            // From 5.0 s Kandar also runs right at 5 pixels per frame.
                            if (timer1 > 5.0 && timer1 <= 5.4)
                            {
                                spriteMago.PlayAnimation(magoTranceAnimation);
                                spriteMoglie.PlayAnimation(moglieArmsUpAnimation);
                                mustDrawMago = true;
                                mustDrawAngelo = true;
                                kandar.facing = 1;
                            
                                bebePosition.X += 6.0f;
                                bebePosition.Y -= 4.0f;
                                spriteBebe.PlayAnimation(bebeSferaAnimation);
                                mustDrawBebe = true;
                                // Kandar keeps running at 5 pixels per frame through 6.0 s.
                                kandarPosition.X += 5;
                                spriteKandar.PlayAnimation(kandar.cuoioRunAnimation);
                            }

                            // From 5.4 to 6.0 s both angels dive 9 pixels per frame, the second
                            // drifting left faster than the first.
                            if (timer1 > 5.4 && timer1 <= 6.0)
                            {
                                spriteMago.PlayAnimation(magoTranceAnimation);
                                spriteMoglie.PlayAnimation(moglieArmsUpAnimation);
                                mustDrawMago = true;
                                mustDrawAngelo = true;
                                kandar.facing = 1;
                                spriteBebe.PlayAnimation(bebeSferaAnimation);
                                mustDrawBebe = true;

                                angelo1Position.X -= 0.5f;
                                angelo2Position.X -= 2.5f;
                                angelo1Position.Y += 9.0f;
                                angelo2Position.Y += 9.0f;
                                kandarPosition.X += 5;
                                spriteKandar.PlayAnimation(kandar.cuoioRunAnimation);
                            }


                            // From 6.0 to 6.2 s Kandar plays his hit animation and is pushed back
                            // 5 pixels per frame.
                            if (timer1 > 6.0 && timer1 <= 6.2)
                            {                                
                                spriteMago.PlayAnimation(magoTranceAnimation);
                                spriteMoglie.PlayAnimation(moglieScaredAnimation);
                                mustDrawMago = true;
                                mustDrawAngelo = true;
                                kandar.facing = 1;

                                spriteBebe.PlayAnimation(bebeSferaAnimation);
                                mustDrawBebe = true;
                                spriteKandar.PlayAnimation(kandar.cuoioColpito);
                                kandarPosition.X -= 5;
                            }

                            // From 6.2 s Kandar is pinned at (550, 500) lying on the floor.
                            if (timer1 > 6.2 && timer1 <= 7.5)
                            {
                                spriteMago.PlayAnimation(magoTranceAnimation);
                                spriteMoglie.PlayAnimation(moglieScaredAnimation);
                                mustDrawMago = true;
                                mustDrawAngelo = true;
                                kandar.facing = 1;
                                kandarPosition.X = 550;
                                kandarPosition.Y = 500;
                                spriteKandar.PlayAnimation(kandar.deathOnFloorAnimation);
                                spriteBebe.PlayAnimation(bebeSferaAnimation);
                                mustDrawBebe = true;
                                
                            }

                            // All four elements are cleared, then shown only on frames where the
                            // flash timer passes 0.05 s, so the scene flickers out before 9 s.
                            if (timer1 > 7.5 && timer1 <= 9.0)
                            {
                                spriteMago.PlayAnimation(magoTranceAnimation);
                                spriteMoglie.PlayAnimation(moglieScaredAnimation);
                                mustDrawMago = false;
                                mustDrawAngelo = false;
                                mustDrawKandar = false;
                                mustDrawBebe = false;
                                kandar.facing = 1;
                                kandarPosition.X = 550;
                                kandarPosition.Y = 500;
                                spriteKandar.PlayAnimation(kandar.deathOnFloorAnimation);
                                spriteBebe.PlayAnimation(bebeSferaAnimation);
                                timerEnemiesFlash += (float)gt.ElapsedGameTime.TotalSeconds;
                                if (timerEnemiesFlash > 0.05)
                                {
                                    mustDrawMago = true;
                                    mustDrawAngelo = true;
                                    mustDrawKandar = true;
                                    mustDrawBebe = true;
                                    timerEnemiesFlash = 0;

                                }

                            }

                            // After 9 s only the background and the Moglie remain, because
                            // mustDrawMoglie is still true from the frame defaults.
                            if (timer1 > 9.0 && timer1 <= 11.0)
                            {
                                spriteMoglie.PlayAnimation(moglieScaredAnimation);             
                                mustDrawMago = false;
                                mustDrawAngelo = false;
                                mustDrawKandar = false;
                                mustDrawBebe = false;
                            }

                            if (timer1 > 11.0)
                            {                                
                                spriteMoglie.PlayAnimation(moglieScaredAnimation);
                                mustDrawMago = false;
                                mustDrawAngelo = false;
                                mustDrawKandar = false;
                                mustDrawBebe = false;
                            }

                            // The fade-out starts after 11 s; the windows above keep running while
                            // it fades.
                            if (timerGeneral > 11)
                                isExtingScreen = true;
                            break;

                        // Intro scene 1: Kandar lies between the two angels at fixed X positions
                        // while all three sink 2 pixels per frame from 1 to 4.5 s.
                        case 1:
                            //Scena in catacombe
                            //Questa piccola cut scene intanto serve a partire dalla fine del livello tutorial aka scena 0
                            timer1 += (float)gt.ElapsedGameTime.TotalSeconds;
                            timerGeneral += (float)gt.ElapsedGameTime.TotalSeconds;
                            // Needs txtBGCatacombe, which LoadContent reads only when levelNumber
                            // is 0.
                            txtBackground = txtBGCatacombe;
                            
                            kandar.facing = -1;

                            mustDrawKandar = false;
                            mustDrawMago = false;
                            mustDrawAngelo = false;
                            mustDrawBebe = false;
                            mustDrawMoglie = false;
                            mustDrawLord = false;
                            
                            
                            // For the first second everyone is re-placed every frame, so the
                            // descent always starts from (400, 100) and the angels from Y 200.
                            if (timer1 >= 0.0 && timer1 <= 1.0)
                            {
                                kandarAnimation = kandar.deathOnFloorAnimation;
                                spriteKandar.PlayAnimation(kandar.deathOnFloorAnimation);
                                kandar.facing = 1;
                                angelo1Position.X = 370;
                                angelo2Position.X = 570;
                                angelo1Position.Y = 200;
                                angelo2Position.Y = 200;
                                kandarPosition.X = 400;
                                kandarPosition.Y = 100;
                                
                                mustDrawMago = false;
                                mustDrawAngelo = true;                                
                                mustDrawKandar = true;
                                mustDrawBebe = false;
                                mustDrawMoglie = false;
                                sfxAngelo1 = SpriteEffects.None;

                            }

                            // Each frame adds 2 pixels, giving about 420 pixels over the 3.5 s
                            // window at 60 frames per second, though the fade starts after 3 s.
                            if (timer1 > 1.0 && timer1 <= 4.5)
                            {
                                kandarAnimation = kandar.deathOnFloorAnimation;
                                spriteKandar.PlayAnimation(kandar.deathOnFloorAnimation);
                                kandar.facing = 1;
                                angelo1Position.X = 370;
                                angelo2Position.X = 570;
                                angelo1Position.Y += 2;
                                angelo2Position.Y += 2;
                                kandarPosition.Y += 2;

                                mustDrawMago = false;
                                mustDrawAngelo = true;
                                mustDrawKandar = true;                        
                                mustDrawBebe = false;
                                mustDrawMoglie = false;
                                sfxAngelo1 = SpriteEffects.None;

                            }

                            // This scene lasts 3 s after its fade-in, so most of the 1 to 4.5 s
                            // window plays during the fade-out.
                            if (timerGeneral > 3)
                                isExtingScreen = true;
                            spriteAngelo1.PlayAnimation(angeloNeroFlyAnimation);
                            spriteAngelo2.PlayAnimation(angeloNeroFlyAnimation);
                            break;
                        // Intro scene 2: the Lord hovers at the altar while the Mago flickers in
                        // and carries the Bebe in its sphere, and after a blink a beam appears and
                        // the sky is tinted.
                        case 2:
                            //anche questo serve per passare all 1 livello, scena del castello
                            timer1 += (float)gt.ElapsedGameTime.TotalSeconds;
                            timerGeneral += (float)gt.ElapsedGameTime.TotalSeconds;
                            txtBackground = txtBGAltareCastello;
                            
                            kandar.facing = -1;                            
                            mustDrawKandar = false;
                            mustDrawMago = false;
                            mustDrawAngelo = false;
                            mustDrawBebe = false;
                            mustDrawMoglie = false;
                            // The Lord is shown for the whole scene; other flags start false each
                            // frame and the windows turn them on.
                            mustDrawLord = true;
                            mustDrawRaggio = false;
                            mustBlink = false;
                            spriteLord.PlayAnimation(lordAnimation);
                            spriteBebe.PlayAnimation(bebeSferaAnimation);
                            
                            // During 1 to 2 s the Mago flickers in, and both the Mago and the Bebe
                            // are placed at (600, 300) every frame.
                            if (timer1 > 1.0 && timer1 <= 2.0)
                            {
                                spriteMago.PlayAnimation(magoIdleAnimation);
                                timerEnemiesFlash += (float)gt.ElapsedGameTime.TotalSeconds;
                                if (timerEnemiesFlash > 0.05)
                                {
                                    mustDrawMago = true;                                    
                                    timerEnemiesFlash = 0;                                    
                                }
                                mustDrawBebe = false;
                                magoPosition.X = 600.0f;
                                magoPosition.Y = 300.0f;
                                bebePosition.X = 600;
                                bebePosition.Y = 300;
                                

                            }

                            // From 2 s the Bebe glides to the right using elapsed time rather than
                            // a fixed step per frame.
                            if (timer1 > 2.0 && timer1 <= 4.0)
                            {
                                spriteMago.PlayAnimation(magoTranceAnimation);
                                mustDrawMago = true;
                                mustDrawBebe = true;

                                // At 180 px/s the 260 pixels from X 600 to 860 take about 1.44 s,
                                // so the glide ends before the 4 s window closes.
                                if (bebePosition.X < 860)
                                {
                                    bebePosition.X += 180 * (float)gt.ElapsedGameTime.TotalSeconds;
                                    bebePosition.Y -= 15 * (float)gt.ElapsedGameTime.TotalSeconds;
                                }

                            }
                            //470 113 840 280 bbe finale sulla mano

                            if (timer1 > 4.0 && timer1 <= 4.9)
                            {
                                mustDrawRaggio = false;
                                mustDrawMago = true;
                                mustDrawBebe = true;

                            }

                            // The blink shows only in this 0.1 s window, because mustBlink is
                            // cleared at the start of the case on every frame.
                            if (timer1 > 4.9 && timer1 <= 5.0)
                            {
                                mustBlink = true;
                                spriteBlink.PlayAnimation(kandar.blinkAnimation);
                            }

                            

                            // From 5 s the beam and the tinted sky are on; mustSkyOn makes Draw
                            // tint txtCielo light green instead of using colorFade.
                            if (timer1 > 5.0 && timer1 <= 7.0)
                            {
                                // While the blink is hidden, its frame index is held at 0.
                                spriteBlink.FrameIndex = 0;
                                mustDrawRaggio = true;
                                mustSkyOn = true;
                                mustDrawMago = true;
                                mustDrawBebe = true;
                                
                            }
                            // From 7 s the Mago flickers out through the same 0.05 s flash gate,
                            // while the beam and the Bebe stay.
                            if (timer1 > 7.0 && timer1 <= 9.0)
                            {                        
                                mustDrawRaggio = true;
                                mustDrawMago = false;
                                mustDrawBebe = true;
                                spriteMago.PlayAnimation(magoIdleAnimation);
                                timerEnemiesFlash += (float)gt.ElapsedGameTime.TotalSeconds;
                                if (timerEnemiesFlash > 0.05f)
                                {
                                    mustDrawMago = true;
                                    timerEnemiesFlash = 0;
                                }
                            }//bebe 560 0
                            // After 9 s only the beam and the Bebe remain; this window covers the
                            // fade-out that begins at 9.5 s.
                            if (timer1 > 9.0)
                            {                                
                                mustDrawRaggio = true;  
                                mustDrawMago = false;
                                mustDrawBebe = true;
                            }

                            if (timerGeneral > 9.5)
                                isExtingScreen = true;
                            break;


                        // Intro scene 3: seven figures flicker in, orbit, spiral inward with a
                        // blink, then Kandar falls into view.
                        case 3:
                            //anche questo serve per lanciare gli dei
                            timer1 += (float)gt.ElapsedGameTime.TotalSeconds;
                            timerGeneral += (float)gt.ElapsedGameTime.TotalSeconds;                            
                            mustDrawGods = false;
                            mustDrawKandar = false;
                            mustDrawMago = false;
                            mustDrawAngelo = false;
                            mustDrawBebe = false;
                            mustDrawMoglie = false;
                            mustDrawLord = false;
                            mustDrawRaggio = false;
                            txtBackground = txtBGCatacombe;
                            
                            kandar.facing = -1;

                            // From 1.0 to 2.5 s the figures flicker through the 0.05 s flash gate.
                            if (timer1 >= 1.0 && timer1 < 2.5)
                            {
                                timerEnemiesFlash += (float)gt.ElapsedGameTime.TotalSeconds;
                                if (timerEnemiesFlash > 0.05f)
                                {
                                    mustDrawGods = true;                                    
                                    timerEnemiesFlash = 0;
                                }
                            }

                            // From 2.5 to 6.0 s each figure orbits at 0.025 rad per frame; the
                            // positions are computed before the angles advance, so the drawn frame
                            // lags one step.
                            if (timer1 >= 2.5 && timer1 < 6.0)
                            {
                                godFirePosition = Art.pointOnCircle(400, 150, angleFire, radiusGodCircle);
                                // Each angle uses the same increment, which keeps the 0.85 rad
                                // spacing between figures.
                                angleFire += 0.025f;
                                godIcePosition = Art.pointOnCircle(400, 150, angleIce, radiusGodCircle);
                                angleIce += 0.025f;
                                godWindPosition = Art.pointOnCircle(400, 150, angleWind, radiusGodCircle);
                                angleWind += 0.025f;
                                godPiaghePosition = Art.pointOnCircle(400, 150, anglePiaghe, radiusGodCircle);
                                anglePiaghe += 0.025f;
                                godPlantPosition = Art.pointOnCircle(400, 150, anglePlant, radiusGodCircle);
                                anglePlant += 0.025f;
                                godFulminePosition = Art.pointOnCircle(400, 150, angleFulmine, radiusGodCircle);
                                angleFulmine += 0.025f;
                                godBlackPosition = Art.pointOnCircle(400, 150, angleBlack, radiusGodCircle);
                                angleBlack += 0.025f;

                                mustDrawGods = true;

                            }

                            // From 6 to 7 s the orbit shrinks and spins faster, at 0.2 rad per
                            // frame.
                            if (timer1 >= 6 && timer1 < 7.0)
                            {
                                mustBlink = false;
                                mustDrawGods = false;

                                // Starting from 200, 60 frames of 1.5 reach 110, about 1 s at 60
                                // frames per second, which ends the spiral as the window closes.
                                radiusGodCircle -= 1.5f;

                                

                                // At 110 or less the radius is snapped to 0, the figures are
                                // hidden and the blink plays; at 0 the condition stays true, so
                                // later frames in the window keep the blink on.
                                if (radiusGodCircle <= 110)
                                {
                                    radiusGodCircle = 0;
                                    mustBlink = true;
                                    spriteBlink.PlayAnimation(kandar.blinkAnimation);
                                    
                                }
                                else
                                {
                                    godFirePosition = Art.pointOnCircle(400, 150, angleFire, radiusGodCircle);
                                    angleFire += 0.2f;
                                    godIcePosition = Art.pointOnCircle(400, 150, angleIce, radiusGodCircle);
                                    angleIce += 0.2f;
                                    godWindPosition = Art.pointOnCircle(400, 150, angleWind, radiusGodCircle);
                                    angleWind += 0.2f;
                                    godPiaghePosition = Art.pointOnCircle(400, 150, anglePiaghe, radiusGodCircle);
                                    anglePiaghe += 0.2f;
                                    godPlantPosition = Art.pointOnCircle(400, 150, anglePlant, radiusGodCircle);
                                    anglePlant += 0.2f;
                                    godFulminePosition = Art.pointOnCircle(400, 150, angleFulmine, radiusGodCircle);
                                    angleFulmine += 0.2f;
                                    godBlackPosition = Art.pointOnCircle(400, 150, angleBlack, radiusGodCircle);
                                    angleBlack += 0.2f;
                                    mustDrawGods = true;
                                }

                                // Kandar is parked at (400, 300) so the fall after 7.2 s starts
                                // from there.
                                kandarPosition.X = 400;
                                kandarPosition.Y = 300;
                  
                            }


                            // Between 7.0 and 7.2 s no window matches, so mustBlink keeps its last
                            // value while Kandar stays hidden; from 7.2 s the blink is cleared and
                            // Kandar falls 2 pixels per frame.
                            if (timer1 >= 7.2f && timer1 < 8.5)
                            {
                                mustBlink = false;
                                mustDrawKandar = true;                                
                                kandarPosition.Y += 2;
                                kandar.facing = 1;
                                spriteKandar.PlayAnimation(kandar.cuoioFallAnimation);
                            }
                            

                            // The fade-out starts at 8 s, so the fall plays partly under it; this
                            // is the last intro scene, and ExitScreen marks the run finished after
                            // it.
                            if (timerGeneral > 8.0)
                                isExtingScreen = true;
                            break;



                    }
                }
                else
                {
                    // Ending run (any cutSceneNumber other than 0): the emperor video phase, if
                    // enabled, comes before the scene switch; skip input is not checked here.
                    mustDrawGods = false;
                    // While this is true, sceneNumber does not advance, and Draw shows the video
                    // frame in place of scene 0.
                    if (mustPlayVideoEmp)
                    {
                        try
                        {
                            // Play is tried once; videoEmpPlayed then blocks further attempts
                            // whether or not the player was stopped.
                            if (!videoEmpPlayed)
                            {
                                // Muting follows the music setting, since the video's sound counts
                                // as music.
                                if (player.State == MediaState.Stopped)
                                {
                                    player.IsLooped = false;
                                    player.IsMuted = false;

                                    if (!audioManager.musicOn)
                                        player.IsMuted = true;

                                    player.Play(videoEmp);
                                }
                                videoEmpPlayed = true;
                            }
                        }
                        catch
                        {
                            // If there some exceptions -> the video is not playing
                            timer1 = 20;
                            videoEmpPlayed = true;
                        }
                        // timer1 only counts the video phase; when Play throws, the catch presets
                        // it to 20, so the check below ends the phase on the same frame.
                        timer1 += (float)gt.ElapsedGameTime.TotalSeconds;
                        // The videoEmp is 19 s
                        if (timer1 > 19)
                        {
                            // Ending the phase lets the scene switch run from the next frame with
                            // timer1 at 0, but timerGeneral is not reset here.
                            mustPlayVideoEmp = false;
                            timer1 = 0.0f;
                        }
                    }
                    else
                    {

                        // Ending scenes: 0 the altar with the Bebe's return, 1 the ending video, 2
                        // Kandar running home, and 3 the final still scene that picks the ending.
                        switch (sceneNumber)
                        {
                            case 0:
                                //Kandar e bebe andati via
                                timer1 += (float)gt.ElapsedGameTime.TotalSeconds;
                                timerGeneral += (float)gt.ElapsedGameTime.TotalSeconds;
                                txtBackground = txtBGAltareCastello;
                                
                                kandar.facing = -1;
                                // For the first 1.2 s the Bebe hangs in its sphere while Kandar
                                // idles.
                                if (timer1 >= 0.0 && timer1 < 1.2)
                                {
                                    mustDrawBebe = true;
                                    mustDrawKandar = true;
                                    spriteBebe.PlayAnimation(bebeSferaAnimation);
                                    kandarAnimation = kandar.cuoioIdleAnimation;
                                    spriteKandar.PlayAnimation(kandarAnimation);
                                }

                                // The Bebe drops 3 pixels per frame from Y 150 until it reaches
                                // 440, which takes 97 frames; it is then hidden and Kandar plays
                                // his breath-with-baby animation.
                                if (timer1 >= 1.2 && timer1 <= 10.0)
                                {                                    
                                    mustDrawDrago = false;
                                    mustDrawBebe = true;
                                    mustDrawKandar = true;
                                    // The drop step does not land exactly on 440, so the final Y
                                    // can pass it; the second check uses >= for that reason.
                                    if (bebePosition.Y < 440)
                                        bebePosition.Y += 3.0f;
                                    spriteBebe.PlayAnimation(bebeAnimation);
                                    kandarAnimation = kandar.cuoioIdleAnimation;
                                    // After the hand-off the drago starts its diagonal entry.
                                    if (bebePosition.Y >= 440)
                                    {
                                        kandarAnimation = kandar.cuoioBreathWithBabyAnimation;
                                        mustDrawBebe = false;
                                        mustDrawDrago = true;
                                        // The drago moves by (+5, +2.5) per frame until X is no
                                        // longer below -1200: from -2400 that takes 240 frames and
                                        // ends at about (-1200, 50).
                                        if (dragoPosition.X < -1200)
                                        {
                                            dragoPosition.X += 5;
                                            dragoPosition.Y += 2.5f;
                                        }
                                    }
                                    spriteKandar.PlayAnimation(kandarAnimation);
                                }
                                



                                // The fade-out starts after 9 s, so the 1.2 to 10 s window also
                                // runs through it.
                                if (timerGeneral > 9)
                                    isExtingScreen = true;
                                break;
                            // Ending scene 1 plays videoEnd once and gives it 26 s before fading
                            // out.
                            case 1:
                                //Distruzione del castello -- SINGLE PLAYER MODE ONLY
                                timer1 += (float)gt.ElapsedGameTime.TotalSeconds;
                                timerGeneral += (float)gt.ElapsedGameTime.TotalSeconds;

                                try
                                {
                                    // Same start-once guard as the emperor video, using
                                    // isVideoEndingPlayed, which SetCutScene clears.
                                    if (!isVideoEndingPlayed)
                                    {
                                        // Play runs only from the Stopped state; otherwise the
                                        // flag is still set and the clip already in the player
                                        // keeps running.
                                        if (player.State == MediaState.Stopped)
                                        {
                                            player.IsLooped = false;
                                            player.IsMuted = false;
                                            if (!audioManager.musicOn)
                                                player.IsMuted = true;
                                            player.Play(videoEnd);
                                        }
                                        isVideoEndingPlayed = true;
                                    }
                                }
                                catch
                                {
                                    // If starting the video throws, timerGeneral jumps past 26, so
                                    // the scene fades out right away instead of showing an empty
                                    // frame.
                                    timerGeneral = 26.01f;
                                }


                                // Draw shows the video for this scene, and this check ends it by
                                // time rather than by the player's state.
                                if (timerGeneral > 26)
                                    isExtingScreen = true;
                                // Kandar is placed off to the right so scene 2 starts with him
                                // running in from X 1200.
                                kandarPosition.X = 1200;
                                kandarPosition.Y = 508;

                                break;
                            // Ending scene 2: Kandar runs left carrying the Bebe toward the happy
                            // Moglie.
                            case 2:
                                //Kandar torna a casa - perlopiù rrun
                                timer1 += (float)gt.ElapsedGameTime.TotalSeconds;
                                timerGeneral += (float)gt.ElapsedGameTime.TotalSeconds;
                                txtBackground = txtBGPalazzoKandar;
                                
                                kandar.facing = -1;
                                // Run animation by default, switched below to the breath animation
                                // once he arrives.
                                kandarAnimation = kandar.cuoioRunWithBabyAnimation;
                                spriteMoglie.PlayAnimation(moglieHappyAnimation);
                                mustDrawMago = false;
                                mustDrawAngelo = false;
                                mustDrawBebe = false;
                                mustDrawDrago = false;
                                mustDrawMoglie = true;
                                // At 6 pixels per frame from X 1200, he passes 250 after 159
                                // frames and then stands breathing.
                                if (kandarPosition.X > 250)
                                {
                                    kandarPosition.X -= 6;
                                }
                                else
                                    kandarAnimation = kandar.cuoioBreathWithBabyAnimation;
                                spriteKandar.PlayAnimation(kandarAnimation);

                                // The scene fades out 8 s after its fade-in.
                                if (timerGeneral > 8)
                                    isExtingScreen = true;
                                break;
                            // Ending scene 3: only sets mustDrawFinalScene, and Draw picks the
                            // ending based on videoEmpPlayed.
                            case 3:
                                //Rimangono SCuoioSaetta e moglie 9s
                                timer1 += (float)gt.ElapsedGameTime.TotalSeconds;
                                timerGeneral += (float)gt.ElapsedGameTime.TotalSeconds;
                                // SCuoioSaetta e moglie con btareaferr
                                mustDrawFinalScene = true;
                                

                                // The final scene lasts 35 s before the last fade-out; ExitScreen
                                // then marks the run finished, since sceneNumber is 3.
                                if (timerGeneral > 35)
                                    isExtingScreen = true;

                                break;


                        }

                    }

                }
            }

            // Fades run after the scene logic, so a scene keeps animating while the screen fades
            // in or out.
            if (isEnteringScreen)
            {
                EnterScreen();
            }
            else if (isExtingScreen)
            {                
                ExitScreen();
            }
        }

        
        /// <summary>
        /// Steps colorFade's R, G and B up by 10 per call; from black, 25 calls reach 250, which
        /// ends the fade-in and restarts the scene timers.
        /// </summary>
        public void EnterScreen()
        {
            // This method fades the screen in from black
            if (colorFade.R < 255)
                colorFade.R += 10;
            if (colorFade.G < 255)
                colorFade.G += 10;
            if (colorFade.B < 255)
                colorFade.B += 10;
            // The test stops at 250 rather than 255, so a channel that is a multiple of 10 stops
            // at 250 and never wraps past 255.
            if (colorFade.R >= 250 && colorFade.G >= 250 && colorFade.B >= 250)
            {
                isEnteringScreen = false;
                timerGeneral = 0.0f;
                timer1 = 0.0f;
            }
        }

        /// <summary>
        /// Steps the fade down by 10 per call; from 250 it takes 25 calls to reach 0, then it
        /// finishes the run after scene 3 or starts the next scene's fade-in.
        /// </summary>
        public void ExitScreen()
        {
            // This method fades the screen to black, then starts to entering screen
            if (colorFade.R > 0)
                colorFade.R -= 10;
            if (colorFade.G > 0)
                colorFade.G -= 10;
            if (colorFade.B > 0)
                colorFade.B -= 10;
            // An exact zero test is reached because the channels move in steps of 10 from 250.
            if (colorFade.R == 0 && colorFade.G == 0 && colorFade.B == 0)
            {
                isExtingScreen = false;
                // Scene 3 is the last scene of either run, so the run ends here instead of moving
                // on.
                if (sceneNumber == 3)
                {
                    isFinished = true;
                    // The intro music belongs only to the intro run, so it is stopped when that
                    // run finishes.
                    if (cutScNumber == 0)
                        introMusicInstance.Stop();
                    hasPlayed = true;
                }
                else
                {
                    // The next scene starts with a fade-in and cleared timers; its first Update
                    // frames run while the fade brightens.
                    sceneNumber++;
                    isEnteringScreen = true;
                    timerGeneral = 0.0f;
                    timer1 = 0.0f;
                }
                  
            }
        }


        /// <summary>
        /// Builds the frame from the state that Update set: the final ending scene, a playing
        /// video, or the layered scene of background, characters, orbiting figures and blink, all
        /// tinted by colorFade.
        /// </summary>
        public void Draw(SpriteBatch sb, GameTime gt, Player kandar, Matrix cameraTransform)
        {
            // Kandar's sprite is mirrored when he faces left (facing -1).
            SpriteEffects s = SpriteEffects.None;
            if (kandar.facing == -1)
            {
                s = SpriteEffects.FlipHorizontally;
            }
            // One batch stays open for the whole method; the good-ending path closes and reopens
            // it to switch blend states and leaves one open for the final End.
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The final scene replaces all other drawing, including the fireworks and glow that
            // run only here.
            if (mustDrawFinalScene)
            {
                // Good ending: mountain and glow, then fireworks drawn additively, then the
                // balcony and its glow on top.
                if (videoEmpPlayed)
                {
                    // timer2 advances in Draw, so the glow cycle follows draw calls rather than
                    // Update.
                    timer2 += (float)gt.ElapsedGameTime.TotalSeconds;

                    sb.Draw(txtGoodEndingMountain, Vector2.Zero, new Rectangle(0, 0, 1280, 720), colorFade, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    // Alpha climbs by 10 on each frame from the 50 it is reset to every 0.5 s;
                    // byte addition wraps past 255.
                    glowColor.A += 10;
                    // The glow layer shows only in the second half of each 0.5 s cycle, from 0.25
                    // s until timer2 is reset.
                    if (timer2 > 0.25f)
                    {

                        if (g == 0)
                            sb.Draw(txtGoodEndingMountainGlowBlue, Vector2.Zero, new Rectangle(0, 0, 1280, 720), glowColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        else if (g == 1)
                            sb.Draw(txtGoodEndingMountainGlowRed, Vector2.Zero, new Rectangle(0, 0, 1280, 720), glowColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        else
                            sb.Draw(txtGoodEndingMountainGlowYellow, Vector2.Zero, new Rectangle(0, 0, 1280, 720), glowColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                        
                    }
                        





                    // The batch is restarted with additive blending so overlapping fireworks
                    // brighten each other.
                    sb.End();

                    sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                    // Firework motion is driven from Draw, one step per rendered frame.
                    UpdateFireWorks();

                    // Shots are tinted with their firework's colour and drawn at their current
                    // position.
                    for (int i = 0; i < fireWorks.Count; i++)
                    {

                        // Only shots that have an animation assigned are drawn.
                        if (fireWorks[i].sprite.Animation != null)
                            fireWorks[i].sprite.Draw(gt, sb, fireWorks[i].pos, 0.0f, 1.0f, SpriteEffects.None, fireWorks[i].color, true);

                    }


                    
                    // Draws the bursts that UpdateFireWorks queued in cine, inside the same
                    // additive batch.
                    cine.Draw(sb, gt, true);

                    sb.End();
                    // Back to non-premultiplied blending so the balcony covers the fireworks and
                    // the mountain behind it.
                    sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    
                    
                    // Drawn after the fireworks, so it is the front layer of the ending.
                    sb.Draw(txtGoodEndingBalcone, Vector2.Zero, new Rectangle(0, 0, 1280, 720), colorFade, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    
                    

                    

                    if (timer2 > 0.25f)
                    {

                        if (g == 0)
                            sb.Draw(txtGoodEndingBalconeGlowBlue, Vector2.Zero, new Rectangle(0, 0, 1280, 720), glowColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        else if (g == 1)
                            sb.Draw(txtGoodEndingBalconeGlowRed, Vector2.Zero, new Rectangle(0, 0, 1280, 720), glowColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                        else
                            sb.Draw(txtGoodEndingBalconeGlowYellow, Vector2.Zero, new Rectangle(0, 0, 1280, 720), glowColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

                        
                    }

                    

                    // Every 0.5 s a new random glow colour is picked and its alpha drops to 50,
                    // restarting the cycle with the glow hidden until 0.25 s.
                    if (timer2 >= 0.5f)
                    {
                        timer2 = 0;
                        g = n.Next(3);
                        glowColor.A = 50;
                    }


                    

                }
                else
                {
                    // Bad ending: alpha pulses by 5 per frame; for example, 230 rises to 250,
                    // flips, falls to 5, then flips again, so it stays within byte range.
                    alphaGlow += 5 * alphaDir;
                    // The bounds are checked after the step, so the extremes reached are 250 and
                    // 5.
                    if (alphaGlow > 249 || alphaGlow < 10)
                        alphaDir *= -1;
                    glowColor.A = (byte)alphaGlow;


                    // The green glow is layered over the still background with the pulsing alpha.
                    sb.Draw(txtBadEnding, Vector2.Zero, new Rectangle(0, 0, 1280, 720), colorFade, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    sb.Draw(txtBadEndingBaglioreVerde, Vector2.Zero, new Rectangle(0, 0, 1280, 720), glowColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
            }
            else
            {
                // Video frames replace the scene during the emperor video phase and during ending
                // scene 1.
                if (cutScNumber == 8 && (sceneNumber == 1 || mustPlayVideoEmp))
                {
                    
                    // The texture is refreshed only while the player is not stopped, so the last
                    // fetched frame stays on screen after the clip ends.
                    if (player.State != MediaState.Stopped)
                        videoTexture = player.GetTexture();

                    // A 1024-wide frame at X 128 leaves 128 pixels on each side of a 1280-wide
                    // screen.
                    Rectangle screen = new Rectangle(128, 10, 1024, 716);

                    if (videoTexture != null)
                    {
                        sb.Draw(videoTexture, screen, colorFade);
                    }

                }
                else
                {
                    // Intro scene 2 and ending scene 0 take place at the altar, so the sky is
                    // drawn behind everything else there.
                    if ((cutScNumber == 0 && sceneNumber == 2) || (cutScNumber == 8 && sceneNumber == 0))
                    {
                        // After the beam appears in intro scene 2, the sky is drawn light green
                        // and does not follow the fade.
                        if (mustSkyOn)
                            sb.Draw(txtCielo, Vector2.Zero, Color.LightGreen);
                        else
                            sb.Draw(txtCielo, Vector2.Zero, colorFade);
                    }


                    // The beam is drawn before the background, so it sits behind the background's
                    // opaque parts.
                    if (mustDrawRaggio)
                        spriteRaggio.Draw(gt, sb, new Vector2(570.0f, 0.0f), Vector2.Zero,
                            0.0f, new Vector2(1.6873509f, 1.6873509f), SpriteEffects.None, colorFade, true);

                    // Ending scene 0 draws the altar shifted by (-200, -150) instead of using
                    // txtBackground.
                    if (cutScNumber == 8 && sceneNumber == 0)
                        sb.Draw(txtBGAltareCastello, new Vector2(-200, -150), colorFade);
                    else
                        sb.Draw(txtBackground, Vector2.Zero, new Rectangle(0, 0, 1280, 720), colorFade, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);


                    // The Moglie is stretched 1.15 wide and 0.985 tall.
                    if (mustDrawMoglie)
                        spriteMoglie.Draw(gt, sb, mogliePosition, Vector2.Zero, 0.0f, new Vector2(1.15f, 0.985f), SpriteEffects.None, colorFade, true);
                    // Outside cut scene 8, the Bebe is drawn before the angels, the Mago and
                    // Kandar, so they overlap it; in cut scene 8 it is drawn after Kandar and
                    // mirrored.
                    if (cutScNumber != 8) 
                        if (mustDrawBebe)
                            spriteBebe.Draw(gt, sb, bebePosition, 0.0f, SpriteEffects.None, colorFade, true);

                    // The first angel's flip comes from sfxAngelo1, which intro scene 1 changes,
                    // while the second is always mirrored.
                    if (mustDrawAngelo)
                    {
                        spriteAngelo1.Draw(gt, sb, angelo1Position, 0.0f, 1.2f, sfxAngelo1, colorFade, true);
                        spriteAngelo2.Draw(gt, sb, angelo2Position, 0.0f, 1.2f, SpriteEffects.FlipHorizontally, colorFade, true);
                    }
                    if (mustDrawLord)
                        spriteLord.Draw(gt, sb, lordPosition, 0.0f, 1.2f, SpriteEffects.None, colorFade, true);
                    // The Mago is mirrored except in scene 2.
                    if (mustDrawMago)
                    {
                        if (sceneNumber != 2)
                            spriteMago.Draw(gt, sb, magoPosition, 0.0f, 1.4f, SpriteEffects.FlipHorizontally, colorFade, true);
                        else
                            spriteMago.Draw(gt, sb, magoPosition, 0.0f, 1.4f, SpriteEffects.None, colorFade, true);
                    }
                    if (mustDrawKandar)
                        spriteKandar.Draw(gt, sb, kandarPosition, kandarRotation, 1.0f, s, colorFade, true);
                    // Drawn after Kandar so the Bebe appears in front of him in the ending scenes.
                    if (cutScNumber == 8)
                    {
                        if (mustDrawBebe)
                            spriteBebe.Draw(gt, sb, bebePosition, 0.0f, SpriteEffects.FlipHorizontally, colorFade, true);
                    }



                    // The figures use Color.White, so they ignore the fade tint.
                    if (mustDrawGods)
                    {
                        sb.Draw(Art.imgGodFuoco, godFirePosition, Color.White);
                        sb.Draw(Art.imgGodGhiaccio, godIcePosition, Color.White);
                        sb.Draw(Art.imgGodVento, godWindPosition, Color.White);
                        sb.Draw(Art.imgGodPiaghe, godPiaghePosition, Color.White);
                        sb.Draw(Art.imgGodPiante, godPlantPosition, Color.White);
                        sb.Draw(Art.imgGodFulmine, godFulminePosition, Color.White);
                        sb.Draw(Art.imgGodBlack, godBlackPosition, Color.White);
                    }


                    // The blink is drawn last at scale 5 from the top-left corner, so it covers
                    // the whole frame.
                    if (mustBlink)
                        spriteBlink.Draw(gt, sb, Vector2.Zero, 0.0f, 5.0f, SpriteEffects.None, Color.White, true);


                }

            }
            // Closes whichever batch is still open: the first one, or the one reopened by the
            // good-ending path.
            sb.End();
        }


    }
}
