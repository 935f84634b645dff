/*
 * Drives a bouncing enemy with two forms: a big one with 30 hit points and a small one with 1 hit
 * point, each with its own scale, collision box and foot height. LoadContent must run first: it
 * builds the animations and the pop sound, registers five particle systems with the game's
 * components, and keeps only the ground tiles that end left of x 4300. Each frame, Update handles
 * black-hole pull, wind and freezing, emits ground particles, and applies weapon hits through
 * UpdateBulletCollision. It then moves the blob with Walk and Bounce and, while the blob is
 * airborne, snaps it onto ground with HandleCollisions. Draw reads the same status flags to choose
 * tint, rotation and whether the animation advances, and Unloadcontent removes and disposes the
 * particle systems.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.Linq;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Status flags such as isFreezed, isWinded and hitPoints are inherited; which StartUp overload
    /// runs decides the blob's form.
    /// </summary>
    class Blob : Enemy
    {
        #region Properties

        /// <summary>
        /// Selects the form: scale, CollisionBox, Height and several movement and despawn branches
        /// all read it.
        /// </summary>
        public bool                 isBig = true;
        /// <summary>
        /// Set only when a weapon handled in UpdateBulletCollision kills the blob, not on companion
        /// kills.
        /// </summary>
        public bool                 wasShot = false;
        /// <summary>
        /// All five systems are fed together while grounded, so each grounded frame adds fifteen
        /// particles.
        /// </summary>
        private MelmaArmourParticleSystem[]
                                    blobParticles = new MelmaArmourParticleSystem[5];
        /// <summary>
        /// Scratch position reused for every particle emitted in Update.
        /// </summary>
        private Vector3             posParticle = new Vector3();

        private AnimationPlayer     sprite = new AnimationPlayer();
        public Animation            idleAnimation,
                                    bounceAnimation,
                                    deathAnimation;

        /// <summary>
        /// Big blobs draw at 2 and small at 0.8; CollisionBox and Height compare against 2 to pick
        /// the big geometry.
        /// </summary>
        public float scale
        {
            get
            {
                if (isBig) return 2f;
                else return 0.8f;
            }
        }

        public bool isBouncing;
        /// <summary>
        /// 1 means falling under the gravity step in Walk, -1 means rising; the sign multiplies
        /// velocity.Y when position moves.
        /// </summary>
        int                         directionY = 1;
        float                       accelerY = 0.0f;
        float                       rotation = 0;

        /// <summary>
        /// Freeze-shake state: vFrz is the pixel jolt whose sign flips, and sFrz alternates sign
        /// every frame so the jolt lands on every other frame.
        /// </summary>
        private float               vFrz, sFrz;

        Rectangle collisionBox = new Rectangle();

        /// <summary>
        /// Threshold in the rising phase of Walk; once velocity.Y drops below it the blob switches
        /// to falling.
        /// </summary>
        private float               limitMaxV;
        private float               limitAccel;
        private float               accelValue;

        /// <summary>
        /// Ground tiles kept at load time and the only terrain HandleCollisions tests.
        /// </summary>
        private GroundTile[]        groundLocal;

        SoundEffect                 popSound;
        SoundEffectInstance         popSoundInstance;

        /// <summary>
        /// Shared by every blob for spawn positions, speeds and jump heights.
        /// </summary>
        static Random n = new Random();

        private Vector2             leftFoot,
                                    rightFoot;
        /// <summary>
        /// Both feet compute the same point, 84 px right of and below the collision box corner; for
        /// a big blob at (100, 200) that is (144, 324), exactly position.Y plus Height, so snapping
        /// lands it on the line.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                leftFoot.X = CollisionBox.X + 84;
                leftFoot.Y = CollisionBox.Y + 84;
                if (scale == 0.5f) leftFoot.Y = CollisionBox.Y + 44;
                return leftFoot;
            }
        }
        public Vector2 RightFoot
        {
            get
            {
                rightFoot.X = CollisionBox.X + 84;
                rightFoot.Y = CollisionBox.Y + 84;
                if (scale == 0.5f) rightFoot.Y = CollisionBox.Y + 44;
                return rightFoot;
            }
        }

        /// <summary>
        /// Offset subtracted from the ground height when snapping; a small blob's foot is
        /// position.Y + 94, so snapping leaves it 10 px below the line, inside the 25 px landing
        /// band.
        /// </summary>
        public int Height
        {
            get 
            {
                if (scale == 2)
                    return 124;
                
                return 84;
            }
        }

        /// <summary>
        /// Rebuilt from position into one shared Rectangle on every read: big blobs get 84x74
        /// starting 40 px left of and 40 px below position, small ones 30x34 offset by 10 px.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                if (scale == 2f)
                {
                    collisionBox.X = (int)position.X - 40;
                    collisionBox.Y = (int)position.Y + 40;
                    collisionBox.Width = 84;
                    collisionBox.Height = 74;
                }
                else
                {
                    collisionBox.X = (int)position.X - 10;
                    collisionBox.Y = (int)position.Y + 10;
                    collisionBox.Width = 30;
                    collisionBox.Height = 34;
                }
                return collisionBox;
            }
        }

        #endregion

        #region Load and Initialize
        /// <summary>
        /// Load the blob.
        /// </summary>
        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game)
        {
            LoadAnimations(cm);
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Blob/Blob"), 0.08f,true);
            // Bounce watches this animation's frame index to end the ground squash, so its frame
            // timing sets how long a blob rests after landing.
            bounceAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Blob/Blob_Bounce"), 0.08f,false);

            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Blob/Blob_Die"), 0.05f, false);
            sprite.PlayAnimation(idleAnimation);

            isInCycle = true;
            
            // Purple tones with low alpha, used as each particle system's color range.
            Color   color1 = new Color(158, 109, 156, 70);
            Color   color2 = new Color(174, 103, 203,30);
            popSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/BlobPop");
            popSoundInstance = popSound.CreateInstance();

            for (int i = 0; i < blobParticles.Length; i++)
            {
                blobParticles[i] = new MelmaArmourParticleSystem(game, cm);
                blobParticles[i].Initialize();
                blobParticles[i].parameters["MinColor"].SetValue(color1.ToVector4());
                blobParticles[i].parameters["MaxColor"].SetValue(color2.ToVector4());

                // As registered game components the systems are driven by the game itself;
                // Unloadcontent removes them again.
                game.Components.Add(blobParticles[i]);
            }


            // ToArray copies the matching tiles, so later changes to the caller's array are not
            // seen; only tiles whose end point lies left of x 4300 count for landing.
            groundLocal = ground.Where(i => i.pointB.X < 4300).ToArray();
        }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }
        
        /// <summary>
        /// Each system leaves the component list before its effect is unloaded and disposed, so the
        /// game stops driving it first.
        /// </summary>
        public override void Unloadcontent(Game game)
        {
            for (int i = 0; i < blobParticles.Length; i++)
            {
                game.Components.Remove(blobParticles[i]);
                blobParticles[i].unLoadParticleEffect();
                blobParticles[i].Dispose();
            }
        }

        /// <summary>
        /// Resets the blob to life.
        /// </summary>
        public void StartUp(GameTime gt, float posX)
        {
            // The base reset runs first; the flags below then clear every status effect, including
            // bleeding and the boss states.
            StartUp();
 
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

            velocity.Y = 0;
            rotation = 0;

            // Spawns up to 1399 px right of posX at a height of 500 to 599; for example, posX 2000
            // gives x from 2000 to 3399.
            position.X = posX + n.Next(1400);
            position.Y = n.Next(500, 600);

            hitPoints = 30;
            facing = -1;
            direction = -1;
            // Per-blob randomness: speed 80 to 299 px per second, rising threshold 0 to 4, and
            // accelValue 0.001 to 0.004.
            speed = n.Next(80, 300);
            limitMaxV = n.Next(0, 5);
            limitAccel = n.Next(2, 5);
            accelValue = n.Next(1, 5) / 1000f;

            wasShot = false;
            isBig = true;
            isBouncing = false;
            isInCycle = true;
            // Resets the freeze shake so its first jolt is +4 px.
            vFrz = -4f;
            sFrz = -1;
        }

        /// <summary>
        /// Spawns a small one-hit blob at an exact point with speed 150 and threshold 5; unlike the
        /// other overload it leaves isGettinHit, bleeding, burning and the boss flags as they were.
        /// </summary>
        public void StartUp(Vector2 pos)
        {
            isFreezed = false;
            isFlamed = false;

            isWinded = false;

            isPoisoned = false;
            
            isBlackHoled = false;

            rotation = 0;

            position = pos;

            hitPoints = 1;
            facing = -1;
            direction = -1;

            wasShot = false;
            isBig = false;

            isBouncing = false;

            accelValue = 0.001f;
            limitMaxV = 5;
            speed = 150;
            isInCycle = true;

            velocity.Y = 0;
            vFrz = -4f;
            sFrz = -1;
        }

        #endregion

        #region Collisions

        /// <summary>
        /// A kill here plays the death animation, but it adds no score, plays no pop sound and
        /// leaves wasShot false.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, 
            int damage, 
            Animation hitAnimation, 
            AnimationPlayer fsprite, 
            Cinemation cine,
            TextPointDraw txtToDraw, 
            SoundEffectInstance hitSoundI, 
            AudioManager audio)
        {
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;                
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing);

                sHit.Clear();
                sHit.Append("-" + (damage * 10));

                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1);

                audio.PlaySound(hitSoundI);

                // The isActive check makes the kill branch run once, even when later hits push hit
                // points further below zero.
                if ((hitPoints <= 0) && isActive)
                {
                    isActive = false;
                    cine.Add(deathAnimation, position, sprite, facing, 1f, deathColor, 0f);
                }
            }
        }
        public override void UpdateBulletCollision(List<Weapon> lb, 
            ref GroundTile[] grounds, 
            Player kandar,
            Cinemation cine,
            TextPointDraw txtToDraw, 
            AudioManager audio)
        {
            // Cleared on each call, so the flame tint lasts only while a flaming weapon keeps
            // overlapping.
            isFlamed = false;

            foreach (Weapon w in lb)
            {
                if (w.isActiveAndReady() && w.HitBox.Intersects(CollisionBox))
                {
                    // Damage applies whatever its sign; only positive damage shows its red number,
                    // which is damage times 10.
                    hitPoints -= w.damage;
                    isGettinHit = true;

                    if (w.damage > 0)
                    {
                        sHit.Clear();
                        sHit.Append("-" + ((int)w.damage * 10));

                        txtToDraw.Add(sHit, 1.5f, new Vector2(w.Position.X + w.directionX * 100, w.Position.Y - 20), 5f, Color.Red, true, w.facing);
                    }

                    // Non-passable weapons are spent on the first blob they touch; passable ones
                    // stay active for further enemies and play their passable sound only if one is
                    // set.
                    if (!w.isEnemyPassable)
                        w.isActive = false;

                    cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing);
                    
                    if (w.isEnemyPassable)
                    {
                        if (w.hitPassableSoundInstance != null)
                            audio.PlaySound(w.hitPassableSoundInstance);
                    }
                    else
                        w.PlayHitSound(audio);

                    // Armour wear 3 tints the death animation cyan instead of white.
                    deathColor = Color.White;
                    if (kandar.armourWear == 3) deathColor = Color.Cyan;

                    // The death animation takes the color chosen so far, before the flame and burn
                    // checks below, so a killing flaming shot still dies white or cyan.
                    if ((hitPoints <= 0) && isActive)
                    {
                        audio.PlaySound(popSoundInstance);

                        // Adds 30 points, doubled to 60 when the player has hasQuadrifoglio.
                        kandar.scorePoints += 30 * (kandar.hasQuadrifoglio ? 2 : 1);

                        wasShot = true;
                        isActive = false;
                        cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, scale, deathColor);
                    }

                    if (w.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    if(w.mustBurn)
                    {
                        // The BURNING! text appears only on the first burning hit; isBurning stays
                        // set until the spawn reset.
                        if (!isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");

                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40), 20f, Color.Red, true, w.facing);
                        }

                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    if (w.mustFreeze)
                    {
                        // A hit while already frozen does not restart freezeTime, so repeated
                        // freeze shots never extend the freeze.
                        if (!isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;

                            strEffect.Clear();
                            strEffect.Append("FROZEN!");

                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40), 20f, Color.Blue, true, w.facing);                        
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the blob.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, 
            ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, 
            TextPointDraw txtToDraw, AudioManager audio)
        {
            // Moves along the straight line through the blob and the hole: m is its slope and c
            // its intercept, x steps 10 px toward the hole and y is read off the line.
            if (isBlackHoled)
            {
                // calculate trajectory

                float m = (kandar.blackHolePos.Y - position.Y) /
                          (kandar.blackHolePos.X - position.X);
                float c = (-position.X * m) + position.Y;

                int direz = -1;
                if (kandar.blackHolePos.X > position.X)
                    direz = 1;

                position.X += 10 * direz;
                position.Y = (m * position.X) + c;
                // Snaps onto the hole once a step passes it, so the blob cannot overshoot; it is
                // removed once within 50 px horizontally and 80 px vertically.
                if ((kandar.blackHolePos.X - position.X) * direz <= 0) position = kandar.blackHolePos;

                if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && 
                    Math.Abs(kandar.blackHolePos.X - position.X) < 50)
                    isActive = false;
            }
            else
            {
                // Small blobs are blown 10 px per frame along facing and 5 px up, dropped once
                // 1500 px from the player, and skip the rest of the update. Big blobs only turn
                // left and wait out maxTimeToBeWinded, while Walk zeroes their horizontal step.
                if (isWinded)
                {
                    if (!isBig)
                    {
                        position.X += 10 * facing;
                        position.Y -= 5;

                        if (Math.Abs(kandar.Position.X - position.X) > 1500 || Math.Abs(kandar.Position.Y - position.Y) > 1500)
                            isActive = false;
                        return;
                    }
                    else
                        facing = -1;

                    timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (timeToBeWinded > maxTimeToBeWinded)
                    {
                        timeToBeWinded = 0;
                        isWinded = false;
                    }
                }
                
                // In the last third of the freeze the blob jitters: with sFrz starting at -1,
                // frame 1 moves +4, frame 2 stays, frame 3 moves -4 and frame 4 stays, so drift
                // nets to zero.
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

                    if (freezeTime > 0)
                        freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);

                    // Both timers count down by elapsed seconds and are clamped at zero; the
                    // freeze ends on the frame freezeTime reaches zero.
                    blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    
                    if (freezeTime <= 0)                    
                        isFreezed = false;                    
                }
                else
                    for (int i = 0; i < blobParticles.Length; i++)

                        if (isOnGround)
                        {
                            posParticle.X = position.X + 25;
                            if (facing == 1) posParticle.X = position.X - 10;
                            posParticle.Y = position.Y + 45;

                            // Big blobs anchor the puffs lower and further right, at position plus
                            // (45, 110).
                            if (isBig)
                            {
                                posParticle.X = position.X + 45;
                                posParticle.Y = position.Y + 110;
                            }

                            blobParticles[i].AddParticle(posParticle, Vector3.Zero);
                            posParticle.X += n.Next(20, 20) * facing;
                            posParticle.Y += n.Next(-10, 10) * facing;
                            blobParticles[i].AddParticle(posParticle, Vector3.Zero);
                            posParticle.X += n.Next(20, 20) * facing;
                            posParticle.Y += n.Next(-10, 10) * facing;
                            blobParticles[i].AddParticle(posParticle, Vector3.Zero);
                        }

                // The hit tint and hit flag are cleared before the collision checks, so both
                // reflect only hits found this frame.
                deathColor = Color.White;
                isGettinHit = false;

                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);               

                // Frozen blobs neither move nor bounce.
                if (!isFreezed)
                    Walk(gameTime);

                // Ground snapping runs only while airborne; after landing, the branch below starts
                // a bounce, and Bounce later clears isOnGround so testing resumes.
                if (isActive)
                    if (!isOnGround)
                        HandleCollisions();

                if (isOnGround && !isFreezed)
                {
                    isBouncing = true;
                    directionY = -1;
                }

                // Contact hurts the player unless the blob is frozen; only the player's flag is
                // raised here.
                if (CollisionBox.Intersects(kandar.HitBox))
                    if (!isFreezed)
                        kandar.isGettingHit = true;

                // Despawns when more than 800 px behind the player, when below y 800, or, for
                // small blobs only, when more than 1200 px ahead; isBig is set back to true.
                if (kandar.Position.X - position.X > 800 || position.Y > 800 ||
                    (!isBig && position.X > kandar.Position.X + 1200))
                {
                    isActive = false;
                    isBig = true;
                }
            }
        }

        /// <summary>
        /// The horizontal step is speed times elapsed seconds, times direction, and zero while
        /// winded. Rising, velocity.Y loses 0.2 per frame and the blob moves up by it; falling,
        /// velocity.Y gains 80 (big) or 40 (small) per second of frame time and the blob moves
        /// down.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (isBouncing)
            {
                Bounce();
                return;
            }

            sprite.PlayAnimation(idleAnimation);

            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (directionY == 1)
            {
                accelerY += accelValue;
                if (accelerY > limitAccel)
                    accelerY = 0;

                if (isBig)
                    velocity.Y += 80 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                else
                    velocity.Y += 40 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                accelerY -= accelValue * 2;
                if (accelerY < -limitAccel)
                    accelerY = 0;

                // Example: after Bounce sets velocity.Y to 7 with limitMaxV -5, about 60
                // decrements pass before it drops below -5; once velocity turns negative,
                // directionY -1 already moves the blob down.
                velocity.Y -= 0.2f;

                if (velocity.Y < limitMaxV) 
                {
                    // Switches to falling from rest, so the gravity step builds speed again from
                    // zero.
                    directionY *= -1;

                    accelerY = 0;
                    velocity.Y = 0;
                }
            }

            position.X += velocity.X * (isWinded ? 0 : 1) * direction;
            position.Y += velocity.Y * directionY;
        }

        /// <summary>
        /// Called by Walk each frame while isBouncing: rerolls the next threshold to -12 to -1 and
        /// sets accelValue to 0.001, since Next(1, 2) can only return 1, then holds the bounce
        /// animation until frame 2.
        /// </summary>
        public void Bounce()
        {
            limitMaxV = n.Next(-12, 0);
            accelValue = n.Next(1, 2) / 1000f;
            accelerY = 5;

            sprite.PlayAnimation(bounceAnimation);

            // Launches the jump: the 40 px lift puts the foot outside the 25 px landing band so it
            // is not snapped straight back, rising starts, and upward speed is 5 to 9.
            if (sprite.FrameIndex >= 2)
            {
                isBouncing = false;
                position.Y -= 40;
                directionY = -1;
                isOnGround = false;
                velocity.Y = n.Next(5, 10);
            }
        }

        /// <summary>
        /// Tests each local tile whose x span touches the foot and lands the blob if the foot lies
        /// 0 to 25 px below the tile's rounded height at that x. The first tile that passes zeroes
        /// vertical speed, places the foot on the line and ends the search; otherwise isOnGround
        /// stays false.
        /// </summary>
        public void HandleCollisions()
        {
            isOnGround = false;

            for (int i = 0; i < groundLocal.Length; i++)
            {
                if(groundLocal[i].pointA.X >= LeftFoot.X && groundLocal[i].pointA.X <= RightFoot.X ||
                   groundLocal[i].pointA.X <= LeftFoot.X && groundLocal[i].pointB.X >= RightFoot.X ||
                   groundLocal[i].pointB.X <= RightFoot.X && groundLocal[i].pointB.X >= LeftFoot.X)
                {

                    // Example: for a tile from (0, 500) to (200, 600), m is 0.5, so at foot x 100
                    // the line is at 550, and a foot at 560 lands and is moved up to 550.
                    float m = (groundLocal[i].pointB.Y - groundLocal[i].pointA.Y) /
                              (groundLocal[i].pointB.X - groundLocal[i].pointA.X);
                    
                    if ((LeftFoot.Y >= (float)Math.Round(groundLocal[i].pointA.Y + m * (LeftFoot.X - groundLocal[i].pointA.X))) &&
                        (LeftFoot.Y <= (float)Math.Round(groundLocal[i].pointA.Y + m * (LeftFoot.X - groundLocal[i].pointA.X)) + 25)
                        ||
                        (LeftFoot.Y <= (float)Math.Round(groundLocal[i].pointA.Y + m * (LeftFoot.X - groundLocal[i].pointA.X))) &&
                        (LeftFoot.Y >= (float)Math.Round(groundLocal[i].pointA.Y + m * (LeftFoot.X - groundLocal[i].pointA.X))))
                    {                        
                        // Also requires the foot within the tile's x range; the clause for a foot
                        // left of pointA accepts only slopes of at most 0.5.
                        if ((LeftFoot.X < groundLocal[i].pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > groundLocal[i].pointA.X && RightFoot.X <= groundLocal[i].pointB.X) ||
                            (LeftFoot.X >= groundLocal[i].pointA.X && LeftFoot.X <= groundLocal[i].pointB.X && RightFoot.X >= groundLocal[i].pointB.X) ||
                            (LeftFoot.X >= groundLocal[i].pointA.X && RightFoot.X <= groundLocal[i].pointB.X))
                        {
                            Velocity = new Vector2(velocity.X, 0);
                            position = new Vector2(position.X, groundLocal[i].pointA.Y + m * (LeftFoot.X - groundLocal[i].pointA.X) - Height);
                            // Flat tiles use pointA.Y directly, skipping the slope arithmetic.
                            if(groundLocal[i].pointA.Y == groundLocal[i].pointB.Y)
                                position.Y = groundLocal[i].pointA.Y - Height;
                            
                            isOnGround = true;
                            break;
                        }
                    }
                }
            }
        }

        public override void Attack()
        { }

         
        #endregion
        
        #region Draw

        public override void ShutSounds()
        {
            
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        { }

        /// <summary>
        /// Draws the blob.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Nothing is drawn until an animation has been played, which LoadContent does.
            if (sprite.Animation == null) return;

            SpriteEffects se = SpriteEffects.None;
            if (facing < 0) se = SpriteEffects.FlipHorizontally;             
            else if (facing > 0) se = SpriteEffects.None;
         
            // The base tint is dark violet; a hit this frame swaps in deathColor, which is white,
            // cyan or red from UpdateBulletCollision.
            Color c = Color.DarkViolet;
            if(isGettinHit) c = deathColor;

            if (isFreezed)
            {
                // Freezing stops the animation and tints it blue; the particle camera is not
                // updated in this branch.
                sprite.Animation.mustAnimate = false;
                c = Color.Blue;
                sprite.Draw(gameTime, sb, position, 0, scale, se, c, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if (isFlamed) c = Color.Red;
                if (isBlackHoled)
                {
                    // Black-holed blobs spin one radian per drawn frame.
                    rotation += 1f;
                    sprite.Draw(gameTime, sb, position, rotation, scale, se, c, isGameAnimatingSprites);
                }
                else
                {
                    if (isBurning)
                    {
                        // Burning cycles the green channel through 0, 8, up to 96, then 104 resets
                        // to 0, and it also overwrites deathColor.
                        burnColor.G += 8;
                        if (burnColor.G > 100)
                            burnColor.G = 0;

                        deathColor = burnColor;
                        c = deathColor;
                    }
                    if (isWinded)
                    {
                        // Only small winded blobs tumble; big ones stay upright.
                        if (!isBig)
                            rotation += 0.75f;
                    }
                    sprite.Draw(gameTime, sb, position, rotation, scale, se, c, isGameAnimatingSprites);

                    GraphicsDevice gd = sb.GraphicsDevice;
                    // The view shifts by the camera, and the off-center orthographic projection
                    // puts y = 0 at the top, so particles added in world pixels line up with the
                    // sprite.
                    Matrix view = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0);
                    Matrix projection = Matrix.CreateOrthographicOffCenter(0, gd.Viewport.Width, gd.Viewport.Height, 0, 0, 1000);

                    for (int i = 0; i < blobParticles.Length; i++)
                        blobParticles[i].SetCamera(view, projection);
                }
            }
        }

        #endregion
    }
}
