/*
 * Runs a boss enemy made of separately animated body parts that flies a looping path and fires
 * spheres and beams at the player. LoadContent loads every texture, starts each part's sprite
 * player, creates four sphere weapons and a pool of 30 beam segments, and plans the first path;
 * StartUp then resets hit points and randomizes the first attack delays. Each Update either plays
 * the death sequence or rebuilds all part positions from posOrigin, moves live shots, steps four
 * sphere timers and two four-phase state machines for the head and chest beams, and walks the path
 * only while neither beam attack runs. Damage from the player's weapons is taken last, and only
 * through a box around the head. Beam segments pass from offBullet to raggioBullet when fired and
 * back when they go inactive, and Draw and DrawAdditiveWeapon render the parts, beams, charging
 * spheres and chest vortex from the state Update leaves behind.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Every drawn part sits at a fixed offset from posOrigin, so changing posOrigin moves the
    /// whole body at once.
    /// </summary>
    class Emperor : Enemy
    {
        /// <summary>
        /// Static, so one generator serves every instance; it picks attack delays, the path's side
        /// and length, where death effects land and the flicker while dying.
        /// </summary>
        static Random n = new Random();

        /****************
         * ANIMAZIONI
         ***************/
        Animation alaAltaAnimation;
        Animation alaBassaAnimation;
        Animation armTopDropAnimation;
        Animation armTopSwingAnimation;
        Animation armBottonDropAnimation;
        Animation armBottomSwingAnimation;
        Animation cheastClosedAnimation;
        Animation cheastClosingAnimation;
        Animation cheastOpenAnimation;
        Animation cheastOpeningAnimation;
        Animation codaAnimation;
        Animation corpoAnimation;
        Animation headBreath1Animation;
        Animation headBreath2Animation;
        Animation headClosingAnimation;
        Animation headOpeningAnimation;
        Animation headOpenAnimation;
        Animation headFlipAnimation;
        Animation raggioVerdeTestaAnimation;
        Animation raggioVerdeCodaAnimation;
        Animation raggioVerdeAnimation;
        Animation raggioVerdeHitAnimation;
        Animation sferaRossaAnimation;
        Animation sferaGiallaAnimation;
        Animation sferaVerdeAnimation;
        Animation sferaBluAnimation;
        Animation sferaExplosion;
        Animation vortexAnimation;
        /// <summary>
        /// Draw the four spheres while charging or flying, the chest vortex, and the beam.
        /// </summary>
        AnimationPlayer spriteSferaRossa;
        AnimationPlayer spriteSferaGialla;
        AnimationPlayer spriteSferaVerde;
        AnimationPlayer spriteSferaBlu;
        AnimationPlayer spriteVortex;
        AnimationPlayer spriteRaggioVerde;

        /// <summary>
        /// One player per drawn part; left and right wings and arms share the same Animation object
        /// but each player keeps its own frame position.
        /// </summary>
        AnimationPlayer spriteAlaTopSx = new AnimationPlayer();
        AnimationPlayer spriteAlaTopDx = new AnimationPlayer();
        AnimationPlayer spriteAlaBottomSx = new AnimationPlayer();
        AnimationPlayer spriteAlaBottomDx = new AnimationPlayer();
        AnimationPlayer spriteCorpo = new AnimationPlayer();
        AnimationPlayer spriteChest = new AnimationPlayer();
        AnimationPlayer spriteBraccioTopDx = new AnimationPlayer();
        AnimationPlayer spriteBraccioBottomDx = new AnimationPlayer();
        AnimationPlayer spriteBraccioTopSx = new AnimationPlayer();
        AnimationPlayer spriteBraccioBottomSx = new AnimationPlayer();
        AnimationPlayer spriteTesta = new AnimationPlayer();
        AnimationPlayer spriteCoda = new AnimationPlayer();

        /***********
         * POSTIAZIONI
         **********/
        Vector2 posStart = Vector2.Zero;
        /// <summary>
        /// Anchor of the whole body: LoadContent and each non-dying Update derive every part
        /// position below from it with fixed offsets, and Walk replaces it with the next point of
        /// the spline.
        /// </summary>
        Vector2 posOrigin = Vector2.Zero;
        Vector2 posAlaAltaDX = Vector2.Zero;
        Vector2 posAlaAltaSX = Vector2.Zero;
        Vector2 posAlaBassaDX = Vector2.Zero;
        Vector2 posAlaBassaSX = Vector2.Zero;
        Vector2 posBraccioAltoDX = Vector2.Zero;
        Vector2 posBraccioAltoSX = Vector2.Zero;
        Vector2 posBraccioBassoDX = Vector2.Zero;
        Vector2 posBraccioBassoSX = Vector2.Zero;
        Vector2 posCorpo = Vector2.Zero;
        Vector2 posChest = Vector2.Zero;
        Vector2 posTesta = Vector2.Zero;
        Vector2 posCoda = Vector2.Zero;
        /// <summary>
        /// Where each sphere waits while charging and where ShootSphere launches it; Update sets
        /// these from the matching arm position during the last 2 seconds before a shot.
        /// </summary>
        Vector2 posStartSferaRossa = Vector2.Zero;
        Vector2 posStartSferaGialla = Vector2.Zero;
        Vector2 posStartSferaVerde = Vector2.Zero;
        Vector2 posStartSferaBlu = Vector2.Zero;
        /// <summary>
        /// Beam launch point, copied from posVortex in the head or chest firing phase and shifted
        /// again inside ShootBeam for a side shot.
        /// </summary>
        Vector2 posStartRaggioVerde = Vector2.Zero;
        Vector2 posVortex = Vector2.Zero;
        /// <summary>
        /// Pivot passed to the vortex draw call, so rotation and scaling happen around it.
        /// </summary>
        Vector2 vortexOrigin = new Vector2(128,128);

        /******************
         * TEMPI E DELAY
         *****************/
        float timerBraccioAltoSXSpara;
        /// <summary>
        /// Each timer counts seconds up to its paired max; an arm's max is kept 0.5 seconds below
        /// its sphere's max, so the arm drop animation starts just before that sphere fires.
        /// </summary>
        float maxTimerBraccioAltoSXSpara;
        float timerBraccioAltoDXSpara;
        float maxTimerBraccioAltoDXSpara;
        float timerBraccioBassoSXSpara;
        float maxTimerBraccioBassoSXSpara;
        float timerBraccioBassoDXSpara;
        float maxTimerBraccioBassoDXSpara;
        /// <summary>
        /// Seconds waited in phase 0 before the chest or head attack begins; each wait limit is
        /// drawn again whenever it triggers.
        /// </summary>
        float timerBeforeChestSpara;
        float maxTimerBeforeChestSpara;
        float timerBeforeTestaSpara;
        float maxTimerBeforeTestaSpara;
        /// <summary>
        /// Seconds spent in the open firing phase (state 2); StartUp sets the limit to 4 for the
        /// chest and 3 for the head.
        /// </summary>
        float timerChestSpara;
        float maxTimerChestSpara;
        float timerTestaSpara;
        float maxTimerTestaSpara;
        float timerSferaRossaSpara;
        float maxTimerSferaRossaSpara;
        float timerSferaGiallaSpara;
        float maxTimerSferaGiallaSpara;
        float timerSferaVerdeSpara;
        float maxTimerSferaVerdeSpara;
        float timerSferaBluSpara;
        float maxTimerSferaBluSpara;
        /// <summary>
        /// While the head is not attacking, every 2 seconds it picks a new facing or breathing
        /// animation.
        /// </summary>
        float timeChangeAnimationTesta = 0;
        float maxTimeChangeAnimationTesta = 2;
        /// <summary>
        /// The vortex grows by 0.05 and turns by 0.1 per DrawAdditiveWeapon call; scale goes back
        /// to 0 whenever a head or chest attack finishes closing.
        /// </summary>
        float vortexScale = 0;
        float vortexRotation = 0;

        /*************
         * ATTACCHI E AI
         ************/
        Vector2 dest = Vector2.Zero;
        /// <summary>
        /// Index into splinePoints; Walk advances it by one per call and SetCatmullPoints resets it
        /// to 0.
        /// </summary>
        int walkCountCatmull = 0;
        /// <summary>
        /// The seven Catmull-Rom control points and the sampled path that SetCatmullPoints builds
        /// from them.
        /// </summary>
        Vector2[] points;
        Vector2[] splinePoints;
        Vector2 posStartWait = Vector2.Zero;
        /// <summary>
        /// The four sphere weapons; each fires again only after it becomes inactive, and its name
        /// value (0 to 3) selects speed, start point, tint and animations in ShootSphere.
        /// </summary>
        Weapon sferaRossa;
        Weapon sferaVerde;
        Weapon sferaGialla;
        Weapon sferaBlu;
        /// <summary>
        /// Beam segment pool: offBullet holds idle segments and raggioBullet those in flight;
        /// ShootBeam moves 16 across and UpdateWeapons returns the inactive ones.
        /// </summary>
        List<Weapon> offBullet;
        List<Weapon> raggioBullet;
        Vector2 startBullet;
        /// <summary>
        /// Phase of each beam attack: 0 waiting, 1 opening, 2 open and firing, 3 closing, then back
        /// to 0.
        /// </summary>
        int chestState = 0;
        int headState = 0;
        /// <summary>
        /// Set when an arm should play its drop animation; cleared once that animation reaches its
        /// last frame and finishes.
        /// </summary>
        bool isBraccioAltoSXShooting = false;
        bool isBraccioAltoDXShooting = false;
        bool isBraccioBassoSXShooting = false;
        bool isBraccioBassoDXShooting = false;
        /// <summary>
        /// The chest and head attacks exclude each other: the head block runs only while the chest
        /// is not shooting and the chest starts only while the head is not, and the head is checked
        /// first in each Update.
        /// </summary>
        bool isChestShooting = false;
        bool isTestaShooting = false;
        /// <summary>
        /// True when the head fires at a player standing off to one side; ShootBeam then shifts the
        /// start point and aims at the player rather than straight down.
        /// </summary>
        bool isTestaSideShooting = false;
        public bool goUp = false;

        //Ala Top
        float rotationAlaTopDx = 0;
        float rotationAlaTopSx = 0;

        //Ala Bottom
        float rotationAlaBottomDx = 0;
        float rotaionAlaBottomSx = 0;

        /*******
         * ALTRO
         ******/
        Rectangle collisionBox = new Rectangle();
        /// <summary>
        /// Spawned over and over during the death sequence; UpdateBulletCollision sets it to the
        /// hit animation of the weapon that dealt the killing blow.
        /// </summary>
        Animation hitDieAnim;
        Vector2 posHitDie = new Vector2();
        public Vector2 Position
        {
            get { return position; } set { position = value; }
        }

        /// <summary>
        /// Only an area near the head takes damage: a 150 by 170 box offset (160, 200) from
        /// posTesta. With posOrigin at (500, -1000), posTesta is (917, -1027) and the box spans X
        /// 1077 to 1227 and Y -827 to -657.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)posTesta.X + 160;
                collisionBox.Y = (int)posTesta.Y + 200;
                collisionBox.Width = 150;
                collisionBox.Height = 170;
                return collisionBox; 
            }
        }
        private Vector2 origin = new Vector2(0, 0);
        /// <summary>
        /// Horizontal flip used only for the head sprite; ShootBeam also reads it to place a side
        /// shot's start point.
        /// </summary>
        private SpriteEffects flip = SpriteEffects.None;
        /// <summary>
        /// Must run before Update or Draw, since it builds the path, the sphere weapons and the
        /// beam pool that those methods use.
        /// </summary>
        public void LoadContent(ContentManager cm, Game game)
        {
            LoadAnimations(cm);
            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();

            //Start
            posOrigin.X = 500;
            posOrigin.Y = -1000;
            posStart = posOrigin;

            //Settiamo il punto di partenza della collisione delle parti del corpo
            posAlaAltaSX.X = posOrigin.X   + 41;
            posAlaAltaSX.Y = posOrigin.Y + 38;

            posAlaAltaDX.X = posOrigin.X + 800;
            posAlaAltaDX.Y = posOrigin.Y + 38;

            posAlaBassaSX.X = posOrigin.X + 90;
            posAlaBassaSX.Y = posOrigin.Y + 132;

            posAlaBassaDX.X = posOrigin.X + 750;
            posAlaBassaDX.Y = posOrigin.Y + 132;

            posBraccioAltoSX.X = posOrigin.X + 148;
            posBraccioAltoSX.Y = posOrigin.Y + 113;

            posBraccioAltoDX.X = posOrigin.X + 695;
            posBraccioAltoDX.Y = posOrigin.Y + 113;

            posBraccioBassoSX.X = posOrigin.X + 72;
            posBraccioBassoSX.Y = posOrigin.Y + 299;

            posBraccioBassoDX.X = posOrigin.X + 760;
            posBraccioBassoDX.Y = posOrigin.Y + 299;

            posChest.X = posOrigin.X + 416;
            posChest.Y = posOrigin.Y + 289;

            posCorpo.X = posOrigin.X + 360;
            posCorpo.Y = posOrigin.Y + 249;

            posTesta.X = posOrigin.X + 417;
            posTesta.Y = posOrigin.Y - 27;

            posCoda.X = posOrigin.X + 603;
            posCoda.Y = posOrigin.Y + 637;

            // The array has to exist before SetCatmullPoints fills it; that method reads only
            // posOrigin and posStart from the state set above.
            points = new Vector2[7];
            SetCatmullPoints();

            //Carichiamo la texture delle animazioni
            alaAltaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/alaAlta"), 0.08f, false);
            alaBassaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/alaBassa"), 0.08f, false);

            armTopDropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/armTopDrop"), 0.08f, false);
            armTopSwingAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/armTopSwing"), 0.14f, true);

            armBottonDropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/armBottomDrop"), 0.08f, false);
            armBottomSwingAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/armBottomSwing"), 0.14f, true);

            cheastClosedAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/cheastClosed"), 0.08f, true);
            cheastClosingAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/cheastClosing"), 0.08f, false);

            cheastOpenAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/cheastOpen"), 0.08f, true);
            cheastOpeningAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/cheastOpening"), 0.08f, false);

            codaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/codaAnim"), 0.2f, true);
            corpoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/corpo"), 0.08f, false);

            headBreath1Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/headBreath1"), 0.08f, true);
            headBreath2Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/headBreath2"), 0.08f, true);
            headClosingAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/headClosing"), 0.08f, false);
            headOpeningAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/headOpening"), 0.08f, false);
            headOpenAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/headOpen"), 0.08f, true);
            headFlipAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/headFlipLeft"), 0.08f, true);

            raggioVerdeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/GreenBeam"), 0.08f, true);
            raggioVerdeTestaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/GreenBeamHead"), 0.08f, true);
            raggioVerdeCodaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/GreenBeamTail"), 0.08f, true);
            raggioVerdeHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Emperor/HitRaggioEmp"), 0.06f, false);
            
            // All four spheres share this one animation and are told apart only by the tint used
            // when drawing.
            sferaRossaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonSphere"), 0.08f, true);
            sferaExplosion = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonDropExpl"), 0.08f, true);

            //Uso una unica sfera
            sferaBluAnimation = sferaRossaAnimation;
            sferaGiallaAnimation = sferaRossaAnimation;
            sferaVerdeAnimation = sferaRossaAnimation;

            //Inizilizzo le texture come le animazioni
            spriteAlaTopSx.PlayAnimation(alaAltaAnimation);
            spriteAlaTopDx.PlayAnimation(alaAltaAnimation);

            spriteAlaBottomSx.PlayAnimation(alaBassaAnimation);
            spriteAlaBottomDx.PlayAnimation(alaBassaAnimation);

            spriteCorpo.PlayAnimation(corpoAnimation);

            spriteChest.PlayAnimation(cheastClosedAnimation);

            spriteBraccioTopDx.PlayAnimation(armTopDropAnimation);
            spriteBraccioBottomDx.PlayAnimation(armBottonDropAnimation);

            spriteBraccioTopSx.PlayAnimation(armTopDropAnimation);
            spriteBraccioBottomSx.PlayAnimation(armBottonDropAnimation);

            spriteTesta.PlayAnimation(headBreath1Animation);

            spriteCoda.PlayAnimation(codaAnimation);

            spriteSferaRossa.PlayAnimation(sferaRossaAnimation);
            spriteSferaGialla.PlayAnimation(sferaGiallaAnimation);
            spriteSferaVerde.PlayAnimation(sferaVerdeAnimation);
            spriteSferaBlu.PlayAnimation(sferaBluAnimation);

            // ShootSphere reads name as the sphere kind: 0 red, 1 yellow, 2 green, 3 blue,
            // matching the fields they are stored in.
            sferaRossa = new Weapon();
            sferaGialla = new Weapon();
            sferaVerde = new Weapon();
            sferaBlu = new Weapon();

            sferaRossa.name = 0;
            sferaGialla.name = 1;
            sferaVerde.name = 2;
            sferaBlu.name = 3;

            sferaRossa.isActive = false;
            sferaGialla.isActive = false;
            sferaVerde.isActive = false;
            sferaBlu.isActive = false;

            // Spheres stay inactive until their first timer runs out in Update.
            isInCycle = false;

            //Otteniamo le animazioni delle armi
            offBullet = new List<Weapon>();
            raggioBullet = new List<Weapon>();

            // Thirty segments fill the pool; one beam takes 16, so after a beam only 14 are left
            // and the next beam cannot start until at least two segments have come back.
            for (int i = 0; i < 30; i++)
            {
                offBullet.Add(new Weapon(Vector2.Zero, raggioVerdeAnimation, raggioVerdeHitAnimation, raggioVerdeHitAnimation));
                offBullet[offBullet.Count - 1].isActive = false;
            }
        }

        /// <summary>
        /// Empty body, so calls do nothing for this enemy.
        /// </summary>
        public override void ShutSounds()
        {

        }

        /// <summary>
        /// Resets combat state for a new fight; n.Next(3, 6) gives 3, 4 or 5 seconds before each
        /// first sphere shot and n.Next(4, 10) gives 4 to 9 seconds before the first head or chest
        /// attack.
        /// </summary>
        public void StartUp()
        {
            base.StartUp();
            isBoss = true;
            isBossBeaten = false;
            vortexScale = 0;
            vortexRotation = 0;
            hitPoints = 1000;

            timerSferaRossaSpara = 0;
            maxTimerSferaRossaSpara = n.Next(3, 6);
            timerBraccioBassoSXSpara = 0;
            // Example: a sphere max of 4 gives an arm max of 3.5, so the arm starts dropping half
            // a second before the sphere flies.
            maxTimerBraccioBassoSXSpara = maxTimerSferaRossaSpara - 0.5f;

            timerSferaGiallaSpara = 0;
            maxTimerSferaGiallaSpara = n.Next(3, 6);
            timerBraccioAltoSXSpara = 0;
            maxTimerBraccioAltoSXSpara = maxTimerSferaGiallaSpara - 0.5f;

            timerSferaVerdeSpara = 0;
            maxTimerSferaVerdeSpara = n.Next(3, 6);
            timerBraccioAltoDXSpara = 0;
            maxTimerBraccioAltoDXSpara = maxTimerSferaVerdeSpara - 0.5f;

            timerSferaBluSpara = 0;
            maxTimerSferaBluSpara = n.Next(3, 6);
            timerBraccioBassoDXSpara = 0;
            maxTimerBraccioBassoDXSpara = maxTimerSferaBluSpara - 0.5f;

            timerChestSpara = 0;
            maxTimerChestSpara = 4;
            timerBeforeChestSpara = 0;
            maxTimerBeforeChestSpara = n.Next(4, 10);

            timerTestaSpara = 0;
            maxTimerTestaSpara = 3;
            timerBeforeTestaSpara = 0;
            maxTimerBeforeTestaSpara = n.Next(4, 10);

            isBraccioAltoSXShooting = false;
            isBraccioAltoDXShooting = false;
            isBraccioBassoSXShooting = false;
            isBraccioBassoDXShooting = false;
            isChestShooting = false;
            isTestaShooting = false;

            chestState = 0;
            headState = 0;
        }

        /*********
         * UPDATE AND MOVE COMPONENTS
         ********/

        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;
        /// <summary>
        /// The death sequence lasts 4 seconds and spawns a new hit effect every 0.5 seconds.
        /// </summary>
        private float timeToDie = 0;
        private float maxTimeToDie = 4;
        private float timeToPutHitDieAnim = 0, maxTimeToPutHitDieAnim = 0.5f;
        private bool hasRaggioShot = false;
        /// <summary>
        /// Called by Update while isDying is set: for 4 seconds it keeps beams and spheres switched
        /// off and scatters hit effects with a sound, then marks the boss finished and records the
        /// achievement through SteamAchievs.
        /// </summary>
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            isGettinHit = false;
            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToDie < maxTimeToDie)
            {
                foreach (Bullet b in raggioBullet)
                    b.isActive = false;
                sferaBlu.isActive = false;
                sferaGialla.isActive = false;
                sferaRossa.isActive = false;
                sferaVerde.isActive = false;

                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim > maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0;
                    // n.Next(1080) and n.Next(880) return 0 to 1079 and 0 to 879, so effects land
                    // from 380 left to 699 right of posTesta.X and from 120 above to 759 below
                    // posTesta.Y.
                    posHitDie.X = posTesta.X - 380 + n.Next(1080);
                    posHitDie.Y = posTesta.Y - 120 + n.Next(880);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, spriteChest, facing, 3.0f, Color.White, 0);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                // Reached once 4 seconds have passed; isDead and isBossBeaten report the win and
                // clearing isDying ends this sequence.
                position.Y -= 120;
                isActive = false;
                isDead = true;
                isBossBeaten = true;
                isDying = false;
                SteamAchievs.SetAchiev("PARICIDIUM");
            }
        }

        /// <summary>
        /// Arms one sphere and launches it at the player: the sphere's name picks speed, start
        /// point, tint and animations, shared settings follow, and the offset to the player becomes
        /// the trajectory target.
        /// </summary>
        private void ShootSphere(GameTime gameTime, ref Weapon Sfera, Cinemation cine, Vector2 kandarPos, AudioManager audio)
        {
            Sfera.isActive = true;
            Vector2 startSphere=Vector2.Zero;
            // Speeds drop from 25 for red through 22 and 20 to 18 for blue.
            if (Sfera.name == 0)
            {
                Sfera.speed = 25.0f;
                startSphere = posStartSferaRossa;
                Sfera.StartUp(posStartSferaRossa);
                Sfera.color = Color.Red;
                Sfera.position = posStartSferaRossa;
                Sfera.bulletAnimation = sferaRossaAnimation;
                Sfera.bulletHitAnimation = sferaRossaAnimation;
                Sfera.bulletMissAnimation = sferaRossaAnimation;
            }
            if (Sfera.name == 1)
            {
                Sfera.speed = 22.0f;
                startSphere = posStartSferaGialla;
                Sfera.StartUp(posStartSferaGialla);
                Sfera.color = Color.Yellow;
                Sfera.bulletAnimation = sferaGiallaAnimation;
                Sfera.bulletHitAnimation = sferaGiallaAnimation;
                Sfera.bulletMissAnimation = sferaGiallaAnimation;
            }
            if (Sfera.name == 2)
            {
                Sfera.speed = 20.0f;
                startSphere = posStartSferaVerde;
                Sfera.StartUp(posStartSferaVerde);
                Sfera.color = Color.White;
                Sfera.bulletAnimation = sferaVerdeAnimation;
                Sfera.bulletHitAnimation = sferaVerdeAnimation;
                Sfera.bulletMissAnimation = sferaVerdeAnimation;
            }
            if (Sfera.name == 3)
            {
                Sfera.speed = 18.0f;
                startSphere = posStartSferaBlu;
                Sfera.StartUp(posStartSferaBlu);
                Sfera.color = Color.LightBlue;
                Sfera.bulletAnimation = sferaBluAnimation;
                Sfera.bulletHitAnimation = sferaBluAnimation;
                Sfera.bulletMissAnimation = sferaBluAnimation;
            }

		    // Settings shared by all four spheres: no start delay, additive drawing, and an origin
		    // of (32, 32) for the sprite.
		    Sfera.idleBeforeStart = 0;
		    Sfera.firstHitFrame = 0;
		    Sfera.mustDrawMissWhenEndsPath = true;
		    Sfera.isBouncing = false;
		    Sfera.mustGoOverGround = 0;
            Sfera.origin.X = 32;
		    Sfera.origin.Y = 32;
            Sfera.marginLeft = -40;
            Sfera.marginRight = 80;
            Sfera.marginTop = -40;
            Sfera.marginBottom = 80;
            Sfera.mustDrawAdditive = true;

            // The offset from the sphere's hit box to the player sets both directions; X is then
            // made positive and both axes are scaled by 4. Example: an offset of (-100, 50) gives
            // directionX -1, directionY 1 and a target of (400, 200).
            dest = kandarPos;
            dest.X -= Sfera.HitBox.X;
            dest.Y -= Sfera.HitBox.Y;
            if (dest.X < 0)
                Sfera.directionX = -1;
            else Sfera.directionX = 1;
            if (dest.Y < 0)
                Sfera.directionY = -1;
            else Sfera.directionY = 1;
            dest.X = Math.Abs(dest.X) * 4;

            dest.Y *= 4;
		    Sfera.loadTraiettoria(dest, Sfera.directionX, 0);
            // Shoot and one Move run at once, so the sphere leaves on this frame; UpdateWeapons
            // moves it on every later frame.
            Sfera.Shoot(startSphere, facing, 0);
		    Sfera.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);            
            audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound2Instance);
        }

        /// <summary>
        /// Fires a beam of 16 segments from posStartRaggioVerde; it does nothing unless the idle
        /// pool holds at least 16 segments.
        /// </summary>
        private void ShootBeam(GameTime gameTime, Cinemation cine, Vector2 kandarPos)
        {    
            if (offBullet.Count > 15)
            {
                // For a side shot the start moves 40 pixels right when the head is flipped, 60
                // left otherwise, and 20 up.
                if (isTestaSideShooting)
                {
                    posStartRaggioVerde.X += flip == SpriteEffects.FlipHorizontally ? 40 : -60;
                    posStartRaggioVerde.Y -= 20;
                }

			    //È un raggio
			    for(int i = 0;i<16;i++)
			    {				
				    // Every segment is reset in full because pooled segments keep whatever state
				    // their last flight left.
				    offBullet[i].scale = 1.5f;
                    offBullet[i].isActive = true;
                    offBullet[i].StartUp(posStartRaggioVerde);
				    offBullet[i].isRotatingFollowingAim = true;
				    offBullet[i].bulletAnimation = raggioVerdeAnimation;
				    offBullet[i].bulletHitAnimation = raggioVerdeAnimation;
				    offBullet[i].bulletMissAnimation = raggioVerdeAnimation;
                    offBullet[i].sprite.PlayAnimation(raggioVerdeAnimation);
                    offBullet[i].sprite.FrameIndex = 0;

                    offBullet[i].firstHitFrame = 0;
                    offBullet[i].mustDrawMissWhenEndsPath = true;
                    offBullet[i].speed = 20.0f;
                    offBullet[i].isBouncing = false;
                    offBullet[i].mustGoOverGround = 0;
                    offBullet[i].origin.X = 32;
                    offBullet[i].origin.Y = 32;
                    offBullet[i].marginLeft = -40;
                    offBullet[i].marginRight = 80;
                    offBullet[i].marginTop = -40;
                    offBullet[i].marginBottom = 80;
                    offBullet[i].mustDrawAdditive = true;
                }

                //Given a goal point I need to start early frames in front line
                offBullet[0].idleBeforeStart = 58;
                offBullet[1].idleBeforeStart = 54;
                offBullet[2].idleBeforeStart = 50;
                offBullet[3].idleBeforeStart = 46;
                offBullet[4].idleBeforeStart = 42;
                offBullet[5].idleBeforeStart = 38;
                offBullet[6].idleBeforeStart = 34;
                offBullet[7].idleBeforeStart = 30;
                offBullet[8].idleBeforeStart = 26;
                offBullet[9].idleBeforeStart = 22;
                offBullet[10].idleBeforeStart = 18;
                offBullet[11].idleBeforeStart = 14;
                offBullet[12].idleBeforeStart = 10;
                offBullet[13].idleBeforeStart = 6;
                offBullet[14].idleBeforeStart = 2;
                offBullet[15].idleBeforeStart = 0;

                //Settaggio della traiettoria
                for (int i = 0; i < 16; i++)
                {
                    //Settiamo la traiettoria prendendo il kandar in posizione diversa
                    if (isTestaSideShooting || (isChestShooting && !isTestaShooting))
                    {
                        dest = kandarPos;
                        dest.X -= offBullet[i].HitBox.X;
                        dest.Y -= offBullet[i].HitBox.Y;
                        if (dest.X < 0)
                            offBullet[i].directionX = -1;
                        else offBullet[i].directionX = 1;
                        if (dest.Y < 0)
                            offBullet[i].directionY = -1;
                        else offBullet[i].directionY = 1;
                        dest.X = Math.Abs(dest.X) * 4;
                        dest.Y *= 4;
                        offBullet[i].loadTraiettoria(dest, offBullet[i].directionX, 0);
                    }
                    else
                    {
                        dest = posVortex;
                        dest.Y += 2000;
                        offBullet[i].loadTraiettoria(dest, 0, 1);
                    }
                }

                // Segment 0 starts last and shows the tail animation; segment 15 starts first and
                // shows the leading end.
                offBullet[0].sprite.PlayAnimation(raggioVerdeCodaAnimation);
                offBullet[15].sprite.PlayAnimation(raggioVerdeTestaAnimation);

                // Always takes index 0 because each pass removes it; after 16 passes the first 16
                // pool entries are in flight in their original order.
                for (int i = 0; i < 16; i++)
                {
                    raggioBullet.Add(offBullet[0]);
                    offBullet[0].Shoot(posStartRaggioVerde, facing, 0);
                    offBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    offBullet.Remove(offBullet[0]);
                }
            }
        }

        /// <summary>
        /// Moves beams and spheres one step and sets the player's hit flag on contact; beam
        /// segments still waiting only count down and cannot hit.
        /// </summary>
        private void UpdateWeapons(GameTime gameTime, Cinemation cine, Player kandar)
        {
            foreach (Weapon w in raggioBullet)
            {
                if (w.idleBeforeStart > 0)
                    w.idleBeforeStart--;
                else
                {
                    w.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    if (w.HitBox.Intersects(kandar.HitBox))
                    {
                        //Collision condition with Kandar
                        if (!kandar.isGettingHit)
                        {
                            kandar.isGettingHit = true;
                            w.isActive = false;
                            cine.AddFirstPlan(raggioVerdeHitAnimation, w.position, w.sprite, w.facing, w.scale, w.color, 0);
                        }
                    }
                }
            }

            // Runs backward so RemoveAt does not shift entries still to be checked, and after the
            // foreach because that loop may not change the list.
            for (int i = raggioBullet.Count - 1; i >= 0; i--)
            {
                if (!raggioBullet[i].isActive)
                {
                    offBullet.Add(raggioBullet[i]);
                    raggioBullet.RemoveAt(i);
                }
            }

            //Inizio e fine traiettoria
            if (sferaRossa.isActive)
                sferaRossa.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

            if (sferaGialla.isActive)
                sferaGialla.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

            if (sferaVerde.isActive)
                sferaVerde.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

            if (sferaBlu.isActive)
                sferaBlu.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

            if (sferaBlu.isActive && sferaBlu.HitBox.Intersects(kandar.HitBox))
            {
                //Collision condition with Kandar
                if (!kandar.isGettingHit)
                    kandar.isGettingHit = true;
            }
            if (sferaRossa.isActive && sferaRossa.HitBox.Intersects(kandar.HitBox))
            {
                //Collision condition with Kandar
                if (!kandar.isGettingHit)
                    kandar.isGettingHit = true;
            }
            if (sferaVerde.isActive && sferaVerde.HitBox.Intersects(kandar.HitBox))
            {
                //Collision condition with Kandar
                if (!kandar.isGettingHit)
                    kandar.isGettingHit = true;
            }
            if (sferaGialla.isActive && sferaGialla.HitBox.Intersects(kandar.HitBox))
            {
                //Collision condition with Kandar
                if (!kandar.isGettingHit)
                    kandar.isGettingHit = true;
            }
        }

        public override void Unloadcontent(Game game)
        {

        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {

        }

        /// <summary>
        /// Applies the player's weapons to the head box; skipped while dying, and isGettinHit is
        /// cleared first so it is true only on frames with a hit.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (!isDying)
            {
                isGettinHit = false;
                foreach (Weapon w in lb)
                {
                    if (w.isActiveAndReady() && w.HitBox.Intersects(CollisionBox))
                    {
                        // Every overlapping weapon deals its damage, so several hits in one frame
                        // all count.
                        hitPoints -= w.damage;
                        isGettinHit = true;

                        //Solo se il bullet non ha il potere di passarci attraverso
                        if (!w.isEnemyPassable)
                            w.isActive = false;
                        cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing, 1.0f, Color.White, 0);
                        if (w.isEnemyPassable)
                        {
                            if (w.hitPassableSoundInstance != null)
                                audio.PlaySound(w.hitPassableSoundInstance);
                        }
                        else w.PlayHitSound(audio);

                        // deathColor is cyan when the player's armourWear is 3 and white
                        // otherwise.
                        deathColor = Color.White;
                        if (kandar.armourWear == 3)
                            deathColor = Color.Cyan;

                        // The kill is worth 1000 × 10 = 10000 points, or 20000 with
                        // hasQuadrifoglio; isDying then makes Update run Dies instead of the
                        // fight.
                        if (hitPoints <= 0 && isActive)
                        {		
                            kandar.scorePoints += (1000 * (kandar.hasQuadrifoglio ? 2 : 1)) * 10; //10000
				            hitDieAnim = w.bulletHitAnimation;
				            isDying=true;
				            mustReleaseBonus = false;	
                        }
                        // Freezing starts only when not already frozen, so another freezing hit
                        // does not restart the timers.
                        if (w.mustFreeze && !isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new loop from the current posOrigin: 300 to one side and 200 down, then 400
        /// straight below, then 300 to the other side, and back to posStart; n.Next(2) picks which
        /// side comes first.
        /// </summary>
        public void SetCatmullPoints()
        {
            walkCountCatmull = 0;

            if (n.Next(2) == 1)
            {
                // posOrigin is repeated as the first two points because a Catmull-Rom span runs
                // from its second control point to its third, so the path begins exactly at
                // posOrigin.
                points[0] = posOrigin;
                points[1] = posOrigin;
                points[2] = new Vector2(posOrigin.X - 300, posOrigin.Y + 200);
                points[3] = new Vector2(posOrigin.X, posOrigin.Y + 400);
                points[4] = new Vector2(posOrigin.X + 300, posOrigin.Y + 200);
                points[5] = posStart;
                points[6] = posOrigin;
            }
            else
            {
                points[0] = posOrigin;
                points[1] = posOrigin;
                points[2] = new Vector2(posOrigin.X + 300, posOrigin.Y + 200);
                points[3] = new Vector2(posOrigin.X, posOrigin.Y + 400);
                points[4] = new Vector2(posOrigin.X - 300, posOrigin.Y + 200);
                points[5] = posStart;
                points[6] = posOrigin;
            }

            // Each span gets 70 to 99 samples, so the path holds 4 × numPoints + 1 points, for
            // example 281 with 70, and Walk takes that many calls to finish it.
            splinePoints = GeneratePath(points, n.Next(70, 100));
        }

        /// <summary>
        /// Samples one span for each run of four consecutive control points, with t from 0 up to
        /// (numPoints - 1) / numPoints, then appends the second-to-last control point so the path
        /// ends on it. Seven control points give four spans.
        /// </summary>
        Vector2[] GeneratePath(Vector2[] points, int numPoints)
        {
            List<Vector2> p = new List<Vector2>();
            for (int i = 0; i < points.Length - 3; i++)
            {
                for (int t = 0; t < numPoints; t++)
                {
                    p.Add(PointOnCurve(points[i], points[i + 1], points[i + 2], points[i + 3],
                        1.0f / numPoints * t));
                }
            }
            p.Add(points[points.Length - 2]);
            return p.ToArray();
        }

        /// <summary>
        /// Evaluates a uniform Catmull-Rom span with factor 0.5: at t = 0 the sum is 2·p1 and
        /// yields p1, at t = 1 the terms reduce to 2·p2 and yield p2, and p0 and p3 only shape the
        /// tangents.
        /// </summary>
        public static Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 p;
            float t2 = t * t;
            float t3 = t2 * t;
            p.X = 0.5f * ((2.0f * p1.X) + (-p0.X + p2.X) * t + (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * t2 +
                (-p0.X + 3.0f * p1.X - 3.0f * p2.X + p3.X) * t3);
            p.Y = 0.5f * ((2.0f * p1.Y) + (-p0.Y + p2.Y) * t + (2.0f * p0.Y - 5.0f * p1.Y + 4 * p2.Y - p3.Y) * t2 +
                (-p0.Y + 3.0f * p1.Y - 3.0f * p2.Y + p3.Y) * t3);
            return p;
        }

        /// <summary>
        /// Order each frame: rebuild part positions, move shots, run the four sphere timers, the
        /// head and chest attacks, the idle head animation and the arms, and take damage last.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isDying)
                Dies(cine, audio, gameTime);
            else
            {
                // Same fixed offsets as in LoadContent; a part moved in one place has to be moved
                // in the other as well.
                posAlaAltaSX.X = posOrigin.X + 41;
                posAlaAltaSX.Y = posOrigin.Y + 38;

                posAlaAltaDX.X = posOrigin.X + 800;
                posAlaAltaDX.Y = posOrigin.Y + 38;

                posAlaBassaSX.X = posOrigin.X + 90;
                posAlaBassaSX.Y = posOrigin.Y + 132;

                posAlaBassaDX.X = posOrigin.X + 750;
                posAlaBassaDX.Y = posOrigin.Y + 132;

                posBraccioAltoSX.X = posOrigin.X + 148;
                posBraccioAltoSX.Y = posOrigin.Y + 113;

                posBraccioAltoDX.X = posOrigin.X + 695;
                posBraccioAltoDX.Y = posOrigin.Y + 113;

                posBraccioBassoSX.X = posOrigin.X + 72;
                posBraccioBassoSX.Y = posOrigin.Y + 299;

                posBraccioBassoDX.X = posOrigin.X + 760;
                posBraccioBassoDX.Y = posOrigin.Y + 299;

                posChest.X = posOrigin.X + 416;
                posChest.Y = posOrigin.Y + 289;

                posCorpo.X = posOrigin.X + 360;
                posCorpo.Y = posOrigin.Y + 249;

                posTesta.X = posOrigin.X + 417;
                posTesta.Y = posOrigin.Y - 27;

                posCoda.X = posOrigin.X + 603;
                posCoda.Y = posOrigin.Y + 637;

                UpdateWeapons(gameTime, cine, kandar);

                // Sphere cycle, the same for all four: both timers run only while that sphere is
                // inactive. Example with a max of 5: from 3 seconds the sphere sits at its arm and
                // is drawn charging, at 4.5 seconds the arm drops, at 5 seconds it fires and a new
                // max of 3 to 9 seconds is drawn.
                if (!sferaRossa.isActive)
                {
                    timerBraccioBassoSXSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerBraccioBassoSXSpara > maxTimerBraccioBassoSXSpara)
                    {
                        timerBraccioBassoSXSpara = 0;
                        // Raising the arm max to 10 keeps the drop from starting again before the
                        // sphere fires and sets a fresh max.
                        maxTimerBraccioBassoSXSpara = 10;
                        isBraccioBassoSXShooting = true;
                    }

                    timerSferaRossaSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerSferaRossaSpara > maxTimerSferaRossaSpara - 2.0f)
                    {
                        posStartSferaRossa.X = posBraccioBassoSX.X + 180;
                        posStartSferaRossa.Y = posBraccioBassoSX.Y + 240;
                        sferaRossa.position = posStartSferaRossa;
                    }
                    // On firing both timers go back to 0, so the next charge and arm drop count
                    // from this frame.
                    if (timerSferaRossaSpara > maxTimerSferaRossaSpara)
                    {
                        timerSferaRossaSpara = 0;
                        timerBraccioBassoSXSpara = 0;
                        sferaRossa.isActive = true;
                        maxTimerSferaRossaSpara = n.Next(3, 10);
                        maxTimerBraccioBassoSXSpara = maxTimerSferaRossaSpara - 0.5f;
                        ShootSphere(gameTime, ref sferaRossa, cine, kandar.Position, audio);
                    }
                }
                // Same cycle for the yellow sphere, held at the upper left arm plus (180, 140).
                if (!sferaGialla.isActive)
                {
                    timerBraccioAltoSXSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerBraccioAltoSXSpara > maxTimerBraccioAltoSXSpara)
                    {
                        timerBraccioAltoSXSpara = 0;
                        maxTimerBraccioAltoSXSpara = 10;
                        isBraccioAltoSXShooting = true;
                    }

                    timerSferaGiallaSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerSferaGiallaSpara > maxTimerSferaGiallaSpara - 2.0f)
                    {
                        posStartSferaGialla.X = posBraccioAltoSX.X + 180;
                        posStartSferaGialla.Y = posBraccioAltoSX.Y + 140;
                        sferaGialla.position = posStartSferaGialla;
                    }
                    if (timerSferaGiallaSpara > maxTimerSferaGiallaSpara)
                    {
                        timerSferaGiallaSpara = 0;
                        timerBraccioAltoSXSpara = 0;
                        sferaGialla.isActive = true;
                        maxTimerSferaGiallaSpara = n.Next(3, 10);
                        maxTimerBraccioAltoSXSpara = maxTimerSferaGiallaSpara - 0.5f;
                        ShootSphere(gameTime, ref sferaGialla, cine, kandar.Position, audio);
                    }
                }
                // Same cycle for the green sphere, held at the upper right arm plus (280, 140).
                if (!sferaVerde.isActive)
                {
                    timerBraccioAltoDXSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerBraccioAltoDXSpara > maxTimerBraccioAltoDXSpara)
                    {
                        timerBraccioAltoDXSpara = 0;
                        maxTimerBraccioAltoDXSpara = 10;
                        isBraccioAltoDXShooting = true;
                    }

                    timerSferaVerdeSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerSferaVerdeSpara > maxTimerSferaVerdeSpara - 2.0f)
                    {
                        posStartSferaVerde.X = posBraccioAltoDX.X + 280;
                        posStartSferaVerde.Y = posBraccioAltoDX.Y + 140;
                        sferaVerde.position = posStartSferaVerde;
                    }
                    if (timerSferaVerdeSpara > maxTimerSferaVerdeSpara)
                    {
                        timerSferaVerdeSpara = 0;
                        timerBraccioAltoDXSpara = 0;
                        sferaVerde.isActive = true;
                        maxTimerSferaVerdeSpara = n.Next(3, 10);
                        maxTimerBraccioAltoDXSpara = maxTimerSferaVerdeSpara - 0.5f;
                        ShootSphere(gameTime, ref sferaVerde, cine, kandar.Position, audio);
                    }
                }
                // Same cycle for the blue sphere, held at the lower right arm plus (280, 240).
                if (!sferaBlu.isActive)
                {
                    timerBraccioBassoDXSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerBraccioBassoDXSpara > maxTimerBraccioBassoDXSpara)
                    {
                        timerBraccioBassoDXSpara = 0;
                        maxTimerBraccioBassoDXSpara = 10;
                        isBraccioBassoDXShooting = true;
                    }

                    timerSferaBluSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerSferaBluSpara > maxTimerSferaBluSpara - 2.0f)
                    {
                        posStartSferaBlu.X = posBraccioBassoDX.X + 280;
                        posStartSferaBlu.Y = posBraccioBassoDX.Y + 240;
                        sferaBlu.position = posStartSferaBlu;
                    }
                    if (timerSferaBluSpara > maxTimerSferaBluSpara)
                    {
                        timerSferaBluSpara = 0;
                        timerBraccioBassoDXSpara = 0;
                        sferaBlu.isActive = true;
                        maxTimerSferaBluSpara = n.Next(3, 10);
                        maxTimerBraccioBassoDXSpara = maxTimerSferaBluSpara - 0.5f;
                        ShootSphere(gameTime, ref sferaBlu, cine, kandar.Position, audio);
                    }
                }

                // Walk is called only in this branch, so the boss stands still whenever the head
                // or chest is attacking.
                if (!isChestShooting)
                {
                    if (!isTestaShooting)
                    {
                        Walk(gameTime);
                        timerBeforeTestaSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timerBeforeTestaSpara > maxTimerBeforeTestaSpara)
                        {
                            timerBeforeTestaSpara = 0;
                            // Later waits use n.Next(4, 8), that is 4 to 7 seconds.
                            maxTimerBeforeTestaSpara = n.Next(4, 8);
                            isTestaShooting = true;
                            headState++;
                        }
                    }
                    else
                    {
                        if (headState == 1)
                        {
                            spriteTesta.PlayAnimation(headOpeningAnimation);
                            // The firing phase starts only when the opening animation sits on its
                            // last frame and reports done.
                            if (spriteTesta.FrameIndex == headOpeningAnimation.FrameCount - 1
                                && spriteTesta.bAnimationDone)
                            {
                                headState++;
                                timerTestaSpara = 0;
                            }
                        }
                        else if (headState == 2)
                        {
                            // The vortex and beam start follow the head on every frame of this
                            // phase, since the part positions are rebuilt each frame.
                            posVortex.X = posTesta.X + 242;
                            posVortex.Y = posTesta.Y + 385;
                            posStartRaggioVerde = posVortex;
                            spriteVortex.PlayAnimation(Art.VortexAnimation);
                            // hasRaggioShot allows one beam per open phase, fired after 1.5
                            // seconds; a player left of posTesta.X or right of posTesta.X + 300
                            // gets a side shot with the head turned, anyone else a downward shot.
                            if (!hasRaggioShot && timerTestaSpara > 1.5f)
                            {
                                hasRaggioShot = true;
                                isTestaSideShooting = false;
                                if (kandar.HitBox.X < posTesta.X)
                                {
                                    isTestaSideShooting = true;
                                    flip = SpriteEffects.None;
                                    spriteTesta.PlayAnimation(headFlipAnimation);
                                }
                                else if (kandar.HitBox.X > posTesta.X + 300)
                                {
                                    isTestaSideShooting = true;
                                    flip = SpriteEffects.FlipHorizontally;
                                    spriteTesta.PlayAnimation(headFlipAnimation);
                                }
                                else
                                    spriteTesta.PlayAnimation(headOpenAnimation);

                                ShootBeam(gameTime, cine, kandar.Position);
                            }

                            timerTestaSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            // After 3 seconds the head moves on to closing and the shot flag is
                            // cleared for the next attack.
                            if (timerTestaSpara > maxTimerTestaSpara)
                            {
                                timerTestaSpara = 0;
                                headState++;
                                hasRaggioShot = false;
                            }
                        }
                        else if (headState == 3)
                        {
                            spriteTesta.PlayAnimation(headClosingAnimation);
                            // Time spent closing already counts toward the wait before the next
                            // head attack.
                            timerBeforeTestaSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (spriteTesta.FrameIndex == headOpeningAnimation.FrameCount - 1
                                && spriteTesta.bAnimationDone)
                            {
                                headState = 0;
                                spriteTesta.PlayAnimation(headBreath1Animation);
                                isTestaShooting = false;
                                vortexScale = 0;
                            }
                        }
                    }
                }

                //Chest control
                if (!isChestShooting && !isTestaShooting)
                {
                    timerBeforeChestSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerBeforeChestSpara > maxTimerBeforeChestSpara)
                    {
                        timerBeforeChestSpara = 0;
                        maxTimerBeforeChestSpara = n.Next(4, 8);
                        isChestShooting = true;
                        chestState++;
                    }
                }
                else
                {
                    // Reached while either attack is running; with chestState at 0 none of these
                    // branches match, so a head attack leaves the chest untouched.
                    if (chestState == 1)
                    {
                        spriteChest.PlayAnimation(cheastOpeningAnimation);
                        if (spriteChest.FrameIndex == cheastOpeningAnimation.FrameCount - 1
                               && spriteChest.bAnimationDone)
                        {
                            chestState++;
                            timerChestSpara = 0;
                        }
                    }
                    else if (chestState == 2)
                    {
                        spriteChest.PlayAnimation(cheastOpenAnimation);
                        // The vortex sits at posChest plus (235, 245); DrawAdditiveWeapon draws it
                        // only while the chest is in this phase.
                        posVortex.X = posChest.X + 235;
                        posVortex.Y = posChest.Y + 245;
                        posStartRaggioVerde = posVortex;
                        spriteVortex.PlayAnimation(Art.VortexAnimation);
                        if (!hasRaggioShot && timerChestSpara > 1.5f)
                        {
                            hasRaggioShot = true;
                            isTestaSideShooting = false;
                            ShootBeam(gameTime, cine, kandar.Position);
                        }
                        timerChestSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timerChestSpara > maxTimerChestSpara)
                        {
                            timerChestSpara = 0;
                            chestState++;
                            hasRaggioShot = false;
                        }
                    }
                    else if (chestState == 3)
                    {
                        spriteChest.PlayAnimation(cheastClosingAnimation);
                        // Closing time counts toward the next chest wait, as with the head.
                        timerBeforeChestSpara += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (spriteChest.FrameIndex == cheastOpeningAnimation.FrameCount - 1
                               && spriteChest.bAnimationDone)
                        {
                            chestState = 0;
                            spriteChest.PlayAnimation(cheastClosedAnimation);
                            isChestShooting = false;
                            vortexScale = 0;
                        }
                    }
                }

                //E cambiamo ogni muscolo della faccia
                if (!isTestaShooting)
                {
                    timeChangeAnimationTesta += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timeChangeAnimationTesta > maxTimeChangeAnimationTesta)
                    {
                        timeChangeAnimationTesta = 0;
                        maxTimeChangeAnimationTesta = 2;
                        if (Math.Abs(kandar.HitBox.Y - posTesta.Y) < 600)
                        {
                            if (kandar.HitBox.X < posTesta.X)
                            {
                                flip = SpriteEffects.None;
                                spriteTesta.PlayAnimation(headFlipAnimation);
                            }
                            else if (kandar.HitBox.X > posTesta.X + 250)
                            {
                                flip = SpriteEffects.FlipHorizontally;
                                spriteTesta.PlayAnimation(headFlipAnimation);
                            }
                            else
                            {
                                if (spriteTesta.Animation == headBreath2Animation)
                                    spriteTesta.PlayAnimation(headBreath1Animation);
                                else
                                    spriteTesta.PlayAnimation(headBreath2Animation);
                            }
                        }
                    }
                }

                //ARTICOLAZIONI
                if (isBraccioAltoSXShooting)
                {
                    spriteBraccioTopSx.PlayAnimation(armTopDropAnimation);
                    if (spriteBraccioTopSx.FrameIndex == armTopDropAnimation.FrameCount - 1
                        && spriteBraccioTopSx.bAnimationDone)
                        isBraccioAltoSXShooting = false;
                }
                else
                    spriteBraccioTopSx.PlayAnimation(armTopSwingAnimation);

                if (isBraccioAltoDXShooting)
                {
                    spriteBraccioTopDx.PlayAnimation(armTopDropAnimation);
                    if (spriteBraccioTopDx.FrameIndex == armTopDropAnimation.FrameCount - 1
                        && spriteBraccioTopDx.bAnimationDone)
                        isBraccioAltoDXShooting = false;
                }
                else
                    spriteBraccioTopDx.PlayAnimation(armTopSwingAnimation);

                if (isBraccioBassoSXShooting)
                {
                    spriteBraccioBottomSx.PlayAnimation(armBottonDropAnimation);
                    if (spriteBraccioBottomSx.FrameIndex == armTopDropAnimation.FrameCount - 1
                        && spriteBraccioBottomSx.bAnimationDone)
                        isBraccioBassoSXShooting = false;
                }
                else
                    spriteBraccioBottomSx.PlayAnimation(armBottomSwingAnimation);

                if (isBraccioBassoDXShooting)
                {
                    spriteBraccioBottomDx.PlayAnimation(armBottonDropAnimation);
                    if (spriteBraccioBottomDx.FrameIndex == armTopDropAnimation.FrameCount - 1
                        && spriteBraccioBottomDx.bAnimationDone)
                        isBraccioBassoDXShooting = false;
                }
                else
                    spriteBraccioBottomDx.PlayAnimation(armBottomSwingAnimation);

                // Damage is checked after all movement, against the head box at this frame's
                // posTesta.
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
            }
        }

        /// <summary>
        /// Advances one spline point per call; at the end it builds a new path from the current
        /// posOrigin, which is posStart because every path ends on that point.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (walkCountCatmull < splinePoints.Length - 1)
            {
                walkCountCatmull++;
                posOrigin = splinePoints[walkCountCatmull];
            }
            else
            {
                SetCatmullPoints();
                walkCountCatmull = 0;
                posOrigin = splinePoints[0];
            }
        }

        /// <summary>
        /// Empty body; all attacks are driven from Update.
        /// </summary>
        public override void Attack()
        {

        }

        #region Draw Functions
        public override bool hasAdditiveWeapons()
        {
            return true;
        }

        /// <summary>
        /// Draws live beam segments, each sphere while flying or in its last 2 seconds of charging,
        /// and the chest vortex.
        /// </summary>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            foreach (Weapon w in raggioBullet)
                if (w.isActive)
                {
                    // Segments are tinted white during a chest attack and red otherwise.
                    if (isChestShooting)
                        w.color = Color.White;
                    else
                        w.color = Color.Red;
                    w.Draw(sb, gameTime, isGameAnimatingSprites);
                }

            //ARTICOLAZIONI
            if (sferaRossa.isActive || timerSferaRossaSpara > maxTimerSferaRossaSpara - 2.0f)
                spriteSferaRossa.Draw(gameTime, sb, sferaRossa.Position, 0, 1.5f, SpriteEffects.FlipHorizontally, Color.Red, isGameAnimatingSprites);

            if (sferaGialla.isActive || timerSferaGiallaSpara > maxTimerSferaGiallaSpara - 2.0f)
                spriteSferaGialla.Draw(gameTime, sb, sferaGialla.Position, 0, 1.5f, SpriteEffects.FlipHorizontally, Color.Magenta, isGameAnimatingSprites);

            if (sferaVerde.isActive || timerSferaVerdeSpara > maxTimerSferaVerdeSpara - 2.0f)
                spriteSferaVerde.Draw(gameTime, sb, sferaVerde.Position, 0, 1.5f, SpriteEffects.FlipHorizontally, Color.White, isGameAnimatingSprites);

            if (sferaBlu.isActive || timerSferaBluSpara > maxTimerSferaBluSpara - 2.0f)
                spriteSferaBlu.Draw(gameTime, sb, sferaBlu.Position, 0, 1.5f, SpriteEffects.FlipHorizontally, Color.Blue, isGameAnimatingSprites);

            if (isChestShooting && chestState == 2)
            {
                spriteVortex.Draw(gameTime, sb, posVortex, vortexOrigin, vortexRotation, vortexScale, SpriteEffects.None, Color.White, isGameAnimatingSprites);
                // Scale grows by 0.05 per call and stops at 1.5 after 30 calls; rotation keeps
                // growing by 0.1 per call.
                vortexScale += 0.05f;
                if (vortexScale > 1.5f)
                    vortexScale = 1.5f;
                vortexRotation += 0.1f;
            }
        }

        /// <summary>
        /// While dying, a call returns early when n.Next(4) equals 1, about one frame in four,
        /// which makes the boss flicker.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (isDying)
                if (n.Next(4) == 1) return;

            Color sColor = Color.White;
            // Only the head takes the yellow hit tint; every other part always draws in white.
            if (isGettinHit)
                sColor = Color.Yellow;

            //ARTICOLAZIONI
            spriteAlaTopSx.Draw(gameTime, sb, posAlaAltaSX, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            spriteAlaBottomSx.Draw(gameTime, sb, posAlaBassaSX, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);

            spriteAlaTopDx.Draw(gameTime, sb, posAlaAltaDX, 0, SpriteEffects.FlipHorizontally, Color.White, isGameAnimatingSprites);
            spriteAlaBottomDx.Draw(gameTime, sb, posAlaBassaDX, 0, SpriteEffects.FlipHorizontally, Color.White, isGameAnimatingSprites);

            spriteBraccioBottomSx.Draw(gameTime, sb, posBraccioBassoSX, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            spriteBraccioBottomDx.Draw(gameTime, sb, posBraccioBassoDX, 0, SpriteEffects.FlipHorizontally, Color.White, isGameAnimatingSprites);

            spriteCoda.Draw(gameTime, sb, posCoda, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            spriteChest.Draw(gameTime, sb, posChest, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);

            // The body passes false for the animating flag, unlike every other part.
            spriteCorpo.Draw(gameTime, sb, posCorpo, 0, SpriteEffects.None, Color.White, false);

            spriteBraccioTopSx.Draw(gameTime, sb, posBraccioAltoSX, 0, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            spriteBraccioTopDx.Draw(gameTime, sb, posBraccioAltoDX, 0, SpriteEffects.FlipHorizontally, Color.White, isGameAnimatingSprites);

            spriteTesta.Draw(gameTime, sb, posTesta, 0, flip, sColor, isGameAnimatingSprites);
        }
        #endregion
    }
}
