/*
 * A pooled projectile that moves along a list of points kept relative to its start. StartUp resets
 * per-shot state and clears the path, the loadTraiettoria overloads then fill it with X mirrored
 * by facing, and Shoot sets the start point and directions. Each frame, Move advances along the
 * path, turns the weapon, counts down timeToLive and ends it. checkCollision, FollowGround and
 * Bounce work against ground tiles, and End can leave a miss animation with Cinemation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// One projectile or effect, kept in a pool: Kandar's weapons and magics (WeaponManager)
    /// and the enemies' shots. It walks a path ("traiettoria") of points relative to where it
    /// was shot, with X mirrored by the facing, until the path ends or its time to live runs out.
    /// </summary>
    class Weapon : Bullet
    {
        #region Codes

        public enum Name { YETI_ASFALTATORE = 70 }
        public enum AkName { SAFETY = 9 }
        public static class weapon_name
        {
            public const int slash = 35, shoot = 33, pole_attack = 32, jump_kick = 40, magia_vento_spazza = 643;
        }

        public int name;
        public int nameSound;
        public int armourKind;

        #endregion

        #region Fields

        public AnimationPlayer sprite = new AnimationPlayer();
        public Animation bulletAnimation, bulletAnimation2, bulletHitAnimation, bulletMissAnimation;
        public Animation fuocoAnimation, fuocoHitAnimation, fuocoMissAnimation;
        public Animation piagheAnimation, piagheHitAnimation, piagheMissAnimation;
        public Animation pianteAnimation, pianteHitAnimation, pianteMissAnimation;
        public Animation ghiaccioAnimation, ghiaccioHitAnimation, ghiaccioMissAnimation;
        public Animation ventoAnimation, ventoHitAnimation, ventoMissAnimation;
        public Animation elettroAnimation, elettroHitAnimation, elettroMissAnimation;
        public Animation blackAnimation, blackHitAnimation, blackMissAnimation;
        public Animation Magia_ICE_SqualoAnimation;
        public SoundEffectInstance hitPassableSoundInstance;

        public Vector2 position, origin, startPositionPoint;
        public Vector2 TraiettoriaH, TraiettoriaU, TraiettoriaD, traiettoriaH;
        public List<Vector2> TraiettoriaLoadedH, TraiettoriaLoadedD;
        /// <summary>
        /// facing multiplies path X, so -1 mirrors it. Any negative value also flips the sprite and
        /// the rotation.
        /// </summary>
        public int facing = 1, directionX = 1, directionY, verticalDirection, angle, bounceY;
        /// <summary>
        /// timeToLive is in seconds, since Move subtracts elapsed seconds from it; 0 or less means
        /// no time limit. speed and acceleration are per 60 Hz frame.
        /// </summary>
        public float speed, spd, acceleration, timeToLive, damage, scale = 1f, rotation, rotationDegree;
        public float prevMovX, prevMovY, velocityY;
        public Color color = Color.White;
        public int idleBeforeStart, firstHitFrame;

        public float marginLeft, marginTop, marginRight, marginBottom;
        public float offsetStartPosStandLeftX, offsetStartPosStandLeftY, offsetStartPosDuckLeftX, offsetStartPosDuckLeftY;
        public float offsetStartPosStandRightX, offsetStartPosStandRightY, offsetStartPosDuckRightX, offsetStartPosDuckRightY;

        public bool isAttachedToKandar, isMagicWeapon, isBackDrawToKandar, isDrawOverAlpha, mustDrawAdditive;
        public bool isEnemyPassable, isEnemyBlockPassable, isWallPassable, isBouncing, wantsToKeepDistance;
        public bool isRotatingFollowingAim, isRotatingPerSe;
        public bool mustDrawMissWhenEndsPath, mustDrawMissWhenEndsTTL;
        public bool explodesOnEnemies, explodesOnGround, explodesOnEndPath, explodedOnEnemy;
        public bool mustFreeze, mustFlame, mustPoison, mustBleed, mustBurn, mustElectric;

        // Ground following: mustGoOverGround > 0 turns it on (FollowGround), gravity pulls it down.
        public int mustGoOverGround;
        public bool feelsGravity, isOnGround;
        public float distanceToKeepOverGround, margintToKeepGroundUp, margintToKeepGroundDown;
        public float marginToKeepLeftFootFollowGroundUp, marginToKeepLeftFootFollowGroundDown;
        public GroundTile savedGroundZoll;

        // The path: points relative to the start, already mirrored by the facing.
        List<Vector2> path = new List<Vector2>();
        /// <summary>
        /// Index of the next path point to reach; it equals path.Count when the path is done.
        /// </summary>
        int pathIndex;
        /// <summary>
        /// Added to velocityY on each 60 Hz frame.
        /// </summary>
        const float GRAVITY = 0.6f;

        #endregion

        public Weapon()
        {
        }

        public Weapon(Vector2 position, Animation bulletAnimation, Animation bulletHitAnimation, Animation bulletMissAnimation)
        {
            this.position = position;
            this.bulletAnimation = bulletAnimation;
            this.bulletHitAnimation = bulletHitAnimation;
            this.bulletMissAnimation = bulletMissAnimation;
        }

        #region Properties

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Rectangle HitBox
        {
            // marginRight and marginBottom are the box's width and height, not its far edges. With
            // position (100,50) and margins 4, 6, 20, 10, the box is at (104,56) and measures
            // 20x10.
            get { return new Rectangle((int)(position.X + marginLeft), (int)(position.Y + marginTop), (int)marginRight, (int)marginBottom); }
        }

        // Where the hit animation goes: the centre of the hit box.
        public Vector2 HitBoxPosition
        {
            // Uses integer division: a 20x10 box at (104,56) gives (114,61).
            get { Rectangle r = HitBox; return new Vector2(r.X + r.Width / 2, r.Y + r.Height / 2); }
        }

        public bool isActiveAndReady()
        {
            return isActive && idleBeforeStart == 0;
        }

        #endregion

        #region Start and path

        // Kandar's weapons: each subclass sets itself up for the armour worn.
        public virtual void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir,
            bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            // Sets facing, armour and isActive, then resets through StartUp(Vector2). The path is
            // still empty afterwards and must be loaded before the weapon moves along it.
            this.facing = facing;
            armourKind = armourWear;
            isActive = true;
            StartUp(kandarPos);
        }

        // Reset at a start position: the path is built after this.
        public virtual void StartUp(Vector2 posStart)
        {
            position = posStart;
            startPositionPoint = posStart;
            path.Clear();
            pathIndex = 0;
            velocityY = 0;
            rotation = 0;
            isOnGround = false;
            explodedOnEnemy = false;
        }

        // Appends a point at delta from the start, X mirrored by facing.
        public void loadTraiettoria(Vector2 delta, int facing)
        {
            // Example: delta (30,-5) with facing -1 is stored as (-30,-5).
            path.Add(new Vector2(delta.X * facing, delta.Y));
        }

        public void loadTraiettoria(Vector2 delta, int facing, int vertDir)
        {
            directionY = vertDir;
            loadTraiettoria(delta, facing);
        }

        // Follows a ready-made path (points relative to the start).
        public void loadTraiettoria(ref List<Vector2> traiettoria, int facing)
        {
            // This overload replaces the path rather than appending to it; a null list leaves an
            // empty path.
            path.Clear();
            pathIndex = 0;
            if (traiettoria == null) return;
            foreach (Vector2 p in traiettoria)
                loadTraiettoria(p, facing);
        }

        public void Shoot(Vector2 pos, int facing)
        {
            Shoot(pos, facing, directionY);
        }

        public void Shoot(Vector2 pos, int facing, int verticalDirection)
        {
            // Moves the start point, and because path points are relative to it, the whole path
            // moves too. pathIndex is left as it is.
            position = pos;
            startPositionPoint = pos;
            this.facing = facing;
            directionX = facing;
            directionY = verticalDirection;
        }

        #endregion

        #region Move

        public virtual void Move(float elapsed, Cinemation cine)
        {
            if (!isActive) return;

            // Time is scaled to 60 Hz frames. A frame of 1/30 s gives frames 2, so speed 3 with no
            // acceleration allows a step of 6 along the path.
            float frames = elapsed * 60f;
            speed += acceleration * frames;
            float step = speed * frames;
            Vector2 start = position;

            // One step can pass several points. With points 4 and then 10 units ahead on a line
            // and a step of 6, it reaches the first point, then moves 2 toward the second.
            while (step > 0 && pathIndex < path.Count)
            {
                Vector2 target = startPositionPoint + path[pathIndex];
                Vector2 d = target - position;
                float dist = d.Length();
                if (dist <= step)
                {
                    position = target;
                    step -= dist;
                    pathIndex++;
                }
                else
                {
                    position += d / dist * step;
                    step = 0;
                }
            }

            Vector2 mov = position - start;
            if (mov != Vector2.Zero)
            {
                prevMovX = mov.X;
                prevMovY = mov.Y;
            }
            if (isRotatingFollowingAim && mov != Vector2.Zero)
                rotation = facing < 0 ? (float)Math.Atan2(-mov.Y, -mov.X) : (float)Math.Atan2(mov.Y, mov.X);
            if (isRotatingPerSe)
                rotation += rotationDegree * frames;

            // It ends by its time to live, or at the end of its path (a weapon with a time to live and no path waits for it).
            bool hasTimeToLive = timeToLive > 0;
            if (hasTimeToLive)
            {
                timeToLive -= elapsed;
                if (timeToLive <= 0)
                {
                    End(mustDrawMissWhenEndsTTL, cine);
                    return;
                }
            }
            // A weapon with a timeToLive and an empty path stays until its time runs out. Without
            // a timeToLive, an empty path ends it on the first Move.
            if (pathIndex >= path.Count && (path.Count > 0 || !hasTimeToLive))
            {
                if (explodesOnEndPath) isOnGround = true;
                End(mustDrawMissWhenEndsPath, cine);
            }
        }

        void End(bool drawMiss, Cinemation cine)
        {
            isActive = false;
            // The miss animation goes at the hit box centre and needs a Cinemation. With a null
            // cine, nothing is shown but the weapon still ends.
            if (drawMiss && cine != null)
                cine.Add(bulletMissAnimation, HitBoxPosition, sprite, facing, scale, Color.White, 0f);
        }

        #endregion

        #region Ground

        // Stops at the ground that blocks weapons, playing the miss animation.
        public void checkCollision(ref GroundTile[] walls, Cinemation cine, AudioManager audio)
        {
            if (walls == null || !isActive) return;
            Rectangle box = HitBox;
            foreach (GroundTile g in walls)
            {
                // Only tiles with blocksWeapon stop the weapon. The first such tile crossing the
                // box ends it, and the remaining tiles are not checked.
                if (g == null || !g.blocksWeapon || !SegmentIntersects(g.pointA, g.pointB, box)) continue;

                if (explodesOnGround) isOnGround = true;
                End(true, cine);
                if (audio != null) PlayMissSound(audio);
                return;
            }
        }

        static bool SegmentIntersects(Vector2 a, Vector2 b, Rectangle r)
        {
            // Bounding test first: a segment lying wholly left of, right of, above or below the
            // box cannot touch it.
            if (Math.Max(a.X, b.X) < r.Left || Math.Min(a.X, b.X) > r.Right ||
                Math.Max(a.Y, b.Y) < r.Top || Math.Min(a.Y, b.Y) > r.Bottom) return false;
            // The line crosses the box when the box corners are not all on one side of it.
            int sides = 0;
            foreach (Vector2 c in new[] { new Vector2(r.Left, r.Top), new Vector2(r.Right, r.Top), new Vector2(r.Left, r.Bottom), new Vector2(r.Right, r.Bottom) })
                sides |= Math.Sign((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) >= 0 ? 1 : 2;
            return sides == 3;
        }

        // Height of the ground under x, or float.MaxValue.
        static float GroundY(GroundTile g, float x)
        {
            if (g == null || g.isOff || x < Math.Min(g.pointA.X, g.pointB.X) || x > Math.Max(g.pointA.X, g.pointB.X)) return float.MaxValue;
            // A vertical tile returns its higher point, the one with the smaller Y.
            if (g.pointB.X == g.pointA.X) return Math.Min(g.pointA.Y, g.pointB.Y);
            // Linear interpolation: from (0,100) to (100,50), x = 40 gives 100 + (-50)(40)/100 =
            // 80.
            return g.pointA.Y + (g.pointB.Y - g.pointA.Y) * (x - g.pointA.X) / (g.pointB.X - g.pointA.X);
        }

        // The nearest ground below the weapon's bottom (within margintToKeepGroundUp above it).
        GroundTile GroundBelow(GroundTile[] grounds, out float groundY)
        {
            GroundTile found = null;
            groundY = float.MaxValue;
            if (grounds == null) return null;
            float bottom = position.Y + distanceToKeepOverGround;
            foreach (GroundTile g in grounds)
            {
                float y = GroundY(g, position.X);
                // Ground a little above the foot still counts, by margintToKeepGroundUp plus the
                // size of velocityY. Among the grounds that qualify, the smallest Y, the nearest
                // below, wins.
                if (y >= bottom - margintToKeepGroundUp - Math.Abs(velocityY) && y < groundY)
                {
                    groundY = y;
                    found = g;
                }
            }
            return found;
        }

        // Keeps the weapon on or above the ground (falling on it when it feels gravity).
        public void FollowGround(ref GroundTile[] grounds, GameTime gameTime, float maxCameraY, Cinemation cine, float zoom)
        {
            float frames = (float)gameTime.ElapsedGameTime.TotalSeconds * 60f;
            float groundY;
            savedGroundZoll = GroundBelow(grounds, out groundY);
            float bottom = position.Y + distanceToKeepOverGround;

            // With gravity, the weapon snaps to a found ground when this frame's fall would reach
            // it. Without gravity, it snaps only if the foot is no more than
            // margintToKeepGroundDown below the ground.
            if (savedGroundZoll != null && (!feelsGravity || bottom + velocityY * frames >= groundY))
            {
                if (feelsGravity || bottom <= groundY + margintToKeepGroundDown)
                {
                    position.Y = groundY - distanceToKeepOverGround;
                    velocityY = 0;
                    isOnGround = true;
                }
            }
            else if (feelsGravity)
            {
                isOnGround = false;
                velocityY += GRAVITY * frames;
                // Example: from rest, one 60 Hz frame gives velocityY 0.6 and a drop of 0.6; the
                // next frame gives 1.2 and a further 1.2.
                position.Y += velocityY * frames;
            }

            // Ends with no miss animation once the weapon is 1000/zoom below maxCameraY. zoom is
            // floored at 0.1, so the limit stays finite.
            if (position.Y > maxCameraY + 1000f / Math.Max(zoom, 0.1f)) End(false, cine);
        }

        // Falls and bounces off the ground.
        public void Bounce(ref GroundTile[] grounds, GameTime gameTime, float maxCameraY, float zoom)
        {
            float frames = (float)gameTime.ElapsedGameTime.TotalSeconds * 60f;
            float groundY;
            // Unlike FollowGround, gravity always applies here, and the ground is looked up before
            // the move.
            velocityY += GRAVITY * frames;
            GroundBelow(grounds, out groundY);
            position.Y += velocityY * frames;
            // A bounce keeps 60% of the speed, now upward: falling at 10, it leaves at -6. With no
            // ground below, groundY stays float.MaxValue and the weapon never bounces.
            if (position.Y + distanceToKeepOverGround >= groundY && velocityY > 0)
            {
                position.Y = groundY - distanceToKeepOverGround;
                velocityY = -velocityY * 0.6f;
                bounceY++;
            }
            if (position.Y > maxCameraY + 1000f / Math.Max(zoom, 0.1f)) isActive = false;
        }

        #endregion

        #region Sound and Draw

        public void PlayHitSound(AudioManager audio)
        {
            // The hit sound is chosen by nameSound, while a miss always plays the Common sound.
            WeaponAudioManager.PlaySound(nameSound, audio);
        }

        public void PlayMissSound(AudioManager audio)
        {
            WeaponAudioManager.PlaySound((int)WeaponAudioData.Common, audio);
        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, bool isGameAnimatingSprites)
        {
            if (!isActive || sprite.Animation == null) return;
            Vector2 o = origin;
            // A zero origin means the centre of the frame: 64x32 frames give (32,16).
            if (o == Vector2.Zero)
                o = new Vector2(sprite.Animation.FrameWidth / 2, sprite.Animation.FrameHeight / 2);
            SpriteEffects flip = facing < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            sprite.Draw(gameTime, sb, position, o, rotation, scale, flip, color, isGameAnimatingSprites);
        }

        #endregion
    }
}
