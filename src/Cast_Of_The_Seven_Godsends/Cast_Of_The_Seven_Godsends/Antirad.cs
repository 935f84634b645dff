/*
 * Runs one boss-style enemy that throws acid knives. It waits until it is activated, then chases
 * the player over its own set of ground tiles. While chasing it jumps toward higher platforms,
 * drops through floors, slashes when the player is close and throws knives at timed intervals.
 * Each frame, Update clamps the position for the level, checks the death states and the shot and
 * wind timers, cancels knives that player bullets touch, moves the knives and takes hits. It then
 * runs the freeze, the chase logic and ground collision, in that order. Knives are never created
 * after LoadContent: Shoot moves the first one from the idle pool (offWeapons) into the live list
 * (weapons), and UpdateWeapons and startUp move inactive ones back. LoadContent creates the
 * animations, the pool and the particle systems, so it has to run before startUp, Update or Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Cast_Of_The_Seven_Godsends
{
    
    /// <summary>
    /// This is the Antirad enemy
    /// </summary>
    class Antirad : Enemy
    {

        // the values about start you know what they are. this is overridden for each level who needs it
        private float maxTimerBeforeShot = .5f;
        /// <summary>
        /// Counts seconds while chasing and not shooting. When it passes maxTimerBeforeShot, Update
        /// resets it to 0 and chooses between a slash, a horizontal knife and a jump with a
        /// vertical knife.
        /// </summary>
        private float timerBeforeShot;
        /// <summary>
        /// How long isShooting stays set after a throw. Update clears it after 0.3 seconds, or
        /// straight away if he is not on the ground.
        /// </summary>
        private float maxTimerToShot = .3f;
        private float timerToShot;
        /// <summary>
        /// Draw scale for the body sprite, also passed to the teleport animation when he leaves on
        /// death.
        /// </summary>
        private float scale = 1.1f;
        /// <summary>
        /// Zoom and cameraDistance only feed the camera matrix that Draw gives to the particle
        /// systems.
        /// </summary>
        public float Zoom = 1.0f;
        public float cameraDistance = 1.0f;

        // good ol sprites
        public Animation idleAnimation;
        public Animation slashAnimation;
        public Animation runAnimation;
        public Animation dropAnimation;
        public Animation dropDownAnimation;
        public Animation jumpAnimation;
        public Animation jumpDashAnimation;
        public Animation jumpDropAnimation;
        public Animation jumpDropDownAnimation;
        public Animation jumpDropUpAnimation;
        public Animation backOffAnimation;
        public Animation defeatedAnimation1;
        public Animation defeatedAnimation2;
        public Animation checkAnimation;
        /// <summary>
        /// Knife sprite shared by Arma and every pooled knife, and also used by Shoot as the bullet
        /// animation.
        /// </summary>
        private Animation weaponAnimation;
        public AnimationPlayer sprite, spriteWeapon;
        /// <summary>
        /// A single generator shared by every instance. It drives pauses, jump-downs, knife height,
        /// the level 6 respawn point, particle angles and the poison tint.
        /// </summary>
        static Random n = new Random();
        /// <summary>
        /// Movement bounds that HandleCollisions clamps to each time it runs. Nothing in this class
        /// assigns them.
        /// </summary>
        public float minPosX, maxPosX;
        public float minPosY, maxPosY;

        public bool isInPause = false; // when it's chasing the player, sometimes it's better to stop and plan
        /// <summary>
        /// Set by GoJump and GoJumpDown. Cleared near the end of Update once HandleCollisions
        /// reports ground under his feet.
        /// </summary>
        private bool isJumping = false;
        /// <summary>
        /// The only tiles he stands on and searches for platforms. On levels 2 and 6 LoadContent
        /// narrows this to one region of the map.
        /// </summary>
        private GroundTile[] groundLocal;
        /// <summary>
        /// Candidate platforms, rebuilt on each frame where the player stands above him. Only the
        /// first entry after sorting is used.
        /// </summary>
        private List<GroundTile> groundToJump;
        private SpriteEffects flip;
        private int maxMoves = 0; // used when he's in platform 2
        /// <summary>
        /// Vertical movement per frame while jumping. GoJump sets it to -14, which moves him up.
        /// Jump adds 50 per second and caps it at 15, so the jump turns into a fall.
        /// </summary>
        private float jumpStep; // used to decide how to jump n all
        private float maxJumpStep = -14f;
        /// <summary>
        /// Horizontal speed in pixels per second while chasing. startUp replaces it per level and
        /// difficulty.
        /// </summary>
        public float chargeSpeed = 300;
        /// <summary>
        /// isChasing starts when the player comes into range and gates all damage: both hit
        /// handlers return early while it is false. isLookinForPlatform stops the CheckDirection
        /// call at the end of Update from overriding the direction chosen toward a platform.
        /// </summary>
        public bool isChasing, isLookinForPlatform = false;
        /// <summary>
        /// isShooting is set by Shoot even when no knife is thrown, so the short maxTimerToShot
        /// lock still applies.
        /// </summary>
        bool isShooting, isDucking;
        /// <summary>
        /// Template weapon. Only its hit and miss animations are copied to each knife that is
        /// thrown.
        /// </summary>
        private Weapon Arma;
        /// <summary>
        /// Shot directions passed to Attack. Update sets them just before each call: h is -1 or 1
        /// horizontally, and v is -1 or 1 for vertical shots.
        /// </summary>
        int h, v;
        // these ones are for the freeze effect
        float vFrz;
        float sFrz;

        /// <summary>
        /// Reused by the getters below instead of building new vectors. The fields keep the last
        /// value a getter wrote.
        /// </summary>
        private Vector2 leftFoot, rightFoot, rightHead;

        /// <summary>
        /// Level number from LoadContent. It selects the ground filtering, stats, position clamps,
        /// respawns and death behavior.
        /// </summary>
        private int level;
        private Difficulty difficulty;
        // used to check if he can be damaged in platform 5
        public bool isInFinalDeath = false;
        /// <summary>
        /// canPlayFinalDeath is set once the level 6 defeat animation reaches its last frame.
        /// finalDeathPlayed is only cleared here; once it is true, Update plays the explosion
        /// instead of anything else.
        /// </summary>
        public bool canPlayFinalDeath = false;
        public bool finalDeathPlayed = false;
        /// <summary>
        /// The hit-point check runs on many frames and in two places, in the freeze branch and the
        /// normal branch. This flag keeps the 1000-point kill bonus to a single award.
        /// </summary>
        private bool killBonusGiven = false;

        // particles n all
        BlackVenomParticleSystem[] piagheArmourParticles = new BlackVenomParticleSystem[2];

        // standard weapons for kandar
        public List<Weapon> weapons = new List<Weapon>();
        private List<Weapon> offWeapons = new List<Weapon>();

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Foot points sit at the edges of CollisionBox, Height (70) below position. For position
        /// (1000,-500), LeftFoot is (970,-430) and RightFoot is (1030,-430).
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                leftFoot.X = CollisionBox.X;
                leftFoot.Y = position.Y + Height;
                return leftFoot;
            }
        }

        public Vector2 RightFoot
        {
            get
            {
                rightFoot.X = CollisionBox.X + CollisionBox.Width;
                rightFoot.Y = position.Y + Height;
                return rightFoot;
            }
        }

        /// <summary>
        /// Distance from position down to the feet. HandleCollisions subtracts it from the ground
        /// line to place him on a tile.
        /// </summary>
        public int Height { get { return 70; } }

        /// <summary>
        /// Both facing branches build the same box: 60 wide and 130 tall, starting 30 left of and
        /// 50 above position. For position (1000,-500) the box is (970,-550,60,130).
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                if (facing == -1)
                {
                    collisionBox.X = ((int)position.X - 30);
                    collisionBox.Y = ((int)position.Y - 50);
                    collisionBox.Width = 60;
                    collisionBox.Height = 130;
                    return collisionBox;
                }
                else
                {
                    collisionBox.X = ((int)position.X - 30);
                    collisionBox.Y = ((int)position.Y - 50);
                    collisionBox.Width = 60;
                    collisionBox.Height = 130;
                    return collisionBox;
                }
            }
        }

        /// <summary>
        /// LeftHead is position itself. RightHead adds the frame width of the animation now
        /// playing. HandleCollisions uses both as the top of the body when testing walls.
        /// </summary>
        public Vector2 LeftHead
        {
            get { return position; }
        }

        public Vector2 RightHead
        {
            get
            {
                rightHead.X = position.X + sprite.Animation.RealFrameWidth;
                rightHead.Y = position.Y;
                return rightHead;
            }
        }

        /// <summary>
        /// Reused by the CollisionBox getter so reading it does not allocate.
        /// </summary>
        Rectangle collisionBox = new Rectangle();
        Vector2 posDraw = new Vector2();

        /// <summary>
        /// Only the body's animation player is made here. Content comes from LoadContent and the
        /// fight state from startUp.
        /// </summary>
        public Antirad() { sprite = new AnimationPlayer(); isInCycle = false; }
        /// <summary>
        /// Loads every texture, builds the Arma template and the local ground list, then registers
        /// the particle systems with the game and fills the knife pool.
        /// </summary>
        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game, int _level)
        {

            level = _level;
            // looks for all the animations
            LoadAnimations(cm);

            // this one is the idle animation
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradWait"), 0.1f, true);
            // hit animation and check. the last one is used if kandar is not too close to him
            slashAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradSword"), 0.06f, false);
            // Looping animation that Waits plays while he is paused.
            checkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradCheck"), 0.08f, true);

            // animations for when he runs
            runAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradRun"), 0.08f, true);

            // animations for when he jumps and shoots the knifes of acid
            dropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradDrop"), 0.08f, false);

            // dropDownAnimation, jumpDropAnimation and jumpDropDownAnimation load the same texture
            // but are separate Animation objects.
            dropDownAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradJumpDropDown"), 0.08f, false);

            // standard jump stuff
            jumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradJump"), 0.08f, false);

            jumpDropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradJumpDropDown"), 0.08f, false);
            jumpDropDownAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradJumpDropDown"), 0.08f, false);
            jumpDropUpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradJumpDropUp"), 0.08f, false);
            
            // used to disappear
            backOffAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradTeleport"), 0.08f, false);

            // death animations
            defeatedAnimation1 = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradDefeatedFinal"), 0.08f, false);
            // The explosion runs at 0.12 seconds per frame, slower than the other animations.
            // Update ends the level 6 fight when it finishes.
            defeatedAnimation2 = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/AntiradExplosion"), 0.12f, false);

            weaponAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Antirad/ColtellinoAcido"), 0.1f, false);

            // offarmies
            Arma = new Weapon(Position, weaponAnimation,  weaponAnimation, weaponAnimation);
            // Knives borrow another enemy's dissolve sheet for hits and use the same animation for
            // misses.
            Arma.bulletAnimation = weaponAnimation;
            Arma.bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mago/Mago_Shot_Dissolve"), 0.07f, false);
            Arma.bulletMissAnimation = Arma.bulletHitAnimation;

            spriteWeapon.PlayAnimation(weaponAnimation);

            // let's plan the ground.
            groundLocal = ground.ToArray();

            if (_level == 6)
                groundLocal = ground.Where(i => i.pointA.X < 9000 && i.pointA.X > 3500 && i.pointA.Y < -3000).ToArray();
            if (_level == 2)
                groundLocal = ground.Where(i => i.pointA.X < 7000 && i.pointA.X > 2500 && i.pointA.Y < -6000).ToArray();

            // particles n all
            for (int i = 0; i < piagheArmourParticles.Length; i++)
            {
                // Each system is initialized and added to game.Components so the game updates and
                // draws it. Unloadcontent undoes this.
                piagheArmourParticles[i] = new BlackVenomParticleSystem(game, cm);
                piagheArmourParticles[i].Initialize();
                game.Components.Add(piagheArmourParticles[i]);
            }

            // Fixed pool of 30 inactive knives. Shoot draws from it and UpdateWeapons refills it.
            for (int i = 0; i < 30; i++)
            {
                Weapon w = new Weapon(Vector2.Zero, weaponAnimation, weaponAnimation, weaponAnimation);
                w.isActive = false;

                offWeapons.Add(w);
            }
        }

        /// <summary>
        /// Takes each particle system out of game.Components before unloading and disposing it.
        /// </summary>
        public override void Unloadcontent(Game game)
        {
        // remove particles n all
            for (int i = 0; i < piagheArmourParticles.Length; i++)
            {

                game.Components.Remove(piagheArmourParticles[i]);
                piagheArmourParticles[i].unLoadParticleEffect();
                piagheArmourParticles[i].Dispose();
            }
        }

        public override void ShutSounds()
        {
        }

        /// <summary>
        /// Resets the enemy for a new fight. Sets base state and flags, sends live knives back to
        /// the pool, then picks stats by level and difficulty. For example, level 6 on Hard gives
        /// 360 hit points, chargeSpeed 450 and a 0.4 second shot interval; level 6 on Easy gives
        /// 360, 400 and 1.2.
        /// </summary>
        public void startUp( Difficulty diff)
        {
            StartUp();

            difficulty = diff;

            isBoss = false;
            isMidBoss = true;
            isBossBeaten = false;
            isInFinalDeath = false;
            canPlayFinalDeath = false;
            finalDeathPlayed = false;
            killBonusGiven = false;
            isWaitingForKandar = true;

            isInPause = false;
            isChasing = false;
            n.Next();
            facing = -1;
            direction = -1;
            isHitting = false;
            isFreezed = false;
            vFrz = -4f;
            sFrz = -1f;
            speed = 80;
            jumpStep = maxJumpStep;
            isJumping = false;
            sprite.PlayAnimation(idleAnimation);

            maxTimerBeforeShot = .5f;

            // Every live knife is deactivated and added to the pool. The next loop then removes
            // them all from weapons, because P matches inactive knives.
            for (int i = 0; i < weapons.Count; i++)
            {
                weapons[i].isActive = false;
                offWeapons.Add(weapons[i]);
            }

            // Walks backward so RemoveAt does not shift entries that are still to be checked.
            for (int i = weapons.Count - 1; i >= 0; i--)
            {
                if (P(weapons[i]))
                    weapons.RemoveAt(i);
            }

            // Defaults for levels other than 4 and 6: 200 hit points, chargeSpeed 260 and a 1.1
            // second shot interval.
            hitPoints = 200;

            chargeSpeed = 260;
            maxTimerBeforeShot = 1.1f;

            if (level == 4)
            {
                hitPoints = 300;
                chargeSpeed = 300;

                // The comparisons depend on the order of the Difficulty enum. The Easy block runs
                // after this one, so for Easy its values take the last word.
                if (difficulty <= Difficulty.Normal)
                {
                    maxTimerBeforeShot = 1;
                    hitPoints = 200;
                }

                if (difficulty == Difficulty.Easy)
                {
                    maxTimerBeforeShot = 1.8f;
                    chargeSpeed = 230;
                }
            }
            if (level == 6)
            {
                hitPoints = 360;
                chargeSpeed = 420;

                if (difficulty == Difficulty.Easy)
                {
                    chargeSpeed = 400;
                    maxTimerBeforeShot = 1.2f;
                }

                if (difficulty == Difficulty.Normal)
                    maxTimerBeforeShot = .4f;

                if (difficulty >= Difficulty.Hard)
                {
                    maxTimerBeforeShot = .4f;
                    chargeSpeed = 450;
                }
            }

            // Clears every status effect so no tint or slowdown carries over from an earlier
            // fight.
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
        }

        /// <summary>
        /// No knife is drawn additively, which matches DrawAdditiveWeapon doing nothing.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;
        }


        /// <summary>
        /// Patrol at 50 pixels per second. maxMoves counts calls, and once it passes 250 he turns
        /// around and the count restarts. Charge also raises the counter but never resets it. Wind
        /// multiplies the step by zero.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {

            speed = 50;
            if (maxMoves > 250)
            {
                direction *= -1;
                facing *= -1;
                maxMoves = 0;
            }
            maxMoves++;
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (isPoisoned)
                Velocity.X /= 2;

            position.X += velocity.X * direction * (isWinded ? 0 : 1);

            if (!isJumping && !isHitting) sprite.PlayAnimation(runAnimation);
        }


        /// <summary>
        /// On level 6 a pause ends at once. Elsewhere he plays the check animation, and each frame
        /// there is a 1 in 10 chance (n.Next(0,10) returns 0 to 9) that the pause ends. That is
        /// about ten frames on average.
        /// </summary>
        private void Waits()
        {
            if (level == 6)
                isInPause = false;
            else
            {
                if (!isJumping && !isHitting) sprite.PlayAnimation(checkAnimation);
                if (n.Next(0, 10) == 1) isInPause = false;
            }

        }

        /// <summary>
        /// Fires one knife in the directions held in h and v, unless a throw is already locked.
        /// </summary>
        public override void Attack()
        {

            if(!isShooting ) Shoot(weapons, h, v);
            
        }



        /// <summary>
        /// Ignored before the chase starts and during the final death. On overlap it subtracts
        /// damage, plays the hit effect and shows whatever text sHit currently holds.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (!isChasing || isInFinalDeath) return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1);

                audio.PlaySound(hitSoundI);
            }
        }

        /// <summary>
        /// For each player bullet, the first test makes him jump to dodge when the bullet is within
        /// 250 pixels horizontally and 160 vertically and he is neither jumping nor frozen. The
        /// second test applies damage and effects. While he is slashing, a bullet that is not
        /// enemy-passable is destroyed and the method returns, so the rest of the list is not
        /// checked on that frame.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (!isChasing || isInFinalDeath) return;
            foreach (Weapon b in lb)
            {
                // Both distances are measured from the box corner, not the center.
                if (Math.Abs(b.HitBox.X - CollisionBox.X) < 250 && Math.Abs(b.HitBox.Y - CollisionBox.Y) < 160 && !isJumping && !isFreezed)
                {
                    GoJump();
                }

                if (b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox))
                {
                    if (isHitting && !b.isEnemyPassable)
                    {
                        cine.Add(b.bulletMissAnimation, b.Position, b.sprite, facing, b.scale, Color.White, 0);
                        b.isActive = false;
                        b.PlayMissSound(audio);
                        return;
                    }
                    // Enemy-passable bullets stay alive and can keep hitting on later frames. All
                    // other bullets end on their first hit.
                    if (!b.isEnemyPassable) b.isActive = false;

                    isGettinHit = true;
                    deathColor = Color.White;

                    if (b.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    if (b.mustBurn)
                    {
                        if (!isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Red, true, b.facing);
                        }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    if (b.mustPoison && !isPoisoned)
                    {
                        // to avoid this infinite spam
                        if (!isPoisoned)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Violet, true, b.facing);
                        }
                        isPoisoned = true;
                    }
                    if (b.mustBleed)
                    {
                        if (!isBleeding)
                        {
                            strEffect.Clear();
                            strEffect.Append("BLEEDS!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Red, true, b.facing);
                        }
                        isBleeding = true;
                    }

                    // Freeze applies only when he is not already frozen, so repeated freeze hits
                    // do not restart the timer. The tint values are used by Draw through
                    // deathColor.
                    if (b.mustFreeze && !isFreezed)
                    {
                        deathColor.R = 50;
                        deathColor.G = 250;
                        deathColor.B = 250;
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                        strEffect.Clear();
                        strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Blue, true, b.facing);
                    }

                    // A freeze bullet always takes 1 hit point but the text shows -10. Other
                    // bullets take their damage, the text shows damage × 10, and the score gains
                    // damage × 10, doubled with hasQuadrifoglio. For damage 3: hit points fall by
                    // 3, the text reads -30, and the score rises by 30, or 60 with the bonus.
                    hitPoints -= b.mustFreeze ? 1 : b.damage;

                    cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1, Color.White, 0);

                    posDraw.X = CollisionBox.X + CollisionBox.Width / 2;
                    posDraw.Y = b.Position.Y - 20;
                    kandar.scorePoints += (int)b.damage * 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                    sHit.Clear();
                    sHit.Append("-" + (b.mustFreeze ? 10 : (int)b.damage * 10));
                    txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 20), 5f, Color.Red, true, b.facing);

                    if (b.isEnemyPassable)
                    {
                        if (b.hitPassableSoundInstance != null) audio.PlaySound(b.hitPassableSoundInstance);
                    }
                    else
                        b.PlayHitSound(audio);

                }
            }
        }
        /// <summary>
        /// Returns a random point on a 10-pixel circle centered at (xL, yL + 10) with Z of -20.
        /// Angle 0 gives (xL + 10, yL + 10, -20).
        /// </summary>
        Vector3 RandomPointOnCircle(float xL, float yL)
        {
            double angle = n.NextDouble() * Math.PI * 2;
            float X = (float)Math.Cos(angle);
            float Y = (float)Math.Sin(angle);

            return new Vector3(xL + X * 10, yL + Y * 10 + 10, -20);
        }

        /// <summary>
        /// jump on the lower ground thing
        /// </summary>
        public void GoJumpDown()
        {
            if (!isHitting && !isShooting)
                isHitting = true;
            position.Y += 36;
            jumpStep = 0;
            isJumping = true;
        }

        /// <summary>
        /// Matches inactive knives. It is used by the backward removal loops after inactive knives
        /// have been copied to the pool.
        /// </summary>
        private static Predicate<Weapon> P = item => !item.isActive;
        /// <summary>
        /// Order matters here. Position clamps and death states come first, then the shot and wind
        /// timers, then bullets cancelling knives, knife movement and hits taken, then the freeze.
        /// The chase logic and ground collision come last, so movement and jump decisions always
        /// see this frame's freeze and damage state. Several early returns skip everything after
        /// them.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Level 2 keeps him at X 4800 or more. Since larger Y is lower, a Y of -6500 or more
            // is pulled up to -6800; for example, (5000,-6400) becomes (5000,-6800).
            if (level == 2)
            {
                if (Position.Y >= -6800 && Position.X <= 4800)
                { position.X = 4800; position.Y = -6800; }
                if (Position.X <= 4800) position.X = 4800;
                if (Position.Y >= -6500) position.Y = -6800;
            }

            if (level == 6)
            {
                // On level 6, leaving the X band 3500 to 7300 while above Y -3000 moves him to a
                // random point with X from 4000 to 5999 and Y from -4200 to -3501. The upper
                // bounds of Next are exclusive.
                if ((Position.X < 3500 || Position.X >= 7300) && Position.Y < -3000)
                    Position = new Vector2(n.Next(4000, 6000), n.Next(-4200, -3500));

                // Explosion stage. All live knives are turned off, and once the last frame is
                // reached with the animation done he is deactivated and the achievement is set.
                // The return skips all other behavior.
                if (finalDeathPlayed)
                {
                    // we freeze everything, and remove bullets
                    foreach (Weapon a in weapons)
                    {
                     
                        a.isActive = false;
                    }

                    sprite.PlayAnimation(defeatedAnimation2);
                    if (sprite.FrameIndex == defeatedAnimation2.FrameCount - 1 && sprite.bAnimationDone)
                        {
                            isActive = false; SteamAchievs.SetAchiev("DEFEATED_NEMESIS"); }
                    return;
                }

                // He plays the defeat animation and flags canPlayFinalDeath on its last frame. The
                // explosion waits for finalDeathPlayed.
                if (isInFinalDeath)
                {
                    sprite.PlayAnimation(defeatedAnimation1);
                    if (sprite.FrameIndex == defeatedAnimation1.FrameCount - 1)
                        canPlayFinalDeath = true;
                    return;
                }
                // The fight on level 6 starts only when the player reaches X 5531 or more at Y
                // -3100 or less. The chase then begins at once, without the proximity check.
                if (isWaitingForKandar)
                {
                    if (kandar.Position.X >= 5531 && kandar.Position.Y <= -3100)
                    {
                        isWaitingForKandar = false;
                        isChasing = true;
                    }
                    return;
                }
            }

            // startUp sets this flag, and in this class only the level 6 branch above clears it.
            if (isWaitingForKandar) return;

            // Facing follows direction on every frame, so the turns below only need to change
            // direction.
            facing = direction;
            if (isShooting)
            {
                timerToShot += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (timerToShot > maxTimerToShot || !isOnGround)
                {
                    timerToShot = 0;
                    isShooting = false;
                }
            }

            // While winded, every live knife is destroyed with its hit effect each frame until
            // maxTimeToBeWinded passes.
            if (isWinded)
            {
                foreach (Weapon a in weapons)
                {
                    a.isActive = false;
                    cine.Add(a.bulletHitAnimation, a.HitBoxPosition, a.sprite, direction, a.scale, Color.White, 0);
                }
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded)
                { timeToBeWinded = 0; isWinded = false; }
            }

            // this piece of shit checks if bullet hits the weapon. plus analysis for spikes and shit
            foreach (Weapon a in lb)
            {
                // && binds tighter than ||, so the armour exclusions apply only to name 5. The
                // other listed name codes always qualify. While he is winded, every knife is
                // destroyed whatever the bullet.
                if (isWinded || a.name == 5 && a.armourKind != (int)ArmourKind.Kite && a.armourKind != (int)ArmourKind.Mounted1 && a.armourKind != (int)ArmourKind.Mounted2 && a.armourKind != (int)ArmourKind.CounterAttack || a.name == 35 || a.name == 33 || a.name == 32 || a.name == 40 || a.name == 643)
                    foreach (Weapon b in weapons)
                        if (isWinded || b.HitBox.Intersects(a.HitBox) && b.isActive)
                        {
                            //-- bullet dieds
                            b.isActive = false;
                            cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, direction, b.scale, Color.White, 0);
                        }
            }

            // Knives collide with the same local ground that he walks on.
            UpdateWeapons(kandar, gameTime, groundLocal, 0, cine);
            // Particles spawn around points offset from each foot, about 85 and 30 pixels above
            // the feet.
            piagheArmourParticles[0].AddParticle(RandomPointOnCircle(LeftFoot.X + 20, LeftFoot.Y - 85), Vector3.Zero);
            piagheArmourParticles[0].AddParticle(RandomPointOnCircle(RightFoot.X - 10, LeftFoot.Y - 30), Vector3.Zero);

            // Cleared before the hit checks so the Draw tint reflects only this frame's hits.
            isGettinHit = false;

            // check if he gets hit
            UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

            // The shake runs only in the last third of the freeze. vFrz starts at -4 and sFrz at
            // -1, so the first move is +4, the next move on the frame after next is -4, and so on.
            // He shakes back and forth by 4 pixels.
            if (isFreezed)
            {
                // and here is example of how to do a frozen effect
                if (freezeTime < MaxFreezeTime / 3)
                {
                    if (sFrz <= 0)
                    {
                        vFrz *= -1; position.X += vFrz;
                    }
                    sFrz *= -1;
                }
                if (freezeTime > 0)
                    freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);


                if (freezeTime <= 0) { isFreezed = false; }

                // Killed while frozen: the bonus is awarded and the freeze ends, so the next frame
                // takes the normal death path.
                if (hitPoints <= 0)
                {
                    if (!killBonusGiven) { kandar.scorePoints += 1000 * (kandar.hasQuadrifoglio ? 2 : 1); killBonusGiven = true; }
                    isFreezed = false;
                    freezeTime = 0;
                }
            }

            // there's no point into updating him a funcking lot if it's dying
            // still let's update the walking-up on the ground.
            if (!isFreezed)
            {
                // A pause skips movement, shooting and ground collision until Waits ends it.
                if (isInPause)
                {
                    Waits();
                    return;
                }

                // Gravity here adds 0.5 per frame, not per second. velocity.Y is 0 after landing,
                // so only the first falling frame (0.5) passes the < 1 test. That lets him jump
                // again just as he leaves an edge if the player is higher.
                if (!isOnGround && !isJumping && !isHitting)
                {
                    velocity.Y += 0.5f;
                    position.Y += velocity.Y;

                    if (isChasing) Charge(gameTime);
                    sprite.PlayAnimation(jumpAnimation);

                    if (isChasing && kandar.LeftFoot.Y < LeftFoot.Y)
                        if (!isJumping && velocity.Y < 1f) GoJump();
                }
                else
                {
                    // Calls HandleCollisions to refresh isOnGround. On level 2 he may also leave
                    // when within 100 pixels of minPosX. Level 6 moves into the final death; other
                    // levels play the teleport animation and deactivate him.
                    if (hitPoints <= 0)
                    {
                        if (!killBonusGiven) { kandar.scorePoints += 1000 * (kandar.hasQuadrifoglio ? 2 : 1); killBonusGiven = true; }

                        HandleCollisions(groundLocal, kandar);
                        // he doesn't leave on ground in 2n stage so this is  not called
                        if (isOnGround || level == 2 && Position.X < minPosX + 100)
                        {
                            if (level == 6)
                            {
                                this.isInFinalDeath = true;
                                return;
                            }
                            cine.Add(backOffAnimation, position, sprite, facing, scale, deathColor, 0);
                            isActive = false;
                            isBossBeaten = true; // so it's the same

                        }
                    }
                    // While chasing he charges every frame, and he drops through the floor with a
                    // 1 in 20 chance per frame. That happens when the player is within 40 pixels
                    // horizontally and the player's head is more than 50 pixels below his feet.
                    if (isChasing)
                    {
                        Charge(gameTime);
                        isLookinForPlatform = false;

                        Vector2 kandarFoot = kandar.LeftFoot;
                        // sometimes he just goes down. very clever
                        if (isChasing && Math.Abs(kandar.LeftFoot.X - LeftFoot.X) < 40 && kandar.LeftHead.Y > LeftFoot.Y + 50)
                            if (n.Next(0, 20) == 1) GoJumpDown();

                        // Runs when the player stands on ground higher than the top of his box.
                        // The level 6 filter reads the leftFoot and rightFoot fields, which hold
                        // the values last written by the LeftFoot and RightFoot getters. Level 2
                        // looks for tiles that lie within 20 pixels of the player's foot
                        // horizontally and from 600 pixels above to 50 pixels below it.
                        if (kandar.IsOnGround && kandar.HitBox.Y + kandar.HitBox.Height < CollisionBox.Y && !isJumping)
                        {
                            if (level == 6)
                                groundToJump = groundLocal.Where(i => i.pointA.Y > CollisionBox.Y - 150 && i.pointA.Y < leftFoot.Y + 10
                                    && i.pointA.X > leftFoot.X - 700 && i.pointA.X < rightFoot.X - 300).ToList();
                            else if (level == 2)
                                groundToJump = groundLocal.Where(i => i.pointA.Y > kandarFoot.Y - 600 && i.pointA.Y < kandarFoot.Y + 50
                                    && (i.pointA.X >= kandarFoot.X - 20 && i.pointB.X <= kandarFoot.X + 20)).ToList();
                            else
                                groundToJump = groundLocal.Where(i => i.pointA.Y > CollisionBox.Y + CollisionBox.Height - 110).ToList();

                            // Sorting puts the preferred tile first. Level 2 sorts by horizontal
                            // distance to the player's foot, and the other branches use vertical
                            // measures taken from his box.
                            if (level == 6)
                                groundToJump = groundToJump.OrderBy(x => Math.Abs(x.pointA.Y - CollisionBox.Y + CollisionBox.Height)).ToList();
                            else if (level == 2)
                                groundToJump = groundToJump.OrderBy(x => Math.Abs(kandarFoot.X - x.pointA.X)).ToList();
                            else
                                groundToJump = groundToJump.OrderBy(x => Math.Abs(x.pointA.Y - CollisionBox.Y)).ToList();

                            // With no candidate he turns toward the player. Otherwise the flag
                            // keeps the end-of-Update CheckDirection from undoing the platform
                            // direction.
                            if (groundToJump.Count == 0)
                                CheckDirection(kandar);
                            else isLookinForPlatform = true;

                            // Only the first tile is used. He turns toward its first point and
                            // jumps if it is within 300 pixels. With box X at 1000, a tile at 800
                            // makes him face left and jump; a tile at 600 makes him face left
                            // without jumping.
                            foreach (GroundTile t in groundToJump)
                            {
                                // just check where he has to aim first.
                                if (t.pointA.X < CollisionBox.X) { direction = -1; facing = -1; }
                                else if (t.pointA.X > CollisionBox.X) { direction = 1; facing = 1; }

                                if (t.pointA.X > CollisionBox.X - 300 && t.pointA.X < CollisionBox.X) { direction = -1; facing = -1; if (!isJumping) GoJump(); }
                                else if (t.pointA.X < CollisionBox.X + 300 && t.pointA.X > CollisionBox.X) { direction = 1; facing = 1; if (!isJumping) GoJump(); }
                                break;
                            }

                        }
                    }

                    if (isJumping)
                    {
                        Jump(gameTime);
                    }

                    // let's do it real lazy! when it's far from him but not too far, it chases kandar.
                    if (!isBlocking && !isShooting && !isFreezed && !isHitting)
                    {
                        if (Math.Abs(position.X - kandar.Position.X) <= 450 && Math.Abs(position.X - kandar.Position.X) > 50
                            && ((!isJumping && Math.Abs(position.Y - kandar.Position.Y) <= 90) || (isJumping && Math.Abs(position.Y - kandar.Position.Y) <= 350)))
                        {
                            if (!isChasing) isChasing = true;
                        }
                        else if (!isChasing)
                        {
                            if (isJumping) sprite.PlayAnimation(jumpAnimation);
                            else sprite.PlayAnimation(idleAnimation);
                        }
                    }

                    // Once the timer fires and the player is within 1000 by 100 pixels, he slashes
                    // if the player is closer than 150 by 70. Otherwise he throws a horizontal
                    // knife toward the player. A separate test covers a player within 150 pixels
                    // horizontally but 50 to 1500 away vertically: he jumps and throws downward,
                    // or upward when the player is higher.
                    if (isChasing)
                    {
                        // and here it spams shoot each random frames.
                        if (!isShooting)
                        {
                            timerBeforeShot += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (timerBeforeShot > maxTimerBeforeShot)
                            {
                                timerBeforeShot = 0;

                                if (Math.Abs(kandar.Position.X - Position.X) < 1000 && Math.Abs(kandar.Position.Y - Position.Y) < 100 && !isHitting && !isShooting)
                                {
                                    if (Math.Abs(kandar.Position.X - position.X) < 150 && Math.Abs(kandar.Position.Y - position.Y) < 70)
                                    {
                                        sprite.FrameIndex = 0;
                                        isHitting = true;
                                    }
                                    else
                                    {
                                        v = 0;
                                        h = 1;
                                        if (kandar.Position.X < Position.X) h = -1;
                                        sprite.FrameIndex = 0;
                                        sprite.PlayAnimation(dropAnimation);
                                        Attack();
                                    }
                                }
                                if (Math.Abs(kandar.HitBox.X - CollisionBox.X) < 150 && Math.Abs(kandar.HitBox.Y - CollisionBox.Y) < 1500 && Math.Abs(kandar.HitBox.Y - CollisionBox.Y) > 50 && !isHitting)
                                {
                                    if (!isJumping) GoJump();

                                    // Shoot sets isShooting even when it throws nothing. If the
                                    // horizontal throw above ran on this tick, no vertical knife
                                    // follows.
                                    if (!isShooting)
                                    {
                                        v = 1; h = 0;
                                        sprite.PlayAnimation(jumpDropDownAnimation);
                                        sprite.FrameIndex = 0;

                                        // also here this loop checks if he has to shoot à la flick' or à l'anturchan

                                        if (kandar.HitBox.Y < CollisionBox.Y) { v = -1; sprite.PlayAnimation(jumpDropUpAnimation); }
                                        Attack();
                                    }

                                }
                            }
                        }
                    }

                }
                // The slash runs until the frame index passes 3, then normal behavior returns.
                if (isHitting)
                {
                    sprite.PlayAnimation(slashAnimation);

                    if (sprite.FrameIndex > 3)
                        isHitting = false;
                }


                // Touching him hurts the player only while he has hit points left.
                if (CollisionBox.Intersects(kandar.HitBox) && hitPoints > 0)
                    kandar.isGettingHit = true;

                // Ground collision runs on every unfrozen, unpaused frame, and it is what ends a
                // jump by landing.
                HandleCollisions(groundLocal, kandar);

                if (isOnGround && isJumping) isJumping = false;

            }

            // On level 4, falling below Y -2325 sends him back to (2985,-4000).
            if (level == 4 && position.Y > -2325)
            {
                position.X = 2985;
                position.Y = -4000;
            }

            // While grounded and chasing he turns to face the player, unless a platform is being
            // targeted.
            if (isOnGround && isChasing && !isLookinForPlatform) CheckDirection(kandar);
        }

        /// <summary>
        /// He turns only when the player lies wholly to one side. Overlapping keeps the current
        /// direction. The player's right edge is taken as LeftFoot.X plus the hitbox width.
        /// </summary>
        public void CheckDirection(Player kandar)
        {
            if (kandar.LeftFoot.X + kandar.HitBox.Width < CollisionBox.X)
            {
                direction = -1;
                facing = -1;
            }
            if (kandar.LeftFoot.X > CollisionBox.X + CollisionBox.Width)
            {
                direction = 1;
                facing = 1;
            }
        }
        /// <summary>
        /// At 60 frames per second jumpStep rises by about 0.83 per frame. It goes from -14 to 0 in
        /// about 17 frames, lifting him roughly 119 pixels beyond GoJump's 26, then falls faster
        /// until it reaches the cap of 15.
        /// </summary>
        public void Jump(GameTime gameTime)
        {
            // simple jump using jumpstep
            jumpStep += 50 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (jumpStep > 15) jumpStep = 15;
            position.Y += jumpStep;
            if (!isHitting) sprite.PlayAnimation(jumpAnimation);
        }

        /// <summary>
        /// Sets him going up
        /// </summary>
        public void GoJump()
        {
            position.Y -= 26;
            jumpStep = maxJumpStep;
            isJumping = true;
        }

        /// <summary>
        /// Returns at once while he is slashing, or while he is shooting on the ground. On each
        /// grounded frame there is a 1 in 30 chance to start a pause. At chargeSpeed 260 and 1/60
        /// second per frame he moves about 4.33 pixels, or 2.17 when poisoned. On level 2 his X is
        /// capped at 6200.
        /// </summary>
        public void Charge(GameTime gameTime)
        {
            if (isShooting && !isJumping) return;
            if (isHitting) return;

            speed = chargeSpeed;
            if (isShooting && sprite.Animation == dropAnimation && sprite.FrameIndex < 2)
                sprite.PlayAnimation(dropAnimation);
            else
                if (!isJumping && !isHitting)
                {
                    if(isOnGround)
                        if (n.Next(0, 30) == 1)
                            isInPause = true;
                    sprite.PlayAnimation(runAnimation);
                }
            maxMoves++;
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (isPoisoned)
                velocity.X /= 2;
            position.X += velocity.X * direction * (isWinded ? 0 : 1);

            if (level == 2)
                if (position.X > 6200) position.X = 6200;
        }

        /// <summary>
        /// Compares the player's current frame with the last frame of the given animation, not of
        /// the animation that is playing.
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
        /// Create a new bullet from the pool of weapons and set it as active to be drawn.
        /// </summary>
        /// <param name="HorizontalShotDir">Horizontal direction of shot.</param>
        /// <param name="VerticalShotDir">Vertical direction of shot.</param>
		public void Shoot(List<Weapon> weapons, int HorizontalShotDir, int VerticalShotDir )
        {
            // Poison blocks throwing. isShooting is set before the spacing test, so the throw lock
            // starts even when no knife leaves.
            if (isPoisoned) return;
            if (isShooting) return;

            isShooting = true;

            // No new knife while the newest live one is 200 to 1000 pixels away horizontally and
            // within 100 vertically. This limits how many knives are in the air at once.
            if (weapons.Count > 0)
            {
                if (Math.Abs(weapons[weapons.Count - 1].Position.X - Position.X) < 1000 &&
                    Math.Abs(weapons[weapons.Count - 1].Position.X - Position.X) > 200 &&
                    Math.Abs(weapons[weapons.Count - 1].Position.Y - Position.Y) < 100)
                    return;
            }

            // Horizontal knives get wide, flat margins. Vertical knives get the same numbers
            // swapped between the axes.
            offWeapons[0].marginLeft = -32;
            offWeapons[0].marginRight = 64;
            offWeapons[0].marginTop = -10;
            offWeapons[0].marginBottom = 20;

            // the margin n all are used to make the weapon not collide with the bullet, check Weapon.class
            if (VerticalShotDir != 0)
            {
                offWeapons[0].marginLeft = -10;
                offWeapons[0].marginRight = 20;
                offWeapons[0].marginTop = -32;
                offWeapons[0].marginBottom = 64;
            }


            // The pooled knife is reset and given the shared animations. It is marked to show the
            // miss effect at the end of its path or time to live.
            offWeapons[0].StartUp(Position);
            offWeapons[0].isActive = true;
            offWeapons[0].isRotatingFollowingAim = true;
            offWeapons[0].bulletAnimation = weaponAnimation;
            offWeapons[0].bulletHitAnimation = Arma.bulletHitAnimation;
            offWeapons[0].bulletMissAnimation = Arma.bulletMissAnimation;
            offWeapons[0].mustDrawMissWhenEndsPath = true;
            offWeapons[0].mustDrawMissWhenEndsTTL = true;
            offWeapons[0].sprite.PlayAnimation(offWeapons[0].bulletAnimation);
            // The origin is the center of the hit animation's frame, not the knife frame.
            offWeapons[0].origin.X = offWeapons[0].bulletHitAnimation.FrameWidth / 2;
            offWeapons[0].origin.Y = offWeapons[0].bulletHitAnimation.FrameHeight / 2;
            // The spawn height is 20 or 40 pixels below position, 50/50. Horizontal knives are
            // then raised 30 pixels, and vertical ones move 20 pixels toward the facing side. For
            // position (1000,-500), a horizontal knife with the +40 draw starts at (1000,-490).
            offWeapons[0].position = Position;
            offWeapons[0].position.Y = Position.Y + 20;
            if (n.Next(2) == 1) offWeapons[0].position.Y = Position.Y + 40;
            if (VerticalShotDir != 0) offWeapons[0].position.X += direction * 20;
            if (VerticalShotDir == 0) offWeapons[0].position.Y -= 30;

            // Knife speed is 15, or 17 on level 6.
            offWeapons[0].speed = 15;
            if (level == 6)// you're a heck
                offWeapons[0].speed = 17;

            // set him shooting in the right direction
            if (VerticalShotDir != 0)
            {
                // The path target is 1200 pixels along one axis, with the matching axis flag set.
                if (VerticalShotDir == 1)
                    offWeapons[0].loadTraiettoria(new Vector2(0, 1200), 0, 1);
                else
                    offWeapons[0].loadTraiettoria(new Vector2(0, -1200), 0, 1);
            }
            else
            {
                if (HorizontalShotDir == 1)
                    offWeapons[0].loadTraiettoria(new Vector2(1200, 0), 1, 0);
                else
                    offWeapons[0].loadTraiettoria(new Vector2(-1200, 0), 1, 0);
            }


            offWeapons[0].Shoot(offWeapons[0].Position, facing, offWeapons[0].verticalDirection);


            // The knife moves from the pool to the live list, so it is never in both.
            weapons.Add(offWeapons[0]);
            offWeapons.RemoveAt(0);
        }

        /// <summary>
        /// For each live knife: if it touches the player while he still has hit points, the knife
        /// ends and the player is flagged as hit. idleBeforeStart delays movement by one count per
        /// call. The player's familiar destroys knives it touches. Knives that are no longer active
        /// then go back to the pool and leave the live list.
        /// </summary>
        public void UpdateWeapons(Player kandar, GameTime gameTime, GroundTile[] ground, float maxCameraPositionY, Cinemation cine)
        {
            float timer = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Weapon w in weapons)
            {
                if (w.HitBox.Intersects(kandar.HitBox) && hitPoints > 0)
                {
                    w.isActive = false;
                    kandar.isGettingHit = true;
                    cine.Add(w.bulletHitAnimation, w.HitBoxPosition, w.sprite, direction, 1, Color.White, 0);
                }

                if (w.idleBeforeStart > 0) w.idleBeforeStart--;
                else
                {
                    w.sprite.PlayAnimation(w.bulletAnimation);
                    w.Move(timer, cine);
                }

                if (w.isActive && w.bulletAnimation != null)
                {
                    if (kandar.FamiglioBlackDemon.isActive)
                    {
                        if (w.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            w.isActive = false;
                            cine.Add(w.bulletHitAnimation, w.HitBoxPosition, w.sprite, direction, w.scale, Color.White, 0);
                        }

                    }
                }
            }

            for (int i = 0; i < weapons.Count; i++)
            {
                if (!weapons[i].isActive)
                {
                    offWeapons.Add(weapons[i]);
                }
            }

            for (int i = weapons.Count - 1; i >= 0; i--)
            {
                if (P(weapons[i]))
                    weapons.RemoveAt(i);
            }
        }

        /// <summary>
        /// Clamps the position to the bounds first, then tests only tiles that horizontally overlap
        /// the span between his feet. It handles steep short walls ahead of him and then snaps him
        /// onto the first floor line found under his feet.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground, Player kandar)
        {
            if (position.Y > maxPosY) position.Y = maxPosY;
            if (position.Y < minPosY) position.Y = minPosY;
            if (position.X < minPosX) position.X = minPosX;
            if (position.X > maxPosX) position.X = maxPosX;

            isOnGround = false;

            // A tile qualifies if it starts between his feet, covers both feet, or ends between
            // them.
            var groundToProcess = ground.Where(u => (u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X)
                || (u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X)
                || (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X));
            foreach (GroundTile t in groundToProcess)
            {
                float m = (t.pointB.Y - t.pointA.Y) / (t.pointB.X - t.pointA.X);
                // the standard boring patterns n all

                if (direction == 1 && !t.isRotating && RightFoot.X >= t.pointA.X && RightFoot.X < t.pointA.X + 20 &&
                    t.pointB.X - t.pointA.X < 250 && t.pointA.Y < RightFoot.Y - 5 && t.pointB.Y > RightHead.Y &&
                    Math.Abs(t.pointB.Y - t.pointA.Y) > (t.pointB.X - t.pointA.X) * 1.5f)
                {
                    if (isChasing)
                    {
                        if (isJumping)
                        {
                            if (t.pointB.X - LeftFoot.X >= 0 && t.pointB.X - LeftFoot.X < 40)
                                position.X -= (t.pointB.X - LeftFoot.X);
                        }
                        else
                        {
                            if (kandar.Position.X > position.X && direction == 1)
                                if (!isJumping) GoJump(); else direction *= -1;
                            else
                                direction *= -1;
                        }
                    }
                    else
                        direction *= -1;
                }

                // Left wall: he is first shifted by the distance from his left foot to the tile's
                // second point. Here direction is -1, so the inner direction == 1 test fails and a
                // grounded chase turns him around; a jumping chase only shifts him.
                if (direction == -1 && !t.isRotating && LeftFoot.X <= t.pointA.X && LeftFoot.X > t.pointA.X - 20 &&
                    t.pointB.X - t.pointA.X < 250 && t.pointA.Y < LeftFoot.Y - 5 && t.pointB.Y > LeftHead.Y &&
                    t.pointB.Y - t.pointA.Y > (t.pointB.X - t.pointA.X) * 1.5f)
                {
                    position.X += (t.pointB.X - LeftFoot.X);
                    if (isChasing)
                    {
                        if (!isJumping)
                        {
                            if (kandar.Position.X > position.X && direction == 1)
                                if (!isJumping) GoJump(); else direction *= -1;
                            else
                                direction *= -1;
                        }
                    }
                    else
                        direction *= -1;
                }

                // The foot counts as on the line when it is from 15 pixels above to 25 pixels
                // below the line's Y at the foot's X, rounded. GoJump's 26-pixel lift and
                // GoJumpDown's 36-pixel drop both escape this band.
                if ((LeftFoot.Y >= (float)Math.Round(t.pointA.Y + m * (LeftFoot.X - t.pointA.X))
                    && LeftFoot.Y <= (float)Math.Round(t.pointA.Y + m * (LeftFoot.X - t.pointA.X)) + 25)
                    || (LeftFoot.Y <= (float)Math.Round(t.pointA.Y + m * (LeftFoot.X - t.pointA.X))
                    && LeftFoot.Y >= (float)Math.Round(t.pointA.Y + m * (LeftFoot.X - t.pointA.X)) - 15))
                {
                    // The tile must also cover the feet horizontally. The first case accepts a
                    // tile starting between his feet only if its slope is 0.5 or less.
                    if ((LeftFoot.X < t.pointA.X && Math.Abs(m) <= 0.5)
                        && RightFoot.X > t.pointA.X && RightFoot.X <= t.pointB.X
                        || (LeftFoot.X >= t.pointA.X && LeftFoot.X <= t.pointB.X && RightFoot.X >= t.pointB.X)
                        || (LeftFoot.X >= t.pointA.X && RightFoot.X <= t.pointB.X))
                    {
                        // Places the feet on the line. Flat tiles use pointA.Y directly. For a
                        // flat tile at Y -400 with his foot at -395, position.Y becomes -470. The
                        // break stops at the first tile that fits.
                        position.Y = t.pointA.Y + m * (LeftFoot.X - t.pointA.X) - Height;
                        if (t.pointA.Y == t.pointB.Y)
                            position.Y = t.pointA.Y - Height;
                        isOnGround = true;
                        velocity.Y = 0;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws only knives whose start delay has run out and which are not drawn additively.
        /// </summary>
        public void DrawWeapons(GameTime gameTime, SpriteBatch sb, bool front, bool isGameAnimatingSprites)
        {
            foreach (Weapon w in weapons)
            {
                if (w.idleBeforeStart == 0)
                    if (!(w.mustDrawAdditive))
                    {
                        w.Draw(sb, gameTime, isGameAnimatingSprites);
                    }
            }
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            return;
        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Knives are drawn before the body, so he appears over them.
            DrawWeapons(gameTime, sb, false, isGameAnimatingSprites);



            if (sprite.Animation == null) return;

            Color shadow = Color.White;
            shadow.R = 0;
            shadow.B = 0;
            shadow.G = 0;
            shadow.A = 180;

            if (facing == -1) flip = SpriteEffects.FlipHorizontally;
            else flip = SpriteEffects.None;

            // The shadow is drawn only on the ground, as black at alpha 180, offset up and left by
            // 50 pixels.
            if (isOnGround)
                sprite.DrawShadow(gameTime, sb, new Vector2(Position.X - 50, Position.Y - 50), .25f, flip, shadow, false);

            if (isGettinHit || isFreezed) shadow = deathColor;

            // While frozen the animation stops advancing and he is drawn cyan. The return skips
            // the tint and particle camera code below.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb,
                    position, 0, scale, flip, Color.Cyan, isGameAnimatingSprites);
                return;
            }


            shadow = Color.White;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            sprite.Animation.mustAnimate = true;

            // Poison picks a new random violet each draw, so the tint flickers.
            if (isPoisoned)
            {
                deathColor = Color.DarkViolet;
                deathColor.R = (byte)n.Next(120, 155);
                deathColor.B = (byte)n.Next(180, 245);
                shadow = deathColor;
            }
            if(isBurning)
            {
                // Green is a byte, so adding 18 on each draw wraps past 255 and the burn tint
                // cycles.
                burnColor.G += 18;
                deathColor = burnColor;
                shadow = deathColor;
            }
            sprite.Draw(gameTime, sb,
                       position, 0, scale, flip, shadow, isGameAnimatingSprites);

            // The particle camera is updated only while he has horizontal velocity. The view
            // shifts by the negative camera position and scales by Zoom. The projection maps the
            // viewport with Y growing downward and depth from 0 to 1000.
            if (velocity.X != 0)
            {
                GraphicsDevice GraphicsDevice = sb.GraphicsDevice;

                // particles n all
                Matrix transltion = Matrix.CreateTranslation(new Vector3(-cameraPosition.X, -cameraPosition.Y,
                    -cameraDistance))
                    * Matrix.CreateScale(new Vector3(Zoom, Zoom, 1))
                    * Matrix.CreateTranslation(new Vector3(0, 0, 0));
                Matrix projectn = Matrix.CreateOrthographicOffCenter(0, GraphicsDevice.Viewport.Width,
                    GraphicsDevice.Viewport.Height, 0, 0, 1000);


                // particles n all
                for (int i = 0; i < piagheArmourParticles.Length; i++)
                {
                    piagheArmourParticles[i].SetCamera(transltion, projectn);
                }
            }
        }

    }
}
