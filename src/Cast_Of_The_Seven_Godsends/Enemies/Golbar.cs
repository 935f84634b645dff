/*
 * Runs a boss enemy that waits below the arena, rises into view when the player comes near, and
 * then switches between walking, two punches, a charged flame sweep and volleys of three
 * soul-flame projectiles. Update is the per-frame entry point. It applies wind, lets player
 * weapons cancel projectiles, moves projectiles through UpdateWeapons, and then hands control to
 * Dies, the freeze branch, Spawn or the attack scheduler, which runs AttackPunch,
 * ShootingFireBall, SpitFire or Walk. Projectiles come from two pools of Weapon objects that move
 * between parked and active lists, so LoadContent must fill the pools before StartUp resets them
 * for a fight. The flags isHitting, isSpittingFire and isSpittingFireBall decide which attack
 * runs, and timeToSpitFire is shared by both fire attacks. Draw and DrawAdditiveWeapon render the
 * body, the flame and the projectiles, and Draw also passes camera matrices to the particle
 * emitters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// A mid-boss that Walk and SpitFire keep between X 5000 and 6150 by reversing direction or
    /// clamping at those bounds.
    /// </summary>
    class Golbar : Enemy
    {
        /// <summary>
        /// Thresholds in seconds, each compared with the matching time counter. The punch, flame
        /// and fireball thresholds are re-rolled to a whole 2 to 5 seconds each time their attack
        /// starts.
        /// </summary>
        private float maxTimeBeforeCheckDirection = 1f;
        private float maxTimeBeforePunch = 2f;
        private float maxTimeToStayRise = 1.2f;
        private float maxTimeBeforeSpitFire = 2f;
        private float maxTimeBeforeSpitFireBall = 2f;
        /// <summary>
        /// End point shared by the flame sweep and the fireball volley. Both compare timeToSpitFire
        /// against it, and poison or wind push that counter past it to end the running phase.
        /// </summary>
        private float maxTimeToSpitFire = 6f;
        /// <summary>
        /// Minimum gap between fireball shots. After each shot timeSpitFireDelay is reset to 0.3,
        /// so later shots come about 0.5 s apart. Update starts the counter at 0.7, so the first
        /// shot needs only 0.1 s more.
        /// </summary>
        private float maxTimeSpitFireDelay = 0.8f;
        private float maxTimeWaitToSpawn = 2f;

        private Animation bodyAnimation;
        private Animation bodyStareAnimation;
        private Animation bodyAttackAnimation;
        private Animation bodyAttack2Animation;
        private Animation spitFire1Animation;
        private Animation chargeAttackAnimation;
        private Animation spitFire2Animation;
        private Animation spitWind1Animation;
        private Animation spitWind2Animation;
        private Animation deathAnimation;
        private Animation rise1Animation;
        private Animation rise2Animation;
        private Animation soulFlameAnimation;
        private Animation rockBulletAnimation;
        private Animation rockMissBulletAnimation;
        private Animation soulFlameMissAnimation;

        /// <summary>
        /// spriteBody plays every body animation in turn. spriteFireBall only draws the large flame
        /// shown during the flame loop.
        /// </summary>
        private AnimationPlayer spriteBody;
        private AnimationPlayer spriteFireBall;

        private bool isChargingHit = false;
        private bool isSpawned = false;
        private bool isSpittingFire = false;
        private bool isSpittingFireBall = false;

        /// <summary>
        /// Set to -500,-500 in LoadContent and kept relative to the body by Spawn, Walk and
        /// SpitFire once the boss is up.
        /// </summary>
        private Vector2 positionHead = Vector2.Zero;

        /// <summary>
        /// Active projectiles sit in fireBall and rockFall, and idle ones in offFireBall and
        /// offRockFall. A Weapon moves to its active list when fired and back to its parked list
        /// once isActive turns false. Each pair shares the 12 objects created in LoadContent.
        /// </summary>
        private List<Weapon> fireBall = new List<Weapon>(12);
        private List<Weapon> offFireBall = new List<Weapon>(12);
        private int fireSwitch = 1;

        private List<Weapon> rockFall = new List<Weapon>(12);
        private List<Weapon> offRockFall = new List<Weapon>(12);

        /// <summary>
        /// Five ring emitters outline the burning body in Update, two rock emitters each get three
        /// points per falling rock, and two eye emitters only receive camera updates here. All nine
        /// are added to the game's components in LoadContent.
        /// </summary>
        private RingFireParticleSystem[] fireParticles = new RingFireParticleSystem[5];
        private SecondFireArmourParticleSystem[] eyeFireParticles = new SecondFireArmourParticleSystem[2];
        private MassoArmourParticleSystem[] rockFireParticles = new MassoArmourParticleSystem[2];
        
        private SoundEffect screamSound;
        private SoundEffectInstance screamSoundInstance;
        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;

        /// <summary>
        /// Four instances of one sound, played in turn through soundCounter, which wraps from 3
        /// back to 0 after each volley.
        /// </summary>
        private SoundEffectInstance[] fireBallSoundInstance = new SoundEffectInstance[4];
        private SoundEffect fireballSound;
        private int soundCounter = 0;


        /// <summary>
        /// Scratch vector reused for every emitter position. Each use sets X and Y before the
        /// vector is passed on.
        /// </summary>
        private Vector3 posParticle = new Vector3();

        private float timeBeforeCheckDirection, timeBeforePunch, timeToStayRise, timeBeforeSpitFire, timeBeforeSpitFireBall;
        private float timeToSpitFire, timeSpitFireDelay, timeWaitToSpawn, vFrz, sFrz;
        /// <summary>
        /// Sum of raw weapon damage landed while the combo window is open. When the window closes,
        /// a total above 55 is shown as CRITICAL. If the boss dies during the window, a total above
        /// 80 is shown as FATAL.
        /// </summary>
        private float bottePrese = 0f;
        /// <summary>
        /// The first hit opens the window. Update closes it once timerCombo reaches maxTimerCombo,
        /// 0.5 s later, and resets the sum.
        /// </summary>
        private float maxTimerCombo = 0.5f, timerCombo = 0f;
        private bool comboActive = false;

        private bool mustWalkOnshoot = false;

        /// <summary>
        /// Chosen when a punch starts. True selects the downward punch, which hurts a nearby
        /// player. False selects the upward punch, which ends by dropping rocks.
        /// </summary>
        private bool down = false;

        /// <summary>
        /// The hit animation of the killing blow. Dies replays it at random points over the body
        /// for maxTimeToDie seconds, then shows the death animation.
        /// </summary>
        private Animation hitDieAnim;
        private float timeToDie = 0f;
        private float timeToPutHitDieAnim = 0f;
        private Vector2 posHitDie = new Vector2();
        private float maxTimeToDie = 3f;
        private float maxTimeToPutHitDieAnim = 0.5f;

        /// <summary>
        /// Angle of the big flame sprite. SpitFire adds 0.8 per frame during the flame loop and
        /// resets it to 0 once it reaches 10.
        /// </summary>
        private float rotationFlame = 0.8f;
        /// <summary>
        /// Player position copied at the start of each Update, so Shoot and Walk can aim without
        /// being passed the player.
        /// </summary>
        private Vector2 kandarPos;
        private Color color;

        /// <summary>
        /// Static, so every instance draws from one generator.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Body hurt box, always 190 by 180 pixels. During a fireball volley it follows the
        /// spitting pose: frames 0 and 1 raise it to X-110, Y-300, and frame 3 moves it to X-180,
        /// Y-260. Every other case uses X-210, Y-230. For a position of 5600,4464 the default box
        /// starts at 5390,4234.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                if (isSpittingFireBall)
                {
                    if(spriteBody.FrameIndex < 2)
                        return new Rectangle((int)position.X - 110, (int)position.Y - 300, 190, 180);
                    else if (spriteBody.FrameIndex == 3)
                        return new Rectangle((int)position.X - 180, (int)position.Y - 260, 190, 180);
                    else
                        return new Rectangle((int)position.X - 210, (int)position.Y - 230, 190, 180);
                }
                else
                    return new Rectangle((int)position.X - 210, (int)position.Y - 230, 190, 180);
            }
        }

        /// <summary>
        /// 110 by 110 square below the body. The downward punch only damages the player on frame 3,
        /// and only if the player's hit box overlaps this square.
        /// </summary>
        public Rectangle HitBoxPunch
        {
            get
            {
                return new Rectangle((int)position.X - 50, (int)position.Y + 116, 110, 110);
            }
        }

        /// <summary>
        /// Damage area of the flame loop: 230 by 180 pixels starting 170 left of and 170 below
        /// position. UpdateWeapons tests it only while spitFire2Animation plays.
        /// </summary>
        public Rectangle FireCollisionBox
        {
            get
            {
                return new Rectangle((int)position.X - 170, (int)position.Y + 170, 230, 180);
            }
        }

        /// <summary>
        /// Loads animations and sounds, creates the two pools of 12 projectiles and registers the
        /// particle emitters with the game. It must run before StartUp or Update, which expect the
        /// pools and emitters to exist. Each further call would add 12 more Weapon objects to each
        /// parked list and more emitters to the components.
        /// </summary>
        public void LoadContent(ContentManager cm, Game game)
        {
            LoadAnimations(cm);

            bodyStareAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Breath"), 0.12f, true);
            bodyAttackAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Drop_Punch_Up"), 0.18f, false);
            bodyAttack2Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Drop_Punch_Down"), 0.18f, false);
            rise1Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Rise"), 0.08f, false);
            rise2Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Rise_Loop"), 0.1f, true);
            spitFire1Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Flamer"), 0.1f, false);
            chargeAttackAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Charge_Punch"), 0.08f, false);
            spitFire2Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Flamer_Loop"), 0.1f, true);
            spitWind1Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Spite"), 0.1f, true);
            spitWind2Animation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Spite_Loop"), 0.15f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/Golbar_Death"), 0.1f, false);

            soulFlameAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/SoulFlame"), 0.02f, true);
            soulFlameMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Golbar/SoulFlameExplosion"), 0.02f, false);

            rockBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Masso/Stone"), 0.08f, true);
            rockMissBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Masso/StoneExplode"), 0.08f, false);


            // The walk and idle animation is the breathing animation. Walk plays bodyAnimation
            // whenever no fire attack is running.
            bodyAnimation = bodyStareAnimation;

            screamSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/GolbarScream");
            screamSoundInstance = screamSound.CreateInstance();

            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();

            // Each instance can be played on its own, so Shoot takes them in turn rather than
            // restarting a single instance.
            fireballSound = WeaponAudioManager.CommonEnemyBulletSound2;
            for (int i = 0; i < fireBallSoundInstance.Length; i++)
            {
                fireBallSoundInstance[i] = fireballSound.CreateInstance();
            }

            // Starting position. StartUp later moves Y to 5414 so that Spawn has a distance to
            // rise.
            position = new Vector2(5600, 4464);
            positionHead.X = -500;
            positionHead.Y = -500;

            direction = 1;

            spriteBody.PlayAnimation(bodyAnimation);
            spriteFireBall.PlayAnimation(soulFlameAnimation);

            // Fireball pool. Every entry starts inactive with the soul-flame animations and hit
            // margins. Shoot later sets speed, scale, rotation and origin at each launch.
            for (int i = 0; i < 12; i++)
            {
                Weapon wep = new Weapon();
                wep.bulletAnimation = soulFlameAnimation;
                wep.bulletHitAnimation = soulFlameMissAnimation;
                wep.bulletMissAnimation = soulFlameMissAnimation;
                wep.isActive = false;
                wep.marginLeft = -10;
                wep.marginRight = 20;
                wep.marginTop = -10;
                wep.marginBottom = 20;

                offFireBall.Add(wep);
            }

            // Rock pool with wider margins to fit the stone sprite. ShootRock sets speed, scale
            // and trajectory at each launch.
            for (int i = 0; i < 12; i++)
            {
                Weapon wep = new Weapon();
                wep.bulletAnimation = rockBulletAnimation;
                wep.bulletHitAnimation = rockMissBulletAnimation;
                wep.bulletMissAnimation = rockMissBulletAnimation;
                wep.isActive = false;
                wep.marginLeft = -36;
                wep.marginRight = 72;
                wep.marginTop = -26;
                wep.marginBottom = 62;

                offRockFall.Add(wep);
            }
            
            // Each emitter is initialized and added to game.Components, and stays there until
            // Unloadcontent removes it.
            for (int i = 0; i < rockFireParticles.Length; i++)
            {
                rockFireParticles[i] = new MassoArmourParticleSystem(game, cm);
                rockFireParticles[i].Initialize();
                game.Components.Add(rockFireParticles[i]);
            }

            for (int i = 0; i < fireParticles.Length; i++)
            {
                fireParticles[i] = new RingFireParticleSystem(game, cm);
                fireParticles[i].Initialize();
                game.Components.Add(fireParticles[i]);
            }

            for (int i = 0; i < eyeFireParticles.Length; i++)
            {
                eyeFireParticles[i] = new SecondFireArmourParticleSystem(game, cm);
                eyeFireParticles[i].Initialize();
                game.Components.Add(eyeFireParticles[i]);
            }
        }

        public override void ShutSounds()
        {
        }

        /// <summary>
        /// Resets the boss for a new fight: clears status effects and the death timers, returns
        /// every projectile to its pool, marks the boss as a mid-boss, puts it back below the
        /// arena, and randomizes the first attack timers and the facing.
        /// </summary>
        public void StartUp()
        {
            base.StartUp();

            isEnemyActive = true;

            isGettinHit = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            timeToDie = 0;
            timeToPutHitDieAnim = 0;
            isDying = false;

            // Every projectile is first marked inactive, so the backward loops that follow move
            // all of them to the parked lists. Walking backward keeps RemoveAt from skipping the
            // next element.
            foreach (Weapon wep in fireBall)
            {
                wep.isActive = false;
            }

            foreach (Weapon wep in rockFall)
            {
                wep.isActive = false;
            }

            for (int i = fireBall.Count - 1; i >= 0; i--)
            {
                if (!fireBall[i].isActive)
                {
                    offFireBall.Add(fireBall[i]);
                    fireBall.RemoveAt(i);
                }
            }

            for (int i = rockFall.Count - 1; i >= 0; i--)
            {
                if (!rockFall[i].isActive)
                {
                    offRockFall.Add(rockFall[i]);
                    rockFall.RemoveAt(i);
                }
            }

            isBoss = false;
            isMidBoss = true;
            isBossBeaten = false;
            isSpittingFire = false;

            isSpawned = false;
            isSpawning = false;
            isSpittingFireBall = false;

            // 950 pixels below the spawn height of 4464. Spawn raises the body at 1500 px/s, so
            // the climb takes about 0.63 s.
            position.Y = 5414;
            timeToStayRise = 0;

            // NextDouble gives 0 to 1 and Next(2) adds 0 or 1, so each first timer starts between
            // 0 and just under 2 seconds. The first attacks therefore come at different times.
            timeBeforeSpitFire = (float)random.NextDouble() + random.Next(2);
            timeBeforeSpitFireBall = (float)random.NextDouble() + random.Next(2);
            timeBeforePunch = (float)random.NextDouble() + random.Next(2);
            timeToSpitFire = 0;
            timeSpitFireDelay = 0.3f;

            timeWaitToSpawn = 0f;
            isCausingShakeCamera = false;

            comboActive = false;
            timerCombo = 0;

            bottePrese = 0f;
            // Damage counts raw weapon damage after the armour adjustment in
            // UpdateBulletCollision. 550 points of that are needed to start Dies.
            hitPoints = 550;
            direction = 1;

            if (random.Next(2) == 1) direction = -1;
        }

        /// <summary>
        /// Takes the ring-fire and eye-fire emitters out of game.Components, unloads their effect
        /// and disposes them, in that order.
        /// </summary>
        public override void Unloadcontent(Game game)
        {
            for (int i = 0; i < fireParticles.Length; i++)
            {
                game.Components.Remove(fireParticles[i]);
                fireParticles[i].unLoadParticleEffect();
                fireParticles[i].Dispose();
            }
            for (int i = 0; i < eyeFireParticles.Length; i++)
            {
                game.Components.Remove(eyeFireParticles[i]);
                eyeFireParticles[i].unLoadParticleEffect();
                eyeFireParticles[i].Dispose();
            }
        }

        /// <summary>
        /// Launches every parked rock in one row above the arena, then moves the launched rocks to
        /// the active list. The posStart passed in only supplies a Vector2 to overwrite, because X
        /// and Y are both replaced.
        /// </summary>
        private void ShootRock(Vector2 posStart)
        {
            // The row starts at a random X from 4250 to 4549, and each rock adds 250 before it is
            // placed. A start of 4400 puts the rocks at 4650, 4900 and so on. Each rock gets its
            // own Y from 3500 to 3999, so the rocks fall at staggered times.
            posStart.X = random.Next(4250, 4550);

            for (int i = 0; i < offRockFall.Count; i++)
            {
                posStart.X += 250f;
                posStart.Y = random.Next(3500, 4000);

                offRockFall[i].StartUp(posStart);
                offRockFall[i].speed = 20f;
                offRockFall[i].scale = 1.01f;
                offRockFall[i].mustDrawAdditive = false;
                offRockFall[i].sprite.PlayAnimation(rockBulletAnimation);
                offRockFall[i].loadTraiettoria(new Vector2(0, 1700), direction, 1);
                offRockFall[i].isActive = true;
                offRockFall[i].Shoot(posStart, direction, 1);
            }

            // Moves up to 12 rocks from the head of the parked list to the active list. Since
            // every parked rock was just launched, all of them end up active.
            for (int i = 0; i < 12; i++)
            {
                if (offRockFall.Count > 0)
                {
                    rockFall.Add(offRockFall[0]);
                    offRockFall.RemoveAt(0);
                }
            }

        }

        /// <summary>
        /// Fires three soul flames at once from posStart, straight down and at an equal angle to
        /// each side. Nothing fires while poisoned or winded, or while fewer than three flames are
        /// parked.
        /// </summary>
        private void Shoot(Vector2 posStart, AudioManager audio)
        {
            if (isPoisoned || isWinded)
                return;

            if (offFireBall.Count >= 3)
            {
                for (int i = 0; i < 3; i++)
                {
                    offFireBall[i].StartUp(posStart);
                    offFireBall[i].isRotatingPerSe = true;
                    offFireBall[i].rotation = 0.8f;
                    offFireBall[i].rotationDegree = 0.8f;
                    offFireBall[i].speed = 8f;
                    offFireBall[i].scale = 0.8f;
                    offFireBall[i].mustDrawAdditive = true;
                    offFireBall[i].sprite.PlayAnimation(soulFlameAnimation);

                    // The origin is centred on one frame of the bullet animation so that the flame
                    // turns around its middle.
                    offFireBall[i].origin.X = offFireBall[i].bulletAnimation.FrameWidth / 2;
                    offFireBall[i].origin.Y = offFireBall[i].bulletAnimation.FrameHeight / 2;
                }

                // The side spread is a random 250 to 849. When the player stands within 100 pixels
                // of CollisionBox.X, it narrows to 250 to 449 so the side flames land closer in.
                int randomRange = random.Next(250, 850);

                if (Math.Abs(kandarPos.X - CollisionBox.X) < 100f)
                    randomRange = random.Next(250, 450);

                // The trajectories use entries 0, 1 and 2 of the parked list. The loop below takes
                // index 0 three times, and because each pass removes that entry, the same three
                // flames are activated in the same order.
                offFireBall[0].loadTraiettoria(new Vector2(0, 700), direction, 1);
                offFireBall[1].loadTraiettoria(new Vector2(-randomRange, 700), direction, 1);
                offFireBall[2].loadTraiettoria(new Vector2(randomRange, 700), direction, 1);

                for (int i = 0; i < 3; i++)
                {
                    offFireBall[0].isActive = true;
                    offFireBall[0].Shoot(posStart, direction, 1);
                    fireBall.Add(offFireBall[0]);
                    offFireBall.RemoveAt(0);
                }
                fireSwitch = fireSwitch * (-1);
                // Uses the next of the four sound instances, wrapping to 0 after index 3.
                audio.PlaySound(fireBallSoundInstance[soundCounter]);
                soundCounter++;
                if (soundCounter > fireBallSoundInstance.Length - 1)
                    soundCounter = 0;
            }
        }

        /// <summary>
        /// Moves every active projectile, checks it against the player's familiar and the player,
        /// applies the flame-loop damage, trails particles behind rocks and then parks whatever has
        /// become inactive. Update calls it every frame before the dying and freeze checks, so
        /// projectiles keep moving during those states.
        /// </summary>
        private void UpdateWeapons(GameTime gameTime, Cinemation cine, Player kandar)
        {
            foreach (Weapon wep in fireBall)
            {
                wep.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                // Flames start at scale 0.8 in Shoot and grow by 0.02 each frame up to 1.6, which
                // takes about 40 frames.
                if (wep.scale < 1.6f)
                    wep.scale = wep.scale + 0.02f;
                if (wep.isActive && wep.bulletAnimation != null)
                {
                    // An active familiar whose hit box overlaps the projectile destroys it and is
                    // told it is slashing bullets. The hit animation is added at the projectile's
                    // hit position.
                    if (kandar.FamiglioBlackDemon.isActive)
                    {
                        if (wep.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            wep.isActive = false;
                            cine.Add(wep.bulletHitAnimation, wep.HitBoxPosition, wep.sprite, direction, wep.scale, Color.White, 0f);
                        }
                    }
                }
                // A projectile touching the player is spent and flags the player as hit. The
                // player's own state decides what that costs.
                if (wep.HitBox.Intersects(kandar.HitBox))
                {
                    wep.isActive = false;
                    cine.Add(wep.bulletHitAnimation, wep.HitBoxPosition, wep.sprite, direction, wep.scale, Color.White, 0f);
                    kandar.isGettingHit = true;
                }
            }

            foreach (Weapon wep in rockFall)
            {
                wep.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);

                if (wep.isActive && wep.bulletAnimation != null)
                {
                    if (kandar.FamiglioBlackDemon.isActive)
                    {
                        if (wep.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            wep.isActive = false;
                            cine.Add(wep.bulletHitAnimation, wep.HitBoxPosition, wep.sprite, direction, wep.scale, Color.White, 0f);
                        }
                    }
                }
                if (wep.HitBox.Intersects(kandar.HitBox))
                {
                    wep.isActive = false;
                    cine.Add(wep.bulletHitAnimation, wep.HitBoxPosition, wep.sprite, direction, wep.scale, Color.White, 0f);
                    kandar.isGettingHit = true;
                }
            }

            // The flame only hurts during its loop animation, not during the charge or the opening
            // frames. A player already flagged as hit is left as is.
            if (isSpittingFire && spriteBody.Animation == spitFire2Animation)
            {
                if (FireCollisionBox.Intersects(kandar.HitBox))
                    if (!kandar.isGettingHit) kandar.isGettingHit = true;
            }

            // Each rock feeds each of the two rock emitters three points on a vertical line, at 50
            // above, 20 above and 10 below the rock.
            foreach (Weapon wep in rockFall)
            {
                for (int i = 0; i < rockFireParticles.Length; i++)
                {
                    posParticle.X = wep.Position.X;
                    posParticle.Y = wep.Position.Y - 50;
                    rockFireParticles[i].AddParticle(posParticle, Vector3.Zero);
                    posParticle.Y += 30;
                    rockFireParticles[i].AddParticle(posParticle, Vector3.Zero);
                    posParticle.Y += 30;
                    rockFireParticles[i].AddParticle(posParticle, Vector3.Zero);
                }
            }

            // Walking backward lets RemoveAt run without skipping the element that shifts into the
            // freed slot.
            for (int i = fireBall.Count - 1; i >= 0; i--)
            {
                if (!fireBall[i].isActive)
                {
                    offFireBall.Add(fireBall[i]);
                    fireBall.RemoveAt(i);
                }
            }

            for (int i = rockFall.Count - 1; i >= 0; i--)
            {
                if (!rockFall[i].isActive)
                {
                    offRockFall.Add(rockFall[i]);
                    rockFall.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// One frame of a fireball volley: plays the spit loop, advances the volley and delay
        /// counters, fires on frame 2 once the delay allows, and ends the volley after
        /// maxTimeToSpitFire seconds. Update calls Walk right after this, so the boss keeps moving
        /// and turning toward the player between shots.
        /// </summary>
        private void ShootingFireBall(GameTime gt, Vector2 posStart, AudioManager audio)
        {
            // Poison or wind put the counter past the limit, so the check at the end closes the
            // volley in this same frame.
            if(isPoisoned || isWinded)
                timeToSpitFire = maxTimeToSpitFire + 1f;
            
            // With no flames parked the volley ends at once. The rest of the method still runs
            // this frame, and Shoot then fires nothing because it needs at least three parked
            // flames.
            if(offFireBall.Count == 0)
            {
                timeToSpitFire = 0f;
                isSpittingFireBall = false;
            }

            spriteBody.PlayAnimation(spitWind2Animation);

            timeToSpitFire += (float)gt.ElapsedGameTime.TotalSeconds;
            timeSpitFireDelay += (float)gt.ElapsedGameTime.TotalSeconds;

            // Shots fire only on frame 2 of the loop and only after the delay has built up. The
            // launch point is moved 50 left and 150 up from the body. posStart is a Vector2 copy,
            // so the caller's position does not change.
            if (spriteBody.FrameIndex == 2 && timeSpitFireDelay >= maxTimeSpitFireDelay)
            {
                timeSpitFireDelay = 0.3f;
                posStart.X = posStart.X - 50;
                posStart.Y = posStart.Y - 150;
                Shoot(posStart, audio);
            }
            if (timeToSpitFire >= maxTimeToSpitFire)
            {
                timeToSpitFire = 0;
                isSpittingFireBall = false;
            }
        }

        /// <summary>
        /// Rise sequence, called every frame by Update until isSpawned is true. After a 2 s wait
        /// the body climbs from below at 1500 px/s, frozen on the first rise frame. Once at or
        /// above Y 4464 it plays the rise animation, holds the looping rise pose for
        /// maxTimeToStayRise seconds, and then counts as spawned.
        /// </summary>
        public void Spawn(GameTime gt)
        {
            isSpawning = true;
            timeWaitToSpawn += (float)gt.ElapsedGameTime.TotalSeconds;

            if (timeWaitToSpawn >= maxTimeWaitToSpawn)
            {
                if (position.Y <= 4464)
                {
                    // timeToStayRise stays 0 until the loop pose starts, so this restarts the rise
                    // animation each frame only until frame 5 is reached.
                    if (timeToStayRise == 0)
                    {
                        rise1Animation.mustAnimate = true;
                        spriteBody.PlayAnimation(rise1Animation);
                    }
                    // Frame 5 of the rise hands over to the loop. After that the Animation check
                    // keeps this branch running, with camera shake, while the hold timer counts up
                    // to 1.2 s.
                    if (spriteBody.FrameIndex == 5 || spriteBody.Animation == rise2Animation)
                    {
                        isCausingShakeCamera = true;

                        spriteBody.PlayAnimation(rise2Animation);
                        timeToStayRise += (float)gt.ElapsedGameTime.TotalSeconds;

                        if (timeToStayRise > maxTimeToStayRise)
                        {
                            isSpawning = false;
                            isSpawned = true;

                            // The head position is set once here, 150 left of and 40 above the
                            // body.
                            positionHead.X = position.X - 150;
                            positionHead.Y = position.Y - 40;
                        }
                    }
                }
                else
                {
                    // During the climb the frame is held at 0 and mustAnimate is off, so the
                    // sprite does not play until the body reaches spawn height.
                    spriteBody.FrameIndex = 0;
                    rise1Animation.mustAnimate = false;
                    spriteBody.PlayAnimation(rise1Animation);
                    position.Y -= 1500f * (float)gt.ElapsedGameTime.TotalSeconds;
                }
            }
        }

        public override void Attack()
        {
        }

        /// <summary>
        /// One frame of a punch, repeated until isHitting is cleared. The downward punch hurts a
        /// player who overlaps HitBoxPunch on frame 3. The upward punch shakes the camera on frame
        /// 3 and, when its animation finishes, calls ShootRock to rain the whole rock pool.
        /// </summary>
        public void AttackPunch(bool down, Player kandar)
        {
            if (down)
            {
                spriteBody.PlayAnimation(bodyAttack2Animation);
                if ((kandar.HitBox.Intersects(HitBoxPunch)) && (spriteBody.FrameIndex == 3))
                    if (!kandar.isGettingHit)
                        kandar.isGettingHit = true;
                // The attack ends only after the last frames have played and the player reports
                // the animation as done. Update then goes back to scheduling.
                if (spriteBody.FrameIndex >= 5 && spriteBody.bAnimationDone)
                {
                    isHitting = false;
                }
            }
            else
            {
                spriteBody.PlayAnimation(bodyAttackAnimation);
                if (spriteBody.FrameIndex == 3 && !isCausingShakeCamera) isCausingShakeCamera = true;
                if (spriteBody.FrameIndex >= 4 && spriteBody.bAnimationDone)
                {
                    isHitting = false;
                    ShootRock(position);
                }
            }
        }

        /// <summary>
        /// Flame sweep in three stages chosen by timeToSpitFire. Below 0.6 s the charge animation
        /// plays, and the counter only advances once frame 5 is reached. From 0.6 to just under 3
        /// the opening flame plays, and frame 2 adds 3 s in one step. From 3 onward the flame loop
        /// moves the boss at 600 px/s until the counter passes 6 s. A typical sweep therefore goes
        /// 0 to about 0.6, jumps to about 3.6, and loops for roughly 2.4 s.
        /// </summary>
        public void SpitFire(GameTime gametime)
        {
            // Poison or wind push the counter to 7 s. The loop branch then runs for a single frame
            // and ends the sweep.
            if (isPoisoned || isWinded)
                timeToSpitFire = maxTimeToSpitFire + 1f;

            if (timeToSpitFire < 0.6f)
            {
                spriteBody.PlayAnimation(chargeAttackAnimation);
                if (spriteBody.FrameIndex >= 5)
                    timeToSpitFire += (float)gametime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                if (timeToSpitFire >= 3f)
                {
                    rotationFlame += 0.8f;
                    if (rotationFlame >= 10f) rotationFlame = 0f;

                    spriteBody.PlayAnimation(spitFire2Animation);
                    timeToSpitFire += (float)gametime.ElapsedGameTime.TotalSeconds;

                    // Sweeps across the arena at 600 px/s. Passing X 6150 or 5000 reverses the
                    // direction and steps the body back by speed, or by nothing while winded.
                    position.X += direction * 600 * (float)gametime.ElapsedGameTime.TotalSeconds;

                    if (position.X > 6150 || position.X < 5000)
                    {
                        direction = direction * (-1);
                        position.X += direction * (isWinded ? 0 : speed);
                    }

                    positionHead.X = position.X - 100;
                    positionHead.Y = position.Y - 180;

                    if (timeToSpitFire > maxTimeToSpitFire)
                    {
                        isSpittingFire = false;
                        timeToSpitFire = 0;
                    }
                }
                else
                {
                    spriteBody.PlayAnimation(spitFire1Animation);
                    if (spriteBody.FrameIndex >= 2)
                        timeToSpitFire += 3f;
                }
            }
        }

        /// <summary>
        /// Per-frame entry point. The order matters: wind and player-weapon cancellation first,
        /// then projectile movement, then death, freeze, dormancy and spawn checks that each return
        /// early. Only a spawned, unfrozen, living boss takes hits and runs the attack scheduler,
        /// whose choice is punch, then fireball volley, then flame sweep, else walk.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Camera shake is cleared each frame, and only the steps that want it this frame set
            // it again.
            isCausingShakeCamera = false;
            kandarPos = kandar.Position;

            // While winded, every active flame is cancelled, and after maxTimeToBeWinded seconds
            // the wind wears off.
            if (isWinded)
            {
                for (int i = fireBall.Count - 1; i >= 0; i--)
                {
                    fireBall[i].isActive = false;
                }

                for (int i = rockFall.Count - 1; i >= 0; i--)
                {
                    if (!rockFall[i].isActive)
                    {
                        rockFall[i].isActive = false;
                    }
                }

                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (timeToBeWinded > maxTimeToBeWinded)
                {
                    timeToBeWinded = 0;
                    isWinded = false;
                }
            }

            // Player attacks clear flames they overlap. If the sweeping wind spell was executed,
            // every flame is cleared whatever it overlaps.
            foreach (Weapon wep in lb)
            {
                if (kandar.isMagiaVentoSpazzaExecuted
                    || ((wep.name == 5) && (wep.armourKind != 7) && (wep.armourKind != 5) && (wep.armourKind != 4) && (wep.armourKind != 8))
                    || ((wep.name == Weapon.weapon_name.slash)
                    || (wep.name == Weapon.weapon_name.shoot)
                    || (wep.name == Weapon.weapon_name.pole_attack)
                    || (wep.name == Weapon.weapon_name.jump_kick))
                    || (wep.name == Weapon.weapon_name.magia_vento_spazza))
                {
                    foreach (Weapon wep2 in fireBall)
                    {
                        if(kandar.isMagiaVentoSpazzaExecuted ||
                            ((wep2.HitBox.Intersects(wep.HitBox)) && (wep2.isActive)))
                        {
                            wep2.isActive = false;
                            cine.Add(wep2.bulletHitAnimation, wep2.HitBoxPosition, wep2.sprite, direction, wep2.scale, Color.White, 0f);
                        }
                    }
                }
            }

            UpdateWeapons(gameTime, cine, kandar);

            // Dying takes over the whole frame. Dies counts its own timer and ends the boss.
            if (isDying)
            {
                Dies(cine, audio, gameTime);
                return;
            }

            // Frozen: counts the freeze down, still takes hits through UpdateBulletCollision, and
            // skips all movement and attacks until freezeTime reaches 0.
            if (isFreezed)
            {

                if (freezeTime < MaxFreezeTime / 3.0f)
                {

                    //Blinking logic. When you are frozen, you appear to blink.
                    //This is done by moving left and right each separate blink.
                    if (sFrz <= 0)
                    {

                        vFrz *= -1;
                        position.X += vFrz;

                    }
                    sFrz = sFrz * (-1);
                }

                if (freezeTime > 0)
                    freezeTime = Math.Max(0.0f, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                blinkFreezeTimer = Math.Max(0.0f, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                if (freezeTime <= 0) isFreezed = false;
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                return;
            }

            // Turns animation back on, since Draw switches it off while dying.
            spriteBody.Animation.mustAnimate = true;

            // Stays dormant while the player is left of 5400, unless the rise has begun or
            // finished. Because of this return, the spawn check further down only starts once the
            // player reaches 5400, even though it tests 5000.
            if (kandar.Position.X < 5400 && !isSpawned && !isSpawning)
                return;

            // A player past 6800 has left the arena, so the boss is deactivated.
            if (kandar.Position.X > 6800)
            {
                isActive = false;
                return;
            }

            // Twelve emitter points placed symmetrically around the body. Each one is scattered by
            // RandomPointOnCircle onto a ring of radius 100 centred 100 below the given point,
            // which outlines the body in fire.
            posParticle.X = position.X - 50;
            posParticle.Y = position.Y;
            fireParticles[1].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X - 250;
            posParticle.Y = position.Y;
            fireParticles[0].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X + 250;
            posParticle.Y = position.Y;
            fireParticles[1].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X - 50;
            posParticle.Y = position.Y + 80;
            fireParticles[1].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X - 100;
            posParticle.Y = position.Y - 50;
            fireParticles[2].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X + 100;
            posParticle.Y = position.Y - 50;
            fireParticles[3].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X - 150;
            posParticle.Y = position.Y - 100;
            fireParticles[2].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X + 150;
            posParticle.Y = position.Y - 100;
            fireParticles[3].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X - 200;
            posParticle.Y = position.Y - 150;
            fireParticles[4].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X + 200;
            posParticle.Y = position.Y - 150;
            fireParticles[4].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X - 250;
            posParticle.Y = position.Y + 150;
            fireParticles[4].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            posParticle.X = position.X + 250;
            posParticle.Y = position.Y + 150;
            fireParticles[4].AddParticle(RandomPointOnCircle(posParticle.X, posParticle.Y), Vector3.Zero);

            // Closes the combo window 0.5 s after it opened and shows the CRITICAL total if more
            // than 55 damage landed in it. Example: hits of 30 and 30 inside the window give 60
            // and show the text, while a single hit of 50 shows nothing.
            if (comboActive)
            {
                timerCombo += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timerCombo >= maxTimerCombo)
                {
                    if (bottePrese > 55f)
                    {
                        sCritical.Clear();
                        sCritical.Append("CRITICAL\n  -" + bottePrese);
                        txtToDraw.Add(sCritical, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20, Color.Orange, true, facing, true);
                    }
                    timerCombo = 0;
                    comboActive = false;
                    bottePrese = 0;
                }
            }

            // Before spawning the boss is invulnerable, because UpdateBulletCollision also returns
            // until isSpawned. The scream is replayed every frame once the body has reached spawn
            // height.
            if (!isSpawned)
            {
                if (kandar.Position.X > 5000 || isSpawning)
                {
                    Spawn(gameTime);

                    if (position.Y <= 4464)
                        audio.PlaySound(screamSoundInstance);
                }
                isCausingShakeCamera = true;
                return;
            }

            isGettinHit = false;
            UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

            // The punch timer only runs when neither fire attack is active and the boss is free of
            // wind and poison. When it fires, it picks the punch kind and re-rolls the next wait
            // to 2 to 5 seconds.
            if (!isSpittingFire && !isSpittingFireBall && !isWinded && !isPoisoned)
            {
                timeBeforePunch += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (timeBeforePunch > maxTimeBeforePunch)
                {
                    down = false;
                    // Down is chosen when the player's X is within 200 of position.X minus 150.
                    // For a body at 5600 that means a player between 5250 and 5650.
                    if (Math.Abs(kandar.Position.X - position.X + 150) < 200) down = true;
                    isHitting = true;
                    timeBeforePunch = 0;
                    maxTimeBeforePunch = random.Next(2, 6);
                }
            }

            // The flame sweep starts only when no punch or volley is running. It turns the boss
            // toward the player, screams and re-rolls the next wait.
            if (!isChargingHit && !isHitting && !isSpittingFireBall && !isWinded && !isPoisoned)
            {
                timeBeforeSpitFire += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (timeBeforeSpitFire > maxTimeBeforeSpitFire)
                {
                    audio.PlaySound(screamSoundInstance);
                    isSpittingFire = true;
                    timeBeforeSpitFire = 0;
                    direction = kandar.Position.X < position.X ? -1 : 1;
                    maxTimeBeforeSpitFire = random.Next(2, 6);
                }
            }

            // The volley starts only when no punch or sweep is running. Setting the shot delay to
            // 0.7 lets the first shot follow after just 0.1 s.
            if (!isChargingHit && !isHitting && !isSpittingFire && !isWinded && !isPoisoned)
            {
                timeBeforeSpitFireBall += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (timeBeforeSpitFireBall > maxTimeBeforeSpitFireBall)
                {
                    isSpittingFireBall = true;
                    timeBeforeSpitFireBall = 0;
                    timeSpitFireDelay = 0.7f;
                    maxTimeBeforeSpitFireBall = random.Next(2, 6);
                }
            }

            // Only one attack runs per frame, in this order. A flag set by the scheduler above
            // runs in the same frame.
            if (isHitting) AttackPunch(down, kandar);
            else
            if (isSpittingFireBall)
            {
                ShootingFireBall(gameTime, position, audio);
                Walk(gameTime);
            }
            else
                if (isSpittingFire)
                {
                    if (timeToSpitFire < 0.3 || timeToSpitFire > 1.5 || Math.Abs(position.X - kandar.Position.X) > 400) Walk(gameTime);
                    SpitFire(gameTime);
                }
                else
                    Walk(gameTime);
        }

        /// <summary>
        /// Picks a random angle and returns the point on a circle of radius 0.1 around xL,yL, moved
        /// 0.1 down, with Z set to 0.
        /// </summary>
        private Vector3 RandomPixelOnCircle(float xL, float yL)
        {
            double angle = random.NextDouble() * Math.PI * 2.0;
            float x = (float)Math.Cos(angle);
            float y = (float)Math.Sin(angle);

            return new Vector3(xL + x * 0.1f, yL + y * 0.1f + 0.1f, 0);
        }

        /// <summary>
        /// Same construction with radius 100 and the centre moved 100 down. From 5550,4464 the
        /// result has X from 5450 to 5650 and Y from 4464 to 4664.
        /// </summary>
        private Vector3 RandomPointOnCircle(float xL, float yL)
        {
            double angle = random.NextDouble() * Math.PI * 2.0;
            float x = (float)Math.Cos(angle);
            float y = (float)Math.Sin(angle);

            return new Vector3(xL + x * 100, yL + y * 100 + 100, 0);
        }

        /// <summary>
        /// Damage from the player's familiar. An overlap with CollisionBox takes damage straight
        /// off hitPoints with no armour adjustment. The text shows damage times 10, for example -40
        /// for 4. When hit points drop to 0 or below, it starts Dies and shows FATAL if the open
        /// combo exceeded 80.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying) return;

            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation,
                        new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y),
                        fsprite, facing, 1, Color.White, 0f);

                sHit.Clear();
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);

                audio.PlaySound(hitSoundI);

                if (hitPoints <= 0 && isActive)
                {
                    isDying = true;
                    hitDieAnim = hitAnimation;
                    foreach (Weapon wep in fireBall) wep.isActive = true;

                    if (comboActive)
                        if (bottePrese > 80f)
                        {
                            sFatal.Clear();
                            sFatal.Append("FATAL !!\n  -" + bottePrese);
                            txtToDraw.Add(sFatal, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20, Color.Orange, true, facing, true);
                        }
                }
            }
        }

        /// <summary>
        /// Applies every overlapping player weapon. Each hit sets the status effects and death
        /// colour, adjusts damage by armour kind, adds score, shows the hit and grows the combo.
        /// Hits are ignored before the boss has spawned and while it is dying.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {

            if (!isSpawned || isDying) return;
            isFlamed = false;
            if (freezeTime <= 0) isFreezed = false;

            foreach (Weapon wep in lb)
            {
                if (wep.isActiveAndReady() && wep.HitBox.Intersects(CollisionBox))
                {
                    // Weapons marked passable keep flying after a hit. All others are spent on the
                    // boss.
                    if (!wep.isEnemyPassable)
                        wep.isActive = false;
                    
                    // Tint used for the death animation and for Draw. Freeze gives cyan, electric
                    // overrides that with light blue, and flame overrides everything with red.
                    deathColor = Color.White;
                    if (wep.mustElectric) deathColor = Color.LightBlue;

                    if (wep.mustFreeze)
                    {
                        deathColor.R = 50;
                        deathColor.G = 250;
                        deathColor.B = 250;
                    }

                    if (wep.mustElectric) deathColor = Color.LightBlue;

                    // The POISONED text shows only on the hit that first poisons the boss. Poison
                    // then halves walking speed and blocks every attack timer in Update.
                    if (wep.mustPoison && !isPoisoned)
                    {
                        if (!isPoisoned)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, wep.Position.Y - 40), 20, Color.Violet, true, wep.facing, true);
                        }
                        isPoisoned = true;
                    }

                    if (wep.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    if (wep.mustBleed)
                    {
                        if (!isBleeding)
                        {
                            strEffect.Clear();
                            strEffect.Append("BLEEDS!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, wep.Position.Y - 40), 20, Color.Red, true, wep.facing, true);
                        }
                        isBleeding = true;
                    }

                    if (wep.mustFlame) deathColor = Color.Red;

                    // Armour kind 5 halves damage and kind 3 doubles it, and the result is never
                    // below 1. Example: damage 1.5 with kind 5 gives 0.75, which is raised to 1.
                    float k = wep.damage;
                    if (wep.armourKind == 5) k = k / 2;
                    else if (wep.armourKind == 3) k = k * 2;
                    if (k < 1) k = 1;

                    hitPoints -= k;
                    // Score is the whole part of k times 10, doubled when the player has the
                    // clover. A k of 3.6 gives 30, or 60 with the clover.
                    kandar.scorePoints += (int)k * 10 * (kandar.hasQuadrifoglio ? 2 : 1);

                    cine.Add(wep.bulletHitAnimation,
                        wep.Position,
                        wep.sprite, facing, 1, Color.White, 0f);
                    sHit.Clear();
                    sHit.Append("-" + ((int)wep.damage * 10));
                    txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, wep.Position.Y - 20), 5f, Color.Red, true, wep.facing, true);

                    if (wep.isEnemyPassable)
                    {
                        if (wep.hitPassableSoundInstance != null) audio.PlaySound(wep.hitPassableSoundInstance);
                    }
                    else
                        wep.PlayHitSound(audio);

                    // Both branches add the raw damage. The else branch also opens a new 0.5 s
                    // window that Update closes.
                    if (comboActive)
                    {
                        bottePrese += wep.damage;
                    }
                    else
                    {
                        comboActive = true;
                        bottePrese += wep.damage;
                    }

                    

                }

                // Checked for each weapon in the list, but the isDying guard makes the 2000-point
                // bonus and the FATAL text happen once. The weapon being examined at that moment
                // supplies the animation that Dies repeats.
                if (hitPoints <= 0 && isActive && !isDying)
                {
                    kandar.scorePoints += 2000 * (kandar.hasQuadrifoglio ? 2 : 1);
                    isDying = true;
                    foreach (Weapon wep2 in fireBall) wep2.isActive = true;
                    hitDieAnim = wep.bulletHitAnimation;

                    if (comboActive)
                        if (bottePrese > 80)
                        {
                            sFatal.Clear();
                            sFatal.Append("FATAL !!\n  -" + bottePrese);
                            txtToDraw.Add(sFatal, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20, Color.Orange, true, facing, true);
                        }
                }

                // Starts a full freeze and blink period only if the boss is not already frozen, so
                // repeated freezing hits do not extend it.
                if (wep.mustFreeze && !isFreezed)
                {
                    isFreezed = true;
                    freezeTime = MaxFreezeTime;
                    blinkFreezeTimer = MaxBlinkFreezeTime;
                }
            }
        }

        /// <summary>
        /// Death sequence run from Update instead of the normal logic. All projectiles are
        /// cancelled each frame. For 3 s the body sinks 6 pixels per frame, jitters randomly in X
        /// between -20 and 19, and has hit animations added at random points over it with the hit
        /// sound. After that the death animation plays, the boss is flagged as beaten and dead, and
        /// the achievement is set.
        /// </summary>
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt)
        {
            isGettinHit = false;
            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;

            foreach (Weapon wep in fireBall)
            {
                wep.isActive = false;
            }

            foreach (Weapon wep in rockFall)
            {
                wep.isActive = false;
            }

            if (timeToDie < maxTimeToDie)
            {
                position.Y += 6;
                position.X += random.Next(-20, 20);
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim < maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0;
                    // The burst position is spread over roughly the sprite area: X from 330 left
                    // to 59 right of position, and Y from 300 above to 89 below.
                    posHitDie.X = position.X - 280 + random.Next(-50, 340);
                    posHitDie.Y = position.Y - 290 + random.Next(-10, 380);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, spriteBody, facing, 1f, Color.White, 0f);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                cine.Add(deathAnimation, position, spriteBody, facing, 1f, deathColor, 0f);
                isActive = false;
                isBossBeaten = true;
                isDead = true;
                SteamAchievs.SetAchiev("YOU_SHALL_NOT_PASS");

            }
        }

        /// <summary>
        /// Tells the caller to also run DrawAdditiveWeapon for this enemy.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return true;
        }

        /// <summary>
        /// One walking step, called even during a volley. The boss does nothing during a flame
        /// sweep and stands still while the player is within its CollisionBox X range from 50 left
        /// to 100 right. When idle it patrols and bounces between 5000 and 6150. During a volley it
        /// turns toward the player once per second and is clamped to the same range.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (isSpittingFire) return;
            if (!isSpittingFire && !isSpittingFireBall) spriteBody.PlayAnimation(bodyAnimation);

            if (kandarPos.X >= CollisionBox.X - 50 && kandarPos.X <= CollisionBox.X + 100)
                return;

            int walkStep = 5;
            // Integer division, so poison cuts the step from 5 to 2 pixels per frame. Wind cuts it
            // to 0 below.
            if (isPoisoned) walkStep = walkStep/2;
            if (!isSpittingFire && !isSpittingFireBall)
            {
                position.X += direction * (isWinded ? 0 : walkStep);
                // Crossing a bound reverses direction and steps back once, so the body turns
                // around just past the limit.
                if (position.X > 6150 || position.X < 5000)
                {
                    direction = direction * (-1);
                    position.X += direction * (isWinded ? 0 : walkStep);
                }
            }
            else
                if (!isSpittingFire)
                {
                    timeBeforeCheckDirection += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (timeBeforeCheckDirection > maxTimeBeforeCheckDirection)
                    {
                        timeBeforeCheckDirection = 0;
                        // The facing is only checked once per maxTimeBeforeCheckDirection seconds,
                        // so the boss drifts during a volley instead of tracking the player
                        // exactly.
                        if (kandarPos.X < CollisionBox.X + 100) direction = -1;
                        else direction = 1;
                    }

                    position.X += direction * (isWinded ? 0 : walkStep);

                    if (position.X > 6150) position.X = 6150;
                    if (position.X < 5000) position.X = 5000;
                }
            positionHead.X = position.X - 100;
            positionHead.Y = position.Y - 180;
        }

        /// <summary>
        /// Draws the body, rocks, flame and fireballs, then builds the view and projection matrices
        /// and passes them to every emitter, which draw themselves as game components.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, Boolean isGameAnimatingSprites)
        {
            color = Color.White;

            // While dying the frame stops advancing and about one frame in four is skipped, which
            // makes the body flicker.
            if (isDying)
            {
                spriteBody.Animation.mustAnimate = false;
                color = deathColor;
                if (random.Next(4) == 1) return;
            }

            // Tints apply in order, and later ones override earlier ones: frozen gives azure, then
            // poison a random violet, then flame red, then burning. Burning raises the green of
            // burnColor by 18 each frame.
            if (isFreezed && !isGettinHit)
            {
                color = Color.Azure;
            }
            if (isFlamed && isGettinHit)
            {
                color = Color.Red;
            }
            if (isPoisoned)
            {
                deathColor = Color.DarkViolet;
                deathColor.R = (byte)random.Next(120, 155);
                deathColor.B = (byte)random.Next(180, 245);

                color = deathColor;
            }
            if (isFlamed) color = Color.Red;
            if (isBurning)
            {
                burnColor.G += 18;
                deathColor = burnColor;
                color = deathColor;
            }
            // The body is drawn at scale 1.5 with no flip, facing the same way whatever its
            // direction.
            spriteBody.Draw(gameTime, sb, position, 0.0f, 1.5f, SpriteEffects.None, color, isGameAnimatingSprites);

            foreach (Weapon wep in rockFall)
            {
                wep.Draw(sb, gameTime, isGameAnimatingSprites);
            }

            if (isSpittingFire && spriteBody.Animation == spitFire2Animation)
            {
                spriteFireBall.PlayAnimation(soulFlameAnimation);
                spriteFireBall.Draw(gameTime, sb, new Vector2(position.X - 50, position.Y + 250), rotationFlame, 5.5f, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            }

            foreach (Weapon wep in fireBall)
            {
                wep.Draw(sb, gameTime, isGameAnimatingSprites);
            }

            GraphicsDevice device = sb.GraphicsDevice;
            // The view moves the world by the negative camera position and scales it by 0.8. The
            // projection maps viewport pixels with Y pointing down and depth 0 to 1000, so
            // particles line up with sprites in screen space.
            Matrix view = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0)
                    * Matrix.CreateScale(new Vector3(0.8f, 0.8f, 1f));
            Matrix proj = Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width,    // left, right
                device.Viewport.Height, 0,    // bottom, top
                0, 1000);

            for (int i = 0; i < fireParticles.Length; i++) fireParticles[i].SetCamera(view, proj);
            for (int i = 0; i < eyeFireParticles.Length; i++) eyeFireParticles[i].SetCamera(view, proj);
            for (int i = 0; i < rockFireParticles.Length; i++) rockFireParticles[i].SetCamera(view, proj);
        }

        /// <summary>
        /// Additive pass that redraws the flame-loop sprite and the active fireballs, whose
        /// launches set mustDrawAdditive.
        /// </summary>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, Boolean isGameAnimatingSprites)
        {
            if (isSpittingFire && spriteBody.Animation == spitFire2Animation)
            {
                spriteFireBall.PlayAnimation(soulFlameAnimation);
                spriteFireBall.Draw(gameTime, sb, new Vector2(position.X - 50, position.Y + 250), rotationFlame, 5.5f, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            }

            foreach (Weapon wep in fireBall)
            {
                wep.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }
    }
}
