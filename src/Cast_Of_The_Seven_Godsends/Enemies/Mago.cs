/*
 * Runs the Mago boss fight, which behaves differently per level: on level 1 it wanders, fires
 * single shots, calls thunder and raises skulls; on level 5 it waits for the player, fires
 * fireball triplets, then becomes the Grifone form and flies off; on level 6 it goes from Grifone
 * to Cerbero to Mago. Update runs once per frame and picks a branch from a set of boolean flags,
 * calling helpers like Teleport, ShootThunder, UpdateThunder, RaiseSkeleton, Shoot and Walk that
 * each advance one step and set flags for the next frame. The two collision methods lower
 * hitPoints and, at zero, start the next form or the Dies sequence. LoadContent and StartUp(level,
 * difficulty) must both run before Update; Draw and DrawAdditiveWeapon render from the same shared
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Boss enemy with many per-frame states. At most one state branch in Update acts in a frame,
    /// and most helpers only set flags that later frames act on.
    /// </summary>
    class Mago : Enemy
    {
        #region Properties

        /// <summary>
        /// Pool of two Skull minions. LoadContent loads content only into the first and makes the
        /// second share its animations and sound instances. setSkeleton switches them on and Dies
        /// switches them off.
        /// </summary>
        Skull[] greenSkull;
        /// <summary>
        /// Enemy list received in LoadContent; setSkeleton appends each skull it activates here so
        /// the wider enemy update includes it.
        /// </summary>
        List<Enemy> enemies;
        /// <summary>
        /// Received with the enemy list; setSkeleton appends the greenSkull index of each skull it
        /// activates.
        /// </summary>
        List<Int32> recycleEnemies;

        #region Animations
        /// <summary>
        /// walkAnimation is swapped for each form (Grifone, Cerbero variants). magoWalkAnimation
        /// keeps the original so StartUp and the change back to Mago can restore it.
        /// </summary>
        Animation walkAnimation, magoWalkAnimation;
        public Animation idleAnimation;
        Animation shotSferaAnimation;
        Animation shotSferaDissolveAnimation;
        Animation loopForRaiseSkeletonAnimation;
        Animation shotFulmineAnimation;

        Animation teleportAnimation;
        Animation preTeleportAnimation;
        Animation deathAnimation;

        Animation sferaAnimation;
        Animation fulmineAnimation;
        Animation fulmineFloorAnimation;
        Animation fulmineShadowAnimation;

        Animation grifoneAnimation;
        Animation grifoneDiveAnimation;

        Animation cerberoFireAnimation;
        Animation cerberoDiveAnimation;
        Animation cerberoCloseAnimation;
        Animation cerberoFlyAnimation;
        Animation cerberoRunAnimation;
        #endregion

        #region Sounds
        public SoundEffect magoHitDiesSound;
        public SoundEffectInstance magoHitDiesSoundInstance;

        public SoundEffect magoTeleportSound;
        public SoundEffectInstance magoTeleportSoundInstance;

        public SoundEffect magoFireBallSound;
        public SoundEffectInstance magoFireBallSoundInstance;

        public SoundEffect magoChargeSound;
        public SoundEffectInstance magoChargeSoundInstance;

        public SoundEffect magoFulmineSound;
        public SoundEffectInstance magoFulmineSoundInstance;

        public SoundEffect magoLevitationSound;
        public SoundEffectInstance magoLevitationSoundInstance;
        #endregion

        #region Sprites
        /// <summary>
        /// sprite plays the body; spriteThunder draws each falling bolt segment,
        /// spriteThunderShadow the marker on the floor, and spriteThunderLight the flash where the
        /// bolt lands.
        /// </summary>
        public AnimationPlayer sprite, spriteThunder, spriteThunderShadow, spriteThunderLight;
        #endregion

        /// <summary>
        /// Frame counters used by Walk's default branch. maxMovesX flips the horizontal direction
        /// every 101 calls. maxMovesY splits a roughly 200-call cycle into a sinking half and a
        /// rising half.
        /// </summary>
        int maxMovesX, maxMovesY;

        SpriteEffects flip;

        /// <summary>
        /// These flags form the state machine. Update checks them in a fixed order, so a state
        /// higher in the chain (waiting, entrance, transformation, teleport) hides the ones below
        /// it for that frame.
        /// </summary>
        bool isAttacking = false,
            isTeleporting = false,
            isShooting = false,
            isInPoseForShotSkeleton = false,
            isShootinSkeleton = false,
            isThundering = false,
            isThunderFalling = false,
            isThunderLighting = false,
            isGrifone = false,
            isTrasformingInGrifone = false,
            isCerbero = false,
            isTrasformingInCerbero = false,
            isTransformingInMago = false,
            wasShotActive = false;

        /// <summary>
        /// Used for the frozen shake in Update. sFrz flips sign every frame and vFrz flips only on
        /// frames where sFrz was not positive, so the body moves +4 then -4 every other frame and
        /// ends where it started.
        /// </summary>
        float vFrz = -4, //temporary, only used by frost arrows
            sFrz = -1; //temporary, only used by frost arrows

        public bool isDead = false;
        public bool isLeavingFirst = false,
                    isRetiringFromGrifone = false;
        bool isJustGetInAction = false,
             isCerberoAttack = false;

        /// <summary>
        /// Draw scale of the current form. Update sets 1.01 for Grifone and 1.51 for Cerbero, and
        /// it goes back to 1.4 for Mago. Teleport and death effects left in cine use the same
        /// value.
        /// </summary>
        float scale = 1.4f; //scala il sopravvivente (boss di fine livello)

        /// <summary>
        /// Point where projectiles are spawned. Cerbero uses its collision box, 100 units toward
        /// the side it faces and 80 down; the other forms offset from position using impShot's
        /// current margins.
        /// </summary>
        private Vector2 slimePos
        {
            get
            {
                if (isCerbero)
                {
                    if (facing == -1) return new Vector2(CollisionBox.X + 100, CollisionBox.Y + 80);
                    else return new Vector2(CollisionBox.X - 100, CollisionBox.Y + 80);
                }
                else
                {
                    // Example with Shoot's margins (marginLeft -30, marginTop -20) and facing 1: X
                    // = position.X + 30 - 36 = position.X - 6, Y = position.Y + 20 - 20 =
                    // position.Y. Fireballs also read these impShot margins, so the last values
                    // Shoot wrote decide their origin.
                    if (facing == 1)
                        return new Vector2(position.X - impShot.marginLeft - 36, position.Y - impShot.marginTop - 20);
                    else
                        return new Vector2(position.X + impShot.marginLeft, position.Y - impShot.marginTop - 20);
                }
            }
        }

        /// <summary>
        /// impShot is the single shot used when Shoot is not in triplet mode. fballShot is a
        /// nine-slot pool used three at a time (0-2, 3-5, 6-8); StartUp creates it only for levels
        /// 5 and 6.
        /// </summary>
        public Weapon impShot;
        public Weapon[] fballShot;
        /// <summary>
        /// Sampled flight path built by GeneratePath; Walk moves the Grifone and Cerbero forms one
        /// sample per call, using walkCountCatmull as the index.
        /// </summary>
        Vector2[] splinePoints;
        /// <summary>
        /// RaiseSkeleton sets this every 2.5 s while posing. UpdateThunder uses it up, clearing it
        /// once when a bolt lands and skulls are spawned, so each landing spawns skulls at most
        /// once.
        /// </summary>
        Boolean canShotSkel = false;

        /// <summary>
        /// Scratch target vector. Update, Shoot and ShootFireBall overwrite it before each use, so
        /// it carries no state between frames.
        /// </summary>
        Vector2 dest;
        /// <summary>
        /// Scratch value for SetPosition's random draws.
        /// </summary>
        int RandomNumber;
        Difficulty difficulty;
        int level;

        /// <summary>
        /// Rectangle of 40 by 20 near impShot, shifted by its rotation: each unit of rotation moves
        /// it 40 left and 40 down. With rotation 0 it sits at Position plus marginLeft across and
        /// Position plus marginTop plus 20 down.
        /// </summary>
        public Rectangle bulletBox
        {
            get { return new Rectangle((int)(impShot.Position.X + impShot.marginLeft - impShot.rotation * 40), (int)impShot.Position.Y + (int)impShot.marginTop + (int)(impShot.rotation * 40) + 20, 40, 20); }
        }

        #region Fulmine

        /// <summary>
        /// Four bolt segments stacked vertically, each 168 units above the one before. Index 0 is
        /// the lowest; it alone drives the collision box and the landing test. When reset, the Y
        /// values are -760, -928, -1096 and -1264.
        /// </summary>
        Vector2[] thunderPosition = new Vector2[4];
        /// <summary>
        /// 60 by 128 hit box on the lowest bolt segment, starting 20 units left of it. Update tests
        /// it against the player while isThunderFalling.
        /// </summary>
        public Rectangle CollisionBoxThunder
        {
            get { return new Rectangle((int)thunderPosition[0].X - 20, (int)thunderPosition[0].Y, 60, 128); }
        }

        Vector2 thunderLightPosition = Vector2.Zero;
        /// <summary>
        /// Same 60 by 128 size at the landing flash position, with no horizontal shift. Update
        /// tests it only while isThunderLighting.
        /// </summary>
        public Rectangle CollisionBoxThunderLight
        {
            get { return new Rectangle((int)thunderLightPosition.X, (int)thunderLightPosition.Y, 60, 128); }
        }

        Vector2 thunderShadowPosition = Vector2.Zero;
        /// <summary>
        /// Also reused as the entrance timer: Update keeps the boss in its entrance walk until
        /// timerThunder passes maxTimerThunder + 1.5, which is 2 seconds with the 0.5 set here.
        /// </summary>
        Single timerThunder = 0f;
        Single maxTimerThunder = 0.5f;
        #endregion

        #region public Rectangle CollisionBox
        /// <summary>
        /// Hit box for the current form: Grifone 120x170, Cerbero 200x100, Mago 160x200, each
        /// offset from position. Hits, contact damage and level-1 wall bounces all use it, so
        /// changing the form changes every one of those tests.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                if (isGrifone)
                    return new Rectangle((int)position.X - 40, (int)position.Y - 70, 120, 170);
                else if (isCerbero)
                    return new Rectangle((int)position.X - 100, (int)position.Y - 20, 200, 100);
                else
                    return new Rectangle((int)position.X - 80, (int)position.Y - 100, 160, 200);
            }
        }
        #endregion

        /// <summary>
        /// Aim origin, 60 units to one side of position depending on facing. Shoot measures the
        /// single shot's target from it, and Update measures how close the player must be before
        /// shooting starts.
        /// </summary>
        private Vector2 impBox
        {
            get
            {
                if (facing == 1)
                    return new Vector2(position.X - 60, position.Y - 35);
                else
                    return new Vector2(position.X + 60, position.Y - 40);
            }
        }

        #region Sprite control variables
        /*
         * Queste variabili sono utili per settare il tempo di attesa agli eventi
         */

        Single timeToPoseShotSkeleton = 2f,
                maxTimeToPoseShotSkeleton = 4f,
                timeForPoseShotSkeleton = 8f,
                maxTimeForPoseShotSkeleton = 10f;

        /// <summary>
        /// RaiseSkeleton timing. While posing, one skull bolt is allowed every
        /// maxTimeToShotSkeleton (2.5 s), and the pose ends once timeForPoseShotSkeleton reaches
        /// maxTimeForPoseShotSkeleton (10 s). Teleport on level 1 enters the pose only when
        /// timeToPoseShotSkeleton has reached 4 s.
        /// </summary>
        Single timeToShotSkeleton = 0f,
                maxTimeToShotSkeleton = 2.5f;

        /// <summary>
        /// Triplet timing for levels 5 and 6. timeToShot3Way delays the start of a cast.
        /// timeOnShot3Way counts time spent on shot frames 2 to 4 before the volley leaves. StartUp
        /// sets the limits to 0.4 s and 1 s, replacing the values here.
        /// </summary>
        Single timeToShot3Way,
               timeOnShot3Way;

        Single maxTimeToShot3Way = 0.6f,
               maxTimeOnShot3Way = 0.8f;

        /// <summary>
        /// Cerbero timers: a charge at the player every maxTimeCerberoToAttack seconds, and a
        /// fireball volley every maxTimeCerberoToShot seconds, which StartUp sets to 4.
        /// </summary>
        Single timeCerberoToAttack = 0f,
               maxTimeCerberoToAttack = 8f;

        Single timeCerberoToShot = 0f,
               maxTimeCerberoToShot = 2.5f;

        /// <summary>
        /// During the change into Grifone, each Update call that finds the raise animation on frame
        /// 4 adds one. It counts calls, not loops, so a frame held over several calls adds several;
        /// once it passes 12 the change completes.
        /// </summary>
        int cT = 0;

        /// <summary>
        /// Level 6 intro marker: 0 until the opening climb ends and the first spline is built, then
        /// 1 so Update moves on to the normal state chain.
        /// </summary>
        int waitInLevSix = 0;
        #endregion

        #region Sprite movement variables
        int dirfluy = 1;
        float grifonFluty = 0f;

        /// <summary>
        /// Seven control points give GeneratePath four four-point windows. points[0] and points[1]
        /// are both set to the current position so the path starts where the boss is.
        /// </summary>
        Vector2[] points = new Vector2[7];           //spline points
        int walkCountCatmull = 0;
        #endregion

        #region Hit for deathanimations
        /// <summary>
        /// Dies draws hitDieAnim at random spots near the body every maxTimeToPutHitDieAnim (0.5 s)
        /// until timeToDie reaches maxTimeToDie (1.6 s), so a death shows bursts at about 0.5, 1.0
        /// and 1.5 s before the final animation.
        /// </summary>
        Vector2 posHitDie = new Vector2();

        Animation hitDieAnim;
        /// <summary>
        /// Both death timers are reset to zero by StartUp; Dies also resets timeToDie when the
        /// sequence ends.
        /// </summary>
        Single timeToDie;
        Single maxTimeToDie = 1.6f;

        Single timeToPutHitDieAnim;
        Single maxTimeToPutHitDieAnim = 0.5f;
        #endregion

        #endregion

        /// <summary>
        /// Creates the four animation players and the single-shot weapon. Shoot assigns impShot's
        /// animations again before every shot.
        /// </summary>
        public Mago()
        {
            sprite = new AnimationPlayer();
            spriteThunder = new AnimationPlayer();
            spriteThunderShadow = new AnimationPlayer();
            spriteThunderLight = new AnimationPlayer();

            // Starts inactive so Update, Draw and the sweep check leave it alone until Shoot fires
            // it.
            impShot = new Weapon(new Vector2(0, 0), sferaAnimation, sferaAnimation, sferaAnimation);
            impShot.isActive = false;

            dest = new Vector2();
            isInCycle = false;
        }

        /// <summary>
        /// Loads sounds and animations and builds the skull pool. The Cerbero and Grifone
        /// animations are loaded only when their flags are true, so a level that can reach those
        /// forms must pass the matching flag. The two lists are stored for setSkeleton.
        /// </summary>
        public void LoadContent(ContentManager cm, List<Enemy> Enemies, List<Int32> RecycleEnemies, Boolean grifoneLoad, Boolean cerberoLoad)
        {
            magoHitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            magoHitDiesSoundInstance = magoHitDiesSound.CreateInstance();

            LoadAnimations(cm);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Walk"), 0.2f, true);
            shotSferaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Drop_Sfera"), 0.2f, false);
            shotSferaDissolveAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Shot_Dissolve"), 0.07f, false);
            shotFulmineAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Drop_Fulmine"), 0.13f, false);
            teleportAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Teleport"), 0.05f, false);
            preTeleportAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Pre_Teleport"), 0.12f, false);

            sferaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Fiamma"), 0.02f, true);
            fulmineAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Thunder_Falling"), 0.02f, true);
            fulmineFloorAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Thunder_Flash"), 0.04f, false);
            fulmineShadowAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Thunder_Shadow"), 0.04f, false);
            loopForRaiseSkeletonAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_RaiseDeath"), 0.08f, true);

            magoChargeSound = cm.Load<SoundEffect>("Sounds/Enemies/Mago/mago_carica_arma");
            magoFireBallSound = cm.Load<SoundEffect>("Sounds/Enemies/Mago/mago_fireball");
            magoFulmineSound = cm.Load<SoundEffect>("Sounds/Enemies/Mago/mago_Fulmine");
            magoTeleportSound = cm.Load<SoundEffect>("Sounds/Enemies/Mago/Mago_Teleport");
            magoLevitationSound = cm.Load<SoundEffect>("Sounds/Enemies/Mago/mago_levitazione");

            magoChargeSoundInstance = magoChargeSound.CreateInstance();
            magoFireBallSoundInstance = magoFireBallSound.CreateInstance();
            magoFulmineSoundInstance = magoFulmineSound.CreateInstance();
            magoTeleportSoundInstance = magoTeleportSound.CreateInstance();
            magoLevitationSoundInstance = magoLevitationSound.CreateInstance();
            // The levitation loop keeps playing until stopped. Update, RaiseSkeleton and Dies stop
            // it on player death, when frozen, at the end of the pose and at death.
            magoLevitationSoundInstance.IsLooped = true;

            // Cerbero animations are needed only on the level where the Grifone form turns into
            // Cerbero, so they are skipped otherwise.
            if (cerberoLoad)
            {
                cerberoFireAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GrifonMago/GrifonMagobreathAttack"), 0.08f, false);
                cerberoDiveAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GrifonMago/GrifonMagoDive"), 0.08f, true);
                cerberoCloseAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GrifonMago/GrifonMagoCloseCombat"), 0.04f, false);
                cerberoFlyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GrifonMago/GrifonMagoFly"), 0.08f, true);
                cerberoRunAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GrifonMago/GrifonMagoRun"), 0.08f, true);
            }
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Death"), 0.14f, true);
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Defend"), 0.08f, true);
            // Keeps a reference to the Mago walk so later form changes can put it back after
            // walkAnimation is replaced.
            magoWalkAnimation = walkAnimation;

            if (grifoneLoad)
            {
                grifoneAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MagoGrifone/Grifone"), 0.08f, true);
                grifoneDiveAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MagoGrifone/GrifoneDive"), 0.08f, false);
            }

            sprite.PlayAnimation(idleAnimation);

            greenSkull = new Skull[2];
            greenSkull[0] = new Skull();
            greenSkull[0].LoadContent(cm);
            // Skulls from index 1 reuse the first skull's animations and sound instances instead
            // of loading their own, so both skulls play through the same sound instances.
            for (int i = 1; i < greenSkull.Length; i++)
            {
                greenSkull[i] = new Skull();
                greenSkull[i].spawnAnimation = greenSkull[i - 1].spawnAnimation;
                greenSkull[i].walkAnimation = greenSkull[i - 1].walkAnimation;
                greenSkull[i].fallAnimation = greenSkull[i - 1].fallAnimation;
                greenSkull[i].hitAnimation = greenSkull[i - 1].hitAnimation;
                greenSkull[i].deathAnimation = greenSkull[i - 1].deathAnimation;
                // With shared instances, a sound started by one skull can be cut or restarted by
                // the other.
                greenSkull[i].skullDieSoundInstance = greenSkull[i - 1].skullDieSoundInstance;
                greenSkull[i].skullBornSoundInstance = greenSkull[i - 1].skullBornSoundInstance;
            }

            // Stored once here; setSkeleton later receives these same lists from UpdateThunder.
            enemies = Enemies;
            recycleEnemies = RecycleEnemies;
        }

        public override void Unloadcontent(Game game)
        {
        }

        public override void ShutSounds()
        {
        }

        Vector2 kandarPos = new Vector2();

        #region StartUp per setup
        /// <summary>
        /// Puts the boss back to a fresh fight for the given level and difficulty. The base StartUp
        /// runs first so the resets below override it, then SetPosition and the per-level block
        /// place it, and the final lines set speed, health and the freeze shake.
        /// </summary>
        public void StartUp(int livello, Difficulty diff)
        {
            // Base reset runs before the field resets so that these values win.
            StartUp();
            timeToDie = 0f;
            timeToPutHitDieAnim = 0f;
            isDying = false;

            difficulty = diff; isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            isJustGetInAction = false;
            canShotSkel = false;
            walkAnimation = magoWalkAnimation;
            isGettinHit = false;
            scale = 1.4f; //scala il sopravvivente (boss di fine livello)
            isGrifone = false;
            isTrasformingInGrifone = false;
            isRetiringFromGrifone = false;
            // level must be set before SetPosition runs, because SetPosition branches on it.
            level = livello;
            isBoss = false;
            isMidBoss = true;
            isBossBeaten = false;
            isDead = false;
            isLeavingFirst = false;
            isWaitingForKandar = false;
            wasShotActive = false;
            isCerberoAttack = false;
            
            isAttacking = false;
            isShooting = false;
            isInPoseForShotSkeleton = false;
            isShootinSkeleton = false;
            isThundering = false;
            isThunderFalling = false;
            isThunderLighting = false;
            isWaitingForKandar = false;
            impShot.isActive = false;
            thunderLightPosition = Vector2.Zero;
            thunderShadowPosition = Vector2.Zero;
            timerThunder = 0f;
            timeToPoseShotSkeleton = 2f;
            timeForPoseShotSkeleton = 8f;
            timeToShotSkeleton = 0f;
            timeCerberoToAttack = 0f;
            maxTimeCerberoToAttack = 8f;
            timeCerberoToShot = 0f;
            // Replaces the 2.5 s field default, so Cerbero volleys come every 4 seconds after a
            // reset.
            maxTimeCerberoToShot = 4f;
            timeToShot3Way = 0f;
            maxTimeToShot3Way = 0.4f;
            timeOnShot3Way = 0f;
            maxTimeOnShot3Way = 1f;
            // Runs after isLeavingFirst is cleared. On level 1 it therefore takes the last branch:
            // X in [13800, 14000), Y in [50, 250), facing -1. On level 5 its random position is
            // overwritten by the fixed spot set just below.
            SetPosition();

        #region Level setting         
            // Level 5 starts idle at a fixed spot until the player comes close, and gets the
            // nine-slot fireball pool that Shoot needs for triplets.
            if (level == 5)
            {
                isWaitingForKandar = true;
                position.X = 27835;
                position.Y = -270;
                facing = 1;              // sta a guardare destra
                direction = 1;           // va verso destra       
                
                fballShot = new Weapon[9];
                for (int i = 0; i < fballShot.Length; i++)
                {
                    fballShot[i] = new Weapon();
                    fballShot[i].isActive = false;
                }
            }
            // Level 6 starts already in the Grifone form with no waiting phase; Update's intro
            // branch (waitInLevSix 0) handles the climb and the first path.
            if (level == 6)
            {
                scale = 1.01f; //scala il grifone semplice
                isWaitingForKandar = false;
                isCerbero = false;
                isGrifone = true;
                position.X = 10858;
                position.Y = -3432;
                facing = 1;              // sta a guardare destra
                direction = 1;           // va verso destra    
                waitInLevSix = 0;
                fballShot = new Weapon[9];
                for (int i = 0; i < fballShot.Length; i++)
                {
                    fballShot[i] = new Weapon();
                    fballShot[i].isActive = false;
                }
            }
        #endregion

            // speed 150 is in units per second; Walk multiplies it by the frame time.
            velocity = new Vector2(150, 0);
            speed = 150;

            // Starting health. The level 6 intro and every form change set it to 200 instead.
            hitPoints = 300;
            isFreezed = false;
            vFrz = -4;
            sFrz = -1;
        }
        #endregion

        #region Set for safe skeleton raise 
        /// <summary>
        /// Enters the skull-raising pose: moves the body to Y -800, restarts the pose timer, loops
        /// the raise animation and starts the levitation sound that RaiseSkeleton stops when the
        /// pose ends.
        /// </summary>
        private void setForRaiseSkeleton(AudioManager audio)
        {
            position.Y = -800f;
            timeToPoseShotSkeleton = 0f;
            sprite.PlayAnimation(loopForRaiseSkeletonAnimation);
            audio.PlaySound(this.magoLevitationSoundInstance);
        }
        #endregion
        #region Set skeleton 
        /// <summary>
        /// Activates every inactive skull at posToPlace; the first skull faces 1 and any other
        /// faces -1. Each activation adds a flash at thunderLightPosition, plays the thunder sound
        /// and appends the skull to enemies and its index to recycleEnemies. With both skulls free,
        /// both spawn in one call; with none free, nothing happens.
        /// </summary>
        private void setSkeleton(List<Enemy> enemies, List<Int32> recycleEnemies, Vector2 posToPlace, Animation blinkAnimation, Cinemation cine, AudioManager audio)
        {

            // Active skulls are skipped, so a skull still alive from an earlier bolt is never
            // re-spawned or added to the list twice.
            for (int i = 0; i < greenSkull.Length; i++)
            {
                {
                    if (greenSkull[i].isActive == false)
                    {
                        greenSkull[i].isActive = true; 
                        if (i == 0)
                            greenSkull[i].startUp(posToPlace, 1, true);
                        else
                            greenSkull[i].startUp(posToPlace, -1, true);
                        // The flash is placed at the bolt's landing point, not at the skull, since
                        // UpdateThunder calls this right after setting thunderLightPosition.
                        cine.Add(blinkAnimation, this.thunderLightPosition, this.sprite, facing, 5f, Color.White);
                        audio.PlaySound(this.magoFulmineSoundInstance);
                        greenSkull[i].isGettinHit = true;
                        greenSkull[i].hasPlayedSpawn = false; //ora può fare lo spawn effect.
                        enemies.Add((Enemy)greenSkull[i]);
                        // The pool index, not the enemy, is stored here, so the two lists grow
                        // together.
                        recycleEnemies.Add(i);
                    }
                }
            }
        }
        #endregion

        #region Metodi invoked from update: that implements used mobs logics

        #region Raise skeleton
        /// <summary>
        /// Runs each frame while posing. The pose lasts until timeForPoseShotSkeleton reaches 10 s,
        /// then switches to teleporting and stops the levitation loop. Before that, every 2.5 s it
        /// allows a skull bolt and, if a skull is free and no bolt is falling, drops one at a fixed
        /// X. The boss keeps moving with Walk during the pose.
        /// </summary>
        private void RaiseSkeleton(GameTime gt, Cinemation cine, Player kandar)
        {
            /*
             * Qui fa evocare i due piccoli teschi durante il boss-fight
             */

            timeForPoseShotSkeleton += (Single)gt.ElapsedGameTime.TotalSeconds;

            // Leaving the pose sets isTeleporting, so on the next frames Teleport moves the boss
            // and the normal attack cycle resumes.
            if (timeForPoseShotSkeleton >= maxTimeForPoseShotSkeleton)
            {
                timeForPoseShotSkeleton = 0f;
                isInPoseForShotSkeleton = false;
                isTeleporting = true;
                if (this.magoLevitationSoundInstance.State == Microsoft.Xna.Framework.Audio.SoundState.Playing)
                    this.magoLevitationSoundInstance.Stop();
            }
            else
            {
                // Runs only while the pose lasts, so the 2.5 s bolt rhythm restarts each time a
                // pose begins.
                timeToShotSkeleton += (Single)gt.ElapsedGameTime.TotalSeconds;
                if (timeToShotSkeleton >= maxTimeToShotSkeleton)
                {
                    timeToShotSkeleton = 0f;
                    canShotSkel = true;

                    var j = 0;
                    for (int i = 0; i < greenSkull.Length; i++)
                        if (!greenSkull[i].isActive) j++;

                    // j counts free skulls. A bolt is started only when one can be filled, and
                    // never while another is still falling, so at most one bolt is in the air.
                    if (j > 0 && !isThunderFalling)
                    {
                        isThunderFalling = true;

                        for (int i = 0; i < thunderPosition.Length; i++)
                        {
                            sprite.FrameIndex = 0;
                            thunderPosition[i].X = 18900;
                            // Stacks the segments 168 units apart above -760; UpdateThunder lowers
                            // them together from here.
                            thunderPosition[i].Y = -760 - 168 * i;
                        }
                    }
                }
                Walk(gt);
            }
        }
        #endregion
        #region Generate Path Point: method used to calcolate spline points
        /// <summary>
        /// Builds a flight path from control points. For each window of four consecutive points it
        /// samples numPoints positions at t = c / numPoints, for c from 0 to numPoints - 1, then
        /// appends the second-to-last point. With seven points and 85 samples: 4 × 85 + 1 = 341
        /// positions; with 150 it gives 601, and with 170 it gives 681.
        /// </summary>
        private Vector2[] GeneratePath(Vector2[] points, int numPoints)
        {
            //create path points with spline algorithm
            List<Vector2> path = new List<Vector2>();
            // Each window contributes only the stretch between its second and third point, so the
            // path runs from points[1] to points[points.Length - 2].
            for (int p = 0; p < points.Length - 3; p++)
            {
                for (int c = 0; c < numPoints; c++)
                {
                    // calculate a single point on the spline
                    path.Add(PointOnCurve(
                        points[p],
                        points[p + 1],
                        points[p + 2],
                        points[p + 3],
                        (1.0f / (Single)numPoints) * c));
                }
            }
            // The loop stops just short of t = 1 in the last window, so this closes the path
            // exactly on its final reachable point.
            path.Add(points[points.Length - 2]); // add last control point
            return path.ToArray();
        }

        /// <summary>
        /// Catmull-Rom spline: returns p1 at t = 0 and p2 at t = 1, with p0 and p3 shaping the
        /// curve's direction at each end. X and Y are computed by the same cubic, each from its own
        /// coordinates.
        /// </summary>
        public static Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 vc = new Vector2();
            float tt = t * t;
            float ttt = tt * t;

            vc.X = 0.5f * (2f * p1.X + (-p0.X + p2.X) * t +
                (2f * p0.X - 5f * p1.X + 4f * p2.X - p3.X) * tt +
                (-p0.X + 3f * p1.X - 3f * p2.X + p3.X) * ttt);

            vc.Y = 0.5f * (2f * p1.Y + (-p0.Y + p2.Y) * t +
                (2f * p0.Y - 5f * p1.Y + 4f * p2.Y - p3.Y) * tt +
                (-p0.Y + 3f * p1.Y - 3f * p2.Y + p3.Y) * ttt);
            return vc;
        }
        #endregion
        #region Set Position
        /// <summary>
        /// Picks a new random spot for the current level. Random.Next excludes its upper bound, and
        /// each draw is preceded by a discarded n.Next(). Level 6 leaves position unchanged.
        /// </summary>
        public void SetPosition()
        {
            if (level == 6)
            {

            }
            else if (level == 5)
            {
                isLeavingFirst = true;
                position.Y = -400;

                // Level 5: X in [26785, 27385) and Y fixed at -400; the second draw is stored in
                // RandomNumber but position.Y keeps -400. isLeavingFirst is also set here.
                n.Next();
                RandomNumber = n.Next(26785, 27385);
                position = new Vector2(RandomNumber, position.Y);

                n.Next();
                RandomNumber = n.Next(-300, 400);
            }
            else if (level == 1 && isLeavingFirst)
            {
                // Level 1 after the first retreat: X in [18800, 19100), Y in [-850, -350), facing
                // 1 and moving left. Teleport relies on this branch to keep the boss in the upper
                // arena.
                position.Y = 200;
                n.Next();
                RandomNumber = n.Next(18800, 19100);
                position = new Vector2(RandomNumber, position.Y);
                n.Next();
                RandomNumber = n.Next(-850, -350);
                position = new Vector2(position.X, RandomNumber);
                facing = 1;
                direction = -1;
            }
            else
            {
                // Level 1 before the first retreat, and any other level: X in [13800, 14000), Y in
                // [50, 250), facing -1 and moving right.
                position.Y = 10;
                n.Next();
                RandomNumber = n.Next(13800, 14000);
                position = new Vector2(RandomNumber, position.Y);
                n.Next();
                RandomNumber = n.Next(50, 250);
                position = new Vector2(position.X, RandomNumber);
                facing = -1;
                direction = 1;
            }
        }
        #endregion

        #region Shoot Thunder
        /// <summary>
        /// Called every frame while isThundering. It plays the cast animation, puts the floor
        /// marker at the midpoint of the player's feet, plays the charge sound on frame 0 and, once
        /// the cast reaches frame 5, drops the bolt at the player's left foot plus 20 and clears
        /// isThundering.
        /// </summary>
        private void ShootThunder(Cinemation cine, AudioManager audio, Player kandar)
        {
            spriteThunderShadow.PlayAnimation(fulmineShadowAnimation);
            sprite.PlayAnimation(shotFulmineAnimation);

            // The marker follows the player while the cast lasts, but the bolt's X is fixed only
            // at the moment it drops, so a player who moves away in time is missed.
            thunderShadowPosition.X = (kandar.LeftFoot.X + kandar.RightFoot.X) / 2;
            thunderShadowPosition.Y = -440;

            if (sprite.FrameIndex == 0)
            {
                audio.PlaySound(this.magoChargeSoundInstance);
            }
            // Frame 5 is where the cast releases the bolt, so both the thunder sound and the
            // segment reset happen there.
            if (sprite.FrameIndex >= 5)
            {
                audio.PlaySound(this.magoFulmineSoundInstance);

                isThunderFalling = true;

                for (int i = 0; i < thunderPosition.Length; i++)
                {
                    sprite.FrameIndex = 0;
                    // The bolt's X is fixed when it is released and does not follow the player
                    // afterward.
                    thunderPosition[i].X = kandar.LeftFoot.X + 20;
                    thunderPosition[i].Y = -760 - 168 * i;
                }

                isThundering = false;
            }
        }
        #endregion
        #region Update Thunder
        /// <summary>
        /// Lowers the bolt each frame while isThunderFalling. Once the lowest segment passes Y -480
        /// it lands: the falling flag clears, a floor flash plays at the landing point, the
        /// segments return to their start, and, if posing with canShotSkel set, skulls spawn 120
        /// left and 300 above the flash.
        /// </summary>
        private void UpdateThunder(GameTime gt, Cinemation cine, Animation blinkAnim, AudioManager audio)
        {
            isThundering = false;

            // From the reset height of -760 the lowest segment must travel 280 units. At 560 units
            // per second that takes 0.5 s; at 1100 it takes about 0.25 s.
            if (thunderPosition[0].Y > -480)
            {
                isThunderFalling = false;

                spriteThunderLight.FrameIndex = 0;
                spriteThunderLight.PlayAnimation(fulmineFloorAnimation);

                thunderLightPosition.X = thunderPosition[0].X;
                thunderLightPosition.Y = thunderPosition[0].Y + 60;

                // The flash goes to cine as a one-shot effect.
                cine.Add(fulmineFloorAnimation, thunderLightPosition, spriteThunderLight, facing, (Single)1, Color.White);

                for (int i = 0; i < thunderPosition.Length; i++)
                {
                    sprite.FrameIndex = 0;
                    thunderPosition[i].X = 18900;
                    thunderPosition[i].Y = -760 - 168 * i;
                }

                // Skulls spawn only for bolts dropped by RaiseSkeleton, which sets canShotSkel;
                // bolts from ShootThunder land with canShotSkel false and spawn nothing.
                if (isInPoseForShotSkeleton && canShotSkel)
                {
                    setSkeleton(enemies, recycleEnemies, new Vector2(thunderLightPosition.X - 120f, thunderLightPosition.Y - 300), blinkAnim, cine, audio);
                    canShotSkel = false;
                }
            }
            else
            {
                for (int i = 0; i < thunderPosition.Length; i++)
                {
                    // Fall speed is 1100 units per second on Hard and above. On lower difficulties
                    // it is 1100 during the skull pose and 560 otherwise.
                    thunderPosition[i].Y += (this.difficulty >= Difficulty.Hard ? 1100 : !isInPoseForShotSkeleton ? 560 : 1100) * (Single)gt.ElapsedGameTime.TotalSeconds;
                }
            }
        }
        #endregion

        #endregion

        #region UpdateFamiglioCollision
        /// <summary>
        /// Takes a hit from the player's companion when the given box overlaps the boss. Hits are
        /// ignored while waiting, transforming, retiring, teleporting, dying or dead. The damage is
        /// shown ×10 in red and the hit sound plays. Then, as in UpdateBulletCollision, the boss
        /// may teleport, retreat or move on to its next form.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // These states make the boss immune, so a form change or teleport cannot be
            // interrupted by another hit.
            if (isWaitingForKandar || isTrasformingInGrifone || isRetiringFromGrifone || isTeleporting)
                return;

            if (isDying || isDead)
                return;

            if (CollisionCheckBox.Intersects(this.CollisionBox))
            {
                #region else
                {
                    isGettinHit = true;
                    hitPoints -= damage;
                    // The hit effect is placed at the attacking box's corner.
                    cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1);

                    sHit.Clear();
                    sHit.Append("-" + damage * 10);
                    txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1, true);
                    audio.PlaySound(hitSoundI);

                    // Shows a second damage number beside the boss's own box; it is skipped for
                    // zero or negative damage, while the first number at the hit point is always
                    // shown.
                    if (damage > 0)
                    {
                        StringBuilder str = new StringBuilder(50);
                        str.Append("-" + damage * 10);
                        txtToDraw.Add(str, 1.5f, new Vector2(this.CollisionBox.X + 100, this.CollisionBox.Y - 20), 5, Color.Red, true, 1, true);
                        str = null;
                    }

                    // On levels other than 5 and 6, a hit while not shooting, thundering or posing
                    // makes the boss teleport away.
                    if (level != 5 && level != 6 && !isShooting && !isThundering && !isInPoseForShotSkeleton)
                    {
                        isTeleporting = true;

                        // First hit on level 1: marks the first retreat and parks the boss idle at
                        // (19100, -720) in the waiting state. A teleport effect is left where it
                        // stood.
                        if (level == 1)
                        {
                            if (!isLeavingFirst)
                            {
                                isLeavingFirst = true;                        //per farlo sparire

                                isFreezed = false;
                                isWaitingForKandar = true;
                                isGettinHit = false;

                                cine.Add(teleportAnimation, position, sprite, -facing, scale, Color.White);

                                // Fixed waiting spot; Update's waiting branch releases the boss
                                // only when the player is past X 18800 and above Y -500.
                                position.X = 19100;
                                position.Y = -720;
                                facing = 1;
                                sprite.PlayAnimation(idleAnimation);
                                sprite.FrameIndex = 0;
                            }
                            else
                            {
                                if (!isShootinSkeleton && !isThundering && !isDying && !isInPoseForShotSkeleton && !isTeleporting)
                                    if (n.Next(10) > 5)
                                        isTeleporting = true;
                            }
                        }
                    }
                    else
                    {
                        #region l5 & l1 isLeavingFirst false && sHIT <=0
                        // Same first-retreat handling for hits taken while shooting, thundering or
                        // posing on level 1; it also clears those attack flags so the boss arrives
                        // idle.
                        if (level == 1)
                        {
                            if (!isLeavingFirst)
                            {
                                isLeavingFirst = true;                        //per farlo sparire

                                isFreezed = false;
                                isTeleporting = true;
                                isGettinHit = false;
                                isWaitingForKandar = true;
                                isShooting = false;
                                isThundering = false;
                                isInPoseForShotSkeleton = false;

                                cine.Add(teleportAnimation, position, sprite, -facing, scale, Color.White);
                                position.X = 19100;
                                position.Y = -720;
                                sprite.PlayAnimation(idleAnimation);
                                sprite.FrameIndex = 0;
                                facing = 1;
                            }
                            else
                            {
                                if (!isShootinSkeleton && !isThundering && !isDying && !isInPoseForShotSkeleton && !isTeleporting)
                                    if (n.Next(10) > 5)
                                        isTeleporting = true;
                            }
                        }
                        // When hit points run out: on level 6, Grifone becomes Cerbero, Cerbero
                        // becomes Mago and Mago starts dying. On level 5, Mago becomes Grifone and
                        // Grifone retires. On other levels the boss dies. The hit animation is
                        // kept for Dies.
                        if (hitPoints <= 0 && isActive)
                        {

                            // Each of these form changes is done later by Update's branches, which
                            // also reset hitPoints to 200.
                            if (level == 6)
                            {
                                if (isGrifone)
                                {
                                    if (!isTrasformingInCerbero)
                                        isTrasformingInCerbero = true;
                                }
                                else if (isCerbero)
                                {
                                    if (!isTransformingInMago)
                                        isTransformingInMago = true;
                                }
                                else
                                {
                                    isDying = true;
                                    hitDieAnim = hitAnimation;
                                }
                            }
                            else
                            {


                                // Level 5 death check.
                                if (level == 5)
                                {
                                    if (isGrifone)
                                    {
                                        isRetiringFromGrifone = true;
                                        // Retiring cancels every fireball slot and leaves its miss
                                        // effect, so no shot outlives the boss.
                                        foreach (Weapon fb in fballShot)
                                        {
                                            fb.isActive = false;
                                            cine.Add(fb.bulletMissAnimation, fb.position, fb.sprite, fb.facing, fb.scale, fb.color);
                                        }
                                    }
                                    else
                                    {
                                        if (!isTrasformingInGrifone)
                                            isTrasformingInGrifone = true;
                                    }
                                }
                                else
                                {
                                    isDying = true;
                                    hitDieAnim = hitAnimation;
                                }
                            }
                        }
                        #endregion
                    }
                }
                #endregion
            }
        }
        #endregion
        #region UpdateBulletCollision
        /// <summary>
        /// Applies the player's bullets. Each active bullet that overlaps the body deals at least 1
        /// damage, adds score and status effects, and may trigger teleport, retreat, a form change
        /// or death, as in UpdateFamiglioCollision.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // A frozen boss still takes bullet hits during waiting, transforming, retiring or
            // teleporting; an unfrozen one is immune then.
            if (!isFreezed)
            {
                if (isWaitingForKandar || isTrasformingInGrifone || isRetiringFromGrifone || isTeleporting)
                    return;
            }

            foreach (var b in lb)
            {
                #region If activeAndWorking
                // checkForHit tests each bullet against the current form's box.
                if (checkForHit(b))
                {
                    // Bullets that can pass through enemies stay active and may hit again on later
                    // frames.
                    if (!b.isEnemyPassable) b.isActive = false;

                    isGettinHit = true;
                    float damage = b.damage;
                    // Minimum damage is 1, so a 0.4 bullet still removes one hit point.
                    if (damage < 1)
                        damage = 1 ;
                    hitPoints -= damage ;

                    cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1);
                    if (b.isEnemyPassable)
                    {
                        if (b.hitPassableSoundInstance != null)
                            audio.PlaySound(b.hitPassableSoundInstance);
                    }
                    else
                        b.PlayHitSound(audio);

                    // Score and the damage number depend on the bullet's own damage being
                    // positive. A bullet with damage 0 still removes 1 hit point through the
                    // minimum, but gives no score. Example: damage 3 adds 30 points, 60 with
                    // hasQuadrifoglio.
                    if (b.damage > 0)
                    {
                        // damage is cast to int before ×10, so 2.7 counts as 2 and gives 20
                        // points.
                        kandar.scorePoints += (Int32)damage * 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                        StringBuilder str = new StringBuilder(50);
                        str.Append("-" + (Int32)damage * 10);
                        txtToDraw.Add(str, 1.5f, new Vector2(b.Position.X + (b.directionX * 100), b.Position.Y - 20), 5, Color.Red, true, b.facing, true);
                        str = null;
                    }

                    // Tint for hits and death starts white, becomes light blue for electric
                    // bullets and red for burning ones; burning is checked last, so it wins.
                    deathColor = Color.White;

                    if (b.mustElectric)
                        deathColor = Color.LightBlue;

                    if (b.mustElectric)
                        deathColor = Color.LightBlue;
                    // The BURNING text appears only when the effect starts; later burning hits
                    // refresh the flags without repeating it.
                    if (b.mustBurn)
                    {
                        if (!isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Red, true, b.facing, true);
                        }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    if (b.mustBleed)
                    {
                        if (!isBleeding)
                        {
                            strEffect.Clear();
                            strEffect.Append("BLEEDS!");
                            txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Red, true, b.facing, true);
                        }
                        isBleeding = true;
                    }

                    // Same teleport and first-retreat rules as UpdateFamiglioCollision. This
                    // version also clears every status effect and its timer, so the boss waits in
                    // the upper arena without damage over time running.
                    if (level != 5 && level != 6 && !isShooting && !isThundering && !isInPoseForShotSkeleton)
                    {
                        isTeleporting = true;

                        if (level == 1)
                        {
                            if (!isLeavingFirst)
                            {
                                isLeavingFirst = true;

                                isFlamed = false;

                                isFreezed = false;
                                isBleeding = false;
                                isBurning = false;
                                isPoisoned = false;
                                timeToPoison = 0f;
                                freezeTime = 0f;
                                timeToBleed = 0f;
                                timeToBurning = 0f;
                                isWaitingForKandar = true;
                                cine.Add(teleportAnimation, position, sprite, -facing, scale, Color.White);

                                position.X = 19100;
                                position.Y = -720;
                                facing = 1;
                                sprite.PlayAnimation(idleAnimation);
                                sprite.FrameIndex = 0;
                            }
                            else
                            {
                                if (!isShootinSkeleton && !isThundering && !isDying && !isInPoseForShotSkeleton && !isTeleporting)
                                    if (n.Next(10) > 5)
                                        isTeleporting = true;
                            }
                        }
                    }
                    else
                    {
                        if (level == 1)
                        {
                            if (!isLeavingFirst)
                            {
                                isLeavingFirst = true;                        //per farlo sparire

                                isTeleporting = true;
                                isGettinHit = false;
                                isWaitingForKandar = true;
                                isShooting = false;
                                isThundering = false;
                                isInPoseForShotSkeleton = false;
                                cine.Add(teleportAnimation, position, sprite, -facing, scale, Color.White);
                                position.X = 19100;
                                position.Y = -720;
                                sprite.PlayAnimation(idleAnimation);
                                sprite.FrameIndex = 0;
                                facing = 1;
                            }
                            else
                            {
                                if (!isShootinSkeleton && !isThundering && !isDying && !isInPoseForShotSkeleton && !isTeleporting)
                                    if (n.Next(10) > 5)
                                        isTeleporting = true;
                            }
                        }
                        // Death or form-change handling, plus a 500-point bonus, doubled with
                        // hasQuadrifoglio, on each hit that lands while health is at or below zero
                        // and the boss is active.
                        if (hitPoints <= 0 && isActive)
                        {
                            // The bonus is added before the level checks, so every form that runs
                            // out of health gives it.
                            kandar.scorePoints += 500 * (kandar.hasQuadrifoglio ? 2 : 1);

                            
                            if (level == 6)
                            {
                                if (isGrifone)
                                {
                                    if (!isTrasformingInCerbero)
                                        isTrasformingInCerbero = true;
                                }
                                else if (isCerbero)
                                {
                                    if (!isTransformingInMago)
                                        isTransformingInMago = true;
                                }
                                else
                                {
                                    isDying = true;
                                    hitDieAnim = b.bulletHitAnimation;
                                }
                            }
                            else
                            {

                                if (level == 5)
                                {
                                    if (isGrifone)
                                    {
                                        isRetiringFromGrifone = true;
                                        foreach (Weapon fb in fballShot)
                                        {
                                            fb.isActive = false;
                                            cine.Add(fb.bulletMissAnimation, fb.position, fb.sprite, fb.facing, fb.scale, fb.color);
                                        }
                                    }
                                    else
                                    {
                                        if (!isTrasformingInGrifone)
                                            isTrasformingInGrifone = true;
                                    }
                                }
                                else
                                {
                                    isDying = true;
                                    hitDieAnim = b.bulletHitAnimation;
                                }
                            }
                        }

                        // Freezing starts only from this branch, with both timers at their
                        // maximum; the Update freeze branch and Draw count them down.
                        if (b.mustFreeze && !isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;
                        }
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// True when the bullet is active and ready and its hit box overlaps the current form's
        /// collision box.
        /// </summary>
        public bool checkForHit(Weapon b)
        {
            if (b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox))
                return true;
            return false;

        }
        #endregion
        #region Update
        /// <summary>
        /// Per-frame logic. Bullets that sweep shots are checked first, then the player's death
        /// stops the levitation loop, a beaten boss stops here, and a dying boss runs Dies.
        /// Otherwise the level 6 intro, the level 1 exit, shot movement and then one branch of the
        /// chain (waiting, entrance, transformation, retiring, combat) run in that order.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {

            isWinded = false;
            // Flying forms get z-order 1.
            if (isCerbero || isGrifone)
                zorder = 1;
            #region Kind of magic Vento SPAZZA
            if (impShot.isActive)
            {
            }
            foreach (Weapon b in lb)
            {
                #region Weapon impShot
                // && binds tighter than ||, so a bullet counts when the sweep magic has been
                // executed, when name is 3 with armourKind neither 2 nor 3, or when name is 35, 33
                // or 32.
                if (kandar.isMagiaVentoSpazzaExecuted || b.name == 3 && b.armourKind != 2 && b.armourKind != 3 || b.name == 35 || b.name == 33 || b.name == 32)
                {
                    // The sweep removes the single shot regardless of position; other bullets
                    // remove it only by overlapping it while it is active. A dissolve effect is
                    // added in either case.
                    if (kandar.isMagiaVentoSpazzaExecuted || impShot.HitBox.Intersects(b.HitBox) && impShot.isActive)
                    // solo se voglio spazzare i Weapon.
                    {
                        impShot.isActive = false;
                        cine.Add(impShot.bulletHitAnimation, impShot.HitBoxPosition, impShot.sprite, this.direction, impShot.scale, Color.White);
                    }


                    // Fireballs are removed only by overlapping a qualifying bullet, one slot at a
                    // time. Levels 5 and up have the pool.
                    if (level >= 5)  //for category fireballs
                    {
                        foreach (Weapon fb in this.fballShot)
                        {
                            if (fb.isActive && fb.HitBox.Intersects(b.HitBox))
                            {
                                fb.isActive = false;
                                cine.Add(fb.bulletHitAnimation, fb.HitBoxPosition, fb.sprite, this.direction, fb.scale, Color.White);
                            }
                        }
                    }
                }
                #endregion
            }
            #endregion

            // The looped levitation sound would otherwise keep playing while the player is dead.
            if (!kandar.IsAlive)
            {
                if (this.magoLevitationSoundInstance.State == Microsoft.Xna.Framework.Audio.SoundState.Playing)
                    this.magoLevitationSoundInstance.Stop();
            }
            // After Dies completes, Update and Draw both stop early, so a beaten boss does nothing
            // until StartUp runs again.
            if (isBossBeaten)
                return;

            // While dying, none of the movement or attack logic runs; Dies alone spends the 1.6 s
            // sequence.
            if (isDying)
            {
                Dies(cine, audio, gameTime);
            }
            else
            {
                kandarPos = kandar.Position;

                // Level 6 intro: nothing moves until the player passes X 10458. Then the boss
                // rises 30 units per frame; from Y -3432 that takes 24 frames to pass -4132. The
                // next frame builds the first flight path around the player's height, sets health
                // to 200 and ends the intro.
                if (level == 6 && waitInLevSix == 0)
                {
                    if (kandar.Position.X > 10458)
                    {
                        walkAnimation = grifoneAnimation;
                        sprite.PlayAnimation(walkAnimation);
                        scale = 1.01f;

                        // The climb is per frame, not scaled by time, so its speed depends on the
                        // update rate.
                        if (position.Y > -4132)
                        {
                            position.Y -= 30;
                        }
                        else
                        {
                            // Control points 2 to 6 use fixed X values and the player's current Y,
                            // so the loop is fixed horizontally but follows the player's height.
                            points[0] = position;
                            points[1] = position;
                            points[2] = new Vector2(11035, kandar.Position.Y);
                            points[3] = new Vector2(10054, kandar.Position.Y + 200);
                            points[4] = new Vector2(9035, kandar.Position.Y - 200);
                            points[5] = new Vector2(10054, kandar.Position.Y + 200);
                            points[6] = new Vector2(9535, kandar.Position.Y);

                            walkCountCatmull = 0;
                            // 85 samples per segment gives 341 path positions.
                            splinePoints = GeneratePath(points, 85);
                            hitPoints = 200;
                            waitInLevSix = 1;
                        }
                    }
                }
                else
                {
                    #region Additional code for teletransport away kill etc
                    // On level 1, a player who goes past X 20150 makes the boss leave for good: it
                    // is marked dead and inactive without the death sequence or score.
                    if (level == 1)
                    {
                        if (kandar.Position.X > 20150) //tp away where he started
                        {
                            isDead = true;
                            isLeavingFirst = true;
                            isActive = false;
                        }
                    }
                    #endregion

                    // The single shot moves every frame regardless of the branch chosen below, so
                    // it keeps flying during teleports and transformations.
                    if (impShot.isActive)
                        impShot.Move((Single)gameTime.ElapsedGameTime.TotalSeconds, cine);

                    // Fireballs move and hit the player only when the pool is in use: level 5, or
                    // level 6 outside the Grifone form.
                    if (level == 5 || (level == 6 && !isGrifone))
                    {
                        UpdateFireballs(kandar, cine, gameTime);
                    }

                    #region Magic thunder sequence
                    wasShotActive = impShot.isActive;

                    // Waiting: kept idle and unharmed with no falling bolt. It is released when
                    // the player on level 1 is past X 18800 and above Y -500, or on level 5 past X
                    // 27485. Then the pose timers restart, a flash plays, the boss teleports and
                    // starts its entrance walk.
                    if (isWaitingForKandar)
                    {

                        isFreezed = false;
                        isThunderFalling = false;
                        sprite.PlayAnimation(idleAnimation);
                        isGettinHit = false;
                        {
                            //condizioni di level
                            if (level == 1 && kandar.Position.X > 18800 && kandar.Position.Y < -500 || level == 5 && kandar.Position.X > 27485)
                            {
                                isWaitingForKandar = false;
                                timeForPoseShotSkeleton = 0f;
                                timeToPoseShotSkeleton = 0f;
                                timeToShotSkeleton = 0f;
                                isInPoseForShotSkeleton = false;
                                cine.Add(kandar.blinkAnimation, this.thunderLightPosition, this.sprite, facing, 5f, Color.White);
                                isTeleporting = true;
                                isJustGetInAction = true;
                            }
                        }
                    }
                    else if (isJustGetInAction)
                    {
                        // Entrance: walks with the levitation sound for about 2 seconds
                        // (maxTimerThunder + 1.5), then stops the sound and clears the timer so
                        // the combat chain takes over.
                        this.timerThunder += (Single)gameTime.ElapsedGameTime.TotalSeconds;
                        if (this.timerThunder > this.maxTimerThunder + 1.5f)
                        {
                            this.timerThunder = 0f;
                            this.isJustGetInAction = false;
                            this.magoLevitationSoundInstance.Stop();
                        }

                        sprite.PlayAnimation(walkAnimation);
                        Walk(gameTime);
                        audio.PlaySound(this.magoLevitationSoundInstance);
                    }
                    else
                    {
                        #region Variables of level six
                        const int pointsPerSegment = 85;
                        #endregion

                        // Level 5 change into Grifone. The raise animation loops until cT passes
                        // 12. Then a flash plays near the player, the Grifone walk and scale are
                        // set, attack flags clear, and a spline over fixed X positions at the
                        // player's height is built with health reset to 200.
                        if(this.isTrasformingInGrifone)
                        {
                            #region Pose of switching into grifone
                            this.isGettinHit = false;
                            sprite.PlayAnimation(loopForRaiseSkeletonAnimation);
                            // Counts update calls spent on frame 4, which sets how long the change
                            // takes.
                            if (sprite.FrameIndex == 4)
                                cT++;

                            // Finishing also clears isTeleporting so the new form is not
                            // immediately sent to Teleport, which the Grifone form ignores.
                            if (cT > 12)
                            {

                                this.isGrifone = true;
                                this.thunderLightPosition.X = kandar.Position.X + 50;
                                this.thunderLightPosition.Y = kandar.Position.Y + 40;
                                cine.Add(kandar.blinkAnimation, this.thunderLightPosition, this.sprite, facing, 5f, Color.White);
                                this.walkAnimation = this.grifoneAnimation;
                                sprite.PlayAnimation(walkAnimation);
                                scale = 1.01f; //scala il grifone semplice

                                isTrasformingInGrifone = false;
                                isShooting = false;
                                isThundering = false;
                                isWalking = true;
                                isTeleporting = false;

                                // The level 5 Grifone path; when the index wraps, the combat
                                // branch rebuilds it with twice as many samples.
                                points[0] = position;
                                points[1] = position;
                                points[2] = new Vector2(28335, kandar.Position.Y);
                                points[3] = new Vector2(26154, kandar.Position.Y + 200);
                                points[4] = new Vector2(26835, kandar.Position.Y - 200);
                                points[5] = new Vector2(27454, kandar.Position.Y + 200);
                                points[6] = new Vector2(27835, kandar.Position.Y);
                                splinePoints = GeneratePath(points, pointsPerSegment);
                                hitPoints = 200;
                                walkCountCatmull = 0;
                            }
                            #endregion
                        }
                        else if (this.isRetiringFromGrifone)
                        {

                            // Retiring Grifone: flies 30 units left and 20 up each frame, ignoring
                            // hits, until X drops below 15000. Then it is marked dead and inactive
                            // and every fireball slot is cleared.
                            sprite.PlayAnimation(walkAnimation);
                            this.position.X -= 30;
                            this.position.Y -= 20;

                            if (this.position.X < 15000)
                            {
                                this.isDead = true;
                                this.isActive = false;
                                #region Destroy bullets
                                foreach (Weapon fb in this.fballShot)
                                {
                                    fb.isActive = false;
                                }
                                #endregion
                            }

                            this.isGettinHit = false;

                        }
                        else if (this.isTrasformingInCerbero)
                        {
                            #region Pose of switching into Cerbero
                            // Level 6 change from Grifone to Cerbero happens in one frame: flash
                            // near the player, Cerbero flight animation at scale 1.51, attack
                            // flags cleared, a new 341-point loop around the player's height and
                            // 200 health.
                            this.isGettinHit = false;
                            this.isCerbero = true;
                            this.isGrifone = false;
                            this.thunderLightPosition.X = kandar.Position.X + 50;
                            this.thunderLightPosition.Y = kandar.Position.Y + 40;
                            cine.Add(kandar.blinkAnimation, this.thunderLightPosition, this.sprite, facing, 5f, Color.White);
                            this.walkAnimation = this.cerberoFlyAnimation;
                            sprite.PlayAnimation(walkAnimation);
                            this.scale = 1.51f;

                            isTrasformingInCerbero = false;
                            isShooting = false;
                            isThundering = false;
                            isWalking = true;

                            points[0] = position;
                            points[1] = position;
                            points[2] = new Vector2(11035, kandar.Position.Y);
                            points[3] = new Vector2(10054, kandar.Position.Y + 200);
                            points[4] = new Vector2(9035, kandar.Position.Y - 200);
                            points[5] = new Vector2(10054, kandar.Position.Y + 200);
                            points[6] = new Vector2(9535, kandar.Position.Y);
                            splinePoints = GeneratePath(points, pointsPerSegment);
                            hitPoints = 200;
                            #endregion
                        }
                        else if (this.isTransformingInMago)
                        {
                            #region Pose of switching into mago
                            // Level 6 change from Cerbero back to Mago: the Mago walk and scale
                            // 1.4 return and health is 200. No spline is built, since Walk's
                            // default patrol branch drives this form.
                            this.isGettinHit = false;
                            this.isCerbero = false;
                            this.isGrifone = false;

                            this.thunderLightPosition.X = kandar.Position.X + 50;
                            this.thunderLightPosition.Y = kandar.Position.Y + 40;
                            cine.Add(kandar.blinkAnimation, this.thunderLightPosition, this.sprite, facing, 5f, Color.White);
                            this.walkAnimation = this.magoWalkAnimation;
                            sprite.PlayAnimation(walkAnimation);
                            this.scale = 1.4f;

                            isTransformingInMago = false;
                            isShooting = false;
                            isThundering = false;
                            isWalking = true;
                            hitPoints = 200;
                            #endregion
                        }
                        else
                        {
                            // Combat. A falling bolt is advanced first, then freezing, facing,
                            // bullet hits, and then either teleport or the attack logic.
                            spriteThunder.PlayAnimation(fulmineAnimation);
                            if (isThunderFalling)
                                UpdateThunder(gameTime, cine, kandar.blinkAnimation, audio);

                            #region isFreezed

                            // While frozen, only the shake and the timers run. freezeTime and
                            // blinkFreezeTimer count down and never drop below zero, and the
                            // freeze ends when freezeTime reaches 0. The levitation sound stops.
                            if (isFreezed)
                            {
                                
                                // The shake starts only in the last third of the freeze, warning
                                // that it is about to end.
                                if (freezeTime < MaxFreezeTime / 3f)
                                {
                                    // Starting from vFrz -4 and sFrz -1: the first frame moves +4,
                                    // the second does nothing, the third moves -4, the fourth does
                                    // nothing, so over four frames the body returns to its place.
                                    if (sFrz <= 0)
                                    {
                                        vFrz *= -1;
                                        position.X += vFrz;
                                    }

                                    sFrz *= -1;
                                }



                                // Counted down by the frame's seconds and never below zero.
                                if (freezeTime > 0)
                                    freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);

                                blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                                if (freezeTime <= 0)
                                    isFreezed = false;

                                if (this.magoLevitationSoundInstance.State == Microsoft.Xna.Framework.Audio.SoundState.Playing)
                                    this.magoLevitationSoundInstance.Stop();
                            }

                            #endregion
                            // Faces the player by comparing X with the player's LeftHead; a frozen
                            // boss keeps its facing.
                            if (!isFreezed)
                            {
                                facing = -1;
                                if (this.position.X > kandar.LeftHead.X) //guarda sempre kandar
                                    facing = 1;
                            }

                            // Cleared every frame before bullet collision sets it again, so the
                            // hit tint in Draw lasts only on frames when a hit actually lands.
                            isGettinHit = false;

                            // Bullet hits are applied here, only in the combat branch; hits during
                            // waiting or transformations are handled by the early return inside
                            // the method.
                            UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                            #region Not Freezed
                            if (!this.isFreezed)
                            {
                                // While teleporting, Teleport plays the fade and moves the boss;
                                // no attack, contact or pose logic runs until it finishes.
                                if (isTeleporting)
                                {
                                    Teleport(cine, audio, kandar.blinkAnimation);
                                }
                                else
                                {

                                    #region FireBall
                                    // The single shot dissolves on touching the player's body or
                                    // head and marks the player as hit.
                                    if (impShot.isActive && (impShot.HitBox.Intersects(kandar.HitBox) || impShot.HitBox.Intersects(kandar.HeadHitBox)))
                                    {
                                        impShot.isActive = false;
                                        cine.Add(this.shotSferaDissolveAnimation, impShot.HitBoxPosition, impShot.sprite, this.direction, 1f, Color.White);
                                        kandar.isGettingHit = true;
                                    }
                                    #endregion

                                    #region Grifone
                                    // Grifone and Cerbero deal contact damage with their whole
                                    // collision box.
                                    if (this.isGrifone || this.isCerbero)
                                        if (this.CollisionBox.Intersects(kandar.HitBox))
                                            if(!kandar.isGettingHit)
                                                kandar.isGettingHit = true;

                                    #endregion
                                    #region Thunder
                                    // The falling bolt and the landing flash hurt only while their
                                    // own flags are set; each is tested with its own box.
                                    if (this.isThunderFalling && this.CollisionBoxThunder.Intersects(kandar.HitBox))
                                    {
                                        kandar.isGettingHit = true;
                                    }

                                    if (this.isThunderLighting && this.CollisionBoxThunderLight.Intersects(kandar.HitBox))
                                    {
                                        kandar.isGettingHit = true;
                                    }
                                    #endregion

                                    if (!isInPoseForShotSkeleton)
                                    {
                                        #region Teleport and magic thunder

                                        // The player counts as close within 200 units
                                        // horizontally, or 50 on level 5. Only after the first
                                        // retreat (isLeavingFirst) and with no bolt active does
                                        // closeness trigger a reaction.
                                        Int32 xDistance = 200; if (level == 5) xDistance = 50;

                                        // A close player sets off thunder on level 1, or a
                                        // teleport on level 5, in the Mago form, unless
                                        // weaponToLaunch is 3.
                                        if (Math.Abs(kandar.Position.X - position.X) < xDistance && isLeavingFirst && !isThundering && !isThunderFalling)
                                        {


                                            // Restarting the marker frame and clearing isShooting
                                            // makes ShootThunder take over the cast from the next
                                            // lines.
                                            if (level == 1)
                                            {
                                                spriteThunderShadow.FrameIndex = 0;
                                                isShooting = false;
                                                isThundering = true;
                                            }
                                            else if (level == 5 && !isGrifone && kandar.weaponToLaunch != 3)
                                            {
                                                isTeleporting = true;
                                            }

                                        }
                                        #endregion

                                        if (!isThundering)
                                        {
                                            #region Grifone and Cerbero path

                                            // When the Grifone index is at 0, meaning a new lap,
                                            // the path is rebuilt from the current position and
                                            // the player's height. Level 5 uses 170 samples per
                                            // segment (681 positions), level 6 uses 85 (341), so
                                            // the level 5 Grifone flies its loop at half the speed
                                            // per frame.
                                            if (this.isGrifone && this.walkCountCatmull ==0 )
                                            {
                                                if (level == 5)
                                                {
                                                    points[0] = position;
                                                    points[1] = position;
                                                    points[2] = new Vector2(28335, kandar.Position.Y);
                                                    points[3] = new Vector2(26154, kandar.Position.Y + 200);
                                                    points[4] = new Vector2(26835, kandar.Position.Y - 200);
                                                    points[5] = new Vector2(27454, kandar.Position.Y + 200);
                                                    points[6] = new Vector2(27835, kandar.Position.Y - 0);
                                                    // Walk puts the dive animation on indices 91 to 139,
                                                    // so with more samples the dive covers a shorter
                                                    // stretch of the loop.
                                                    splinePoints = GeneratePath(points, pointsPerSegment*2);

                                                }
                                                else
                                                {
                                                    points[0] = position;
                                                    points[1] = position;
                                                    points[2] = new Vector2(11035, kandar.Position.Y);
                                                    points[3] = new Vector2(10054, kandar.Position.Y + 200);
                                                    points[4] = new Vector2(9335, kandar.Position.Y - 200);
                                                    points[5] = new Vector2(10054, kandar.Position.Y + 200);
                                                    points[6] = new Vector2(9535, kandar.Position.Y);
                                                    splinePoints = GeneratePath(points, pointsPerSegment);
                                                }

                                            }



                                            // Cerbero behaviour: cruises on a loop, charges every
                                            // maxTimeCerberoToAttack seconds, switches to
                                            // close-combat animation near the player, and fires a
                                            // volley every maxTimeCerberoToShot seconds, choosing
                                            // among fly, run, dive, close and fire animations.
                                            if (isCerbero)
                                            {
                                                // While cruising, the 150-sample loop (601
                                                // positions) is rebuilt every frame from the current
                                                // position, and Walk then takes the sample at
                                                // walkCountCatmull from this fresh path.
                                                if (!isCerberoAttack)
                                                {
                                                    if (walkAnimation != cerberoFireAnimation)
                                                        walkAnimation = cerberoFlyAnimation;

                                                    points[0] = position;
                                                    points[1] = position;
                                                    points[2] = new Vector2(11035, kandar.Position.Y);
                                                    points[3] = new Vector2(10054, kandar.Position.Y + 200);
                                                    points[4] = new Vector2(9335, kandar.Position.Y - 200);
                                                    points[5] = new Vector2(10054, kandar.Position.Y + 200);
                                                    points[6] = new Vector2(9535, kandar.Position.Y);
                                                    splinePoints = GeneratePath(points, 150);
                                                }

                                                // Both timers run all the time in this form,
                                                // including during a charge.
                                                timeCerberoToAttack += (Single)gameTime.ElapsedGameTime.TotalSeconds;
                                                timeCerberoToShot += (Single)gameTime.ElapsedGameTime.TotalSeconds;

                                                // Starts a charge: the path restarts from index 0,
                                                // and Walk clears isCerberoAttack when it reaches
                                                // the last sample. The run animation is the default;
                                                // it is fly when the player is more than 100 units
                                                // above, dive when more than 100 below.
                                                if (timeCerberoToAttack >= maxTimeCerberoToAttack)
                                                {
                                                    isCerberoAttack = true;
                                                    timeCerberoToAttack = 0f;

                                                    walkCountCatmull = 0;

                                                    // A volley animation in progress is never replaced
                                                    // by the charge animation.
                                                    if (walkAnimation != cerberoFireAnimation) walkAnimation = cerberoRunAnimation;
                                                    if (kandar.Position.Y < position.Y - 100)
                                                        walkAnimation = cerberoFlyAnimation;
                                                    if (kandar.Position.Y > position.Y + 100)
                                                        walkAnimation = cerberoDiveAnimation;

                                                    points[0] = position;
                                                    points[1] = position;
                                                    // Points halfway and two thirds of the way toward a
                                                    // spot 100 units ahead of the player, with the first
                                                    // mirrored vertically. Example: boss (10000, -500),
                                                    // player (10400, -300) facing 1: points[2] = (10250,
                                                    // -600), points[4] ≈ (10333, -367), ending on the
                                                    // player.
                                                    points[2] = new Vector2(position.X + (kandar.Position.X + (100 * kandar.direction) - position.X) / 2, position.Y - (kandar.Position.Y - position.Y) / 2);
                                                    points[3] = kandar.Position;
                                                    points[4] = new Vector2(position.X + (kandar.Position.X + (100 * kandar.direction) - position.X) / 1.5f, position.Y + (kandar.Position.Y - position.Y) / 1.5f);
                                                    points[5] = kandar.Position;
                                                    points[6] = kandar.Position;
                                                    splinePoints = GeneratePath(points, pointsPerSegment);
                                                }
                                                // Within 150 horizontally and 100 vertically the
                                                // close-combat animation is used unless a volley is
                                                // playing.
                                                if (Math.Abs(position.X - kandar.Position.X) < 150 && Math.Abs(position.Y - kandar.Position.Y) < 100)
                                                    if (walkAnimation != cerberoFireAnimation)
                                                        walkAnimation = cerberoCloseAnimation;
                                                    

                                                // Fires at the player's hit box corner, 60 units
                                                // lower, but only if more than 50 units away
                                                // horizontally; the fire animation plays either way.
                                                if (timeCerberoToShot >= maxTimeCerberoToShot)
                                                {
                                                    timeCerberoToShot = 0f;
                                                    walkAnimation = cerberoFireAnimation;
                                                    if (Math.Abs(position.X - kandar.Position.X) > 50)
                                                        Shoot(gameTime, new Vector2(kandar.HitBox.X, kandar.HitBox.Y + 60), cine, audio);
                                                }

                                                // The fire animation gives way to flight from frame
                                                // 3. Otherwise, when moving against its facing,
                                                // Cerbero uses the flight animation.
                                                if (walkAnimation == cerberoFireAnimation)
                                                {
                                                    if (sprite.FrameIndex >= 3)
                                                        walkAnimation = cerberoFlyAnimation;
                                                }
                                                else
                                                {
                                                    if (direction != facing)
                                                        walkAnimation = cerberoFlyAnimation;
                                                }

                                            }

                                            // Walk runs for every form when no thunder cast is in
                                            // progress; it picks the spline or patrol movement
                                            // from the current form.
                                            Walk(gameTime);

                                            #endregion
                                        }
                                        #region Level 1 wall collision
                                        // Before the first retreat on level 1, touching a wall
                                        // reverses direction, faces the new way, steps 40 units
                                        // clear and swaps the vertical half so the bounce also
                                        // changes height.
                                        if (level == 1)
                                        {
                                            if (!isLeavingFirst)
                                            {
                                                foreach (GroundTile gw in groundsWalls)
                                                {
                                                    if (gw.hitWallBox.Intersects(CollisionBox))
                                                    {
                                                        direction *= -1;
                                                        facing = direction;
                                                        position.X += 40 * direction;

                                                        // Jumps the vertical counter to the other half of
                                                        // its cycle: over 50 becomes 0 (sinking), otherwise
                                                        // 51.
                                                        if (maxMovesY > 50) maxMovesY = 0; else maxMovesY = 51;

                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        #endregion

                                        // Shooting starts only when both of the player's head
                                        // points are within 1000 units of impBox.X, or 400 on
                                        // level 1 before the first retreat.
                                        Int32 xDistanceBeforeArena = 1000;
                                        if (level == 1 && !isLeavingFirst) xDistanceBeforeArena = 400;
                                        if(kandar.LeftHead.X > impBox.X - xDistanceBeforeArena && kandar.RightHead.X < impBox.X + xDistanceBeforeArena)
                                        {
                                            // Only the Mago form shoots this way, and only with no
                                            // bolt, no cast and no single shot active.
                                            if (!isCerbero && !isGrifone && !isThunderFalling && !isThundering && !isShooting && !impShot.isActive)
                                            {
                                                // Other levels start a cast at once. Levels 5 and 6
                                                // need three free fireball slots and must stay ready
                                                // for longer than maxTimeToShot3Way.
                                                if (level != 5 && level != 6)
                                                    isShooting = true;
                                                else
                                                {
                                                    #region Triple shot timing
                                                    // The delay timer runs only while slots are free and
                                                    // keeps its value between frames until a cast
                                                    // starts.
                                                    if (hasShotsFree() && !isGrifone)
                                                        {
                                                            timeToShot3Way += (Single)gameTime.ElapsedGameTime.TotalSeconds;
                                                            if (timeToShot3Way > maxTimeToShot3Way)
                                                            {
                                                                timeToShot3Way = 0;
                                                                isShooting = true;
                                                            }
                                                        }
                                                    #endregion
                                                }
                                            }
                                        }

                                        #region Shoot both

                                        // Moves the thunder cast forward by one step.
                                        if (isThundering)
                                            ShootThunder(cine, audio, kandar);

                                        // Set every frame so any change to speed elsewhere lasts
                                        // for only one frame.
                                        speed = 150;
                                        if (isShooting)
                                        {

                                            isThundering = false;
                                            sprite.PlayAnimation(shotSferaAnimation);

                                            // Aim point: the center of the player's hit box, 30
                                            // units up.
                                            dest.X = kandar.HitBox.Center.X;
                                            dest.Y = kandar.HitBox.Center.Y - 30;

                                            // On levels 5 and up the volley waits until the cast
                                            // has spent maxTimeOnShot3Way on frames 2 to 4. The
                                            // timer is not reset when a cast ends, and Shoot
                                            // returns the animation to frame 0, so the volley may
                                            // come during a later cast. Lower levels fire the
                                            // single shot on frame 2.
                                            if (level >= 5)
                                            {
                                                if (sprite.FrameIndex >= 2 && sprite.FrameIndex <= 4)
                                                {
                                                    timeOnShot3Way += (Single)gameTime.ElapsedGameTime.TotalSeconds;
                                                    if (timeOnShot3Way > maxTimeOnShot3Way)
                                                    {
                                                        timeOnShot3Way = 0;
                                                        Shoot(gameTime, dest, cine, audio);
                                                    }
                                                }
                                            }
                                            else
                                            {


                                                // Shoot fires only if the single shot is not already
                                                // in flight.
                                                if (sprite.FrameIndex == 2)
                                                {
                                                    Shoot(gameTime, dest, cine, audio);
                                                }
                                                else
                                                {
                                                }
                                            }

                                            // Reaching frame 5 ends the cast and restarts the
                                            // triplet delay.
                                            if (sprite.FrameIndex == 5)
                                            {
                                                isShooting = false;
                                                timeToShot3Way = 0f;
                                            }
                                        }
                                        #endregion



                                        // The walk animation returns only when no cast or bolt is
                                        // using the sprite.
                                        if (!isShooting && !isThundering && !isThunderFalling)
                                            sprite.PlayAnimation(walkAnimation);

                                        // Random teleport: t is drawn from 0 to q - 1 and must
                                        // exceed 8. With q 10 that is 1 chance in 10 per frame;
                                        // with q 9 on level 5, t never exceeds 8, so level 5 never
                                        // teleports at random. It also needs isLeavingFirst and no
                                        // attack in progress.
                                        n.Next(); int q = 10; if (level == 5) q = 9;
                                        int t = n.Next(0, q);
                                        if (t > 8 && !isThunderFalling && !isThundering && !isShooting)
                                        { if (isLeavingFirst) isTeleporting = true; }
                                    }
                                    else
                                    {
                                        RaiseSkeleton(gameTime, cine, kandar);
                                    }

                                    // Counts time outside the pose; Teleport on level 1 starts a
                                    // new pose once this reaches 4 s.
                                    if (!isInPoseForShotSkeleton)
                                        timeToPoseShotSkeleton += (Single)gameTime.ElapsedGameTime.TotalSeconds;

                                    #region levle 1 must move part
                                    // Before the first retreat on level 1, Y is held at 100 or
                                    // more, so the boss cannot rise above that line.
                                    if (level == 1)
                                        if (position.Y <= 100 && !isLeavingFirst)
                                            position.Y = 100;

                                    #endregion
                                }
                            }
                            #endregion
                        }
                    }
                    #endregion
                }
            }

            
        }
        #endregion

        #region Metodi invoked from update: movment, talking , attack, enemy's hit detection etc
        /// <summary>
        /// True when at least three of the nine fireball slots are inactive; Shoot still needs one
        /// whole triplet to be free before it fires.
        /// </summary>
        private bool hasShotsFree()
        {
            int j = 0;
            foreach(Weapon wep in fballShot)
            {
                if (!wep.isActive)
                    j++;
            }
            if (j >= 3)
                return true;
            return false;
        }

        /// <summary>
        /// Runs each frame while isTeleporting, except in the Grifone form or while waiting. It
        /// plays the pre-teleport fade and sound; from frame 5 it ends the teleport, leaves the
        /// teleport effect at the old spot and picks a new one with SetPosition.
        /// </summary>
        public void Teleport(Cinemation cine, AudioManager audio, Animation blinkAnim)
        {
            if (isGrifone || this.isWaitingForKandar)
                return;

            sprite.PlayAnimation(preTeleportAnimation);

            

            audio.PlaySound(this.magoTeleportSoundInstance);
            // Frame 5 is where the fade ends; everything before it only shows the fade.
            if (sprite.FrameIndex >= 5)
            {
                isTeleporting = false;
                cine.Add(teleportAnimation, position, sprite, -facing, scale, Color.White);


                // On level 1, after moving, a boss that has spent at least 4 s outside the pose
                // enters it: flash, move to Y -800 and start the levitation loop through
                // setForRaiseSkeleton.
                if (level == 1)
                {
                    SetPosition();
                    if (timeToPoseShotSkeleton >= maxTimeToPoseShotSkeleton && !isInPoseForShotSkeleton)
                    {
                        cine.Add(blinkAnim, this.thunderLightPosition, this.sprite, facing, 5f, Color.White);
                        isInPoseForShotSkeleton = true;
                        setForRaiseSkeleton(audio);

                    }

                }
                else
                    SetPosition();
            }
        }
        #endregion

        #region Spitter (don't actually use this)
        /// <summary>
        /// True when the shot is between 50 units below the player's position and the player's full
        /// height, and within 50 units horizontally.
        /// </summary>
        public bool spitterHits(Player player, Weapon shot)
        {
            if (shot.Position.Y > player.Position.Y + 50 && shot.Position.Y < player.Position.Y + player.Height && Math.Abs(player.Position.X - shot.Position.X) <= 50)
                return true;
            return false;
        }
        #endregion

        #region Walk(GameTime gameTime) - For ALL Enemies
        /// <summary>
        /// Moves the boss one step. Grifone and Cerbero follow splinePoints one sample per call.
        /// Mago patrols left and right with a slow vertical bob, pulled toward the player when it
        /// strays too far.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {

            if (isGrifone)
            {

                // The index wraps when a rebuilt path is shorter than the old one, and an empty
                // path leaves the position unchanged.
                if(!(walkCountCatmull < splinePoints.Length))
                    walkCountCatmull = 0;

                if (splinePoints.Length == 0)
                    return;

                this.position = splinePoints[walkCountCatmull];

                if (walkCountCatmull < splinePoints.Length - 1)
                    walkCountCatmull++;
                else
                    walkCountCatmull = 0;

                this.walkAnimation = grifoneAnimation;
                // Path indices 91 to 139 use the dive animation; the rest use the normal Grifone
                // flight.
                if (walkCountCatmull > 90 && walkCountCatmull < 140)
                    this.walkAnimation = grifoneDiveAnimation;

            }
            else if (isCerbero)
            {
                // Same index wrap and empty check for Cerbero.
                if (!(walkCountCatmull < splinePoints.Length))
                    walkCountCatmull = 0;

                if (splinePoints.Length == 0)
                    return;

                this.position = splinePoints[walkCountCatmull];

                if (walkCountCatmull < splinePoints.Length - 1)
                    walkCountCatmull++;
                else
                {
                    // Reaching the last sample ends a Cerbero charge, so Update goes back to
                    // rebuilding the cruising loop.
                    isCerberoAttack = false;
                    walkCountCatmull = 0;
                }
            }
            else
            {

                // Horizontal patrol: the direction flips after 100 counted moves. At 60 updates
                // per second and speed 150, each leg covers about 100 × 2.5 = 250 units.
                if (maxMovesX > 100)
                {
                    direction *= -1;

                    maxMovesX = 0;
                }
                if (maxMovesY > 200)
                {
                    maxMovesY = 0;
                }

                maxMovesX++;
                maxMovesY++;

                // Units per second times frame seconds gives this frame's step.
                velocity.X = speed * (Single)gameTime.ElapsedGameTime.TotalSeconds;

                // Outside level 1, more than 500 units from the player horizontally makes the boss
                // head toward the player.
                if (level != 1) if (Math.Abs(kandarPos.X - position.X) > 500)
                    {
                        if (kandarPos.X > position.X) direction = 1; else direction = -1;
                    }

                position.X += velocity.X * direction;

                //Jumping
                Single jumpVelocity = 0.5f;
                // Vertical step per call: 0.5 normally, 4.5 on level 5, so the level 5 bob is nine
                // times taller.
                if (level == 5) jumpVelocity = 4.5f;

                // Calls where maxMovesY is up to 100 move down and calls above 100 move up, so the
                // body ends each cycle close to where it began.
                if (maxMovesY > 100)
                {
                    position.Y -= jumpVelocity;
                }
                else
                {
                    position.Y += jumpVelocity;
                }
                // More than 450 units from the player vertically adds one extra step toward the
                // player; this either cancels the bob or doubles it.
                if (Math.Abs(kandarPos.Y - position.Y) > 450)
                {
                    if (kandarPos.Y > position.Y)
                    {
                        position.Y += jumpVelocity;
                    }
                    else
                    {
                        position.Y -= jumpVelocity;
                    }
                }
            }
        }
        #endregion

        #region Attack() - For ALL Enemies
        public override void Attack()
        {

        }
        #endregion

        #region void RotateAboutOrigin e RoatateVector2 per mirino sfera nera!


        /// <summary>
        /// Rotates point around origin by rotation radians using a Z-axis rotation matrix.
        /// </summary>
        private Vector2 RotateAboutOrigin(Vector2 point, Vector2 origin, float rotation)
        {
            return Vector2.Transform(point - origin, Matrix.CreateRotationZ(rotation)) + origin;
        }
        /// <summary>
        /// Standard 2D rotation by radians; ShootFireBall uses ±0.3 (about 17 degrees) to spread
        /// the side fireballs of a triplet.
        /// </summary>
        public static Vector2 RotateVector2(Vector2 point, float radians)
        {
            float cosRadians = (float)Math.Cos(radians);
            float sinRadians = (float)Math.Sin(radians);
            return new Vector2(point.X * cosRadians - point.Y * sinRadians, point.X * sinRadians + point.Y * cosRadians);
        }
        #endregion

        #region ShootFireBall
        /// <summary>
        /// Fires the triplet in slots f to h, which Shoot always passes as three consecutive
        /// indices. Each slot gets the same animations, a 5-second lifetime, speed 18 and hit-box
        /// margins, and starts at slimePos. The aim vector of g is then rotated by -0.3 radians and
        /// that of h by +0.3. All three are launched, moved once and the sound plays.
        /// </summary>
        public void ShootFireBall(int f, int g, int h, Vector2 kandarPos, GameTime gameTime, Cinemation cine, AudioManager audio)
        {
            // The loop covers f to h inclusive, so the setup also covers g when the indices are
            // consecutive.
            for (int i = f; i < h + 1; i++)
            {
                dest = kandarPos;
                fballShot[i].mustDrawMissWhenEndsPath = true;
                fballShot[i].mustDrawMissWhenEndsTTL = true;
                fballShot[i].timeToLive = 5;
                fballShot[i].bulletAnimation = sferaAnimation;
                fballShot[i].bulletHitAnimation = shotSferaDissolveAnimation;
                fballShot[i].bulletMissAnimation = shotSferaDissolveAnimation;
                fballShot[i].origin.X = fballShot[i].bulletHitAnimation.FrameWidth / 2;
                fballShot[i].origin.Y = fballShot[i].bulletHitAnimation.FrameHeight / 2;

                fballShot[i].StartUp(this.slimePos);
                fballShot[i].speed = 18;
                fballShot[i].scale = 1.01F; // per la hit-box
                fballShot[i].isRotatingFollowingAim = true; // per farla roteare
                fballShot[i].isRotatingPerSe = false;

                fballShot[i].marginLeft = -10;
                fballShot[i].marginRight = 20;
                fballShot[i].marginTop = -10;
                fballShot[i].marginBottom = 25;

                fballShot[i].rotationDegree = 0;
            }

            #region RUota la nuova pallina secondo nuovo impata movimento
            

            // Aim is the target minus the slot's hit box corner. The X sign goes into directionX
            // and its size is kept positive, while Y keeps its sign; both are scaled by 4.
            // Example: target (1000, 500), hit box at (800, 600): offset (200, -100), directionX
            // 1, directionY -1, vector (800, -400).
            dest = kandarPos;
            dest.X -= fballShot[f].HitBox.X;
            dest.Y -= fballShot[f].HitBox.Y;

            if (dest.X < 0){
                fballShot[f].directionX = -1;   }
            else
                 fballShot[f].directionX = 1;

            
            if (dest.Y < 0) {
                fballShot[f].directionY = -1;
                
            }else
                fballShot[f].directionY =  1;
            // X is made positive before the side shots are rotated, so their spread is applied to
            // the vector with X made positive.
            dest.X = Math.Abs(dest.X) * 4;
            dest.Y *= 4;
            fballShot[f].loadTraiettoria(dest, fballShot[f].directionX, 0);

            #region Second mate
            dest = kandarPos;
            dest.X -= fballShot[g].HitBox.X;
            dest.Y -= fballShot[g].HitBox.Y;

            if (dest.X < 0)
            {
                fballShot[g].directionX = -1;
            }
            else
                fballShot[g].directionX = 1;


            if (dest.Y < 0)
            {
                fballShot[g].directionY = -1;

            }
            else
                fballShot[g].directionY = 1;
            dest.X = Math.Abs(dest.X) * 4;
            dest.Y *= 4;
            // Rotating by -0.3 radians sends this fireball to one side of the middle shot's line,
            // and +0.3 below sends the other to the opposite side.
            fballShot[g].loadTraiettoria(RotateVector2(dest, -0.3f), fballShot[g].directionX, 0);
            #endregion

            #region Third mate
            dest = kandarPos;
            dest.X -= fballShot[h].HitBox.X;
            dest.Y -= fballShot[h].HitBox.Y;

            if (dest.X < 0)
            {
                fballShot[h].directionX = -1;
            }
            else
                fballShot[h].directionX = 1;


            if (dest.Y < 0)
            {
                fballShot[h].directionY = -1;

            }
            else
                fballShot[h].directionY = 1;
            dest.X = Math.Abs(dest.X) * 4;
            dest.Y *= 4;
            fballShot[h].loadTraiettoria(RotateVector2(dest, 0.3f), fballShot[h].directionX, 0);
            #endregion

            #endregion

            #region Start all together
            // All three are activated and moved in the same frame so they leave together.
            for (int i = f; i < h + 1; i++)
            {
                fballShot[i].isActive = true;
                fballShot[i].sprite.PlayAnimation(sferaAnimation);
                fballShot[i].Shoot(this.slimePos, facing, 0);

                fballShot[i].Move((Single)gameTime.ElapsedGameTime.TotalSeconds, cine);
            }
            audio.PlaySound(magoFireBallSoundInstance);
            #endregion
        }
        #endregion

        #region Shoot (GameTime gameTime, Vector2 dest) - kandarPos
        /// <summary>
        /// Levels 5 and 6 outside the Grifone form fire a fireball triplet into the first fully
        /// free group of three slots. If none is free, nothing is fired. Elsewhere a single shot is
        /// fired when none is in flight. Each successful shot sends the body animation back to
        /// frame 0.
        /// </summary>
        public void Shoot(GameTime gameTime, Vector2 dest, Cinemation cine, AudioManager audio)
        {
            #region Livello 5 o livello 6 fuori dal grifone (spara 3 colpi insieme tripletta)
            if (level == 5 || (level == 6 && !isGrifone))
            {
                #region level 5
                // Groups are tried in order 0-2, 3-5, 6-8, so at most three volleys can be in the
                // air.
                if (!fballShot[0].isActive && !fballShot[1].isActive && !fballShot[2].isActive)
                {
                    sprite.FrameIndex = 0;
                    ShootFireBall(0, 1, 2, dest, gameTime, cine, audio);
                }
                else if (!fballShot[3].isActive && !fballShot[4].isActive && !fballShot[5].isActive)
                {
                    sprite.FrameIndex = 0;
                    ShootFireBall(3, 4, 5, dest, gameTime, cine, audio);
                }
                else if (!fballShot[6].isActive && !fballShot[7].isActive && !fballShot[8].isActive)
                {
                    sprite.FrameIndex = 0;
                    ShootFireBall(6, 7, 8, dest, gameTime, cine, audio);
                }
                else
                {
                }
                #endregion
            }
            #endregion
            #region Altri casi: un colpo alla volta
            else
            {
                // Single shot: speed 13, aim taken from impBox rather than the shot's own hit box,
                // and scaled by 1.5 instead of the triplet's 4.
                if (!impShot.isActive)
                {
                    sprite.FrameIndex = 0;

                    impShot.marginLeft = -30;
                    impShot.marginRight = 60;
                    impShot.marginTop = -20;
                    impShot.marginBottom = 40;

                    impShot.bulletAnimation = sferaAnimation;
                    impShot.bulletHitAnimation = shotSferaDissolveAnimation;
                    impShot.bulletMissAnimation = shotSferaDissolveAnimation;
                    impShot.origin.X = impShot.bulletHitAnimation.FrameWidth / 2;
                    impShot.origin.Y = impShot.bulletHitAnimation.FrameHeight / 2;

                    impShot.mustDrawMissWhenEndsPath = true;
                    impShot.mustDrawMissWhenEndsTTL = true;

                    impShot.StartUp(this.slimePos);
                    impShot.speed = 13;
                    impShot.isRotatingFollowingAim = true;
                    // Example: impBox (500, 300), target (200, 350): offset (-300, 50), directionX
                    // -1, directionY 1, vector (450, 75) after scaling.
                    dest.X -= impBox.X;
                    dest.Y -= impBox.Y;


                    if (dest.X < 0)
                    {
                        impShot.directionX = -1;
                    }
                    else
                        impShot.directionX = 1;


                    if (dest.Y < 0)
                    {
                        impShot.directionY = -1;

                    }
                    else
                        impShot.directionY = 1;
                    // As with the fireballs, X becomes positive and the sign is carried by
                    // directionX.
                    dest.X = Math.Abs(dest.X) * 1.5f;
                    dest.Y *= 1.5f;
                
                    impShot.loadTraiettoria(dest, impShot.directionX, 0);

                    impShot.isActive = true;
                    impShot.sprite.PlayAnimation(sferaAnimation);

                    if (impShot.directionX < 0)
                    {
                        impShot.marginLeft = -30;
                        impShot.marginRight = 60;
                        impShot.marginTop = -20;
                        impShot.marginBottom = 40;
                    }

                    // Launched in the aim's horizontal direction and moved once so it does not
                    // draw on its spawn point for a frame.
                    impShot.Shoot(this.slimePos, impShot.directionX, 0);
                    impShot.Move((Single)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    audio.PlaySound(magoFireBallSoundInstance);
                } 
            }
            #endregion
        }
        #endregion

        #region UpdateFireballs(Player kandar)
        /// <summary>
        /// Moves every active fireball, then any that overlaps the player's body or head is removed
        /// with its hit effect and marks the player as hit.
        /// </summary>
        private void UpdateFireballs(Player kandar, Cinemation cine, GameTime gameTime)
        {
            foreach (Weapon fb in fballShot)
            {
                if (fb.isActive)
                    fb.Move((Single)gameTime.ElapsedGameTime.TotalSeconds, cine);
            }

            // Runs after all moves, so collision uses this frame's positions.
            for (int i = 0; i < fballShot.Length; i++)
            {
                
                if (fballShot[i].isActive && (fballShot[i].HitBox.Intersects(kandar.HitBox) || fballShot[i].HitBox.Intersects(kandar.HeadHitBox)))
                {
                    fballShot[i].isActive = false;
                    kandar.isGettingHit = true;
                    cine.Add(this.fballShot[i].bulletHitAnimation, this.fballShot[i].HitBoxPosition, this.fballShot[i].sprite, this.direction, 1f, Color.White);
                }
            }
        }
        #endregion

        /// <summary>
        /// Death sequence, run each frame while isDying. It stops the levitation loop and the bolt.
        /// For 1.6 s it adds the stored hit animation at a random spot near the body every 0.5 s.
        /// Then it plays the final effect and switches off the boss, its shots and both skulls.
        /// </summary>
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            if (this.magoLevitationSoundInstance.State == Microsoft.Xna.Framework.Audio.SoundState.Playing)
                this.magoLevitationSoundInstance.Stop();

            isThunderFalling = false;
            isGettinHit = false;
            timeToDie += (Single)gt.ElapsedGameTime.TotalSeconds;

            // While the timer is under 1.6 s, hits land at random offsets of -100 to -1
            // horizontally and -70 to 39 vertically from position, with a sound each time.
            if (timeToDie < maxTimeToDie)
            {
                timeToPutHitDieAnim += (Single)gt.ElapsedGameTime.TotalSeconds;
                if(timeToPutHitDieAnim >= maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0;
                    // n.Next's upper bound is exclusive, so position.X - 120 + [20, 120) gives an
                    // offset of -100 up to -1.
                    posHitDie.X = position.X - 120 + n.Next(20, 120);
                    posHitDie.Y = position.Y - 80 + n.Next(10, 120);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1, Color.White);
                    audio.PlaySound(this.magoHitDiesSoundInstance);
                }
            }
            else
            {
                timeToDie = 0;

                // Level 1 ends with the teleport effect, as if the boss vanished; other levels use
                // the death animation tinted with deathColor.
                if (level == 1)
                    cine.Add(teleportAnimation, position, sprite, facing * -1, scale, Color.White);
                else
                    cine.Add(deathAnimation, position, sprite, facing * -1, scale, deathColor);

                isActive = false;
                isDead = true;
                isBossBeaten = true;
                impShot.isActive = false;
                // The fireball pool exists only on levels 5 and 6, hence the null check before
                // clearing it.
                if (fballShot != null)
                    foreach (Weapon wep in fballShot)
                        wep.isActive = false;

                this.isThunderFalling = false;
                foreach (Skull skl in greenSkull)
                    skl.isActive = false;
            }
        }

        /// <summary>
        /// Tells the renderer whether DrawAdditiveWeapon has anything to draw: true while a thunder
        /// cast, falling bolt or landing flash is active.
        /// </summary>
        public override Boolean hasAdditiveWeapons() 
        {
            if (isThundering || isThunderFalling || isThunderLighting)
                return true;
            return false;
        }

        /// <summary>
        /// Draws the thunder effects. The floor marker shows during a cast; while posing it
        /// flickers at the bolt's X about 1 frame in 6. The four segments are drawn while falling,
        /// and the flash while isThunderLighting.
        /// </summary>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, Boolean isGameAnimatingSprites)   
        {
            
            if (isThundering)
                spriteThunderShadow.Draw(gameTime, sb, thunderShadowPosition, 0f, scale, flip, Color.White, isGameAnimatingSprites);

            // During the pose the marker is moved to the bolt's X each frame.
            if (!isThundering && isInPoseForShotSkeleton)
            {
                thunderShadowPosition.X = (thunderPosition[0].X);
                thunderShadowPosition.Y = -440;
                if (n.Next(6) == 0)
                    spriteThunderShadow.Draw(gameTime, sb, thunderShadowPosition, 0f, scale, flip, Color.White, isGameAnimatingSprites);
            }

            if (isThunderFalling)
            {
                // n.Next(3) gives 0, 1 or 2, that is None, FlipHorizontally or FlipVertically, so
                // the bolt flips randomly each frame. The flip set here also carries over to the
                // flash below.
                flip = (SpriteEffects)n.Next(3);
                for (int i = 0; i < thunderPosition.Length; i++)
                    spriteThunder.Draw(gameTime, sb, thunderPosition[i], 0f, scale, flip, Color.White, isGameAnimatingSprites);
            }

            if (isThunderLighting)
                spriteThunderLight.Draw(gameTime, sb, thunderLightPosition, 0f, scale, flip, Color.White, isGameAnimatingSprites);
        }

        #region Draw
        /// <summary>
        /// Draws the body and its shots. A beaten boss draws nothing. Frozen, dying and
        /// pre-teleport states change how the sprite is animated and whether it shows this frame.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, Boolean isGameAnimatingSprites)
        {
            if (isBossBeaten)
                return;
            // The sprite is flipped when facing is positive and left as is when negative; facing 0
            // keeps the last flip.
            if (facing > 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing < 0)
                flip = SpriteEffects.None;

            Color shotDrawColor = Color.White;
            if (isGettinHit || isFreezed)
                shotDrawColor = deathColor;

            // While frozen the animation is paused. The body is drawn every frame while more than
            // 1.5 s of freeze remains. After that it is drawn only when blinkFreezeTimer has run
            // out, which also refills it, making it blink.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;

                // The blink starts in the last 1.5 s of the freeze.
                if (freezeTime > 1.5f)
                    sprite.Draw(gameTime, sb, position, 0f, scale, flip, shotDrawColor, isGameAnimatingSprites);
                else
                {
                    if (blinkFreezeTimer <= 0)
                    {
                        sprite.Draw(gameTime, sb, position, 0f, scale, flip, shotDrawColor, isGameAnimatingSprites);
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                    }
                }
            }
            else
            {
                // Checked before the pause flags change, to decide the flicker below.
                Boolean isHerePreTeleport = (sprite.Animation == preTeleportAnimation);

                sprite.Animation.mustAnimate = true;
                // While dying or during the entrance walk the animation is paused and tinted, and
                // about 1 frame in 4 (n.Next(4) == 1) nothing is drawn, so the boss flickers.
                if (isDying || isJustGetInAction)
                {
                    sprite.Animation.mustAnimate = false;
                    shotDrawColor = deathColor;

                    if (n.Next(4) == 1)
                        return;
                }

                // Burning adds 18 to the green part of burnColor on every draw and uses it as the
                // tint, so the colour shifts over time.
                if (isBurning)
                {
                    burnColor.G += 18;
                    deathColor = burnColor;
                    shotDrawColor = deathColor;
                }

                // During the pre-teleport fade the body is drawn about 1 frame in 4; on the other
                // frames the animation still advances without drawing, so Teleport's frame 5 check
                // still arrives on time.
                if (isHerePreTeleport)
                {
                    if(n.Next(4) == 1)
                        sprite.Draw(gameTime, sb, position, 0f, scale, flip, shotDrawColor, isGameAnimatingSprites);
                    else
                        sprite.JustAnimateWithoutDrawing(sprite.Animation, gameTime, isGameAnimatingSprites);
                }
                else
                    sprite.Draw(gameTime, sb, position, 0f, scale, flip, shotDrawColor, isGameAnimatingSprites);

                // The single shot draws after the body, using the same animation each time.
                if (impShot.isActive)
                {
                    impShot.sprite.PlayAnimation(sferaAnimation);
                    impShot.Draw(sb, gameTime, isGameAnimatingSprites);
                }

                // Fireballs draw only where the pool is in use, matching Update's UpdateFireballs
                // condition.
                if (level == 5 || (level == 6 && !isGrifone))
                {
                    foreach (Weapon fb in fballShot)
                    {
                        if (fb.isActive)
                            fb.Draw(sb, gameTime, isGameAnimatingSprites);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Random generator shared by all instances, seeded from the clock. It drives spawn points,
        /// random teleports, death bursts, bolt flips and the flicker effects.
        /// </summary>
        private static Random n = new Random((Int32)DateTime.Now.Ticks);
    }
}
