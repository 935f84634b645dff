/*
 * Runs one enemy that appears near the player, picks a running, crawling or flying variant at
 * random, and then moves, takes hits and draws itself on each update. StartUp resets its state and
 * places it beside the player. Update then sends each call into one branch: black-hole pull, spawn
 * animation, wind drift, or normal play. Normal play checks bullet hits, contact with the player
 * and ground collision, then calls Walk. Walk moves flyers inside a box of bounds that Update
 * re-centres on the player, and moves walkers along the ground. Draw reads the flags those steps
 * set, and it also advances effects it owns itself, such as black-hole shrinking and the burn
 * tint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Shared state such as position, facing, hitPoints and the status flags comes from Enemy,
    /// since this class uses it without declaring it. This class only decides how that state
    /// changes and how it is drawn.
    /// </summary>
    class AlienDemon : Enemy
    {

        // ANIMAZIONI

        public Animation walkAnimation;
        /// <summary>
        /// StartUp points walkAnimation at the run, crawl or fly animation, so Walk can play
        /// walkAnimation without checking which variant this is.
        /// </summary>
        public Animation runAnimation;
        public Animation crawlAnimation;
        public Animation crawlFastAnimation;
        public Animation flyAnimation;
        public Animation fallAnimation;
        public Animation deathAnimation;
        public Animation deathFlyAnimation;
        public Animation spawnAnimation;

        // DRAWING

        AnimationPlayer sprite;
        AnimationPlayer spriteShadow;

        // VOLO

        private float directionX = 0;
        /// <summary>
        /// directionX and directionY are each set to ±1. Walk multiplies them by the accelerazione
        /// fields, which are pixel steps per call, to move a flyer.
        /// </summary>
        private float directionY = 0;
        private float accelerazioneX = 0;
        private float accelerazioneY = 0;
        /// <summary>
        /// Set when a chase starts in Update: the player's position moved 50 px down, and 450 px
        /// past the player from the left or 250 px from the right.
        /// </summary>
        private Vector2 targetChasePos;
        private float timeToAttack = 0;
        private Vector2 startChasePos;
        private bool isAttacking = false;

        public GroundTile[] groundLocal;
        SpriteEffects flip;
        /// <summary>
        /// Counts ground Walk calls, so a walker reverses now and then even on open ground. StartUp
        /// does not reset it, and the wall turn in HandleCollisions does not reset it either.
        /// </summary>
        private int maxMoves = 0;
        /// <summary>
        /// vFrz and sFrz drive the shake in the last third of a freeze, as traced in Update.
        /// </summary>
        float vFrz = 0;
        float sFrz = 0;

        // COMBO
        private float timerCombo = 0;
        private float maxTimerCombo = 0.5f;
        private bool comboActive = false;

        // TIPI

        float maxAccelerazioneX = 8;
        /// <summary>
        /// StartUp overwrites these defaults, and Update overwrites the four bounds again.
        /// maxTimeToAttack is the only one StartUp leaves as it is here.
        /// </summary>
        float maxAccelerazioneY = 8;
        float maxSpeedX = 23;
        float maxSpeedY = 23;
        float limiteAltoSalto = -3000;
        float limiteBassoSalto = 600;
        float limiteSX = 100;
        float limiteDX = 6000;
        float maxTimeToAttack = 4;

        /// <summary>
        /// Draw shrinks scale and spins rotation while the demon is black-holed or winded. StartUp
        /// puts both back to 1 and 0.
        /// </summary>
        float scale = 1.0f;
        float rotation = 0;

        // comportamento
        bool isCrawling = false;
        /// <summary>
        /// StartUp sets at most one of isCrawling and isFlying. Crawling changes CollisionBox and
        /// the shadow offsets. Flying skips ground collision and falling.
        /// </summary>
        bool isFlying = false;

        // covere e ossa
        private Vector2 leftFoot;
        /// <summary>
        /// leftFoot through rightHead are cached vectors that the properties below overwrite each
        /// time they are read.
        /// </summary>
        private Vector2 rightFoot;
        private Vector2 leftHead;
        private Vector2 rightHead;

        // Combo
        private float bottePrese = 0;

        // Collision and Drawing

        private Rectangle collisionBox = new Rectangle();

        // posizione centrata a vista dal giocatore per l'uccisione dei nemici
        Vector2 posDraw = new Vector2();

        /// <summary>
        /// Scratch rectangle that HandleCollisions reuses for each vertical ground tile.
        /// </summary>
        Rectangle rVert = new Rectangle();

        Vector2 shadowPos = new Vector2();

        // origin
        private Vector2 origin = new Vector2(80, 80);

        // VARIABILI GLOBALI
        private static Random n = new Random();
        // END

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        // CREA COVO PER LE COLLISIONI A TERRA

        public Vector2 LeftFoot
        {
            get
            {

                // Bottom-left corner of the current CollisionBox. It is also stored in leftFoot,
                // which RightFoot reuses.
                leftFoot.X = CollisionBox.X;
                leftFoot.Y = CollisionBox.Y + CollisionBox.Height;
                return leftFoot;
            }
        }
        public Vector2 RightFoot
        {
            get
            {
                // Built from the cached leftFoot rather than from the box itself. LeftFoot must be
                // read first for this value to match the current box.
                rightFoot.X = leftFoot.X + CollisionBox.Width;
                rightFoot.Y = leftFoot.Y;
                return rightFoot;
            }
        }

        public int Height
        {
            get
            {
                // Returns 160 whether or not the demon is crawling. HandleCollisions subtracts it
                // from the ground height. The standing box bottom is Position.Y + 70 + 90 =
                // Position.Y + 160, so a standing demon's feet land exactly on the ground line.
                if (isCrawling) return 160;
                else return 160;
            }
        }

        public override Rectangle CollisionBox
        {
            get
            {
                // Example: at Position (1000, 400) a standing demon gets the box (1050, 470,
                // 80x90) with its bottom at 560. A crawling one gets (1020, 510, 110x70) with its
                // bottom at 580, which is still inside HandleCollisions' 25 px band. Both facing
                // branches give the same box.
                if (isCrawling)
                {
                    collisionBox.X = (int)Position.X + 20;
                    collisionBox.Y = (int)Position.Y + 110;
                    collisionBox.Width = 110;
                    collisionBox.Height = 70;
                    return collisionBox;
                }
                else if (facing == -1)
                {
                    collisionBox.X = (int)Position.X + 50;
                    collisionBox.Y = (int)Position.Y + 70;
                    collisionBox.Width = 80;
                    collisionBox.Height = 90;
                    return collisionBox;
                }
                else
                {
                    collisionBox.X = (int)Position.X + 50;
                    collisionBox.Y = (int)Position.Y + 70;
                    collisionBox.Width = 80;
                    collisionBox.Height = 90;
                    return collisionBox;
                }
            }
        }
        public Vector2 LeftHead
        {
            get
            {
                // Top-left of the box. Reading LeftFoot here also refreshes the cached leftFoot.
                leftHead.X = LeftFoot.X;
                leftHead.Y = CollisionBox.Y;

                return leftHead;
            }
        }
        public Vector2 RightHead
        {
            get
            {
                // Uses position.Y rather than the top of the box, so this point sits 70 px above
                // LeftHead when standing and 110 px above it when crawling.
                rightHead.X = RightFoot.X;
                rightHead.Y = position.Y;

                return rightHead;
            }
        }


        // END





        public AlienDemon()
        {
            // Only the sprite player is created here. Everything that must be fresh for each
            // appearance is set in StartUp.
            sprite = new AnimationPlayer();
            isInCycle = true;
        }


        // ----------------------------------
        // LOAD CONTENT
        // ----------------------------------
        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game)
        {
            // LEGGE LE ANIMAZIONI ---------------------------------
            LoadAnimations(cm);

            // These load after LoadAnimations. walkAnimation starts as the run animation until
            // StartUp picks a variant.
            runAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LittleImp/LittleImpRun"), 0.08f, true);
            fallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LittleImp/LittleImpJump_fall"), 0.07f, false);
            crawlAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LittleImp/LittleImpCrawl"), 0.07f, true);
            crawlFastAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LittleImp/LittleImpCrawlfast"), 0.07f, true);
            flyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LittleImp/LittleImpFly"), 0.07f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LittleImp/LittleImpDeath"), 0.07f, false);
            deathFlyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LittleImp/LittleImpDeathWings"), 0.05f, true);
            spawnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LittleImp/LittleImpSpawn"), 0.15f, false);

            walkAnimation = runAnimation;

            // Keeps only tiles whose pointB.X is below 6398. HandleCollisions works on this array,
            // not on the grounds passed to Update, and the ref ground is only read here.
            groundLocal = (from i in ground where i.pointB.X < 6398f select i).ToArray();

        }
        public override void Unloadcontent(Game game)
        {
        }

        public override void ShutSounds()
        {

        }



        // ----------------------------------
        // STARTUP
        // ----------------------------------
        public void StartUp(Vector2 posKandar, Difficulty diff)
        {
            // The parameterless StartUp runs first, so the assignments below take precedence over
            // whatever it sets.
            StartUp();

            mustReleaseBonus = true;
            bonusFactor = 5;


            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isGettinHit = false;


            // Restarts the spawn animation at frame 0. Update stays in its spawning branch until
            // Spawn sees frame 6.
            sprite.PlayAnimation(spawnAnimation);
            sprite.FrameIndex = 0;
            isSpawning = true;

            comboActive = false;
            timerCombo = 0;

            bottePrese = 0;

            isOnGround = false;

            rotation = 0;
            scale = 1.0f;

            isCrawling = false;
            isFlying = false;
            walkAnimation = runAnimation;
            // Odds per variant: crawl 1/2, fly 1/4 (a second coin flip, made only when the first
            // one misses), run 1/4.
            if (n.Next(2) == 0)
            {
                isCrawling = true;
                walkAnimation = crawlAnimation;
            }
            else if (n.Next(2) == 0)
            {
                isFlying = true;
                walkAnimation = flyAnimation;
            }

            // Places the demon 280 px above the player and 200 to 699 px to either side; on the
            // left the offset is -700 to -201, because n.Next's upper bound is exclusive. It then
            // faces the player. Example: player at X 2000 with offset -450 gives X 1550, so facing
            // and direction become 1.
            position.Y = posKandar.Y - 280;
            if (n.Next(2) == 0) position.X = posKandar.X + n.Next(-700, -200); else position.X = posKandar.X + n.Next(200, 700);
            facing = -1;
            direction = -1;
            if (position.X < posKandar.X)
            {
                facing = 1;
                direction = 1;
            }

            // With one hit point, any bullet hit kills, because UpdateBulletCollision clamps
            // bullet damage to at least 1.
            hitPoints = 1;
            isHitting = false;
            isFreezed = false;
            isBlocking = false;
            // Starting signs for the freeze shake. vFrz flips to +4 the first time it is used.
            vFrz = -4f;
            sFrz = -1f;
            speed = 50f;
            isBlackHoled = false;

            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;

            // parametri
            limiteDX = position.X + 500;
            // These bounds last only until Update's spawning branch replaces them with ±300 and
            // ±600 around the current position.
            limiteSX = position.X - 500;

            maxAccelerazioneX = 7;
            maxAccelerazioneY = 4;
            maxSpeedX = 18;
            maxSpeedY = 23;
            limiteBassoSalto = 4750;
            limiteAltoSalto = 4000;

        }
        public override bool hasAdditiveWeapons()
        {
            return true;
        }

        // ----------------------------------
        // WALK
        // ----------------------------------
        public override void Walk(GameTime gameTime)
        {
            // Flyers move accelerazione pixels per call times directionX/Y. Only the growth of the
            // step is scaled by elapsed time, so the step ramps up. accelerazioneX gains 1 per
            // second, so going from 0 to the cap of 7 takes 7 seconds.
            if (isFlying)
            {
                accelerazioneY += (float)gameTime.ElapsedGameTime.TotalSeconds * 2;
                accelerazioneX += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (accelerazioneX > maxAccelerazioneX) accelerazioneX = maxAccelerazioneX;
                // The vertical step is capped at 6, whatever maxAccelerazioneY holds.
                if (accelerazioneY > 6) accelerazioneY = 6;

                float accX = accelerazioneX;
                float accY = accelerazioneY;
                if (isPoisoned)
                {
                    accX /= 2;
                    accY /= 2;
                }

                position = new Vector2(Position.X + accX * directionX, Position.Y + accY * directionY);
                // Hitting a vertical bound flips directionY and drops the vertical step back to
                // 1.2, so the flyer slows at each turn.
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

                // Widens the vertical band by 0.02 per call. Update's normal branch assigns both
                // bounds again before each call to Walk.
                limiteAltoSalto -= 0.02f;
                limiteBassoSalto += 0.02f;

                // The horizontal bounds flip directionX but keep accelerazioneX, unlike the
                // vertical bounce.
                if (Position.X < limiteSX)
                {
                    directionX = 1;
                }
                if (Position.X > limiteDX)
                {
                    directionX = -1;
                }

                sprite.PlayAnimation(walkAnimation);
            }
            else
            {



                // Ground movement is scaled by time. 350 px/s is about 5.8 px per call at 60 fps,
                // and about 2.9 px when poisoned.
                speed = 350f;

                // Reverses on the 252nd call since maxMoves was last zeroed, because the check
                // runs before the increment.
                if (maxMoves > 250)
                {
                    direction *= -1;
                    facing *= -1;
                    maxMoves = 0;
                }
                maxMoves++;

                velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (isPoisoned) velocity.X /= 2;

                position.X += velocity.X * direction;
                sprite.PlayAnimation(walkAnimation);


            }
        }

        // ----------------------------------
        // isAttacking
        // ----------------------------------
        public override void Attack()
        { }

        // FamiglioDeath
        // ------------------------------------------------------------------------------------------------------------------------
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // Applies the damage on any overlap, with no once-per-call gate and no score. The
            // floating text reuses whatever sHit currently holds.
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1.0f, Color.White, 0.0f);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                // The isActive check queues the death animation only for the call that first
                // brings hitPoints to zero or below while the demon is still active.
                if (hitPoints <= 0 && isActive)
                {
                    isActive = false;
                    if (isFlying) cine.Add(deathFlyAnimation, position + origin, sprite, facing, scale, deathColor, 0.0f);
                    else cine.Add(deathAnimation, position + origin, sprite, facing, scale, deathColor, 0.0f);
                }
            }
        }

        // ----------------------------------
        // Bullet Collision
        // ----------------------------------
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Both flags restart on every call. isGettinHit therefore means "hit during this
            // call", and isFlamed lasts only while a flaming bullet keeps overlapping.
            isGettinHit = false;
            isFlamed = false;
            float bulletDamage;
            foreach (Weapon bullet in lb)
            {
                if (bullet.isActiveAndReady() && bullet.HitBox.Intersects(CollisionBox))
                {



                    // Only the first overlapping bullet in a call deals damage and gives score.
                    // Later overlapping bullets still apply their flame, burn, poison and freeze
                    // effects below.
                    if (!isGettinHit)
                    {
                        if (!bullet.isEnemyPassable) bullet.isActive = false;
                        deathColor = Color.White;

                        // ARMATURE
                        if (kandar.armourWear == 3)
                        {
                            // Armour 3 tints the hit and death colour to (50, 250, 250).
                            deathColor.R = 50;
                            deathColor.G = 250;
                            deathColor.B = 250;
                        }



                        // Example: damage 5 from armourKind 8 is halved to 2.5. hitPoints drops by
                        // 2.5, the score rises by (int)2.5 * 10 = 20 (40 with hasQuadrifoglio),
                        // and the text reads -20. Damage 0.4 is raised to 1.
                        bulletDamage = bullet.damage;

                        if (bullet.armourKind == 8) bulletDamage /= 2;

                        if (bulletDamage < 1) bulletDamage = 1;

                        hitPoints -= bulletDamage;
                        cine.Add(bullet.bulletHitAnimation, bullet.Position, bullet.sprite, facing, 1.0f, Color.White, 0.0f);
                        posDraw.X = CollisionBox.X + CollisionBox.Width / 2;
                        posDraw.Y = bullet.Position.Y - 20;
                        if (bulletDamage > 0)
                        {
                            kandar.scorePoints += (int)bulletDamage * 10 * (kandar.hasQuadrifoglio ? 2 : 1);

                            sHit.Clear(); sHit.Append("-" + ((int)bulletDamage * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(bullet.Position.X + bullet.directionX * 100, bullet.Position.Y - 20), 5f, Color.Red, true, bullet.facing, true);
                        }

                        if (bullet.isEnemyPassable)
                        {
                            if (bullet.hitPassableSoundInstance != null) audio.PlaySound(bullet.hitPassableSoundInstance);
                        }
                        else bullet.PlayHitSound(audio);

                        isGettinHit = true;

                        // COMBO
                        if (comboActive)
                        {
                            // The combo total adds the raw bullet.damage, not the halved or
                            // clamped bulletDamage.
                            bottePrese += bullet.damage;
                        }
                        else
                        {
                            comboActive = true;
                            bottePrese += bullet.damage;
                        }


                    }

                    if (bullet.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    // BRUCIA
                    if (bullet.mustBurn)
                    {
                        // The BURNING text appears only on the first burning hit. Later burning
                        // bullets only keep the flags set.
                        if (!isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20f, Color.Red, true, bullet.facing, true);
                        }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    // AVVELENA
                    if (bullet.mustPoison && !isPoisoned)
                    {

                        if (!isPoisoned)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20f, Color.Violet, true, bullet.facing, true);
                        }
                        isPoisoned = true;
                    }

                    // CONGELA
                    if (bullet.mustFreeze && !isFreezed)
                    {
                        // A freeze starts only when the demon is not already frozen, so
                        // overlapping freeze bullets cannot extend it.
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;

                        strEffect.Clear();
                        strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20f, Color.Blue, true, bullet.facing, true);
                    }

                    // Checked inside the loop. Because isActive turns false here, the kill bonus
                    // of 20 (40 with hasQuadrifoglio) is paid only once.
                    if (hitPoints <= 0 && isActive)
                    {
                        kandar.scorePoints += 20 * (kandar.hasQuadrifoglio ? 2 : 1);
                        // DRAW DEATH
                        if (isFlying) cine.Add(deathFlyAnimation, position + origin, sprite, facing, scale, deathColor, 0.0f);
                        else cine.Add(deathAnimation, position + origin, sprite, facing, scale, deathColor, 0.0f);
                        isActive = false;

                        // examinamo se si è verificata una combo
                        if (comboActive && bottePrese > 80)
                        {
                            // The FATAL text needs combined raw damage above 80. After StartUp's
                            // single hit point the first bullet hit kills, so in that case it
                            // takes one bullet whose own damage exceeds 80.
                            posDraw.X = CollisionBox.X;
                            posDraw.Y = CollisionBox.Y - 10;
                            sFatal.Clear();
                            sFatal.Append("FATAL !!\n  -" + bottePrese);
                            txtToDraw.Add(sFatal, 1.2f, posDraw, 20f, Color.Orange, true, facing, true);
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Ends spawning once the sprite reaches frame 6. Until then it keeps playing the spawn
        /// animation, and Update calls it on every spawning update.
        /// </summary>
        public void Spawn()
        {
            if (sprite.FrameIndex >= 6)
            {
                isSpawning = false;
            }
            else sprite.PlayAnimation(spawnAnimation);
        }

        // ----------------------------------
        // UPDATE
        // ----------------------------------
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // The branches are checked in order and only one runs: black hole before spawning,
            // spawning before wind. Only the normal branch checks bullets, contact and ground.
            isGettinHit = false;

            if (isBlackHoled)
            {
                // Moves 10 px along X toward the hole and puts Y on the line through the current
                // position and the hole, with slope mXX and intercept q. Example: from (0, 0)
                // toward a hole at (100, 50), mXX is 0.5 and the next point is (10, 5).
                float mXX = (kandar.blackHolePos.Y - Position.Y) / (kandar.blackHolePos.X - Position.X);
                float q = -Position.X * mXX + Position.Y;
                int direK = -1;
                if (kandar.blackHolePos.X > Position.X) direK = 1;
                position.X += 10 * direK;
                position.Y = mXX * Position.X + q;
                // Snaps onto the hole once X passes it. The demon deactivates when within 50 px in
                // X and 80 px in Y of the hole.
                if ((kandar.blackHolePos.X - position.X) * direK <= 0) position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - Position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - Position.X) < 50) isActive = false;
            }
            else if (isSpawning)
            {

                Spawn();

                // Recomputed on every spawning update: head toward the player horizontally, pick a
                // random vertical heading, and centre the flight box on the current position.
                directionX = 1;
                directionY = 1;
                if (kandar.Position.X < Position.X) directionX = -1;
                if (n.Next(2) == 1) directionY = -1;
                limiteAltoSalto = Position.Y - 300;
                limiteBassoSalto = Position.Y + 300;
                limiteSX = Position.X - 600;
                limiteDX = Position.X + 600;
            }
            else if (isWinded)
            {
                // Drifts 10 px along facing and 5 px up per update until it is more than 1500 px
                // away horizontally or 900 px vertically.
                position.X += 10 * facing;
                position.Y -= 5;

                if (Math.Abs(kandar.Position.X - position.X) > 1500 || Math.Abs(kandar.Position.Y - position.Y) > 900) isActive = false;
            }
            // NORMAL UPDATE
            else
            {

                // mantiene distanza dal player
                if (Math.Abs(kandar.Position.X - position.X) > 1200 || Math.Abs(kandar.Position.Y - position.Y) > 700)
                {
                    // Leaving the 1200 x 700 window around the player only clears isActive; the
                    // rest of this update still runs.
                    isActive = false;
                }

                // FREEZE UPDATE

                if (isFreezed)
                {
                    // Shakes only in the last third of the freeze. Trace from vFrz -4 and sFrz -1:
                    // call 1 moves +4 and sets sFrz to 1, call 2 skips and sets sFrz to -1, call 3
                    // moves -4. So X steps out and back every two calls.
                    if (freezeTime < MaxFreezeTime / 3.0f)
                    {
                        if (sFrz <= 0)
                        {
                            vFrz *= -1;
                            position.X += vFrz;
                        }
                        sFrz *= -1;
                    }
                    // Counts down in seconds and is clamped at zero. The demon unfreezes on the
                    // call where it reaches zero.
                    if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0) isFreezed = false;
                }

                // collision update
                deathColor = Color.White;

                // deathColor goes back to white just before the bullet pass, so only this update's
                // hits tint it.
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);


                // Contact only flags the player as hit, with no damage dealt here. A frozen demon
                // does not hurt the player.
                if (CollisionBox.Intersects(kandar.HitBox))
                {
                    if (!isFreezed && !kandar.isInvincible) {
                        kandar.isGettingHit = true;
                    }
                }

                // Queues the ground death animation, even for a flyer, whenever hitPoints is down
                // while isActive is still set.
                if (hitPoints <= 0 && isActive)
                {

                    cine.Add(deathAnimation, position, origin, sprite, facing, scale, deathColor, 0.0f);
                    isActive = false;
                }

                // Only walkers and crawlers collide, and they use groundLocal rather than the
                // grounds argument. Flyers are steered by Walk's bounds instead.
                if (!isFlying) HandleCollisions(ref groundLocal, kandar);

                // mantiene distanza dal player

                if (kandar.Position.X - position.X > 4000 || kandar.Position.Y - position.Y < -1000) isActive = false;

                // A frozen demon neither falls nor walks, though the freeze shake above still
                // runs.
                if (!isFreezed)
                {
                    // cade verso il basso
                    if (!isOnGround && !isFlying)
                    {
                        // Falls a fixed 10 px per update. HandleCollisions' tolerance band is 50
                        // px tall, so a falling walker cannot pass a flat tile in one step.
                        sprite.PlayAnimation(fallAnimation);
                        position.Y += 10;
                    }
                    // cammina
                    else
                    {
                        if (isFlying)
                        {

                            // Flyers face the player by comparing against the left edge of the box
                            // rather than against the position.
                            direction = 1;
                            facing = 1;
                            if (kandar.Position.X < CollisionBox.X)
                            {
                                direction = -1;
                                facing = -1;
                            }

                            // CHASE
                            if (!isAttacking) timeToAttack += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            // Every maxTimeToAttack seconds the timer resets. A chase starts only
                            // if none is running and the player is within 1000 px in X. Example:
                            // demon at X 500 and player at X 900 give a target X of 1350. This
                            // branch also resets accelerazioneX to 4.
                            if (timeToAttack > maxTimeToAttack)
                            {
                                timeToAttack = 0;

                                if (!isAttacking && Math.Abs(position.X - kandar.Position.X) < 1000)
                                {
                                    isAttacking = true;
                                    startChasePos = position;
                                    targetChasePos = kandar.Position;
                                    targetChasePos.Y += 50;
                                    accelerazioneX = 4;

                                    if (position.X < targetChasePos.X) targetChasePos.X += 450; else targetChasePos.X -= 250;
                                }
                            }
                        }



                        // AGGIORNA COORDINATE
                        limiteAltoSalto = kandar.Position.Y - 300;
                        // The flight box follows the player on every update, from 300 px above to
                        // 150 px below and 600 px to each side, replacing bounds set earlier.
                        limiteBassoSalto = kandar.Position.Y + 150;
                        limiteSX = kandar.Position.X - 600;
                        limiteDX = kandar.Position.X + 600;


                        // Walkers reach Walk only when on the ground; airborne walkers take the
                        // falling branch instead.
                        Walk(gameTime);
                    }
                }

            }
        }

        // ----------------------------------
        // CHECK FOR STOP ANIMATION
        // ----------------------------------
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            // True only when the sprite is on the last frame and the player reports the animation
            // finished.
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1
                && sprite.bAnimationDone)
            {
                return true;
            }
            else return false;
        }

        // ----------------------------------
        // HANDLE COLLISIONS
        // ----------------------------------
        public void HandleCollisions(ref GroundTile[] ground, Player kandar)
        {
            // Cleared first, so the demon counts as airborne unless a wall or floor tile below
            // sets it again.
            isOnGround = false;
            // The queries are deferred, so LeftFoot and RightFoot are read again for each tile as
            // the loops run. query1 keeps walkable tiles that have an endpoint within 100 px of
            // the feet span or that span it.
            var query1 = from u in ground
                         where !u.cannotWalk && ((u.pointA.X >= LeftFoot.X - 100 && u.pointA.X <= RightFoot.X + 100)
                             || (u.pointA.X - 100 <= LeftFoot.X && u.pointB.X >= RightFoot.X + 100)
                             || (u.pointB.X <= RightFoot.X + 100 && u.pointB.X >= LeftFoot.X - 100))
                         select u;
            var query2 = from u in query1
                         where u.pointA.X != u.pointB.X
                         select u;

            // Vertical tiles come from the whole array and skip both the proximity filter and
            // cannotWalk.
            var query3 = from u in ground
                         where u.pointA.X == u.pointB.X
                         select u;


            GroundTile g;
            // caso verticale
            // VERTICALE: la trasformiamo in Rettangolo di collisione!
            foreach (GroundTile r in query3)
            {
                g = r;
                // Turns the wall into an 80 px wide rectangle centred on its X, running down from
                // pointA.Y by pointB.Y - pointA.Y. pointA is therefore expected to be the upper
                // end.
                rVert.X = (int)g.pointA.X - 40;
                rVert.Y = (int)g.pointA.Y;
                rVert.Width = 80;
                rVert.Height = (int)g.pointB.Y - (int)g.pointA.Y;
                if (rVert.Intersects(CollisionBox))
                {
                    // Turns only when the wall is within 30 px of the leading foot, using the
                    // cached leftFoot and rightFoot from their last property reads.
                    if ((facing == 1 && Math.Abs(g.pointA.X - rightFoot.X) < 30)
                        || (facing == -1 && Math.Abs(g.pointA.X - leftFoot.X) < 30))
                    {
                        direction *= -1;
                        facing *= -1;
                        isOnGround = true;
                        velocity.Y = 0;
                    }
                }
            }


            // ----------------------------------------------
            float m;
            foreach (GroundTile o in query2)
            {
                g = o;
                // DISEGNO DEL VETTORE A PER TERRA
                m = (g.pointB.Y - g.pointA.Y) / (g.pointB.X - g.pointA.X);

                // Accepts the left foot within 25 px above or below the tile's height at that X.
                // Example: A (1000, 600) and B (1400, 400) give m = -0.5, so a foot at X 1100 sees
                // ground at 550, and foot Y from 525 to 575 passes.
                if ((LeftFoot.Y >= (int)Math.Round(g.pointA.Y + m * (LeftFoot.X - g.pointA.X)) && LeftFoot.Y <= (int)Math.Round(g.pointA.Y + m * (LeftFoot.X - g.pointA.X)) + 25)
                    || (LeftFoot.Y <= (int)Math.Round(g.pointA.Y + m * (LeftFoot.X - g.pointA.X)) && LeftFoot.Y >= (int)Math.Round(g.pointA.Y + m * (LeftFoot.X - g.pointA.X)) - 25))
                {


                    // Three cases pass: the tile starts under the body on a gentle slope (|m| at
                    // most 0.5), the feet straddle its end B, or both feet lie within it. All
                    // three assume pointA.X < pointB.X.
                    if ((LeftFoot.X < g.pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > g.pointA.X && RightFoot.X <= g.pointB.X)
                        || (LeftFoot.X >= g.pointA.X && LeftFoot.X <= g.pointB.X && RightFoot.X >= g.pointB.X)
                        || (LeftFoot.X >= g.pointA.X && RightFoot.X <= g.pointB.X))
                    {
                        // Places the box bottom on the line; continuing the example, Y = 550 - 160
                        // = 390. Flat tiles take pointA.Y directly, and the break makes the first
                        // matching tile win.
                        position.Y = g.pointA.Y + m * (LeftFoot.X - g.pointA.X) - Height;
                        if (g.pointA.Y == g.pointB.Y) position.Y = g.pointA.Y - Height;
                        isOnGround = true;
                        velocity.Y = 0;
                        break;
                    }
                }
            }

        }

        // ----------------------------------
        // DRAW ADDITIVE WEAPONS
        // ----------------------------------
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {

        }


        // ----------------------------------
        // DRAW
        // ----------------------------------
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Nothing is drawn until an animation has been played.
            if (sprite.Animation == null) return;

            // A facing of 0 keeps the previous flip.
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            Color colorDraw = Color.White;

            // Hit and frozen draws use deathColor, the tint left by the latest bullet pass: white,
            // the armour tint, or red for flame.
            if (isGettinHit || isFreezed) colorDraw = deathColor;

            if (isFreezed)
            {
                // A frozen demon holds its current frame and skips the shadow and every effect
                // below.
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0.0f, scale, flip, colorDraw, isGameAnimatingSprites);
            }
            else
            {
                // disegna ombra
                shadowPos.X = CollisionBox.X;
                // The shadow is placed from the collision box. Crawlers shift it 10 px along
                // facing and 20 px up; others shift it 30 px down.
                if (isCrawling) shadowPos.X += 10 * facing;
                shadowPos.Y = CollisionBox.Y;
                if (isCrawling) shadowPos.Y -= 20; else shadowPos.Y += 30;

                if (isOnGround)
                {
                    spriteShadow.PlayAnimation(Art.ShadowAnimation);
                    spriteShadow.Animation.mustAnimate = true;
                    spriteShadow.Draw(gameTime, sb, shadowPos, 0.0f, SpriteEffects.None, Color.White, isGameAnimatingSprites);
                }

                sprite.Animation.mustAnimate = true;


                // BLACKHOLE
                if (isBlackHoled)
                {
                    // Draw itself advances the black-hole effect: scale drops by 0.005 and
                    // rotation grows by 1 radian per call, turning about origin. The effect's
                    // speed therefore follows how often Draw is called.
                    if (scale > 0) scale -= 0.005f;
                    rotation += 1.0f;
                    sprite.Draw(gameTime, sb, position, origin, rotation, scale, flip, colorDraw, isGameAnimatingSprites);
                }
                else
                {

                    // poison
                    if (isPoisoned)
                    {
                        // The poison tint flickers: red from 120 to 154 and blue from 180 to 244
                        // are picked again on every call, over DarkViolet's green.
                        deathColor = Color.DarkViolet;
                        deathColor.R = (byte)n.Next(120, 155);
                        deathColor.B = (byte)n.Next(180, 245);
                        colorDraw = deathColor;
                    }
                    // burn
                    if (isBurning)
                    {
                        // The byte green channel grows by 18 on each draw and wraps around.
                        // burnColor persists between calls, so the tint cycles.
                        burnColor.G += 18;
                        deathColor = burnColor;
                        colorDraw = deathColor;

                    }


                    // WINDED!!
                    if (isWinded)
                    {
                        // A winded demon spins 1 radian per draw about origin (80, 80). The normal
                        // draw uses the overload without origin.
                        rotation += 1.0f;
                        sprite.Draw(gameTime, sb, position, origin, rotation, scale, flip, colorDraw, isGameAnimatingSprites);
                    }
                    else
                        sprite.Draw(gameTime, sb, position, rotation, scale, flip, colorDraw, isGameAnimatingSprites);

                }
            }

        }

        // ------------------------------------------------------------------------------------------------------------------------

    }


}
