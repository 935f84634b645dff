/*
 * Drives the ambient and character effects of a side-scrolling level: it creates particle systems
 * and looping sounds for levels 1 to 3, feeds them particles every frame according to where the
 * player stands and what armour and weapons are active, and in level 3 also moves the player for
 * wind and ice. The expected order is the constructor, then LoadContent for one level, then
 * LoadContentPlayer, then Update and DrawParticles once per frame, with Clear or Dispose at the
 * end. Each level-specific call must receive the same level number that was loaded, because only
 * that level's array slots and sounds are ever filled. Particle systems are registered in the
 * game's component collection so the game updates and draws them. The only state shared between
 * calls is in the fields: the particle arrays, the sound instances, and timers and accumulators
 * such as the rain ramp and the ice momentum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{

    class LevelEventManager
    {
        /// <summary>
        /// Created in the constructor and registered as a game component. Dispose unloads both the
        /// component and its content manager, and DisableDistortion switches it off without
        /// removing it.
        /// </summary>
        DistortionComponent distortionComponent;
        /// <summary>
        /// Whether the player was on the ground in the previous Update call. Together with the
        /// current state it detects a landing, which triggers a dust puff.
        /// </summary>
        bool wasOnGround = false;

        const float initialViewAngle = MathHelper.PiOver2;
        const float CameraRotationSpeed = (float)0.1;
        const float ViewDistance = (float)750.0;

        Distorter distorter;
        int currentDistorter;

        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        Vector2 overlayTextLocation;

        Texture2D background;

        public SoundEffect incendioCollinaSound;
        public SoundEffectInstance incendioCollinaSoundInstance;

        public SoundEffect cateneTorreSound;
        public SoundEffectInstance cateneTorreSoundInstance;

        public SoundEffect pioggiaSound;
        public SoundEffectInstance pioggiaSoundInstance;

        public SoundEffect tuonoSound;
        public SoundEffectInstance tuonoSoundInstance;

        public SoundEffect groundShakeSound;
        public SoundEffectInstance groundShakeSoundInstance;

        

        /// <summary>
        /// Static, so it is shared by every instance of this class and keeps its value when a level
        /// is reloaded. It counts seconds toward the next step of the level 2 rain ramp.
        /// </summary>
        static float timeRain = 0;
        /// <summary>
        /// Seconds between two rain-intensity steps. With 1.0, the rain reaches its top level of 5
        /// about five seconds after entering the village zone.
        /// </summary>
        static float maxTimeRain = (float)1.0;

        bool mustDrawLightingsTexture = false;
        float maxTimeNevicata = (float)4.0;
        float maxTimeTempestaNeve = (float)4.0;
        float timeNevicata = 0;
        float timeTempestaNeve = 0;
        /// <summary>
        /// Current rain intensity, from 0 to 5. Update runs this many emission rounds per frame,
        /// each adding 8 rain particles. Nothing in this class resets it when the player leaves the
        /// zone or a level is reloaded.
        /// </summary>
        int tr = 0;
        /// <summary>
        /// Signed horizontal momentum on the level 3 ice, clamped to ±maxIceAcceleration. Positive
        /// values push right and negative values push left. LoadContent resets it to zero.
        /// </summary>
        float iceAcceleration = 0;
        float maxIceAcceleration = (float)4.0;

        int prevKandarDir;

        /// <summary>
        /// The size of each array is fixed here, but its slots stay null until LoadContent (level
        /// systems) or LoadContentPlayer (player systems) fills them. Any method that indexes a
        /// level array must therefore be called with the level number that was actually loaded.
        /// </summary>
        FireParticleSystem[] fireParticles = new FireParticleSystem[17];
        SmokePlumeParticleSystem[] smokePlumeParticles = new SmokePlumeParticleSystem[2];
        RogoCollinaFireParticleSystem[] rogoCollinaParticles = new RogoCollinaFireParticleSystem[3];
        PioggiaParticleSystem[] pioggiaCastelliParticles = new PioggiaParticleSystem[5];
        FittaPioggiaParticleSystem[] pioggiaVillaggioParticles = new FittaPioggiaParticleSystem[8];
        NeveParticleSystem[] neveParticles = new NeveParticleSystem[1];

        MelmaArmourParticleSystem[] melmaParticles = new MelmaArmourParticleSystem[1];

        /// <summary>
        /// Scratch position reused by several emitters in Update. Each branch overwrites the
        /// components it needs and then moves it between emissions, so nothing should rely on the
        /// value it held before.
        /// </summary>
        Vector3 sanguePosition = Vector3.Zero;
        Vector2 sangueAnimPosition = Vector2.Zero;
        BloodParticleSystem[] sangueParticles = new BloodParticleSystem[1];
        VenomParticleSystem[] venomParticles = new VenomParticleSystem[1];
        VenomCloudParticleSystem[] venomCloudParticles = new VenomCloudParticleSystem[1];
        MoscerinoParticleSystem[] moscerinoParticles = new MoscerinoParticleSystem[2];
        RogoVulcanoFireParticleSystem[] rogoVulcanoParticles = new RogoVulcanoFireParticleSystem[5];
        NevicataParticleSystem[] nevicataParticles = new NevicataParticleSystem[8];
        TempestaNeveParticleSystem[] tempestaNeveParticles = new TempestaNeveParticleSystem[8];
        IceArmourParticleSystem[] iceArmourParticles = new IceArmourParticleSystem[2];
        PiagheParticleSystem[] piagheArmourParticles = new PiagheParticleSystem[2];
        FireArmourParticleSystem[] fuocoArmourParticles = new FireArmourParticleSystem[2];
        SecondFireArmourParticleSystem[] secondFuocoArmourParticles = new SecondFireArmourParticleSystem[2];
        RingFireParticleSystem[] ringFireParticles = new RingFireParticleSystem[2];
        FireTempestaParticleSystem[] fireTempestaParticles = new FireTempestaParticleSystem[2];
        SferaParticleSystem[] sferaParticles = new SferaParticleSystem[1];
        PetaloParticleSystem[] petaloParticles = new PetaloParticleSystem[1];
        BlackVenomParticleSystem[] neraArmourParticles = new BlackVenomParticleSystem[1];
        VenomBlackParticleSystem[] neraVenomParticles = new VenomBlackParticleSystem[1];
        DustParticleSystem[] polvereParticles = new DustParticleSystem[1];

        /// <summary>
        /// Particles are added with Vector3 positions whose Z is usually -20. That keeps them
        /// inside the 0 to 1000 depth range of the orthographic projection built in DrawParticles.
        /// </summary>
        List<Projectile> projectiles = new List<Projectile>();
        /// <summary>
        /// Static and shared by all instances. It supplies every random angle, offset and animation
        /// choice in this class.
        /// </summary>
        static Random random = new Random();

        /// <summary>
        /// Seconds accumulated since the last burst of level 3 volcano particles. It is reset to
        /// zero after each burst.
        /// </summary>
        float timeToEmitVulcanoParticles = 0;
        /// <summary>
        /// Minimum gap between volcano bursts. At about 60 updates per second (roughly 0.0167 s
        /// each), a burst fires every third or fourth frame.
        /// </summary>
        float maxTimeToEmitVulcanoParticles = (float)0.05;
        GraphicsDevice device;

        /// <summary>
        /// Scratch vector used to write a whole new player position after the wind or ice adjusts
        /// only its X coordinate.
        /// </summary>
        Vector2 posToPlaceKandar = new Vector2();
        Vector2 fulminePosA = new Vector2();
        Vector2 fulminePosB = new Vector2();

        /// <summary>
        /// A single animation player reused for all 50 blood spurts queued per frame while the
        /// blood effect is on.
        /// </summary>
        AnimationPlayer spriteSangue = new AnimationPlayer();
        Rectangle rLighting = new Rectangle();

        /// <summary>
        /// The distortion component receives the distortion content manager before it is added to
        /// the game. Dispose later unloads that same content manager.
        /// </summary>
        public LevelEventManager(Game game, ContentManager cmDistortion)
        {
            distortionComponent = new DistortionComponent(game);
            distortionComponent.cmDistortion = cmDistortion;
            game.Components.Add(distortionComponent);
        }
        /// <summary>
        /// Only clears the component's isActive flag. The component stays registered, and its draw
        /// methods can still be called through this class.
        /// </summary>
        public void DisableDistortion()
        {
            distortionComponent.isActive = false;
        }

        /// <summary>
        /// Sound instances exist only after LoadContent has run for the matching level, so the
        /// level number must match the loaded level. Each instance is stopped only if it is
        /// currently playing, and level 3 has no looping sounds to stop.
        /// </summary>
        public void StopSounds(int levelNumber)
        {
            if (levelNumber == 1)
            {
                if (incendioCollinaSoundInstance.State == SoundState.Playing) incendioCollinaSoundInstance.Stop();
            }
            if(levelNumber == 2)
            {
                if (pioggiaSoundInstance.State == SoundState.Playing) pioggiaSoundInstance.Stop();
                if (cateneTorreSoundInstance.State == SoundState.Playing) cateneTorreSoundInstance.Stop();
            }
        }
        /// <summary>
        /// Builds the sounds and particle systems that belong to one level (1, 2 or 3); any other
        /// number only resets the ice momentum. LoadContentPlayer must be called as well before
        /// Update or DrawParticles, since both touch the player-attached systems unconditionally.
        /// </summary>
        public void LoadContent(Game game, GraphicsDevice graphicsDevice, ContentManager cm, int levelNumber)
        {

            // Clears leftover ice momentum from a previous run, so the player does not start a new
            // level already drifting.
            iceAcceleration = 0;
            switch (levelNumber)
            {
                case 1:

                    // Looped, so once started it plays until Update or StopSounds stops it.
                    incendioCollinaSound = cm.Load<SoundEffect>("Sounds/Levels/incendio_collina");
                    incendioCollinaSoundInstance = incendioCollinaSound.CreateInstance();
                    incendioCollinaSoundInstance.IsLooped = true;
                    

                    // Each system is created, initialized and added to the game's components,
                    // which lets the game update and draw it without further calls from here.
                    for (int i = 0; i < fireParticles.Length; i++)
                    {
                        fireParticles[i] = new FireParticleSystem(game, cm);
                        fireParticles[i].Initialize();
                        game.Components.Add(fireParticles[i]);
                    }

                    for (int i = 0; i < rogoCollinaParticles.Length; i++)
                    {
                        rogoCollinaParticles[i] = new RogoCollinaFireParticleSystem(game, cm);
                        rogoCollinaParticles[i].Initialize();
                        game.Components.Add(rogoCollinaParticles[i]);
                    }

                    for (int i = 0; i < pioggiaCastelliParticles.Length; i++)
                    {
                        pioggiaCastelliParticles[i] = new PioggiaParticleSystem(game, cm);
                        pioggiaCastelliParticles[i].Initialize();
                        game.Components.Add(pioggiaCastelliParticles[i]);
                    }

                   
                    break;

                // Level 2 has two looping sounds. The chains loop plays only inside one region of
                // the map, and the rain loop fades in and out with the village rain zone.
                case 2:
                    cateneTorreSound = cm.Load<SoundEffect>("Sounds/Levels/catene_liv2");
                    cateneTorreSoundInstance = cateneTorreSound.CreateInstance();
                    cateneTorreSoundInstance.IsLooped = true;

                    pioggiaSound = cm.Load<SoundEffect>("Sounds/Levels/pioggia");
                    pioggiaSoundInstance = pioggiaSound.CreateInstance();
                    pioggiaSoundInstance.IsLooped = true;

                    // In level 2 the distorter is set up with a DistortionScale of 0 and stored in
                    // the field. Level 3 is the only case here that assigns a distorter to the
                    // component.
                    distorter = new Distorter();
                    currentDistorter = 0;

                    distorter.ModelName = "Cylinder";
                    distorter.World = Matrix.CreateScale(600f);
                    distorter.Model = game.Content.Load<Model>("Graphics/FX/Cylinder");
                    distorter.Technique = DistortionComponent.DistortionTechnique.HeatHaze;
                    distorter.DistortionScale = 0f;
                    distorter.DistortionBlur = true;


                    melmaParticles[0] = new MelmaArmourParticleSystem(game, cm);
                    melmaParticles[0].Initialize();
                    game.Components.Add(melmaParticles[0]);

                    for (int i = 0; i < pioggiaVillaggioParticles.Length; i++)
                    {
                        pioggiaVillaggioParticles[i] = new FittaPioggiaParticleSystem(game, cm);
                        pioggiaVillaggioParticles[i].Initialize();
                        game.Components.Add(pioggiaVillaggioParticles[i]);
                    }
                   
                    for (int i = 0; i < rogoCollinaParticles.Length; i++)
                    {
                        rogoCollinaParticles[i] = new RogoCollinaFireParticleSystem(game, cm);
                        rogoCollinaParticles[i].Initialize();
                        game.Components.Add(rogoCollinaParticles[i]);
                    }

                    for (int i = 0; i < smokePlumeParticles.Length; i++)
                    {
                        smokePlumeParticles[i] = new SmokePlumeParticleSystem(game, cm);
                        smokePlumeParticles[i].Initialize();
                        game.Components.Add(smokePlumeParticles[i]);
                    }
                    // The rain loop starts quiet. Update raises its volume by 0.001 per frame
                    // inside the rain zone, so going from 0.1 to 0.8 takes 700 frames, about 11.7
                    // seconds at 60 frames per second.
                    pioggiaSoundInstance.Volume = (float)0.1;
                    break;

                case 3:

                    distorter = new Distorter();
                    currentDistorter = 0;

                    distorter.ModelName = "Cylinder";
                    distorter.World = Matrix.CreateScale(600f);
                    distorter.Model = game.Content.Load<Model>("Graphics/FX/Cylinder");
                    distorter.Technique = DistortionComponent.DistortionTechnique.HeatHaze;
                    // A small non-zero scale gives the level 3 volcano area its heat-haze
                    // distortion once the distorter is handed to the component below.
                    distorter.DistortionScale = 0.008f;
                    distorter.DistortionBlur = true;
                    distortionComponent.Distorter = distorter;


                    // Slot 0 keeps the system's default blend state. Slots 1 to 4 are switched to
                    // alpha blending in the loop below, so the same fire effect is drawn in two
                    // ways.
                    rogoVulcanoParticles[0] = new RogoVulcanoFireParticleSystem(game, cm);
                    rogoVulcanoParticles[0].Initialize();
                    game.Components.Add(rogoVulcanoParticles[0]);

                    for (int i = 1; i < rogoVulcanoParticles.Length; i++)
                    {
                        rogoVulcanoParticles[i] = new RogoVulcanoFireParticleSystem(game, cm);
                        rogoVulcanoParticles[i].Initialize();
                        rogoVulcanoParticles[i].settings.BlendState = BlendState.AlphaBlend;
                        game.Components.Add(rogoVulcanoParticles[i]);
                    }

                    nevicataParticles[0] = new NevicataParticleSystem(game, cm);
                    nevicataParticles[0].Initialize();
                    game.Components.Add(nevicataParticles[0]);
                    for (int i = 1; i < nevicataParticles.Length; i++)
                    {
                        nevicataParticles[i] = new NevicataParticleSystem(game, cm);
                        nevicataParticles[i].Initialize();
                        game.Components.Add(nevicataParticles[i]);
                    }

                    for (int i = 0; i < tempestaNeveParticles.Length; i++)
                    {
                        tempestaNeveParticles[i] = new TempestaNeveParticleSystem(game, cm);
                        tempestaNeveParticles[i].Initialize();
                        game.Components.Add(tempestaNeveParticles[i]);
                    }

                    break;
            }


           
        }

        /// <summary>
        /// Creates the systems that follow the player regardless of level: dust, orb, snow, blood,
        /// venom, petals, black armour and venom, ice, fire, ring, storm, plague and gnat effects.
        /// Several of them are not initialized explicitly here, only constructed and added to the
        /// game's components.
        /// </summary>
        public void LoadContentPlayer(Game game, GraphicsDevice graphicsDevice, ContentManager cm, int levelNumber)
        {
            polvereParticles[0] = new DustParticleSystem(game, cm);
            game.Components.Add(polvereParticles[0]);
            sferaParticles[0] = new SferaParticleSystem(game, cm);
            game.Components.Add(sferaParticles[0]);


            neveParticles[0] = new NeveParticleSystem(game, cm);
            game.Components.Add(neveParticles[0]);

            sangueParticles[0] = new BloodParticleSystem(game, cm);
            game.Components.Add(sangueParticles[0]);

            venomParticles[0] = new VenomParticleSystem(game, cm);
            game.Components.Add(venomParticles[0]);
            venomCloudParticles[0] = new VenomCloudParticleSystem(game, cm);
            game.Components.Add(venomCloudParticles[0]);
            petaloParticles[0] = new PetaloParticleSystem(game, cm);
            game.Components.Add(petaloParticles[0]);
            neraArmourParticles[0] = new BlackVenomParticleSystem(game, cm);
            game.Components.Add(neraArmourParticles[0]);
            neraVenomParticles[0] = new VenomBlackParticleSystem(game, cm);
            game.Components.Add(neraVenomParticles[0]);
            // Two-slot arrays: Update mainly emits into slot 0, and uses slot 1 only for a few
            // weapon effects that need two overlapping systems.
            for (int i = 0; i < iceArmourParticles.Length; i++)
            {
                iceArmourParticles[i] = new IceArmourParticleSystem(game, cm);
                iceArmourParticles[i].Initialize();
                game.Components.Add(iceArmourParticles[i]);
            }
            for (int i = 0; i < fuocoArmourParticles.Length; i++)
            {
                fuocoArmourParticles[i] = new FireArmourParticleSystem(game, cm);
                fuocoArmourParticles[i].Initialize();
                game.Components.Add(fuocoArmourParticles[i]);
            }
            for (int i = 0; i < secondFuocoArmourParticles.Length; i++)
            {
                secondFuocoArmourParticles[i] = new SecondFireArmourParticleSystem(game, cm);
                secondFuocoArmourParticles[i].Initialize();
                game.Components.Add(secondFuocoArmourParticles[i]);
            }
            for (int i = 0; i < ringFireParticles.Length; i++)
            {
                ringFireParticles[i]= new RingFireParticleSystem(game, cm);
                ringFireParticles[i].Initialize();
                game.Components.Add(ringFireParticles[i]);
            }
            for (int i = 0; i < fireTempestaParticles.Length; i++)
            {
                fireTempestaParticles[i] = new FireTempestaParticleSystem(game, cm);
                fireTempestaParticles[i].Initialize();
                game.Components.Add(fireTempestaParticles[i]);
            }
            for (int i = 0; i < piagheArmourParticles.Length; i++)
            {
                piagheArmourParticles[i] = new PiagheParticleSystem(game, cm);
                piagheArmourParticles[i].Initialize();
                game.Components.Add(piagheArmourParticles[i]);
            }

            for (int i = 0; i < moscerinoParticles.Length; i++)
            {
                moscerinoParticles[i] = new MoscerinoParticleSystem(game, cm);
                moscerinoParticles[i].Initialize();
                game.Components.Add(moscerinoParticles[i]);
            }
        }
        /// <summary>
        /// Removes only the current level's particle systems: each one unloads its effect, is
        /// disposed and is taken out of the game's components. The player systems, the sounds and
        /// the distortion component are left alone, and the array slots still hold the disposed
        /// objects afterwards.
        /// </summary>
        public void Clear(int levelNumber, Game game)
        {
            switch (levelNumber)
            {
                case 1:
                    for (int i = 0; i < fireParticles.Length; i++)
                    {
                        fireParticles[i].unLoadParticleEffect();
                        fireParticles[i].Dispose();
                        game.Components.Remove(fireParticles[i]);
                    }
                    for (int i = 0; i < rogoCollinaParticles.Length; i++)
                    {
                        rogoCollinaParticles[i].unLoadParticleEffect();
                        rogoCollinaParticles[i].Dispose();
                        game.Components.Remove(rogoCollinaParticles[i]);
                    }

                    for (int i = 0; i < pioggiaCastelliParticles.Length; i++)
                    {
                        pioggiaCastelliParticles[i].unLoadParticleEffect();
                        pioggiaCastelliParticles[i].Dispose();
                        game.Components.Remove(pioggiaCastelliParticles[i]);
                    }
                    break;

                case 2:
                    for (int i = 0; i < melmaParticles.Length; i++)
                    {
                        melmaParticles[i].unLoadParticleEffect();
                        melmaParticles[i].Dispose();
                        game.Components.Remove(melmaParticles[i]);
                    }
                    for (int i = 0; i < pioggiaVillaggioParticles.Length; i++)
                    {
                        pioggiaVillaggioParticles[i].unLoadParticleEffect();
                        pioggiaVillaggioParticles[i].Dispose();
                        game.Components.Remove(pioggiaVillaggioParticles[i]);
                    }
                    
                    for (int i = 0; i < rogoCollinaParticles.Length; i++)
                    {
                        rogoCollinaParticles[i].unLoadParticleEffect();
                        rogoCollinaParticles[i].Dispose();
                        game.Components.Remove(rogoCollinaParticles[i]);
                    }
                    for (int i = 0; i < smokePlumeParticles.Length; i++)
                    {
                        smokePlumeParticles[i].unLoadParticleEffect();
                        smokePlumeParticles[i].Dispose();
                        game.Components.Remove(smokePlumeParticles[i]);
                    }
                    break;

                case 3:
                    for (int i = 0; i < rogoVulcanoParticles.Length; i++)
                    {
                        rogoVulcanoParticles[i].unLoadParticleEffect();
                        rogoVulcanoParticles[i].Dispose();
                        game.Components.Remove(rogoVulcanoParticles[i]);
                    }
                    for (int i = 0; i < nevicataParticles.Length; i++)
                    {
                        nevicataParticles[i].unLoadParticleEffect();
                        nevicataParticles[i].Dispose();
                        game.Components.Remove(nevicataParticles[i]);
                    }
                    for (int i = 0; i < tempestaNeveParticles.Length; i++)
                    {
                        tempestaNeveParticles[i].unLoadParticleEffect();
                        tempestaNeveParticles[i].Dispose();
                        game.Components.Remove(tempestaNeveParticles[i]);
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Rotates a point around a pivot by the given angle using the standard 2D rotation matrix.
        /// For example, point (1,0) around pivot (0,0) by π/2 gives (0,1).
        /// </summary>
        public static Vector2 RotateVector2(Vector2 point, Vector2 pivot, float radians)
        {
            float cosRadians = (float)Math.Cos(radians);
            float sinRadians = (float)Math.Sin(radians);
            Vector2 translatedPoint = new Vector2();
            // Shifting the point so the pivot is at the origin lets the plain rotation formula
            // apply. The pivot is added back in the return expression.
            translatedPoint.X = point.X - pivot.X;
            translatedPoint.Y = point.Y - pivot.Y;
            return new Vector2
            {
                X = translatedPoint.X * cosRadians - translatedPoint.Y * sinRadians + pivot.X,
                Y = translatedPoint.X * sinRadians + translatedPoint.Y * cosRadians + pivot.Y
            };
        }
        /// <summary>
        /// Runs once per frame. It emits particles for the player's state, armour and weapons,
        /// then, when the player is alive and the map is not shown, runs the level's location-based
        /// effects. In level 3 it also sets the wind and ice flags on the player and moves the
        /// player directly. Requires both LoadContent for this level and LoadContentPlayer.
        /// </summary>
        public void Update(int levelNumber, Player kandar, GameTime gameTime, Cinemation cine, 
            LightingManager fulminiManager, bool isInPause, 
            bool isDialogOnAir, bool isShowingMap, AudioManager audio)
        {

            mustDrawLightingsTexture = false;

            // On death the level loops are stopped immediately, and an ice-armour burst is emitted
            // every frame the player stays dead, about 70 units above the left foot's height.
            if (kandar.IsAlive == false) {
                if (levelNumber == 1)
                    if (incendioCollinaSoundInstance.State == SoundState.Playing) incendioCollinaSoundInstance.Stop();
                if (levelNumber == 2)
                {
                    if (cateneTorreSoundInstance.State == SoundState.Playing) cateneTorreSoundInstance.Stop();
                    if (pioggiaSoundInstance.State == SoundState.Playing) pioggiaSoundInstance.Stop();
                }


                iceArmourParticles[0].AddParticle(RandomPointOnCircle(kandar.LeftFoot.X + 10, kandar.LeftFoot.Y - 70), Vector3.Zero);
                iceArmourParticles[0].AddParticle(RandomPointOnCircle(kandar.RightFoot.X - 10, kandar.LeftFoot.Y - 70), Vector3.Zero);
            }

            // Dust is emitted while the player walks on the ground, and on the first grounded
            // frame after being airborne, which gives a landing puff even with zero horizontal
            // speed.
            if (kandar.IsOnGround)
            {
                if(kandar.Velocity.X != 0 || !wasOnGround)
                {
                    polvereParticles[0].AddParticle(RandomPointOnCircle(kandar.LeftFoot.X + 10, kandar.LeftFoot.Y - 5), Vector3.Zero);
                    polvereParticles[0].AddParticle(RandomPointOnCircle(kandar.RightFoot.X - 10, kandar.LeftFoot.Y - 5), Vector3.Zero);
                }
                
            }

            // Must run after the dust check; updating it earlier would make the landing test
            // always see the current state.
            wasOnGround = kandar.IsOnGround;

            // Orb particles require both an armour level of at least 1 and the magic marble flag.
            if(kandar.armourWear>=1 && kandar.hasMagicMarble)
            {
                sferaParticles[0].AddParticle(RandomPointOnCircle(kandar.LeftFoot.X+10, kandar.LeftFoot.Y-70), Vector3.Zero);
                sferaParticles[0].AddParticle(RandomPointOnCircle(kandar.RightFoot.X-10, kandar.LeftFoot.Y-70), Vector3.Zero);
            }

            // Queues 50 blood-spurt animations per frame at random spots within 800 units
            // horizontally and 500 vertically of the player. Random.Next excludes its upper bound,
            // so X falls in [X−800, X+799].
            if (kandar.isBeastOfBloodOn)
            {
                for (int i = 0; i < 50; i++)
                {
                    sanguePosition.X = random.Next((int)kandar.Position.X - 800, (int)kandar.Position.X + 800);
                    sanguePosition.Y = random.Next((int)kandar.Position.Y - 500, (int)kandar.Position.Y + 500);
                    sangueAnimPosition.X = sanguePosition.X;
                    sangueAnimPosition.Y = sanguePosition.Y;
                    spriteSangue.PlayAnimation(Art.FiottoSangueAnimation1);

                    // Each spurt gets a random value below 5 and another below 3 from the shared
                    // Random. What those two arguments control is up to Cinemation.AddFirstPlan.
                    cine.AddFirstPlan(Art.GetFiottoSangueAnimation(), sangueAnimPosition, spriteSangue, 1, random.Next(5), Color.White, random.Next(3));
                }
            }

            // Armour level 2 emits plague particles around the body, with an extra point 40 units
            // ahead in the facing direction while moving. It then adds trails to the player's
            // active weapons according to their name code.
            if (kandar.armourWear==2)
            {
                piagheArmourParticles[0].AddParticle(RandomPointOnCircle(kandar.LeftFoot.X + 20, kandar.LeftFoot.Y - 85), Vector3.Zero);
                piagheArmourParticles[0].AddParticle(RandomPointOnCircle(kandar.RightFoot.X - 10, kandar.LeftFoot.Y - 30), Vector3.Zero);
                if (kandar.Velocity.X != 0)
                    piagheArmourParticles[0].AddParticle(RandomPointOnCircle((kandar.LeftFoot.X + kandar.RightFoot.X) / 2 + 40 * kandar.facing, kandar.LeftFoot.Y - 70), Vector3.Zero);
                foreach (Weapon weapon in kandar.weapons)
                {
                    
                    // For weapon name 2, five positions are emitted into both gnat systems each
                    // frame. The anchor is 20 units below the hitbox's top-left corner when
                    // directionY is 0, and 20 units to its right otherwise.
                    if (weapon.name == 2)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            if (weapon.directionY == 0)
                            {
                                moscerinoParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top + 20), Vector3.Zero);
                                moscerinoParticles[1].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top + 20), Vector3.Zero);

                            }
                            else
                            {
                                moscerinoParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 20, weapon.HitBox.Top), Vector3.Zero);
                                moscerinoParticles[1].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 20, weapon.HitBox.Top), Vector3.Zero);

                            }
                        }
                    }
                    else if (weapon.name == 24)
                    {
                        // A column of four venom-cloud particles is placed 40 units inside the
                        // hitbox's left edge, starting 5 units above its top and stepping 35 units
                        // down, so it spans about 105 units.
                        sanguePosition.X = weapon.HitBox.Left+40;
                        sanguePosition.Y = weapon.HitBox.Top-5;
                        sanguePosition.Z = -10;
                        for (int k = 0; k < 4; k++)
                        {
                            venomCloudParticles[0].AddParticle(sanguePosition, Vector3.Zero);
                            sanguePosition.Y = sanguePosition.Y + 35;
                        }
                    }
                    else if (weapon.name == 1)
                    {
                        // Horizontal throw (directionY 0): eight blood particles are placed 4
                        // units apart along the facing direction, starting from the weapon's
                        // scaled margin offset. Otherwise four particles are stacked 5 units apart
                        // vertically.
                        if (weapon.directionY == 0)
                        {
                            sanguePosition.X = weapon.Position.X + weapon.marginLeft * weapon.scale-15;
                            sanguePosition.Y = weapon.Position.Y + weapon.marginTop * weapon.scale+15;
                            sanguePosition.Z = -30;
                            for (int k = 0; k < 8; k++)
                            {
                                sangueParticles[0].AddParticle(sanguePosition, Vector3.Zero);
                                sanguePosition.X = sanguePosition.X + 4*kandar.facing;
                            }
                        }
                        else
                        {
                            sanguePosition.X = weapon.Position.X + weapon.marginLeft * weapon.scale + 15;
                            sanguePosition.Y = weapon.Position.Y + weapon.marginTop * weapon.scale;
                            sanguePosition.Z = -10;
                            for (int k = 0; k < 4; k++)
                            {
                                sangueParticles[0].AddParticle(sanguePosition, Vector3.Zero);
                                sanguePosition.Y = sanguePosition.Y + 5;
                            }
                        }
                    }
                    
                }
            }
            // Armour level 3 emits fire particles around the body, plus two particles 40 units
            // ahead in the facing direction while moving. Each active weapon then gets a fire
            // trail chosen by its name code.
            if (kandar.armourWear == 3)
            {
                fuocoArmourParticles[0].AddParticle(RandomPointOnCircle(kandar.LeftFoot.X + 20, kandar.LeftFoot.Y - 20), Vector3.Zero);
                fuocoArmourParticles[0].AddParticle(RandomPointOnCircle(kandar.RightFoot.X - 10, kandar.LeftFoot.Y - 60), Vector3.Zero);
                if(kandar.Velocity.X != 0)
                {
                    secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle((kandar.LeftFoot.X + kandar.RightFoot.X) / 2 + 40 * kandar.facing, kandar.LeftFoot.Y - 70), Vector3.Zero);
                    secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle((kandar.LeftFoot.X + kandar.RightFoot.X) / 2 + 40 * kandar.facing, kandar.LeftFoot.Y - 20), Vector3.Zero);
                }
                    
                foreach (Weapon weapon in kandar.weapons)
                {
                    if (weapon.name == 2)
                    {
                        // The wide circle (radius 60) makes a fire ring around the hitbox's
                        // top-left corner.
                        ringFireParticles[0].AddParticle(RandomPointOnCircleFire(weapon.HitBox.Left, weapon.HitBox.Top), Vector3.Zero);
                    }
                    else if (weapon.name == 33)
                    {
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 40, weapon.HitBox.Top + 60), Vector3.Zero);
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 50, weapon.HitBox.Top + 60), Vector3.Zero);
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 60, weapon.HitBox.Top + 60), Vector3.Zero);
                        secondFuocoArmourParticles[1].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 70, weapon.HitBox.Top + 60), Vector3.Zero);
                        secondFuocoArmourParticles[1].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 80, weapon.HitBox.Top + 60), Vector3.Zero);
                        secondFuocoArmourParticles[1].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 90, weapon.HitBox.Top + 60), Vector3.Zero);

                    }
                    else if (weapon.name == 32)
                    {

                        // Several points repeat the hitbox corner. The others run down the left
                        // edge at offsets of 30, 50, 70, 90, 110 and 150, which produces a
                        // vertical flame column mixed from two systems.
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top), Vector3.Zero);
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left+10, weapon.HitBox.Top), Vector3.Zero);
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top), Vector3.Zero);
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left+10, weapon.HitBox.Top + 30), Vector3.Zero);
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top), Vector3.Zero);
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left+10, weapon.HitBox.Top + 50), Vector3.Zero);
                        ringFireParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top), Vector3.Zero);
                        ringFireParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 10, weapon.HitBox.Top+70), Vector3.Zero);
                        ringFireParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top), Vector3.Zero);
                        ringFireParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 10, weapon.HitBox.Top + 90), Vector3.Zero);
                        ringFireParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left+10, weapon.HitBox.Top + 110), Vector3.Zero);
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top), Vector3.Zero); 
                        secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 10, weapon.HitBox.Top + 150), Vector3.Zero);

                    }
                    else if (weapon.name == 36)
                    {
                        // The same ring point is fed to both ring systems, 30 units above the
                        // weapon's position rather than its hitbox.
                        ringFireParticles[0].AddParticle(RandomPointOnCircleFire(weapon.Position.X, weapon.Position.Y-30), Vector3.Zero);
                        ringFireParticles[1].AddParticle(RandomPointOnCircleFire(weapon.Position.X, weapon.Position.Y - 30), Vector3.Zero);
                    }
                    else if(weapon.name == 31)
                    {
                        // Both storm systems receive the same wide-circle point at the hitbox
                        // corner each frame.
                        fireTempestaParticles[0].AddParticle(RandomPointOnCircleFire(weapon.HitBox.Left, weapon.HitBox.Top - 0), Vector3.Zero);
                        fireTempestaParticles[1].AddParticle(RandomPointOnCircleFire(weapon.HitBox.Left, weapon.HitBox.Top - 0), Vector3.Zero);
                    }
                    else if (weapon.name == 34)
                    {
                        fuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top+15), Vector3.Zero);
                    }
                    else
                    {
                        // Any other weapon code falls here. When directionX is 0 the flame sits 25
                        // units inside the left edge, otherwise it is placed lower on the left
                        // edge (offsets 15 and 25).
                        if (weapon.directionX == 0)
                        {
                            fuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 25, weapon.HitBox.Top), Vector3.Zero);
                            secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 25, weapon.HitBox.Top), Vector3.Zero);
                            secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 25, weapon.HitBox.Top), Vector3.Zero);
                            secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left + 25, weapon.HitBox.Top), Vector3.Zero);
                        }
                        else
                        {
                            fuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top+15), Vector3.Zero);
                            secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top +25), Vector3.Zero);
                            secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top + 25), Vector3.Zero);
                            secondFuocoArmourParticles[0].AddParticle(RandomPointOnCircle(weapon.HitBox.Left, weapon.HitBox.Top + 25), Vector3.Zero);
                        }
                            
                    }
                    
                }
            }

            // Location-based level effects run only while the player is alive and the map is
            // hidden. The armour and death effects above run even during the map.
            if (!isShowingMap && kandar.IsAlive)
            {
                switch (levelNumber)
                {
                    case 1:

                        // The level 1 loop is tied to an X threshold: it is requested every frame
                        // past 20352 and stopped as soon as the player is back at or before it.
                        if(kandar.Position.X > 20352 && kandar.IsAlive)
                            audio.PlaySound(incendioCollinaSoundInstance);
                        else if (incendioCollinaSoundInstance.State == SoundState.Playing)
                            incendioCollinaSoundInstance.Stop();

                        // Twenty rounds per frame. The X bands below are mutually exclusive, so
                        // each round feeds only the fire pits of the band the player is in, and
                        // none between 2000 and 8500 or between 18500 and 25500.
                        for (int i = 0; i < 20; i++)
                        {

                            if (kandar.Position.X <= 2000)
                            {
                                fireParticles[0].AddParticle(RandomPointOnCircle(850, 390), Vector3.Zero);
                                fireParticles[1].AddParticle(RandomPointOnCircle(1010, 390), Vector3.Zero);
                                fireParticles[2].AddParticle(RandomPointOnCircle(1180, 395), Vector3.Zero);
                            }
                            else if (kandar.Position.X > 8500 && kandar.Position.X <= 15500)
                            {
                                fireParticles[3].AddParticle(RandomPointOnCircle(10034, 340), Vector3.Zero);
                                fireParticles[4].AddParticle(RandomPointOnCircle(10181, 340), Vector3.Zero);
                            }
                            else if (kandar.Position.X > 15500 && kandar.Position.X <= 18500)
                            {
                                fireParticles[5].AddParticle(RandomPointOnCircle(16073, -270), Vector3.Zero);
                                fireParticles[6].AddParticle(RandomPointOnCircle(16213, -270), Vector3.Zero);
                                fireParticles[7].AddParticle(RandomPointOnCircle(16452, -367), Vector3.Zero);
                                fireParticles[8].AddParticle(RandomPointOnCircle(16595, -367), Vector3.Zero);
                                fireParticles[9].AddParticle(RandomPointOnCircle(16850, -455), Vector3.Zero);
                                fireParticles[10].AddParticle(RandomPointOnCircle(17003, -455), Vector3.Zero);
                                fireParticles[11].AddParticle(RandomPointOnCircle(17264, -512), Vector3.Zero);
                                fireParticles[12].AddParticle(RandomPointOnCircle(17526, -512), Vector3.Zero);
                                fireParticles[13].AddParticle(RandomPointOnCircle(17796, -512), Vector3.Zero);
                            }
                            else if (kandar.Position.X > 25500)
                            {
                                fireParticles[14].AddParticle(RandomPointOnCircle(27286, -1402), Vector3.Zero);
                                fireParticles[15].AddParticle(RandomPointOnCircle(26570, -1320), Vector3.Zero);
                            }
                        }

                        // Past X 18000, three fixed points are fed five particles each per frame,
                        // independent of the fire bands above.
                        if (kandar.Position.X > 18000)
                        {
                            for (int i = 0; i < 5; i++)
                            {
                                rogoCollinaParticles[0].AddParticle(RandomPointOnCircle(22400, -50), Vector3.Zero);
                                rogoCollinaParticles[1].AddParticle(RandomPointOnCircle(24500, -50), Vector3.Zero);
                                rogoCollinaParticles[2].AddParticle(RandomPointOnCircle(26600, -50), Vector3.Zero);
                            }
                        }
                        // Rain over fixed points between X 10000 and 15000 (both exclusive), ten
                        // particles per point per frame.
                        if (kandar.Position.X > 10000 && kandar.Position.X < 15000)
                        {
                            for (int i = 0; i < 10; i++)
                            {
                                pioggiaCastelliParticles[0].AddParticle(RandomPointOnCircle(12000, -750), Vector3.Zero);
                                pioggiaCastelliParticles[1].AddParticle(RandomPointOnCircle(12500, -650), Vector3.Zero);
                                pioggiaCastelliParticles[2].AddParticle(RandomPointOnCircle(13500, -650), Vector3.Zero);
                                pioggiaCastelliParticles[3].AddParticle(RandomPointOnCircle(14000, -650), Vector3.Zero);
                                pioggiaCastelliParticles[4].AddParticle(RandomPointOnCircle(15000, -650), Vector3.Zero);
                            }

                        }

                        break;

                    case 2:
                        // Chains loop region: X from 4598 to 6700 inclusive, and Y at most −3348
                        // but above −6048. Stepping outside it stops the sound.
                        if (kandar.Position.X >= 4598 && kandar.Position.Y <= -3348 && kandar.Position.X <= 6700 && kandar.Position.Y > -6048)
                            audio.PlaySound(cateneTorreSoundInstance);
                        else if (cateneTorreSoundInstance.State == SoundState.Playing)
                            cateneTorreSoundInstance.Stop();

                        // Slime splashes only while slowed, moving horizontally and left of X
                        // 5000. One point is 40 units ahead of the right foot in the facing
                        // direction.
                        if (kandar.Position.X<5000 && kandar.isSlowed && kandar.Velocity.X!=0)
                        {
                            melmaParticles[0].AddParticle(RandomPointOnCircle(kandar.RightFoot.X+kandar.facing*40, kandar.LeftFoot.Y-40), Vector3.Zero);
                            melmaParticles[0].AddParticle(RandomPointOnCircle(kandar.LeftFoot.X, kandar.LeftFoot.Y-40), Vector3.Zero);
                        }
                        if (kandar.Position.X >= 6800 && kandar.Position.X < 11950)
                        {
                            // Clamping before the increment keeps the volume at or just above 0.8
                            // (0.801) once the fade-in is complete, within the 0 to 1 range a
                            // sound instance accepts.
                            if (pioggiaSoundInstance.Volume > 0.8f)
                            {
                                pioggiaSoundInstance.Volume = 0.8f;
                            }
                            pioggiaSoundInstance.Volume += 0.001f;
                            audio.PlaySound(pioggiaSoundInstance);
                            // Uses the frame's elapsed time, so the ramp timing does not depend on
                            // frame rate, even though the number of particles per frame does.
                            timeRain += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            // Once tr reaches 5, the timer is no longer reset and just keeps
                            // growing. The clamp is an extra guard that holds tr at 5.
                            if (tr != 5 && timeRain > maxTimeRain)
                            {
                                timeRain = 0f;
                                tr++;
                                if (tr > 5)
                                {
                                    tr = 5;
                                }
                            }

                            // Each round adds 8 particles, two to each of four systems, spread
                            // ±800 units horizontally and 850 units above the player. At tr = 5
                            // that is 40 rain particles per frame.
                            for (int i = 0; i < tr; i++)
                            {
                                pioggiaVillaggioParticles[0].AddParticle(RandomPointOnLongDistance(kandar.Position.X, kandar.Position.Y-850, 0), Vector3.Zero);
                                pioggiaVillaggioParticles[1].AddParticle(RandomPointOnLongDistance(kandar.Position.X+100, kandar.Position.Y-850, 0), Vector3.Zero);
                                pioggiaVillaggioParticles[2].AddParticle(RandomPointOnLongDistance(kandar.Position.X-100, kandar.Position.Y-850, 0), Vector3.Zero);
                                pioggiaVillaggioParticles[3].AddParticle(RandomPointOnLongDistance(kandar.Position.X, kandar.Position.Y-850, 0), Vector3.Zero);

                                pioggiaVillaggioParticles[0].AddParticle(RandomPointOnLongDistance(kandar.Position.X, kandar.Position.Y - 850, 0), Vector3.Zero);
                                pioggiaVillaggioParticles[1].AddParticle(RandomPointOnLongDistance(kandar.Position.X + 100, kandar.Position.Y - 850, 0), Vector3.Zero);
                                pioggiaVillaggioParticles[2].AddParticle(RandomPointOnLongDistance(kandar.Position.X - 100, kandar.Position.Y - 850, 0), Vector3.Zero);
                                pioggiaVillaggioParticles[3].AddParticle(RandomPointOnLongDistance(kandar.Position.X, kandar.Position.Y - 850, 0), Vector3.Zero);
                            }

                        }
                        else{
                            // Outside the zone the volume drops by 0.01 per frame; from 0.8 it
                            // takes about 70 frames. Once below 0.1 it is set back to 0.1 and the
                            // loop stops, which is also the starting volume for the next fade-in.
                            if (pioggiaSoundInstance.Volume < 0.1f) {
                                pioggiaSoundInstance.Volume = 0.1f;
                                pioggiaSoundInstance.Stop();
                            }
                            else pioggiaSoundInstance.Volume -= 0.01f;
                        }
                        // Past X 12000, fixed fire and smoke points high above (negative Y) are
                        // fed every frame; the two smoke systems share the same three anchor
                        // points.
                        if (kandar.Position.X > 12000)
                        {
                           
                            for (int i = 0; i < 5; i++)
                            {
                                rogoCollinaParticles[0].AddParticle(RandomPointOnCircle(13200, -6450), Vector3.Zero);
                                rogoCollinaParticles[1].AddParticle(RandomPointOnCircle(16500, -7050), Vector3.Zero);
                                rogoCollinaParticles[2].AddParticle(RandomPointOnCircle(18000, -7050), Vector3.Zero);
                            }
                            for (int i = 0; i < smokePlumeParticles.Length; i++)
                            {
                                smokePlumeParticles[i].AddParticle(RandomPointOnCircle(13800, -7050), Vector3.Zero);
                                smokePlumeParticles[i].AddParticle(RandomPointOnCircle(16800, -7250), Vector3.Zero);
                                smokePlumeParticles[i].AddParticle(RandomPointOnCircle(18800, -8050), Vector3.Zero);
                            }

                        }
                        break;



                    case 3:
                        // Left of X 6000 the volcano systems emit in timed bursts rather than
                        // every frame. Each burst adds five particles to each of the five systems
                        // (25 in total) at offsets around the player.
                        if (kandar.Position.X < 6000)
                        {
                            timeToEmitVulcanoParticles += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (timeToEmitVulcanoParticles > maxTimeToEmitVulcanoParticles)
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    rogoVulcanoParticles[0].AddParticle(RandomPointOnLongDistance(kandar.Position.X + 700, kandar.Position.Y + 400, 0), Vector3.Zero);
                                    rogoVulcanoParticles[1].AddParticle(RandomPointOnLongDistance(kandar.Position.X + 700, kandar.Position.Y + 200, 0), Vector3.Zero);
                                    rogoVulcanoParticles[2].AddParticle(RandomPointOnLongDistance(kandar.Position.X + 700, kandar.Position.Y, 0), Vector3.Zero);
                                    rogoVulcanoParticles[3].AddParticle(RandomPointOnLongDistance(kandar.Position.X, kandar.Position.Y + 400, 0), Vector3.Zero);
                                    rogoVulcanoParticles[4].AddParticle(RandomPointOnLongDistance(kandar.Position.X + 400, kandar.Position.Y + 600, 0), Vector3.Zero);
                                }
                                timeToEmitVulcanoParticles = 0;
                            }
                        }




                        // Light snowfall in the band between X 6700 and 10414, four particles per
                        // frame in total.
                        if (kandar.Position.X > 6700 && kandar.Position.X < 10414)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                nevicataParticles[0].AddParticle(RandomPointOnLongDistance(kandar.Position.X, kandar.Position.Y - 850, -20), Vector3.Zero);
                                nevicataParticles[1].AddParticle(RandomPointOnLongDistance(kandar.Position.X + 100, kandar.Position.Y - 850, 0), Vector3.Zero);
                            }

                        }

                        // Reset every frame so the flag is true only on frames where the wind zone
                        // conditions below still hold.
                        kandar.isPushedByWind = false;

                        // The wind zone runs from X 10414 to 19414, and it is skipped while paused
                        // or while a magic is executing.
                        if (kandar.Position.X > 10414 && kandar.Position.X < 19414 && !isInPause
                            && kandar.IsAlive && kandar.isMagicExecuting==false)
                        {
                            kandar.isPushedByWind = true;
                            for (int i = 0; i < 2; i++)
                            {
                                
                                tempestaNeveParticles[0].AddParticle(RandomPointOnLongDistance(kandar.Position.X + 200, kandar.Position.Y - 450, 0), Vector3.Zero);
                                tempestaNeveParticles[1].AddParticle(RandomPointOnLongDistance(kandar.Position.X + 800, kandar.Position.Y + 150, 0), Vector3.Zero);
                                
                            }
                            if (!kandar.isLBlocked)
                            {
                                // The wind pushes the player left by 100 units per second, about
                                // 1.67 units per frame at 60 frames per second, unless the player
                                // is blocked on the left.
                                posToPlaceKandar.X = kandar.Position.X - 100 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                                posToPlaceKandar.Y = kandar.Position.Y;
                                kandar.Position = posToPlaceKandar;
                            }

                        }

                        // Reset every frame, like the wind flag, so sliding stops as soon as any
                        // condition of the ice zone fails.
                        kandar.isSlidingOnIce = false;

                        if (kandar.Position.X > 21914 && isDialogOnAir == false && isInPause == false && kandar.isMagicExecuting==false
                            && kandar.IsAlive)
                        {
                            kandar.isSlidingOnIce = true;

                            // Counts as running also when airborne with a horizontal speed above
                            // 176. That keeps momentum building through jumps.
                            if (kandar.isRunning || (kandar.IsOnGround == false && Math.Abs(kandar.Velocity.X) > 176))
                            {
                                // Momentum grows by 6 per second in the current direction and is
                                // clamped to ±4. At 60 frames per second it reaches the cap after
                                // about 40 frames.
                                iceAcceleration += (float)gameTime.ElapsedGameTime.TotalSeconds * 6 * kandar.direction;
                                if (iceAcceleration < -maxIceAcceleration) iceAcceleration = -maxIceAcceleration;
                                if (iceAcceleration > maxIceAcceleration) iceAcceleration = maxIceAcceleration;
                                // The shove applies only when the momentum opposes the direction
                                // the player now faces, which drags the player back for a while
                                // after turning around.
                                if ((kandar.direction == 1 && iceAcceleration < 0) || (kandar.direction == -1 && iceAcceleration > 0))
                                {
                                    if (!kandar.isRBlocked && !kandar.isLBlocked && kandar.IsOnGround)
                                    {
                                        // The shove is a·(8 − 1.5·|a|) units per frame. For a = −2
                                        // that is −2·5 = −10, for a = −4 it is −4·2 = −8, and the
                                        // largest push is about 10.7 at |a| ≈ 2.67.
                                        posToPlaceKandar.X = kandar.Position.X + iceAcceleration * (maxIceAcceleration * 2 - Math.Abs(iceAcceleration * (float)1.5));
                                        posToPlaceKandar.Y = kandar.Position.Y;
                                        kandar.Position = posToPlaceKandar;
                                    }
                                }
                            }
                            else
                            {
                                // When standing still, momentum decays toward zero by 4 per second
                                // and snaps to 0 below 0.1. The remaining value is applied
                                // directly as units per frame, without scaling by elapsed time.
                                if (kandar.Velocity.X == 0)
                                {
                                    if (iceAcceleration > 0) iceAcceleration -= (float)gameTime.ElapsedGameTime.TotalSeconds*4;
                                    else if (iceAcceleration < 0) iceAcceleration += (float)gameTime.ElapsedGameTime.TotalSeconds*4;
                                    if (Math.Abs(iceAcceleration) < 0.1) iceAcceleration = 0;
                                    // The drift is suppressed when blocked on either side or while
                                    // sliding on a platform.
                                    if (!kandar.isRBlocked && !kandar.isLBlocked && kandar.isSlidingOnPlatform==false)
                                    {
                                        posToPlaceKandar.X = kandar.Position.X + iceAcceleration;
                                        posToPlaceKandar.Y = kandar.Position.Y;
                                        kandar.Position = posToPlaceKandar;
                                    }
                                }
                            }
                        }

                        break;
                }
            }
        }
        void UpdateProjectiles(GameTime gameTime)
        {
            // Update the Projectiles.
            int i = 0;
            while (i < projectiles.Count)
            {
                if (!projectiles[i].Update(gameTime))
                {
                    // remove projectiles at the end of their life.
                    projectiles.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        private Vector3 RandomPointOnBlackArmorCircle(float xL, float yL)
        {
            double angle = random.NextDouble() * Math.PI * 2;
            float x = (float)Math.Cos(angle);
            float y = (float)Math.Sin(angle);

            return new Vector3(xL + x * 50, yL + y * 80 + 55, -20);
        }

        private Vector3 RandomPointOnCircle(float xL, float yL)
        {
            double angle = random.NextDouble() * Math.PI * 2;
            float x = (float)Math.Cos(angle);
            float y = (float)Math.Sin(angle);

            return new Vector3(xL + x * 10, yL + y * 10+10, -20);
        }

        private Vector3 RandomPointOnCircleFire(float xL, float yL)
        {
            double angle = random.NextDouble() * Math.PI * 2;
            float x = (float)Math.Cos(angle);
            float y = (float)Math.Sin(angle);

            return new Vector3(xL + x * 60, yL + y * 60+40, -20);
        }

        private Vector3 RandomPointOnLongDistance(float xL, float yL, float zL)
        {

            return new Vector3(xL+random.Next(-800, 800), yL, zL);
        }

        /// <summary>
        /// Forwards to the distortion component's own draw steps. These calls still reach the
        /// component after DisableDistortion, which only clears its isActive flag.
        /// </summary>
        public void BeginDrawDistortion(GameTime gameTime)
        {
            distortionComponent.BeginDraw();
        }

        public void DrawDistortion(GameTime gameTime)
        {
            distortionComponent.Draw(gameTime);
        }

        public void DrawMagiaFulmini(GameTime gameTime, SpriteBatch spriteBatch, LightingManager fulminiManager, Matrix cameraTransform)
        {
            
        }

        /// <summary>
        /// Builds the camera matrices from the viewport and camera position and hands them to the
        /// current level's systems and to every player system; the systems draw themselves as game
        /// components. It must receive the loaded level number, since the other levels' slots are
        /// null.
        /// </summary>
        public void DrawParticles(SpriteBatch sb, GameTime gameTime, int levelNumber, Vector2 cameraPosition, bool mustZoom, float Zoom)
        {

            device = sb.GraphicsDevice;
            // Worked out from the viewport, but the matrices below set their bounds directly from
            // width and height.
            float aspectRatio = (float)device.Viewport.Width / (float)device.Viewport.Height;

            float fieldOfView = -5f;
            float nearClipPlane = 0;
            float farClipPlane = 0;

            Matrix view;
            // Without zoom the view is a pure translation by the camera position. With zoom the
            // translated scene is then scaled by Zoom in X and Y, around the screen's top-left
            // corner, with depth left unscaled.
            if(!mustZoom)
                view = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -nearClipPlane);
            else
                view = Matrix.CreateTranslation(new Vector3(-cameraPosition.X, -cameraPosition.Y, -nearClipPlane)) * Matrix.CreateScale(new Vector3(Zoom, Zoom, 1)) * Matrix.CreateTranslation(new Vector3(0, 0, 0));
            // Bottom is the viewport height and top is 0, so Y grows downward as in screen space.
            // Particles at Z −20 or −30 fall inside the 0 to 1000 depth range.
            Matrix proj = Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width, device.Viewport.Height, 0, 0, 1000);

            Matrix proj2 = Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width/CameraRotationSpeed, device.Viewport.Height/0.05f, 0, 0, 1000);
            Matrix world = Matrix.Identity * Matrix.CreateTranslation(-cameraPosition.X * CameraRotationSpeed, -cameraPosition.Y * CameraRotationSpeed, 0) * Matrix.CreateTranslation(-device.Viewport.Width / 2 * CameraRotationSpeed, -device.Viewport.Height / 2 * CameraRotationSpeed, 0) * Matrix.CreateTranslation(device.Viewport.Width / 2, device.Viewport.Height / 2, 0);
           
            // Only the arrays filled by LoadContent for this level are touched here, matching
            // LoadContent and Clear case by case.
            switch (levelNumber)
            {
                case 1:
                    for (int i = 0; i < fireParticles.Length; i++)
                        fireParticles[i].SetCamera(view, proj);
                    for (int i = 0; i < rogoCollinaParticles.Length; i++)
                        rogoCollinaParticles[i].SetCamera(view, proj);
                    for (int i = 0; i < pioggiaCastelliParticles.Length; i++)
                        pioggiaCastelliParticles[i].SetCamera(view, proj);
                    break;
                case 2:
                    for (int i = 0; i < melmaParticles.Length; i++)
                        melmaParticles[i].SetCamera(view, proj);
                    for (int i = 0; i < pioggiaVillaggioParticles.Length; i++)
                        pioggiaVillaggioParticles[i].SetCamera(view, proj);
                    for (int i = 0; i < rogoCollinaParticles.Length; i++)
                        rogoCollinaParticles[i].SetCamera(view, proj);
                    for (int i = 0; i < smokePlumeParticles.Length; i++)
                        smokePlumeParticles[i].SetCamera(view, proj);
                    break;
                case 3:
                    for (int i = 0; i < rogoVulcanoParticles.Length; i++)
                        rogoVulcanoParticles[i].SetCamera(view, proj);
                    for (int i = 0; i < nevicataParticles.Length; i++)
                        nevicataParticles[i].SetCamera(view, proj);
                    for (int i = 0; i < tempestaNeveParticles.Length; i++)
                        tempestaNeveParticles[i].SetCamera(view, proj);
                    
                    break;

            }
            // The player systems always get the camera, so LoadContentPlayer must have run before
            // the first draw.
            for (int i = 0; i < polvereParticles.Length; i++)
                polvereParticles[i].SetCamera(view, proj);
            for (int i = 0; i < sferaParticles.Length; i++)
                sferaParticles[i].SetCamera(view, proj);
            for (int i = 0; i < iceArmourParticles.Length; i++)
                iceArmourParticles[i].SetCamera(view, proj);
            for (int i = 0; i < fuocoArmourParticles.Length; i++)
                fuocoArmourParticles[i].SetCamera(view, proj);
            for (int i = 0; i < secondFuocoArmourParticles.Length; i++)
                secondFuocoArmourParticles[i].SetCamera(view, proj);
            for (int i = 0; i < ringFireParticles.Length; i++)
                ringFireParticles[i].SetCamera(view, proj);
            for (int i = 0; i < fireTempestaParticles.Length; i++)
                fireTempestaParticles[i].SetCamera(view, proj);
            for (int i = 0; i < piagheArmourParticles.Length; i++)
                piagheArmourParticles[i].SetCamera(view, proj);
            for (int i = 0; i < neveParticles.Length; i++)
                neveParticles[i].SetCamera(view, proj);
            for (int i = 0; i < sangueParticles.Length; i++)
                sangueParticles[i].SetCamera(view, proj);
            for (int i = 0; i < venomParticles.Length; i++)
                venomParticles[i].SetCamera(view, proj);
            for (int i = 0; i < venomCloudParticles.Length; i++)
                venomCloudParticles[i].SetCamera(view, proj);
            for (int i = 0; i < moscerinoParticles.Length; i++)
                moscerinoParticles[i].SetCamera(view, proj);
            for (int i = 0; i < petaloParticles.Length; i++)
                petaloParticles[i].SetCamera(view, proj);
            for (int i = 0; i < neraArmourParticles.Length; i++)
                neraArmourParticles[i].SetCamera(view, proj);
            for (int i = 0; i < neraVenomParticles.Length; i++)
                neraVenomParticles[i].SetCamera(view, proj);


        }

        /// <summary>
        /// Tears down the distortion component and its content, the current level's systems and the
        /// player systems, and then sets the particle arrays to null. After this call any
        /// LoadContent, Update or DrawParticles on this instance would dereference a null array.
        /// </summary>
        public void Dispose(int levelNumber, Game game)
        {
            // The component's content manager is unloaded after the component is removed from the
            // game, so the component is no longer updated or drawn by the game.
            distortionComponent.Unload();
            distortionComponent.Dispose();
            game.Components.Remove(distortionComponent);
            // Unload distortion content
            distortionComponent.cmDistortion.Unload();
            distorter = null;

            // Same per-level teardown as Clear. Dispose repeats it here, so calling both Clear and
            // Dispose for one level would dispose those systems twice.
            switch (levelNumber)
            {
                case 1:
                    for (int i = 0; i < fireParticles.Length; i++)
                    {
                        fireParticles[i].unLoadParticleEffect();
                        fireParticles[i].Dispose();
                        game.Components.Remove(fireParticles[i]);
                    }
                    for (int i = 0; i < rogoCollinaParticles.Length; i++)
                    {
                        rogoCollinaParticles[i].unLoadParticleEffect();
                        rogoCollinaParticles[i].Dispose();
                        game.Components.Remove(rogoCollinaParticles[i]);
                    }

                    for (int i = 0; i < pioggiaCastelliParticles.Length; i++)
                    {
                        pioggiaCastelliParticles[i].unLoadParticleEffect();
                        pioggiaCastelliParticles[i].Dispose();
                        game.Components.Remove(pioggiaCastelliParticles[i]);
                    }
                    break;

                case 2:

                    for (int i = 0; i < pioggiaVillaggioParticles.Length; i++)
                    {
                        pioggiaVillaggioParticles[i].unLoadParticleEffect();
                        pioggiaVillaggioParticles[i].Dispose();
                        game.Components.Remove(pioggiaVillaggioParticles[i]);
                    }

                    for (int i = 0; i < smokePlumeParticles.Length; i++)
                    {
                        smokePlumeParticles[i].unLoadParticleEffect();
                        smokePlumeParticles[i].Dispose();
                        game.Components.Remove(smokePlumeParticles[i]);
                    }


                    for (int i = 0; i < melmaParticles.Length; i++)
                    {
                        melmaParticles[i].unLoadParticleEffect();
                        melmaParticles[i].Dispose();
                        game.Components.Remove(melmaParticles[i]);
                    }
                    for (int i = 0; i < rogoCollinaParticles.Length; i++)
                    {
                        rogoCollinaParticles[i].unLoadParticleEffect();
                        rogoCollinaParticles[i].Dispose();
                        game.Components.Remove(rogoCollinaParticles[i]);
                    }
                    break;

                case 3:
                    for (int i = 0; i < rogoVulcanoParticles.Length; i++)
                    {
                        rogoVulcanoParticles[i].unLoadParticleEffect();
                        rogoVulcanoParticles[i].Dispose();
                        game.Components.Remove(rogoVulcanoParticles[i]);
                    }
                    for (int i = 0; i < nevicataParticles.Length; i++)
                    {
                        nevicataParticles[i].unLoadParticleEffect();
                        nevicataParticles[i].Dispose();
                        game.Components.Remove(nevicataParticles[i]);
                    }
                    for (int i = 0; i < tempestaNeveParticles.Length; i++)
                    {
                        tempestaNeveParticles[i].unLoadParticleEffect();
                        tempestaNeveParticles[i].Dispose();
                        game.Components.Remove(tempestaNeveParticles[i]);
                    }


                    break;

            }

            // Player systems are unloaded, removed from the game's components and then disposed,
            // one array at a time.
            for (int i = 0; i < polvereParticles.Length; i++)
            {
                polvereParticles[i].unLoadParticleEffect();
                game.Components.Remove(polvereParticles[i]);
                polvereParticles[i].Dispose();
            }
            for (int i = 0; i < sferaParticles.Length; i++)
            {
                sferaParticles[i].unLoadParticleEffect();
                game.Components.Remove(sferaParticles[i]);
                sferaParticles[i].Dispose();
            }
            for (int i = 0; i < iceArmourParticles.Length; i++)
            {
                iceArmourParticles[i].unLoadParticleEffect();
                game.Components.Remove(iceArmourParticles[i]);
                iceArmourParticles[i].Dispose();
            }
            for (int i = 0; i < fuocoArmourParticles.Length; i++)
            {
                fuocoArmourParticles[i].unLoadParticleEffect();
                game.Components.Remove(fuocoArmourParticles[i]);
                fuocoArmourParticles[i].Dispose();
            }
            for (int i = 0; i < secondFuocoArmourParticles.Length; i++)
            {
                secondFuocoArmourParticles[i].unLoadParticleEffect();
                game.Components.Remove(secondFuocoArmourParticles[i]);
                secondFuocoArmourParticles[i].Dispose();
            }
            for (int i = 0; i < ringFireParticles.Length; i++)
            {
                ringFireParticles[i].unLoadParticleEffect();
                game.Components.Remove(ringFireParticles[i]);
                ringFireParticles[i].Dispose();
            }
            for (int i = 0; i < fireTempestaParticles.Length; i++)
            {
                fireTempestaParticles[i].unLoadParticleEffect();
                game.Components.Remove(fireTempestaParticles[i]);
                fireTempestaParticles[i].Dispose();
            }
            for (int i = 0; i < piagheArmourParticles.Length; i++)
            {
                piagheArmourParticles[i].unLoadParticleEffect();
                game.Components.Remove(piagheArmourParticles[i]);
                piagheArmourParticles[i].Dispose();
            }
            for (int i = 0; i < neveParticles.Length; i++)
            {
                neveParticles[i].unLoadParticleEffect();
                game.Components.Remove(neveParticles[i]);
                neveParticles[i].Dispose();
            }
            for (int i = 0; i < sangueParticles.Length; i++)
            {
                sangueParticles[i].unLoadParticleEffect();
                game.Components.Remove(sangueParticles[i]);
                sangueParticles[i].Dispose();
            }
            game.Components.Remove(neraArmourParticles[0]);
            game.Components.Remove(neraVenomParticles[0]);
            for (int i = 0; i < venomParticles.Length; i++)
            {
                venomParticles[i].unLoadParticleEffect();
                game.Components.Remove(venomParticles[i]);
                venomParticles[i].Dispose();
            }
            for (int i = 0; i < venomCloudParticles.Length; i++)
            {
                venomCloudParticles[i].unLoadParticleEffect();
                game.Components.Remove(venomCloudParticles[i]);
                venomCloudParticles[i].Dispose();
            }

            for (int i = 0; i < moscerinoParticles.Length; i++)
            {
                moscerinoParticles[i].unLoadParticleEffect();
                game.Components.Remove(moscerinoParticles[i]);
                moscerinoParticles[i].Dispose();
            }
            for (int i = 0; i < petaloParticles.Length; i++)
            {
                petaloParticles[i].unLoadParticleEffect();
                game.Components.Remove(petaloParticles[i]);
                petaloParticles[i].Dispose();
            }


            // Dropping the array references here makes this instance unusable for a later level,
            // so a new LevelEventManager is needed to load another one.
            fireParticles = null;
            rogoCollinaParticles = null;
            pioggiaCastelliParticles = null;
            melmaParticles = null;
            pioggiaVillaggioParticles = null;
            rogoCollinaParticles = null;
            smokePlumeParticles = null;
            rogoVulcanoParticles = null;
            nevicataParticles = null;
            tempestaNeveParticles = null;

            polvereParticles = null;
            sferaParticles = null;
            iceArmourParticles = null;
            fuocoArmourParticles = null;
            secondFuocoArmourParticles = null;
            ringFireParticles = null;
            fireTempestaParticles = null;
            piagheArmourParticles = null;
            neveParticles = null;
            sangueParticles = null;
            venomParticles = null;
            venomCloudParticles = null;
            moscerinoParticles = null;
            petaloParticles = null;
        }

    }

}
