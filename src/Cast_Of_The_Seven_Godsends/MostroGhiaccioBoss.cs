/*
 * Runs an ice boss that sits until released, wakes up, then paces a fixed stretch of ground
 * between x 26961 and 27800, cycling through a charge, a bomb volley, a spike-slash volley and a
 * breath of clouds, chosen by the action counter. Projectiles are pooled: offBullet holds idle
 * Weapon objects, the Shoot methods configure the head of that pool and move it into bombBullet,
 * cloudBullet or waveBullet, and UpdateWeapons moves deactivated ones back. Each frame Update
 * cancels projectiles hit by certain player weapons or by wind and moves the rest. It then either
 * plays the death, wait or wake-up sequence, or runs the active attack, freeze shake, contact and
 * bullet damage, ground snapping and walking. LoadContent must run before startUp and Update,
 * because it creates the animations, sounds, trajectories and filtered ground those use.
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
using System.IO;
using System.Reflection;

namespace Cast_Of_The_Seven_Godsends {
    /// <summary>
    /// Per-frame entry points are Update, Draw and DrawAdditiveWeapon; flags such as isDying,
    /// isWaitingForKandar, isFreezed, isPoisoned and hitPoints come from the Enemy base, while
    /// isWakingUp, the attack-phase flags and the projectile lists live here.
    /// </summary>
    class MostroGhiaccioBoss : Enemy {

        #region Vars

        private Animation waitAnimation;
        private Animation breathAnimation;
        private Animation dropAnimation;
        private Animation drop2Animation;
        private Animation wakeupAnimation;
        private Animation prepareSlashAnimation;
        private Animation slashAvantiAnimation;
        private Animation slashSpuntoniAnimation;
        private Animation walkAnimation;
        private Animation deathAnimation;
        private Animation shadowAnimation;
        private Animation snowBulletAnimation;
        private Animation cloudBulletAnimation;
        private Animation waveBulletAnimation;
        private Animation normalMissAnimation;
        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;

        public Weapon snowBallShot, waveShot;
        /// <summary>
        /// Ground tiles whose pointB.X is at least 24800, filtered once in LoadContent;
        /// HandleCollisions tests only these instead of the whole level's ground.
        /// </summary>
        private GroundTile[] groundLocal;
        private Vector2 posFire;

        public AnimationPlayer sprite;
        public AnimationPlayer spriteShadow;
        public AnimationPlayer spriteTesta;

        /// <summary>
        /// True for an inactive weapon; UpdateWeapons uses it in backward loops to prune the live
        /// projectile lists after their dead entries have been appended to offBullet.
        /// </summary>
        private readonly Predicate<Weapon> P = (item => !item.isActive);

        private readonly Predicate<Weapon> P1 = (item => !item.isActive);

        private Vector3 posParticle = Vector3.Zero;

        /// <summary>
        /// Body height in pixels, exposed as Height; the feet sit this far below position, so
        /// ground snapping puts position.Y at the tile's Y minus 245.
        /// </summary>
        private int dim = 245;

        /// <summary>
        /// Selects which attack timer GetActionToDo advances: 0 charge, 1 bombs, 2 slash, 3 clouds.
        /// Each attack method moves it on when its phase ends, and Update replaces any value above
        /// 3 with a random 0, 1 or 2.
        /// </summary>
        private int action = 0;

        /// <summary>
        /// Attack-phase flags: GetActionToDo raises isGoingToCharge and the three drop flags,
        /// PrepareToCharge turns isGoingToCharge into isCharging, and each attack method clears its
        /// own flag when done. Update calls the method of every raised flag, and walking stops
        /// while any of them is set.
        /// </summary>
        private bool isGoingToCharge = false,
                     isCharging = false,
                     isBackOffing = false,
                     isDroppingBombs,
                     isDroppingClouds,
                     isDroppingSlash;

        /// <summary>
        /// Each timeBefore* counts seconds of walking inside the action window until it passes its
        /// max, which starts the phase; each timeTo* measures how long the phase has run.
        /// timeBeforeShot paces shots inside a phase: with its 0.35 s max, a 3 s bomb phase fires
        /// roughly eight shots if the pool allows.
        /// </summary>
        private float timeBeforeCharge, maxTimeBeforeCharge = 3f,
                      timeBeforeDropBombs, maxTimeBeforeDropBombs = 2f,
                      timeBeforeDropClouds, maxTimeBeforeDropClouds = 2f,
                      timeBeforeDropSlash, maxTimeBeforeDropSlash = 2f,
                      timeBeforeShot, maxTimeBeforeShot = 0.35f,
                      timeToDropBombs, maxTimeToDropBombs = 3f,
                      timeToDropClouds, maxTimeToDropClouds = 5f,
                      timeToDropSlash, maxTimeToDropSlash = 3f;

        /// <summary>
        /// Frames spent in the current charge; the charge ends after more than 55 frames or once
        /// the slash animation passes frame 6, so at speed 10 it covers at most 560 px.
        /// </summary>
        private int chargeMove = 0, maxChargeMove = 55;

        private SoundEffect fireballSound;
        /// <summary>
        /// ShootBomb plays these in turn, advancing soundCounter 0, 1, 2, 3 and back to 0, so
        /// successive bomb shots each get their own instance.
        /// </summary>
        private SoundEffectInstance[] fireBallSoundInstance = new SoundEffectInstance[4];
        private int soundCounter = 0;

        private SpriteEffects flip;
        /// <summary>
        /// Frames walked since the last turn; Walk reverses direction once this exceeds 250. Charge
        /// sets it to -100, so the first leg after a charge lasts 351 frames.
        /// </summary>
        private int maxMoves = 0;
        /// <summary>
        /// Freeze jitter state: sFrz flips sign every frame and, on frames where it is not
        /// positive, vFrz flips and is added to X. From -4 and -1 the boss moves +4, holds, -4,
        /// holds, and so on, staying within 4 px.
        /// </summary>
        private float vFrz = -4f;
        private float sFrz = -1f;

        private Vector2 posShadow = Vector2.Zero;
        /// <summary>
        /// Aim point rebuilt each unfrozen frame in Update: the horizontal middle of the player's
        /// head plus 10, and the midpoint between head and left foot minus 50.
        /// </summary>
        private Vector2 dest = Vector2.Zero;

        public bool isWakingUp = false;

        /// <summary>
        /// offBullet is the idle pool, filled with 30 weapons by the constructor; the other three
        /// hold live projectiles of each attack. The Shoot methods move a weapon from the head of
        /// offBullet into one of them, and UpdateWeapons and startUp move it back.
        /// </summary>
        public List<Weapon> offBullet, bombBullet, cloudBullet, waveBullet;
        private Vector2 startBullet;

        /// <summary>
        /// Paths for bombs, loaded from embedded text files in LoadContent; ShootBomb picks one of
        /// the five at random and mirrors it by facing.
        /// </summary>
        public List<Vector2> traiettoriaTroll = new List<Vector2>(),
                             traiettoriaTrollLunga = new List<Vector2>(),
                             traiettoriaTrollMedia = new List<Vector2>(),
                             traiettoriaTrollMedia2 = new List<Vector2>(),
                             traiettoriaTrollBassa = new List<Vector2>();
        /// <summary>
        /// Paths for clouds; ShootCloud picks one of the four at random and mirrors it opposite to
        /// facing.
        /// </summary>
        public List<Vector2> traiettoriaNuvola1 = new List<Vector2>(),
                             traiettoriaNuvola2 = new List<Vector2>(),
                             traiettoriaNuvola3 = new List<Vector2>(),
                             traiettoriaNuvola4 = new List<Vector2>();
        /// <summary>
        /// Only the last of these has an initializer, so the first three stay null until
        /// LoadContent assigns all four.
        /// </summary>
        public List<Vector2> traiettoriaWave,
                             traiettoriaWave2,
                             traiettoriaWave3,
                             traiettoriaWave4 = new List<Vector2>();

        /// <summary>
        /// Lets the step sound fire at most every second frame: it is cleared when a step plays on
        /// walk frame 0 or 4 and set again on the next frame.
        /// </summary>
        private bool canPlayAudioStep = true;

        /// <summary>
        /// The hit animation of the killing blow, which Dies replays at random spots around the
        /// body during the death sequence.
        /// </summary>
        private Animation hitDieAnim;
        /// <summary>
        /// Seconds since dying began; Dies finishes the boss once this reaches maxTimeToDie.
        /// </summary>
        private float timeToDie = 0f;
        private float timeToPutHitDieAnim = 0f;
        private float maxTimeToDie = 3f;
        private float maxTimeToPutHitDieAnim = 0.5f;
        private Vector2 posHitDie = new Vector2(0, 0);

        /// <summary>
        /// Used for action choices, death-burst placement, draw flicker and picking the wave path;
        /// rnd drives bomb and cloud paths and spawn offsets.
        /// </summary>
        private static Random n = new Random();

        static Random rnd = new Random();

        private Color color;

        #endregion

        #region Properties

        /// <summary>
        /// Body height, fixed at dim (245); HandleCollisions subtracts it from the ground Y to
        /// place position.
        /// </summary>
        public int Height {
            get { return dim; }
        }

        public Vector2 Position {
            get {
                return position;
            }
            set {
                position = value;
            }
        }

        /// <summary>
        /// Point under the left of the body; both facings give the same point. Example: position
        /// (27800, 3970) gives (27870, 4215).
        /// </summary>
        public Vector2 LeftFoot {
            get {
                if (direction == 1)
                    return new Vector2(position.X + 70, position.Y + dim);
                else
                    return new Vector2(position.X + 70, position.Y + dim);
            }
        }

        /// <summary>
        /// Left foot plus 56 px; Charge compares the player's X with it to choose a direction, and
        /// HandleCollisions uses the span between the feet to pick tiles.
        /// </summary>
        public Vector2 RightFoot {
            get {
                if (direction == 1)
                    return new Vector2(position.X + 70 + 56, position.Y + dim);
                else
                    return new Vector2(position.X + 70 + 56, position.Y + dim);
            }
        }

        /// <summary>
        /// Arm box that hurts the player in Update and turns player bullets into misses in
        /// UpdateBulletCollision. During a charge or slash it sweeps from frame 3 on, 20 px outward
        /// and 10 px up per frame: facing left at frame 5 gives x = X - 220, y = Y + 110, size
        /// 180x30.
        /// </summary>
        public Rectangle CollisionBoxArm {
            get {
                if (facing == -1) {
                    if (isCharging || isDroppingSlash) {
                        if (sprite.FrameIndex < 3)
                            return new Rectangle((int) position.X - 60, (int) position.Y + 160, 180, 30);
                        else
                            return new Rectangle((int) position.X - 120 - sprite.FrameIndex * 20, (int) position.Y + 160 - sprite.FrameIndex * 10, 180, 30);
                    } else if (isDroppingBombs)
                        return new Rectangle((int) position.X - 140, (int) position.Y + 140, 180, 30);
                    else if (isDroppingClouds)
                        return new Rectangle((int) position.X - 60, (int) position.Y + 160, 180, 30);
                    else
                        return new Rectangle((int) position.X - 140, (int) position.Y + 160, 180, 30);
                } else {
                    if (isCharging || isDroppingSlash) {
                        if (sprite.FrameIndex < 3)
                            return new Rectangle((int) position.X - 40, (int) position.Y + 160, 180, 30);
                        else
                            return new Rectangle((int) position.X - 40 + sprite.FrameIndex * 20, (int) position.Y + 160 - sprite.FrameIndex * 10, 180, 30);
                    } else if (isDroppingBombs)
                        return new Rectangle((int) position.X - 40, (int) position.Y + 140, 180, 30);
                    else if (isDroppingClouds)
                        return new Rectangle((int) position.X - 100, (int) position.Y + 160, 180, 30);
                    else
                        return new Rectangle((int) position.X - 10, (int) position.Y + 160, 180, 30);
                }
            }
        }

        /// <summary>
        /// Thin 20x290 column along the boss's left edge, starting 50 px above position; used for
        /// contact damage and bullet misses.
        /// </summary>
        public Rectangle CollisionBoxBack {
            get { return new Rectangle((int) position.X, (int) position.Y - 50, 20, 290); }
        }

        public Rectangle CollisionBoxWall {
            get { return new Rectangle((int) position.X + 130, (int) position.Y + 40, 40, 200); }
        }

        /// <summary>
        /// Body box for contact damage and bullet misses; while charging it becomes a 140x160 box
        /// raised 40 px above position and pushed forward on the facing side.
        /// </summary>
        public Rectangle CollisionBoxToHit {
            get {
                if (facing == -1) {
                    if (isCharging)
                        return new Rectangle((int) position.X - 120, (int) position.Y - 40, 140, 160);
                    else
                        return new Rectangle((int) position.X, (int) position.Y + 100, 80, 150);
                } else {
                    if (isCharging) {
                        return new Rectangle((int) position.X + 20, (int) position.Y - 40, 140, 160);
                    } else
                        return new Rectangle((int) position.X, (int) position.Y + 100, 80, 150);
                }
            }
        }



        /// <summary>
        /// The only box where player bullets and the familiar's attack deal damage: a 100x80 box
        /// above position that drops by 50 px while charging or breathing clouds. Example: position
        /// (27000, 3970) facing left and idle gives (26960, 3840, 100, 80).
        /// </summary>
        public override Rectangle CollisionBox {
            get {
                if (facing == -1) {
                    if (isCharging || isDroppingClouds)
                        return new Rectangle((int) position.X - 40, (int) position.Y - 80, 100, 80);
                    else
                        return new Rectangle((int) position.X - 40, (int) position.Y - 130, 100, 80);
                } else {
                    if (isCharging || isDroppingClouds)
                        return new Rectangle((int) position.X - 80, (int) position.Y - 80, 100, 80);
                    return new Rectangle((int) position.X - 80, (int) position.Y - 130, 100, 80);
                }
            }
        }

        public Vector2 LeftHead {
            get { return new Vector2(position.X, position.Y); }
        }

        /// <summary>
        /// Depends on the current animation's RealFrameWidth, so sprite.Animation must be set
        /// before this is read.
        /// </summary>
        public Vector2 RightHead {
            get { return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y); }
        }

        #endregion

        /// <summary>
        /// Builds the sprite player and a pool of 30 inactive weapons. The animation fields are
        /// still unset here, but each Shoot method reassigns a weapon's animations on every launch,
        /// so pooled weapons get their visuals at fire time.
        /// </summary>
        public MostroGhiaccioBoss() {
            sprite = new AnimationPlayer();
            isInCycle = false;
            waveBullet = new List<Weapon>();

            // Create Bullets;
            offBullet = new List<Weapon>();
            bombBullet = new List<Weapon>();
            cloudBullet = new List<Weapon>();
            // Pool size caps how many boss projectiles can be live at once; when the pool is empty
            // the Shoot methods simply fire nothing.
            for (int i = 0; i < 30; i++) {
                offBullet.Add(new Weapon(Vector2.Zero, snowBulletAnimation, snowBulletAnimation, waveBulletAnimation));
                offBullet[offBullet.Count - 1].isActive = false;
            }
        }

        /// <summary>
        /// Loads the base animations first, then this boss's animations, sounds and trajectories;
        /// the ground filter comes last and only depends on the ground array passed in.
        /// </summary>
        public void LoadContent(ContentManager cm, GroundTile[] ground, Game game) {
            LoadAnimations(cm);
            waitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossSit"), 0.15f, true);
            breathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossBreath"), 0.1f, true);
            dropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossDrop"), 0.15f, true);
            drop2Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossDrop2"), 0.15f, true);
            // Wake-up and prepare-charge are the only non-looping body animations here; Update and
            // PrepareToCharge read their frame index or done flag to know when they have finished.
            wakeupAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossDropWakeup"), 0.15f, false);
            prepareSlashAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossPrepareCharge"), 0.15f, false);
            slashAvantiAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossSlashAvanti"), 0.1f, true);
            slashSpuntoniAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossSlashSpuntoni"), 0.1f, true);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossWalk"), 0.15f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/GhiaccioBossDiePart1"), 0.15f, true);

            shadowAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Ombra"), 0.15f, true);

            normalMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/MostroGhiaccio/AttaccoMostroghiaccioHit"), 0.05f, false);

            snowBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/PalladiGhiaccioPunte"), 0.15f, true);
            waveBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/Slash"), 0.08f, true);
            cloudBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/BossGhiaccio/Nuvoletta"), 0.1f, true);

            // Load common boss sounds.
            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();
            // Shared enemy bullet sound; four instances are made from it so ShootBomb can rotate
            // through them.
            fireballSound = WeaponAudioManager.CommonEnemyBulletSound2;

            for (int i = 0; i < fireBallSoundInstance.Length; i++) {
                fireBallSoundInstance[i] = fireballSound.CreateInstance();
            }

            // Wave traiett.
            traiettoriaTroll = loadWeaponTraiettoria("trTroll.txt", cm);
            traiettoriaTrollLunga = loadWeaponTraiettoria("trTrollLunga.txt", cm);
            traiettoriaTrollMedia = loadWeaponTraiettoria("trTrollMedia.txt", cm);
            traiettoriaTrollMedia2 = loadWeaponTraiettoria("trTrollMedia2.txt", cm);
            traiettoriaTrollBassa = loadWeaponTraiettoria("trTrollBassa.txt", cm);

            //Cloud traiett 
            traiettoriaNuvola1 = loadWeaponTraiettoria("trNuvolaGelo.txt", cm);
            traiettoriaNuvola2 = loadWeaponTraiettoria("trNuvolaGelo2.txt", cm);
            traiettoriaNuvola3 = loadWeaponTraiettoria("trNuvolaGelo3.txt", cm);
            traiettoriaNuvola4 = loadWeaponTraiettoria("trNuvolaGelo4.txt", cm);

            //Wave traiett
            traiettoriaWave = loadWeaponTraiettoria("trWaveGhiaccioBoss.txt", cm);
            traiettoriaWave2 = loadWeaponTraiettoria("trWaveGhiaccioBoss2.txt", cm);
            traiettoriaWave3 = loadWeaponTraiettoria("trWaveGhiaccioBoss3.txt", cm);
            traiettoriaWave4 = loadWeaponTraiettoria("trWaveGhiaccioBoss4.txt", cm);

            // Keeps tiles whose right end lies at x 24800 or beyond, which covers the boss's
            // walking range of 26961 to 27800.
            groundLocal = ground.Where(i => i.pointB.X >= 24800).ToArray();
        }

        /// <summary>
        /// Reads an embedded resource named with the traiettorie prefix plus the file name, one
        /// "x,y" pair per line. Single.Parse uses the current culture; a line without a comma
        /// throws IndexOutOfRangeException, an empty line throws FormatException, and a missing
        /// resource makes the StreamReader constructor throw.
        /// </summary>
        public List<Vector2> loadWeaponTraiettoria(string fileTraiet, ContentManager cm) {
            List<Vector2> pts = new List<Vector2>();
            TextReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Cast_Of_The_Seven_Godsends.traiettorie." + fileTraiet));

            string currentLine;
            while ((currentLine = reader.ReadLine()) != null) {
                string[] splittedLine = currentLine.Split(new char[] { ',' });
                float x = Single.Parse(splittedLine[0]);
                float y = Single.Parse(splittedLine[1]);
                pts.Add(new Vector2(x, y));
            }
            reader.Close();
            reader.Dispose();
            return pts;
        }

        public override void Unloadcontent(Game game) { }

        public override void ShutSounds() { }

        /// <summary>
        /// Resets the boss to its starting state: right end of its range at (27800, 4215), facing
        /// left, 600 HP, waiting for the player, action 0. Call after LoadContent, since it relies
        /// on the projectile lists being filled and the pool ready.
        /// </summary>
        public void startUp() {
            StartUp();
            timeToDie = 0f;
            timeToPutHitDieAnim = 0f;
            isDying = false;
            isBoss = true;
            isMidBoss = false;
            isBossBeaten = false;
            isWaitingForKandar = true;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            isDead = false;
            position = new Vector2(27800f, 4215f);
            facing = -1;
            direction = -1;
            hitPoints = 600f;
            isHitting = false;
            isFreezed = false;
            isGettinHit = false;
            vFrz = -4f;
            sFrz = -1f;
            action = 0;
            speed = 10f;
            // Starting at the 3 s max means the first frame walked inside the action window pushes
            // it past the strict > test, so the fight opens with a charge.
            timeBeforeCharge = 3f;
            timeBeforeDropBombs = 0f;
            timeBeforeDropClouds = 0f;
            timeBeforeDropSlash = 0f;
            timeBeforeShot = 0f;
            timeToDropBombs = 0f;
            timeToDropClouds = 0f;
            timeToDropSlash = 0f;
            isGoingToCharge = false;
            isCharging = false;
            isBackOffing = false;
            chargeMove = 0;

            // Backward loops so RemoveAt does not skip entries; every live projectile is
            // deactivated and returned to the pool.
            for (int i = bombBullet.Count - 1; i >= 0; i--) {
                bombBullet[i].isActive = false;
                offBullet.Add(bombBullet[i]);
                bombBullet.RemoveAt(i);
            }
            for (int i = cloudBullet.Count - 1; i >= 0; i--) {
                cloudBullet[i].isActive = false;
                offBullet.Add(cloudBullet[i]);
                cloudBullet.RemoveAt(i);
            }
            for (int i = waveBullet.Count - 1; i >= 0; i--) {
                waveBullet[i].isActive = false;
                offBullet.Add(waveBullet[i]);
                waveBullet.RemoveAt(i);
            }
        }

        /// <summary>
        /// Moves 300 px per second scaled by frame time: at 60 fps that is 5 px per frame, a third
        /// of that when poisoned, and nothing when winded. After more than 250 frames it turns
        /// round and nudges the walk frame forward.
        /// </summary>
        public override void Walk(GameTime gameTime) {
            isWalking = true;
            if (maxMoves > 250) {
                direction *= -1;
                maxMoves = 0;
                sprite.FrameIndex += 1;
            }
            maxMoves++;

            velocity.X = 300 * (float) gameTime.ElapsedGameTime.TotalSeconds;
            if (isPoisoned)
                velocity.X /= 3f;

            position.X += velocity.X * direction * (isWinded ? 0 : 1);
            sprite.PlayAnimation(walkAnimation);
        }

        /// <summary>
        /// Called every frame while isGoingToCharge is set; the charge starts only once the
        /// non-looping prepare animation has finished and reached frame 2 or later.
        /// </summary>
        public void PrepareToCharge() {
            sprite.PlayAnimation(prepareSlashAnimation);
            if (sprite.FrameIndex >= 2 && sprite.bAnimationDone) {
                isGoingToCharge = false;
                isCharging = true;
            }
        }

        /// <summary>
        /// A cloud is fired only on breath frame 4, and only once at least 0.35 s have built up
        /// since the last shot or since frame 6 reset the timer. After 5 s the phase ends and
        /// action goes to 4, which Update turns into a random 0 to 2.
        /// </summary>
        public void DropClouds(GameTime gt, Cinemation cine, AudioManager audio) {
            sprite.PlayAnimation(breathAnimation);

            timeBeforeShot += (float) gt.ElapsedGameTime.TotalSeconds;
            if (sprite.FrameIndex == 4 && timeBeforeShot >= maxTimeBeforeShot) {
                timeBeforeShot = 0f;
                ShootCloud(gt, cine, audio);
            }

            if (sprite.FrameIndex == 6)
                timeBeforeShot = 0f;

            timeToDropClouds += (float) gt.ElapsedGameTime.TotalSeconds;
            if (timeToDropClouds > maxTimeToDropClouds) {
                isDroppingClouds = false;
                timeToDropClouds = 0f;
                action++;
            }
        }

        /// <summary>
        /// Fires a bomb every 0.35 s regardless of animation frame. After 3 s the phase ends and
        /// action either becomes 2 or is incremented.
        /// </summary>
        public void DropBombs(GameTime gt, Cinemation cine, AudioManager audio) {
            sprite.PlayAnimation(drop2Animation);

            timeBeforeShot += (float) gt.ElapsedGameTime.TotalSeconds;
            if (timeBeforeShot >= maxTimeBeforeShot) {
                timeBeforeShot = 0f;
                ShootBomb(gt, cine, audio);
            }

            timeToDropBombs += (float) gt.ElapsedGameTime.TotalSeconds;
            if (timeToDropBombs > maxTimeToDropBombs) {
                isDroppingBombs = false;
                timeToDropBombs = 0f;
                if (n.Next(3) == 0)
                    action = 2;
                else
                    action++;
            }
        }

        /// <summary>
        /// The shot timer runs at half speed. A wave fires on frame 4 while the timer is still at
        /// or below 0.35 s; setting it to 0.35 s right away means the next frame's increment pushes
        /// it past the limit, so one wave leaves per pass through frame 4 until frame 6 resets it.
        /// After 3 s, one time in three action returns to 0 (charge), otherwise it advances to the
        /// cloud phase.
        /// </summary>
        public void DropSlash(GameTime gt, Cinemation cine, Vector2 kandarHitPos, AudioManager audio) {
            sprite.PlayAnimation(slashSpuntoniAnimation);

            timeBeforeShot += (float) gt.ElapsedGameTime.TotalSeconds / 2f;
            if (sprite.FrameIndex == 4 && timeBeforeShot <= maxTimeBeforeShot) {
                timeBeforeShot = maxTimeBeforeShot;
                ShootWave(gt, cine, kandarHitPos, audio);
            }

            if (sprite.FrameIndex == 6)
                timeBeforeShot = 0f;

            timeToDropSlash += (float) gt.ElapsedGameTime.TotalSeconds;
            if (timeToDropSlash > maxTimeToDropSlash) {
                isDroppingSlash = false;
                timeToDropSlash = 0f;
                if (n.Next(3) == 0)
                    action = 0;
                else
                    action++;
            }
        }

        /// <summary>
        /// Steers toward the player each frame by comparing with RightFoot and moves speed pixels
        /// per frame, not scaled by frame time, halved if poisoned. At the end it reverses
        /// direction and hops 100 px (50 poisoned, 0 winded) back, advances action toward bombs and
        /// sets maxMoves to -100.
        /// </summary>
        public void Charge(float posKandarX, GameTime gt) {
            sprite.PlayAnimation(slashAvantiAnimation);

            if (posKandarX < RightFoot.X)
                direction = -1;
            else
                direction = 1;

            float chargeSpeed = speed;
            if (isPoisoned) chargeSpeed /= 2f;
            position.X += chargeSpeed * direction;

            chargeMove++;
            if (chargeMove > maxChargeMove || sprite.FrameIndex > 6) {
                chargeMove = 0;
                isCharging = false;
                direction *= -1;
                int h = 100;
                if (isPoisoned) h /= 2;
                position.X += h * direction * (isWinded ? 0 : 1);

                action++;
                maxMoves = -100;
            }
        }

        /// <summary>
        /// Called by Update only while walking on the ground with X strictly between 27050 and
        /// 27700. It advances the timer for the current action and, once it passes its max (3 s for
        /// the charge, 2 s for the others), raises the phase flag; the slash and cloud cases also
        /// zero the shot timer so the phase starts with a fresh pacing.
        /// </summary>
        public void GetActionToDo(GameTime gt) {
            switch (action) {
                case 0:
                    if (!isCharging)
                        timeBeforeCharge += (float) gt.ElapsedGameTime.TotalSeconds;
                    if (timeBeforeCharge > maxTimeBeforeCharge) {
                        timeBeforeCharge = 0;
                        isGoingToCharge = true;
                    }
                    break;
                case 1:
                    if (!isDroppingBombs)
                        timeBeforeDropBombs += (float) gt.ElapsedGameTime.TotalSeconds;
                    if (timeBeforeDropBombs > maxTimeBeforeDropBombs) {
                        timeBeforeDropBombs = 0;
                        isDroppingBombs = true;
                    }
                    break;
                case 2:
                    if (!isDroppingSlash)
                        timeBeforeDropSlash += (float) gt.ElapsedGameTime.TotalSeconds;
                    if (timeBeforeDropSlash > maxTimeBeforeDropSlash) {
                        timeBeforeDropSlash = 0;
                        timeBeforeShot = 0;
                        isDroppingSlash = true;
                    }
                    break;
                case 3:
                    if (!isDroppingClouds)
                        timeBeforeDropClouds += (float) gt.ElapsedGameTime.TotalSeconds;
                    if (timeBeforeDropClouds > maxTimeBeforeDropClouds) {
                        timeBeforeDropClouds = 0;
                        timeBeforeShot = 0;
                        isDroppingClouds = true;
                    }
                    break;
            }
        }

        public override void Attack() { }

        /// <summary>
        /// Applies a familiar's attack box against CollisionBox, at most once until Update clears
        /// isGettinHit at the start of its next collision pass. The text shows damage times 10: a
        /// damage of 4 shows "-40". Reaching 0 HP while active starts dying and keeps hitAnimation
        /// for the death bursts.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio) {
            if (isWakingUp || isWaitingForKandar || isSpawning || isDying) return;
            // Enemy Hit By Weapon.
            if (CollisionCheckBox.Intersects(CollisionBox) && !isGettinHit) {
                isGettinHit = true;
                //Weapon damage is 10x then final implementation (multiply 1 by 10).
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0f);
                sHit.Clear();
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                if (hitPoints <= 0 && isActive) {
                    isDying = true;
                    foreach (Weapon a in bombBullet) {
                        a.isActive = true;
                    }
                    hitDieAnim = hitAnimation;
                }
            }
        }

        /// <summary>
        /// isFlamed is cleared on each call, so the flame tint lasts only through frames where a
        /// flaming bullet lands. Nothing is checked while waking, waiting, spawning or dying.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) {
            isFlamed = false;

            if (isWakingUp || isWaitingForKandar || isSpawning || isDying) return;
            float damageTaken;
            foreach (Weapon b in lb) {
                if (b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox)) {
                    if (!b.isEnemyPassable)
                        b.isActive = false;
                    isGettinHit = true;
                    //Weapon damage is 10x then final implementation (multiply 1 by 10).
                    damageTaken = b.damage;
                    if (b.armourKind == 5)
                        damageTaken *= 2;
                    else if (b.armourKind == 3)
                        damageTaken /= 2;
                    if (damageTaken < 1)
                        damageTaken = 1;
                    hitPoints -= damageTaken;
                    cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1f, Color.White, 0f);
                    if (b.isEnemyPassable) {
                        if (b.hitPassableSoundInstance != null)
                            audio.PlaySound(b.hitPassableSoundInstance);
                    } else
                        b.PlayHitSound(audio);

                    if (b.mustPoison && !isPoisoned) {
                        if (!isPoisoned) {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Violet, true, b.facing, true);
                        }
                        isPoisoned = true;
                    }

                    if (b.mustFlame) {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    if (b.mustBurn) {
                        if (!isBurning) {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Red, true, b.facing, true);
                        }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    if (b.damage > 0) {
                        kandar.scorePoints += ((int) damageTaken * 10) * (kandar.hasQuadrifoglio ? 2 : 1);
                        sHit.Clear();
                        sHit.Append("-" + ((int) damageTaken * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20), 5, Color.Red, true, b.facing, true);
                    }
                    // After the tint reset, a freezing bullet wins over an electric one, since its
                    // assignment comes last.
                    deathColor = Color.White;
                    if (b.mustElectric) deathColor = Color.LightBlue;
                    if (b.mustFreeze) deathColor = Color.Cyan;

                    // On death all live projectiles are switched off, and the killing bullet's hit
                    // animation is kept for Dies.
                    if (hitPoints <= 0 && isActive) {
                        isDying = true;
                        foreach (Weapon a in bombBullet) {
                            a.isActive = false;
                        }
                        foreach (Weapon a in cloudBullet) {
                            a.isActive = false;
                        }
                        foreach (Weapon a in waveBullet) {
                            a.isActive = false;
                        }
                        hitDieAnim = b.bulletHitAnimation;
                    }
                }
                // Bullets that strike the body, back or arm boxes count as misses: non-passable
                // ones stop and the miss animation and sound play.
                if (b.HitBox.Intersects(CollisionBoxToHit) || b.HitBox.Intersects(CollisionBoxBack) || b.HitBox.Intersects(CollisionBoxArm)) {
                    if (!b.isEnemyPassable)
                        b.isActive = false;

                    if (!b.isMagicWeapon || !b.isEnemyPassable)
                        cine.Add(b.bulletMissAnimation, b.Position, b.sprite, facing, b.scale, Color.White, 0f);
                    b.PlayMissSound(audio);
                }
            }
        }

        /// <summary>
        /// Order matters: wind and weapon cancels run first so removed projectiles are recycled by
        /// UpdateWeapons on the same frame, and only then is the boss state handled.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) {
            if (isWinded) {
                foreach (Weapon b in bombBullet) {
                    b.isActive = false;
                    cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White, 0f);
                }
                foreach (Weapon b in cloudBullet) {
                    b.isActive = false;
                    cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White, 0f);
                }
                foreach (Weapon b in waveBullet) {
                    b.isActive = false;
                    cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White, 0f);
                }
                // Wind lasts maxTimeToBeWinded seconds; every live projectile is wiped on each
                // winded frame.
                timeToBeWinded += (float) gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded) {
                    timeToBeWinded = 0;
                    isWinded = false;
                }
            }

            //Bomb bullets have been removed.
            foreach (Weapon b in lb) {
                // Only weapons whose name matches one of the listed codes (name 5 only when its
                // armourKind is not 4, 5, 7 or 8), or any weapon while winded, cancel enemy
                // projectiles they overlap. Winded bombs are removed even without overlap.
                if (isWinded || (b.name == 5 && b.armourKind != 7 && b.armourKind != 5 && b.armourKind != 4 && b.armourKind != 8) || b.name == 35 || b.name == 33 || b.name == 32 || b.name == 40 || b.name == 643) {
                    foreach (Weapon bullet in bombBullet) {
                        if (bullet.isActive) {
                            if (isWinded || bullet.HitBox.Intersects(b.HitBox)) {
                                bullet.isActive = false;
                                cine.Add(bullet.bulletHitAnimation, bullet.HitBoxPosition, bullet.sprite, direction, bullet.scale, Color.White, 0f);
                            }
                        }
                    }

                    foreach (Weapon bullet in cloudBullet) {
                        if (bullet.isActive) {
                            if (bullet.HitBox.Intersects(b.HitBox)) {
                                bullet.isActive = false;
                                cine.Add(bullet.bulletHitAnimation, bullet.HitBoxPosition, bullet.sprite, direction, bullet.scale, Color.White, 0f);
                            }
                        }
                    }

                    foreach (Weapon bullet in waveBullet) {
                        if (bullet.isActive) {
                            if (bullet.HitBox.Intersects(b.HitBox)) {
                                bullet.isActive = false;
                                cine.Add(bullet.bulletHitAnimation, bullet.HitBoxPosition, bullet.sprite, direction, bullet.scale, Color.White, 0f);
                            }
                        }
                    }

                }
            }

            UpdateWeapons(gameTime, cine, grounds, kandar);

            // Dying takes precedence, then waiting for the player, then waking; normal behaviour
            // runs only when none of these applies.
            if (isDying) {
                Dies(cine, audio, gameTime);
            } else if (isWaitingForKandar) {
                sprite.PlayAnimation(waitAnimation);
            } else if (isWakingUp) {
                sprite.PlayAnimation(wakeupAnimation);
                // Once the wake-up animation reaches frame 7 the boss starts walking and is lifted
                // to y 4190.
                if (sprite.FrameIndex >= 7) {
                    isWakingUp = false;
                    isWalking = true;
                    position.Y = 4190f;
                }
            } else {
                // Fixing coords..
                if (position.X > 27800) {
                    position.X = 27800f;
                    if (isWalking && !isCharging)
                        direction *= -1;
                }
                if (position.X < 26961) {
                    position.X = 26961f;
                    if (isWalking && !isCharging)
                        direction *= -1;
                }

                isCausingShakeCamera = false;
                // Bombs overlapping the player flag a hit here as well as in UpdateWeapons; these
                // bombs stay active after this check.
                foreach (Weapon b in bombBullet) {
                    if (b.HitBox.Intersects(kandar.HitBox) && !kandar.isGettingHit)
                        kandar.isGettingHit = true;
                }

                if (isGoingToCharge) {
                    PrepareToCharge();
                }
                if (isCharging)
                    Charge(kandar.Position.X, gameTime);

                if (isDroppingBombs) {
                    DropBombs(gameTime, cine, audio);
                }

                if (isDroppingClouds) {
                    DropClouds(gameTime, cine, audio);
                }

                if (isDroppingSlash) {
                    DropSlash(gameTime, cine, kandar.LeftHead, audio);
                }

                if (isFreezed) {
                    // The jitter runs only in the last third of the freeze, while freezeTime is
                    // below a third of MaxFreezeTime; both freeze timers count down and never go
                    // below 0.
                    if (freezeTime < MaxFreezeTime / 3f) {
                        if (sFrz <= 0f) {
                            vFrz *= -1f;
                            position.X += vFrz;
                        }
                        sFrz *= -1f;
                    }
                    if (freezeTime > 0f)
                        freezeTime = Math.Max(0f, freezeTime - (float) gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0f, blinkFreezeTimer - (float) gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0f)
                        isFreezed = false;
                } else {
                    // Restores animation that Draw stops while frozen.
                    sprite.Animation.mustAnimate = true;
                }

                if (!isFreezed) {
                    dest.X = (kandar.LeftHead.X + kandar.RightHead.X) / 2f;
                    dest.Y = ((kandar.LeftHead.Y + kandar.LeftFoot.Y) / 2f);
                    dest.X += 10;
                    dest.Y -= 50;
                    //Kandar is getting hit?
                    if (CollisionBoxToHit.Intersects(kandar.HitBox) || CollisionBoxArm.Intersects(kandar.HitBox) || CollisionBoxBack.Intersects(kandar.HitBox)) {
                        kandar.isGettingHit = true;
                    }
                }

                // Clearing this every frame means Draw's hit tint and the familiar's once-per-hit
                // guard only last until the next update.
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                HandleCollisions(groundLocal);

                // Falls a fixed 10 px per frame until HandleCollisions finds ground under the
                // feet.
                if (!isOnGround) {
                    position.Y += 10f;
                } else {
                    // Walking and action scheduling only happen on the ground with no attack,
                    // freeze, block or hit in progress; facing then tracks the player,
                    // independently of walking direction.
                    if (!isBlocking && !isHitting && !isFreezed && !isCharging && !isGoingToCharge && !isWaitingForKandar && !isDroppingBombs && !isDroppingClouds && !isDroppingSlash) {
                        facing = -1;
                        if (kandar.Position.X > Position.X)
                            facing = 1;
                        Walk(gameTime);
                        if (canPlayAudioStep) {
                            if (sprite.Animation == walkAnimation && (sprite.FrameIndex == 4 || sprite.FrameIndex == 0)) {
                                audio.PlaySound(WeaponAudioManager.CommonBossStepSoundInstance);
                                canPlayAudioStep = false;
                            }
                        } else
                            canPlayAudioStep = true;
                        // n.Next(3) never yields 3, so the cloud phase is reached only by
                        // advancing from the slash phase.
                        if (action > 3)
                            action = n.Next(3);
                        if (Position.X < 27700 && Position.X > 27050)
                            GetActionToDo(gameTime);
                    } else
                        isWalking = false;
                }

                if (isWaitingForKandar) {
                    sprite.PlayAnimation(waitAnimation);
                    sprite.FrameIndex = 1;
                    waitAnimation.mustAnimate = false;
                }
            }
        }

        /// <summary>
        /// Does nothing when poisoned, when the pool is empty, or when the pool's head is still
        /// active. Otherwise it launches a spinning snowball 40 px in front of position and 45 px
        /// above it, on one of five paths mirrored by facing, and steps it once so it moves this
        /// frame. Example: position (27400, 3970) facing left spawns at (27360, 3925).
        /// </summary>
        public void ShootBomb(GameTime gameTime, Cinemation cine, AudioManager audio) {
            if (isPoisoned) return;
            if (offBullet.Count > 0 && !offBullet[0].isActive) {
                offBullet[0].marginLeft = -22;
                offBullet[0].marginRight = 44;
                offBullet[0].marginTop = -22;
                offBullet[0].marginBottom = 44;
                offBullet[0].bulletAnimation = snowBulletAnimation;
                offBullet[0].bulletHitAnimation = snowBulletAnimation;
                offBullet[0].bulletMissAnimation = normalMissAnimation;
                offBullet[0].distanceToKeepOverGround = 100f;
                offBullet[0].margintToKeepGroundUp = 10;
                offBullet[0].margintToKeepGroundDown = 20;
                offBullet[0].marginToKeepLeftFootFollowGroundUp = 80f;
                offBullet[0].marginToKeepLeftFootFollowGroundDown = 80f;
                offBullet[0].velocityY = 0;
                offBullet[0].color = Color.SkyBlue;

                startBullet.X = Position.X + 40 * facing;
                startBullet.Y = Position.Y - 45;

                offBullet[0].StartUp(startBullet);
                offBullet[0].speed = 0.71f;
                offBullet[0].scale = 1.01f;
                offBullet[0].isRotatingFollowingAim = false;
                offBullet[0].isRotatingPerSe = true;
                offBullet[0].rotationDegree = 0.2f * facing;
                offBullet[0].isOnGround = false;
                offBullet[0].feelsGravity = false;
                offBullet[0].mustGoOverGround = 0;
                offBullet[0].timeToLive = 0;

                // rnd.Next(5) returns 0 to 4, so each of the five paths can be chosen.
                switch (rnd.Next(5)) {
                    case 0:
                        offBullet[0].loadTraiettoria(ref traiettoriaTroll, facing);
                        break;
                    case 1:
                        offBullet[0].loadTraiettoria(ref traiettoriaTrollBassa, facing);
                        break;
                    case 2:
                        offBullet[0].loadTraiettoria(ref traiettoriaTrollLunga, facing);
                        break;
                    case 3:
                        offBullet[0].loadTraiettoria(ref traiettoriaTrollMedia, facing);
                        break;
                    case 4:
                        offBullet[0].loadTraiettoria(ref traiettoriaTrollMedia2, facing);
                        break;
                }
                offBullet[0].isActive = true;
                offBullet[0].sprite.PlayAnimation(snowBulletAnimation);
                offBullet[0].Shoot(startBullet, facing, 0);
                offBullet[0].Move((float) gameTime.ElapsedGameTime.TotalSeconds, cine);
                bombBullet.Add(offBullet[0]);
                offBullet.RemoveAt(0);

                // Shoot Sound.
                audio.PlaySound(fireBallSoundInstance[soundCounter]);
                soundCounter++;
                if (soundCounter > fireBallSoundInstance.Length - 1)
                    soundCounter = 0;
            }
        }

        /// <summary>
        /// Same pool rules as ShootBomb. The cloud spawns at a random offset of -90 to 89 px in x
        /// and 100 to 1 px above position in y, and travels opposite to facing on one of four
        /// paths.
        /// </summary>
        public void ShootCloud(GameTime gameTime, Cinemation cine, AudioManager audio) {
            if (isPoisoned) return;
            if (offBullet.Count > 0 && !offBullet[0].isActive) {
                offBullet[0].marginLeft = -30;
                offBullet[0].marginRight = 45;
                offBullet[0].marginTop = -5;
                offBullet[0].marginBottom = 15;
                offBullet[0].bulletAnimation = cloudBulletAnimation;
                offBullet[0].bulletHitAnimation = cloudBulletAnimation;
                offBullet[0].bulletMissAnimation = normalMissAnimation;
                offBullet[0].distanceToKeepOverGround = 130f;
                offBullet[0].margintToKeepGroundUp = 10;
                offBullet[0].margintToKeepGroundDown = 20;
                offBullet[0].marginToKeepLeftFootFollowGroundUp = 80f;
                offBullet[0].marginToKeepLeftFootFollowGroundDown = 80f;
                offBullet[0].velocityY = 0;

                startBullet.X = Position.X + rnd.Next(-90, 90);
                startBullet.Y = Position.Y - 50 + rnd.Next(-50, 50);

                offBullet[0].StartUp(startBullet);
                offBullet[0].speed = 0.41f;
                offBullet[0].scale = 1.01f;
                offBullet[0].color = Color.SkyBlue;
                offBullet[0].isRotatingFollowingAim = false;
                offBullet[0].isRotatingPerSe = false;
                offBullet[0].isOnGround = false;
                offBullet[0].feelsGravity = false;
                offBullet[0].mustGoOverGround = 0;
                offBullet[0].timeToLive = 0;

                switch (rnd.Next(4)) {
                    case 0:
                        offBullet[0].loadTraiettoria(ref traiettoriaNuvola1, -facing);
                        break;
                    case 1:
                        offBullet[0].loadTraiettoria(ref traiettoriaNuvola2, -facing);
                        break;
                    case 2:
                        offBullet[0].loadTraiettoria(ref traiettoriaNuvola3, -facing);
                        break;
                    case 3:
                        offBullet[0].loadTraiettoria(ref traiettoriaNuvola4, -facing);
                        break;
                }
                offBullet[0].isActive = true;
                offBullet[0].sprite.PlayAnimation(cloudBulletAnimation);
                offBullet[0].Shoot(startBullet, -facing, 0);
                offBullet[0].Move((float) gameTime.ElapsedGameTime.TotalSeconds, cine);
                cloudBullet.Add(offBullet[0]);
                offBullet.RemoveAt(0);

                audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound3Instance);
            }
        }

        /// <summary>
        /// Same pool rules as ShootBomb. A triple-size wave spawns 100 px in front of position, 0
        /// to 99 px below it; when the player is within 300 px of CollisionBox.X the height is
        /// fixed at 50 px below position.
        /// </summary>
        public void ShootWave(GameTime gameTime, Cinemation cine, Vector2 kandarHitPos, AudioManager audio) {
            if (isPoisoned) return;
            if (offBullet.Count > 0 && !offBullet[0].isActive) {
                offBullet[0].marginLeft = -10;
                offBullet[0].marginRight = 10;
                offBullet[0].marginTop = -24;
                offBullet[0].marginBottom = 48;
                offBullet[0].bulletAnimation = waveBulletAnimation;
                offBullet[0].bulletHitAnimation = waveBulletAnimation;
                offBullet[0].bulletMissAnimation = normalMissAnimation;
                offBullet[0].distanceToKeepOverGround = 130f;
                offBullet[0].margintToKeepGroundUp = 10;
                offBullet[0].margintToKeepGroundDown = 20;
                offBullet[0].marginToKeepLeftFootFollowGroundUp = 80f;
                offBullet[0].marginToKeepLeftFootFollowGroundDown = 80f;
                offBullet[0].velocityY = 0;

                startBullet.X = Position.X + 100 * facing;
                startBullet.Y = Position.Y + rnd.Next(100);
                if (Math.Abs(kandarHitPos.X - CollisionBox.X) < 300)
                    startBullet.Y = Position.Y + 50;

                // Scale is set before StartUp here, while the other Shoot methods set it
                // afterwards.
                offBullet[0].scale = 3f;
                offBullet[0].StartUp(startBullet);
                offBullet[0].speed = 0.5f;
                offBullet[0].isRotatingFollowingAim = false;
                offBullet[0].isRotatingPerSe = false;
                offBullet[0].isOnGround = false;
                offBullet[0].feelsGravity = false;
                offBullet[0].mustGoOverGround = 0;
                offBullet[0].timeToLive = 0;

                int m = n.Next(4);
                if (m == 0)
                    offBullet[0].loadTraiettoria(ref traiettoriaWave, facing);
                else if (m == 1)
                    offBullet[0].loadTraiettoria(ref traiettoriaWave2, facing);
                else if (m == 2)
                    offBullet[0].loadTraiettoria(ref traiettoriaWave3, facing);
                else if (m == 3)
                    offBullet[0].loadTraiettoria(ref traiettoriaWave4, facing);

                offBullet[0].isActive = true;
                offBullet[0].color = Color.SkyBlue;
                offBullet[0].sprite.PlayAnimation(waveBulletAnimation);
                offBullet[0].Shoot(startBullet, facing, 0);
                offBullet[0].Move((float) gameTime.ElapsedGameTime.TotalSeconds, cine);
                waveBullet.Add(offBullet[0]);
                offBullet.RemoveAt(0);

                audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound3Instance);
            }
        }

        /// <summary>
        /// Runs three identical passes, for bombs, clouds and waves. Each projectile is moved by
        /// the elapsed milliseconds, cancelled by an active black-demon familiar it overlaps, and
        /// stopped on touching the player. Bombs and clouds are also dropped below y 5000. Dead
        /// ones are appended to offBullet with a miss effect, and a backward pass then removes them
        /// from the live list.
        /// </summary>
        private void UpdateWeapons(GameTime gameTime, Cinemation cine, GroundTile[] grounds, Player kandar) {
            for (int i = 0; i < bombBullet.Count; i++) {
                bombBullet[i].Move(gameTime.ElapsedGameTime.Milliseconds, cine);

                if (kandar.FamiglioBlackDemon.isActive) {
                    if (bombBullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox)) {
                        kandar.FamiglioBlackDemon.isSlashingBullets = true;
                        bombBullet[i].isActive = false;
                        cine.Add(bombBullet[i].bulletHitAnimation, bombBullet[i].HitBoxPosition, bombBullet[i].sprite, direction, bombBullet[i].scale, Color.White, 0f);
                    }
                }

                if (bombBullet[i].HitBox.Intersects(kandar.HitBox)) {
                    if (!kandar.isGettingHit)
                        kandar.isGettingHit = true;
                    bombBullet[i].isActive = false;
                }

                if (bombBullet[i].Position.Y >= 5000)
                    bombBullet[i].isActive = false;


                // Appending to offBullet inside the forward loop is harmless because it changes a
                // different list; the live list is pruned only after the loop.
                if (!bombBullet[i].isActive) {
                    offBullet.Add(bombBullet[i]);
                    cine.Add(bombBullet[i].bulletMissAnimation, bombBullet[i].Position, sprite, 1, 1f, Color.White, 0f);
                }
            }

            for (int i = bombBullet.Count - 1; i >= 0; i--)
                if (P(bombBullet[i])) bombBullet.RemoveAt(i);


            for (int i = 0; i < cloudBullet.Count; i++) {
                cloudBullet[i].Move(gameTime.ElapsedGameTime.Milliseconds, cine);

                if (kandar.FamiglioBlackDemon.isActive) {
                    if (cloudBullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox)) {
                        kandar.FamiglioBlackDemon.isSlashingBullets = true;
                        cloudBullet[i].isActive = false;
                        cine.Add(cloudBullet[i].bulletHitAnimation, cloudBullet[i].HitBoxPosition, cloudBullet[i].sprite, direction, cloudBullet[i].scale, Color.White, 0f);
                    }
                }

                if (cloudBullet[i].HitBox.Intersects(kandar.HitBox)) {
                    if (!kandar.isGettingHit)
                        kandar.isGettingHit = true;
                    cloudBullet[i].isActive = false;
                }

                if (cloudBullet[i].Position.Y >= 5000)
                    cloudBullet[i].isActive = false;

                if (!cloudBullet[i].isActive) {
                    offBullet.Add(cloudBullet[i]);
                    cine.Add(cloudBullet[i].bulletMissAnimation, cloudBullet[i].Position, sprite, 1, 1f, Color.White, 0f);
                }
            }

            for (int i = cloudBullet.Count - 1; i >= 0; i--)
                if (P(cloudBullet[i])) cloudBullet.RemoveAt(i);

            for (int i = 0; i < waveBullet.Count; i++) {
                waveBullet[i].Move(gameTime.ElapsedGameTime.Milliseconds, cine);

                if (kandar.FamiglioBlackDemon.isActive) {
                    if (waveBullet[i].HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox)) {
                        kandar.FamiglioBlackDemon.isSlashingBullets = true;
                        waveBullet[i].isActive = false;
                        cine.Add(waveBullet[i].bulletHitAnimation, waveBullet[i].HitBoxPosition, waveBullet[i].sprite, direction, waveBullet[i].scale, Color.White, 0f);
                    }
                }

                if (waveBullet[i].HitBox.Intersects(kandar.HitBox)) {
                    if (!kandar.isGettingHit)
                        kandar.isGettingHit = true;
                    waveBullet[i].isActive = false;
                }

                if (!waveBullet[i].isActive) {
                    offBullet.Add(waveBullet[i]);
                    cine.Add(waveBullet[i].bulletMissAnimation, waveBullet[i].Position, sprite, 1, 1f, Color.White, 0f);
                }
            }

            for (int i = waveBullet.Count - 1; i >= 0; i--)
                if (P(waveBullet[i])) waveBullet.RemoveAt(i);
        }

        /// <summary>
        /// True for an active, ready weapon lying to the right of position.X by at most 170 px and
        /// below position.Y by at most 250 px. Example: boss at (27000, 3970), weapon at (27100,
        /// 4100) gives true.
        /// </summary>
        public bool checkForBlock(Weapon b) {
            if (b.isActiveAndReady() && (position.X < b.Position.X && System.Math.Abs(position.X - b.Position.X) <= 170) && (b.Position.Y > position.Y && System.Math.Abs(b.Position.Y - position.Y) <= 250)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the sprite shows the last frame of the given animation, for example frame 7 of
        /// an 8-frame animation.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation) {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1) {
                return true;
            }
            return false;
        }

        #region Collision & Helpers

        /// <summary>
        /// Picks tiles overlapping the span between the feet, computes each tile's Y at LeftFoot.X
        /// from its slope, and accepts a tile when the foot is within 15 px of that line and the
        /// feet rest on it. The first match snaps position so the feet sit on the line, zeroes
        /// vertical velocity and ends the search. Example: flat tile at y 4460 with the foot at
        /// 4455 puts position.Y at 4460 - 245 = 4215.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground) {
            isOnGround = false;
            IEnumerable<GroundTile> rightGround = ground.Where(u => (u.pointA.X >= LeftFoot.X) && (u.pointA.X <= RightFoot.X) || (u.pointA.X <= LeftFoot.X) && (u.pointB.X >= RightFoot.X) || (u.pointB.X <= RightFoot.X) && (u.pointB.X >= LeftFoot.X));
            float slope;
            foreach (GroundTile a in rightGround) {
                slope = (a.pointB.Y - a.pointA.Y) / (a.pointB.X - a.pointA.X);
                if ((LeftFoot.Y >= (float) System.Math.Round(a.pointA.Y + slope * (LeftFoot.X - a.pointA.X)))
                    && LeftFoot.Y <= ((float) System.Math.Round(a.pointA.Y + slope * (LeftFoot.X - a.pointA.X)) + 15) ||
                    (LeftFoot.Y <= (float) System.Math.Round(a.pointA.Y + slope * (LeftFoot.X - a.pointA.X)))
                    && LeftFoot.Y >= ((float) System.Math.Round(a.pointA.Y + slope * (LeftFoot.X - a.pointA.X)) - 15)) {
                    // Three accepted placements: left foot before the tile's start on a gentle
                    // slope (|slope| at most 0.5) with the right foot on it, left foot on it with
                    // the right foot past its end, or both feet inside it.
                    if (((LeftFoot.X < a.pointA.X) && (System.Math.Abs(slope) <= 0.5f) && (RightFoot.X > a.pointA.X) && (RightFoot.X <= a.pointB.X))
                        || ((LeftFoot.X >= a.pointA.X) && (LeftFoot.X <= a.pointB.X) && (RightFoot.X >= a.pointB.X))
                        || ((LeftFoot.X >= a.pointA.X) && (RightFoot.X <= a.pointB.X))) {
                        Velocity = new Vector2(velocity.X, 0);
                        Position = new Vector2(Position.X, a.pointA.Y + slope * (LeftFoot.X - a.pointA.X)) - new Vector2(0, Height);
                        // On flat tiles the Y is set straight from the tile, skipping the slope
                        // product.
                        if (a.pointA.Y == a.pointB.Y)
                            position.Y = a.pointA.Y - Height;
                        isOnGround = true;
                        break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Every frame it switches off all live projectiles so UpdateWeapons returns them to the
        /// pool. For 3 s it adds hit bursts at random points from X - 130 to X + 159 and Y - 210 to
        /// Y + 159; with frame times under 0.5 s the timer check passes and resets every frame, so
        /// a burst and sound play each frame. Afterwards it plays the death animation, deactivates
        /// the boss and marks it beaten and dead.
        /// </summary>
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt) {
            isGettinHit = false;
            timeToDie += (float) gt.ElapsedGameTime.TotalSeconds;
            foreach (Weapon a in cloudBullet) {
                a.isActive = false;
            }

            foreach (Weapon a in waveBullet) {
                a.isActive = false;
            }

            foreach (Weapon a in bombBullet) {
                a.isActive = false;
            }

            if (timeToDie < maxTimeToDie) {
                timeToPutHitDieAnim += (float) gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim < maxTimeToPutHitDieAnim) {
                    timeToPutHitDieAnim = 0;
                    posHitDie.X = (position.X - 180) + n.Next(50, 340);
                    posHitDie.Y = (position.Y - 220) + n.Next(10, 380);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1f, Color.White, 0f);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            } else {
                cine.Add(deathAnimation, position, sprite, facing, 1.3f, deathColor, 0f);
                isActive = false;
                isBossBeaten = true;
                isDead = true;
                SteamAchievs.SetAchiev("ICE_BREAKER");
            }
        }

        /// <summary>
        /// True while any live projectile list is non-empty, so the caller knows there is something
        /// to pass to DrawAdditiveWeapon.
        /// </summary>
        public override bool hasAdditiveWeapons() {
            if (bombBullet.Count > 0 || cloudBullet.Count > 0 || waveBullet.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Draws nothing while dying; Dies is switching the projectiles off at that time.
        /// </summary>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) {
            if (isDying) return;
            foreach (Weapon a in bombBullet) {
                a.Draw(sb, gameTime, isGameAnimatingSprites);
            }
            foreach (Weapon a in cloudBullet) {
                a.Draw(sb, gameTime, isGameAnimatingSprites);
            }
            foreach (Weapon a in waveBullet) {
                a.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }

        /// <summary>
        /// Draws at scale 1.3, flipped when facing left. While dying, animation stops, the body is
        /// tinted with deathColor and about one frame in four (n.Next(4) == 1) is skipped, giving a
        /// flicker.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) {
            color = Color.White;

            #region Death

            if (isDying) {
                sprite.Animation.mustAnimate = false;
                color = deathColor;
                if (n.Next(4) == 1) return;
            }

            #endregion

            if (sprite.Animation == null) return;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            if (isGettinHit || isFreezed)
                color = deathColor;

            // A frozen boss is drawn cyan on a held frame, and projectiles are not drawn on those
            // frames.
            if (isFreezed) {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, 1.3f, flip, Color.Cyan, isGameAnimatingSprites);
            } else {
                color = new Color(0, 0, 0, 188);

                // The shadow player mirrors the body's current animation and frame.
                spriteShadow.Animation = this.sprite.Animation;
                spriteShadow.FrameIndex = this.sprite.FrameIndex;

                color = Color.White;

                foreach (Weapon a in bombBullet) {
                    a.Draw(sb, gameTime, isGameAnimatingSprites);
                }
                foreach (Weapon a in cloudBullet) {
                    a.Draw(sb, gameTime, isGameAnimatingSprites);
                }
                foreach (Weapon a in waveBullet) {
                    a.Draw(sb, gameTime, isGameAnimatingSprites);
                }

                if (isFlamed) {
                    color = Color.Red;
                    deathColor = Color.Red;
                }

                // Byte arithmetic wraps in the default unchecked context, so the green channel
                // cycles: 240 + 18 becomes 2.
                if (isBurning) {
                    burnColor.G += 18;
                    deathColor = burnColor;
                    color = deathColor;
                }

                // Poison is applied last, so its randomly shifting violet overrides the burn and
                // flame tints.
                if (isPoisoned) {
                    deathColor = Color.DarkViolet;
                    deathColor.R = (byte) n.Next(120, 155);
                    deathColor.B = (byte) n.Next(180, 245);
                    color = deathColor;
                }

                // When walking away from the direction it faces, the walk animation is played
                // backwards. Otherwise the frame index is clamped to the animation's range before
                // drawing.
                if (sprite.Animation == walkAnimation && direction != facing) {
                    sprite.DrawInverseAnimation(gameTime, sb, position, 0f, 1.3f, flip, color, isGameAnimatingSprites);
                } else {
                    if (sprite.FrameIndex < 0) sprite.FrameIndex = 0;
                    if (sprite.FrameIndex > sprite.Animation.FrameCount - 1) sprite.FrameIndex = sprite.Animation.FrameCount - 1;

                    sprite.Draw(gameTime, sb, position, 0f, 1.3f, flip, color, isGameAnimatingSprites);
                }
            }
        }
    }
}
