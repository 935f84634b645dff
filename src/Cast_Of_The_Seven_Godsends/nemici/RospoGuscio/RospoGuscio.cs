/*
 * Runs one enemy that appears at one of seven preset points, plays a short spawn animation, then
 * walks along ground tiles and takes damage from player weapons and from the familiar. Each frame,
 * Update checks the black-hole, wind and freeze states first. It then handles spawning, weapon and
 * player contact, and death, snaps the enemy onto the local ground, and finally moves it through a
 * cycle of walking for 3 seconds and stopping for 3 seconds. At ledges it either turns back or
 * falls. While stopped and not frozen, weapons bounce off it. LoadContent must run before Update,
 * because HandleCollisions reads the groundLocal array it builds, and startUp resets the per-life
 * state before each appearance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Enemy that walks, stops and turns at ledges; its state flags and timers are driven from
    /// Update and reset in startUp.
    /// </summary>
    class RospoGuscio : Enemy
    {
        public Animation spawnAnimation, downAnimation, walkAnimation, fallAnimation, runAnimation, deathAnimation;
        public AnimationPlayer sprite;
        /// <summary>
        /// The enemy walks until timeBeforeStop reaches maxTimeBeforeStop, then stays stopped until
        /// timeLongStop reaches maxTimeLongStop; both limits are 3 seconds.
        /// </summary>
        float timeBeforeStop, maxTimeBeforeStop = 3f, timeLongStop, maxTimeLongStop = 3f;
        bool isStopped = false;
        float rotation, scale;
        SpriteEffects flip;
        /// <summary>
        /// Vertical distance from position to the feet; it matches Height, so a snapped enemy has
        /// its feet exactly on the ground line.
        /// </summary>
        int dim = 100;
        public Vector2 leftFoot = new Vector2(), rightFoot;
        public Rectangle collisionBox = new Rectangle();
        /// <summary>
        /// Pivot used only when drawing the spinning wind effect.
        /// </summary>
        Vector2 origin = new Vector2(50, 50);

        public RospoGuscio()
        {
            isInCycle = true;

            // X and Y give the spawn position; Z is the starting direction, -1 or 1, copied into
            // direction and facing by startUp.
            spawnPoint = new Vector3[7];
            spawnPoint[0] = new Vector3(800, 340, -1); // caterina
            spawnPoint[1] = new Vector3(1602, 95, -1); // su pietre
            spawnPoint[2] = new Vector3(550, -230, -1); // luna
            spawnPoint[3] = new Vector3(1190, -223, 1); // luna
            spawnPoint[4] = new Vector3(1855, -981, -1); // cesta
            spawnPoint[5] = new Vector3(1205, -797, -1); // sala delle pietre
            spawnPoint[6] = new Vector3(1090, -2251, -1); // air kandar
            chosenSpawnPoint = new List<Vector3>();
        }

        public Vector2 Position { get { return position; } set { position = value; } }
        /// <summary>
        /// Writes into the leftFoot field on every read and returns it; Vector2 is a struct, so
        /// callers receive a copy.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                leftFoot.X = position.X + 20;
                leftFoot.Y = position.Y + dim;
                return leftFoot;
            }
        }
        public Vector2 RightFoot
        {
            get
            {
                // The right foot sits 106 px right of the left one, so the feet span position.X +
                // 20 to position.X + 126.
                rightFoot.X = position.X + 20 + 106;
                rightFoot.Y = position.Y + dim;
                return rightFoot;
            }
        }
        public int Height { get { return 100; } }
        /// <summary>
        /// While stopped, the 60x40 box moves 30 px lower (Y + 50 instead of Y + 20). It shares the
        /// collisionBox field with LowCollisionBox, so each getter overwrites the other's stored
        /// values; callers still get their own Rectangle copy.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                if(isStopped)
                {
                    collisionBox.X = (int)position.X + 20;
                    collisionBox.Y = (int)position.Y + 50;
                    collisionBox.Width = 60;
                    collisionBox.Height = 40;

                    return collisionBox;
                }
                else
                {
                    collisionBox.X = (int)position.X + 20;
                    collisionBox.Y = (int)position.Y + 20;
                    collisionBox.Width = 60;
                    collisionBox.Height = 40;

                    return collisionBox;
                }
            }
        }
        /// <summary>
        /// Wider and lower 120x80 box that reuses the same collisionBox field as CollisionBox.
        /// </summary>
        public Rectangle LowCollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 20;
                collisionBox.Y = (int)position.Y + 60;
                collisionBox.Width = 120;
                collisionBox.Height = 80;

                return collisionBox;
            }
        }
        public Vector2 LeftHead { get { return new Vector2(position.X, position.Y); } }
        /// <summary>
        /// Depends on sprite already having an animation, since it reads that animation's frame
        /// width.
        /// </summary>
        public Vector2 RightHead { get { return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y); } }

        public override void ShutSounds() { }

        /// <summary>
        /// Loads the frame strips. It keeps only ground tiles whose pointB.X is at most 5800, so
        /// HandleCollisions never lands the enemy on tiles ending farther right.
        /// </summary>
        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game)
        {
            // caricamento animazioni
            LoadAnimations(cm);

            // caricamento animazioni specifiche
            spawnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RospoGuscio/FrogHellSpawn"), 0.25f, false);
            downAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RospoGuscio/FrogHellDown"), 0.08f, true);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RospoGuscio/FrogHellJump"), 0.08f, true);
            fallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RospoGuscio/FrogHellFall"), 0.04f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RospoGuscio/FrogHellDie"), 0.08f, false);

            // ground locale
            groundLocal = ground.Where(i => i.pointB.X <= 5800).ToArray();
        }
        public override void Unloadcontent(Game game) { }

        Vector3[] spawnPoint;
        List<Vector3> chosenSpawnPoint;
        GroundTile[] groundLocal;
        static Random n = new Random();
        /// <summary>
        /// Resets every status flag so a reused instance starts clean. Speed is random in 200..499
        /// because the upper bound of Next is exclusive, while Easy always gets a fixed 400.
        /// </summary>
        public void startUp(Vector2 playerPos, Difficulty difficulty)
        {
            StartUp();
            isGettinHit = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isStopped = false;
            isWalking = false;

            speed = n.Next(200, 500);
            zorder = 0;
            rotation = 0;
            scale = 1;
            if (difficulty == Difficulty.Easy)
                speed = 400;

            // Point 0 wins on the first draw; any other result causes a second draw over all seven
            // points. Point 0 therefore comes up 7/49 + 6/49 = 13/49 of the time, and each other
            // point 6/49.
            int posIndex = n.Next(0, spawnPoint.Length);
            if(posIndex == 0)
            {
                position.X = spawnPoint[0].X;
                position.Y = spawnPoint[0].Y;
            }
            else
            {
                posIndex = n.Next(0, spawnPoint.Length);
                position.X = spawnPoint[posIndex].X;
                position.Y = spawnPoint[posIndex].Y;
            }
            // Direction comes from the Z of whichever index was finally chosen.
            direction = (int)spawnPoint[posIndex].Z;
            facing = direction;
            hitPoints = 1;
            isHitting = false;
            isOnGround = false;
            isSpawning = true;
            // Restarting at frame 0 lets Spawn run the spawn animation again from its start.
            sprite.FrameIndex = 0;
            // Starting values for the freeze shake in Update.
            vFrz = -4;
            sFrz = -1;
        }

        public override void Walk(GameTime gameTime)
        {
            // Speed is in pixels per second, so at speed 400 and a 1/60 s frame the enemy moves
            // about 6.7 px in the current direction.
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            position.X += velocity.X * direction;
            sprite.PlayAnimation(walkAnimation);
        }

        public void Spawn()
        {
            // Called every frame while spawning. The spawn animation plays until frame index 4 is
            // reached, and then spawning ends.
            if (sprite.FrameIndex < 4)
                sprite.PlayAnimation(spawnAnimation);
            else
                isSpawning = false;
        }

        public override void Attack() { }

        /// <summary>
        /// Familiar hits skip the stopped check used for weapons, so they always damage the enemy
        /// unless it is dying. The damage text reuses whatever sHit currently holds.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation,
            AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying)
                return;

            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0f);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
            }
        }

        float vFrz = -4, sFrz = -1;
        /// <summary>
        /// Only weapons that are active, ready and overlapping are handled. Damage applies when the
        /// enemy is frozen, or when it is not stopped and is falling or walking. Otherwise the shot
        /// plays its miss animation and sound. A non-passable shot is deactivated in both branches.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            foreach (Weapon l in lb)
            {
                if (l.isActiveAndReady() && l.HitBox.Intersects(CollisionBox))
                {
                    if (isFreezed || (!isStopped && (isFalling || isWalking)))
                    {
                        if (!l.isEnemyPassable)
                            l.isActive = false;

                        // animazione di hit
                        isGettinHit = true;
                        hitPoints -= l.damage;

                        if (l.damage > 0)
                        {
                            // The cast binds before the multiplication, so a damage of 1.5 would
                            // be truncated to 1 and shown as "-10".
                            sHit.Clear(); sHit.Append("-" + (int)l.damage * 10);
                            txtToDraw.Add(sHit, 1.5f, new Vector2(l.Position.X + l.directionX * 100, l.Position.Y - 20), 5, Color.Red, true, l.facing, true);
                        }

                        // animazione collisione
                        cine.Add(l.bulletHitAnimation, l.Position, l.sprite, facing, 1f, Color.White, 0f);

                        // suono hit
                        if (l.isEnemyPassable)
                        {
                            if (l.hitPassableSoundInstance != null)
                                audio.PlaySound(l.hitPassableSoundInstance);
                        }
                        else
                            l.PlayHitSound(audio);

                        // effetto collisione
                        deathColor = Color.White;
                        // Tint used for the hit flash when armourWear is 3.
                        if (kandar.armourWear == 3)
                        {
                            deathColor.R = 50;
                            deathColor.G = 250;
                            deathColor.B = 250;
                        }

                        if (l.mustFlame)
                        {
                            isFlamed = true;
                            deathColor = Color.Red;
                        }
                        // An already frozen enemy is not re-frozen, so a second freezing shot does
                        // not refresh freezeTime.
                        if (l.mustFreeze && !isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;
                            strEffect.Clear(); strEffect.Append("FROZEN!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2,
                                l.Position.Y - 40), 20, Color.Blue, true, l.facing, true);
                        }
                    }
                    else
                    {
                        sprite.bAnimationDone = false;
                        if (!l.isEnemyPassable)
                            l.isActive = false;
                        cine.Add(l.bulletMissAnimation, l.Position, l.sprite, facing, 1f, Color.White, 0f);
                        l.PlayMissSound(audio);
                    }
                }
            }
        }
        /// <summary>
        /// The three states are exclusive: black hole, then wind, then normal behaviour. Only the
        /// normal branch runs collisions, damage, ground snapping and movement.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar,
             Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isBlackHoled)
            {
                isGettinHit = false;
                // aumento di velocità per buco nero
                float m = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                float q = -position.X * m + position.Y;
                int j = -1;
                if (kandar.blackHolePos.X > position.X)
                    j = 1;
                position.X += 10 * j;
                position.Y = m * position.X + q;
                // Once the step passes the hole's X, the enemy is placed exactly on the hole. It
                // is removed when within 50 px horizontally and 80 px vertically.
                if ((kandar.blackHolePos.X - position.X) * j <= 0) position = kandar.blackHolePos;

                if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 &&
                    Math.Abs(kandar.blackHolePos.X - position.X) < 50)
                    isActive = false;
            }
            else if (isWinded)
            {
                // Pushed 20 px per frame the way it faces and 10 px up. It is removed once more
                // than 1500 px horizontally or 800 px vertically away from the player.
                position.X += 20 * facing;
                position.Y -= 10;
                if (Math.Abs(kandar.Position.X - position.X) > 1500 || Math.Abs(kandar.Position.Y - position.Y) > 800)
                    isActive = false;
            }
            else
            {
                // diminuzione di velocità/movimento da freeze
                if (isFreezed)
                {
                    // In the last 1/0.75 ≈ 1.33 s of freeze the enemy jitters. sFrz flips sign
                    // every frame, and only on the frames where it is ≤ 0 does vFrz flip and move
                    // X, giving +4, 0, -4, 0 over four frames with no net drift.
                    if (freezeTime < 1f/0.75f)
                    {
                        if(sFrz <= 0)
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

                // While spawning, Update returns early and skips damage, ground snapping and
                // movement. A player touching the enemy during the first three spawn frames makes
                // it vanish.
                if(!isFreezed)
                {
                    if (isSpawning)
                    {
                        Spawn();
                        // se il player tocca il famiglio durante lo spawn scompare
                        if (CollisionBox.Intersects(kandar.HitBox) && sprite.FrameIndex < 3)
                            isActive = false;
                        return;
                    }

                    sprite.PlayAnimation(walkAnimation);
                }

                if (!isSpawning)
                {
                    deathColor = Color.White;
                    // collisioni e animazioni colpi lanciati
                    isGettinHit = false;
                    UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                    // collisione col player
                    if (CollisionBox.Intersects(kandar.HitBox) && (!isSpawning || (isSpawning && sprite.FrameIndex > 4)) && !isFreezed && !kandar.isInvincible)
                        kandar.isGettingHit = true;

                    // The isActive check stops the score (10, doubled when hasQuadrifoglio is set)
                    // and the death animation from being added twice.
                    if (hitPoints <= 0 && isActive)
                    {
                        kandar.scorePoints += 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                        cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1f, deathColor, 0);
                        isActive = false;
                    }
                }

                // se sta cadendo dal bordo schermo
                if (position.Y > 600)
                    isActive = false;

                // aggiorno ground locale
                HandleCollisions(groundLocal);

                // movimento
                isWalking = false;
                if(!isFreezed)
                {
                    // When the ground ends and the enemy is not yet falling, each frame has a 50%
                    // chance to lift it 10 px, reverse it and walk it back. Otherwise it enters
                    // the falling state and drops 5 px per frame. Once falling, it does not turn
                    // back again until it lands.
                    if (!isOnGround) // caduta
                    {
                        if (isSpawning)
                            sprite.PlayAnimation(spawnAnimation);
                        else
                        {
                            if (!isFalling && n.Next(2) == 1) // 50% di probabilità
                            {
                                position.Y -= 10;
                                direction *= -1;
                                facing *= -1;
                                Walk(gameTime);
                            }
                            else
                            {
                                isFalling = true;
                                sprite.PlayAnimation(fallAnimation);
                                position.Y += 5;
                            }
                        }
                    }
                    else
                    {
                        // Landing clears falling. The walk timer runs while moving; when it
                        // expires the enemy stops, plays downAnimation, uses the lower hitbox and
                        // deflects weapons for 3 s. Both timers are then cleared.
                        isFalling = false;
                        isWalking = true;
                        if (!isStopped)
                        {
                            timeBeforeStop += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (timeBeforeStop >= maxTimeBeforeStop)
                            {
                                timeBeforeStop = 0;
                                isStopped = true;
                            }
                        }
                        else
                        {
                            sprite.PlayAnimation(downAnimation);
                            timeLongStop += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (timeLongStop >= maxTimeLongStop)
                            {
                                timeLongStop = 0;
                                timeBeforeStop = 0;
                                isStopped = false;
                            }
                        }

                        // isBlocking and isHitting can hold the enemy in place even while not
                        // stopped; startUp clears isHitting.
                        if (!isBlocking && !isHitting && !isStopped)
                            Walk(gameTime);
                    }
                }
            }
        }
        /// <summary>
        /// Strict overlap test: rectangles that only share an edge do not collide.
        /// </summary>
        bool collide(Rectangle r1, Rectangle r2) { return (r1.X < r2.X + r2.Width) && (r2.X < r1.X + r1.Width) && (r1.Y < r2.Y + r2.Height) && (r2.Y < r1.Y + r1.Height); }
        /// <summary>
        /// True only while the sprite shows the last frame of the given animation.
        /// </summary>
        bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects tiles that overlap the feet horizontally: pointA between the feet, the tile
        /// spanning both feet, or pointB between the feet. For each, it computes the tile's Y under
        /// the left foot from its slope and accepts the tile when the left foot is within 35 px
        /// above or below that Y. The first tile that also fits horizontally wins.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            isOnGround = false;
            IEnumerable<GroundTile> groundRight = ground.Where(u => u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X ||
                                                 u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X || u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X);
            foreach (GroundTile u in groundRight)
            {
                float m = (u.pointB.Y - u.pointA.Y) / (u.pointB.X - u.pointA.X);
                if ((LeftFoot.Y >= (float)Math.Round((u.pointA.Y + m * (LeftFoot.X - u.pointA.X))) && LeftFoot.Y <= (float)Math.Round((u.pointA.Y + m * (LeftFoot.X - u.pointA.X))) + 35) ||
                    (LeftFoot.Y <= (float)Math.Round((u.pointA.Y + m * (LeftFoot.X - u.pointA.X))) && LeftFoot.Y >= (float)Math.Round((u.pointA.Y + m * (LeftFoot.X - u.pointA.X))) - 35))
                {
                    // Either the feet straddle pointA on a gentle slope (|m| ≤ 0.5), or they
                    // straddle pointB, or both feet lie inside the tile.
                    if ((LeftFoot.X < u.pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > u.pointA.X && RightFoot.X <= u.pointB.X) ||
                        (LeftFoot.X >= u.pointA.X && LeftFoot.X <= u.pointB.X && RightFoot.X >= u.pointB.X) ||
                        (LeftFoot.X >= u.pointA.X && RightFoot.X <= u.pointB.X))
                    {
                        Velocity = new Vector2(velocity.X, 0);
                        // Puts the feet on the line. For a flat tile from (0,300) to (200,300)
                        // with position (50,205), the left foot is at (70,305), within 35 px of
                        // 300, so position.Y becomes 300 - 100 = 200.
                        Position = new Vector2(Position.X, u.pointA.Y + m * (LeftFoot.X - u.pointA.X) - Height);
                        if (u.pointA.Y == u.pointB.Y)
                            position.Y = u.pointA.Y - Height;
                        isOnGround = true;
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
            
        }

        /// <summary>
        /// Facing 0 keeps the previous flip. The spawn tint is grey 147. A hit uses deathColor, and
        /// a frozen enemy is drawn cyan with its animation paused.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;

            Color c;

            if (isSpawning)
            {
                c = Color.Aqua;
                c.R = 147;
                c.B = 147;
                c.G = 147;
            }
            else
                c = Color.White;
            if (isGettinHit)
                c = deathColor;

            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, flip, Color.Cyan, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if (isBlackHoled)
                {
                    // Shrinks by 0.005 and adds 1 to rotation on each draw while being pulled into
                    // the hole.
                    if (scale > 0)
                        scale -= 0.005f;
                    rotation += 1;
                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, c, isGameAnimatingSprites);
                }
                else
                {
                    // Later checks override earlier ones: poison, then flame, then burning, so
                    // burning decides the colour when several are set.
                    if (isPoisoned)
                    {
                        deathColor = Color.DarkViolet;
                        deathColor.R = (byte)n.Next(120, 155);
                        deathColor.B = (byte)n.Next(180, 245);
                        c = deathColor;
                    }
                    if (isFlamed)
                        c = Color.Red;
                    if (isBurning)
                    {
                        // G is a byte, so repeated additions of 18 wrap around past 255.
                        burnColor.G += 18;
                        deathColor = burnColor;
                        c = deathColor;
                    }

                    if (isWinded)
                    {
                        rotation += 1;
                        sprite.Draw(gameTime, sb, position, origin, rotation, 1f, flip, c, isGameAnimatingSprites);
                    }
                    else
                        sprite.Draw(gameTime, sb, position, 0f, flip, c, isGameAnimatingSprites);
                }
            }
        }
    }
}
