/*
 * Implements a fire boar enemy that appears at one of seven fixed map points, plays a short spawn
 * animation, then runs sideways along ground tiles, hurting the player on contact and dying from
 * bullet or familiar hits. startUp must run before each use to reset status flags, pick speed and
 * spawn point, and possibly cancel the spawn when the player is too close; LoadContent must run
 * before Update or Draw so the animations and grunt sound exist. Each frame Update picks one mode
 * (pulled by a black hole, blown by wind, or normal movement), and in normal mode handles
 * freezing, spawning, bullet damage, scoring and ground snapping through HandleCollisions. Draw
 * reads the same flags and the shared deathColor to choose tint, rotation and scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    class CinghialeFuoco : Enemy
    {
        private int maxMoves;
        private static Random n = new Random();
        /// <summary>
        /// Sprite height in pixels used to place the feet; it matches the 160 returned by Height,
        /// so feet and ground snapping agree.
        /// </summary>
        private int dim = 160;
        /// <summary>
        /// Rotation and scale are changed by Draw during black hole and wind effects, which is why
        /// startUp resets them to 0 and 1.
        /// </summary>
        private float rotation = 0;
        private float scale = 1f;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 leftFoot = new Vector2();

        public Vector2 LeftFoot
        {
            get{
                // Writes into the public leftFoot field and returns a copy, so the field only
                // holds the current value after this getter runs.
                leftFoot.X = position.X + 70;
                leftFoot.Y = position.Y + dim;
                return leftFoot;
            }
        }

        public Vector2 rightFoot;

        public Vector2 RightFoot
        {
            get
            {
                // The right foot sits 56 pixels right of the left one, so ground checks test a
                // 56-pixel-wide footprint starting 70 pixels into the sprite.
                rightFoot.X = position.X + 70 + 56;
                rightFoot.Y = position.Y + dim;
                return rightFoot;
            }
        }

        public int Height
        {
            get { return 160; }
        }

        public Rectangle collisionBox = new Rectangle();

        public override Rectangle CollisionBox
        {
            get
            {
                
                // Both this property and LowCollisionBox write the same collisionBox field; each
                // returns a fresh copy, but the field itself keeps whichever box was read last.
                collisionBox.X = (int)position.X + 20;
                collisionBox.Y = (int)position.Y + 50;
                collisionBox.Width = 160;
                collisionBox.Height = 100;
                return collisionBox;
            }
        }

        public Rectangle LowCollisionBox
        {
            get
            {

                // A smaller box than CollisionBox, used only for contact damage to the player, so
                // touching the edges of the sprite does not hurt.
                collisionBox.X = (int)position.X + 20;
                collisionBox.Y = (int)position.Y + 60;
                collisionBox.Width = 120;
                collisionBox.Height = 80;
                return collisionBox;
            }
        }

        public Vector2 LeftHead
        {
            get
            {
                return new Vector2(position.X, position.Y);
            }
        }

        /// <summary>
        /// Needs sprite.Animation to be set, so it is only valid after an animation has started
        /// playing.
        /// </summary>
        public Vector2 RightHead { get { return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y); } }

        public Animation spawnAnimation;
        public Animation walkAnimation;
        public Animation fallAnimation;

        public Animation hitAnimation;
        public Animation deathAnimation;

        public AnimationPlayer sprite;

        public SoundEffect gruntSound;
        public SoundEffectInstance gruntSoundEffectInstance;

        SpriteEffects flip = new SpriteEffects();
        private Vector2 origin = new Vector2(75f, 100f);

        /// <summary>
        /// Each entry holds a spawn X and Y in X and Y and the starting direction (-1 or 1) in Z.
        /// </summary>
        Vector3[] spawnPoint;

        List<Vector3> chosenSpawnPoint;

        private float vSpd;
        private float hSpd;
        private float vFrz;
        private float sFrz;

        public CinghialeFuoco()
        {
            sprite = new AnimationPlayer();
            isInCycle = true;

            spawnPoint = new Vector3[7];
            spawnPoint[0] = new Vector3(22273, -999, -1);
            spawnPoint[1] = new Vector3(20643, -988, 1);
            spawnPoint[2] = new Vector3(21652, -1482, -1);
            spawnPoint[3] = new Vector3(20866, -1900, 1);
            spawnPoint[4] = new Vector3(22568, -2145, -1);
            spawnPoint[5] = new Vector3(25300, -1640, -1);
            spawnPoint[6] = new Vector3(25600, -1200, -1);

            chosenSpawnPoint = new List<Vector3>();
        }

        public void LoadContent(ContentManager cm)
        {
            LoadAnimations(cm);
            spawnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/CinghialeFuoco/CinghialeFuocoSpawn"), 0.3f, false);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/CinghialeFuoco/CinghialeFuocoCorsa"), 0.08f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/CinghialeFuoco/CinghialeFuocoDeath"), 0.08f, false);

            gruntSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/cinghiali");
            gruntSoundEffectInstance = gruntSound.CreateInstance();
        }

        public override void Unloadcontent(Game game)
        {

        }

        public override void ShutSounds()
        {
        }

        public void startUp(Vector2 playerPos, Difficulty difficulty)
        {
            // Every status flag is cleared here because the same instance is reused for each
            // spawn; rotation and scale are reset for the same reason.
            StartUp();
            isEnemyActive = true;
            isGettinHit = false;
            isFreezed = false;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            rotation = 0;
            scale = 1f;
            

            // Random speed from 500 to 699 inclusive, since Next excludes its upper bound; Easy
            // overrides it with a fixed 400.
            speed = n.Next(500, 700);
            if (difficulty == Difficulty.Easy) speed = 400;

            // Point 0 is favoured: it wins on the first draw with 1/7 and again on the redraw, so
            // it comes up 13/49 of the time against 6/49 for each other point.
            int a = n.Next(0, spawnPoint.Length);
            if (a == 0)
            {
                position.X = spawnPoint[0].X;
                position.Y = spawnPoint[0].Y;
            }
            else
            {
                a = n.Next(0, spawnPoint.Length);
                position.X = spawnPoint[a].X;
                position.Y = spawnPoint[a].Y;
            }

           
            

            // A spawn within 400 pixels horizontally and 300 vertically of the player is abandoned
            // by deactivating the enemy, so it never appears on top of the player.
            if (Math.Abs(position.X - playerPos.X) < 400f && Math.Abs(position.Y - playerPos.Y) < 300f)
            {
                isActive = false;
            }
            else
            {
                // Uses the same index a as the position, so the direction always matches the
                // chosen spawn point.
                direction = (int)spawnPoint[a].Z;
                facing = direction;

                hitPoints = 1;

                isHitting = false;
                isOnGround = false;
                isSpawning = true;
                sprite.FrameIndex = 0;

                // Start values for the freeze shake in Update: vFrz is the pixel step and sFrz
                // toggles sign each frame.
                vFrz = -4;
                sFrz = -1;
            }
        }

        public override void Walk(GameTime gameTime)
        {
            // Speed is in pixels per second; at 600 and a 1/60 s frame the boar moves 10 pixels in
            // the current direction.
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            position.X += velocity.X * direction;

            sprite.PlayAnimation(walkAnimation);
        }

        public void Spawn()
        {
            // The spawn animation plays until its fifth frame (index 4) is reached, then spawning
            // ends and Update switches to walking.
            if (sprite.FrameIndex < 4) sprite.PlayAnimation(spawnAnimation);
            else isSpawning = false;
        }

        public override void Attack()
        {
            sprite.PlayAnimation(hitAnimation);
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // A dying enemy ignores further familiar hits.
            if (isDying) return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;

                hitPoints -= damage;

                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);

                // Only the first hit that drops hit points to zero while still active plays the
                // death animation, since isActive is cleared right after.
                if (hitPoints <= 0f && isActive)                    
                {
                    isActive = false;
                    cine.Add(deathAnimation, position, sprite, facing, 1f, deathColor, 0);
                }
            }
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            foreach (Weapon bulletLoop in lb)
            {
                if (bulletLoop.isActiveAndReady())
                {
                    if (bulletLoop.HitBox.Intersects(CollisionBox))
                    {

                        // Non-passable bullets are consumed on the first hit; passable ones keep
                        // flying and can damage other enemies.
                        if (!bulletLoop.isEnemyPassable) bulletLoop.isActive = false;

                        {
                            isGettinHit = true;

                            hitPoints -= bulletLoop.damage;

                            cine.Add(bulletLoop.bulletHitAnimation, bulletLoop.Position, bulletLoop.sprite, facing, 1f, Color.White, 0);

                            if (bulletLoop.isEnemyPassable)
                            {
                                if (bulletLoop.hitPassableSoundInstance != null) audio.PlaySound(bulletLoop.hitPassableSoundInstance);
                            }
                            else bulletLoop.PlayHitSound(audio);

                            if (bulletLoop.damage > 0)
                            {
                                sHit.Clear();

                                // The cast applies before the multiplication, so the shown number
                                // is the truncated damage times ten, e.g. damage 3 shows "-30".
                                sHit.Append("-" + (int)bulletLoop.damage * 10);

                                txtToDraw.Add(sHit, 1.5f, new Vector2(bulletLoop.Position.X + bulletLoop.directionX * 100, bulletLoop.Position.Y - 20f), 5f, Color.Red, true, bulletLoop.facing, true);
                            }

                            // deathColor is reset on every hit and tinted icy blue by freezing
                            // bullets; Draw uses it for hit and freeze tint and the death
                            // animation uses it too.
                            deathColor = Color.White;

                            if (bulletLoop.mustFreeze)
                            {
                                deathColor.R = 50;
                                deathColor.G = 250;
                                deathColor.B = 250;
                            }

                            // Freeze only starts when not already frozen, so further freezing hits
                            // do not extend freezeTime.
                            if (bulletLoop.mustFreeze && !isFreezed)
                            {
                                isFreezed = true;
                                freezeTime = MaxFreezeTime;
                                blinkFreezeTimer = MaxBlinkFreezeTime;

                                strEffect.Clear();
                                strEffect.Append("FROZEN!");
                                txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, bulletLoop.Position.Y - 40f), 20f, Color.Blue, true, bulletLoop.facing, true);
                            }
                        }
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isBlackHoled)
            {
                // Computes the line through the enemy and the black hole (slope m, intercept q) so
                // the enemy can slide along it toward the hole.
                float m = (Position.Y - kandar.blackHolePos.Y) / (Position.X - kandar.blackHolePos.X);
                float q = -Position.X * m + Position.Y;

                // Se il blackhole è sulla destra del nemico, mi muovo verso destra
                int directionBlackHole = -1;
                if (kandar.blackHolePos.X > Position.X) directionBlackHole = 1;

                // Calcolo i punti del nemico per rimanere sulla retta
                position.X += 10 * directionBlackHole;
                // Moves 10 pixels in X toward the hole and recomputes Y on the same line; if that
                // step crosses the hole's X, the position snaps onto the hole.
                position.Y = m * Position.X + q;
                if ((kandar.blackHolePos.X - position.X) * directionBlackHole <= 0) position = kandar.blackHolePos;

                // Se il black hole mi ha assorbito, mi disattivo
                if (Math.Abs(kandar.blackHolePos.Y - Position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - Position.X) < 50) isActive = false;
            }
            else if (isWinded)
            {
                // Wind throws the enemy 20 pixels per frame in its facing direction and 10 pixels
                // up, and removes it once it is more than 1500 pixels from the player
                // horizontally.
                position.X += 20 * facing;
                position.Y -= 10;

                if (Math.Abs(kandar.Position.X - position.X) > 1500) isActive = false;
            }
            else
            {
                if (isFreezed)
                {
                    // In the last 1.33 seconds of freeze the enemy shakes: starting from vFrz -4
                    // and sFrz -1, it moves +4 on one frame, waits a frame, then moves -4, so over
                    // four frames it returns to where it started.
                    if (freezeTime < 1.333333f)
                    {
                        if (sFrz <= 0)
                        {
                            vFrz = vFrz * -1;
                            position.X += vFrz;
                        }

                        sFrz = sFrz * -1;
                    }

                    //il nemico è congelato
                    if (freezeTime > 0) freezeTime = Math.Max(0f, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    // Both timers are clamped at zero; the freeze ends on the frame freezeTime
                    // reaches zero.
                    blinkFreezeTimer = Math.Max(0f, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                    if (freezeTime <= 0) isFreezed = false;
                }

                if (!isFreezed)
                {
                    if (isSpawning)
                    {
                        Spawn();

                        // While spawning, the spawn is cancelled if it overlaps the player in its
                        // first two frames or the player comes within 400 by 300 pixels, and the
                        // early return skips damage, gravity and ground checks.
                        if (CollisionBox.Intersects(kandar.HitBox) && sprite.FrameIndex <= 1) isActive = false;
                        if (Math.Abs(position.X - kandar.HitBox.X) < 400f && Math.Abs(position.Y - kandar.HitBox.Y) < 300f) isActive = false;

                        return;
                    }
                    else sprite.PlayAnimation(walkAnimation);
                }


                if (!isSpawning)
                {
                    // Tint and hit flag are cleared each frame before bullets are checked, so the
                    // hit tint only shows on frames with a hit.
                    deathColor = Color.White;

                    isGettinHit = false;
                    UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                    // Contact with the smaller LowCollisionBox hurts the player unless the boar is
                    // frozen or the player is invincible.
                    if (LowCollisionBox.Intersects(kandar.HitBox) && (!isSpawning || (isSpawning && sprite.FrameIndex > 4)) && !isFreezed && !kandar.isInvincible) kandar.isGettingHit = true;

                    if (hitPoints <= 0 && isActive)
                    {
                        // A kill gives 10 points, or 20 when the player has hasQuadrifoglio.
                        kandar.scorePoints += 10 * (kandar.hasQuadrifoglio ? 2 : 1);

                        cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1f, deathColor, 0);
                        isGettinHit = false;
                        isActive = false;
                    }
                }

                // Y grows downward, and all spawn points lie between -2145 and -988, so a boar
                // that falls below -400 is removed.
                if (position.Y > -400) isActive = false;

                HandleCollisions(grounds);

                if (!isFreezed)
                {

                    if (Math.Abs(Position.X - kandar.Position.X) <= 250 && Math.Abs(Position.Y - kandar.Position.Y) <= 250)
                    {
                        // The grunt plays whenever the player is within 250 pixels on both axes.
                        audio.PlaySound(gruntSoundEffectInstance);
                    }

                    if (!isOnGround)
                    {
                        if (isSpawning) sprite.PlayAnimation(spawnAnimation);
                        else
                        {
                            // Losing the ground reverses direction and walks back toward the ledge
                            // while sinking 5 pixels; if still airborne next frame it flips again,
                            // so with no ground below it jitters in place while dropping.
                            position.Y += 5;
                            direction *= (-1);
                            facing *= (-1);

                            Walk(gameTime);
                        }
                    }
                    else
                    {
                        // On the ground it walks unless blocking or hitting.
                        if (!isBlocking && !isHitting)
                        {
                            Walk(gameTime);
                        }
                    }
                }
            }
        }


        bool collide(Rectangle r1, Rectangle r2)
        {
            // Strict comparisons mean rectangles that only share an edge do not count as
            // colliding.
            if ((r1.X < r2.X + r2.Width) && (r2.X < r1.X + r1.Width) && (r1.Y < r2.Y + r2.Height) && (r2.Y < r1.Y + r1.Height))
            {
                return true;
            }
            else return false;
        }

        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            // True only while the last frame of the given animation is showing.
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            else return false;
        }

        public void HandleCollisions(GroundTile[] ground)
        {
            // Cleared first so the enemy counts as airborne unless some tile matches this frame.
            isOnGround = false;

            // Keeps tiles whose horizontal span overlaps the feet span, treating each tile as
            // running from pointA on the left to pointB on the right.
            IEnumerable<GroundTile> near =
                from u in ground
                where (((u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X) || (u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X) || (u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X)))
                select u;

            // A tile matches when the left foot is within 35 pixels above or below the tile line
            // at its X, and the feet lie over the tile; feet that start before pointA only count
            // on slopes no steeper than 0.5.
            foreach (GroundTile u in near)
            if (
                ((LeftFoot.Y >= (float)Math.Round(u.pointA.Y +
                    (((u.pointB.Y - u.pointA.Y) / (u.pointB.X - u.pointA.X)) * (LeftFoot.X - u.pointA.X))) && 
                    LeftFoot.Y <= (float)Math.Round(u.pointA.Y + 
                    (((u.pointB.Y - u.pointA.Y) / (u.pointB.X - u.pointA.X)) * (LeftFoot.X - u.pointA.X))) + 35f) || 
                    (LeftFoot.Y <= (float)Math.Round(u.pointA.Y + 
                    (((u.pointB.Y - u.pointA.Y) / (u.pointB.X - u.pointA.X)) * (LeftFoot.X - u.pointA.X))) && 
                    LeftFoot.Y >= (float)Math.Round(u.pointA.Y + 
                    (((u.pointB.Y - u.pointA.Y) / (u.pointB.X - u.pointA.X)) * (LeftFoot.X - u.pointA.X))) - 35f))&&
                (
                    (LeftFoot.X < u.pointA.X && 
                    Math.Abs((u.pointB.Y - u.pointA.Y) / (u.pointB.X - u.pointA.X)) <= 0.5f && 
                    RightFoot.X > u.pointA.X && 
                    RightFoot.X <= u.pointB.X) || 
                    (LeftFoot.X >= u.pointA.X && 
                    LeftFoot.X <= u.pointB.X && 
                    RightFoot.X >= u.pointB.X) || 
                    (LeftFoot.X >= u.pointA.X && 
                    RightFoot.X <= u.pointB.X)))
            {
                Velocity = new Vector2(velocity.X, 0);
                // Puts the feet on the tile line: for pointA (0,100), pointB (200,200) and
                // LeftFoot.X 100 the line is at 150, so position.Y becomes 150 - 160 = -10.
                Position = new Vector2(Position.X, u.pointA.Y + (((u.pointB.Y - u.pointA.Y) / (u.pointB.X - u.pointA.X)) * (LeftFoot.X - u.pointA.X)) - Height);

                // Flat tiles use pointA.Y directly, avoiding the slope division.
                if (u.pointA.Y == u.pointB.Y) position.Y = u.pointA.Y - Height;

                isOnGround = true;
                // The first matching tile wins; later tiles are not checked.
                break;
            }
        }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Draws the boar itself, with the same tint and rotation rules as Draw.
            Draw(sb, gameTime, cameraPosition, isGameAnimatingSprites);
        }


        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {

            // A facing of zero keeps the previous flip.
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            Color color;

            if (isSpawning)
            {
                // Spawning boars are drawn mid-grey (147,147,147), keeping Aqua's full alpha.
                color = Color.Aqua;
                color.R = 147;
                color.B = 147;
                color.G = 147;
            }
            else color = Color.White;

            if (isGettinHit || isFreezed) color = deathColor;

            if (isFreezed)
            {
                // A frozen boar is drawn on its current frame without advancing the animation.
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, flip, color, isGameAnimatingSprites);

            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if (isBlackHoled)
                {
                    // Scale and rotation change per Draw call rather than per elapsed time, so the
                    // shrink-and-spin lasts about 200 draws from scale 1.
                    if (scale > 0) scale -= 0.005f;
                    rotation += 0.85f;
                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, color, isGameAnimatingSprites);
                }
                else if (isWinded)
                {
                    sprite.Animation.mustAnimate = false;
                    // Wind spins the sprite around the fixed origin (75,100) with its frame held
                    // still.
                    rotation += 0.85f; sprite.Draw(gameTime, sb, position, origin, rotation, 1.01f, flip, color, isGameAnimatingSprites);

                }
                else sprite.Draw(gameTime, sb, position, rotation, flip, color, isGameAnimatingSprites);
            }
        }
    }
}
