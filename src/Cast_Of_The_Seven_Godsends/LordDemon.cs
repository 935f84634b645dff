/*
 * Runs a boss enemy that stays idle until the player (kandar) walks past a fixed X coordinate,
 * then alternates between walking on a ground line and flying a closed Catmull-Rom loop, firing
 * one of three projectile kinds on a timer. Projectiles come from three fixed pools built in
 * LoadContent; each pool has an idle list and an in-flight list, and weapons only move between the
 * two. LoadContent must run before StartUp, because StartUp and DisableWeapons walk the lists that
 * LoadContent creates. Each Update resolves the player's hits first, then moves this boss's
 * weapons, then runs either the dying sequence or the movement and attack state machine. Draw
 * renders the boss and its weapons and passes the camera matrices to the fire-trail particle
 * system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Reflection;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Boss built on Enemy; its behaviour lives in the flags isWalking, isFlying, isJumpingToFly,
    /// isBackToGround and the three isShooting flags, which Update reads and changes every frame.
    /// </summary>
    class LordDemon:Enemy
    {
        /// <summary>
        /// Shared by all instances and used for the random choices below: action picks, shot type,
        /// move duration, hit-die effect placement and the flicker while dying.
        /// </summary>
        private static System.Random n = new System.Random();
        private static System.Random rnd = new System.Random();
        private Animation dropAnimation;
        private Animation dropHighAnimation;
        private Animation slashAnimation;
        private Animation jumpAnimation;
        private Animation flyAnimation;
        private Animation walkAnimation;
        private Animation waitAnimation;
        private Animation deathAnimation;
        /// <summary>
        /// Played on every Update of the dying sequence that places a hit-die effect.
        /// </summary>
        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;

        private Animation slashBulletAnimation;
        private Animation sphereBulletAnimation;
        private Animation sphereBulletHitAnimation;

        private SoundEffect fireballSound;
        /// <summary>
        /// Four instances of the same sound, used in turn through soundCounter, so a new slash
        /// sound can start while the last one is still playing.
        /// </summary>
        private SoundEffectInstance[] fireBallSoundInstance = new SoundEffectInstance[4];

        private Animation fireBulletAnimation;
        private Animation normalMissAnimation;
        
        /// <summary>
        /// Seven Catmull-Rom control points; splinePoints holds the flight path sampled from them,
        /// which Fly steps through.
        /// </summary>
        private Vector2[] points;
        private Vector2[] splinePoints;

        private Vector2 posFire;

        public AnimationPlayer sprite;
        public AnimationPlayer spriteShadow;
        public AnimationPlayer spriteTesta;
        /// <summary>
        /// Index of the next entry in fireBallSoundInstance; it goes back to 0 after the last
        /// entry.
        /// </summary>
        private int soundCounter = 0;

        /// <summary>
        /// Seconds counted toward maxTimeBeforeChangeMove; it only grows on frames with no attack
        /// in progress and no shot fired.
        /// </summary>
        private float timeBeforeChangeMove = 0f;
        private float timeBeforeShot = 0f;
        private SpriteEffects flip;
        /// <summary>
        /// Counts Walk calls; once it passes 150 the walking direction flips. StartUp sets it to
        /// -50, so the first leg takes about 200 steps and later legs about 150.
        /// </summary>
        private int maxMoves = 0;
        /// <summary>
        /// Current index into splinePoints while flying.
        /// </summary>
        private int walkCountCatmull = 0;
        private Vector3 posParticle=new Vector3();
        private float vFrz = 0;
        private float sFrz = 0;
        /// <summary>
        /// Draw scale for every state except frozen, which uses 1.5.
        /// </summary>
        private float scale = 1.2f;

        /// <summary>
        /// Set by GetActionToDo; StartUp sets it to -1 so that no choice is in place yet.
        /// </summary>
        private int action = 0;
        public bool isFlying = false;
        public bool isWalking = false;

        /// <summary>
        /// When one of the three shooting flags is set, an attack animation is playing: Walk and
        /// Fly leave the animation alone, and no new shot or move change is timed until the shot is
        /// fired.
        /// </summary>
        private bool isJumpingToFly = false;
        private bool isBackToGround = false;
        private bool isShootingSlash = false;
        private bool isShootingGroundFire = false;
        private bool isShootingFromAbove = false;
        
        private float maxTimeBeforeChangeMove = 10f;
        private float maxTimeBeforeShot = 1.5f;

        /// <summary>
        /// Sphere paths read from embedded text files in LoadContent; each volley gives one path to
        /// three spheres and the other path to the other three.
        /// </summary>
        private List<Vector2> traiettoriaSfera1 = new List<Vector2>(37);
        private List<Vector2> traiettoriaSfera2 = new List<Vector2>(37);
        
        /// <summary>
        /// Weapon pools: the off lists hold idle weapons and the lists without prefix hold weapons
        /// in flight. LoadContent creates 12 spheres, 30 slashes and 12 fire bullets, and they are
        /// reused from then on.
        /// </summary>
        public List<Weapon> offSphereBullet;
        public List<Weapon> sphereBullet;
        private List<Weapon> offSlashBullet;
        private List<Weapon> slashBullet;
        public List<Weapon> offFireBullet;
        public List<Weapon> fireBullet;
        private Vector2 startBullet;
        /// <summary>
        /// Vertical offset from position to the feet, equal to Height.
        /// </summary>
        private int dim=245;

        /// <summary>
        /// Reused by DrawShadow on each call to hold the shadow position.
        /// </summary>
        private Vector2 posShadow=Vector2.Zero;
        /// <summary>
        /// Vector from the boss to the player, computed and scaled in ShootFire.
        /// </summary>
        private Vector2 dest=Vector2.Zero;
        /// <summary>
        /// Action of the previous GetActionToDo call, so that a new random pick can be moved off
        /// it.
        /// </summary>
        private int prevAction = 0;

        private Vector2 posHitDie=new Vector2();
        private Animation hitDieAnim;
        /// <summary>
        /// The dying sequence lasts this many seconds before the death animation plays and the boss
        /// is marked dead.
        /// </summary>
        private float maxTimeToDie = 3f;
        private float timeToDie = 0f;

        private float maxTimeToPutHitDieAnim = .5f;
        private float timeToPutHitDieAnim = 0f;

        /// <summary>
        /// One particle system, registered as a game component, that leaves a trail behind every
        /// fire bullet in flight.
        /// </summary>
        private MassoArmourParticleSystem[] fireParticles = new MassoArmourParticleSystem[1];

        public int Height { get { return 245; } }
        public Vector2 Position { get { return this.position; } set { this.position = value; } }
        /// <summary>
        /// Ground line: when not airborne the boss falls toward this Y and is clamped to it.
        /// </summary>
        private float groundY = -7140;

        /// <summary>
        /// Set to false on the Update that plays a footstep and back to true on the next walking
        /// Update, so a walk frame held for two Updates sounds only once.
        /// </summary>
        private bool canPlayAudioStep = true;

        /// <summary>
        /// Scratch start positions for the three shot kinds, overwritten on each shot.
        /// </summary>
        private Vector2 posStartSfera = Vector2.Zero;
        private Vector2 posStartFire = Vector2.Zero;
        private Vector2 posStartSlash = Vector2.Zero;
        private Color rockColor = Color.Orange;

        /// <summary>
        /// Point 70 px right of position and dim below it; the same for both directions.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                if (this.direction == 1) return new Vector2(this.position.X + 70f, this.position.Y + dim);
                else return new Vector2(this.position.X + 70f, this.position.Y + dim);
            }
        }

        /// <summary>
        /// Point 126 px right of position (70 + 56) and dim below it, for both directions.
        /// </summary>
        public Vector2 RightFoot
        {
            get
            {
                if (this.direction == 1) return new Vector2(this.position.X + 70f + 56f, this.position.Y + dim);
                else return new Vector2(this.position.X + 70f + 56f, this.position.Y + dim);
            }
        }

        /// <summary>
        /// Leg region that blocks player shots in UpdateBulletCollision. Facing -1 gives X - 60,
        /// facing 1 gives X - 40, each 100 wide; the bottom edge stays at Y + 200 (Y + 195 facing
        /// 1) in both branches, and the grounded box only reaches 30 px higher.
        /// </summary>
        public Rectangle CollisionBoxLegs
        {
            get
            {
                // The airborne set of boxes is also used during the ground-fire attack, whose drop
                // animation puts the body where it is in flight.
                if (this.isFlying || this.isShootingGroundFire)
                {
                    if (facing == -1) return new Rectangle((int)this.position.X + (70 + 70) - 200, (int)this.position.Y + 200 - 200, 1 * 100, 1 * 200);
                    else return new Rectangle((int)this.position.X + (80 + 80) - 200, (int)this.position.Y + 195 - 200, 1 * 100, 1 * 200);
                }
                else
                {
                    if (facing == -1) return new Rectangle((int)this.position.X + (70 + 70) - 200, (int)this.position.Y + 200 - 230, 1 * 100, 1 * 230);
                    else return new Rectangle((int)this.position.X + (80 + 80) - 200, (int)this.position.Y + 195 - 230, 1 * 100, 1 * 230);
                }
            }
        }

        /// <summary>
        /// Blocking box of 90 by 45. Facing -1: X - 65 and Y - 94 airborne or Y - 124 grounded.
        /// Facing 1: X - 30 and Y - 100 or Y - 130.
        /// </summary>
        public Rectangle CollisionBoxWall
        {
            get
            {
                if (this.isFlying || this.isShootingGroundFire)
                {
                    if (facing == -1) return new Rectangle((int)this.position.X + (70 + 65) - 200, (int)this.position.Y + 106 - 200, 1 * 90, 1 * 45);
                    else return new Rectangle((int)this.position.X + (85 + 85) - 200, (int)this.position.Y + 100 - 200, 1 * 90, 1 * 45);
                }
                else
                {
                    if (facing == -1) return new Rectangle((int)this.position.X + (70 + 65) - 200, (int)this.position.Y + 106 - 230, 1 * 90, 1 * 45);
                    else return new Rectangle((int)this.position.X + (85 + 85) - 200, (int)this.position.Y + 100 - 230, 1 * 90, 1 * 45);
                }
            }
        }

        /// <summary>
        /// Second hurt box of 70 by 50, checked together with CollisionBox for player weapons.
        /// Facing -1: X - 50 and Y - 50 or Y - 80. Facing 1: X - 20 and Y - 60 or Y - 90.
        /// </summary>
        public Rectangle CollisionBoxToHit
        {
            get
            {
                if (this.isFlying || this.isShootingGroundFire)
                {
                    if (facing == -1) return new Rectangle((int)this.position.X + (70 + 80) - 200, (int)this.position.Y + 150 - 200, 1 * 70, 1 * 50);
                    else return new Rectangle((int)this.position.X + (90 + 90) - 200, (int)this.position.Y + 140 - 200, 1 * 70, 1 * 50);
                }
                else
                {
                    if (facing == -1) return new Rectangle((int)this.position.X + (70 + 80) - 200, (int)this.position.Y + 150 - 230, 1 * 70, 1 * 50);
                    else return new Rectangle((int)this.position.X + (90 + 90) - 200, (int)this.position.Y + 140 - 230, 1 * 70, 1 * 50);
                }
            }
        }

        /// <summary>
        /// Main hurt box of 50 by 60, the only box familiar attacks test against. Facing -1 puts it
        /// at X - 50; facing 1 puts it at X. Top is Y - 154 or Y - 160 when airborne and 30 px
        /// higher when grounded.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                if (this.isFlying || this.isShootingGroundFire)
                {
                    if (facing == -1)
                        return new Rectangle((int)this.position.X + 70 + (70 + 10) - 200, (int)this.position.Y + 46 - 200, 50, 1 * 60);
                    else
                        return new Rectangle((int)this.position.X, (int)this.position.Y + 40 - 200, 50, 1 * 60);
                }
                else
                {
                    if (facing == -1) return new Rectangle((int)this.position.X + 70 + (70 + 10) - 200, (int)this.position.Y + 46 - 230, 1 * 50, 1 * 60);
                    else return new Rectangle((int)this.position.X, (int)this.position.Y + 40 - 230, 50, 1 * 60);
                }
            }
        }

        /// <summary>
        /// Top-left corner of the sprite position.
        /// </summary>
        public Vector2 LeftHead
        {
            get
            {
                return new Vector2(this.position.X, this.position.Y);
            }
        }

        /// <summary>
        /// Top-right point, found from the width of the current frame, so sprite must already have
        /// an animation; StartUp gives it the wait animation.
        /// </summary>
        public Vector2 RightHead
        {
            get
            {
                return new Vector2(this.position.X + sprite.Animation.RealFrameWidth, this.position.Y);
                
            }
        }

        /// <summary>
        /// Only the main AnimationPlayer is created here; content, weapon pools and the starting
        /// state come from LoadContent and StartUp.
        /// </summary>
        public LordDemon()
        {
            sprite = new AnimationPlayer();
            isInCycle = false;

        }

        /// <summary>
        /// Loads textures and sounds, reads both sphere paths, registers the particle system with
        /// the game and fills the three weapon pools. It must run before StartUp.
        /// </summary>
        public void LoadContent(ContentManager cm, Game game)
        {
            LoadAnimations(cm);

            // The drop, slash and jump animations pass false as the last argument; Update waits
            // for bAnimationDone on the drop and slash animations before it fires.
            this.dropHighAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/LordDaemon/LordDaemonDropFromAbove"),  .12f, false);

            this.dropAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/LordDaemon/LordDaemonBigDrop"), .1f, false);
            
            this.slashAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/LordDaemon/LordDaemonSlash"), .08f, false);
            this.jumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonJumpFly"), .15f, false);
            this.flyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonFluttua"), .12f, true);
            this.walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonWalk"), .12f, true);
            this.waitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonWaits"), .18f, true);
            this.deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonDeath"), .15f, false);

            this.sphereBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonSphere"), .08f, true);
            this.sphereBulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonDropExpl"), .08f, true);

            this.slashBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonFire"), .08f, true);

            this.fireBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonUpFire"), .08f, true);

            hitDiesSound = cm.Load<SoundEffect>(@"Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();

            // The shared enemy bullet sound from WeaponAudioManager; only the instances created
            // from it here are owned by this boss.
            fireballSound = WeaponAudioManager.CommonEnemyBulletSound2;
            for (int a = 0; a < fireBallSoundInstance.Length; a++)
            {
                fireBallSoundInstance[a] = fireballSound.CreateInstance();
            }

            // Both paths are read from assembly resources; the ContentManager argument is passed
            // along but the file is not loaded through it.
            traiettoriaSfera1=loadWeaponTraiettoria("trDaemonDropSfera.txt",cm);
            traiettoriaSfera2=loadWeaponTraiettoria("trDaemonDropSfera2.txt",cm);

            // Initialize is called and the system is added to game.Components so the game updates
            // and draws it; Unloadcontent removes it again.
            for (int a = 0; a < this.fireParticles.Length; a++)
            {
                this.fireParticles[a] = new MassoArmourParticleSystem(game, cm);
                this.fireParticles[a].Initialize();
                game.Components.Add(this.fireParticles[a]);
            }
            this.offSphereBullet = new List<Weapon>();
            this.sphereBullet = new List<Weapon>();
            // ShootSphere needs six idle spheres per volley, so 12 allow two volleys in flight at
            // once.
            for (int a = 0; a < 12; ++a)
            {
                this.offSphereBullet.Add(new Weapon(Vector2.Zero, this.sphereBulletAnimation,this.sphereBulletHitAnimation,this.sphereBulletHitAnimation));
                this.offSphereBullet[this.offSphereBullet.Count - 1].isActive = false;
                // Every pooled weapon starts its animation now, so its sprite has an animation
                // before it is first shot.
                this.offSphereBullet[this.offSphereBullet.Count - 1].sprite.PlayAnimation(sphereBulletAnimation);
            }

            this.offSlashBullet = new List<Weapon>();
            this.slashBullet = new List<Weapon>();
            // ShootSlash takes three slashes per volley; the fallen fire bullets also start
            // volleys, so 30 allow up to ten volleys at once.
            for (int a = 0; a < 30; ++a)
            {
                this.offSlashBullet.Add(new Weapon(Vector2.Zero, this.slashBulletAnimation,this.slashBulletAnimation, this.slashBulletAnimation));
                this.offSlashBullet[this.offSlashBullet.Count - 1].isActive = false;
                this.offSlashBullet[this.offSlashBullet.Count - 1].sprite.PlayAnimation(slashBulletAnimation);
            }

            this.offFireBullet = new List<Weapon>();
            this.fireBullet = new List<Weapon>();
            // ShootFire takes one bullet per shot, so at most 12 can be in flight.
            for (int a = 0; a < 12; ++a)
            {
                this.offFireBullet.Add(new Weapon(Vector2.Zero, this.fireBulletAnimation, this.fireBulletAnimation, this.fireBulletAnimation));
                this.offFireBullet[this.offFireBullet.Count - 1].isActive = false;
                this.offFireBullet[this.offFireBullet.Count - 1].sprite.PlayAnimation(fireBulletAnimation);
            }
        }

        public List<Vector2> loadWeaponTraiettoria(string fileTraiet,ContentManager cm)
        {
            List<Vector2> resultList = new List<Vector2>();
            // If no resource has that name GetManifestResourceStream returns null and the
            // StreamReader constructor throws.
            TextReader textReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Cast_Of_The_Seven_Godsends.traiettorie." + fileTraiet));
           
            string line;
            while ((line = textReader.ReadLine()) != null)
            {
                // A blank line or a line without a comma gives fewer than two fields, and the
                // indexing below throws.
                string[] splitData = line.Split(',');
                               
                // float.Parse uses the current culture, so the decimal separator in the file has
                // to match it.
                float x = float.Parse(splitData[0]);
                float y = float.Parse(splitData[1]);
                resultList.Add(new Vector2(x,y));
            }
            textReader.Close();
            textReader.Dispose();
            return resultList;
        }

        /// <summary>
        /// Takes the particle systems out of game.Components so the game stops updating and drawing
        /// them.
        /// </summary>
        public override void Unloadcontent(Game game)
        {
            for (int a = 0; a < this.fireParticles.Length; a++)
            {
                game.Components.Remove(this.fireParticles[a]);
            }
        }

        public override void ShutSounds()
        {

        }

        /// <summary>
        /// Puts the boss back into its waiting state with full health and empty weapon lists; it
        /// can be called again for a retry once LoadContent has run.
        /// </summary>
        public void StartUp(Difficulty diff)
        {
            // Base Enemy start-up; the fields set after it replace whatever it sets.
            StartUp();
            // Update does nothing but check the player's X until this flag clears.
            this.isWaitingForKandar = true;
            this.isFlying = false;
            this.isWalking = false;
            this.isShootingSlash = false;
            this.isShootingGroundFire = false;
            this.isShootingFromAbove = false;
            this.isJumpingToFly = false;
            this.isBackToGround = false;
            // Sends every weapon still in flight back to its idle pool, so a restart shows no
            // leftover shots.
            this.DisableWeapons();
            // With a 10 s limit, the first switch from walking to flying comes after about 3 more
            // seconds of non-shooting time.
            this.timeBeforeChangeMove = 7f;
            this.maxTimeBeforeChangeMove = 10f;
            this.maxTimeBeforeShot = 1.5f;
            this.timeToDie = 0f;
            this.timeToPutHitDieAnim = 0f;
            this.isDying = false;
            this.isFlying = false;
            this.scale = 1.2f;
            this.isBlackHoled = false;
            this.isGettinHit = false;
            this.isFreezed = false;
            this.isFlamed = false;
            this.isWinded = false;
            this.isPoisoned = false;
            this.isBleeding = false;
            this.isBurning = false;
            this.isBoss = false;
            this.isMidBoss = false;
            this.isBossBeaten = false;
            this.isDead = false;
            this.facing = -1;
            this.direction = -1;
            // Normal health; Easy halves it to 250 below.
            this.hitPoints = 500;
            this.isHitting = false;
            this.isFreezed = false;
            this.isGettinHit = false;
            this.vFrz = -4f;
            this.sFrz = -1f;
            this.action = -1;
            this.speed = 10.0f;
            this.zorder = 1;
            if (diff == Difficulty.Easy) this.hitPoints = 250;
            this.isActive = true;
            this.isFalling = false;
            // Makes the first walking leg about 50 steps longer than later ones.
            this.maxMoves = -50;
            for (int a = this.sphereBullet.Count-1;a>=0;a--)
            {
                this.sphereBullet[a].isActive = false;
                this.offSphereBullet.Add(this.sphereBullet[a]);
                this.sphereBullet.RemoveAt(a);
            }
            // Starting position, to the right of the 27550 X threshold that wakes the boss.
            this.position.X = 28180;
            this.position.Y = -7147;
            this.facing = -1;
            this.sprite.PlayAnimation(waitAnimation); 
            // Created before SetCatmullPoints, which writes into it.
            this.points = new Vector2[7];
            this.SetCatmullPoints();
        }

        /// <summary>
        /// Builds a closed flight loop that starts and ends at the current position. Points 0 and 1
        /// and points 5 and 6 are both the position, so the curve starts at point 1 and ends at
        /// point 5, passing through the three fixed waypoints between them.
        /// </summary>
        public void SetCatmullPoints()
        {
            // The path starts again at its first sample, which is the current position, so the
            // boss does not jump when flight begins.
            walkCountCatmull = 0;
            points[0] = this.position;
            points[1] = this.position;
            points[2] = new Vector2(27124, -7500);
            points[3] = new Vector2(26800, -7100);
            points[4] = new Vector2(27800, -7300);
            points[5] = this.position;
            points[6] = this.position;
            // Seven points give four segments of 120 samples plus one end sample, 481 in total,
            // one per Fly call.
            splinePoints = GeneratePath(points, 120);
        }

        /// <summary>
        /// Samples a Catmull-Rom spline through points[1] to points[Length-2]: every window of four
        /// points gives one segment from its second to its third point.
        /// </summary>
        private Vector2[] GeneratePath(Vector2[] points, int numPoints)
        {
            List<Vector2> returnList = new List<Vector2>();
            // Fewer than four points give no segment, and only the end point is returned.
            for (int i = 0; i < points.Length - 3; i++)
            {
                for (int j = 0; j < numPoints; j++)
                {
                    // t = j / numPoints runs from 0 up to just under 1, so each segment starts at
                    // its own point and leaves its end point to the next segment; for 120 samples
                    // the last t is 119/120.
                    returnList.Add(PointOnCurve(points[i], points[i + 1], points[i + 2], points[i + 3], 1f / numPoints * j));   
                }
            }
                // Adds the final end point that the loop's t < 1 never reaches, closing the path
                // exactly on points[Length-2].
                returnList.Add(points[points.Length-2]);  
                return returnList.ToArray();
        }
        /// <summary>
        /// Uniform Catmull-Rom interpolation between p1 and p2, with p0 and p3 shaping the
        /// tangents. t = 0 gives p1 and t = 1 gives p2. Example on X: p0..p3 = 0, 1, 2, 3 and t =
        /// 0.5 give 0.5 * (2 + 2 * 0.5 + 0 + 0) = 1.5.
        /// </summary>
        public static Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 result = new Vector2();
            float tSquare = t * t;
            float tCube = tSquare * t;

            result.X = 0.5f * ((2.0f * p1.X) + (-p0.X + p2.X) * t + (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * tSquare + (-p0.X + 3.0f * p1.X - 3.0f * p2.X + p3.X) * tCube);
            result.Y = 0.5f * ((2.0f * p1.Y) + (-p0.Y + p2.Y) * t + (2.0f * p0.Y - 5.0f * p1.Y + 4 * p2.Y - p3.Y) * tSquare + (-p0.Y + 3.0f * p1.Y - 3.0f * p2.Y + p3.Y) * tCube);

            return result;
        }

        /// <summary>
        /// Moves to the next sample of splinePoints, one per call, so flight speed depends on frame
        /// rate rather than elapsed time.
        /// </summary>
        public void Fly()
        {
            // The fly animation is set only when no attack animation is playing, so an aerial
            // attack is not cut short.
            if (!this.isShootingSlash && !this.isShootingFromAbove && !this.isShootingGroundFire)
                this.sprite.PlayAnimation(this.flyAnimation);
            // At the end the index goes back to 0; the first and last samples are both the
            // position where the loop was built, so the wrap shows no jump.
            if (walkCountCatmull < splinePoints.Length - 1)
            {
                walkCountCatmull++;
                this.position = splinePoints[walkCountCatmull];
            }
            else
            {
                walkCountCatmull=0;
                this.position = splinePoints[0];
            }
        }

        /// <summary>
        /// Moves horizontally at 150 px per second in the current direction and turns around at the
        /// end of each leg; it is skipped while an attack animation plays.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (!this.isShootingSlash && !this.isShootingFromAbove && !this.isShootingGroundFire)
            {
                this.isWalking = true;
                // Leg end: the direction flips and the frame is advanced once, so the walk
                // animation changes visibly on the turn.
                if (maxMoves > 150)
                {
                    direction *= -1;
                    maxMoves = 0;
                    sprite.FrameIndex += 1;
                }
                maxMoves++;
                // Scaled by frame time: at 60 fps this is 2.5 px per step, so a 150-step leg
                // covers about 375 px.
                velocity.X = 150f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                position.X += velocity.X * direction;

                
                this.sprite.PlayAnimation(walkAnimation);
            }
        }

        /// <summary>
        /// Picks an action between 0 and 2 by chance and stores it in action and prevAction.
        /// </summary>
        public void GetActionToDo(GameTime gt)
        {
            // A new pick has a 1 in 50 chance on each call.
            if (n.Next(50) == 1)
            {
                action = n.Next(3);
                // prevAction always holds the current action, so a new pick that equals it is
                // moved one up and 2 goes back to 0. Example: current 2, roll 2, result 0.
                if (action == this.prevAction)
                {
                    action++;
                    if (action > 2) action = 0;
                }
            }
            // Action 1 has a further 1 in 25 chance per call to drop back to 0.
            if (action == 1) if (n.Next(25) == 1) action = 0;
            prevAction = action;

            switch (this.action)
            {
                case 0://Idle moves
                    break;
                case 1://Walk moves
                    break;
                case 2:// Attack moves
                    break;
            }
        }

        public override void Attack()
        {
        }

        /// <summary>
        /// Dying sequence called each Update while isDying is set: hit effects and sounds for
        /// maxTimeToDie seconds, then the death animation and the end state.
        /// </summary>
        void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            // Weapons in flight are recalled on every dying frame, so no shot outlives the boss.
            DisableWeapons();
            this.isGettinHit = false;
            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;
            // The timer runs on elapsed time, so the sequence lasts about 3 s at any frame rate.
            if (this.timeToDie < this.maxTimeToDie)
            {
                foreach (Bullet b in this.sphereBullet) b.isActive = false;
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                // The counter is set back to zero whenever it is below 0.5 s, so with frame times
                // under half a second an effect and a sound are added on every Update.
                if (timeToPutHitDieAnim < maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0f;
                    // Random offsets: X from -130 to +159 and Y from -210 to +159 around position,
                    // since Next's upper bound is exclusive.
                    posHitDie.X = this.position.X - 180f + n.Next(50, 340);
                    posHitDie.Y = this.position.Y - 220f + n.Next(10, 380);
                    // Uses the animation of the hit that brought health to zero, saved in
                    // hitDieAnim by the collision methods.
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, this.sprite,
                        this.facing, 1f, Color.White, 0f);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                // Death animation at scale 1.2, tinted with deathColor, which the last bullet hit
                // set.
                cine.Add(deathAnimation, this.position,
                    this.sprite, this.facing, 1.2f, this.deathColor, 0f);
                this.isBossBeaten = true;
                // Applied after the animation has been queued at the old position, so the
                // animation itself is not moved.
                this.position.Y -= 120f;
                this.isActive = false;
                this.isDead = true;
                // Sets the "FIRST_SON" achievement through SteamAchievs once the boss is beaten.
                SteamAchievs.SetAchiev("FIRST_SON");
            }
        }

        /// <summary>
        /// Damage from a familiar's attack box. Only CollisionBox is tested, with no blocking boxes
        /// and no score, unlike UpdateBulletCollision.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation,
            AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // No damage while waiting, spawning or already dying, so a boss that is dying cannot
            // start the sequence twice.
            if (this.isWaitingForKandar || this.isSpawning || this.isDying) return;
            if (CollisionCheckBox.Intersects(this.CollisionBox))
            {
                this.isGettinHit = true;

                this.hitPoints -= damage;
                cine.Add(hitAnimation,
                    new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y),
                    fsprite, this.facing, 1f, Color.White, 0f);
                // sHit is reused: it is cleared and refilled each time before it goes to
                // txtToDraw.
                sHit.Clear();
                // The number shown is ten times the real damage, so 4 damage shows "-40".
                sHit.Append("-" + (damage * 10).ToString());
                txtToDraw.Add(sHit, 1.5f,
                    new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                if (this.hitPoints <= 0)
                {
                    // The isActive check keeps a boss that is already inactive from entering the
                    // dying sequence again.
                    if (this.isActive)
                    {
                        this.isDying = true;
                        this.hitDieAnim = hitAnimation;
                    }
                }
            }
        }

        /// <summary>
        /// Tests every player weapon against the hurt boxes, then against the blocking leg and wall
        /// boxes; ignored while waiting, spawning or dying.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, 
            Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (this.isWaitingForKandar || this.isSpawning || this.isDying) return;
            foreach (Weapon a in lb)
            {
                // isActiveAndReady keeps weapons that are idle or already spent from hitting.
                if (a.isActiveAndReady() && (a.HitBox.Intersects(this.CollisionBox) || a.HitBox.Intersects(CollisionBoxToHit)))
                {
                    // Passable weapons stay active and can go on through the boss; the others are
                    // used up on this hit.
                    if (!a.isEnemyPassable)
                        a.isActive = false;
                    this.isGettinHit = true;
                    // Health goes down by the weapon's damage on every frame that a passable
                    // weapon stays inside the box.
                    this.hitPoints -= a.damage;
                    cine.Add(a.bulletHitAnimation, a.Position, a.sprite, this.facing, 1f, Color.White, 0f);
                    if (a.isEnemyPassable)
                    {
                        if (a.hitPassableSoundInstance != null)
                            audio.PlaySound(a.hitPassableSoundInstance);
                    }
                    else 
                        a.PlayHitSound(audio);

                    // Score is ten times the damage, doubled with hasQuadrifoglio: 3 damage gives
                    // 30, or 60.
                    if (a.damage > 0)
                    {
                        kandar.scorePoints += (int)a.damage * 10 *
                                (kandar.hasQuadrifoglio ? 2 : 1);
                        sHit.Clear();
                        sHit.Append("-" + (((int)a.damage) * 10).ToString());
                        txtToDraw.Add(sHit, 1.5f,
                            new Vector2(a.Position.X + (a.directionX * 100), a.Position.Y - 20), 5f, Color.Red, true, a.facing, true);
                    }

                    // The tint for freezing and death comes from the latest hit: white, light blue
                    // for electric weapons, and cyan whenever armourWear is 3, which overrides the
                    // rest.
                    this.deathColor = Color.White;
                    if (a.mustElectric)
                        this.deathColor = Color.LightBlue;
                    if (kandar.armourWear == 3)
                        this.deathColor = Color.Cyan;

                    if (this.hitPoints <= 0)
                    {
                        if (this.isActive)
                        {
                            // Kill bonus of 9000, or 18000 with hasQuadrifoglio, given only on the
                            // hit that starts the dying sequence.
                            kandar.scorePoints += 9000 * //boss point scored
                                    (kandar.hasQuadrifoglio ? 2 : 1);
                            this.isDying = true;
                            this.hitDieAnim = a.bulletHitAnimation;
                        }
                    }
                }
                // The legs and the wall box stop shots: a weapon that is not passable ends here
                // with a miss animation and miss sound.
                if (a.HitBox.Intersects(CollisionBoxLegs) || a.HitBox.Intersects(CollisionBoxWall))
                {
                    if (!a.isEnemyPassable)
                        a.isActive = false;
                    // The miss animation is skipped only for weapons that are both magic and
                    // passable.
                    if (!a.isMagicWeapon || !a.isEnemyPassable)
                        cine.Add(a.bulletMissAnimation, a.Position, a.sprite, this.facing, a.scale, Color.White, 0f);
                    a.PlayMissSound(audio);
                }
            }
        }

        /// <summary>
        /// Per-frame update: wake check, player weapons against the boss's fire bullets, damage,
        /// weapon movement, then the dying sequence or the movement and attack state machine.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, 
            ref GroundTile[] groundsWalls, ref Player kandar,
            Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // The hit flag only lasts for the frame in which the collision methods below set it,
            // so the hit tint shows for that frame alone.
            this.isGettinHit = false;

            // While waiting nothing moves and nothing can be damaged; the player crossing X =
            // 27550, about 630 px left of the spawn point, starts the fight on foot.
            if (this.isWaitingForKandar)
            {
                if (kandar.Position.X > 27550f)
                {
                    this.isWaitingForKandar = false;
                    this.isWalking = true;
                    this.isFlying = false;
                }
            }
            else
            {
                // Player weapons with the listed name codes (code 5 only outside the four excluded
                // armours) destroy fire bullets they touch; when the boss is winded every fire
                // bullet is destroyed, whatever it overlaps.
                foreach (Weapon a in lb)
                    if (this.isWinded || (a.name == 5 && a.armourKind != Armours.IMBEILLUT && 
                        a.armourKind != Armours.AMEUGHIUM && 
                        a.armourKind != Armours.ESTRIALIS && a.armourKind != Armours.SIHIUM_BPOINT)
                        || a.name == 35 || a.name == 33 || a.name == 32
                        || a.name == 40 || a.name==643)
                    {
                        foreach (Weapon b in fireBullet)
                        {
                            if (this.isWinded || (b.HitBox.Intersects(a.HitBox) && b.isActive))
                            {
                                b.isActive = false;
                                cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, this.direction, b.scale, Color.White, 0f);
                            }
                        }
                    }

                // Player hits are resolved before the boss's weapons move, so a kill in this frame
                // still updates the weapons once before Dies recalls them.
                this.UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                this.UpdateWeapons(gameTime, cine, ref grounds, kandar);

                // Once dying, Dies replaces all movement, attacks and facing changes.
                if (this.isDying)
                {
                    Dies(cine, audio, gameTime);
                }
                else
                {
                    // Ground physics for the walking and landing states: fall 15 px per frame
                    // toward groundY.
                    if (!this.isFlying && !this.isShootingFromAbove && !this.isJumpingToFly)
                    {
                        if (this.position.Y < this.groundY)
                        {
                            position.Y += 15f;
                        }
                        // An overshoot below the ground is clamped. When this happens while
                        // returning to the ground, the move timer is set to its limit, so the next
                        // timer step goes over it and switches to walking at once instead of after
                        // a whole new interval.
                        if (this.position.Y > this.groundY)
                        {
                            this.position.Y = this.groundY;
                            if(this.isBackToGround)
                                this.timeBeforeChangeMove = this.maxTimeBeforeChangeMove;
                        }
                    }

                    // Jump take-off: rise 10 px per frame until above Y = -7500; from groundY
                    // -7140 that takes 37 frames, since -7500 itself does not pass the test.
                    if (this.isJumpingToFly)
                    {
                        this.sprite.PlayAnimation(jumpAnimation);
                        this.position.Y -= 10;
                        if (this.Position.Y < -7500)
                        {
                            // The flight loop is rebuilt around the point where the jump ends, so
                            // flying starts and loops from there.
                            this.SetCatmullPoints();
                            this.isJumpingToFly = false;
                            this.isFlying = true;
                        }
                    }
                    else
                    {
                        // The shot timer only runs when no jump and no attack animation is in
                        // progress.
                        if (!this.isJumpingToFly && !this.isShootingSlash && !this.isShootingFromAbove && !this.isShootingGroundFire)
                        {
                            this.timeBeforeShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (this.timeBeforeShot >= this.maxTimeBeforeShot)
                            {
                                this.timeBeforeShot = 0f;
                                // In the air the next shot is set 0.75 s ahead, so aerial shots
                                // come twice as often as ground shots.
                                if (this.isFlying)
                                {
                                    this.isShootingFromAbove = true;
                                    this.timeBeforeShot = this.maxTimeBeforeShot - .75f;
                                }
                                else
                                {
                                    // On the ground the slash and the ground-fire sphere attacks
                                    // are equally likely.
                                    if (n.Next(2) == 1) this.isShootingSlash = true; else this.isShootingGroundFire = true;
                                }
                                // Returns early, so on the frame a shot starts the boss neither
                                // moves nor turns, and the move timer does not grow.
                                return;
                            }
                            else
                            {
                                this.timeBeforeChangeMove += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                if (this.timeBeforeChangeMove > this.maxTimeBeforeChangeMove)
                                {
                                    this.timeBeforeChangeMove = 0f;
                                    // The next interval is a whole number of seconds from 6 to 11,
                                    // since Next's upper bound is exclusive.
                                    this.maxTimeBeforeChangeMove = n.Next(6, 12);
                                    // Cycle: walking leads to a jump into flight, flight leads to
                                    // falling back to the ground, and landing leads to walking
                                    // again.
                                    if (this.isWalking)
                                    {
                                        this.isWalking = false;
                                        this.isJumpingToFly = true;
                                    }
                                    else if (this.isFlying)
                                    {
                                        this.isFlying = false;
                                        this.isBackToGround = true;
                                    }
                                    else if (this.isBackToGround)
                                    {
                                        // If the boss has not landed yet, nothing changes and the
                                        // timer waits a full new interval, unless the landing
                                        // clamp above sets it to the limit first.
                                        if (this.position.Y >= this.groundY)
                                        {
                                            this.position.Y = this.groundY;
                                            this.isBackToGround = false;
                                            this.isWalking = true;
                                            // The timer starts partway through, so the next walk
                                            // is short: with a limit of 9 the timer starts between
                                            // 5 and 8, leaving 1 to 4 s before the next jump.
                                            this.timeBeforeChangeMove = (float)n.Next((int)this.maxTimeBeforeChangeMove - 4, (int)this.maxTimeBeforeChangeMove);
                                        }
                                    }
                                }
                            }
                        }

                        // Movement runs after the timers; the fly and walk steps leave the attack
                        // animations in place.
                        if (this.isFlying) this.Fly();
                        else if (this.isWalking) 
                        {
                            this.Walk(gameTime); 
                            if (this.canPlayAudioStep)
                            {
                                // Footsteps play on walk frames 3 and 7, and canPlayAudioStep
                                // keeps them from repeating on back-to-back Updates.
                                if(this.sprite.Animation==this.walkAnimation && 
                                    (this.sprite.FrameIndex == 3 || 
                                    this.sprite.FrameIndex == 7))
                                {
                                    audio.PlaySound(WeaponAudioManager.CommonBossStepSoundInstance);
                                    this.canPlayAudioStep = false;
                                }
                            }
                            else this.canPlayAudioStep = true;
                        }

                        // Ground fire: the drop animation plays to its end, then one sphere volley
                        // is launched.
                        if (this.isShootingGroundFire)
                        {
                            this.sprite.PlayAnimation(this.dropAnimation);
                            // The volley needs both the late frame and bAnimationDone, so it fires
                            // only once the drop has finished; the flag is then cleared and the
                            // next shot waits for the timer again.
                            if (this.sprite.FrameIndex > 8 && this.sprite.bAnimationDone)
                            {
                                this.isShootingGroundFire = false;
                                this.ShootSphere(gameTime, cine);
                                audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSoundInstance);
                            }
                        }

                        if (this.isShootingSlash)
                        {
                            this.sprite.PlayAnimation(this.slashAnimation);
                            // Fires from the boss's current position once the slash animation has
                            // finished.
                            if (this.sprite.FrameIndex > 6 && this.sprite.bAnimationDone)
                            {
                                this.isShootingSlash = false;
                                this.ShootSlash(gameTime, cine, this.Position);
                                // Uses the sound instances in turn: after instance 3 the counter
                                // goes back to 0.
                                audio.PlaySound(fireBallSoundInstance[soundCounter]);
                                soundCounter++;
                                if (soundCounter > fireBallSoundInstance.Length - 1)
                                    soundCounter = 0;
                            }
                        }

                        if (this.isShootingFromAbove)
                        {
                            this.sprite.PlayAnimation(this.dropHighAnimation);
                            // Aimed at the player's position at the moment the drop animation
                            // ends.
                            if (this.sprite.FrameIndex > 1 && this.sprite.bAnimationDone)
                            {
                                this.isShootingFromAbove = false; 
                                this.ShootFire(gameTime, cine,kandar.Position);
                                audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSoundInstance);
                            }
                        }

                        // Turns to face the player: right when the player's hit box starts more
                        // than 120 px to the right of position, otherwise left.
                        if (this.position.X + 120 < kandar.HitBox.X)
                            this.facing = 1;
                        else this.facing = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Launches six spheres in two groups of three, one group per stored path, starting 200 px
        /// ahead of the boss in the facing direction at its Y.
        /// </summary>
        void ShootSphere(GameTime gameTime, Cinemation cine)
        {
            // A volley needs six idle spheres; with fewer, the shot is skipped.
            if (this.offSphereBullet.Count > 5)
            {
                if (this.facing == 1)
                {
                    this.posStartSfera.X = this.Position.X + 200;
                    this.posStartSfera.Y = this.Position.Y;
                }
                else
                {
                    this.posStartSfera.X = this.Position.X - 200;
                    this.posStartSfera.Y = this.Position.Y;
                }

                for (int a = 0; a < 6; a++)
                {
                    this.offSphereBullet[a].isActive = true;
                    this.offSphereBullet[a].StartUp(this.posStartSfera);
                    this.offSphereBullet[a].bulletAnimation = this.sphereBulletAnimation;
                    this.offSphereBullet[a].bulletHitAnimation = this.sphereBulletHitAnimation;
                    this.offSphereBullet[a].bulletMissAnimation = this.sphereBulletHitAnimation;
                    this.offSphereBullet[a].idleBeforeStart = 15;
                    this.offSphereBullet[a].firstHitFrame = 0;
                    this.offSphereBullet[a].mustDrawMissWhenEndsPath = true;
                    this.offSphereBullet[a].speed = 15f;
                    this.offSphereBullet[a].isBouncing = false;
                    this.offSphereBullet[a].mustGoOverGround = 0;
                    this.offSphereBullet[a].origin.X = 64f;
                    this.offSphereBullet[a].origin.Y = 64f;
                    this.offSphereBullet[a].marginLeft = -40;
                    this.offSphereBullet[a].marginRight = 80;
                    this.offSphereBullet[a].marginTop = -40;
                    this.offSphereBullet[a].marginBottom = 80;
                    this.offSphereBullet[a].mustDrawAdditive = true;
                }
                // Within each group the spheres leave 6, 3 and 0 frames late at scales 0.5, 0.75
                // and 1, so the biggest sphere leads and the smaller ones trail behind it.
                this.offSphereBullet[0].idleBeforeStart = 6;
                this.offSphereBullet[1].idleBeforeStart = 3;
                this.offSphereBullet[2].idleBeforeStart = 0;
                this.offSphereBullet[0].scale = .5f;
                this.offSphereBullet[1].scale = .75f;
                this.offSphereBullet[2].scale = 1f;

                // The path is loaded after StartUp and oriented by the facing, so the same stored
                // path serves both sides.
                for (int a = 0; a < 3; a++)
                    this.offSphereBullet[a].loadTraiettoria(ref traiettoriaSfera1,this.facing);

                for (int a = 3; a < 6; a++)
                {
                    this.offSphereBullet[a].firstHitFrame = 0;
                }

                this.offSphereBullet[3].idleBeforeStart = 6;
                this.offSphereBullet[4].idleBeforeStart = 3;
                this.offSphereBullet[5].idleBeforeStart = 0;
                this.offSphereBullet[3].scale = .5f;
                this.offSphereBullet[4].scale = .75f;
                this.offSphereBullet[5].scale = 1f;

                for (int a = 3; a < 6; a++)
                    this.offSphereBullet[a].loadTraiettoria(ref traiettoriaSfera2, this.facing);

                // Index 0 is taken six times: each removal shifts the next configured sphere into
                // slot 0, so exactly the six spheres set up above go into flight in order.
                for (int a = 0; a < 6; a++)
                {
                    sphereBullet.Add(this.offSphereBullet[0]);
                    this.offSphereBullet[0].sprite.PlayAnimation(sphereBulletAnimation);
                    this.offSphereBullet[0].Shoot(this.posStartSfera,
                        this.facing, 0);
                    // One Move right after Shoot, so the sphere has moved once before the next
                    // UpdateWeapons call.
                    this.offSphereBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    this.offSphereBullet.Remove(this.offSphereBullet[0]);
                }
            }
        }

        /// <summary>
        /// Launches three slashes on a straight 1500 px horizontal path at the fixed height Y =
        /// -6940; the boss calls it after a slash animation, and UpdateWeapons calls it when a fire
        /// bullet falls below Y = -6900.
        /// </summary>
        void ShootSlash(GameTime gameTime, Cinemation cine, Vector2 posStart)
        {
            // Needs three idle slashes; with fewer the volley is skipped.
            if (this.offSlashBullet.Count > 2)
            {
                // Start X: for a start point above Y = -6000 the slashes start at its X; lower
                // ones start 200 px ahead in the facing direction. Every boss position and fire
                // bullet position this class passes in lies above -6000.
                if (posStart.Y < -6000f)
                {
                    if (this.facing == 1)
                    {
                        this.posStartSlash.X = posStart.X;
                        this.posStartSlash.Y = -6620f - 320f;
                    }
                    else
                    {
                        this.posStartSlash.X = posStart.X;
                        this.posStartSlash.Y = -6620f - 320f;
                    }
                }
                else
                {
                    if (this.facing == 1)
                    {
                        this.posStartSlash.X = posStart.X + 200;
                        this.posStartSlash.Y = -6620f - 320f;
                    }
                    else
                    {
                        this.posStartSlash.X = posStart.X - 200;
                        this.posStartSlash.Y = -6620f - 320f;
                    }
                }

                for (int a = 0; a < 3; a++)
                {
                    this.offSlashBullet[a].isActive = true;
                    this.offSlashBullet[a].bulletAnimation = this.slashBulletAnimation;
                    this.offSlashBullet[a].bulletHitAnimation = Art.CommonBulletHitAnimation;
                    this.offSlashBullet[a].bulletMissAnimation = Art.CommonBulletMissAnimation;
                    this.offSlashBullet[a].idleBeforeStart = 0;
                    this.offSlashBullet[a].firstHitFrame = 0;
                    this.offSlashBullet[a].mustDrawMissWhenEndsPath = true;
                    this.offSlashBullet[a].speed = 14f;
                    this.offSlashBullet[a].isBouncing = false;
                    this.offSlashBullet[a].mustGoOverGround = 0;
                    this.offSlashBullet[a].marginLeft = -10;
                    this.offSlashBullet[a].marginRight = 20;
                    this.offSlashBullet[a].marginTop = -10;
                    this.offSlashBullet[a].marginBottom = 20;
                    this.offSlashBullet[a].mustDrawAdditive = true;
                    this.offSlashBullet[a].scale = 1.5f;
                    // The path is 1500 px long and flat; loadTraiettoria gets the facing so it can
                    // run left or right.
                    this.offSlashBullet[a].traiettoriaH.X = 1500f;
                    this.offSlashBullet[a].traiettoriaH.Y = 0f;
                    this.offSlashBullet[a].StartUp(this.posStartSlash);
                    this.offSlashBullet[a].loadTraiettoria(this.offSlashBullet[a].traiettoriaH, this.facing, 0);
                    this.offSlashBullet[a].origin.X = 15f;
                    this.offSlashBullet[a].origin.Y = 15f;
                }
                // The slashes leave 12, 6 and 0 frames late with animation frames 2, 1 and 0, so
                // the three do not move in step.
                this.offSlashBullet[0].idleBeforeStart = 12;
                this.offSlashBullet[0].sprite.FrameIndex = 2;
                this.offSlashBullet[1].idleBeforeStart = 6;
                this.offSlashBullet[1].sprite.FrameIndex = 1;
                this.offSlashBullet[2].idleBeforeStart = 0;
                this.offSlashBullet[2].sprite.FrameIndex = 0;


                // As in ShootSphere, slot 0 is taken three times, so each configured slash moves
                // into slashBullet in turn.
                for (int a = 0; a < 3; a++)
                {
                    this.slashBullet.Add(this.offSlashBullet[0]);
                    this.offSlashBullet[0].sprite.PlayAnimation(slashBulletAnimation);
                    this.offSlashBullet[0].Shoot(this.posStartSlash,
                        this.facing, 0);
                    this.offSlashBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    this.offSlashBullet.Remove(this.offSlashBullet[0]);
                }
            }
        }

        /// <summary>
        /// Fires one bullet from the boss toward the player's position, with a 5 s lifetime; it
        /// needs at least one idle fire bullet.
        /// </summary>
        void ShootFire(GameTime gameTime, Cinemation cine, Vector2 kandarPos)
        {
            if (this.offFireBullet.Count > 0)
            {
                if (this.facing == 1)
                {
                    this.posStartFire.X = this.Position.X;
                    this.posStartFire.Y = this.Position.Y;
                }
                else
                {
                    this.posStartFire.X = this.Position.X;
                    this.posStartFire.Y = this.Position.Y;
                }

                this.offFireBullet[0].isActive = true;
                this.offFireBullet[0].bulletAnimation = this.fireBulletAnimation;
                this.offFireBullet[0].bulletHitAnimation = Art.CommonBulletHitAnimation;
                this.offFireBullet[0].bulletMissAnimation = Art.CommonBulletMissAnimation;
                this.offFireBullet[0].idleBeforeStart = 0;
                // After 5 s the bullet ends and shows its miss animation, since
                // mustDrawMissWhenEndsTTL is set.
                this.offFireBullet[0].timeToLive = 5f;
                this.offFireBullet[0].mustDrawMissWhenEndsTTL = true;
                this.offFireBullet[0].firstHitFrame = 0;
                this.offFireBullet[0].isRotatingFollowingAim = true;
                this.offFireBullet[0].mustDrawMissWhenEndsPath = true;
                this.offFireBullet[0].speed = 15f;
                this.offFireBullet[0].isBouncing = false;
                this.offFireBullet[0].mustGoOverGround = 0;
                this.offFireBullet[0].marginLeft = -16;
                this.offFireBullet[0].marginRight = 32;
                this.offFireBullet[0].marginTop = 0;
                this.offFireBullet[0].marginBottom = 32;
                this.offFireBullet[0].mustDrawAdditive = true;
                this.offFireBullet[0].scale = 1f;

                // Offset from the boss to the player; its signs give directionX and directionY.
                this.dest.X = kandarPos.X - this.posStartFire.X;
                this.dest.Y = kandarPos.Y - this.posStartFire.Y;

                if (this.dest.X < 0) this.offFireBullet[0].directionX = -1;
                else this.offFireBullet[0].directionX = 1;
                if (this.dest.Y < 0) this.offFireBullet[0].directionY = -1;
                else this.offFireBullet[0].directionY = 1;

                // X is stored as a positive length, with the side kept in directionX, while Y
                // keeps its sign. Both are stretched by 2.5 so the path goes past the player.
                // Example: offset (-200, 250) gives directionX -1, directionY 1 and path (500,
                // 625).
                this.dest.X = Math.Abs(this.dest.X) * 2.5f;
                this.dest.Y *= 2.5f;

                this.offFireBullet[0].StartUp(this.posStartFire);
                this.offFireBullet[0].loadTraiettoria(this.dest, this.offFireBullet[0].directionX, 0);
                this.offFireBullet[0].origin.X = 64f;
                this.offFireBullet[0].origin.Y = 64f;

                // Same hand-over as the other shots: into the flight list, one immediate Move,
                // then out of the idle list.
                fireBullet.Add(this.offFireBullet[0]);
                this.offFireBullet[0].sprite.PlayAnimation(fireBulletAnimation);
                this.offFireBullet[0].Shoot(this.posStartFire,
                    this.facing, 0);
                this.offFireBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                this.offFireBullet.Remove(this.offFireBullet[0]);
            }
        }

        /// <summary>
        /// Deactivates every weapon in flight and moves all of them back to their idle pools;
        /// afterwards the three flight lists are empty.
        /// </summary>
        private void DisableWeapons()
        {
            foreach (Weapon a in sphereBullet)
            {
                a.isActive = false;
            }
            foreach (Weapon a in fireBullet)
            {
                a.isActive = false;
            }
            foreach (Weapon a in slashBullet)
            {
                a.isActive = false;
            }

            // Walks backward so that RemoveAt does not shift items that are still to be checked.
            for (int a = this.fireBullet.Count-1; a>=0; a--)
            {
                if (!fireBullet[a].isActive)
                {
                    this.offFireBullet.Add(this.fireBullet[a]);
                    this.fireBullet.RemoveAt(a);
                }
            }
            for (int a = this.sphereBullet.Count-1; a >= 0; a--)
            {
                if (!sphereBullet[a].isActive)
                {
                    this.offSphereBullet.Add(this.sphereBullet[a]);
                    this.sphereBullet.RemoveAt(a);
                }
            }
            for (int a = this.slashBullet.Count-1; a >= 0; a--)
            {
                if (!slashBullet[a].isActive)
                {
                    this.offSlashBullet.Add(this.slashBullet[a]);
                    this.slashBullet.RemoveAt(a);
                }
            }
        }

        /// <summary>
        /// Moves every weapon in flight, runs its hits on the familiar and on the player, and
        /// returns spent weapons to their pools, one kind at a time.
        /// </summary>
        private void UpdateWeapons(GameTime gameTime, Cinemation cine, ref GroundTile[] grounds, Player kandar)
        {
            
            foreach (Weapon a in sphereBullet)
            {
                // idleBeforeStart counts Updates, not seconds, so the stagger set at launch
                // depends on frame rate.
                if (a.idleBeforeStart > 0) a.idleBeforeStart--;
                else
                {
                    a.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    // A shot that touches the active familiar is destroyed and tells the familiar
                    // that it is cutting bullets.
                    if (kandar.FamiglioBlackDemon.isActive)
                        if (a.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            a.isActive = false;
                            cine.Add(a.bulletHitAnimation, a.HitBoxPosition, a.sprite, this.direction, a.scale, Color.White, 0f);
                        }
                    // Touching the player only sets the player's isGettingHit flag; no damage
                    // amount is passed here.
                    if (a.HitBox.Intersects(kandar.HitBox))
                    {
                        if (!kandar.isGettingHit)
                            kandar.isGettingHit = true;
                    }
                }
            }
            // Spent spheres go back to the idle pool after the loop, since the foreach above
            // cannot remove items from the list it walks.
            for (int a = this.sphereBullet.Count-1; a >=0;  a--)
            {
                if (!sphereBullet[a].isActive)
                {
                    this.offSphereBullet.Add(this.sphereBullet[a]);
                    this.sphereBullet.RemoveAt(a);
                }
            }

            // Fire bullets leave two particles per frame at their position, even while still
            // waiting to start.
            foreach (Weapon a in fireBullet)
            {
                this.posParticle.X = a.position.X;
                this.posParticle.Y = a.position.Y;
                fireParticles[0].AddParticle(this.posParticle, Vector3.Zero);
                fireParticles[0].AddParticle(this.posParticle, Vector3.Zero);
                
                if (a.idleBeforeStart > 0) a.idleBeforeStart--;
                else
                {
                    a.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    if (kandar.FamiglioBlackDemon.isActive)
                        if (a.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            a.isActive = false;
                            cine.Add(a.bulletHitAnimation, a.HitBoxPosition, a.sprite, this.direction, a.scale, Color.White, 0f);
                        }
                    if (a.HitBox.Intersects(kandar.HitBox))
                    {
                        if (!kandar.isGettingHit)
                            kandar.isGettingHit = true;
                    }
                }
                // -6.9f * 1000 is -6900: a fire bullet that falls past this height ends and sets
                // off a slash volley at its position.
                if (a.Position.Y > -6.9f * 1000)
                {
                    a.isActive = false;
                    // This adds to slashBullet, not to the list being walked, so the foreach goes
                    // on, and the new slashes get their first update further down in this same
                    // call.
                    this.ShootSlash(gameTime, cine, a.Position);
                }
            }
            for (int a = this.fireBullet.Count-1; a >=0;a--)
            {
                if (!fireBullet[a].isActive)
                {
                    this.offFireBullet.Add(this.fireBullet[a]);
                    this.fireBullet.RemoveAt(a);
                }
            }

            foreach (Weapon a in slashBullet)
            {
                if (a.idleBeforeStart > 0) a.idleBeforeStart--;
                else
                {
                    a.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    if (kandar.FamiglioBlackDemon.isActive)
                        if (a.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            a.isActive = false;
                            cine.Add(a.bulletHitAnimation, a.HitBoxPosition, a.sprite, this.direction, a.scale, Color.White, 0f);
                        }
                    if (a.HitBox.Intersects(kandar.HitBox))
                    {
                        if (!kandar.isGettingHit)
                            kandar.isGettingHit = true;
                    }
                }
            }
            for (int a = this.slashBullet.Count-1; a >=0; a--)
            {
                if (!slashBullet[a].isActive)
                {
                    this.offSlashBullet.Add(this.slashBullet[a]);
                    this.slashBullet.RemoveAt(a);
                }
            }
        }

        /// <summary>
        /// Makes the caller draw the weapons through DrawAdditiveWeapon as well.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return true;
        }

        /// <summary>
        /// Draws all three flight lists with the caller's animation flag; Draw also draws them,
        /// with animation turned off.
        /// </summary>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            {
                foreach (Weapon a in sphereBullet)
                {
                    a.Draw(sb, gameTime, isGameAnimatingSprites);
                }
                foreach (Weapon a in fireBullet)
                {
                    a.Draw(sb, gameTime, isGameAnimatingSprites);
                }
                foreach (Weapon a in slashBullet)
                {
                    a.Draw(sb, gameTime, isGameAnimatingSprites);
                }
            }
        }

        /// <summary>
        /// Draws a flat shadow of the current frame below the boss, only when on the ground: it is
        /// hidden while jumping, flying, landing or shooting from above.
        /// </summary>
        public void DrawShadow(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Black at about 74% opacity (188 of 255).
            Color colorShadow = new Color(0, 0, 0, 188);
            // The shadow shows the same animation and frame as the boss sprite.
            this.spriteShadow.Animation = this.sprite.Animation;
            this.spriteShadow.FrameIndex = this.sprite.FrameIndex;
            if (!this.isFlying && !this.isShootingFromAbove && !this.isBackToGround && !this.isJumpingToFly)
            {
                // Takes the frames as squares laid side by side, each as wide as the texture is
                // tall, so frame i begins at i times the height.
                Rectangle srcShadow = new Rectangle(spriteShadow.FrameIndex * this.spriteShadow.Animation.Texture.Height, 0,
                    this.spriteShadow.Animation.Texture.Height, this.spriteShadow.Animation.Texture.Height);
                // 700 px left of the boss and 250 px below it; while waiting it is 650 px left.
                this.posShadow.X = this.position.X - 350f - 350f;
                if (this.isWaitingForKandar) this.posShadow.X = this.position.X - 350f - 300f;
                this.posShadow.Y = this.position.Y + 250f;
                // Rotated by -1.55 rad, almost a quarter turn, and squashed to 0.15 by 1.9, so the
                // frame lies flat along the ground; flip is the value left by the last Draw.
                sb.Draw(this.spriteShadow.Animation.Texture, this.posShadow, srcShadow, colorShadow, -1.55f, Vector2.Zero, new Vector2(.15f, 1.9f), this.flip, 0);
            }
        }

        /// <summary>
        /// Draws the boss for its current state, then its weapons, then passes the camera matrices
        /// to the particle system.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {

            // Nothing is drawn before StartUp or LoadContent has given the sprite an animation.
            if (this.sprite.Animation == null)
                return;

            // A facing of 0 keeps the flip from the last frame.
            if (this.facing < 0) this.flip = SpriteEffects.FlipHorizontally;
            else if (this.facing > 0) this.flip = SpriteEffects.None;

            Color colorChoosed = Color.White;
            // Only the frozen branch uses this tint; the other branch sets its own colour.
            if (this.isGettinHit||this.isFreezed) colorChoosed = this.deathColor;
            // Frozen: the animation stops and the boss is drawn at 1.5 scale; weapons and particle
            // camera are not updated in this branch.
            if (this.isFreezed)
            {
                this.sprite.Animation.mustAnimate = false;
                this.sprite.Draw(gameTime, sb, position, 0, 1.5f,
                    flip, colorChoosed, isGameAnimatingSprites );
            }
            else
            {
                // rockColor alternates between orange and white on each Draw.
                if (rockColor == Color.Orange) rockColor = Color.White;
                else rockColor = Color.Orange;

                // While dying the animation stops, and about one Draw in four returns early, which
                // makes the boss flicker; those frames also skip weapons and the particle camera.
                if (this.isDying)
                {
                    this.sprite.Animation.mustAnimate = false;
                    colorChoosed = Color.White;
                    if (n.Next(4) == 1) return;
                }

                // A hit shows yellow for one frame, since Update clears the hit flag at its start.
                colorChoosed = Color.White;
                if (this.isGettinHit) 
                    colorChoosed = Color.Yellow;
                // Walking backward from where it faces plays the walk animation in reverse, so the
                // steps match the motion.
                if (this.sprite.Animation == this.walkAnimation && this.direction != this.facing)
                {
                    this.sprite.DrawInverseAnimation(gameTime, sb, this.position, 0f, this.scale,
                    this.flip, colorChoosed, isGameAnimatingSprites);
                }
                else
                {
                    // Keeps the frame index in range, since Walk can push it one past the end on a
                    // turn.
                    if (this.sprite.FrameIndex < 0) this.sprite.FrameIndex = 0;
                    if (this.sprite.FrameIndex > this.sprite.Animation.FrameCount - 1)
                        this.sprite.FrameIndex = this.sprite.Animation.FrameCount - 1;
                    this.sprite.Draw(gameTime, sb, this.position, 0f, this.scale,
                    this.flip, colorChoosed, isGameAnimatingSprites);
                }
                // Weapons are drawn here with animation off, after the boss sprite.
                foreach (Weapon a in sphereBullet)
                {
                    a.Draw(sb, gameTime, false);
                }
                foreach (Weapon a in fireBullet)
                {
                    a.Draw(sb, gameTime, false);
                }
                foreach (Weapon a in slashBullet)
                {
                    a.Draw(sb, gameTime, false);
                }

                GraphicsDevice graphicsDevice = sb.GraphicsDevice;
                // Moves the world by the negative camera position so particles line up with the
                // sprites.
                Matrix cameraMatrix = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0f);
                // Pixel-space orthographic projection with Y pointing down (bottom = viewport
                // height, top = 0) and depth from 0 to 1000.
                Matrix projectionMatrix = Matrix.CreateOrthographicOffCenter(
                  0, graphicsDevice.Viewport.Width, // left, right
                  (float)graphicsDevice.Viewport.Height, 0, // bottom, top
                  0, 1000);                          // near, far
                for (int a = 0; a < fireParticles.Length; a++)
                    fireParticles[a].SetCamera(cameraMatrix, projectionMatrix);
            }
        }
    }
}
