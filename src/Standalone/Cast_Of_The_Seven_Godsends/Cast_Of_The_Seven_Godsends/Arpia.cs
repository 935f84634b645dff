/*
 * Runs a flying enemy that spawns near a given point, patrols between horizontal limits while
 * bouncing inside a vertical band, and every few seconds dives toward the player. LoadContent must
 * supply the animations and scream sound before StartUp randomizes the spawn position and sets the
 * patrol limits. Each Update handles black-hole pull, wind, the freeze shake, contact damage,
 * bullet hits, despawning by distance and attack timing, then calls Walk. Walk moves the enemy by
 * accelerations that build over time, using isAttacking and targetChasePos, which Update sets. On
 * level 5, when the player or spawn X is below 24000, limits follow the player and accelerations
 * are higher. Draw flips and tints the sprite from the state flags the collision code sets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace Cast_Of_The_Seven_Godsends
{
    internal class Arpia : Enemy
    {
        #region FIELDS ARPIA
        private Animation hitAnimation;
        private Animation walkAnimation;
        private Animation deathAnimation;
        private Animation attackAnimation;

        /// <summary>
        /// Plays the looping fly animation; Draw renders through it, and it is also passed to the
        /// cinematics when the death animation is queued.
        /// </summary>
        private AnimationPlayer sprite;

        /// <summary>
        /// Static, so every instance draws from the same generator for spawn offsets, the initial
        /// vertical direction and the poison colour flicker.
        /// </summary>
        static Random n = new Random();

        /// <summary>
        /// Sign multipliers for movement: directionX is always +1 or -1, while directionY can also
        /// be 0 during a dive once the target height is reached.
        /// </summary>
        private float directionX = 1;
        private float directionY = 1;
        /// <summary>
        /// Per-frame step sizes in world units; Walk grows them with elapsed time and caps them at
        /// maxAccelerazioneX/Y.
        /// </summary>
        private float accelerazioneX;
        private float accelerazioneY;

        private float xdistance;
        /// <summary>
        /// Horizontal patrol bounds; Walk turns around when X passes them, and Update recomputes
        /// them on every unfrozen frame.
        /// </summary>
        private float limiteDX;
        private float limiteSX;
        /// <summary>
        /// Vertical bounce band: Walk sends the enemy up once Y reaches limiteBassoSalto and down
        /// once Y reaches limiteAltoSalto, and each patrol step widens the band by 0.02 on both
        /// sides.
        /// </summary>
        private float limiteBassoSalto = 4750;
        private float limiteAltoSalto = 4000;
        private float maxAccelerazioneX = 8;
        private float maxAccelerazioneY = 8;
        private float maxSpeedX = 23;
        private float maxSpeedY = 23;
        /// <summary>
        /// Horizontal distance from the player beyond which Update deactivates the enemy without a
        /// bonus drop.
        /// </summary>
        private int maxLimitFromKandar = 1800;

        private Vector2[] spawnPoint;
        private List<Vector2> chosenSpawnPoint;
        private float rotation = 0.0f;
        private float scale = 1.2f;
        private int maxMovesX;
        private int maxMovesY;

        private SpriteEffects flip = SpriteEffects.None;
        private Vector2 startChasePos = Vector2.Zero;
        private Vector2 targetChasePos = Vector2.Zero;

        /// <summary>
        /// Seconds gathered while not attacking; each time it passes maxTimeToAttack (3), it resets
        /// and a dive may start.
        /// </summary>
        private float timeToAttack = 0;
        private float maxTimeToAttack = 3;
        private bool isAttacking;
        private bool isShooting;
        public Weapon impShot;

        private SoundEffect screamSound;
        private SoundEffectInstance screamSoundInstance;

        /// <summary>
        /// Freeze-shake state: vFrz is the X jolt that flips sign, and sFrz toggles each frame so
        /// the jolt applies every other frame; StartUp sets -4 and -1.
        /// </summary>
        private float vFrz;
        private float sFrz;

        private int level;

        #endregion

        #region PROPERTIES ARPIA
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        #endregion

        #region OVERRIDES PROPERTIES ARPIA
        public override Microsoft.Xna.Framework.Rectangle CollisionBox
        {
            get
            {
                // The box is centred on X and reaches 90 below the position: position (1000, 500)
                // gives a 40x130 box at (980, 460).
                return new Rectangle((int)position.X - 20, (int)position.Y - 40, 40, 130);
            }
        }

        #endregion

        #region CONSTRUCTOR
        public Arpia() : base()
        {
            sprite = new AnimationPlayer();
            isInCycle = false;

            spawnPoint = new Vector2[12];
            spawnPoint[0] = new Vector2(8433, -6478);
            spawnPoint[1] = new Vector2(9174, -6430);
            spawnPoint[2] = new Vector2(10298, -6496);
            spawnPoint[3] = new Vector2(11951, -6781);
            spawnPoint[4] = new Vector2(13289, -7051);
            spawnPoint[5] = new Vector2(14574, -7170);
            spawnPoint[6] = new Vector2(16000, -7300);
            spawnPoint[7] = new Vector2(16887, -7785);
            spawnPoint[8] = new Vector2(18096, -8298);
            spawnPoint[9] = new Vector2(19287, -8558);
            spawnPoint[10] = new Vector2(20248, -8986);
            spawnPoint[11] = new Vector2(21262, -9397);

            chosenSpawnPoint = new List<Vector2>();

            this.timeToAttack = 0;
            this.startChasePos = Vector2.Zero;
            this.targetChasePos = Vector2.Zero;
            this.isAttacking = false;

            this.mustReleaseBonus = true;
            this.bonusFactor = 5;
        }

        /// <summary>
        /// Call after LoadContent; base StartUp runs first, then every flag, timer and limit is
        /// reset so a pooled instance can be reused.
        /// </summary>
        public void StartUp(GameTime gt, Vector2 pos, int livello)
        {
            StartUp();

            this.bonusFactor = 5;
            this.mustReleaseBonus = true;

            this.isBoss = false;
            this.isMidBoss = false;
            this.isBossBeaten = false;

            this.rotation = 0.0f;
            this.scale = 1.2f;
            this.isBlackHoled = false;
            this.isGettinHit = false;
            this.isFreezed = false;
            this.isFlamed = false;
            this.isWinded = false;
            this.isPoisoned = false;
            this.isBleeding = false;
            this.isBurning = false;
            this.zorder = 1;
            this.isInCycle = true;

            timeToAttack = 0;
            startChasePos = Vector2.Zero;
            targetChasePos = Vector2.Zero;
            this.isAttacking = false;

            level = livello;
            // Spawns 200 to 1099 units right of pos and 401 to 500 units above it, plus another
            // 400 higher in HiDef; the level 5 case below instead uses 1500 to 2499 right and 201
            // to 300 above.
            position = new Vector2(pos.X + n.Next(200, 1100), pos.Y + n.Next(-500, -400) + (Art.isHiDef ? -400 : 0));
            if ((livello == 5) && (pos.X < 24000))
                position = new Vector2(pos.X + n.Next(1500, 2500), pos.Y + n.Next(-300, -200));

            // Both spawn offsets are positive, so pos.X is always less than position.X here and
            // the enemy starts with direction and facing set to -1.
            direction = 1;
            facing = 1;

            if (pos.X < position.X)
            {
                direction = -1;
                facing = -1;
            }

            // Next(-1, 2) yields -1, 0 or 1, and 0 is mapped to 1, so the enemy starts moving down
            // two times in three.
            directionY = n.Next(-1, 2);
            if (directionY == 0)
                directionY = 1;

            hitPoints = 46;

            isHitting = false;
            isGettinHit = false;
            isFreezed = false;
            vFrz = -4;
            sFrz = -1;

            // Level 5 before X 24000 gets a patrol span 3500 right and 1000 left of the spawn
            // point, with faster accelerations and a 2800 despawn range; otherwise the span is
            // ±500 and the bounce band lies between Y 4000 and 4750.
            if ((livello == 5) && (pos.X < 24000))
            {
                limiteDX = position.X + 3500;
                limiteSX = position.X - 1000;
                maxAccelerazioneX = 14;
                maxAccelerazioneY = 14;
                maxSpeedX = 33;
                maxSpeedY = 33;
                limiteBassoSalto = 50;
                limiteAltoSalto = -500;
                maxLimitFromKandar = 2800;
            }
            else
            {
                limiteDX = position.X + 500;
                limiteSX = position.X - 500;
                maxAccelerazioneX = 8;
                maxAccelerazioneY = 8;
                maxSpeedX = 23;
                maxSpeedY = 23;
                limiteBassoSalto = 4750;
                limiteAltoSalto = 4000;
                maxLimitFromKandar = 1800;
            }
        }

        #endregion

        #region LOAD CONTENT
        public void LoadContent(ContentManager cm)
        {
            LoadAnimations(cm);

            walkAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Arpia/Arpia_Fly"), 0.1f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Arpia/Arpia_Death"), 0.1f, true);
            hitAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Arpia/Arpia_Attack"), 0.10f, true);
           
            screamSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/Arpia");
            screamSoundInstance = screamSound.CreateInstance();
        }
        #endregion

        #region SOUNDS

        public override void Unloadcontent(Microsoft.Xna.Framework.Game game)
        {
            //do nothing
        }

        #endregion

        #region ADDITIONAL WEAPONS
        public override bool hasAdditiveWeapons()
        {
            return false;
        }


        #endregion

        #region COLLISIONS

        /// <summary>
        /// Applies a hit from a box such as a companion attack: it subtracts damage, shows the hit
        /// animation and a red number at the box corner, and plays the sound. This path awards no
        /// score, unlike bullet hits.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1.0f, Color.White, 0.0f);

                // The number shown is ten times the damage, so 15 damage reads "-150"; sHit is
                // cleared first because it is reused.
                sHit.Clear();
                sHit.Append("-");
                sHit.Append(damage * 10);

                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);

                audio.PlaySound(hitSoundI);

                // The isActive check queues the death animation only once, even if later hits keep
                // the hit points at or below zero.
                if (hitPoints <= 0)
                {
                    if (isActive)
                    {
                        isActive = false;
                        cine.Add(deathAnimation, position, sprite, facing, 1.0f, deathColor, 0.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Checks every weapon in the list against the collision box; each hit subtracts damage,
        /// adds the hit animation and number, plays a sound, and applies burn, bleed, poison or
        /// freeze.
        /// </summary>
        public override void UpdateBulletCollision(System.Collections.Generic.List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            foreach (Weapon b in lb)
            {
                if (checkForHit(b))
                {
                    hitPoints -= b.damage;
                    isGettinHit = true;

                    // A bullet that cannot pass through enemies is used up by this hit; passable
                    // ones stay active and can hit again.
                    if (!b.isEnemyPassable)
                    {
                        b.isActive = false;
                    }

                    cine.Add(b.bulletHitAnimation, b.Position, b.sprite, facing, 1.2f, Color.White, 0.0f);

                    if (b.damage > 0)
                    {
                        sHit.Clear();
                        sHit.Append("-");
                        sHit.Append((int)b.damage * 10);

                        txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100, b.Position.Y - 20), 5f, Color.Red, true, b.facing, true);
                    }

                    if (b.isEnemyPassable)
                    {
                        if (b.hitPassableSoundInstance != null)
                            audio.PlaySound(b.hitPassableSoundInstance);
                    }
                    else
                        b.PlayHitSound(audio);

                    // The later checks win: white by default, cyan when armourWear is 3, and red
                    // whenever the bullet flames.
                    deathColor = Color.White;

                    if (kandar.armourWear == 3)
                        deathColor = Color.Cyan;

                    if (b.mustFlame)
                        deathColor = Color.Red;

                    if (hitPoints <= 0)
                    {
                        if (isActive)
                        {
                            // A kill is worth 100 points, or 200 when the player has
                            // hasQuadrifoglio.
                            kandar.scorePoints = kandar.scorePoints + (100 * (kandar.hasQuadrifoglio ? 2 : 1));
                            isActive = false;
                            cine.Add(deathAnimation, position, sprite, facing, 1.2f, deathColor, 0.0f);
                        }
                    }

                    if (b.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    // The BURNING!, BLEEDS! and POISONED! labels show only on the first
                    // application, since each is checked before its flag is set.
                    if (b.mustBurn)
                    {
                        if (!isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Red, true, b.facing, true);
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

                    if ((b.mustPoison) &&(!isPoisoned))
                    {
                        if (!isPoisoned)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Violet, true, b.facing, true);
                        }
                        isPoisoned = true;
                    }

                    // The not-yet-frozen check keeps repeated freezing hits from resetting
                    // freezeTime to its maximum.
                    if ((b.mustFreeze) && (!isFreezed))
                    {
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                        strEffect.Clear();
                        strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20, Color.Blue, true, b.facing, true);
                    }
                }
            }
        }
        #endregion

        #region UPDATE
        public override void ShutSounds()
        {

        }
        

        /// <summary>
        /// A black hole overrides everything else, wind comes next, and only in the normal state do
        /// freezing, collisions, despawning, attack timing and movement run.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (this.isBlackHoled)
            {
                // Moves along the straight line through the enemy and the black hole: slope a,
                // intercept b, 10 units of X per frame toward the hole, with Y recomputed on the
                // line.
                float a = (kandar.blackHolePos.Y - this.Position.Y) / (kandar.blackHolePos.X - this.Position.X);
                float b = -this.Position.X * a + this.Position.Y;
                int dg = -1;
                if (kandar.blackHolePos.X > this.Position.X)
                    dg = 1;
                this.position.X += 10 * dg;
                this.position.Y = a * this.Position.X + b;
                // Snaps onto the hole if the X step overshoots; within 50 on X and 80 on Y, the
                // enemy is removed.
                if ((kandar.blackHolePos.X - this.position.X) * dg <= 0) this.position = kandar.blackHolePos;
                if ((Math.Abs((kandar.blackHolePos.Y - this.Position.Y)) < 80) && (Math.Abs((kandar.blackHolePos.X - this.Position.X)) < 50))
                    this.isActive = false;
            }
            else if (this.isWinded) 
            {
                // Wind pushes 20 units per frame in the facing direction and 10 upward until the
                // enemy is more than 1500 from the player on X.
                this.position.X += 20 * this.facing;
                this.position.Y -= 10;
                if (Math.Abs(kandar.Position.X - this.position.X) > 1500)
                    this.isActive = false;
            }
            else
            {
                if (isFreezed)
                {
                    // Shake trace from vFrz -4, sFrz -1: frame 1 moves +4, frame 2 stays still,
                    // frame 3 moves -4, and so on, during the last third of the freeze.
                    if (freezeTime < MaxFreezeTime / 3f)
                    {
                        if (sFrz <= 0)
                        {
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

                // The scream plays when the collision box is within 150 of the player's hit box on
                // X and the offset vertical gap is under 200.
                if ((Math.Abs(kandar.HitBox.X - this.CollisionBox.X) < 150) && (Math.Abs(kandar.HitBox.Y -30 - CollisionBox.Y + 100) < 200))
                    audio.PlaySound(screamSoundInstance);

                // Contact hurts the player only while the enemy is not frozen.
                if (CollisionBox.Intersects(kandar.HitBox) && (!isFreezed))
                    kandar.isGettingHit = true;

                // Cleared before bullet collisions, so Draw's hit tint reflects only hits from
                // this frame.
                isGettinHit = false;

                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                // Falling below Y 6500 or drifting too far from the player removes the enemy
                // without a bonus drop.
                if ((position.Y > 6500))
                {
                    mustReleaseBonus = false;
                    isActive = false;
                }

                if (Math.Abs((position.X - kandar.Position.X)) > maxLimitFromKandar)
                {
                    mustReleaseBonus = false;
                    isActive = false;
                }

                if (!isFreezed)
                {
                    // The timer only advances while not attacking, and it resets every 3 seconds
                    // even when the player is too far away (1000 or more on X) for a dive.
                    if (!isAttacking)
                        timeToAttack += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (timeToAttack > maxTimeToAttack)
                    {
                        timeToAttack = 0;
                        if ((!isAttacking) && (Math.Abs(position.X - kandar.Position.X) < 1000))
                        {
                            // The dive target is the player's position 50 lower, pushed past the
                            // player: an enemy at X 2000 with the player at 2600 targets 3050, and
                            // one at 3000 targets 2350.
                            isAttacking = true;
                            startChasePos = position;
                            targetChasePos = kandar.Position;
                            targetChasePos.Y += 50;

                            if ((level == 5) && (kandar.Position.X < 24000))
                                targetChasePos.X = kandar.Position.X + 700;

                            accelerazioneX = 4;

                            if (position.X < targetChasePos.X)
                                targetChasePos.X += 450;
                            else
                                targetChasePos.X -= 250;
                        }
                    }

                    sprite.PlayAnimation(walkAnimation);

                    // On level 5 the patrol limits follow the player, from 100 to 3500 units ahead
                    // of them.
                    if ((level == 5) && (kandar.Position.X < 24000))
                    {
                        limiteDX = kandar.Position.X + 3500;
                        limiteSX = kandar.Position.X + 100;
                        maxAccelerazioneX = 24;
                        maxAccelerazioneY = 14;
                        maxSpeedX = 23;
                        maxSpeedY = 23;
                        limiteBassoSalto = 50;
                        limiteAltoSalto = -500;
                        maxLimitFromKandar = 1800;
                    }
                    else
                    {
                        // Keeps a 1000-wide span around the current midpoint: limits 500 and 1500
                        // have midpoint 1000 and come back as 500 and 1500.
                        limiteDX = (limiteDX + limiteSX) / 2 + 500;
                        limiteSX = limiteDX - 1000;
                        maxAccelerazioneX = 8;
                        maxAccelerazioneY = 8;
                        maxSpeedX = 23;
                        maxSpeedY = 23;
                        limiteBassoSalto = 4750;
                        limiteAltoSalto = 4000;
                        maxLimitFromKandar = 1800;
                    }

                    Walk(gameTime);

                    // Facing is 1 when the player's right edge is left of the enemy and -1
                    // otherwise; Draw flips the sprite for -1.
                    if (kandar.Position.X + kandar.HitBox.Width < position.X)
                    {
                        facing = 1;
                    }
                    else
                    {
                        facing = -1;
                    }

                }
            }
        }
        #endregion

        #region HIT THROWABLE AND BOSS FIRE
        /// <summary>
        /// A weapon counts as a hit only when it is active and ready and its hit box overlaps the
        /// collision box.
        /// </summary>
        public bool checkForHit(Weapon b)
        {
            if (b.isActiveAndReady() == true)
                if (b.HitBox.Intersects(CollisionBox))
                    return true;
            return false;
        }
        
        /// <summary>
        /// True when the shot is within 50 of the player on X and its Y lies between 50 below the
        /// player's top and the player's full height.
        /// </summary>
        public bool spitterHits(Player player, Weapon shot)
        {
            if (shot.Position.Y > player.Position.Y + 50 && shot.Position.Y < player.Position.Y + player.Height &&
                Math.Abs(player.Position.X - shot.Position.X) <= 50) return true;

            return false;
        }

        #endregion

        #region OVERRIDES
        /// <summary>
        /// When attacking, the enemy steers toward targetChasePos until it is level with it and
        /// close on X; otherwise it patrols between the limits and the vertical band.
        /// </summary>
        public override void Walk(GameTime gt)
        {
             if (isAttacking)
            {
                // The second condition implies the first, so the enemy heads right only while more
                // than 40 units left of the target.
                if ((position.X < targetChasePos.X) && (position.X + 60 < targetChasePos.X + 20)) 
                    directionX = 1;
                else
                    directionX = -1;

                // Within 100 units of the target height, vertical movement stops, which is the
                // first condition for ending the dive.
                if (Math.Abs(position.Y - targetChasePos.Y) < 100)
                    directionY = 0;
                else
                    if (position.Y < targetChasePos.Y) directionY = 1;
                    else directionY = -1;

                accelerazioneY += (float)gt.ElapsedGameTime.TotalSeconds * 15;

                // Horizontal acceleration grows by 15 per second while the collision box is more
                // than 100 from the target on X, and by 1 per second when closer, so the enemy
                // eases in.
                if (Math.Abs(CollisionBox.X - targetChasePos.X) > 100)
                    accelerazioneX += (float)gt.ElapsedGameTime.TotalSeconds * 15;
                else
                    accelerazioneX += (float)gt.ElapsedGameTime.TotalSeconds * 1;

                if (accelerazioneX > maxAccelerazioneX)
                    accelerazioneX = maxAccelerazioneX;

                if (accelerazioneY > maxAccelerazioneY)
                    accelerazioneY = maxAccelerazioneY;

                float dirX = directionX * accelerazioneX;
                float dirY = directionY * accelerazioneY;

                if (dirX > maxSpeedX)
                    dirX = maxSpeedX;

                if (dirY > maxSpeedY)
                    dirY = maxSpeedY;

                // Poison halves both steps after the speed caps are applied.
                if (isPoisoned)
                {
                    dirX /= 2;
                    dirY /= 2;
                }

                position.X += dirX;
                position.Y += dirY;

                // Once level with the target and within 50 on X, the dive ends: accelerations are
                // reset and the enemy climbs back up.
                if ((directionY == 0) && (Math.Abs(position.X - targetChasePos.X) < 50))
                {
                    isAttacking = false;
                    accelerazioneX = 0;
                    accelerazioneY = 0;
                    directionY = -1;
                }
            }
            else
            { 
                 // Patrol accelerations build more slowly, with vertical capped at 6 instead of
                 // maxAccelerazioneY.
                 accelerazioneY += (float)gt.ElapsedGameTime.TotalSeconds * 2;
                accelerazioneX += (float)gt.ElapsedGameTime.TotalSeconds * 1;

                if (accelerazioneX > maxAccelerazioneX)
                    accelerazioneX = maxAccelerazioneX;

                if (accelerazioneY > 6)
                    accelerazioneY = 6;

                float accX = accelerazioneX;
                float accY = accelerazioneY;
                if (isPoisoned)
                {
                    accX /= 2;
                    accY /= 2;
                }

                position = new Vector2(Position.X + accX * directionX, Position.Y + accY * directionY);

                // At either edge of the band, the vertical direction flips and the step drops to
                // 1.2, so the turn starts slowly.
                if (Position.Y >= limiteBassoSalto)
                {
                    directionY = -1;
                    accelerazioneY = 1.2f;
                }

                if (Position.Y <= limiteAltoSalto)
                {
                    directionY = 1;
                    accelerazioneY = 1.2f;
                }

                // The band widens by 0.02 on each side per call, so after 1000 patrol frames it is
                // 40 units wider.
                limiteAltoSalto -= 0.02f;
                limiteBassoSalto += 0.02f;

                if (Position.X < limiteSX)
                {
                    directionX = 1;
                }

                if (Position.X > limiteDX)
                {
                    directionX = -1;
                }
            }
        }

        public override void Attack()
        {
            
        }

        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            // True once the frame index reaches the last four frames: with 10 frames, from index 6
            // onward.
            if (sprite.FrameIndex < chosenAnimation.FrameCount - 4)
            {
                return false;
            }
            else
                return true;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            
        }

        /// <summary>
        /// Draws nothing until an animation has been played; the hit or frozen tint uses
        /// deathColor, which the collision code sets.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null)
                return;

            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;

            Color c = Color.White;

            if (isGettinHit || isFreezed)
                c = deathColor;

            if (isFreezed)
            {
                // Freezing stops frame advance and draws at scale 1.2 with no rotation.
                sprite.Animation.mustAnimate = false;
                
                sprite.Draw(gameTime, sb, position, 0, 1.2f, flip, c, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if (isBlackHoled)
                {
                    // Being pulled into a black hole shrinks the sprite by 0.005 and turns it 1
                    // radian on every draw.
                    if (this.scale > 0)
                        this.scale -= 0.005f;
                    this.rotation += 1;
                    sprite.Draw(gameTime, sb, position, rotation, this.scale, flip, c, isGameAnimatingSprites);
                }
                else
                {
                    if (isPoisoned)
                    {
                        // Poison redraws with random red (120 to 154) and blue (180 to 244) each
                        // frame, which makes the sprite flicker violet.
                        deathColor = Color.DarkViolet;
                        deathColor.R = (byte)n.Next(120, 155);
                        deathColor.B = (byte)n.Next(180, 245);
                        c = deathColor;
                    }

                    if (isBurning)
                    {
                        // Adding 18 to the byte G wraps around past 255, so the burn tint cycles
                        // through shades from frame to frame.
                        burnColor.G += 18;
                        deathColor = burnColor;
                        c = deathColor;
                    }

                    if (isWinded)
                        rotation += 1;

                    sprite.Draw(gameTime, sb, position, rotation, 1.2f, flip, c, isGameAnimatingSprites);
                }
            }

        }
#endregion
    }
}
