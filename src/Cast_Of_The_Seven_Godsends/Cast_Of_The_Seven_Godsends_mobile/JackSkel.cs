/*
 * Runs one skeleton enemy that appears out of a spinning vortex near the player, then walks along
 * ground segments, falls when unsupported, shields itself against some shots and takes damage from
 * weapons and familiar strikes. LoadContent must run before StartUp, because StartUp plays the
 * spawn animation it loads; StartUp resets all per-life state and places the enemy beside the
 * player. Each frame Update follows one of three paths: being pulled into a black hole, finishing
 * the spawn, or normal behaviour (timers, hit checks, ground snapping, walking). Draw reads the
 * same flags to pick tint, rotation and scale. Damage taken is summed in bottePrese and shown as a
 * FATAL total on death when over 80.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Cast_Of_The_Seven_Godsends
{

    class JackSkel : Enemy
    {
        /// <summary>
        /// Animations are loaded in LoadContent and swapped on the shared sprite player; the state
        /// flags decide which one plays.
        /// </summary>
        public Animation walkAnimation;
        public Animation slashAnimation;
        public Animation fallAnimation;
        public Animation deathAnimation;
        public Animation shieldAnimation;
        public Animation spawnAnimation;
        AnimationPlayer sprite;
        AnimationPlayer spriteVortex;
        AnimationPlayer shadowSprite;
        /// <summary>
        /// Spin and size of the spawn vortex; Draw raises both by 0.1 per call, and the scale stops
        /// at 1.
        /// </summary>
        float rotVortex, scaleVortex;
        public GroundTile[] groundLocal;
        SpriteEffects flip;
        /// <summary>
        /// Counts Walk calls since the last turn; Walk reverses direction once it passes 250.
        /// </summary>
        int maxMoves;
        /// <summary>
        /// Centre of rotation for the vortex sprite, so the vortex spins about the enemy position.
        /// </summary>
        Vector2 vortexOrigin = new Vector2(128, 128);

        float scale = 1.2f;


        /// <summary>
        /// Shared by every instance; used for spawn offsets, spawn side and the poison tint
        /// flicker.
        /// </summary>
        static Random n = new Random();

        /// <summary>
        /// Total damage taken while comboActive is set; shown in the FATAL text on death when it
        /// exceeds 80.
        /// </summary>
        float bottePrese = 0;
        float maxTimerCombo = 0.5f;
        float timerCombo;
        bool comboActive = false;

        /// <summary>
        /// Freeze shake state: vFrz is the pixel shift and sFrz toggles sign each frame so the
        /// shift applies on every other frame.
        /// </summary>
        float vFrz, sFrz;

        float rotation = 0;

        
        public Vector2 Position
        { 
            get { return position; }
            set { position = value; }
        }
        /// <summary>
        /// Reads the collisionBox field rather than the CollisionBox property, so X is the box edge
        /// as last computed by that getter, which is Position.X - 20. Y is the feet line: with
        /// Position.Y = 100 and Height 85 it gives 185.
        /// </summary>
        public Vector2 LeftFoot
        {
            get 
            {
                if (facing == 1)
                {
                    leftFoot.X = collisionBox.X;
                    leftFoot.Y = position.Y + Height;
                }
                else              
                {
                    leftFoot.X = collisionBox.X;
                    leftFoot.Y = position.Y + Height;
                }
                return leftFoot;
            }
        }
        public Vector2 RightFoot
        {
            get
            {
                // Builds on the leftFoot field, so LeftFoot has to be read first for this to be
                // current; the foot span is 10 pixels wide.
                rightFoot.X = leftFoot.X + 10;
                rightFoot.Y = position.Y + Height;
                return rightFoot;
            }

        }
        Vector2 leftFoot;
        Vector2 rightFoot;
        /// <summary>
        /// Fixed distance from position.Y down to the feet; HandleCollisions subtracts it from the
        /// ground line to stand the enemy on a tile.
        /// </summary>
        public int Height
        {
            get { return 85; }
        }

        /// <summary>
        /// Rebuilt on every read from Position. Example: Position (1000, 200) gives a box at (980,
        /// 160), 50 wide and 120 tall.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)Position.X - 20;
                collisionBox.Y = (int)Position.Y - 40;
                collisionBox.Width = 50;
                collisionBox.Height = 120;

                return collisionBox;
            }
        }
        Rectangle collisionBox = new Rectangle();

        Vector2 leftHead;
        Vector2 rightHead;
        Vector2 shadowPos = Vector2.Zero;
        public Vector2 LeftHead
        {
            get
            {
                leftHead.X = LeftFoot.X;
                // The head Y comes from the top of the collision box, 40 above position.Y, while
                // RightHead uses position.Y itself.
                leftHead.Y = CollisionBox.Y;
                return leftHead;
            }
        }
        public Vector2 RightHead
        {
            get
            {
                rightHead.X = RightFoot.X;
                rightHead.Y = position.Y;
                return rightHead;
            }
        }
        int levelnumber;
        /// <summary>
        /// Only the main sprite player is created here; the vortex player is made in LoadContent.
        /// </summary>
        public JackSkel()
        {
            sprite = new AnimationPlayer();
            isInCycle = true;
        }

        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game, int level)
        {
            // LoadAnimations runs first; the animations assigned on the following lines are set
            // after it, so these are the values the enemy uses.
            LoadAnimations(cm);
            spriteVortex = new AnimationPlayer();

            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/JackSkel/JackSkelRun"), 0.08f, true);
            fallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/JackSkel/JackSkelFall"), 0.07f, false);
            slashAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/JackSkel/JackSkelMagic"), 0.07f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/JackSkel/JackSkelDeath"), 0.1f, false);
            shieldAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/JackSkel/JackSkelShield"), 0.08f, false);
            spawnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/JackSkel/JackSkelSpawn"), 0.25f, false);

            // Narrows the level's ground to the X band this enemy can walk on, so HandleCollisions
            // scans fewer tiles. Levels 5 and 6 replace this with their own bands and also drop
            // tiles marked isKillingPlayer.
            groundLocal = ground.Where(i => i.pointA.X >= 4227 && i.pointB.X < 14398).ToArray();
            if (level == 5)
                groundLocal = ground.Where(i => i.pointA.X >= 33000 && !i.isKillingPlayer).ToArray();
            else if (level == 6)
                groundLocal = ground.Where(i => i.pointA.X >= 20740 && i.pointA.X <= 25680 && i.pointA.Y >= -6857 && !i.isKillingPlayer).ToArray();
        }

        public override void Unloadcontent(Game game)
        {

        }

        /// <summary>
        /// Resets per-life state and places the enemy near posKandar. On level 4 it appears 180
        /// above the player and 200 to 699 pixels to one side (Random.Next excludes its upper
        /// bound), for example X + 450. On other levels it appears 260 above and 700 to 999 pixels
        /// to one side. It starts with 60 hit points, or 30 on those other levels below Hard.
        /// </summary>
        public void StartUp(Vector2 posKandar, int level, Difficulty diff)
        {
            // The base reset runs first, so the fields set below override anything it sets.
            StartUp();



            isEnemyActive = true;
            levelnumber = level;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isGettinHit = false;
            
            // Starting at frame 0 lets Spawn count frames from the start of the spawn animation.
            sprite.PlayAnimation(spawnAnimation);
            sprite.FrameIndex = 0;
            isSpawning = true;
            
            comboActive = false;
            timerCombo = 0;
            bottePrese = 0;
            rotation = 0;
            rotation = 0;
            scale = 1.2f;
            rotVortex = 0;
            scaleVortex = 0;
            position.Y = posKandar.Y-180;
            hitPoints = 60;
            if (level == 4)
            {
                if (n.Next(2) == 0)
                    position.X = posKandar.X + n.Next(-700, -200);
                else position.X = posKandar.X + n.Next(200, 700);
            }
            else
            {
                position.Y = posKandar.Y - 260;
                if (n.Next(2) == 0)
                    position.X = posKandar.X + n.Next(-1000, -700);
                else position.X = posKandar.X + n.Next(700, 1000);

                if (diff < Difficulty.Hard)
                    hitPoints = 30f;
            }

            // Faces left by default and turns right when it spawns left of the player, so it
            // always starts walking toward the player.
            facing = -1;
            direction = -1;
            if (position.X < posKandar.X)
            {
                facing = 1;
                direction = 1;
            }
            isHitting = false;
            isBlocking = false;
            vFrz = -4;
            sFrz = -1;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;

            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            vFrz = -4;
            sFrz = -1;
        }

        

        public override void ShutSounds()
        {
        }

        /// <summary>
        /// Moves at 180 pixels per second, or 300 on level 6, scaled by frame time: at 1/60 s that
        /// is 3 pixels, or 1.5 when poisoned. The turn counter counts calls, not seconds. The first
        /// reversal comes on the 252nd call and later ones every 251 calls.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (!isWinded)
            {
                speed = 180;
                if (levelnumber == 6)
                    speed = 300;

                if (maxMoves > 250)
                {
                    direction *= -1;
                    facing *= -1;
                    maxMoves = 0;
                }
                maxMoves++;
                velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (isPoisoned)
                {
                    velocity.X /= 2;
                }
                position.X += velocity.X * (direction);
            }
            // The walk animation is set even while winded, so the enemy keeps its walk pose while
            // the wind holds it in place.
            sprite.PlayAnimation(walkAnimation);
        }

        /// <summary>
        /// Starts the slash animation only if it is not already playing, so repeated calls do not
        /// restart it; isHitting clears from frame 5 onward.
        /// </summary>
        public override void Attack()
        {
            if (sprite.Animation != slashAnimation)
                sprite.PlayAnimation(slashAnimation);
            if (sprite.FrameIndex >= 5)
                isHitting = false;
        }

      

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine,
            TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // Hits are ignored while dying, so the death animation and score are not triggered
            // twice.
            if (isDying)
                return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;

                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0.0f);
                sHit.Clear();               
                // Shown damage is ten times the raw value: 3 damage reads "-30".
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1, true);

                // The isActive check makes the death animation and FATAL text happen only once,
                // even if later hits push hit points further below zero.
                if (hitPoints <= 0 && isActive)
                {
                    cine.Add(deathAnimation, position, sprite, facing, scale, deathColor, 0f);
                    isActive = false;
                    if (comboActive && bottePrese > 80)
                    {
                        sFatal.Clear();
                        sFatal.Append("FATAL !!\n  -" + bottePrese);
                        txtToDraw.Add(sFatal, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20, Color.Orange, true, facing, true);
                    }
                }
                
            }
        }

        /// <summary>
        /// Handles every weapon overlapping the enemy in one pass. Each shot is either blocked or
        /// deals damage, and the hit effects are applied. It returns early while the player is
        /// outside this enemy's part of level 4 or 5, so off-screen shots do nothing.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine,
            TextPointDraw txtToDraw, AudioManager audio)
        {
            // Cleared at the start of each call, so only bullets overlapping during this frame
            // count as a hit for Draw's tint.
            isGettinHit = false;
            isFlamed = false;
            if (levelnumber == 4)
                if (kandar.Position.X < 4200 || kandar.Position.X > 15600)
                    return;
            if (levelnumber == 5)
                if (kandar.Position.X < 33000)
                    return;

            foreach (Weapon bullet in lb)
            {
                if (bullet.isActiveAndReady() && bullet.HitBox.Intersects(CollisionBox)) 
                {
                    // A block needs all of these: the player more than 350 pixels away, the enemy
                    // facing a different way from the shot, not frozen, not attacking, a shot that
                    // can be blocked, and a shot moving in a different direction from the enemy.
                    // The blocked bullet is switched off and plays its miss effect.
                    if (Math.Abs(kandar.Position.X - position.X) > 350
                        && facing != bullet.facing
                        && !isFreezed && !bullet.isEnemyBlockPassable &&
                        !isHitting && bullet.directionX != direction)
                    {
                        isBlocking = true;
                        sprite.PlayAnimation(shieldAnimation);
                        cine.Add(bullet.bulletMissAnimation, bullet.position, bullet.sprite, facing, bullet.scale, Color.White, 0.0f);
                        bullet.PlayMissSound(audio);
                        bullet.isActive = false;
                    }
                    else
                    {
                        // Only the first bullet that hits in a call deals damage, because
                        // isGettinHit is then set. Later bullets in the same call still apply
                        // their status effects below.
                        if (!isGettinHit)
                        {
                            if (!bullet.isEnemyPassable)
                                bullet.isActive = false;

                            isGettinHit = true;
                            deathColor = Color.White;
                            // Armour 3 sets a cyan death tint; it is used later for the hit tint
                            // and the death animation colour.
                            if (kandar.armourWear == 3)
                            {
                                deathColor.R = 50;
                                deathColor.G = 250;
                                deathColor.B = 250;
                            }
                                
                            hitPoints -= bullet.damage;
                            cine.Add(bullet.bulletHitAnimation, bullet.Position, bullet.sprite, facing, 1f, Color.White, 0.0f);
                            sHit.Clear();                            
                            sHit.Append("-" + ((int)(bullet.damage) * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 20), 5, Color.Red, true, bullet.facing, true);
                            if (bullet.isEnemyPassable)
                            {
                                if (bullet.hitPassableSoundInstance != null)
                                    audio.PlaySound(bullet.hitPassableSoundInstance);
                            }
                            else
                                bullet.PlayHitSound(audio);
                            isGettinHit = true;
                            // Both branches add the damage; the first hit also turns the combo on,
                            // and the FATAL check later requires that.
                            if (comboActive)
                            {
                                bottePrese += bullet.damage;
                            
                            }
                            else
                            {
                                comboActive = true;
                                bottePrese += bullet.damage;
                            }
                        }

                        if (hitPoints <= 0 && isActive)
                        {
                            // The kill is worth 50 points, or 100 when the player has
                            // hasQuadrifoglio.
                            kandar.scorePoints += 50 * (kandar.hasQuadrifoglio ? 2 : 1);
                            cine.Add(deathAnimation, position, sprite, facing, scale, deathColor, 0f);
                            isActive = false;
                            if (comboActive && bottePrese > 80)
                            {
                                sFatal.Clear();
                                sFatal.Append("FATAL !!\n  -" + bottePrese);
                                txtToDraw.Add(sFatal, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20, Color.Orange, true, facing, true);
                            }
                        }

                        if (bullet.mustFlame)
                        {
                            isFlamed = true;
                            deathColor = Color.Red;
                            
                        }
                        // The BURNING text appears only on the first burn, while isBurning is
                        // still false; later burning shots just renew the flags.
                        if (bullet.mustBurn)
                        {
                            if (!isBurning)
                            {
                                strEffect.Clear();
                                strEffect.Append("BURNING!");
                                txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20, Color.Red, true, bullet.facing, true);
                            }

                            isBurning = true;
                            isFlamed = true;
                            deathColor = Color.Red;
                            
                        }
                        if (bullet.mustBleed)
                        {
                            if (!isBleeding)
                            {
                                strEffect.Clear();
                                strEffect.Append("BLEEDS!");
                                txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20, Color.Red, true, bullet.facing, true);
                            }

                            isBleeding = true;
                        }
                        // The poison text and flag are applied once; a poisoned enemy ignores
                        // further poison.
                        if (bullet.mustPoison && !isPoisoned)
                        {
                            if (!isPoisoned)
                            {
                                strEffect.Clear();
                                strEffect.Append("POISONED!");
                                txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20, Color.Violet, true, bullet.facing, true);
                            }

                            isPoisoned = true;
                        }
                        // Freezing starts both timers from their maximums; Update counts them down
                        // and clears isFreezed when freezeTime reaches zero.
                        if (bullet.mustFreeze && !isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;
                            strEffect.Clear();
                            strEffect.Append("FROZEN!");
                            txtToDraw.Add(strEffect, 1, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bullet.Position.Y - 40), 20, Color.Blue, true, bullet.facing, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the spawn animation going until frame index 3, then ends the spawning phase;
        /// Update calls it each frame while isSpawning is set.
        /// </summary>
        public void Spawn()
        {
            if (sprite.FrameIndex < 3)
                sprite.PlayAnimation(spawnAnimation);
            else
                isSpawning = false;
        }
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine,
            TextPointDraw txtToDraw, AudioManager audio)
        {
            // Facing is copied from direction each frame, so Walk's reversals also flip the
            // sprite.
            facing = direction;
            if (isBlackHoled)
            {
                isGettinHit = false;
                // Moves along the straight line to the black hole: X changes by 10 pixels per
                // frame and Y is recomputed on the line. Example: from (0, 0) toward (100, 50) the
                // slope is 0.5, so each step is +10 in X and +5 in Y.
                float slope = (kandar.blackHolePos.Y - Position.Y) / (kandar.blackHolePos.X - Position.X);
                float yIntercept = -Position.X * slope + Position.Y;
                int signX = -1;
                if (kandar.blackHolePos.X > Position.X)
                {
                    signX = 1;
                }
                position.X += 10 * signX;
                position.Y = slope * Position.X + yIntercept;
                // Snaps onto the hole once the X step would go past it; within 80 pixels
                // vertically and 50 horizontally the enemy is removed.
                if ((kandar.blackHolePos.X - position.X) * signX <= 0) position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - Position.Y) < 80 &&
                    Math.Abs(kandar.blackHolePos.X - Position.X) < 50)
                    isActive = false;
            }
            else if (isSpawning)
            {
                // While spawning, no collision, gravity or walking happens; only the vortex and
                // spawn animations advance.
                spriteVortex.PlayAnimation(Art.VortexAnimation);
                Spawn();

            }
            else
            {
                


                if (isWinded)
                {
                    timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timeToBeWinded > maxTimeToBeWinded)
                    {
                        timeToBeWinded = 0;
                        isWinded = false;
                    }
                }
                if (isBlocking)
                {                    
                    // A block lasts until the shield animation reaches its final frame and reports
                    // done.
                    isBlocking = !checkForStopAnimation(shieldAnimation);
                }
                // Removes the enemy once it is 3000 pixels away horizontally or 700 vertically
                // from the player.
                if (Math.Abs(kandar.Position.X - position.X) > 3000 ||
                    Math.Abs(kandar.Position.Y - position.Y) > 700)
                {
                    isActive = false;
                }

                if (isFreezed)
                {
                    // Shakes during the end of the freeze. Starting with vFrz -4 and sFrz -1, the
                    // first frame shifts +4, the second does nothing, the third shifts -4, and so
                    // on, so the enemy returns to its start point.
                    if (freezeTime < MaxBlinkFreezeTime / 3)
                    {
                        if (sFrz <= 0) { vFrz *= -1; position.X += vFrz; }
                        sFrz *= -1;
                    }

                    if (freezeTime > 0)
                        freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0)
                    {
                        isFreezed = false;
                    }
                }

                // The tint and hit flag are reset just before bullet collision, so Draw tints only
                // on frames where a bullet landed.
                deathColor = Color.White;
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                // Touching the player sets the player's hit flag unless this enemy is frozen or
                // the player is invincible.
                if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed && !kandar.isInvincible)
                {
                    kandar.isGettingHit = true;
                }

                if (hitPoints <= 0 && isActive)
                {                    
                    cine.Add(deathAnimation, position, sprite, facing, 1f, deathColor, 0f);
                    isActive = false;
                }

                // Falling below the level's floor height removes the enemy: Y above -4800 on level
                // 4, above 800 on levels 5 and 6.
                if (levelnumber == 4)
                    if (position.Y > -4800)
                        isActive = false;

                if (levelnumber == 5 || levelnumber == 6)
                    if (position.Y > 800)
                        isActive = false;

                // Ground checks use groundLocal from LoadContent, not the grounds argument.
                HandleCollisions(ref groundLocal, kandar);

                // Also removed once it is more than 4000 pixels left of the player.
                if (kandar.Position.X - position.X > 4000)
                    isActive = false;



                if (!isFreezed)
                {
                    // Gravity is a fixed 10 pixels per frame, not scaled by frame time; a frozen
                    // enemy neither falls nor walks.
                    if (!isOnGround)
                    {
                        if (!isBlocking)
                            sprite.PlayAnimation(fallAnimation);
                        position.Y += 10;
                    }
                    else
                    {
                        if (!isBlocking)
                        {
                            Walk(gameTime);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// True only when the sprite sits on the animation's last frame and the player reports it
        /// finished; the caller uses it to end a block.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1 &&
                sprite.bAnimationDone)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sets isOnGround and snaps the enemy onto the first walkable tile under its feet; if none
        /// fits, it stays airborne and Update makes it fall.
        /// </summary>
        public void HandleCollisions(ref GroundTile[] ground, Player kandar)
        {
            isOnGround = false;
            // Keeps tiles that are walkable and overlap the feet in X: a tile starting inside the
            // feet span, covering it whole, or ending inside it.
            var groundTiles = ground.Where(u => (!u.cannotWalk && !u.blocksUp) &&                                        //Foot is not on air
                                ((u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X) ||
                                (u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X) ||
                                (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X)));

            // Vertical segments are dropped because the slope below divides by their X span.
            var groundUnvertical = groundTiles.Where(u => u.pointA.X != u.pointB.X);

            foreach (var item in groundUnvertical)
            {
                var slope = (item.pointB.Y - item.pointA.Y) / (item.pointB.X - item.pointA.X);

                // The tile's line height under the left foot is pointA.Y + slope × (foot X −
                // pointA.Y's X). The foot must be within 25 pixels above or below that height.
                if ((LeftFoot.Y >= Math.Round(item.pointA.Y + slope * (LeftFoot.X - item.pointA.X)) &&
                    LeftFoot.Y <= Math.Round(item.pointA.Y + slope * (LeftFoot.X - item.pointA.X)) + 25) ||
                     (LeftFoot.Y <= Math.Round(item.pointA.Y + slope * (LeftFoot.X - item.pointA.X)) &&
                     LeftFoot.Y >= Math.Round(item.pointA.Y + slope * (LeftFoot.X - item.pointA.X)) - 25))
                {
                    // Snapping is skipped in three cases: the left foot more than 10 left of
                    // pointA on a shallow slope (|slope| ≤ 0.5) with the right foot inside the
                    // tile; the left foot inside with the right foot past pointB; and both feet
                    // inside the tile.
                    if (!(LeftFoot.X < item.pointA.X - 10 && Math.Abs(slope) <= 0.5f && RightFoot.X > item.pointA.X && RightFoot.X <= item.pointB.X) &&
                        !(LeftFoot.X >= item.pointA.X && LeftFoot.X <= item.pointB.X && RightFoot.X >= item.pointB.X) &&
                        !(LeftFoot.X >= item.pointA.X && RightFoot.X <= item.pointB.X))
                    {
                        // Stands the feet on the line. Example: tile (0, 500)–(100, 550) has slope
                        // 0.5; the left foot at X 40 gives line Y 520, so position.Y becomes 435.
                        // Flat tiles use pointA.Y directly.
                        position.Y = item.pointA.Y + slope * (LeftFoot.X - item.pointA.X) - Height;
                        if (item.pointA.Y == item.pointB.Y)
                            position.Y = item.pointA.Y - Height;
                        isOnGround = true;
                        velocity.Y = 0;
                        break;
                    }
                }
            }

        }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // nothing
        }

        /// <summary>
        /// The vortex is drawn under the skeleton while spawning. A frozen enemy is drawn paused
        /// and cyan. A black-holed one spins and shrinks. Otherwise status tints are applied and a
        /// shadow is drawn under the feet.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null)
                return;
            if (isSpawning)
            {
                // Grows and spins by 0.1 per draw, reaching full size after ten draws.
                rotVortex += 0.1f;
                scaleVortex += 0.1f;
                if (scaleVortex > 1.0f)
                    scaleVortex = 1.0f;
                spriteVortex.Draw(gameTime, sb, position, vortexOrigin, rotVortex, scaleVortex, SpriteEffects.None, Color.White, isGameAnimatingSprites);
            }

            // A facing of 0 keeps the previous flip.
            if (facing < 0)
                this.flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                this.flip = SpriteEffects.None;
            Color spriteColor = Color.White;
            if (isGettinHit)
                spriteColor = deathColor;

            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, scale, this.flip, Color.Cyan, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if (isBlackHoled)
                {
                    // Shrinks by 0.005 per draw while pulled; rotation grows by 1 per draw.
                    if (scale > 0f)
                        scale -= 0.005f;
                    rotation++;
                    sprite.Draw(gameTime, sb, position, rotation, scale, this.flip, spriteColor, isGameAnimatingSprites);
                }
                else
                {
                    if (isPoisoned)
                    {

                        // Poison redraws a random violet each frame, with red 120 to 154 and blue
                        // 180 to 244, giving a flicker.
                        deathColor = Color.DarkViolet;
                        deathColor.R = (byte)n.Next(120, 155);
                        deathColor.B = (byte)n.Next(180, 245);

                        spriteColor = deathColor;
                    }
                    // Later checks override earlier ones: burning beats flamed, and flamed beats
                    // poisoned.
                    if (isFlamed)
                        spriteColor = Color.Red;
                    if (isBurning)
                    {
                        // Green is stored as a byte, so adding 18 wraps past 255 and makes the
                        // burn tint cycle.
                        burnColor.G += 18;
                        deathColor = burnColor;
                        spriteColor = deathColor;
                    }
                    shadowSprite.PlayAnimation(Art.ShadowAnimation);
                    shadowSprite.Animation.mustAnimate = true;
                    sprite.Animation.mustAnimate = true;
                    // The shadow sits 30 pixels left of and above the left foot. It is drawn at
                    // 0.8 by 0.5 scale, and only when the enemy is grounded and not spawning,
                    // winded or pulled.
                    shadowPos.X = LeftFoot.X - 30;
                    shadowPos.Y = LeftFoot.Y - 30;
                    if (!isSpawning && !isWinded && isOnGround && !isBlackHoled)
                        shadowSprite.Draw(gameTime, sb, shadowPos, Vector2.Zero, 0f, new Vector2(0.8f, 0.5f), SpriteEffects.None, Color.White, isGameAnimatingSprites);
                    sprite.Draw(gameTime, sb, position, rotation, scale, this.flip, spriteColor, isGameAnimatingSprites);
                }
            }

        }
    }
}
