/*
 * Drives one skull enemy from spawn to removal. A two-argument startUp picks a random point from a
 * table within 2400 units of the player, while the three-argument startUp uses a given point and
 * turns the skull green. Either way the skull is thrown in an arc by Spawn until HandleCollisions
 * finds ground. After that it walks, turning every 301 walks or at walls, and swings when the
 * player is close in front. Each frame Update handles black-hole pull, wind and freeze, then
 * spawning or attacking, then weapon hits and contact damage, then distance culling, ground,
 * movement and walls. LoadContent must run before startUp, Update or Draw, because they use its
 * animations and sound instances.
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
namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// An enemy with one hit point that any damaging hit kills. On death it queues deathAnimation
    /// into the Cinemation, plays its die sound and clears isActive.
    /// </summary>
    class Skull : Enemy
    {

        #region Inizializzazione Variabili

        //Sprites
        public Animation spawnAnimation;
        public Animation walkAnimation;
        public Animation fallAnimation;
        public Animation hitAnimation;
        public Animation deathAnimation;
        public AnimationPlayer sprite;
        /// <summary>
        /// Shared by every Skull instance. It chooses the spawn point and the horizontal launch
        /// speed.
        /// </summary>
        static Random n = new Random();


        //Audio
        private SoundEffect skullBornSound;
        private SoundEffect skullDieSound;
        public SoundEffectInstance skullBornSoundInstance;
        public SoundEffectInstance skullDieSoundInstance;

        //Variabili
        SpriteEffects flip;
        /// <summary>
        /// Only the three-argument startUp sets this to true. It forces the green draw tint and the
        /// green death tint.
        /// </summary>
        bool isGreen = false;
        float rotation = 0f;
        float scale = 1f;
        /// <summary>
        /// The feet sit this many pixels below position, which matches the 256 that Height returns.
        /// </summary>
        int dim = 256;
        /// <summary>
        /// Counts Walk calls. With the check before the increment, direction flips on the call that
        /// finds 301, so every 301 walks after the first. Neither startUp resets it.
        /// </summary>
        int maxMoves = 0;
        /// <summary>
        /// Holds 14 candidate points. A value listed several times is picked more often, because
        /// the pick is uniform over the filtered list.
        /// </summary>
        private Vector2[] spawnPoint;
        /// <summary>
        /// Scratch list that each two-argument startUp clears and refills with the in-range points.
        /// </summary>
        List<Vector2> chosenSpawnPoint;
        public bool hasPlayedSpawn = false;
        /// <summary>
        /// Vertical spawn speed per Spawn call. Gravity adds 0.2 to it each call.
        /// </summary>
        float vSpd;
        /// <summary>
        /// Horizontal spawn step per Spawn call, multiplied by direction.
        /// </summary>
        float hSpd;
        /// <summary>
        /// Shake step and phase used while a freeze is ending. Each startUp resets them to -4 and
        /// -1.
        /// </summary>
        float vFrz;
        float sFrz;
        /// <summary>
        /// Pivot used only by the rotated black-hole and wind draws.
        /// </summary>
        Vector2 origin = new Vector2(130, 195);
        Vector2 rightFoot;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Vector2 LeftFoot
        {
            get {
                // Example: with direction 1 at (1000,300) the foot is (1110,556); with any other
                // direction it is (1130,556). Returns a copy of the struct.
                if (direction == 1) leftFoot.X = position.X + 110;
                else leftFoot.X = position.X + 130;
                leftFoot.Y = position.Y + dim;
                return leftFoot;
           }
        }
        public Vector2 RightFoot
        {
            get
            {
                // Uses the same offsets as LeftFoot, so both properties yield the same point.
                if (direction == 1) rightFoot.X = position.X + 110;
                else rightFoot.X = position.X + 130;
                rightFoot.Y = position.Y + dim;
                return rightFoot;
            }
        }
        Vector2 leftFoot = new Vector2();
        /// <summary>
        /// Fixed at 256. HandleCollisions subtracts it from the tile height so the feet rest on the
        /// tile.
        /// </summary>
        public int Height
        {
            get {
                return 256; 
            }
        }

        Rectangle collisionBox = new Rectangle();
        List<GroundTile> grToCheck = new List<GroundTile>(10);

        /// <summary>
        /// Rebuilt into the shared rectangle on every read. Example at (1000,300): facing 1 gives X
        /// 1100, Y 420, width 70 (100 while hitting) and height 130. Facing the other way gives X
        /// 1080, or 1040 while hitting, with width 70.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get {
               if (facing == 1) collisionBox.X = (int)position.X + 100;
               else {if (isHitting) collisionBox.X = (int)position.X + 40;
               else collisionBox.X = (int)position.X + 80;}
               collisionBox.Y = (int)position.Y + 120;
               collisionBox.Width = 70;
               if (facing == 1 && isHitting) collisionBox.Width = 100;
               collisionBox.Height = 130;
               return collisionBox; }
        }
        public Vector2 LeftHead
        {
            get {return new Vector2(position.X, position.Y);}
        }
        public Vector2 RightHead
        {
            // Reads the current animation's frame width, so an animation must already have been
            // played.
            get {return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y);}
        }
        #endregion

        #region Funzioni Skull
        
        //Costruttore
        public Skull()
        {
            sprite = new AnimationPlayer();
            isInCycle = true;

            // Every index from 0 to 13 is filled below, so the query in startUp never sees a
            // default point.
            spawnPoint = new Vector2[14];

            spawnPoint[0] = new Vector2(1350, 300);
            spawnPoint[1] = new Vector2(1900, 300);
            spawnPoint[2] = new Vector2(2500, 300);
            spawnPoint[3] = new Vector2(2500, 300);
            spawnPoint[4] = new Vector2(2500, 300);
            spawnPoint[5] = new Vector2(3400, 300);
            spawnPoint[6] = new Vector2(4350, 280);
            spawnPoint[7] = new Vector2(4350, 280);
            spawnPoint[8] = new Vector2(4350, 280);
            spawnPoint[9] = new Vector2(4800, 250);
            spawnPoint[10] = new Vector2(9953, 381);
            spawnPoint[11] = new Vector2(11700, 250);
            spawnPoint[12] = new Vector2(10707, -283);
            spawnPoint[13] = new Vector2(10707, -283);

            chosenSpawnPoint = new List<Vector2>();
        }

        //Carica i contenuti 
        public void LoadContent(ContentManager cm)
        {

            // Loads the base enemy assets before this skull's own.
            LoadAnimations(cm);

            // Spawn, hit and death play once; walk and fall loop. The second argument is the time
            // per frame.
            spawnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Skull/Skull_Born"), 0.2f, false);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Skull/Skull_Run"), 0.15f, true);
            fallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Skull/Skull_Fall"), 0.2f, true);
            hitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Skull/skull_Hit"), 0.055f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Skull/Skull_Die"), 0.04f, false);

            skullBornSound = cm.Load<SoundEffect>("Sounds/Enemies/Skull/SkullBornSound");
            skullDieSound = cm.Load<SoundEffect>("Sounds/Enemies/Skull/SkullDeathSound");

            // One reusable instance per sound per skull, handed to AudioManager.PlaySound.
            skullBornSoundInstance = skullBornSound.CreateInstance();
            skullDieSoundInstance = skullDieSound.CreateInstance();
        }

        public override void Unloadcontent(Game game)
        {
          
        }

        public override void ShutSounds()
        {
        }


        //Funzione di primo settaggio variabili
        public void startUp(Vector2 spawnPos, int Direction, bool mago)
        {
            //Chiama gli startup del nemico
            StartUp();

            //Imposta la variabile
            isGreen = true;
            // Here spawning happens at the exact given point with the given direction, and no
            // table is searched.
            isGettinHit = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            rotation = 0;
            scale = 1;
            position = spawnPos;
            direction = Direction;

            // Example: starting at -4 and adding 0.2 per frame, the skull rises for 20 frames and
            // then falls. hSpd is a whole number from 1 to 3, since Next excludes its upper bound.
            vSpd = -4f;
            hSpd = n.Next(1, 4);
            vFrz = -4f;
            sFrz = -1f;
            
            facing = direction;
            hitPoints = 1f;
            isHitting = false;
            isOnGround = false;
            isSpawning = true;

            // Restarting at frame 0 keeps the skull immune to weapons for its first spawn frames.
            sprite.FrameIndex = 0;

            hasPlayedSpawn = false;
        }

        public void startUp(Vector2 playerPos, int level)
        {
            //Chiama gli startup del nemico
            StartUp();

            // Clears the boss and status flags inherited from a previous use of this instance.
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isPoisoned = false;
            isGreen = false;
            isWinded = false;
            isBlackHoled = false;
            rotation = 0;
            scale = 1;

            // Overwrites the table in place, and nothing restores the constructor values. A later
            // call for another level therefore still sees these points.
            if (level == 5)
            {
                spawnPoint[0].X = 34098;
                spawnPoint[0].Y = -1500;

                spawnPoint[1].X = 33052;
                spawnPoint[1].Y = -1255;

                spawnPoint[2].X = 30005;
                spawnPoint[2].Y = -620;

                spawnPoint[3].X = 30005;
                spawnPoint[3].Y = -620;

                spawnPoint[4].X = 31303;
                spawnPoint[4].Y = -970;

                spawnPoint[5].X = 31303;
                spawnPoint[5].Y = -970;

                spawnPoint[6].X = 33052;
                spawnPoint[6].Y = -1255;

                spawnPoint[7].X = 33052;
                spawnPoint[7].Y = -1255;

                spawnPoint[8].X = 34098;
                spawnPoint[8].Y = -1500;

                spawnPoint[9].X = 34098;
                spawnPoint[9].Y = -1500;

                spawnPoint[10].X = 34098;
                spawnPoint[10].Y = -1500;

                spawnPoint[11].X = 30005;
                spawnPoint[11].Y = -620;

                spawnPoint[12].X = 31303;
                spawnPoint[12].Y = -970;

                spawnPoint[13].X = 33052;
                spawnPoint[13].Y = -1255;
            }


            // The bounds are strict. Example: with the player at X 3000 only points with X between
            // 600 and 5400 qualify. With the default table that gives indexes 0 to 9, where 2500
            // and 4350 appear three times each.
            var result = from u in spawnPoint where u.X > playerPos.X-2400 && u.X < playerPos.X+2400  select u;

            chosenSpawnPoint.Clear();

            foreach (var item in result)
            {
                chosenSpawnPoint.Add(item);
            }

            // If no point is in range, position, speeds and direction keep their previous values.
            // facing is still copied from direction below.
            if (chosenSpawnPoint.Count != 0)
            {
                int id = n.Next(0, chosenSpawnPoint.Count);
                position = chosenSpawnPoint[id];

                vSpd = -5f;
                // The launch is faster here: hSpd ranges from 1 to 7. The skull heads toward the
                // player, with direction 1 when the point lies left of the player.
                hSpd = n.Next(1, 8);
                vFrz = -4f;
                sFrz = -1f;
                if (chosenSpawnPoint[id].X < playerPos.X) direction = 1;
                else direction = -1;
            }

            facing = direction;
            hitPoints = 1f;
            isHitting = false;
            isOnGround = false;
            isSpawning = true;

            sprite.FrameIndex = 0;

            hasPlayedSpawn = false;

        }

        //Funzione Walk
        public override void Walk(GameTime gameTime)
        {
            // The turn comes before the move, so the step taken this frame already uses the new
            // direction.
            if (maxMoves > 300)
            {
                direction *= -1;
                facing *= -1;
                maxMoves = 0;
            }
            maxMoves++;

            // Speed is in pixels per second, scaled by frame time. Example at 1/60 s: 5 pixels per
            // frame, or about 1.67 while poisoned.
            float currentSpeed = 300f;

            if (isPoisoned) currentSpeed = 100f;

            velocity.X = currentSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            position.X += velocity.X * direction;

            sprite.PlayAnimation(walkAnimation);
        }

        //Funzione Spawn
        public void Spawn()
        {
            // isOnGround comes from the last HandleCollisions. Until then the skull follows a
            // ballistic arc, one step per call.
            if (isOnGround) 
            {
                isSpawning = false;
            }
            else
            {
                position.X += hSpd * direction;
                position.Y += vSpd;
                vSpd += 0.2f;
            }
        }

        public override void Attack()
        {
            sprite.PlayAnimation(hitAnimation);
        }
        #region Collisioni

        /// <summary>
        /// Damage comes from a familiar's hit box. sHit is not rewritten here, so the text shows
        /// whatever it last held.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying) return;

            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0f);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1,true);
                audio.PlaySound(hitSoundI);

                // The isActive guard makes the death effects and sound happen once, even if later
                // hits keep lowering hitPoints.
                if (hitPoints <= 0f && isActive)
                {
                   cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1, Color.White, 0f);
                   audio.PlaySound(skullDieSoundInstance);
                   isActive = false;
                }
            }
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isSpawning)
            {
                // During the first spawn frames, 0 to 3, weapons pass through.
                if (sprite.FrameIndex <= 3) return;
            }

            foreach (Weapon w in lb)
            {
                if (w.isActiveAndReady() && w.HitBox.Intersects(CollisionBox))
                {
                    // A non-passable weapon is deactivated here, so one shot hits only one enemy.
                    if (w.isEnemyPassable == false) w.isActive = false;
                    isGettinHit = true;
                    deathColor = Color.White;
                    if (w.mustFlame) { deathColor = Color.Red; isFlamed = true; }

                    if (w.mustPoison)
                        if (!isPoisoned) isPoisoned = true;

                    // Applied after the flame check, so a green skull's death tint overrides the
                    // red.
                    if (isGreen) { 
                        deathColor.R = 2; deathColor.G = 202; deathColor.B = 28; deathColor.A = 250;
                    }
                    hitPoints -= w.damage;
                    cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing, w.scale, Color.White, 0f);

                    if (w.damage > 0)
                    {
                        sHit.Clear();
                        // The cast binds before the multiply. Example: damage 1.5 becomes 1, then
                        // 10, and shows as "-10".
                        sHit.Append("-" + (int)w.damage * 10);
                        txtToDraw.Add(sHit, 1.5f, new Vector2(w.Position.X + w.directionX * 100f, w.Position.Y - 20f), 5, Color.Red, true, w.facing, true);
                    }

                    if (w.isEnemyPassable) { if (w.hitPassableSoundInstance != null) audio.PlaySound(w.hitPassableSoundInstance); }
                    else
                        w.PlayHitSound(audio);

                    // Awards 10 points, or 20 with hasQuadrifoglio, once per kill.
                    if (hitPoints <= 0f && isActive)
                    {
                        cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1, deathColor, 0f);
                        audio.PlaySound(skullDieSoundInstance);
                        isActive = false;
                        kandar.scorePoints += 10 * ((kandar.hasQuadrifoglio) ? 2 : 1);
                    }

                    // Runs even when this hit has just killed the skull. It never restarts a
                    // freeze that is already running.
                    if (w.mustFreeze && !isFreezed)
                    {
                        sHit.Clear();
                        sHit.Append("FROZEN!");
                        txtToDraw.Add(sHit, 1f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), w.Position.Y - 40f), 20, Color.Blue, true, w.facing, true);
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                    }

                }
            }

            
        }

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar,  Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isBlackHoled)
            {
                // Slides along the line through the skull and the hole. Example: skull (0,0), hole
                // (100,50) gives m 0.5 and b 0, so the next step is (10,5). The skull snaps to the
                // hole once X passes it.
                float m = (kandar.blackHolePos.Y - Position.Y) / (kandar.blackHolePos.X - Position.X);
                float b = -(Position.X) * m + Position.Y;
                int dir = -1;
                if (kandar.blackHolePos.X > Position.X) dir = 1;

                position.X += 10 * dir;
                position.Y = m * Position.X + b;
                if ((kandar.blackHolePos.X - position.X) * dir <= 0) position = kandar.blackHolePos;

                // The skull is removed within 80 pixels vertically and 50 horizontally. The return
                // skips every other update while pulled.
                if (Math.Abs(kandar.blackHolePos.Y - Position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - Position.X) < 50)
                    isActive = false;
                
                return;
            }

            if (isWinded)
            {
                // Drifts 10 pixels along facing and 5 up each frame until 1500 across or 800
                // vertically from the player.
                position.X += 10 * facing;
                position.Y -= 5;
                if (Math.Abs(kandar.Position.X - position.X) > 1500 || Math.Abs(kandar.Position.Y-position.Y) > 800) isActive = false;
                return;
            }

            if (isFreezed)
            {
                // In the last third of the freeze, sFrz flips every frame and the skull moves only
                // on alternate frames. Trace: +4, none, -4, none, so it jitters around its spot.
                if (freezeTime < MaxFreezeTime / 3.0f)
                {
                    if (sFrz <= 0)
                    {
                        vFrz *= -1f;
                        position.X += vFrz;
                    }
                    sFrz *= -1;
                }
                // freezeTime is clamped at 0, and the freeze ends on the same frame it reaches 0.
                if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)(gameTime.ElapsedGameTime.TotalSeconds));

                blinkFreezeTimer = Math.Max(0f, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                if(freezeTime <= 0) isFreezed = false;
            }



            if (!isFreezed)
            {
                //Se è in fase di spawn
                if (isSpawning)
                {
                    // The born sound plays once, only if frame 1 of the spawn animation is shown
                    // while the player is within 1000 across and 500 vertically.
                    if (Math.Abs(kandar.Position.X - position.X) < 1000 && Math.Abs(kandar.Position.Y - position.Y) < 500 && sprite.FrameIndex == 1)
                    {
                        //Se è in vista del player
                        if (!hasPlayedSpawn)
                        {
                            hasPlayedSpawn = true;
                            audio.PlaySound(skullBornSoundInstance);
                        }
                    }

                    // Spawn clears isSpawning when the skull is already grounded.
                    Spawn();
                }
                //Se non è in spawn
                else
                {
                    //Attacco se è di fronte
                    if (
                         (direction == -1 && position.X - kandar.Position.X <= 20 && position.X > kandar.Position.X && Math.Abs(position.Y - kandar.Position.Y) <= 150f) ||
                         (direction == +1 && position.X - kandar.Position.X >= -150 && position.X < kandar.Position.X && Math.Abs(position.Y - kandar.Position.Y) <= 150f)
                        )
                    {
                        // This is reached when the player is at most 20 pixels to the left of a
                        // left-facing skull, or at most 150 to the right of a right-facing one,
                        // within 150 vertically.
                        isHitting = true;
                        Attack();
                    }

                    // isHitting stays set until the last hit frame finishes. Walk is skipped
                    // meanwhile.
                    if (isHitting) isHitting = !checkForStopAnimation(hitAnimation);
                }
            }

            // Weapons can hit after spawn frame 3. Touching the player hurts only after frame 4 or
            // once spawning is over.
            if (!isSpawning || sprite.FrameIndex > 3)
            {
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                if (collide(CollisionBox, kandar.HitBox) && (!isSpawning || sprite.FrameIndex > 4))
                {
                    // A frozen skull touches harmlessly. This only sets the player's flag, and the
                    // player applies the damage.
                    if (!isFreezed && !kandar.isInvincible) kandar.isGettingHit = true;
                }
            }

            // Removes the skull when it falls below Y 1000, moves 1800 across from the player, or
            // drops 700 below.
            if (position.Y > 1000f)
                isActive = false;
            if (Math.Abs(position.X - kandar.Position.X) > 1800f || position.Y-kandar.Position.Y > 700f)
                isActive = false;

            // May set isOnGround and clear isSpawning before movement runs below.
            HandleCollisions(grounds);

            if (!isFreezed)
            {
                if (!isOnGround)
                {
                    if (isSpawning) sprite.PlayAnimation(spawnAnimation); 
                    else
                    {
                        sprite.PlayAnimation(fallAnimation);
                        isHitting = false;
                        // Falling after spawn is a constant 5 pixels per frame, with no
                        // acceleration.
                        position.Y += 5f;
                    }
                }
                else
                {
                    if (!isHitting) Walk(gameTime);
                }
            }

            // On the first wall hit the skull reverses, steps back by speed and returns. Other
            // walls are not checked that frame.
            foreach (GroundTile g in groundsWalls)

            {
                if (g.hitWallBox.Intersects(CollisionBox))
                {
                    direction *= -1;
                    facing = direction;

                    position.X +=speed*direction;
                    return;

                }
            }
        }


        private bool collide(Rectangle r1, Rectangle r2)
        {
            // The comparisons are strict, so rectangles that only share an edge do not collide.
            return r1.X < r2.X + r2.Width && r2.X < r1.X + r1.Width && r1.Y < r2.Y + r2.Height && r2.Y < r1.Y + r1.Height;
            
        }

        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            // True only when the last frame is showing and the player reports the animation done.
            if (sprite.FrameIndex >= chosenAnimation.FrameCount - 1)
                if (sprite.bAnimationDone)
                {
                    return true;
                }
            return false;
        }

        public void HandleCollisions(GroundTile[] ground)
        {
            // Each call starts ungrounded. Without a matching tile the skull falls or keeps
            // spawning.
            isOnGround = false;

            for (int i = 0; i < grToCheck.Count; i++)
            {
                grToCheck[i] = null;
            }
            grToCheck.Clear();
            for (int j = 0; j < ground.Length; j++)
            {
                GroundTile g = ground[j];
                // Keeps tiles whose horizontal span overlaps the foot span.
                if ((g.pointA.X >= LeftFoot.X && g.pointA.X <= RightFoot.X) || (g.pointA.X <= LeftFoot.X && g.pointB.X >= RightFoot.X) || (g.pointB.X <= RightFoot.X && g.pointB.X >= LeftFoot.X))
                    grToCheck.Add(g);
                g = null;
            }

            foreach (GroundTile g in grToCheck)
            {

                // Slope of the tile, used to find the ground height under the foot.
                float m = (g.pointB.Y - g.pointA.Y) / (g.pointB.X - g.pointA.X);

                // Accepts a foot within 15 pixels above or below the rounded line height. Example:
                // a tile from (0,500) to (200,600) has m 0.5; at foot X 100 the line is at 550, so
                // foot Y from 535 to 565 matches.
                if ((LeftFoot.Y >= (float)Math.Round(g.pointA.Y + m * (LeftFoot.X - g.pointA.X)) && LeftFoot.Y <= (float)Math.Round(g.pointA.Y + m * (LeftFoot.X - g.pointA.X)) + 15) ||
                    (LeftFoot.Y <= (float)Math.Round(g.pointA.Y + m * (LeftFoot.X - g.pointA.X)) && LeftFoot.Y >= (float)Math.Round(g.pointA.Y + m * (LeftFoot.X - g.pointA.X)) - 15))
                {
                    // The first case, a foot overhanging the tile's left end, applies only to
                    // slopes no steeper than 0.5.
                    if ((LeftFoot.X < g.pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > g.pointA.X && RightFoot.X <= g.pointB.X) ||
                        (LeftFoot.X >= g.pointA.X && LeftFoot.X <= g.pointB.X && RightFoot.X >= g.pointB.X) ||
                        (LeftFoot.X >= g.pointA.X && RightFoot.X <= g.pointB.X)
                        )
                    {
                        Velocity = new Vector2(velocity.X, 0);
                        // Example: line height 550 puts position.Y at 294. Flat tiles use pointA.Y
                        // directly. The first matching tile wins.
                        Position = new Vector2(Position.X, g.pointA.Y + m * (LeftFoot.X - g.pointA.X) - Height);
                        if (g.pointA.Y == g.pointB.Y) position.Y = g.pointA.Y - Height;
                        isOnGround = true;
                        isSpawning = false;
                        break;
                    }
                }
            }
        }


        #endregion

        #region Draw

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null) return;

            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            Color c;
            // Spawning skulls are drawn in a grey of 147 on every channel. Status effects and
            // green then override it.
            if (isSpawning) { c = Color.Aqua; c.R = 147; c.B = 147; c.G = 147; }
            else c = Color.White;
            // Reuses the tint left by the last weapon hit, such as red for flame.
            if (isGettinHit || isFreezed || isFlamed || isPoisoned) c = deathColor;

            // Also rewrites deathColor, so later status tints and the death animation stay green,
            // with alpha 100.
            if (isGreen) { c = new Color(2, 202, 28, 100); deathColor = c; }

            if (isFreezed)
            {
                // A frozen skull keeps its current frame.
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, flip, c, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if (isBlackHoled)
                {
                    // Shrinks by 0.005 per frame, so from 1 it reaches 0 after 200 frames.
                    // Rotation grows by 1 each frame.
                    if (scale > 0) scale -= 0.005f;
                    rotation+=1;
                    sprite.Draw(gameTime, sb, position,origin, rotation, scale, flip, c, isGameAnimatingSprites);
                }
                else if (isWinded)
                {
                    rotation += 1;
                    sprite.Draw(gameTime, sb, position, origin, rotation, 1, flip, c, isGameAnimatingSprites);
                }
                else
                    sprite.Draw(gameTime, sb, position, rotation, flip, c, isGameAnimatingSprites);
            }
        }

        /// <summary>
        /// Skulls have no additive-blended weapons, so DrawAdditiveWeapon draws nothing.
        /// </summary>
        public override bool hasAdditiveWeapons() { return false; }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }

        #endregion

        #endregion

    }
}
