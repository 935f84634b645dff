/*
 * Runs one ground enemy that walks, charges the player at close range, blocks some bullets, and on
 * Normal or harder lobs a single projectile when the player is at a different height. LoadContent
 * must run before startUp, Update and Draw, because it builds the animations and the local ground
 * tiles that the other methods read. Each frame Update first moves and resolves the projectile in
 * flight. It then handles despawning, dying, wind, black-hole pull or freezing, bullet hits,
 * contact damage and ground snapping, and finally picks one of charge, attack, shoot or walk. The
 * flags isCharging, isHitting and isShooting hand control between those behaviours, and dest
 * carries the aim point from Update into Shoot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cast_Of_The_Seven_Godsends
{
   
    //Enemy LIZARD-FROG GUY
    class Salamander : Enemy
    {
        /// <summary>
        /// One generator shared by every instance; it drives the block chance, hit-effect
        /// positions, projectile speed, dying flicker and poison tint.
        /// </summary>
        private static Random n = new Random();
        //ANIMATIONS
        public Animation runAnimation, plantSpitAnimation, fallAnimation, deathAnimation, waitAnimation, blockAnimation;
        //Player(s)
        public AnimationPlayer sprite;
        //Shadow
        public Animation shadowAnimation;
        private AnimationPlayer shadowSprite;
        private Vector2 shadowPos = Vector2.Zero;
        //Spit WEAPON
        public Weapon spit = new Weapon();
        private Animation spitAnimation;
        private Animation spitHitAnimation;
        private Animation spitMissAnimation;
        /// <summary>
        /// Seconds between shot checks; the timer only advances while no projectile is in flight
        /// and no melee hit is running.
        /// </summary>
        private float maxTimeBeforeShot = 3f;
        private float timeBeforeShot;
        /// <summary>
        /// How long a block lasts, in seconds, counted by checkForStopAnimation from the moment a
        /// block starts.
        /// </summary>
        private float maxTimeBlock = 0.12f;
        private float timeBlock;
        //Hit Sounds, META Passable Indications
        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;

        /// <summary>
        /// Only creates the sprite player; the animations stay unassigned until LoadContent builds
        /// them and plays the wait animation again.
        /// </summary>
        public Salamander()
        {
            sprite = new AnimationPlayer();
            sprite.PlayAnimation(waitAnimation);
        }
        /// <summary>
        /// Call once before startUp; it builds every animation and sound the enemy uses, then trims
        /// the level's ground to the tiles this enemy can stand on.
        /// </summary>
        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game)
        {
            LoadAnimations(cm);
            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            // A single sound instance is reused for each hit-effect burst in Dies.
            hitDiesSoundInstance = hitDiesSound.CreateInstance();
            runAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LizardGuy/LizardGuyRun"), 0.06f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LizardGuy/LizardGuyDie"), 0.05f, false);
            plantSpitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LizardGuy/LizardGuyDrop"), 0.08f, true);
            waitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LizardGuy/LizardGuyWait"), 0.08f, true);
            fallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LizardGuy/LizardGuyFall"), 0.08f, true);
            blockAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LizardGuy/LizardGuyLandingWait"), 0.08f, false);

            // The projectile visuals are kept here and copied onto the weapon each time Shoot
            // fires.
            spitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PallaSpinosa"), 0.08f, true);
            spitHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Ape/MielePlof"), 0.08f, true);
            spitMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Ape/ApeFly"), 0.08f, true);
            // The projectile starts inactive, so Update skips it and the shot timer is free to
            // run.
            spit.isActive = false;
            //Spawning --
            sprite.PlayAnimation(waitAnimation);
            //Shadow --
            shadowAnimation = new Animation(cm.Load<Texture2D>("Graphics/Common/Ombra"), 0.15f, true);
            //Ground Local ----
            groundLocal = (from i in ground where i.pointB.X <= 5800 select i).ToArray();
        }
        public override void Unloadcontent(Game game)
        {
        }
        public override void ShutSounds()
        {
           
        }
        /// <summary>
        /// Resets every per-spawn value, so it can reuse the same instance for a new spawn after
        /// LoadContent. Easy gives 50 hit points instead of 100.
        /// </summary>
        public void startUp(Difficulty diff)
        {
            StartUp();
            isBoss = isMidBoss = isBossBeaten = false;
            rotation = 0;
            scale = 1f;
            isDying = isGettinHit = isBlackHoled = false;
            isGettinHit = isFreezed = isFlamed = isWinded = isPoisoned = isBleeding = isBurning = false;
            timeToDie = 0f;
            difficulty = diff;
            isEnemyActive = true;
            isActive = true;
            isPlantActive = false;
            direction = 1; //DESTRA
            facing = direction;
           
            hitPoints = 100f;
            if (difficulty == Difficulty.Easy) hitPoints = 50f;
            isHitting = false;
            isOnGround = false;
            isSpawning = true;
            sprite.FrameIndex = 0;
            speed = 80f;
            isBlocking = false;
            //Freeze Vars ---
            vFrz = -4f; sFrz = -1f;
        }
        /// <summary>
        /// Moves speed times frame time, e.g. 80 × 0.0167 ≈ 1.33 px at 60 fps. Poison halves it,
        /// and wind multiplies it by zero while the run animation still plays.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (isPoisoned) velocity.X /= 2;
            position.X += velocity.X * direction * ((isWinded) ? 0 : 1);
            sprite.PlayAnimation(runAnimation);
        }
        /// <summary>
        /// Holds the spit pose as the melee hit; isHitting clears once the frame index passes 2, so
        /// the hit lasts about three frames of that animation.
        /// </summary>
        public override void Attack()
        {
            sprite.PlayAnimation(plantSpitAnimation);
            if (sprite.FrameIndex > 2) isHitting = false;
        }
        /// <summary>
        /// Rushes at 500 px/s, or 250 when poisoned. Charging stops when the player is more than
        /// 600 px away or closer than 80 px. Within 60 px it restarts the animation and sets
        /// isHitting, so Update runs Attack in the same frame.
        /// </summary>
        public void Charge(Player kandar, GameTime gameTime)
        {
            sprite.PlayAnimation(runAnimation);
            int chargeSpeed = 500;
            if (isPoisoned) chargeSpeed /= 2;
            position.X += ((isWinded) ? 0 : 1) * chargeSpeed * direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Math.Abs(kandar.Position.X - Position.X) > 600 || Math.Abs(kandar.Position.X - Position.X) < 80) isCharging = false;
            if (Math.Abs(kandar.Position.X - Position.X) < 60)
            {
                sprite.FrameIndex = 0;
                isHitting = true;
            }
        }
        /// <summary>
        /// Plays a burst of hit effects for maxTimeToDie seconds, then leaves the tinted death
        /// animation and clears isEnemyActive. Update then drops isActive once no projectile
        /// remains.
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
                    timeToPutHitDieAnim = 0;
                    // Random offsets are -50..119 on x and -10..139 on y, because the upper bound
                    // of Next is exclusive.
                    posHitDie.X = position.X + n.Next(-50, 120); posHitDie.Y = position.Y + n.Next(-10, 140);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1f, Color.White, 0);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else { cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1f, deathColor, 0); timeToDie = 0; isEnemyActive = false; }
        }
        /// <summary>
        /// Shared aim point: Update stores the player target here, and Shoot turns it into a
        /// relative trajectory and then reuses it as the launch point.
        /// </summary>
        Vector2 dest = new Vector2();
        /// <summary>
        /// 0.8 s of dying with a new hit effect every 0.025 s gives about 32 bursts.
        /// </summary>
        float maxTimeToDie = 0.8f, maxTimeToPutHitDieAnim = 0.025f;
        private Vector2 posHitDie = new Vector2();
        /// <summary>
        /// Applies a hit from a companion's box. The number shown is damage times ten, e.g. 3 shows
        /// "-30". Hits are ignored once dying has started.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying) return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0);
                sHit.Clear(); sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                if (hitPoints <= 0 && isActive) { isDying = true; hitDieAnim = hitAnimation; }
            }
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar,
            Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Cleared on every call, so it reflects only hits landed this frame.
            isFlamed = false;
            float physicDamage;
            foreach (Weapon bullet in lb)
            {
                if (bullet.isActiveAndReady())
                {
                    if (bullet.HitBox.Intersects(CollisionBox))
                    {
                        // Blocks only off Easy, only against bullets that are not block-passable,
                        // and never while charging or shooting. Next(5) < 3 gives a 3-in-5 chance.
                        if (!bullet.isEnemyBlockPassable && difficulty != Difficulty.Easy)
                        {
                            if (!isCharging && !isShooting)
                                if (n.Next(5) < 3)
                                {
                                    isBlocking = true; timeBlock = 0; sprite.bAnimationDone = false; sprite.PlayAnimation(blockAnimation);
                                    // Deactivating the bullet makes the damage branch below skip
                                    // it.
                                    bullet.isActive = false;
                                    cine.Add(bullet.bulletMissAnimation, bullet.Position, bullet.sprite, facing, 1f, Color.White, 0);
                                    bullet.PlayMissSound(audio);
                                    // Equal signs mean the bullet travels the way the enemy faces,
                                    // so it came from behind and the enemy turns to face it.
                                    if (direction == bullet.directionX)
                                    {
                                        direction *= -1;
                                        facing = direction;
                                    }
                                }
                        }
                        if (bullet.isActive)
                        {
                            // Passable bullets stay active and can still hit other targets.
                            if (!bullet.isEnemyPassable) bullet.isActive = false;
                            isGettinHit = true;
                            physicDamage = bullet.damage;
                            // Kind 6 halves the damage and kind 8 doubles it, then the result is
                            // floored at 1. For example, 1 damage on kind 6 gives 0.5, which
                            // becomes 1.
                            if (bullet.armourKind == 6) physicDamage /= 2;
                            else if (bullet.armourKind == 8) physicDamage *= 2;
                            if (physicDamage < 1) physicDamage = 1;
                            hitPoints -= physicDamage;
                            cine.Add(bullet.bulletHitAnimation, bullet.Position, bullet.sprite, facing, 1f, Color.White, 0);
                            if (bullet.isEnemyPassable) { if (bullet.hitPassableSoundInstance != null) audio.PlaySound(bullet.hitPassableSoundInstance); }
                            else bullet.PlayHitSound(audio);
                            if (physicDamage > 0)
                            {
                                // The score truncates before scaling: 7.5 damage gives 7 × 10 =
                                // 70, or 140 with hasQuadrifoglio.
                                kandar.scorePoints += (int)physicDamage * 10 * ((kandar.hasQuadrifoglio) ? 2 : 1);
                                sHit.Clear(); sHit.Append("-" + ((int)physicDamage * 10));
                                txtToDraw.Add(sHit, 1.5f, new Vector2(bullet.Position.X + bullet.directionX * 100, bullet.Position.Y - 20)
                                    , 5f, Color.Red, true, bullet.facing, true);
                            }
                            // Later assignments win, so a flame or burn red overrides freeze cyan,
                            // which overrides electric light blue.
                            deathColor = Color.White;
                            if (bullet.mustElectric) deathColor = Color.LightBlue;
                            if (bullet.mustFreeze || isFreezed || bullet.armourKind == 3) deathColor = Color.Cyan;
                            if (bullet.mustFlame)
                            {
                                isFlamed = true;
                                deathColor = Color.Red;
                            }
                            if (bullet.mustBurn)
                            {

                                if (!isBurning)
                                {
                                    // The label appears only on the first burning hit; later hits
                                    // just keep the flags set.
                                    strEffect.Clear(); strEffect.Append("BURNING!");
                                    txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40),
                                        20f, Color.Red, true, bullet.facing, true);
                                }
                                isBurning = true; isFlamed = true; deathColor = Color.Red;
                            }
                            if (bullet.mustPoison && !isPoisoned)
                            {
                                if (!isPoisoned)
                                {
                                    strEffect.Clear(); strEffect.Append("POISONED!");
                                    txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40),
                                        20f, Color.Violet, true, bullet.facing, true);
                                }
                                isPoisoned = true;
                            }
                            // A new freeze starts only when not already frozen, so repeated hits
                            // do not extend its timer.
                            if (bullet.mustFreeze && !isFreezed)
                            {
                                isFreezed = true;
                                freezeTime = MaxFreezeTime;
                                blinkFreezeTimer = MaxBlinkFreezeTime;
                                strEffect.Clear(); strEffect.Append("FROZEN!");
                                txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40),
                                    20f, Color.Blue, true, bullet.facing, true);
                            }
                            // The kill bonus is 50, or 100 with hasQuadrifoglio, and is only paid
                            // while isEnemyActive is still true.
                            if (hitPoints <= 0 && isEnemyActive) { kandar.scorePoints += 50 * ((kandar.hasQuadrifoglio) ? 2 : 1); isDying = true; hitDieAnim = bullet.bulletHitAnimation; }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The order matters: the projectile is resolved even while dying, frozen or winded,
        /// because those checks come later in this method.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine,
            TextPointDraw txtToDraw, AudioManager audio)
        {
            // Spawning lasts only until the first Update after startUp.
            isSpawning = false;
            if (spit.isActive)
            {
                spit.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                // A projectile that touches the active companion is destroyed, and the companion
                // is flagged as slashing bullets.
                if (kandar.FamiglioBlackDemon.isActive)
                {
                    if (spit.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                    {
                        kandar.FamiglioBlackDemon.isSlashingBullets = true; spit.isActive = false;
                        cine.Add(spit.bulletHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0);
                    }
                }
                if (spit.isActive)
                {
                    // Only the listed player bullet codes can cancel the projectile on contact.
                    // The sweep spell cancels it without contact, but only when the list holds at
                    // least one bullet, since the test runs inside the loop.
                    foreach (Weapon bullet in lb)
                        if ((kandar.isMagiaVentoSpazzaExecuted || (bullet.name == 5 && bullet.armourKind!=7 && bullet.armourKind!=5 && bullet.armourKind != 4 && bullet.armourKind !=8) 
                            || (bullet.name == 35 || bullet.name == 33 || bullet.name == 32 || bullet.name == 40)||bullet.name==643)) 
                        {
                            if (kandar.isMagiaVentoSpazzaExecuted || (spit.HitBox.Intersects(bullet.HitBox) && spit.isActive))
                            {
                                spit.isActive = false;
                                cine.Add(spit.bulletHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0);
                            }
                        }
                    if (spit.isActive && spit.HitBox.Intersects(kandar.HitBox))
                    {
                        // Only flags the player as hit; the player's own update decides the
                        // damage.
                        spit.isActive = false; kandar.isGettingHit = true;
                        cine.Add(spitHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0);
                    }
                }
            }

            // More than 3000 px from the player in x removes both the enemy and its projectile.
            if (Math.Abs(kandar.Position.X - position.X) > 3000) { spit.isActive = false; isActive = false; }
            // A dead enemy stays active while its projectile flies, so the projectile keeps
            // updating and drawing.
            if (!isEnemyActive && !spit.isActive) isActive = false;
            if (isDying) { Dies(cine, audio, gameTime); return; }
            if (isWinded)
            {
                // Wind lasts maxTimeToBeWinded seconds and also destroys any projectile in flight.
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded) { timeToBeWinded = 0; isWinded = false; }
                if (spit.isActive) { spit.isActive = false; cine.Add(spit.bulletHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0); }
            }
            if (isBlackHoled)
            {
                isGettinHit = false;
                // Slope and intercept of the straight line from the enemy to the hole. The enemy
                // steps 10 px along x and takes y from that line. For example, from (0,0) toward
                // (100,50): m = 0.5, q = 0, and the next point is (10,5).
                float m = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                float q = (-position.X * m) + position.Y;
                int forwardDir = -1;
                if (kandar.blackHolePos.X > position.X) forwardDir = 1;
                position.X += 10 * forwardDir;
                this.position.Y = m * this.position.X + q;// MOVE IN THE PARABOLA
                // Snaps onto the hole once x has reached or passed it, then deactivates within 50
                // px horizontally and 80 px vertically.
                if ((kandar.blackHolePos.X - this.position.X) * forwardDir <= 0) this.position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - position.X) < 50) isEnemyActive = false;
            }
            else
            {
                if (isFreezed)
                {
                    // The shake only runs in the last third of the freeze time, as the freeze is
                    // about to end.
                    if (freezeTime < MaxFreezeTime / 3)
                    {
                        if (sFrz <= 0) { vFrz *= -1; position.X += vFrz; }
                        sFrz *= -1;
                    }
                    if (freezeTime > 0) freezeTime = Math.Max(0f, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0f, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0) isFreezed = false;
                }
                // Tint and hit flag are reset before UpdateBulletCollision so they describe only
                // this frame's hits.
                deathColor = Color.White;
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                if (isBlocking)
                    isBlocking = !checkForStopAnimation(blockAnimation, gameTime);
                // Body contact hurts the player unless the enemy is frozen or the player is
                // invincible.
                if ((CollisionBoxToCompare.Intersects(kandar.HitBox)) && !isFreezed && !kandar.isInvincible)
                {
                    kandar.isGettingHit = true;
                }
                // Falling below y 400 removes the enemy.
                if (position.Y > 400)isActive = false;
                // Must run before the behaviour choice below, which reads the isOnGround value it
                // sets.
                HandleCollisions(groundLocal);
                // One-sided test: only a player more than 4000 px to the right deactivates the
                // enemy.
                if (kandar.Position.X - position.X > 4000) isActive = false;
                if (!isFreezed)
                {
                    // Every 3 s the enemy may shoot. The player must be more than 250 px away in x
                    // and between 120 and 260 px away in y, or up to 560 px on Hard or harder. For
                    // example, 300 px across and 200 px up fires on Normal, but 100 px up does
                    // not.
                    if (!spit.isActive && !isHitting && difficulty >= Difficulty.Normal)
                    {
                        timeBeforeShot += (float) gameTime.ElapsedGameTime.TotalSeconds;
                        if (timeBeforeShot > maxTimeBeforeShot)
                        {
                            timeBeforeShot = 0;
                            int maxDistanceToShoot = 260;
                            if (difficulty >= Difficulty.Hard) maxDistanceToShoot = 560;
                            if (Math.Abs(kandar.Position.X - position.X) > 250
                                && Math.Abs(kandar.Position.Y - position.Y) > 120
                                && Math.Abs(kandar.Position.Y - position.Y) < maxDistanceToShoot)
                                if (!isShooting)
                                {
                                    // Aims 30 px left of and 60 px above the player's hitbox
                                    // centre; Shoot later turns this into the trajectory.
                                    dest.X = kandar.HitBox.Center.X - 30;
                                    dest.Y = kandar.HitBox.Center.Y - 60;
                                    isCharging = false; isShooting = true;
                                }
                        }
                    }
                    // While airborne, the enemy drops 5 px, steps 10 px against its direction and
                    // reverses, so a walk off a ledge is pushed back toward it.
                    if (!isOnGround) {//FALLING
                        sprite.PlayAnimation(fallAnimation); position.Y += 5;
                        position.X -= 10*direction; direction *=-1; facing *=-1;
                    }
                    else {
                        // While blocking, no new action starts until the block time runs out.
                        if (!isBlocking)
                        {
                            // Starts a charge when the player is within 400 px in x, their box
                            // tops are within 180 px, and no other action is running. It faces the
                            // player first.
                            if (Math.Abs(kandar.Position.X - Position.X) <= 400 && Math.Abs(kandar.HitBox.Y - CollisionBox.Y) < 180 && !isHitting && !isCharging && !isShooting) { isCharging = true; direction = 1; if (kandar.Position.X < position.X) direction = -1; facing = direction; }
                            // Charge can set isHitting, so Attack may run in the same frame; Walk
                            // runs only when no action flag is set.
                            if (isCharging) Charge(kandar, gameTime);
                            if (isHitting) Attack();
                            if (isShooting) Shoot(kandar, gameTime, cine, audio);
                            if (!isCharging && !isHitting && !isShooting) Walk(gameTime);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Faces the player and holds the spit pose. Once the frame index passes 2 it launches one
        /// projectile and clears isShooting. If a projectile is already flying, it keeps waiting.
        /// </summary>
        public void Shoot(Player kandar, GameTime gameTime, Cinemation cine, AudioManager audio)
        {
            direction = 1;
            if (kandar.Position.X < position.X) direction = -1;
            facing = direction;
            sprite.PlayAnimation(plantSpitAnimation);
            if (sprite.FrameIndex > 2)
            {
                if (!spit.isActive)
                {
                    sprite.FrameIndex = 0;
                    spit.bulletAnimation = spitAnimation;
                    spit.bulletHitAnimation = spitHitAnimation;
                    spit.bulletMissAnimation = spitMissAnimation;
                    spit.StartUp(position);
                    // Next excludes its upper bound, so the speed is 10–12 below Hard and 10–15 on
                    // Hard or harder; Easy is fixed at 8.
                    if (difficulty < Difficulty.Hard) spit.speed = n.Next(10, 13);
                    else spit.speed = n.Next(10, 16);
                    if (difficulty == Difficulty.Easy) spit.speed = 8f;
                    spit.scale = 1.21f;
                    spit.isRotatingFollowingAim = false;
                    spit.isRotatingPerSe = true;
                    spit.marginLeft = -10f; spit.marginTop = -10f;
                    spit.marginRight = 20f; spit.marginBottom = 20f;
                    spit.rotationDegree = 0.2f;
                    //Trajectory towards the target
                    dest.X -= spit.HitBox.X;
                    // dest becomes the offset from the projectile's hitbox. For example, a target
                    // x of 500 with the hitbox at 300 gives 200, directionX = 1, and 300 after
                    // scaling.
                    dest.Y -= spit.HitBox.Y;
                    spit.directionX = (dest.X < 0) ? -1 : 1;
                    spit.directionY = (dest.Y < 0) ? -1 : 1;
                    // The x offset becomes a magnitude because its sign is already in directionX,
                    // while y keeps its sign before the 1.5 scaling.
                    dest.X = Math.Abs(dest.X) * 1.5f;
                    dest.Y *= 1.5f;
                    spit.loadTraiettoria(dest, spit.directionX, 0);
                    spit.isActive = true;
                    spit.sprite.PlayAnimation(spitAnimation);
                    // dest is reused as the launch point, 100 px right of and 30 px below the
                    // enemy.
                    dest.X = position.X + 100;
                    dest.Y = position.Y + 30;
                    spit.Shoot(dest, direction, 0);
                    // One immediate step so the projectile already moves in the frame it is fired.
                    spit.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    isShooting = false;
                    // The shot sound plays only when the player is within 300 px in x.
                    if (Math.Abs(kandar.Position.X - position.X) < 300) audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound3Instance);
                }
            }
        }
        private bool collide(Rectangle r1, Rectangle r2)
        {
            // Strict inequalities, so rectangles that only share an edge do not count as
            // overlapping.
            return r1.X < r2.X + r2.Width && r2.X < r1.X + r1.Width && r1.Y < r2.Y + r2.Height && r2.Y < r1.Y + r1.Height;
        }
        private bool checkForStopAnimation(Animation chosenAnimation, GameTime gt)
        {
            // timeBlock is zeroed when a block starts, so this becomes true 0.12 s later.
            timeBlock += (float)gt.ElapsedGameTime.TotalSeconds;
            return timeBlock >= maxTimeBlock;
        }
        /// <summary>
        /// Snaps the enemy onto the first suitable tile under its feet and sets isOnGround. Without
        /// a tile, isOnGround stays false and Update runs the falling branch.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            isOnGround = false;
            // Keeps tiles that start inside the feet span, span both feet, or end inside the feet
            // span.
            IEnumerable<GroundTile> nearTiles = ground.Where(u =>
                (u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X)
                || (u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X)
                || (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X));
            foreach (GroundTile tile in nearTiles)
            {
                float slope = (tile.pointB.Y - tile.pointA.Y) / (tile.pointB.X - tile.pointA.X);
                // Ground height under the left foot by linear interpolation. For example, A(0,300)
                // to B(200,200) has slope -0.5, so at x 100 the ground is at 250.
                float groundY = (float)Math.Round(tile.pointA.Y + slope * (LeftFoot.X - tile.pointA.X));
                // Together the two ranges accept a foot up to 50 px above or below the ground
                // line.
                if ((LeftFoot.Y >= groundY && LeftFoot.Y <= groundY + 50) || (LeftFoot.Y <= groundY && LeftFoot.Y >= groundY - 50))
                {
                    // Feet straddling a tile's start only count on gentle tiles, where the slope
                    // is at most 0.5 in size.
                    bool isOnTile = (LeftFoot.X < tile.pointA.X && Math.Abs(slope) <= 0.5f && RightFoot.X > tile.pointA.X && RightFoot.X <= tile.pointB.X)
                        || (LeftFoot.X >= tile.pointA.X && LeftFoot.X <= tile.pointB.X && RightFoot.X >= tile.pointB.X)
                        || (LeftFoot.X >= tile.pointA.X && RightFoot.X <= tile.pointB.X);
                    if (isOnTile)
                    {
                        Velocity = new Vector2(velocity.X, 0);
                        // Tiles rising more than 200 over less than 150 act as walls: vertical
                        // speed is zeroed, but the enemy is not snapped onto them.
                        if (!(tile.pointB.Y - tile.pointA.Y > 200 && tile.pointB.X - tile.pointA.X < 150))
                        {
                            // Rests the body Height above the ground line. In the example above,
                            // foot ground 250 gives y 120.
                            Position = new Vector2(Position.X, tile.pointA.Y + slope * (LeftFoot.X - tile.pointA.X) - Height);
                            // Flat tiles use pointA.Y exactly instead of the rounded line value.
                            if (tile.pointA.Y == tile.pointB.Y) position.Y = tile.pointA.Y - Height;
                            isOnGround = true;
                            break;
                        }
                    }
                }
            }
        }
        GroundTile[] groundLocal;//COLLISION
        /// <summary>
        /// Current shake step; its sign flips each time the shake moves.
        /// </summary>
        float vFrz;//For Freeze ANIMATION
        /// <summary>
        /// Phase toggle that lets the shake move only on every second frame.
        /// </summary>
        float sFrz;//For Freeze ANIMATION
        /// <summary>
        /// Draws the shadow, then the projectile, then the body, tinted by its status.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            if (facing > 0) flip = SpriteEffects.None;
            //------
            Color s = new Color(0, 0, 0, 188);
            Rectangle shadowSize = new Rectangle(sprite.FrameIndex * sprite.Animation.Texture.Height, 0, sprite.Animation.Texture.Height, sprite.Animation.Texture.Height);
            // The shadow is shifted 40 px left when facing right, placed 50 px above the foot
            // line, squashed to 75% height and hidden while in a black hole.
            if (facing == 1) shadowPos.X = position.X - 40;
            else shadowPos.X = position.X;
            shadowPos.Y = LeftFoot.Y - 50;
            shadowSprite.PlayAnimation(shadowAnimation);
            shadowSprite.Animation.mustAnimate = true;
            if (!isBlackHoled)
            shadowSprite.Draw(gameTime, sb, shadowPos, Vector2.Zero, 0f, new Vector2(1f, 0.75f), SpriteEffects.None, s, isGameAnimatingSprites);
            //-------
            Color c = Color.Yellow;
            if (isFreezed && !isGettinHit)
            {
                c = deathColor;
            }
            if (isFlamed && isGettinHit)
            {
                c = Color.Red;
            }
            sprite.Animation.mustAnimate = true;
            // The projectile is drawn first, so the body covers it, and it still draws on frames
            // where the body is skipped.
            if (spit.isActive) spit.Draw(sb, gameTime, isGameAnimatingSprites);
            // While dying, the animation stops and the body is skipped when Next(4) returns 1,
            // about one frame in four, which makes it flicker.
            if (isDying) { sprite.Animation.mustAnimate = false; c = deathColor; if (n.Next(4) == 1) return; }
            if (isFreezed)
            {
                // Frozen bodies stop animating and are always cyan, whatever tint was chosen
                // above.
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, 1f, flip, Color.Cyan, isGameAnimatingSprites);
            }
            else if (isBlackHoled)
            {
                // Each frame in a black hole shrinks the body by 0.005 and adds 1 to its rotation.
                if (scale > 0f) scale -= 0.005f;
                rotation += 1f;
                sprite.Draw(gameTime, sb, position, rotation, scale, flip, c, isGameAnimatingSprites);
            }
            else
            {
                if (isPoisoned)
                {
                    deathColor = Color.DarkViolet;
                    // The poison tint keeps DarkViolet's green and randomises red to 120–154 and
                    // blue to 180–244 each frame.
                    deathColor.R = (byte)n.Next(120, 155); deathColor.B = (byte)n.Next(180, 245);
                    c = deathColor;
                }
                if (isFlamed) c = Color.Red;
                // The burn tint raises green by 18 each frame and overrides the poison and flame
                // tints.
                if (isBurning)
                {
                    burnColor.G += 18;
                    deathColor = burnColor;
                    c = deathColor;
                }
                sprite.Draw(gameTime, sb, position, 0f, 1f, flip, c, isGameAnimatingSprites);
            }
        }
        private bool isShooting = false;
        private bool isPlantActive = false;
        bool isBlocking;
        float scale = 1f;
        float rotation;
        SpriteEffects flip;
        #region PROPERTIES
        int maxMoves;
        bool isCharging;
        bool wasShotActive = false;
        public Vector2 rightFoot = new Vector2();
        private Difficulty difficulty;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Vector2 leftFoot = new Vector2();
        /// <summary>
        /// The feet lie 130 px below the position. Facing right, the feet span x+80 to x+120;
        /// facing left, both feet are at x+60, so the ground probe is a single point.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                if (facing == 1)
                {
                    leftFoot.X = position.X + 80; leftFoot.Y = position.Y + dim;
                    return leftFoot;
                }
                else
                {
                    leftFoot.X = position.X + 60; leftFoot.Y = position.Y + dim;
                    return leftFoot;
                }
            }
        }
        public Vector2 RightFoot
        {
            get
            {
                if (facing == -1)
                {
                    rightFoot.X = position.X + 60; rightFoot.Y = position.Y + dim;
                    return rightFoot;
                }
                else
                {
                    rightFoot.X = position.X + 120; rightFoot.Y = position.Y + dim;
                    return rightFoot;
                }
            }
        }
        int dim = 130;
        /// <summary>
        /// Matches dim, so resting on ground puts the feet on the ground line.
        /// </summary>
        public int Height
        {
            get { return 130; }
        }
        Animation hitDieAnim;
        float timeToDie = 0f;
        float timeToPutHitDieAnim = 0f;
        /// <summary>
        /// The same rectangle as CollisionBox; Update uses it for body contact with the player.
        /// </summary>
        public Rectangle CollisionBoxToCompare { get { return CollisionBox; } }
        public Rectangle collisionBox = new Rectangle();
        
        /// <summary>
        /// An 80×100 box offset (24,27) from the position. It rewrites the shared collisionBox
        /// field, and Rectangle is a value type, so callers get a copy.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 24;
                collisionBox.Y = (int)position.Y + 27;
                collisionBox.Width = 80;
                collisionBox.Height = 100;
                return collisionBox;
            }
        }
        public Rectangle LowCollisionBox
        {
            get
            {
                // Writes into the same field as CollisionBox, so whichever property is read last
                // sets its contents.
                collisionBox.X = (int)position.X + 40;
                collisionBox.Y = (int)position.Y + 140;
                collisionBox.Width = 120;
                collisionBox.Height = 10;
                return collisionBox;
            }
        }
        public Vector2 LeftHead
        {
            get { return new Vector2(this.position.X, this.position.Y); }
        }
        public Vector2 RightHead
        {
            // Width comes from the current animation frame, so it changes when the animation
            // changes.
            get { return new Vector2(this.position.X + sprite.Animation.RealFrameWidth, this.position.Y); }
        }
        #endregion

        /// <summary>
        /// The projectile is drawn in Draw, so there is nothing for the additive pass.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }
    }
}
