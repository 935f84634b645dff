/*
 * Runs a boss enemy that sleeps until the player walks past an X threshold, falls to the ground,
 * wakes through a transform animation, and then cycles through three moves. The moves are a charge
 * that ends in a kick or a ground-splitting dash, a volley of arcing spikes, and a rock form that
 * lobs stones which roll along the ground. Update is the per-frame entry point: it clears or
 * collides projectiles, runs the state flags in a fixed order, applies gravity and ground
 * snapping, and only while walking asks GetActionToDo to start a new move. The integer action
 * holds the current move index, and each finished move advances it 0, 1, 2 and back to 0.
 * Projectiles come from a fixed pool of weapons that moves between offBullet and Bullet. startUp
 * resets timers, difficulty values and that pool before a fight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends {
    /// <summary>
    /// Behaviour is spread over boolean flags that Update checks one after another, so more than
    /// one move routine can run in the same frame. Walking and the choice of a new move happen only
    /// when none of the move flags is set.
    /// </summary>
    class MostroRocciaBoss: Enemy {
        //ANIMATIONS
        private Animation rockThrowingAnimation ;
        private Animation spikeThrowingAnimation ;
        private Animation walkAnimation;
        private Animation fistAnimation;
        private Animation chargeKickAnimation;
        private Animation groundBulletAnimation;
        private Animation transformAnimation;
        private Animation jumpAnimation;
        private Animation fallAnimation;
        private Animation hitKickAnimation;
        private Animation deathAnimation;
        private Animation transform4DropAnimation;
        private Animation shadowAnimation;
        private Animation rockSpikePopAnimation;
        private Animation rockBulletAnimation;
        private Animation rockBulletMissAnimation;
        private Animation spearBulletAnimation;
        private Animation normalMissAnimation;
        //SOUNDS
        public SoundEffect hitDiesSound;
        /// <summary>
        /// A single reusable instance, replayed by Dies every half second while the death sequence
        /// runs.
        /// </summary>
        public SoundEffectInstance hitDiesSoundInstance;

        //LOCAL GROUND
        private GroundTile[] groundLocal;
        
        //POSITION
        private Vector2 posFire = Vector2.Zero;

        //ANIMATION PLAYER
        public AnimationPlayer sprite;
        /// <summary>
        /// Used for two kinds of drawing: the boss's flattened ground shadow, which borrows the
        /// body's current animation and frame, and the spike shadows, which switch it to
        /// shadowAnimation.
        /// </summary>
        public AnimationPlayer spriteShadow;
        public AnimationPlayer spriteTesta;
        /// <summary>
        /// Plays the looping ground-explosion animation; its frame index also acts as the travel
        /// clock in UpdateGroundShot.
        /// </summary>
        public AnimationPlayer spriteGroundShot;

        //MOVEMENTS ANDSTATUS BOOLEANS
        private bool isTransformingInRock;
        private bool isTransformingInStand;
        private bool isTransformingInStandAfterDrop;
        private bool isShootingGroundRock;
        private bool isKicking;
        private bool isShootingSpikes;
        private bool isDashing;
        private bool isJumping;
        private bool isFalling;
        /// <summary>
        /// Set by Charge when the player is out of kick range, and cleared by Dash on the last
        /// frame of the fist animation.
        /// </summary>
        public bool isChargingDash;
        
        //TIME COUNTERS
        private float timeBeforeTransformRock;
        /// <summary>
        /// Seconds spent in rock form; passing maxTimeBeforeStand ends that form.
        /// </summary>
        private float timeBeforeStand;
        /// <summary>
        /// Seconds the charge wind-up has held on frame 5; it is reset once the wind-up resolves
        /// into a kick or a dash.
        /// </summary>
        private float timeOverallToCharge;
        private float timeBeforeCharge;
        private float timeBeforeShotSpikes;
        private float timeToShotSpikes;
        private float timeToShotSingleSpikes;
        private float timeToShotRocks;
        /// <summary>
        /// Zero means the wake-up countdown is idle and any positive value means it is running, so
        /// the first increment in Update also serves as the start signal.
        /// </summary>
        private float timeBeforeWakeUp;
        private float timeOverallToJump;
        private float timeBeforeJump;
        private float timeBeforeShotRocks;

        //CHARGE VAR
        private bool isGoingToCharge;
        private bool isCharging;
        private bool isBackOffing;
        private int chargeMove;
        private int maxChargeMove = 75;

        //DIMENSION
        private int dim = 245;

        //DESTINATION & POSITIONS & RECTANGLES
        private Vector2 posShadow = Vector2.Zero;
        private Vector2 dest = Vector2.Zero;
        /// <summary>
        /// Once a shot has spawned only X changes, in 80 px steps; Y stays at the fixed height that
        /// Dash sets.
        /// </summary>
        private Vector2 groundShotPos = Vector2.Zero;
        private bool isGroundShotActive = false;
        /// <summary>
        /// Counts how many times the ground shot has jumped forward; more than 10 jumps ends it.
        /// </summary>
        private int countAdvanceGroundShot = 0;
        /// <summary>
        /// A copy of facing taken at spawn, so the shot keeps travelling its way even if the boss
        /// turns afterwards.
        /// </summary>
        private int dirGroundShot = 1;
        /// <summary>
        /// Kept as a field so collisionGroundShot can refresh it instead of building a new
        /// rectangle on every call.
        /// </summary>
        private Rectangle rectGroundShot = new Rectangle();
        //SPRITE EFFECT
        SpriteEffects flip = SpriteEffects.None;
        /// <summary>
        /// Frames walked since the last turn. startUp sets it to -50, so the first leg can last
        /// about 300 frames before the more-than-250 rule forces a turn.
        /// </summary>
        int maxMoves;

        //FREEZE
        float vFrz; //velocity
        /// <summary>
        /// Flips sign on every frozen frame so that the shake step in Update moves the body only on
        /// every other frame.
        /// </summary>
        float sFrz; //sign

        //random action number
        int action = 0;

        //singular bullet pool
        List<Weapon> offBullet = new List<Weapon>();
        /// <summary>
        /// The live projectiles. Shoot and ShootRock take a weapon from the front of offBullet and
        /// append it here; UpdateWeapons hands inactive ones back. The two lists therefore share
        /// the weapons made in the constructor, and a shot is simply skipped when offBullet is
        /// empty.
        /// </summary>
        List<Weapon> Bullet;
        /// <summary>
        /// Scratch vector reused for each shot's start point, which avoids a new allocation per
        /// projectile.
        /// </summary>
        Vector2 startBullet;

        //DIFFICULTY
        Difficulty difficulty;
        /// <summary>
        /// The action value seen on the previous GetActionToDo call, used so that a random re-roll
        /// never lands on the move already selected.
        /// </summary>
        int prevAction = 0;

        //TRANSFORM ROCK MAN
        private bool isRockTransformed = false;

        //OTHER
        private Animation hitDieAnim;
        /// <summary>
        /// Base spike speed. startUp sets it per difficulty (5 on Easy, 7 on Normal, 8 otherwise),
        /// and Shoot adds a random 0 to 2 to it for each spike.
        /// </summary>
        private float speedSpikes = 1.0f;
        private float timeToDie = 0f;
        /// <summary>
        /// Length in seconds of the death sequence in Dies before the boss is marked dead.
        /// </summary>
        private float maxTimeToDie = 3f;
        /// <summary>
        /// The max values below are the thresholds, in seconds, that the matching timers above must
        /// pass. Of these, startUp changes only the single-spike interval and the rock interval to
        /// suit difficulty.
        /// </summary>
        private float maxTimeBeforeTransformRock = 2f;
        private float maxTimeBeforeStand = 3.5f;
        private float maxTimeOverallToCharge = 0.25f;
        private float maxTimeBeforeCharge = 1.5f;
        private float maxTimeBeforeShotSpikes = 0.5f;
        private float maxTimeToShotSpikes = 4f;
        private float maxTimeToShotSingleSpikes = 0.18f;
        private float maxTimeToShotRocks = 0.65f;
        private float maxTimeBeforeWakeUp = 1.5f;
        private float maxTimeOverallToJump = 4f;
        private float maxTimeBeforeJump = 2f;
        private float maxTimeBeforeShotRocks = 4f;
        /// <summary>
        /// Accumulates toward maxTimeToPutHitDieAnim, so a hit effect is spawned every half second
        /// during the death sequence.
        /// </summary>
        private float timeToPutHitDieAnim = 0f;
        private float maxTimeToPutHitDieAnim = 0.5f;
        private Vector2 posHitDie = new Vector2();
        /// <summary>
        /// White with alpha 200, so the spike landing shadows are drawn slightly see-through.
        /// </summary>
        private Color colorShadow = new Color(255, 255, 255, 200);
        /// <summary>
        /// Static, so every instance shares these two generators; they drive move choice, shot
        /// spread, death effects and colour flicker.
        /// </summary>
        private static Random n = new Random(), rnd = new Random();
        private Vector2 posShadowSpike = Vector2.Zero;
        /// <summary>
        /// Swapped between orange and white on every Draw call, so the rock projectiles flash from
        /// one frame to the next.
        /// </summary>
        private Color rockColor = Color.Orange;

        //COLLISIONS
        //Height Of Boss Collision (for ground collision)
        public int Height {
            // Equals dim (245). HandleCollisions subtracts it from the ground height so that the
            // feet, not the top edge, rest on the tile.
            get {
                return dim;
            }
        }

        //Position Of Boss Sprite
        public Vector2 Position {
            get {
                return this.position;
            }
            set {
                this.position = value;
            }
        }

        ///DETERMINE BOSS HEIGHT

        //Determine Left Foot
        public Vector2 LeftFoot {
            // The foot point lies at the bottom of the 245-pixel body, 70 px right of position.X.
            // RightFoot sits 56 px further right, so ground tests use a 56-pixel-wide foot span.
            get {
                if (direction == 1)
                    return new
                        Vector2(position.X + 70f, position.Y + dim);
                else
                    return new
                        Vector2(position.X + 70f, position.Y + dim);
            }
        }

        //Determine Right Foot
        public Vector2 RightFoot {
            get {
                if (direction == 1)
                    return new
                        Vector2(position.X + 70f + 56f, position.Y + dim);
                else
                    return new
                        Vector2(position.X + 70f + 56f, position.Y + dim);
            }
        }

        /// <summary>
        /// Rebuilds the cached rectangle from the current shot position: a 45 by 50 box starting 10
        /// px left of and 40 px below it. Rectangle is a struct, so callers get a copy.
        /// </summary>
        public Rectangle collisionGroundShot {
            get {
                rectGroundShot.X = (int)groundShotPos.X - 10;
                rectGroundShot.Y = (int)groundShotPos.Y + 40;
                rectGroundShot.Width = 45;
                rectGroundShot.Height = 50;
                return rectGroundShot;
            }
        }
        /// <summary>
        /// A 40 by 20 box on the side away from facing: X+70 when facing -1 and X-20 when facing 1.
        /// UpdateBulletCollision counts hits on it only while the charge wind-up is running.
        /// </summary>
        public Rectangle CollisionBoxBack {
            get {
                if (facing == -1)
                    return new Rectangle((int)position.X + 70 , (int)position.Y + 40, 40, 20);
                else
                   return new Rectangle((int)position.X -20, (int)position.Y + 40, 40, 20);
            }
        }
        public Rectangle CollisionBoxWall {
            get {
                return new Rectangle((int)position.X + 130, (int)position.Y + 40, 40, 200);
            }
        }
        
        //Collision Rectangle Where Enemy Hits Kandar
        public Rectangle CollisionBoxToHit {
            // The area that hurts the player in Update and also deflects player weapons in
            // UpdateBulletCollision. During the charge wind-up it reaches 140 by 160 ahead of the
            // boss; in rock form it moves onto the rock body; otherwise it covers the lower body.
            get {
                if (facing == -1)
                {
                    if (isCharging)
                        return new Rectangle((int)position.X - 120, (int)position.Y - 40, 140, 160);
                    else if (isRockTransformed)
                        return new Rectangle((int)position.X - 50, (int)position.Y + 80, 80, 130);
                    else
                        return new Rectangle((int)position.X , (int)position.Y + 100, 80, 150);
                }
                else
                {
                    if (isCharging)
                        return new Rectangle((int)position.X + 20, (int)position.Y - 40, 140, 160);
                    else if (isRockTransformed)
                        return new Rectangle((int)position.X + 100, (int)position.Y + 80, 80, 130);
                    else
                        return new Rectangle((int)position.X , (int)position.Y + 100, 80, 150);
                }
               
            }
        }

        //Rectangle Where Kandar's Weapons Hit Enemy
        public override Rectangle CollisionBox {
            // The area where player weapons deal damage. In the normal stance it starts 100 px
            // above position, apart from the lower CollisionBoxToHit region. A weapon that
            // overlaps both boxes is damaged and deflected in the same pass.
            get {

                if (facing == -1)
                {
                    if (isRockTransformed)
                        return new Rectangle((int)position.X , (int)position.Y , 80, 60);
                    else if (isShootingSpikes)
                        return new Rectangle((int)position.X - 65, (int)position.Y , 60, 60);
                    else
                        return new Rectangle((int)position.X -20, (int)position.Y - 100, 100, 70);
                }
                else
                {
                    if (isRockTransformed)
                        return new Rectangle((int)position.X + 35, (int)position.Y , 80, 60);
                    else if (isShootingSpikes)
                        return new Rectangle((int)position.X + 35, (int)position.Y , 60, 60);
                    else
                        return new Rectangle((int)position.X , (int)position.Y - 100, 100, 70);
                }

            }
        }

        //Head Rectangle (for ground cycle collision)
        public Vector2 LeftHead {
            get {
                return
                    new Vector2(position.X, position.Y);
            }
        }

        //Head Rectangle (for ground cycle collision)
        public Vector2 RightHead {
            get {
                // The width comes from the frame of the current animation, so this point moves as
                // the boss changes moves; it needs sprite.Animation to be set.
                return new
                    Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y);
            }
        }


        
        //psrticles variables
        MassoArmourParticleSystem[] fireParticles = new MassoArmourParticleSystem[5];
        /// <summary>
        /// Scratch position reused for every particle that UpdateWeapons emits behind the rock
        /// projectiles.
        /// </summary>
        Vector3 posParticle = new Vector3();
        
        //predicates
        Predicate<Weapon> P = item => !item.isActive;
        Predicate<Weapon> P1 = item => !item.isActive;

        /// <summary>
        /// Cleared after a step sound plays and set again on the next update that does not play
        /// one, so the step sound never plays on two updates in a row.
        /// </summary>
        bool canPlayAudioStep = true;

        //CONSTRUCTOR
        public MostroRocciaBoss() {
            sprite = new AnimationPlayer();
            isInCycle = false;
            // Fills the pool with 30 inactive weapons. Shoot and ShootRock reassign animations and
            // physics on every shot, so any pooled weapon can become either a spike or a rock.
            for (int i = 0; i < 30; i++) {
                offBullet.Add(new Weapon(Vector2.Zero, rockBulletAnimation, rockBulletAnimation, rockBulletAnimation));
                offBullet[offBullet.Count - 1].isActive = false;
            }
            Bullet = new List<Weapon>();
        }

        //LOAD OTHER CONTENTS
        public void LoadContent(ContentManager cm, GroundTile[] ground, Game game) {
            // Loads the base Enemy animations first; the boss-specific ones follow. The animations
            // created with false as the last argument do not loop, and a move that waits for a
            // last frame plays one of those.
            LoadAnimations(cm);
            rockThrowingAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/BossRocciaDrop"), 0.15f, true);
            spikeThrowingAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/Boss_Roccia_Lancia_Spuntoni"), 0.15f, true);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/Boss_Roccia_Walk"), 0.15f, true);
            fistAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/BossRocciaHItKick"), 0.07f, false);
            chargeKickAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/BossRocciaChargeKick"), 0.1f, false);
            transformAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/BossRocciaTransform"), 0.1f, false);
            transform4DropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/BossRocciaTransform4Drop"), 0.1f, false);
            jumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/Boss_Roccia_Jump"), 0.1f, false);
            fallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/Boss_Roccia_Fall"), 0.15f, false);
            hitKickAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/Boss_Roccia_Hit_Kick"), 0.1f, false);
            
            spearBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/Boss_Roccia_Spuntone"), 0.15f, false);
            // The rock projectile loops while it flies. Its reference is also how UpdateWeapons,
            // Draw and DrawAdditiveWeapon tell rocks apart from spikes.
            rockBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Masso/Stone"), 0.08f, true);
            rockBulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Masso/StoneExplode"), 0.08f, false);
            rockSpikePopAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/TrollMassoFrantumi"), 0.06f, false);
            groundBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/GroundExplosion"), 0.06f, true);
            shadowAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Ombra"), 0.15f, true);
            normalMissAnimation = new Animation(cm.Load <Texture2D>("Graphics/Weapons/hit_miss_normal"), 0.05f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Boss_Roccia/BossRocciaDie"), 0.08f, false);
            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();

            // Each of the five particle systems is registered as a game component, so the game
            // updates and draws it. Unloadcontent must remove them again.
            for (int i = 0; i < fireParticles.Length; i++) {

                fireParticles[i] = new MassoArmourParticleSystem(game, cm);
                fireParticles[i].Initialize();
                game.Components.Add(fireParticles[i]);

            }
            // Keeps only tiles whose right end reaches X 13800 or beyond. HandleCollisions then
            // scans just this subset every frame instead of the level's whole ground array.
            groundLocal = ground.Where(i => i.pointB.X >= 13800).ToArray();
        }

        public override void Unloadcontent(Game game) {
            // Each system is taken out of Components before it is disposed, so the game stops
            // updating it before its resources are released.
            for (int i = 0; i < fireParticles.Length; i++) {
                game.Components.Remove(fireParticles[i]);
                fireParticles[i].unLoadParticleEffect();
                fireParticles[i].Dispose();
            }
        }

        public override void ShutSounds() {
        }

        //startUp function
        public void startUp(Difficulty diff) {
            // Resets the inherited enemy state first; every field after this call is then set for
            // a new fight.
            StartUp();
            difficulty = diff;
            timeToDie = 0f;
            timeBeforeWakeUp = 0f;
            timeToPutHitDieAnim = 0f;
            isDying = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            isBoss = true;
            isMidBoss = false;
            isBossBeaten = false;
            isDead = false;
            // Spawn point at X 21050 and Y -15 * 640 = -9600. Update lets the boss fall dim / 24 =
            // 10 px per frame (integer division) until HandleCollisions finds ground.
            position = new Vector2(21050f, -15 * 640);
             facing = -1;
            direction = -1;
            hitPoints = 350f;
            isHitting = false;
            isFreezed = false;
            isGettinHit = false;
            vFrz = -4; //velocity
            sFrz = -1; //sign
            // Starting at -1 means the action++ at the end of the wake-up transform yields 0, so
            // the first move after waking is the charge.
            action = -1;
            speed = 10f;
            isRockTransformed = false;
            //BOSS MOVES
            isWaitingForKandar = true;
            isTransformingInRock = false;
            isTransformingInStand = false;
            isTransformingInStandAfterDrop = false;
            isShootingGroundRock = false;
            isKicking = false;
            isShootingSpikes = false;
            isDashing = false;
            isJumping = false;
            isFalling = false;
            isChargingDash = false;
            countAdvanceGroundShot = 0;
            isGroundShotActive = false;
            

            //SET TIMERS
            timeBeforeTransformRock = 0;
            timeOverallToCharge = 0;
            timeBeforeShotSpikes = 0;
            timeToShotSpikes = 0;
            timeToShotSingleSpikes = 0;
            timeToShotRocks = 0;
            timeOverallToJump = 0;
            timeBeforeJump = 0;
            timeBeforeShotRocks = 0;
            // The hardest setting's spike interval is restored here before the difficulty checks
            // below, because an earlier fight on Easy or Normal may have changed it.
            maxTimeToShotSingleSpikes = 0.18f;

            // Easy: a spike every 0.58 s, a rock every 0.95 s, 250 hit points. Normal: 0.28 s,
            // 0.85 s and the 350 set above. Settings above Normal get 500 hit points.
            if (difficulty == Difficulty.Easy) {
                maxTimeToShotSingleSpikes = 0.58f;
                maxTimeToShotRocks = 0.95f;
                hitPoints = 250;
            }
            if (difficulty == Difficulty.Normal) {
                maxTimeToShotSingleSpikes = 0.28f;
                maxTimeToShotRocks = 0.85f;
            }
            if(difficulty > Difficulty.Normal)
                hitPoints = 500;
            speedSpikes = 8;

            if (difficulty == Difficulty.Easy)
                speedSpikes = 5;
            if (difficulty == Difficulty.Normal)
                speedSpikes = 7;


            //CHARGE VAR
            isGoingToCharge = false;
            isCharging = false;
            isBackOffing = false;
            chargeMove = 0;
            maxMoves = -50;
            
            //BULLETS
            for (int i = this.Bullet.Count - 1; i >= 0; i--) {
                this.Bullet[i].isActive = false;
                offBullet.Add(this.Bullet[i]);
                this.Bullet.RemoveAt(i);
            }
        }

        //BOSS MOVES

        //WALK
        public override void Walk(GameTime gameTime) {
            isWalking = true;
            // Patrols between X 20700 and 21600. The direction flips when the boss passes the
            // bound it is heading toward, or after more than 250 frames on one leg. Movement is
            // 200 px per second, halved when poisoned and zeroed when winded. Update points facing
            // at the player beforehand, so the boss can walk backwards.
            if (direction == -1 && position.X < 20700f
                 || direction == 1 && position.X > 21600f || maxMoves > 250) {
                direction *= -1;
                maxMoves = 0;
                sprite.FrameIndex += 1;  
            }
            maxMoves++;
            velocity.X = 200 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (isPoisoned) {
                velocity.X /= 2;
            }
            position.X += velocity.X * direction * (isWinded ? 0 : 1);
            sprite.PlayAnimation(walkAnimation);
        }

        //JUMP BACKOFF
        public void BackOff(GameTime gameTime) {
            sprite.PlayAnimation(jumpAnimation);
            position.X += speed * direction;
            if (direction == -1 && position.X < 20700f
                 || direction == 1 && position.X > 21600f) {
                direction *= -1;
               
                isBackOffing = false;
                if (action == 2)
                    action = -1;
                action++;
            }
        }

        //SHOOT SPIKE BULLETS
        public void ShootSpikes(GameTime gt, Cinemation cine, AudioManager audio) {
            // While poisoned or frozen the volley pauses entirely, because neither timer advances.
            if (isPoisoned || isFreezed)
                return;
            sprite.PlayAnimation(spikeThrowingAnimation);
            timeToShotSpikes += (float)gt.ElapsedGameTime.TotalSeconds;
            timeToShotSingleSpikes += (float)gt.ElapsedGameTime.TotalSeconds;
            // With Normal's 0.28 s interval and the 4 s volley, about 14 spikes leave per volley,
            // provided the pool has weapons free.
            if (timeToShotSingleSpikes > maxTimeToShotSingleSpikes) {
                timeToShotSingleSpikes = 0;
                //Shoot Single Spike Bullet
                Shoot(gt, cine, audio);
            }
            if (timeToShotSpikes > maxTimeToShotSpikes) {
                timeToShotSpikes = 0;
                isShootingSpikes = false;
                // Finishing a move advances action with wrap-around: 0 becomes 1, 1 becomes 2, and
                // 2 becomes -1 and then 0. The next walking frames then build up the timer for the
                // new move.
                if (action == 2)
                    action = -1;
                action++;
            }
        }

        //TRANSFORN IN STAND POSITION
        public void TransformToStand(bool wasWaiting) {
            // Called with true when the boss wakes from waiting, and with false when it leaves
            // rock form. The move ends on the last frame, and the action index advances.
            if(wasWaiting)
                sprite.PlayAnimation(transformAnimation);
            else
                sprite.PlayAnimation(transform4DropAnimation);

            if (sprite.FrameIndex >= sprite.Animation.FrameCount - 1){
                isTransformingInStand = false;
                isTransformingInStandAfterDrop = false;
                if (action == 2)
                    action = -1;
                action++;

            }
        }

        //TRANSFORN IN ROCK POSITION
        public void TransformToRock() {
            // GetActionToDo starts transform4DropAnimation at frame 7 and Draw renders it with
            // DrawInverseAnimation while isTransformingInRock is set; this method waits for the
            // frame index to fall below 1 before switching to rock form.
            if (sprite.FrameIndex < 1)  {
                isTransformingInRock = false;
                isRockTransformed = true;
            }
        }

        //IN ROCK POSITION, SHOOTING OTHER SMALLER ROCKS
        public void stayRock(GameTime gt, Cinemation cine, AudioManager audio) {
            // Frame 1 is forced on every call, so the rock pose holds still while the timers run.
            sprite.PlayAnimation(rockThrowingAnimation);
            sprite.FrameIndex = 1;
            timeBeforeStand += (float)gt.ElapsedGameTime.TotalSeconds;
            timeToShotRocks += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToShotRocks > maxTimeToShotRocks) {
                timeToShotRocks = 0;
                ShootRock(gt, cine, audio); 
            }
            //if transform in rock position since long, transform in standing position
            if (timeBeforeStand > maxTimeBeforeStand) {
                isRockTransformed = false;
                timeBeforeStand = 0;
                isTransformingInStandAfterDrop = true;
            }
        }

        //BOSS DASH
        public void Dash(GameTime gt, Cinemation cine, Player kandar) {
            // The fist animation runs once. On frame 3 it knocks back a grounded player who is not
            // already hit or invincible and shakes the camera. On the last frame it ends the dash
            // and advances the action index.
            sprite.PlayAnimation(fistAnimation);
            if (sprite.FrameIndex >= sprite.Animation.FrameCount - 1) {
                isChargingDash = false;
                //if dash finished, check if Boss is near ground, so ground shot starts
                if (position.X  >19443 && position.X < 21442) {
                    isGroundShotActive = true;
                    dirGroundShot = facing;
                    spriteGroundShot.PlayAnimation(groundBulletAnimation);
                    groundShotPos.X = facing == -1 ? position.X - 120 : position.X + 50;
                    groundShotPos.Y = -9145f;
                }
                if (action == 2)
                    action = -1;
                action++;
            }
            // Update clears isCausingShakeCamera at the start of every frame, so the shake lasts
            // only as long as the animation stays on frame 3.
            if (sprite.FrameIndex == 3) {
                if (kandar.IsOnGround && !kandar.isGettingHit && !kandar.isInvincible) {
                    kandar.isBackoffing = true;
                    kandar.BackOffTime = 0.64f;
                }
                isCausingShakeCamera = true;
            }
        }

        //BOSS KICK
        public void Kick() {
            sprite.PlayAnimation(hitKickAnimation);
            // The kick ends once the frame index passes 4. The action index is not advanced here,
            // so the next walking frames build up toward another charge.
            if (sprite.FrameIndex > 4) {
                isKicking = false;
            }
        }

        //MANAGE GROUND SHOT POSITION BASED ON OTHER TIMERS
        private void UpdateGroundShot(Player kandar) {
            // The shot can only hit once its animation is past frame 1. A hit ends the shot at
            // once, so the player takes at most one hit from it.
            if (collisionGroundShot.Intersects(kandar.HitBox) && spriteGroundShot.FrameIndex > 1 && !kandar.isGettingHit) {
                isGroundShotActive = false;
                countAdvanceGroundShot = 0;
                kandar.isGettingHit = true;
            }
            // Each time the loop reaches frame 4 the shot jumps 80 px in its travel direction and
            // restarts at frame 0.
            if (spriteGroundShot.FrameIndex >= 4) {
                //start again and advance
                countAdvanceGroundShot++;
                groundShotPos.X += 80 * dirGroundShot;
                spriteGroundShot.FrameIndex = 0;
            }
            // The shot also ends outside X 19900 to 21320. For example, a shot spawned at 20000
            // moving left reaches 19920 and then 19840 after two jumps, and stops.
            if (countAdvanceGroundShot > 10 || groundShotPos.X < 19900f
                  || groundShotPos.X > 21320f) {
                isGroundShotActive = false;
                countAdvanceGroundShot = 0;
            }
              
        }

        public void Charge(float posKandarX, GameTime gt) {
            sprite.PlayAnimation(chargeKickAnimation);
            //stop a short time before charging and then charge or use slash
            if (sprite.FrameIndex == 5) {
                timeOverallToCharge += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeOverallToCharge > maxTimeOverallToCharge) {
                    isCharging = false;
                    sprite.FrameIndex = 0;
                    timeOverallToCharge = 0;
                    // If the boss is within 100 px of the player horizontally, the wind-up becomes
                    // a kick; otherwise it becomes the dash. For example, a boss at 21000 and a
                    // player at 20950 give 50, so the boss kicks.
                    if (Math.Abs(Position.X - posKandarX) < 100)
                        isKicking = true;
                    else
                        isChargingDash = true;
                }
            }
        }

        //JUMP
        public void Jump() {
            sprite.PlayAnimation(jumpAnimation);
            if (sprite.FrameIndex > 1) {
                isJumping = false;
                if (action == 2)
                    action = -1;
                action++;
            }
        }

        #region (get to do action)
        public void GetActionToDo(GameTime gt) {
            //CHOOSE Random Action
            if (n.Next(50) == 1) {
                action = n.Next(3);
                if (action == prevAction) {
                    action = action + 1;
                    if (action > 2)
                        action = 0;
                }

            }
            // While the spike move is selected there is an extra 1 in 25 chance to re-pick between
            // charge and spikes.
            if (action == 1)
                if (n.Next(25) == 1)
                    action = n.Next(2); // 0 o 1
            prevAction = action;
            // Each case only accumulates its own timer while the boss is walking. The move starts
            // once that timer passes its threshold: 1.5 s for charge, 0.5 s for spikes, 2 s for
            // rock. The timers are not cleared when the action changes.
            switch (action) {
                case 0: //CHANCE OF DASH ATTACK
                    timeBeforeCharge += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (timeBeforeCharge > maxTimeBeforeCharge) {
                        timeBeforeCharge = 0;
                        isCharging = true;
                        sprite.FrameIndex = 0;
                    }
                    break;
                case 1: //CHANCE OF SPIKE BULLETS
                    timeBeforeShotSpikes += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (timeBeforeShotSpikes > maxTimeBeforeShotSpikes) {
                        timeBeforeShotSpikes = 0;
                        isShootingSpikes = true;
                        sprite.FrameIndex = 0;
                    }
                    break;
                case 2: //CHANCE OF TRANSFOM IN ROCK
                    timeBeforeTransformRock += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (timeBeforeTransformRock > maxTimeBeforeTransformRock) {
                        timeBeforeTransformRock = 0;
                        isTransformingInRock = true;
                        sprite.PlayAnimation(transform4DropAnimation);
                        sprite.FrameIndex = 7;
                    }
                    break;
            }
        }

        #endregion 

        //FAMIGLIO ATTACK
        public override void Attack() {
            //NO FAMIGLIO SINCE IT IS A BOSS
        }
        
        // DIES
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt) {
            // For maxTimeToDie seconds the boss spawns a hit effect at a random spot every half
            // second. After that it plays the death animation, moves up 120 px, and is flagged
            // inactive and dead.
            isGettinHit = false;
            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToDie < maxTimeToDie) {
                foreach (Bullet b in this.Bullet)
                    b.isActive = false;
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim > maxTimeToPutHitDieAnim) {
                    timeToPutHitDieAnim = 0;

                    // The offsets fall in X -130 to +159 and Y -210 to +159 around position,
                    // because Next's upper bound is exclusive.
                    posHitDie.X = position.X - 180f + n.Next(50, 340);
                    posHitDie.Y = position.Y - 220f + n.Next(10, 380);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1f, Color.White);
                    audio.PlaySound(hitDiesSoundInstance);
                    
                }
            }
            else {

                cine.Add(deathAnimation, position, sprite, facing, 1.5f, deathColor);
                position.Y -= 120;
                isActive = false;
                isDead = true;
                isGroundShotActive = false;
                // Unlocks the achievement for defeating this boss through the game's Steam
                // wrapper.
                SteamAchievs.SetAchiev("ROCK_BREAKER");
            }
        }

        //UPDATE COLLISION (when some fameglio attack Boss like Nera)
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation,
            AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio) {
            //Kandar Collision
            if (isWaitingForKandar || isSpawning || isDying)
                return;
            // While waiting, spawning or dying the boss ignores companion hits. Otherwise any
            // overlap with CollisionBox subtracts the full damage, and the popup shows it times
            // ten, so 3 damage shows -30.
            if (CollisionCheckBox.Intersects(CollisionBox)) {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White);
                sHit.Clear();
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1);

                audio.PlaySound(hitSoundI);

                // The effect of the companion's last hit is reused as the repeated effect in the
                // death sequence.
                if (hitPoints <= 0 && isActive) {
                    isDying = true;
                    foreach (Weapon b in this.Bullet)
                        b.isActive = true;
                    hitDieAnim = hitAnimation;
                }
            }
        }

        //UPDATE COLLISIONS
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar,
            Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) {
            // Cleared on every call, so the red flame tint in Draw needs a fresh flame hit on the
            // current frame.
            isFlamed = false;
            if (isWaitingForKandar || isSpawning || isDying)
                return;

            foreach (Weapon b in lb) {
                //DEFENSE
                if ((b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox)) || (b.HitBox.Intersects(CollisionBoxBack) && isCharging)) {
                        if (!b.isEnemyPassable)
                            b.isActive = false;
                        isGettinHit = true;
                        float dmg = b.damage;
                        //damage is halved when armour used
                        if (b.armourKind == 3)
                            dmg /= 2f;
                        if (dmg < 1f)
                            dmg = 1f;
                        hitPoints -= dmg;
                        cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1f, Color.White);
                        if (b.damage > 0) {
                            // The score gain is the truncated damage times 10, doubled when the
                            // player has the clover bonus. Weapons with zero damage give no score
                            // or popup.
                            kandar.scorePoints += ((int)dmg) * 10 * (kandar.hasQuadrifoglio?2:1);
                            sHit.Clear();

                            sHit.Append("-" + (((int)dmg) * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20f), 5, Color.Red, true, b.facing);
                        }
                        if (b.isEnemyPassable) {
                            if (b.hitPassableSoundInstance != null)
                                audio.PlaySound(b.hitPassableSoundInstance);
                        } else {
                            b.PlayHitSound(audio);
                        }
                        if (b.mustPoison && !isPoisoned) {
                            if (!isPoisoned) {
                                strEffect.Clear();
                                strEffect.Append("POISONED!");
                                txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40f),
                                    20, Color.Violet, true, b.facing);
                            }
                            isPoisoned = true;
                        }
                        if (b.mustFlame) {
                            isFlamed = true;
                            deathColor = Color.Red;
                        }
                        if (b.mustBleed) {
                            if (!isBleeding) {
                                strEffect.Clear();
                                strEffect.Append("BLEEDS!");
                                txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40f),
                                    20, Color.Red, true, b.facing);
                            }
                            isBleeding = true;
                        }
                        if (b.mustFreeze && !isFreezed) {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;
                        }
                        // The final tint is white, light blue for electric weapons, and cyan when
                        // either the player's armour or the weapon's armour kind is 3.
                        deathColor = Color.White;
                        if (b.mustElectric)
                            deathColor = Color.LightBlue;
                        if (kandar.armourWear == 3 || b.armourKind == 3)
                            deathColor = Color.Cyan;
                        // The killing hit also awards 3000 points (doubled with the clover bonus),
                        // and its impact animation becomes the repeated effect in Dies.
                        if (hitPoints <= 0 && isActive) {
                            kandar.scorePoints += 3000 * (kandar.hasQuadrifoglio ? 2 : 1);
                            isDying = true;
                            foreach (Weapon bu in this.Bullet)
                                bu.isActive = true;
                            hitDieAnim = b.bulletHitAnimation;
                        }

                        // A hit during a spike volley on an unfrozen boss has a 1 in 5 chance to
                        // end the volley early and advance the action index. The charge delay is
                        // pre-filled, so the next time action 0 runs, the charge starts on its
                        // first frame.
                        if (isShootingSpikes && !isFreezed && n.Next(0, 5) == 4) {
                            timeToShotSpikes = 0f;
                            isShootingSpikes = false;
                            if (action == 2)
                                action = -1;
                            action++;
                            timeBeforeCharge = maxTimeBeforeCharge;
                        }
                }
                //OFFENSE
                if (b.HitBox.Intersects(CollisionBoxToHit) && !isRockTransformed) {
                    if (!b.isEnemyPassable)
                        b.isActive = false;
                    if(!b.isMagicWeapon || !b.isEnemyPassable)
                     cine.Add(b.bulletMissAnimation, b.Position, b.sprite, facing, b.scale, Color.White);
                    b.PlayMissSound(audio);
                }
            }
        }

        //UPDATE
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar,
             Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) {
            isFlamed = false;
            //winded case
            if (isWinded) {
                // While winded, every boss projectile is cancelled with its impact effect on each
                // frame, until maxTimeToBeWinded has passed.
                foreach (Weapon b in this.Bullet) {
                    b.isActive = false;
                    cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White);
                }
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded) {
                    timeToBeWinded = 0;
                    isWinded = false;
                }
            }
            // Player weapons with the listed name and armourKind values cancel any boss projectile
            // they overlap. Wind cancels them all.
            foreach (Weapon bu in lb)   {
                if (isWinded || (bu.name == 5 && bu.armourKind != 7
                   && bu.armourKind != 5 && bu.armourKind != 4 && bu.armourKind != 8)
                       || bu.name == 35 || bu.name == 33 || bu.name == 32
                       || bu.name == 40 || bu.name == 643) {

                    //bullets destroyed
                    foreach (Weapon b in this.Bullet) {
                        if (b.isActive) {
                            if (isWinded || b.HitBox.Intersects(bu.HitBox)) {
                                b.isActive = false;
                                cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White);
                            }
                        }
                    }
                }
            }
            // Projectiles move and are recycled before any move logic runs, so the shots fired
            // this frame are not moved again until the next frame.
            UpdateWeapons(gameTime, cine, ref grounds, kandar);
            if (isGroundShotActive)
                UpdateGroundShot(kandar);
            
            //SHAKE CAMERA
            isCausingShakeCamera = false; 

            // A dying boss runs only the death sequence: no contact damage, movement or hit
            // checks.
            if (isDying) {
                Dies(cine, audio, gameTime);
            }
            else {
                //HIT KANDAR
                foreach (Weapon b in this.Bullet)
                    if (b.HitBox.Intersects(kandar.HitBox) && !kandar.isGettingHit)
                        kandar.isGettingHit = true;
                //kandar near -> wake up
                if (isWaitingForKandar) {
                    // When the player passes X 20700, the countdown starts with one frame's time
                    // and the player is pushed back once. Because timeBeforeWakeUp is now above
                    // zero, this branch does not run again.
                    if (kandar.Position.X > 20700f) {
                        if (timeBeforeWakeUp == 0) {
                            timeBeforeWakeUp += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (kandar.IsOnGround && !kandar.isGettingHit && !kandar.isInvincible) {
                                kandar.isBackoffing = true;
                                kandar.BackOffTime = 0.64f;
                            }
                        }


                    }
                }

                //FREEZED
                if (isFreezed) {
                    // In the last third of the freeze the body jitters: vFrz flips on every other
                    // frame and is added to X. For example, starting from vFrz -4 and sFrz -1 the
                    // steps are +4, none, -4, none.
                    if (freezeTime < MaxFreezeTime / 3f) {
                        if (sFrz <= 0) {
                            vFrz *= -1;
                            position.X += vFrz;
                        }
                        sFrz *= -1;
                    }

                    if (freezeTime > 0)
                        freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0)
                        isFreezed = false;
                    isGettinHit = false;
                    // A frozen boss still takes damage, but it does not move, attack, fall or
                    // walk.
                    UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                }
                else {
                    //ANIMATE
                    if (sprite.Animation != null)
                        sprite.Animation.mustAnimate = true;

                    //START MOVES
                    if (timeBeforeWakeUp > 0) {
                        // The camera shakes for the 1.5 s wake-up delay, and then the stand-up
                        // transform begins.
                        timeBeforeWakeUp += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timeBeforeWakeUp > maxTimeBeforeWakeUp) {
                            timeBeforeWakeUp = 0;
                            transformAnimation.mustAnimate = true;
                            isWaitingForKandar = false;
                            isTransformingInStand = true;
                        }
                        isCausingShakeCamera = true;
                    }
                    if (isTransformingInRock) {

                        TransformToRock();

                    }
                    // In rock form and during spike volleys the boss keeps turning toward the
                    // player.
                    if (isRockTransformed) {
                        facing = -1;
                        if (kandar.Position.X > Position.X)
                            facing = 1;
                        stayRock(gameTime, cine, audio);
                    }
                    if (isTransformingInStand)
                        TransformToStand(true);
                    if (isTransformingInStandAfterDrop)
                        TransformToStand(false);

                    // The charge steps run in this order, so when Charge sets isKicking or
                    // isChargingDash, Kick or Dash starts in the same frame.
                    if (isCharging)
                        Charge(kandar.Position.X, gameTime);
                    if (isKicking)
                        Kick();
                    if (isChargingDash)
                        Dash(gameTime, cine, kandar);

                    if (isBackOffing)
                        BackOff(gameTime);

                    if (isShootingSpikes) {
                        facing = -1;
                        if (kandar.Position.X > Position.X)
                            facing = 1;
                        ShootSpikes(gameTime, cine, audio);
                    }
                    if (isJumping)
                        Jump();

                    if (isFreezed) {
                        if (freezeTime < MaxFreezeTime / 3f) {
                            if (sFrz <= 0) {
                                vFrz *= -1;
                                position.X += vFrz;
                            }
                            sFrz *= -1;
                        }

                        if (freezeTime > 0)
                            freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        if (freezeTime <= 0)
                            isFreezed = false;
                    }

                    //DEST FOR SHOOT & WEAPONS
                    if (!isFreezed) {
                        dest.X = (kandar.LeftHead.X + kandar.RightHead.X) / 2;
                        dest.Y = (kandar.LeftHead.Y + kandar.LeftFoot.Y) / 2;
                        dest.X += 10;
                        dest.Y -= 50;
                        // Any overlap between the striking area and the player marks the player as
                        // hit, on every unfrozen frame.
                        if (CollisionBoxToHit.Intersects(kandar.HitBox))
                            kandar.isGettingHit = true;
                    }
                    //UPDATE & FALL
                    isGettinHit = false;
                    UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                    // A boss below Y 1000 is treated as fallen out of the level and deactivated.
                    if (position.Y > 1000)
                        isActive = false;

                    HandleCollisions(groundLocal);

                    // The fall is a fixed dim / 24 = 10 px per frame, not affected by frame time,
                    // until HandleCollisions reports ground.
                    if (!isOnGround) {
                        sprite.PlayAnimation(fallAnimation);
                        position.Y += dim / 24;
                    }
                    else {
                        // Walking, turning toward the player and choosing a move happen only when
                        // the boss is on the ground and no move or transform flag is set.
                        if (!isBlocking && !isHitting && !isFreezed &&
                             !isCharging && !isChargingDash &&  !isKicking &&
                              !isShootingSpikes && !isShootingGroundRock &&
                              !isGoingToCharge && !isWaitingForKandar &&
                              !isTransformingInStand && !isTransformingInStandAfterDrop &&
                              !isTransformingInRock && !isRockTransformed && !isJumping && !isShootingGroundRock && !isBackOffing) {
                            facing = -1;
                            if (kandar.Position.X > Position.X)
                                facing = 1;
                            Walk(gameTime);
                            // The step sound plays on frames 4 and 7 of the walk animation.
                            if (canPlayAudioStep && (sprite.Animation == walkAnimation) && (sprite.FrameIndex == 4 || sprite.FrameIndex == 7)) {
                                audio.PlaySound(WeaponAudioManager.CommonBossStepSoundInstance);
                                canPlayAudioStep = false;
                            }
                            else
                                canPlayAudioStep = true;
                            // A poisoned boss keeps walking but never starts a new move.
                            if(!isPoisoned)
                                GetActionToDo(gameTime);
                        }
                        else
                            isWalking = false;
                    }
                    // While the boss waits, the wake-up animation is held on frame 1 with
                    // animation turned off. The wake-up code turns it on again.
                    if (isWaitingForKandar) {
                        sprite.PlayAnimation(transformAnimation);
                        sprite.FrameIndex = 1;
                        transformAnimation.mustAnimate = false;
                    }
                }
            }
        }

        //SHOOT ROCK
        public void ShootRock(GameTime gameTime, Cinemation cine, AudioManager audio) {
            if (isPoisoned)
                return;
            //BulletSingleShoot
            if (offBullet.Count > 0 && !offBullet[0].isActive) {
                offBullet[0].marginLeft = -32;
                offBullet[0].marginRight = 90;
                offBullet[0].marginTop = -32;
                offBullet[0].marginBottom = 90;
                offBullet[0].bulletAnimation = rockBulletAnimation;
                offBullet[0].bulletHitAnimation = rockBulletMissAnimation;
                offBullet[0].bulletMissAnimation = rockBulletMissAnimation;
                offBullet[0].distanceToKeepOverGround = 50;
                offBullet[0].margintToKeepGroundUp = 10;
                offBullet[0].margintToKeepGroundDown = 20;
                offBullet[0].marginToKeepLeftFootFollowGroundUp = 80;
                offBullet[0].marginToKeepLeftFootFollowGroundDown = 80;
                offBullet[0].velocityY = 0;
                offBullet[0].color = Color.White;
                startBullet.X = Position.X;
                startBullet.Y = Position.Y + 30;
                // StartUp is called before the speed is set here, so the difficulty-based speed of
                // 6, 5 or 4 is the value that applies.
                offBullet[0].StartUp(startBullet);
                offBullet[0].speed = 6;
                if (difficulty == Difficulty.Normal)
                    offBullet[0].speed = 5;
                if (difficulty == Difficulty.Easy)
                    offBullet[0].speed = 4;
                offBullet[0].isRotatingFollowingAim = false;
                offBullet[0].isRotatingPerSe = true;
                // UpdateWeapons adds this amount to the rock's rotation every frame, so it spins
                // toward the side it is thrown.
                offBullet[0].rotationDegree = 0.2f * facing;
                offBullet[0].isOnGround = false;
                offBullet[0].feelsGravity = true;
                offBullet[0].mustGoOverGround = 2;
                // A single horizontal leg of 1800 px in the facing direction. With gravity and
                // mustGoOverGround set, UpdateWeapons also makes it follow the ground.
                offBullet[0].loadTraiettoria(new Vector2( 1800 * facing, 0), 1);
                offBullet[0].isActive = true;

                offBullet[0].sprite.PlayAnimation(rockBulletAnimation);
                // The rock is moved once right away, so it has left its start point before it is
                // first drawn.
                offBullet[0].Shoot(startBullet, -1);
                offBullet[0].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                this.Bullet.Add(offBullet[0]);
                offBullet.RemoveAt(0);
                audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound3Instance);
            }
        }

        //SHOOT SPIKE
        public void Shoot(GameTime gameTime, Cinemation cine, AudioManager audio) {

            if (isPoisoned)
                return;

            //BulletSingleShoot
            if (offBullet.Count > 0 && !offBullet[0].isActive) {
                offBullet[0].marginLeft = -12;
                offBullet[0].marginRight = 25;
                offBullet[0].marginTop = -52;
                offBullet[0].marginBottom = 70;
                offBullet[0].bulletAnimation = spearBulletAnimation;
                offBullet[0].bulletHitAnimation = spearBulletAnimation;
                offBullet[0].bulletMissAnimation = normalMissAnimation;
                offBullet[0].feelsGravity = false;
                offBullet[0].color = Color.White;
                offBullet[0].mustGoOverGround = 0;
                // The spike starts at a random X, 200 px left to 99 px right of an anchor: X+100
                // when facing left, X-60 otherwise. It starts 90 px above the boss.
                startBullet.X = Position.X -60 + rnd.Next(-200, 100);
                if(facing == -1)
                    startBullet.X = Position.X + 100 + rnd.Next(-200, 100);

                startBullet.Y = Position.Y - 90;
                // The start point is stored so that Draw can skip a spike that has not yet left
                // it.
                offBullet[0].startPositionPoint = startBullet;
                offBullet[0].StartUp(startBullet);
                //start for special bullets or acceleration, these are the values for basic masso attack
                offBullet[0].acceleration = 0;
                offBullet[0].spd = 0;
                // The speed is the difficulty base plus 0 to 2. On Normal that gives 7 to 9, and
                // the cap of 18 applies only to larger bases.
                offBullet[0].speed = n.Next(0, 3) + speedSpikes;
                if (offBullet[0].speed > 18)
                    offBullet[0].speed = 18;
                offBullet[0].isRotatingPerSe = false;
                offBullet[0].rotationDegree = 0;
                offBullet[0].isRotatingFollowingAim = true;
                float tr;
                // The horizontal reach is -1200 to -301 when facing left and 300 to 499 when
                // facing right.
                if(facing == -1)
                    tr = rnd.Next(-1200, -300);
                else
                    tr = rnd.Next(300, 500);
                // Three legs are queued in order: a rise of 300, a sideways move of tr at that
                // height, and a drop of 700.
                offBullet[0].loadTraiettoria(new Vector2(0, -300), 1);
                offBullet[0].loadTraiettoria(new Vector2(tr, -300), 1);
                offBullet[0].loadTraiettoria(new Vector2(tr - 1, 700), 1);
                offBullet[0].isActive = true;
                offBullet[0].sprite.PlayAnimation(spearBulletAnimation);
                offBullet[0].Shoot(startBullet,1);
                // A shard effect plays at 0.4 scale where the spike starts.
                cine.Add(rockSpikePopAnimation, startBullet, offBullet[0].sprite, 1 ,0.4f, Color.White);

                audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSoundInstance);
            
                this.Bullet.Add(offBullet[0]);
                offBullet.RemoveAt(0);
            }

        }

        //UPDATE WEAPONS, REMOVE IF NEEDED, ANIMATIONS AND OTHERS
        private void UpdateWeapons(GameTime gameTime, Cinemation cine, ref GroundTile[] grounds, Player kandar) {
            //MOVING
            for (int i = 0; i < this.Bullet.Count; i++) {
                // Each active projectile is moved and spun. A projectile that is still active with
                // an animation is moved once more and can be destroyed by the player's demon
                // companion.
                if (this.Bullet[i].isActive) {
                    this.Bullet[i].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    this.Bullet[i].rotation += this.Bullet[i].rotationDegree;
                    if (this.Bullet[i].isActive && this.Bullet[i].bulletAnimation != null) {
                        this.Bullet[i].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                        if (kandar.FamiglioBlackDemon.isActive) {
                            if (this.Bullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox)) {
                                kandar.FamiglioBlackDemon.isSlashingBullets = true;
                                this.Bullet[i].isActive = false;
                                cine.Add(this.Bullet[i].bulletHitAnimation, this.Bullet[i].HitBoxPosition, this.Bullet[i].sprite, direction, this.Bullet[i].scale, Color.White);
                            }
                        }
                    }

                    // For each rock, each of the five particle systems gets three particles
                    // stacked 25 px apart, starting 30 px right of and 20 px above the rock.
                    if (this.Bullet[i].bulletAnimation == rockBulletAnimation) {
                        for (int t = 0; t < fireParticles.Length; t++) {

                            posParticle.X = this.Bullet[i].Position.X + 30;
                            posParticle.Y = this.Bullet[i].Position.Y - 20;
                            fireParticles[t].AddParticle(posParticle, Vector3.Zero);
                            posParticle.Y += 25;
                            fireParticles[t].AddParticle(posParticle, Vector3.Zero);
                            posParticle.Y += 25;
                            fireParticles[t].AddParticle(posParticle, Vector3.Zero);
                        }
                    }
                    if (this.Bullet[i].mustGoOverGround != 0)
                        this.Bullet[i].FollowGround(ref  grounds, gameTime, -5800f, cine, 1f);
                }
                // A projectile that has become inactive goes back to the pool here, and the
                // removal loop below drops it from Bullet.
                if (!this.Bullet[i].isActive)
                    offBullet.Add(this.Bullet[i]);
            }
            // Miss effects must be spawned before the removal loop, which drops every inactive
            // entry. Spike effects are raised 210 px above the spike's position.
            for (int i = 0; i < this.Bullet.Count; i++) {
                if (!this.Bullet[i].isActive)
                    if (this.Bullet[i].bulletAnimation == spearBulletAnimation)
                        cine.Add(this.Bullet[i].bulletMissAnimation, new Vector2(this.Bullet[i].Position.X,
                            this.Bullet[i].Position.Y - 210f), sprite, 1, 1f, Color.White);
                    else
                        cine.Add(this.Bullet[i].bulletMissAnimation, this.Bullet[i].Position, sprite, 1, 1f, Color.White);
            }

            //REMOVE ALL NOT NEEDED
            for (int i = this.Bullet.Count - 1; i >= 0; i--)
                if (P(this.Bullet[i]))
                    this.Bullet.RemoveAt(i);
        }
        //CHECK IF BLOCK CAN BE USED FOR  COLLISIONS 
        public bool checkForBlock(Weapon b) {
            // True when a ready weapon lies right of the boss within 170 px and below its top edge
            // within 250 px.
            if (b.isActiveAndReady() && position.X < b.Position.X && Math.Abs(position.X - b.Position.X) <= 170
                  && b.Position.Y > position.Y && Math.Abs(b.Position.Y - position.Y) <= 250) {
                return true;
            }
            else
                return false;
        }
        //CHECK NAMED METHOD
        private bool checkForStopAnimation(Animation chosenAnimation) {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1) {
                return true;
            }
            return false;
        }

        //COLLISIONS WITH GROUND TILES
        public void HandleCollisions(GroundTile[] ground) {
            // isOnGround is cleared first, so it stays true only if a tile is matched on this
            // call.
            isOnGround = false;
            // Selects the tiles that overlap the foot span horizontally: a start point inside the
            // span, a tile covering the whole span, or an end point inside it.
            IEnumerable<GroundTile> gtNormal = ground.Where(u => (u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X) ||
                     (u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X) || (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X));
            foreach (GroundTile g in gtNormal) {
                // A linear tile gives the ground height at the left foot as pointA.Y + slope *
                // (LeftFoot.X - pointA.X).
                float slope = (g.pointB.Y - g.pointA.Y) / (g.pointB.X - g.pointA.X);

                // The foot counts as touching if it is within 15 px above or below that rounded
                // height.
                if ((LeftFoot.Y >= Math.Round(g.pointA.Y + slope * (LeftFoot.X - g.pointA.X)) && LeftFoot.Y <= Math.Round(g.pointA.Y + slope * (LeftFoot.X - g.pointA.X)) + 15)
                     || (LeftFoot.Y <= Math.Round(g.pointA.Y + slope * (LeftFoot.X - g.pointA.X)) && LeftFoot.Y >= Math.Round(g.pointA.Y + slope * (LeftFoot.X - g.pointA.X)) - 15)) {
                    if ((LeftFoot.X < g.pointA.X && Math.Abs(slope) <= 0.5f && RightFoot.X > g.pointA.X && RightFoot.X <= g.pointB.X) ||
                           (LeftFoot.X >= g.pointA.X && LeftFoot.X <= g.pointB.X && RightFoot.X >= g.pointB.X) || (LeftFoot.X >= g.pointA.X && RightFoot.X <= g.pointB.X)) {
                        Velocity = new Vector2(velocity.X, 0f);
                        // The boss is snapped so that its feet sit on the line. For example, a
                        // tile from (20000, -9000) to (20200, -9020) has slope -0.1, giving a
                        // height of -9010 at foot X 20100, so Y becomes -9010 - 245 = -9255.
                        Position = new Vector2(Position.X, g.pointA.Y + slope * (LeftFoot.X - g.pointA.X) - Height);
                        // Flat tiles use pointA.Y directly, which keeps rounding from the slope
                        // formula out of the result.
                        if (g.pointA.Y == g.pointB.Y)
                            position.Y = g.pointA.Y - Height;
                        isOnGround = true;
                        break;
                    }
                }
            }
        }
        public override bool hasAdditiveWeapons() {
            return false;
        }

        //DRAW ADDITIVE WEAPONS
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) {
            // Only spikes inside the Y band -9750 to -9000 that are more than 200 px from the boss
            // horizontally are drawn here.
            foreach (Weapon b in this.Bullet)
                if (b.Position.Y > -9750f && b.Position.Y < -9000f && b.bulletAnimation != rockBulletAnimation && Math.Abs(Position.X - b.Position.X) > 200) {
                    //START SHADOW
                    spriteShadow.PlayAnimation(shadowAnimation);
                    posShadowSpike.X = b.position.X - 65;
                    posShadowSpike.Y = -9145f;
                    if (b.Position.X < 19900f) {
                        posShadowSpike.Y += 19900f - b.Position.X - (19900f - b.Position.X) / 2;
                    }
                    if (b.Position.X > 21320f) {
                        posShadowSpike.Y += b.Position.X - 21320f -
                            (b.Position.X - 21320f) / 2;
                    }
                    if (b.bulletAnimation != rockBulletAnimation)
                        b.Draw(sb, gameTime, isGameAnimatingSprites);
                }
        }

        //DRAW EVERYTHING
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) {
            // The walk animation is a fallback for the very first draw, before Update has picked
            // any animation.
            if (sprite.Animation == null)
                sprite.PlayAnimation(walkAnimation);
            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;
            Color c = Color.White;
            if (isGettinHit || isFreezed)
                c = deathColor;
            // A frozen boss is drawn cyan with its animation stopped, and without shadow,
            // projectiles or particles.
            if (isFreezed) {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0, 1.3f, flip, Color.Cyan, isGameAnimatingSprites);
            }
            else {
                //SHADOW
                c = new Color(0, 0, 0, 188);
                // The shadow copies the body's current animation and frame, so it matches the
                // body's pose.
                spriteShadow.Animation = sprite.Animation;
                spriteShadow.FrameIndex = sprite.FrameIndex;
                // The source rectangle treats frames as squares laid side by side, each as wide as
                // the texture is tall, and picks the current one.
                Rectangle rect = new Rectangle(spriteShadow.FrameIndex * spriteShadow.Animation.Texture.Height,
                      0, spriteShadow.Animation.Texture.Height, spriteShadow.Animation.Texture.Height);
                posShadow.X = position.X - 600f;
                if (isRockTransformed || isWaitingForKandar)
                    posShadow.X = position.X - 650f;
                posShadow.Y = position.Y + 270f;
                // Drawn in black at alpha 188, rotated -1.55 rad (about -89 degrees) and scaled
                // 0.15 by 1.9, so the body is laid flat along the ground. It shifts 50 px further
                // left in rock form and while waiting.
                sb.Draw(spriteShadow.Animation.Texture, posShadow, rect, c, -1.55f, Vector2.Zero,
                    new Vector2(0.15f, 1.9f), flip, 0f);

                //BULLET ROCKS
                if (rockColor == Color.Orange)
                    rockColor = Color.White;
                else
                    rockColor = Color.Orange;
                // Spikes in the same band as DrawAdditiveWeapon get a shadow at ground height
                // -9145. Past X 19900 on the left or 21320 on the right it drops by half the
                // overshoot: a spike at 19700 puts its shadow at -9045.
                foreach (Weapon b in this.Bullet) {
                    if (b.Position.Y > -9750f && b.Position.Y < -9000f && b.bulletAnimation != rockBulletAnimation && Math.Abs(Position.X - b.Position.X) > 200) {
                        //START SHADOW
                        spriteShadow.PlayAnimation(shadowAnimation);
                        posShadowSpike.X = b.position.X - 65;
                        posShadowSpike.Y = -9145f;
                        if (b.Position.X < 19900f) {
                            posShadowSpike.Y += 19900f - b.Position.X - (19900f - b.Position.X) / 2;
                        }
                        if (b.Position.X > 21320f)
                        {
                            posShadowSpike.Y += b.Position.X - 21320f - 
                                (b.Position.X - 21320f) / 2;
                        }
                        spriteShadow.Draw(gameTime, sb, posShadowSpike, 0, SpriteEffects.None, colorShadow, isGameAnimatingSprites);
                    }
                    
                    // Spikes are drawn before the body, so they appear behind it. A spike still at
                    // its start point is skipped.
                    if (b.bulletAnimation != rockBulletAnimation)
                        if (b.Position != b.startPositionPoint)
                            b.Draw(sb, gameTime, isGameAnimatingSprites); 

                }

                // While dying, the body has a 1 in 4 chance to be skipped each frame, which makes
                // it flicker. That early return also skips the rocks, ground shot and particle
                // camera below.
                if (isDying) {
                    sprite.Animation.mustAnimate = false;
                    c = Color.White;
                    if (n.Next(4) == 1)  {
                        return;
                    }
                }
                c = Color.White;
                // When poisoned, a violet tint gets new random red and blue values on each draw,
                // so the body shimmers.
                if (isPoisoned) {
                    deathColor = Color.DarkViolet;
                    deathColor.R = (byte)n.Next(120, 155);
                    deathColor.B = (byte)n.Next(180, 245);
                    c = deathColor;
                }
                if (isFlamed && isGettinHit) {
                    c = Color.Red;
                }
                // When burning, the green of the burn colour rises by 8 each draw and wraps to 0
                // after passing 100, cycling the tint.
                if (isBurning) {
                    burnColor.G += 8;
                    if (burnColor.G > 100)
                        burnColor.G = 0;
                    deathColor = burnColor;
                    c = deathColor;
                }
                // Walking away from facing, or turning into rock, uses the inverse draw of the
                // animation.
                if ((sprite.Animation == walkAnimation && direction != facing) || isTransformingInRock) {
                    sprite.DrawInverseAnimation(gameTime, sb, position, 0, 1.3f, flip, c, isGameAnimatingSprites);
                }
                else {
                    // c is for effects colors
                    if (sprite.FrameIndex < 0)
                        sprite.FrameIndex = 0;
                    // The frame index is clamped to the current animation's range, because move
                    // code can set indices that a shorter animation does not have.
                    if (sprite.FrameIndex > sprite.Animation.FrameCount - 1)
                        sprite.FrameIndex = sprite.Animation.FrameCount - 1;
                    sprite.Draw(gameTime, sb, position, 0, 1.3f, flip, c, isGameAnimatingSprites);
                }

                //BULLET ROCKS
                foreach (Weapon b in this.Bullet) {
                    // Rocks are drawn after the body, so they appear in front of it, in the
                    // flashing colour chosen earlier in this call.
                    if (b.bulletAnimation == rockBulletAnimation) {
                        b.color = rockColor;
                        b.Draw(sb, gameTime, isGameAnimatingSprites);
                    }
                }

                if (isGroundShotActive)
                    spriteGroundShot.Draw(gameTime, sb, groundShotPos, 0, 1.2f, flip, Color.White, isGameAnimatingSprites);

                //PARTICLES
                Matrix matrix = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, 0.0f);
                // The particle systems draw as separate components, so they get the same camera
                // translation and an orthographic projection of the viewport on every frame.
                GraphicsDevice device = sb.GraphicsDevice;
                Matrix projection = Matrix.CreateOrthographicOffCenter
                    (0, device.Viewport.Width, device.Viewport.Height, 0, 0, 1000);

                
                for (int i = 0; i < fireParticles.Length; i++)
                    fireParticles[i].SetCamera(matrix, projection);
            }
        }
    }
}
