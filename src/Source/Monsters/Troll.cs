/*
 * Drives one troll enemy that drops in from above at a random X, lands on ground tiles, turns
 * toward the player and periodically throws a rock. LoadContent fills the animations, the death
 * sound and five trajectory lists, and startUp resets the per-spawn state and difficulty values
 * before the game loop starts calling Update and Draw. Each Update frame moves the rock in flight
 * and tests it against the player and the player's weapons. It then handles the black-hole pull,
 * the death sequence or the normal freeze, throw timing and hit logic, and finally falling and
 * ground snapping. The single trollShot field, together with timeBeforeShot, isHitting and
 * canThrow, makes throws come one at a time, each at a fixed animation frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using System.Reflection;


namespace Cast_Of_The_Seven_Godsends
{
    class Troll : Enemy
    {

        #region Attributes
        /// <summary>
        /// Static, so every troll shares one generator seeded from the clock ticks cut to an int.
        /// It drives spawn X, trajectory choice, death-spark offsets, the poison tint flicker and
        /// the dying blink.
        /// </summary>
        private static Random n = new Random((int)DateTime.Now.Ticks);

        public Animation idleAnimation;
        public Animation walkAnimation;
        public Animation hitAnimation;
        public Animation blockAnimation;
        public Animation blockDownAnimation;
        public Animation deathAnimation;
        /// <summary>
        /// The body's animation player. Attack, CollisionBox and checkForStopAnimation all read its
        /// FrameIndex, so their result depends on which animation is playing at that moment.
        /// </summary>
        public AnimationPlayer sprite;
        public SoundEffect trollHitDiesSound;
        public SoundEffectInstance trollHitDiesSoundInstance;
        public Animation bulletRocciaAnimation;
        public Animation bulletTroncoAnimation;
        AnimationPlayer shadowSprite;
        AnimationPlayer shotSprite;
        
        /// <summary>
        /// The troll's only projectile. Shoot returns at once while it is active, so at most one
        /// rock is in flight per troll.
        /// </summary>
        public Weapon trollShot;
        bool isShooting;
        /// <summary>
        /// Counts down in Update while the troll is idle. Once it drops below zero a new throw
        /// cycle starts and it is reloaded from minTimeBeforeShot.
        /// </summary>
        float timeBeforeShot;
        int maxMoves;

        /// <summary>
        /// Rock speed for the current difficulty, copied into trollShot.speed at each throw.
        /// </summary>
        private float spd = 0;

        /// <summary>
        /// rotation and scale change only while the troll is being pulled into a black hole, and
        /// startUp puts them back to 0 and 1.
        /// </summary>
        private float rotation = 0;
        private float scale = 1f;

        Vector2 shadowPos = Vector2.Zero;

        #endregion

        /// <summary>
        /// Needs trollShot to exist already, which the constructor sees to, because this method
        /// writes the rock's flight, hit and miss animations onto it.
        /// </summary>
        public void LoadContent(ContentManager cm)
        {
            LoadAnimations(cm);

            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/Troll_Breath"), 0.22f, true);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/Troll_Drop"), 0.15f, true);

            // Shares its texture with walkAnimation but does not loop, so the throw cycle can end
            // when checkForStopAnimation sees its last frame.
            hitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/Troll_Drop"), 0.15f, false);

            blockAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/Troll_Para"), 0.1f, false);
            blockDownAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/Troll_ParaDown"), 0.06f, false);

            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/Troll_Death"), 0.1f, false);

            bulletRocciaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/TrollMasso"), 0.15f, true);
            trollShot.bulletAnimation = bulletRocciaAnimation;
            trollShot.bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/TrollMassoFrantumi"), 0.15f, false);
            trollShot.bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Troll/RocciaLancioFade"), 0.05f, false);

            trollHitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            // One instance is reused for every death spark, so each PlaySound call in Dies goes to
            // this same instance.
            trollHitDiesSoundInstance = trollHitDiesSound.CreateInstance();

            // The trajectories come from resources embedded in the assembly, not through the
            // ContentManager, and each one replaces the empty list created by its field
            // initializer.
            traiettoriaTroll = loadWeaponTraiettoria("trTroll.txt", cm);
            traiettoriaTrollLunga = loadWeaponTraiettoria("trTrollLunga.txt", cm);
            traiettoriaTrollMedia = loadWeaponTraiettoria("trTrollMedia.txt", cm);
            traiettoriaTrollMedia2 = loadWeaponTraiettoria("trTrollMedia2.txt", cm);
            traiettoriaTrollBassa = loadWeaponTraiettoria("trTrollBassa.txt", cm);
        
        }

        public Troll()
        {
            sprite = new AnimationPlayer();
            isInCycle = false;

            // The rock starts inactive at the origin with provisional margins, and Shoot sets new
            // margins on every throw.
            trollShot = new Weapon( new Vector2(0, 0), bulletRocciaAnimation, bulletRocciaAnimation, bulletRocciaAnimation);
            trollShot.isActive = false;
            trollShot.marginLeft = -27;
            trollShot.marginRight = 54;
            trollShot.marginTop = -20;
            trollShot.marginBottom = 40;
        
        }

        public override void ShutSounds() {}

        /// <summary>
        /// Each list is a sequence of path points that Shoot hands to trollShot.loadTraiettoria
        /// together with the current direction.
        /// </summary>
        public List<Vector2> traiettoriaTroll = new List<Vector2>(14);
        public List<Vector2> traiettoriaTrollLunga = new List<Vector2>(14);
        public List<Vector2> traiettoriaTrollMedia = new List<Vector2>(14);
        public List<Vector2> traiettoriaTrollMedia2 = new List<Vector2>(14);
        public List<Vector2> traiettoriaTrollBassa = new List<Vector2>(14);

        /// <summary>
        /// Reads the named embedded resource one line at a time and expects each line to read
        /// "x,y". The first two comma-separated fields are parsed as floats with the current
        /// culture, so the line "12.5,-3" becomes Vector2(12.5, -3). An empty resource gives an
        /// empty list. A line with no comma throws IndexOutOfRangeException, and a resource that is
        /// not found leaves the stream null, so the StreamReader constructor throws.
        /// </summary>
        public List<Vector2> loadWeaponTraiettoria(string fileTraiet, ContentManager cm)
        {
            var tr = new List<Vector2>();
            TextReader txrdr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"Cast_Of_The_Seven_Godsends.traiettorie." + fileTraiet));
            string s;
            while ((s = txrdr.ReadLine()) != null)
            {
                String[] ris = s.Split(',');
                float x = float.Parse(ris[0]), y = float.Parse(ris[1]);
                tr.Add(new Vector2(x, y));
            }
            txrdr.Close();
            txrdr.Dispose();

            return tr;
        }


        /// <summary>
        /// Call once per spawn, after LoadContent. It runs the base reset and then puts every
        /// status flag, timer and hit point of this troll back to its start value.
        /// </summary>
        public void startUp(Difficulty difficulty)
        {
            StartUp();
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            
            rotation = 0;
            scale = 1f;

            isDying = false;
            isEnemyActive = true;

            timeToDie = 0;
            timeToPutHitDieAnim = 0;

            isOnGround = false;

            // Starting high above the level means isOnGround stays false, so Update's falling
            // branch moves the troll down until HandleCollisions finds a tile under it.
            position.Y = -700;

            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;

            n.Next();
            // The upper bound of Next is excluded, so the spawn X lies in [8240, 13536).
            position = new Vector2(n.Next(8240, 13536), position.Y);
            facing = -1;
            direction = -1;

            hitPoints = 50;
            isHitting = false;

            isFreezed = false;
            // Puts back the start phase of the shake used near the end of a freeze.
            vFrz = -4f;
            sFrz = -1f;

            // The Normal values are speed 13 and a 0.7 s delay. Easy lowers them to 10 and 1.5 s,
            // and Hard raises the speed to 15 with 0.3 s. Any other difficulty keeps the Normal
            // values.
            spd = 13f;

            minTimeBeforeShot = 0.7f;

            switch (difficulty)
            {
                case Difficulty.Easy: spd = 10f; minTimeBeforeShot = 1.5f; break;
                case Difficulty.Normal: break;
                case Difficulty.Hard: spd = 15f; minTimeBeforeShot = 0.3f;  break;
                default: break;
            }

            // The first throw cycle can begin only after a full delay of countdown has passed.
            timeBeforeShot = minTimeBeforeShot;
        }



        /// <summary>
        /// Only plays the idle animation, so the troll never moves sideways by itself.
        /// </summary>
        public override void Walk(GameTime gameTime) { sprite.PlayAnimation(idleAnimation); }
        public override void Attack() {}
        public override void Unloadcontent(Game game) {}

        /// <summary>
        /// Update calls this every frame while isHitting is set. The first zone is a straight
        /// throw: the player within 250 px vertically, and for direction -1 dest.X no more than 600
        /// to the left (anything to the right also passes), mirrored for +1. For example, a troll
        /// at X 1000 facing -1 and a player at 550 give 450 &lt;= 600. The second zone is a drop:
        /// the player below by up to 550 px with X within 90 of position.X + 90. In either zone the
        /// rock leaves only on frame 2, and only once because canThrow is cleared.
        /// </summary>
        public void Attack(GameTime gameTime, Vector2 dest, Cinemation cine)
        {
            // Keeps the countdown full for as long as the throw animation runs.
            timeBeforeShot = minTimeBeforeShot;

            if ((direction == -1 && position.X - dest.X <= 600 && Math.Abs(position.Y - dest.Y) <= 250) ||
                (direction == +1 && position.X - dest.X >= -600 && Math.Abs(position.Y - dest.Y) <= 250))
            {
                sprite.PlayAnimation(hitAnimation);

                if (sprite.FrameIndex == 2 && canThrow)
                {
                    Shoot(gameTime, dest, true, cine);
                    canThrow = false;
                }
            }
            else if (Math.Abs(position.X + 90 - dest.X) <= 90 && dest.Y - position.Y > 0 && dest.Y - position.Y <= 550)
            {
                sprite.PlayAnimation(hitAnimation);
                if (sprite.FrameIndex == 2 && canThrow)
                {
                    Shoot(gameTime, dest, false, cine);
                    canThrow = false;
                }
            }

        }


        /// <summary>
        /// Does nothing while a rock is already active. Otherwise it resets the rock at the launch
        /// point and picks its path from the vertical gap to the target. A gap of 550 or more picks
        /// one of two long paths at random. A gap from 250 up to 550 picks one of the two medium
        /// paths. A gap below 250 picks one of three. A gap of exactly 550 falls in the first band
        /// and exactly 250 in the middle one, so a gap of 400 takes a medium path.
        /// </summary>
        public void Shoot(GameTime gameTime, Vector2 dest, bool sparaDritto, Cinemation cine)
        {
            if (trollShot.isActive) return;

            shotSprite.FrameIndex = 0;
            trollShot.StartUp(SlimePos);
            trollShot.isRotatingFollowingAim = false;
            trollShot.speed = spd;
            trollShot.origin.X = 32;
            trollShot.origin.Y = 32;
            trollShot.mustDrawMissWhenEndsPath = true;

            if (sparaDritto)
            {
                if (Math.Abs(position.Y - dest.Y) >= 550)
                {
                    if (n.Next(2) == 1)
                    trollShot.loadTraiettoria(ref traiettoriaTroll, direction);
                    else trollShot.loadTraiettoria(ref traiettoriaTrollLunga, direction);
                }
                else if (Math.Abs(position.Y - dest.Y) >= 250 && Math.Abs(position.Y - dest.Y) <= 550)
                {
                    // This medium path also slows the rock to speed 10 and moves its origin down
                    // to Y 50.
                    if (n.Next(2) == 1)//Alzata verso il Troll, piu lunga
                    {
                        trollShot.loadTraiettoria(ref traiettoriaTrollMedia, direction);
                        trollShot.speed = 10;
                        trollShot.origin.Y = 50;
                    }
                    else//Alzata verso il Troll, piu corta
                    trollShot.loadTraiettoria(ref traiettoriaTrollMedia2, direction);
                }
                else if (Math.Abs(position.Y - dest.Y) <= 250)
                {
                    // Each of the three paths has a one in three chance.
                    int tr = n.Next(3);

                    if (tr == 0)//Alzata verso il Troll, piu lunga
                    {
                        trollShot.loadTraiettoria(ref traiettoriaTrollMedia, direction);
                        trollShot.speed = 10;
                        trollShot.origin.Y = 50;
                    }
                    else if (tr == 1)//Alzata verso il Troll, piu corta
                        trollShot.loadTraiettoria(ref traiettoriaTrollMedia2, direction);
                    else //Verso il basso
                        trollShot.loadTraiettoria(ref traiettoriaTrollBassa, direction);
                }
            }
            else
                trollShot.loadTraiettoria(new Vector2(0, 700), direction, 1);

            // Sets the margins this throw uses for the rock's hit box, replacing the ones set in
            // the constructor.
            trollShot.isActive = true;
            trollShot.sprite.PlayAnimation(trollShot.bulletAnimation);

            trollShot.marginLeft = -20;
            trollShot.marginTop = -20;
            trollShot.marginRight = 40;
            trollShot.marginBottom = 40;

            // A dropped rock starts straight above the target. The launch Y stays the one that the
            // SlimePos getter wrote into slimePos when StartUp was called above.
            if (!sparaDritto)
            {
                slimePos.X = dest.X;
            }
            trollShot.Shoot(slimePos, direction, 1);
            // Moves the rock once right away, so it already advances on the frame it is thrown.
            trollShot.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

            isShooting = false;
            // Update reads the shot state and new cycles need !trollShot.isActive, so the next
            // throw waits for this rock to end.
            timeBeforeShot = 0;

        }

        /// <summary>
        /// Applies damage on every call in which the box overlaps the troll, since nothing here
        /// guards against repeats. It shows the damage times ten as a red popup and plays the given
        /// sound. Once hit points reach zero while the troll is active, it starts dying and keeps
        /// this hit animation for the death sparks.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying) return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;

                hitPoints -= damage;

                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White);
                sHit.Clear();
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red);

                audio.PlaySound(hitSoundI);
                if (hitPoints <= 0 && isActive)
                {
                    isDying = true;
                    hitDieAnim = hitAnimation;
                }
            }
        }

        /// <summary>
        /// Handles every ready weapon in lb that overlaps the troll's box. The troll blocks when it
        /// is not winded, poisoned, frozen or mid-throw, the weapon is not block-passable, and the
        /// weapon's directionX differs from the troll's direction. A blocked weapon is used up and
        /// shows its miss effect. Any other overlap deals damage and can apply status effects.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isDying) return;
            foreach (Weapon b in lb)
            {
                if (checkForBlock(b))
                {
                    if (!isWinded && !isPoisoned && !isFreezed && !b.isEnemyBlockPassable && !isHitting && b.directionX != direction)
                    {
                        isBlocking = true;
                        // A directionY of -1 picks the low block animation.
                        if (b.directionY == -1)
                        sprite.PlayAnimation(blockDownAnimation);
                        else sprite.PlayAnimation(blockAnimation); 

                        cine.Add(b.bulletMissAnimation, b.Position, b.sprite, facing, b.scale, Color.White);
                        b.PlayMissSound(audio);
                        b.isActive = false;
                    }
                    else
                    {
                        // Passable weapons stay active, so they can hit again on later frames
                        // while they still overlap.
                        if (!b.isEnemyPassable) b.isActive = false;
                        isGettinHit = true;
                        hitPoints -= b.damage;
                        
                        cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, b.scale, Color.White);

                        if (b.isEnemyPassable) { if (b.hitPassableSoundInstance != null) audio.PlaySound(b.hitPassableSoundInstance); }
                        else b.PlayHitSound(audio);
                        if (b.damage > 0)
                        {
                            // The score is the damage, cut to an int, times ten, and doubled with
                            // the clover. Damage 3 gives 30, or 60 with the clover.
                            kandar.scorePoints += (int)b.damage * 10 * ((kandar.hasQuadrifoglio) ? 2 : 1);
                            sHit.Clear();
                            sHit.Append("-" + (int)b.damage * 10 );
                            txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20), 5f, Color.Red, true, b.facing, true);
                        }

                        // Reset to white on each hit, then set by the effects below in order.
                        // Electric is checked last, so it wins over a red from flame or burn.
                        deathColor = Color.White;
                        if (b.mustFlame) { isFlamed = true; deathColor = Color.Red; }
                        if (b.mustBurn)
                        {
                            // The text popup shows only when the status is first applied, not on
                            // repeat hits.
                            if (!isBurning)
                            {
                                strEffect.Clear();
                                strEffect.Append("BURNING!");
                                txtToDraw.Add(strEffect, 1.0f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20f, Color.Red, true, b.facing, true);
                            }
                            isBurning = true; isFlamed = true; deathColor = Color.Red;
                        }
                        if (b.mustBleed)
                        {
                            if (!isBleeding)
                            {
                                strEffect.Clear();
                                strEffect.Append("BLEEDS!");
                                txtToDraw.Add(strEffect, 1.0f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, CollisionBox.Y - 10), 20f, Color.Red, true, b.facing, true);
                            }
                            isBleeding = true;
                        }
                        if (b.mustPoison && !isPoisoned)
                        {
                            if (!isPoisoned)
                            {
                                strEffect.Clear();
                                strEffect.Append("POISONED!");
                                txtToDraw.Add(strEffect, 1.0f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20f, Color.Violet, true, b.facing, true);
                            }
                            isPoisoned = true;
                        }
                        if (b.mustFreeze && !isFreezed)
                        {
                            // The freeze timers start full here, and Update counts them down.
                            isFreezed = true; freezeTime = MaxFreezeTime; blinkFreezeTimer = MaxBlinkFreezeTime;
                            strEffect.Clear();
                            strEffect.Append("FROZEN!");
                            txtToDraw.Add(strEffect, 1.0f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20f, Color.Blue, true, b.facing, true);
                        }
                        if (b.mustElectric) deathColor = Color.LightBlue;
                        if (hitPoints <= 0 && isActive)
                        {
                            // The kill adds 200 (400 with the clover) on top of the per-hit score,
                            // and the killing weapon's hit animation becomes the death spark.
                            kandar.scorePoints += 200 * ((kandar.hasQuadrifoglio) ? 2 : 1);
                            isDying = true;
                            hitDieAnim = b.bulletHitAnimation;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// State of the death sequence: the total time spent dying, the timer between sparks, and
        /// spare vectors reused every frame.
        /// </summary>
        Animation hitDieAnim;
        float timeToDie;
        float timeToPutHitDieAnim;
        Rectangle intersRect = new Rectangle();
        Vector2 posHitShot = new Vector2();

        Vector2 posHitDie = new Vector2();
        float maxTimeToDie = 0.8f;
        float maxTimeToPutHitDieAnim = 0.025f;
        /// <summary>
        /// Runs every frame while dying. For the first 0.8 s it adds a spark at a random point on
        /// the body each time more than 0.025 s has built up. At 60 fps that is every second frame,
        /// so about 24 sparks. After that it plays the death animation in deathColor and clears
        /// isEnemyActive, and Update then deactivates the troll once no rock is in flight.
        /// </summary>
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            isGettinHit = false;
            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;

            if (timeToDie < maxTimeToDie)
            {
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim > maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0f;
                    // The offsets fall in [50, 150) horizontally and [10, 180) vertically from the
                    // troll's top-left corner.
                    posHitDie.X = position.X + n.Next(50, 150);
                    posHitDie.Y = position.Y + n.Next(10, 180);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1.0f, Color.White);
                    audio.PlaySound(trollHitDiesSoundInstance);
                }
            }
            else
            {
                cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1.0f, deathColor);
                timeToDie = 0;
                isEnemyActive = false;
            }
        }
                
        /// <summary>
        /// Vertical offset from the top of the troll to its feet, the same as Height.
        /// </summary>
        int dim = 200;

        /// <summary>
        /// True when the rock's hit box overlaps the player's hit box. It says nothing about
        /// whether the player can take damage.
        /// </summary>
        public bool spitterHits(Player player, Weapon shot)
        {
            if (shot.HitBox.Intersects(player.HitBox))
                return true;
            return false;
        }


        /// <summary>
        /// Draws the shadow stretched wide and flattened.
        /// </summary>
        Vector2 shadowScale = new Vector2(1.3f, 0.6f);
        public Vector2 Position
        {
            get { return position; }

            set { position = value; }
        }

        /// <summary>
        /// The launch point, 140 px below the top, and 50 px to the right when facing right. The
        /// getter writes the slimePos field, which Shoot then reads directly.
        /// </summary>
        Vector2 SlimePos
        {
            get
            {
                if (direction == 1)
                {
                    slimePos.X = position.X + 50;
                    slimePos.Y = position.Y + 140;
                    return slimePos;
                }
                else
                {
                    slimePos.X = position.X;
                    slimePos.Y = position.Y + 140;
                    return slimePos;
                }
            }
        }
        /// <summary>
        /// LeftFoot and RightFoot are fixed at X + 50 and X + 86 on the line Y + 200, whichever way
        /// the troll faces. Their span decides which ground tiles HandleCollisions tests.
        /// </summary>
        public Vector2 LeftFoot
        {
            get { if (direction == 1) return new Vector2(position.X + 50, position.Y + dim); else return new Vector2(position.X + 50, position.Y + dim); }
        }
        public Vector2 RightFoot
        {
            get { if (direction == 1) return new Vector2(position.X + 30 + 56, position.Y + dim); else return new Vector2(position.X + 30 + 56, position.Y + dim); }
            
        }
        /// <summary>
        /// Used to set the top of the troll when its feet land on a tile.
        /// </summary>
        public int Height
        {
            get { return 200; }
        }

        /// <summary>
        /// Normally 70 x 125 at offset (70, 64). Past frame 3 of a throw it becomes 60 wide at
        /// offset 20 when facing -1, or 150 wide at offset 70 otherwise. The same box takes weapon
        /// hits and hurts the player on contact.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                if (isHitting && sprite.FrameIndex > 3)
                {
                    if (facing == -1) return new Rectangle((int)position.X + 20, (int)position.Y + 64, 60, 125);
                    else return new Rectangle((int)position.X + 70, (int)position.Y + 64, 150, 125);
                }
                return new Rectangle((int)position.X + 70, (int)position.Y + 64, 70, 125);
            }
        }

        /// <summary>
        /// Shake state for the last third of a freeze: vFrz is the step and sFrz flips each frame.
        /// </summary>
        float vFrz = -4f;
        float sFrz = -1f;
        public Vector2 LeftHead
        {
            get
            {
                return new Vector2(position.X, position.Y);
            }
        }
        public Vector2 RightHead
        {
            get
            {
                return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y);
            }
        }
        Vector2 slimePos;
        /// <summary>
        /// A placeholder, since startUp always sets it from the difficulty.
        /// </summary>
        float minTimeBeforeShot = 0.5f;
        /// <summary>
        /// Lets only one rock leave per throw cycle. A new cycle sets it true, and Attack clears it
        /// once it throws.
        /// </summary>
        bool canThrow = true;

        /// <summary>
        /// The order matters. First the rock in flight is updated and resolved, then wind timing,
        /// then the black hole, death or normal behaviour, and last falling and ground contact.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Wind destroys the rock with a burst. Weapons named 3 (with armourKind other than 2
            // or 3), 32, 33 or 35 destroy it when they overlap it. The player's wind-sweep magic
            // removes it with no effect.
            if (trollShot.isActive)
            {
                if (isWinded)
                {
                    trollShot.isActive = false;
                    cine.Add(trollShot.bulletHitAnimation, trollShot.HitBoxPosition, trollShot.sprite, direction, trollShot.scale, Color.White);
                }

                foreach (Weapon w in lb)
                {
                    if ((w.name == 3 && w.armourKind != 2 && w.armourKind != 3)
                        || w.name == 35 || w.name == 33 || w.name == 32)
                    {
                        if (trollShot.HitBox.Intersects(w.HitBox))
                            if (trollShot.isActive)
                            {
                                trollShot.isActive = false;
                                cine.Add(trollShot.bulletHitAnimation, trollShot.HitBoxPosition, trollShot.sprite, direction, trollShot.scale, Color.White);
                            }
                    }

                    // This check sits inside the loop, so it takes effect only when lb holds at
                    // least one weapon.
                    if (kandar.isMagiaVentoSpazzaExecuted) trollShot.isActive = false;
                }
            }

            if (isWinded)
            {
                // Wind wears off after maxTimeToBeWinded seconds of game time.
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded)
                { timeToBeWinded = 0; isWinded = false; }
            }



            // The troll stays active after its body is gone until its last rock has ended, so the
            // rock keeps moving and can still hit.
            if (!isEnemyActive && !trollShot.isActive) isActive = false;
            if (trollShot.isActive && trollShot.bulletAnimation != null) 
            {
                trollShot.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
            }

            // A rock that reaches the player is used up only when the player is not already in a
            // hit state. The burst is placed 50 px left of and 40 px above the overlap.
            if (trollShot.isActive && spitterHits(kandar, trollShot) && !kandar.isGettingHit)
            {
                intersRect = Rectangle.Intersect(kandar.HitBox, trollShot.HitBox);
                posHitShot.X = intersRect.X; posHitShot.X -= 50;
                posHitShot.Y = intersRect.Y - 40;
                trollShot.isActive = false;
                kandar.isGettingHit = true;
                cine.Add(trollShot.bulletHitAnimation, posHitShot, Vector2.Zero, trollShot.sprite, direction, 1, Color.White);
            }

            // The troll moves 10 px per frame along the straight line to the hole, taking Y from y
            // = m x + n. From (0,0) toward (100,50), m is 0.5 and n is 0, so the next point is
            // (10,5). It snaps onto the hole once past it and is removed within 80 px vertically
            // and 50 px horizontally. The local n here hides the static Random.
            if (isBlackHoled)
            {
                isGettinHit = false;
                float m = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                float n = (-position.X) * m + position.Y;
                int versor = -1;
                if (kandar.blackHolePos.X > position.X) versor = +1;
                position.X += 10 * versor;
                position.Y = m * position.X + n;
                if ((kandar.blackHolePos.X - position.X) * versor <= 0) position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - position.X) < 50) 
                    isEnemyActive = false;
            }
            else if (isDying)
            {
                Dies(cine, audio, gameTime);
            }
            else
            {
                // More than 3000 px from the player, everything after this is skipped, including
                // throwing, weapon hits and falling.
                if (Math.Abs(kandar.Position.X - Position.X) > 3000) return;

                #region Shadow and Flip
                shadowSprite.PlayAnimation(Art.ShadowAnimation);

                // Faces right only when the point 90 px in from the troll's X lies left of the
                // player's hit box.
                direction = -1;
                if (position.X + 90 < kandar.HitBox.X)
                    direction = 1;

                facing = direction;
                #endregion

                #region Attack and Update
                // Only in the last third of the freeze, sFrz flips every frame and vFrz flips and
                // applies every second frame. X therefore moves +4, stays, -4, stays, a shake with
                // no net drift.
                if (isFreezed)
                {
                    if (freezeTime < MaxFreezeTime / 3f)
                    {
                        if (sFrz <= 0)
                        {
                            vFrz *= -1;
                            position.X += vFrz;
                        }
                        sFrz *= -1;
                    }
                    // Both timers are held at or above zero, and the freeze ends when freezeTime
                    // reaches zero.
                    if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0) isFreezed = false;
                }
                if (!isFreezed)
                {
                    if (isHitting)
                    {
                        Attack(gameTime, new Vector2(kandar.HitBox.X, kandar.HitBox.Y), cine);
                    }

                    // The countdown pauses while the troll throws or is poisoned, so poison stops
                    // new throws.
                    if (!isShooting && !isHitting && !isPoisoned) timeBeforeShot -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // A cycle can start only with no throw or block running, no rock in flight and
                    // no wind.
                    if (timeBeforeShot < 0 && !isHitting && !isBlocking && !isShooting && !trollShot.isActive && !isWinded)
                    {
                        isHitting = true;
                        timeBeforeShot = minTimeBeforeShot;
                        canThrow = true;
                    }

                    // Touching the troll's body puts the player in the hit state.
                    if (CollisionBox.Intersects(kandar.HitBox))
                        kandar.isGettingHit = true;
                }
                // Cleared every frame before the weapon checks, so Draw sees isGettinHit only on
                // frames when a weapon actually hit.
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                // The throw cycle ends on the last frame of the hit animation, and only then can
                // the countdown run again.
                if (isHitting)
                    isHitting = !checkForStopAnimation(hitAnimation);

                // Tests the last frame of whichever block animation is playing.
                if (isBlocking)
                    isBlocking = !checkForStopAnimation(sprite.Animation == blockDownAnimation ? blockDownAnimation : blockAnimation);


                //Altezza massima
                if (position.Y > 10000)
                {
                    isActive = false;
                }

                #endregion

                // While in the air the troll falls 5 px per frame and its direction and facing
                // flip every frame. isOnGround is set only by HandleCollisions and cleared only by
                // startUp.
                if (!isOnGround)
                {
                    position.Y += 5;
                    direction *= -1; facing = direction;
                    Walk(gameTime);
                    HandleCollisions(grounds);
                }
                else
                {
                    if (!isBlocking && !isShooting && !isHitting && !isFreezed)
                        Walk(gameTime);
                }
            }
        }

        /// <summary>
        /// Used for any weapon contact, not only blocks: the weapon must be ready and overlap the
        /// troll's box.
        /// </summary>
        public bool checkForBlock(Weapon b)
        {
            if (b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True on the last frame of the given animation. It only means something when sprite is
        /// playing that animation.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps only the tiles whose X span overlaps the span between the feet. For each one it
        /// works out the slope and the tile's Y under the left foot, and lands when the foot is
        /// within 25 px of that Y. The tile must also cover the feet sideways, and a tile that
        /// starts between the feet counts only when its slope is at most 0.5. The first match sets
        /// vertical velocity to zero, places the feet on the line and marks the troll grounded.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            

            GroundTile[] gmTmp = Array.FindAll<GroundTile>(ground, u => (u.pointA.X >= this.LeftFoot.X && u.pointA.X <= this.RightFoot.X) || (u.pointA.X <= this.LeftFoot.X && u.pointB.X >= this.RightFoot.X) || (u.pointB.X <= this.RightFoot.X && u.pointB.X >= this.LeftFoot.X));


            foreach (GroundTile g in gmTmp)
            {
                float m = (g.pointB.Y - g.pointA.Y) / (g.pointB.X - g.pointA.X);
                if ((this.LeftFoot.Y >= (float)Math.Round(g.pointA.Y + m * (this.LeftFoot.X - g.pointA.X)) && this.LeftFoot.Y <= (float)Math.Round(g.pointA.Y + m * (this.LeftFoot.X - g.pointA.X)) + 25) ||
                    (this.LeftFoot.Y <= (float)Math.Round(g.pointA.Y + m * (this.LeftFoot.X - g.pointA.X)) && this.LeftFoot.Y >= (float)Math.Round(g.pointA.Y + m * (this.LeftFoot.X - g.pointA.X)) - 25))
                    if (((this.LeftFoot.X < g.pointA.X && Math.Abs(m) <= 0.5f && this.RightFoot.X > g.pointA.X && this.RightFoot.X <= g.pointB.X) || (this.LeftFoot.X >= g.pointA.X && this.LeftFoot.X <= g.pointB.X && this.RightFoot.X >= g.pointB.X) || (this.LeftFoot.X >= g.pointA.X && this.RightFoot.X <= g.pointB.X)) == true)
                    {
                        this.Velocity = new Vector2(this.velocity.X, 0);
                        // For example, a flat tile from (0,500) to (200,500) with a foot at Y 490
                        // puts the top at 500 - 200 = 300.
                        this.Position = new Vector2(this.Position.X, g.pointA.Y + m * (this.LeftFoot.X - g.pointA.X) - this.Height);
                        // A flat tile sets the Y straight from pointA, so the slope term plays no
                        // part.
                        if (g.pointA.Y == g.pointB.Y)
                            this.position.Y = g.pointA.Y - this.Height;
                        this.isOnGround = true;
                        return;
                    }
            }
 
        }

        /// <summary>
        /// True when the given rectangle overlaps the troll's current box, including the wider box
        /// late in a throw.
        /// </summary>
        public bool checkForEnemyHitBox(Rectangle location)
        {
            if (this.CollisionBox.Intersects(location))
                return true;
            return false;
        }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }
            
        public override void DrawAdditiveWeapon(SpriteBatch sb,GameTime gameTime,Vector2 cameraPosition, bool isGameAnimatingSprites)
        { }

        SpriteEffects flip;
        /// <summary>
        /// Draws the rock first, then the shadow, then the body, so the body covers the other two.
        /// For the tint, frozen uses deathColor unless just hit, flaming plus hit gives red, poison
        /// overrides both with a random violet, and burning overrides poison with a cycling colour.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null)
                return;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally; else if (facing > 0) flip = SpriteEffects.None;

            Color col = Color.White;

            if (isFreezed && !isGettinHit)
            {
                col = deathColor;
            }
            if (isFlamed && isGettinHit)
            {
                col = Color.Red;
            }

            if (trollShot.isActive && trollShot.bulletAnimation != null)
            {
                trollShot.sprite.PlayAnimation(trollShot.bulletAnimation);
                trollShot.Draw(sb, gameTime, isGameAnimatingSprites);
            }


            if (isPoisoned)
            {
                deathColor = Color.DarkViolet;
                // A new red and blue is picked on every draw, R in [120, 155) and B in [180, 245),
                // so a poisoned troll flickers.
                deathColor.R = (byte)n.Next(120, 155);
                deathColor.B = (byte)n.Next(180, 245);
                col = deathColor;
            }

            // A frozen troll holds its current frame and is drawn with no shadow.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, flip, col, isGameAnimatingSprites);
            }

            else
            {
                sprite.Animation.mustAnimate = true;

                //Disegna Ombra
                shadowPos.X = position.X + 40 + (direction * -10) - 20f;
                shadowPos.Y = LeftFoot.Y - 45f;
                shadowSprite.Animation.mustAnimate = true;
                if (isBlackHoled == false)
                shadowSprite.Draw(gameTime, sb, shadowPos, Vector2.Zero, 0f, shadowScale, SpriteEffects.None, Color.White, isGameAnimatingSprites);

                if (isDying)
                {
                    sprite.Animation.mustAnimate = false;
                    col = deathColor;
                    // A dying troll skips one draw in four on average, so the body blinks. The
                    // shadow above is still drawn.
                    if (n.Next(4) == 1)
                        return;
                }

                if (isBurning)
                {
                    // The green channel steps 0, 8, ..., 104 and then back to 0, because 112 is
                    // over 105.
                    burnColor.G += 8;
                    if (burnColor.G > 105) burnColor.G = 0;
                    deathColor = burnColor;
                    col = deathColor;
                }

                if (isBlackHoled)
                {
                    // Each draw shrinks the troll by 0.005 and spins it one more radian while it
                    // is pulled in, until the black hole check in Update removes it.
                    if (scale > 0) scale -= 0.005f;
                    rotation += 1f;

                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, col, isGameAnimatingSprites);
                }
                else sprite.Draw(gameTime, sb, position, 0f, flip, col, isGameAnimatingSprites);
            }
            
        }
    }
}
