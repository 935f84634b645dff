/*
 * Runs a flying boss enemy. It hovers in place until StartFight, then loops along a Catmull-Rom
 * spline. While armored it periodically dashes at the player along a short generated spline, then
 * teleports to a random spot near the camera. Once hit points fall below 250 the armor breaks, the
 * loop is rebuilt from the current position, and the boss fires volleys of three spheres drawn
 * from a 30-weapon pool instead. Update runs one state per frame in fixed priority (armor break,
 * death, hover, teleport, combat), and SetCatmullPoints must be re-run whenever position,
 * posStartWait, dest or the state flags change so the cached paths match. LoadContent has to run
 * before startUp, which resets every field for a new attempt.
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
    class Sacerdote: Enemy
    {
        private Animation dropAnimation;
        private Animation chargeAnimation;
        private Animation slashAnimation;
        private Animation slashDownAnimation;
        private Animation breaksAnimation;
        private Animation flyAnimation;
        private Animation flyArmorAnimation;
        private Animation flyNakedAnimation;
        private Animation deathAnimation;
        private Animation sphereBulletAnimation;
        private Animation sphereBulletHitAnimation;

        public SoundEffect hitDiesSound;
        public SoundEffectInstance hitDiesSoundInstance;

        /// <summary>
        /// Five particle systems registered as game components in LoadContent and removed in
        /// Unloadcontent; Draw feeds each one the camera matrices every frame.
        /// </summary>
        private MassoArmourParticleSystem[] fireParticles = new MassoArmourParticleSystem[5];
        /// <summary>
        /// Afterimage trail: Update adds a half-transparent copy of the current frame each update,
        /// and Draw shows it except while dying or teleporting.
        /// </summary>
        private ImageViewer imgView = new ImageViewer(5);
        private AnimationPlayer spriteimgView = new AnimationPlayer();
        /// <summary>
        /// Keeps the boss from firing more than one volley while the drop animation stays on frame
        /// 3 across several updates.
        /// </summary>
        private bool hasShot = false;
        /// <summary>
        /// Index of the current sample in splinePoints; Fly advances it by one per call and
        /// SetCatmullPoints resets it to zero.
        /// </summary>
        private int walkCountCatmull = 0;
        /// <summary>
        /// Index into dashPoints; Dash increments it before reading, so sample 0 (the start
        /// position) is never reapplied.
        /// </summary>
        private int dashCountCatmull = 0;
        /// <summary>
        /// Teleport runs in two phases: isTeleporting marks the whole sequence, and isTeleported
        /// marks that the relocation halfway through has already happened.
        /// </summary>
        private bool isTeleporting; 
        private bool isTeleported;

        private Vector3 posParticle = new Vector3();

        private float scale = 1.2f;
        private int action = 0;
        private int prevAction;
        /// <summary>
        /// Seven control points reused by every path; the curve passes only through entries 1 to 5,
        /// so the outer entries just shape the ends.
        /// </summary>
        private Vector2[] points;
        private Vector2[] splinePoints;
        private Vector2[] dashPoints;

        private bool isWaitingForPlayer = true;
        private bool hasArmor = true;
        private bool isLosingArmor = false;
        private bool isFlying = false;
        private bool isShooting = false;
        private bool isDashing = false;
        /// <summary>
        /// Seconds between volleys once the armor is gone; maxTimeBeforeDash and maxTimeToTeleport
        /// are overwritten in startUp.
        /// </summary>
        private float maxTimeBeforeShot = 1.5f;
        private float maxTimeBeforeDash = 3.0f;
        private float maxTimeToTeleport = 1.0f;
        /// <summary>
        /// Value reported by the Height property below, which hides the base member.
        /// </summary>
        private int dim = 245;
        /// <summary>
        /// Dash end point; ShootSphere also overwrites it as scratch space when aiming spheres.
        /// </summary>
        private Vector2 dest = Vector2.Zero;
        /// <summary>
        /// Start of the current dash, and the point where the looping flight path ends, so the loop
        /// closes back on itself.
        /// </summary>
        private Vector2 posStartWait = Vector2.Zero;
        private Vector2 posFire = Vector2.Zero;
        private Vector2 posHitDie = new Vector2();
        private Vector2 posImage;
        private Animation hitDieAnim;
        /// <summary>
        /// Seconds spent in the armor-break or death sequence; LoseArmor and Dies both accumulate
        /// into it, and LoseArmor resets it when the break finishes.
        /// </summary>
        private float timeToDie;
        private float timeToPutHitDieAnim;
        private float maxTimeToDie = 5.0f;
        private float maxTimeToPutHitDieAnim = 0.5f;
        private Color rockColor = Color.Orange;
        public new int Height { get { return dim; } }

        public AnimationPlayer sprite;
        public AnimationPlayer spriteShot;
        private float timeBeforeShot;
        private float timeBeforeDash;
        private float timeToTeleport;

        private SpriteEffects flip;

        private int maxMoves;

        public new Vector2 Position { get { return position; } set { position = value; } }
         // Collisionbox
        public Rectangle CollisionBoxArms
        {
            // Second contact box, checked in Update alongside CollisionBox. With armor during a
            // dash or teleport, the slash animation gets a 165x45 strip reaching out on the facing
            // side (at X 30000, facing 1 spans 30000 to 30165 and facing -1 spans 29870 to 30035),
            // and other dash frames get a 200x100 box centered on X. Every other case returns a
            // 200x50 band from 80 to 30 pixels above the position.
            get
            {
                if (hasArmor)
                {
                    if (isDashing || isTeleporting)
                    {
                        if (sprite.Animation == slashAnimation) return new Rectangle((int)(position.X + (facing == 1 ? 0 : -130)), (int)(position.Y - 80), 165, 45);
                        else return new Rectangle((int)(position.X - 100), (int)(position.Y - 40), 200, 100);
                    }
                }
                return new Rectangle((int)(position.X  - 100), (int)(position.Y - 80), 200, 50);
            }
        }

        public override Rectangle CollisionBox
        {
            // A 40-pixel-wide column centered on X, running from 120 above to 140 below the
            // position; used for player hits and contact damage.
            get
            {
                return new Rectangle((int)position.X - 20, (int)(position.Y - 120), 40, 260);
            }
        }

        private Predicate<Weapon> P = new Predicate<Weapon>((Weapon item) => !item.isActive);
        private Predicate<Weapon> P1 = new Predicate<Weapon>((Weapon item) => !item.isActive);

        /// <summary>
        /// Pool of idle weapons and the list of spheres in flight; the code here moves each weapon
        /// between the two lists, so it sits in only one of them at a time.
        /// </summary>
        private List<Weapon> offBullet;
        private List<Weapon> Bullet;

        private Vector2 startBullet;

        

        /// <summary>
        /// Fills the pool with 30 inactive weapons. ShootSphere moves them into Bullet when fired,
        /// and UpdateWeapons moves them back once inactive. Their animations are assigned again in
        /// ShootSphere at fire time.
        /// </summary>
        public Sacerdote()
        {
            this.sprite = new AnimationPlayer();
            this.spriteShot = new AnimationPlayer();
            this.isInCycle = false;
            offBullet = new List<Weapon>();
            Bullet = new List<Weapon>();
            for (int i = 0; i < 30; i++)
            {
                offBullet.Add(new Weapon(Vector2.Zero, sphereBulletAnimation, sphereBulletHitAnimation, sphereBulletHitAnimation));
                offBullet[offBullet.Count - 1].isActive = false;
            }
        }

        /// <summary>
        /// Loads every animation and sound, starts with the armored flight animation, and creates
        /// the particle systems. It must run before startUp, which plays flyAnimation, and before
        /// the first Draw, which touches every particle system.
        /// </summary>
        public void LoadContent(ContentManager cm, Game game)
        {
            LoadAnimations(cm);
            dropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sacerdote/Sacerdote_attackNaked"), 0.08f, false);
            chargeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sacerdote/Sacerdote_walkBack"), 0.15f, false);
            slashAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sacerdote/SacerdoteAttack"), 0.08f, false);
            slashDownAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sacerdote/SacerdoteAttackUpDown"), 0.08f, false);
            breaksAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sacerdote/Sacerdote_ArmorDestroyed"), 0.10f, false);
            flyArmorAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sacerdote/Sacerdote_Breath"), 0.15f, true);
            flyNakedAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sacerdote/Sacerdote_nakedWalk"), 0.15f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sacerdote/SacerdoteDeath"), 0.15f, false);
            flyAnimation = flyArmorAnimation;
            sphereBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonSphere"), 0.08f, true);
            sphereBulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LordDaemon/LordDaemonDropExpl"), 0.08f, true);
            hitDiesSound = cm.Load<SoundEffect>("Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();

            for (int i = 0; i < fireParticles.Length; i++) { fireParticles[i] = new MassoArmourParticleSystem(game, cm); fireParticles[i].Initialize(); game.Components.Add(fireParticles[i]); }
        }

        public override void Unloadcontent(Game game)
        {
            // Undoes the component registration from LoadContent; the particle system objects stay
            // in the array.
            for (int i = 0; i < fireParticles.Length; i++) { game.Components.Remove(fireParticles[i]); }
        }

        public override void ShutSounds()
        {
             
        }

        /// <summary>
        /// Resets the boss for a new fight. Easy gives 250 hit points and any other difficulty 500;
        /// armor breaks when hit points fall below 250, so on Easy the first damaging hit breaks
        /// it, while otherwise it takes more than 250 damage. random.Next(3, 5) excludes its upper
        /// bound, so the dash delay is 3 or 4 seconds.
        /// </summary>
        public void startUp(Difficulty diff)
        {
            StartUp();
            this.zorder = 1;
            this.imgView.SetUp();
            this.flyAnimation = this.flyArmorAnimation;
            this.sprite.PlayAnimation(flyAnimation);
            this.isTeleporting = false;
            this.isTeleported = false;
            this.hasArmor = true;
            this.isLosingArmor = false;
            this.isWaitingForPlayer = true;
            this.isFlying = false;
            this.isWalking = false;
            this.isDashing = false;
            this.maxTimeBeforeShot = 1.5f;
            this.maxTimeBeforeDash = random.Next(3, 5);
            this.maxTimeToTeleport = 1.8f;
            this.timeBeforeShot = 0.0f;
            this.timeBeforeDash = 0.0f;
            this.hasShot = false;
            this.timeToDie = 0.0f;
            this.timeToPutHitDieAnim = 0.0f;
            this.isDying = false;
            this.isFlying = false;
            this.scale = 1.2f;
            this.isBlackHoled = false;
            this.isGettinHit = false;
            this.isFreezed = false;
            this.isFlamed = false;
            this.isWinded = false;
            this.isPoisoned = false;
            this.isBleeding = false;
            this.isBurning = false;
            this.isBoss = true;
            this.isMidBoss = false;
            this.isBossBeaten = false;
            this.isDead = false;
            this.facing = -1;
            this.direction = -1;
            if (diff == Difficulty.Easy) this.hitPoints = 250.0f;
            else this.hitPoints = 500.0f;
            this.isHitting = false;
            this.isFreezed = false;
            this.isGettinHit = false;
            action = -1;
            speed = 10.0f;
            maxMoves = -50;
            isActive = true;
            isFalling = false;
            // Returns every live sphere to the pool; walking backwards keeps indices valid while
            // RemoveAt shrinks the list.
            for (int j = this.Bullet.Count - 1; j >= 0; --j)
            {
                this.Bullet[j].isActive = false;
                offBullet.Add(this.Bullet[j]);
                this.Bullet.RemoveAt(j);
            }
            // Fixed spawn point in world coordinates; the hover path built next is centered on it.
            this.position.X = 30400;
            this.position.Y = -7200;
            this.facing = -1;
            this.sprite.PlayAnimation(flyAnimation);
            // isWaitingForPlayer is true at this point, so SetCatmullPoints builds the hover path.
            points = new Vector2[7];
            SetCatmullPoints();
        }

        /// <summary>
        /// Rebuilds the path for the current state and restarts walkCountCatmull. Waiting: a
        /// 30-pixel bob up and down around position, built as 4 segments of 30 samples plus the end
        /// point, 121 positions. Dashing: starts at posStartWait, bends 100 pixels away from the
        /// facing side and 50 up, then runs into dest, with 15 samples per segment, or 30 when the
        /// horizontal distance exceeds 500. Otherwise: a loop from position through three fixed
        /// arena points to posStartWait, 361 samples with armor and 321 without, so the unarmored
        /// loop takes fewer updates.
        /// </summary>
        public void SetCatmullPoints()
        {
            walkCountCatmull = 0;
            if (isWaitingForPlayer)
            {
                points[0] = position;
                points[1] = position;
                points[2] = new Vector2(position.X, position.Y - 30);
                points[3] = position;
                points[4] = new Vector2(position.X, position.Y + 30);
                points[5] = position;
                points[6] = position;
                splinePoints = GeneratePath(points, 30);
            }
            else if (isDashing)
            {
                points[0] = posStartWait;
                points[1] = posStartWait;
                points[2] = new Vector2(posStartWait.X - 100 * facing, posStartWait.Y - 50);
                points[3] = dest;
                points[4] = dest;
                points[5] = dest;
                points[6] = dest;
                int numPoints = 15;
                if (Math.Abs(posStartWait.X - dest.X) > 500) numPoints = 30;
                dashPoints = GeneratePath(points, numPoints);
            }
            else
            {
                points[0] = position;
                points[1] = position;
                points[2] = new Vector2(30100, -7460);
                points[3] = new Vector2(29465, -7260);
                points[4] = new Vector2(29900, -7020);
                points[5] = posStartWait;
                points[6] = position;
                if (hasArmor) splinePoints = GeneratePath(points, 90);
                else splinePoints = GeneratePath(points, 80);
            }
        }
        /// <summary>
        /// Samples a uniform Catmull-Rom chain. Each run of four consecutive control points yields
        /// numPoints positions at t = 0, 1/n, ..., (n-1)/n, giving (points.Length - 3) * numPoints
        /// entries; the method then appends the second-to-last control point, where the curve ends.
        /// With 7 points and numPoints 30 the result has 121 entries running from points[1] to
        /// points[5].
        /// </summary>
        private Vector2[] GeneratePath(Vector2[] points, int numPoints)
        {
            var path = new List<Vector2>();
            for (int p = 0; p < points.Length - 3; p++)
            {
                for (int j = 0; j < numPoints; j++)
                {
                    path.Add(PointOnCurve(points[p], points[p + 1], points[p + 2], points[p + 3], 1.0f / numPoints * j));
                }
            }
            path.Add(points[points.Length - 2]);
            return path.ToArray();
        }
        /// <summary>
        /// Catmull-Rom evaluation between p1 and p2: t = 0 gives p1 and t = 1 gives p2, while p0
        /// and p3 set the tangents. For X values 0, 0, 10, 10 at t = 0.5 the X result is 0.5 * (0 +
        /// 5 + 7.5 - 2.5) = 5, the midpoint.
        /// </summary>
        public static Vector2 PointOnCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            Vector2 v;
            v = new Vector2();
            float t2 = t * t;
            float t3 = t2 * t;
            v.X = 0.5f * ((2.0f * p1.X) +
                           (-p0.X + p2.X) * t +
                           (2.0f * p0.X - 5.0f * p1.X + 4 * p2.X - p3.X) * t2 +
                           (-p0.X + 3.0f * p1.X - 3.0f * p2.X + p3.X) * t3);
            v.Y = 0.5f * ((2.0f * p1.Y) +
                           (-p0.Y + p2.Y) * t +
                           (2.0f * p0.Y - 5.0f * p1.Y + 4 * p2.Y - p3.Y) * t2 +
                           (-p0.Y + 3.0f * p1.Y - 3.0f * p2.Y + p3.Y) * t3);
            return v;
        }
        /// <summary>
        /// Called every update while isTeleporting. Once half of maxTimeToTeleport has passed (0.9
        /// of the 1.8 seconds set in startUp), it jumps once to a random spot: X within 1100 pixels
        /// right of cameraPos.X and Y between -7457 and -7000, both upper bounds excluded. At the
        /// full time it ends the teleport, rerolls the dash delay and, with a 1 in 2 chance, starts
        /// a dash toward newDest right away.
        /// </summary>
        private void Teleport(GameTime gt, Vector2 cameraPos, Vector2 newDest)
        {
            this.timeToTeleport += (float)gt.ElapsedGameTime.TotalSeconds;
            if (!isTeleported)
            {
                if (this.timeToTeleport >= this.maxTimeToTeleport / 2)
                {
                    isTeleported = true;
                    this.sprite.PlayAnimation(chargeAnimation);
                    position.X = random.Next((int)cameraPos.X, (int)cameraPos.X + 1100);
                    position.Y = random.Next(-7457, -7000);
                }
            }
            if (this.timeToTeleport >= this.maxTimeToTeleport)
            {
                this.timeToTeleport = 0.0f;
                this.isTeleporting = false;
                isTeleported = false;
                this.maxTimeBeforeDash = random.Next(3, 5);
                if (random.Next(2) == 1)
                {
                    isDashing = true;
                    dashCountCatmull = 0;
                    dest = newDest;
                    this.timeBeforeDash = 0.0f;
                }
                // Set before SetCatmullPoints, so a new dash starts from here and the flight loop
                // ends back at this spot.
                posStartWait = position;
                SetCatmullPoints();

                imgView.ResetAnimations(); 
                // Draw freezes the sprite during the teleport; animation resumes here.
                sprite.Animation.mustAnimate = true;
            }
        }
        /// <summary>
        /// Armor-break sequence, run by Update in place of normal behaviour while isLosingArmor.
        /// For the first 1.25 seconds it keeps enemy spheres disabled and spawns the hit effect and
        /// sound at random spots, from 130 left to 99 right and from 210 above to 159 below the
        /// position. After that it plays the break animation. From its sixth frame it clears the
        /// flags, switches to the unarmored flight animation and rebuilds the 321-sample loop from
        /// the current spot.
        /// </summary>
        private void LoseArmor(GameTime gt, Cinemation cine, AudioManager audio)
        {
            this.timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToDie < 1.25f)
            {
                foreach (Bullet b in this.Bullet) b.isActive = false;
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim < maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0.0f;
                    posHitDie.X = position.X - 180 + random.Next(50, 280);
                    posHitDie.Y = position.Y - 220 + random.Next(10, 380);
                    cine.Add(hitDieAnim,
                                posHitDie, new Vector2(0, 0), sprite, facing,
                                1.0f, Color.White, 0);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                sprite.PlayAnimation(breaksAnimation);
                sprite.Animation.mustAnimate = true;
                if (sprite.FrameIndex >= 5)
                {
                    timeToDie = 0.0f;
                    isLosingArmor = false;
                    hasArmor = false;
                    posStartWait = position;
                    SetCatmullPoints();
                    flyAnimation = flyNakedAnimation;
                }
            }
        }

        /// <summary>
        /// Advances one sample per call, so flight speed depends on the update rate and on the
        /// sample count chosen in SetCatmullPoints. After the last sample it jumps back to the
        /// first; the two coincide because every caller in this class sets posStartWait to position
        /// before building the loop.
        /// </summary>
        public void Fly()
        {
            if (this.walkCountCatmull < this.splinePoints.Length - 1) { this.walkCountCatmull++; position = this.splinePoints[this.walkCountCatmull]; }
            else { this.walkCountCatmull = 0; this.position = this.splinePoints[0]; }
        }
       
        public override void Walk(GameTime gameTime)
        {

        }

        /// <summary>
        /// Fires a volley only if the pool holds more than two weapons, and always takes exactly
        /// three from its front. The muzzle sits 105 pixels right when facing right, otherwise at
        /// the position's X, and 55 pixels up in both cases. All three spheres get the same flight
        /// settings, then staggered start delays of 6, 3 and 0 updates and scales of 0.5, 0.75 and
        /// 1, so the largest sphere leaves first.
        /// </summary>
        private void ShootSphere(GameTime gameTime, Cinemation cine, Vector2 kandarPos)
        {
            if (this.offBullet.Count > 2)
            {
                if (facing == 1)
                {
                    posFire.X = this.Position.X + 105;
                    posFire.Y = this.Position.Y - 55;
                }
                else
                {
                    posFire.X = this.Position.X;
                    posFire.Y = this.Position.Y - 55;
                }
                for (int i = 0; i < 3; i++)
                {
                    offBullet[i].isActive = true;
                    offBullet[i].StartUp(posFire);
                    offBullet[i].bulletAnimation = sphereBulletAnimation;
                    offBullet[i].bulletHitAnimation = sphereBulletHitAnimation;
                    offBullet[i].bulletMissAnimation = sphereBulletHitAnimation;
                    offBullet[i].idleBeforeStart = 15;
                    offBullet[i].firstHitFrame = 0;
                    offBullet[i].mustDrawMissWhenEndsPath = true;
                    offBullet[i].speed = 25.0f;
                    offBullet[i].isBouncing = false;
                    offBullet[i].mustGoOverGround = 0;
                    offBullet[i].origin.X = 64 ;
                    offBullet[i].origin.Y = 64;
                    offBullet[i].marginLeft = -40;
                    offBullet[i].marginRight = 80;
                    offBullet[i].marginTop = -40;
                    offBullet[i].marginBottom = 80;
                    offBullet[i].mustDrawAdditive = true;
                }
                offBullet[0].idleBeforeStart = 6;
                offBullet[1].idleBeforeStart = 3;
                offBullet[2].idleBeforeStart = 0;
                offBullet[0].scale = 0.5f;
                offBullet[1].scale = 0.75f;
                offBullet[2].scale = 1.0f;
                // Aims each sphere from its hit box toward kandarPos. The sign of the offset sets
                // the direction flags, and the offset is scaled by 4, with X made positive and Y
                // keeping its sign, before being passed to loadTraiettoria. An offset of (-200,
                // 50) gives directionX -1, directionY 1 and (800, 200). This overwrites dest,
                // which is set anew wherever a later dash starts.
                for (int i = 0; i < 3; i++)
                {
                    this.dest = kandarPos;

                    dest.X -= offBullet[i].HitBox.X;
                    dest.Y -= offBullet[i].HitBox.Y;

                    if (dest.X < 0) offBullet[i].directionX = -1;
                    else offBullet[i].directionX = 1;
                    if (dest.Y < 0) offBullet[i].directionY = -1;
                    else offBullet[i].directionY = 1;

                    dest.X = Math.Abs(dest.X) * 4;
                    dest.Y *= 4;
                    offBullet[i].loadTraiettoria(dest, offBullet[i].directionX, 0);
                }
                // Moves the front weapon from the pool into Bullet three times; index 0 is reused
                // because each Remove shifts the next weapon to the front. Each sphere gets one
                // Move immediately.
                for (int i = 0; i < 3; i++)
                {
                    this.Bullet.Add(this.offBullet[0]);
                    offBullet[0].sprite.PlayAnimation(sphereBulletAnimation);
                    this.offBullet[0].Shoot(this.posFire, this.facing, 0);
                    this.Bullet[this.Bullet.Count - 1].Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    this.offBullet.Remove(this.offBullet[0]);
                }
            }
        }

        /// <summary>
        /// Picks a new action from 0 to 2 with a 1 in 50 chance per call, stepping past the
        /// previous action with wrap-around so a fresh pick never repeats it. Action 1 also falls
        /// back to 0 with a 1 in 25 chance on each call.
        /// </summary>
        public void GetActionToDo(GameTime gt)
        {
            if (random.Next(50) == 1)
            {
                action = random.Next(3);
                if (action == prevAction)
                {
                    action++;
                    if (action > 2) action = 0;
                }
            }
            if (action == 1) if (random.Next(25) == 1) action = 0;
            prevAction = action;
            switch (action)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
            }

        }

        public override void Attack()
        {

        }

        /// <summary>
        /// Called once per update while isDashing, and each call steps to the next dashPoints
        /// sample. The charge animation plays while the counter is below a sixth of the sample
        /// count (10 for 61 samples). After that it plays a downward slash if the target is within
        /// 300 pixels horizontally and no more than 100 pixels above the start, and a horizontal
        /// slash otherwise.
        /// </summary>
        private void Dash()
        {
            // Relies on exact equality. The third segment starts on dest at t = 0, so the sample
            // at index 2 * numPoints is dest itself, and the next call ends the dash and hands
            // over to Teleport.
            if (position != dest) {

                this.sprite.Animation.mustAnimate = true;
                dashCountCatmull++;
                position = this.dashPoints[dashCountCatmull];
                if (dashCountCatmull < dashPoints.Length / 6) this.sprite.PlayAnimation(chargeAnimation);
                else if (Math.Abs(posStartWait.X - dest.X) < 300 && dest.Y > posStartWait.Y - 100) this.sprite.PlayAnimation(slashDownAnimation);
                else this.sprite.PlayAnimation(slashAnimation);
            }
            else
            {
                dashCountCatmull = 0;
                isDashing = false;
                this.maxTimeBeforeDash = random.Next(3, 5);
                isTeleporting = true;
                isTeleported = false;
                if (Math.Abs(posStartWait.X - dest.X) < 300 && dest.Y > posStartWait.Y - 100) this.sprite.PlayAnimation(slashDownAnimation);
                else this.sprite.PlayAnimation(slashAnimation);
            }
        }

        /// <summary>
        /// Death sequence, run by Update while isDying. For maxTimeToDie (5 seconds) it keeps enemy
        /// spheres off and spawns hit effects and sounds at random spots around the body, as
        /// LoseArmor does. Then it passes the death animation to cine, raises the position by 120
        /// pixels, marks the boss dead and beaten, and sets the achievement.
        /// </summary>
        private void Dies(Cinemation cine, AudioManager audio, GameTime gt) {
            this.isGettinHit = false;
            this.timeToDie += (float)gt.ElapsedGameTime.TotalSeconds; 
            if (this.timeToDie < this.maxTimeToDie) {
                foreach (Bullet b in this.Bullet) b.isActive = false;
                this.timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (this.timeToPutHitDieAnim < this.maxTimeToPutHitDieAnim) {
                    this.timeToPutHitDieAnim = 0.0f;
                    posHitDie.X = position.X - 180 + random.Next(50, 280);
                    posHitDie.Y = position.Y - 220 + random.Next(10, 380);
                    cine.Add(hitDieAnim,
                                posHitDie, new Vector2(0, 0), sprite, facing,
                                1.0f, Color.White, 0);
                    audio.PlaySound(this.hitDiesSoundInstance);
                }
            } else {
                cine.Add(deathAnimation, position, sprite, facing,
                                scale, deathColor, 0);
                position.Y = position.Y - 120;
                isActive = false;
                isDead = true;
                isBossBeaten = true;
                this.isDying = false;
                SteamAchievs.SetAchiev("SECOND_SON");
            }
        }

        /// <summary>
        /// Applies a hit from the box passed in. Ignored while hovering, spawning, dying or
        /// breaking armor. A hit subtracts damage and shows it times 10 in red. One call can start
        /// both the armor break and death; Update then runs the armor break first because it checks
        /// isLosingArmor before isDying.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isWaitingForPlayer || isSpawning || isDying || isLosingArmor) return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                this.isGettinHit = true;
                this.hitPoints -= damage;
                cine.Add(hitAnimation,
                        new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite,
                        facing,
                        1.0f, Color.White, 0);
                sHit.Clear();
                sHit.Append("-"); sHit.Append(damage * 10);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                // hasArmor is cleared here at once, so the break starts only on the first drop
                // below 250; LoseArmor plays the visual sequence.
                if (this.hitPoints < 250 && this.hasArmor)
                {
                    this.hasArmor = false;
                    isLosingArmor = true;
                    hitDieAnim = hitAnimation;
                }
                if (this.hitPoints <= 0 && this.isActive)
                {
                    this.isDying = true;
                    hitDieAnim = hitAnimation;
                }
            }
        }

        /// <summary>
        /// Checks each player weapon against CollisionBox, skipping any that is not active and
        /// ready or does not overlap. Non-passable weapons are switched off on contact. Score is
        /// the damage truncated to int times 10, doubled when kandar.hasQuadrifoglio is set: 2.7
        /// damage gives 20, or 40. A killing hit adds 8000 (16000 when doubled) and switches off
        /// the boss's spheres.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isWaitingForPlayer || isSpawning || isDying || isLosingArmor) return;
            foreach (Weapon a in lb)
            {
                if (!a.isActiveAndReady() ||!a.HitBox.Intersects(this.CollisionBox))
                {
                	continue; 
                }
                if (!a.isEnemyPassable)
                {
                    a.isActive = false;
                    
                }
                this.isGettinHit = true;
                this.hitPoints -= a.damage;
                if (this.hitPoints < 250 && this.hasArmor)
                {
                    this.hasArmor = false;
                    isLosingArmor = true;
                    hitDieAnim = a.bulletHitAnimation;
                }
                cine.Add(a.bulletHitAnimation, a.Position, a.sprite, this.facing, 1.0f, Color.White, 0);
                if (a.isEnemyPassable)
                {
                    if (a.hitPassableSoundInstance != null) audio.PlaySound(a.hitPassableSoundInstance);
                }
                else a.PlayHitSound(audio);
                if (a.damage > 0) { 
                    kandar.scorePoints += (int)a.damage * 10 * (kandar.hasQuadrifoglio == true ? 2 : 1);
                    sHit.Clear();
                    sHit.Append("-"); sHit.Append((int)a.damage * 10);
                    txtToDraw.Add(sHit, 1.5f, new Vector2(a.Position.X + (float)(a.directionX * 100), a.Position.Y - 20f), 5, Color.Red, true, a.facing, true);
                }
                // Later checks win, so cyan from armourWear 3 overrides light blue from an
                // electric weapon; Dies passes this color to the death animation.
                this.deathColor = Color.White;
                if (a.mustElectric) this.deathColor = Color.LightBlue;
                if (kandar.armourWear == 3) this.deathColor = Color.Cyan;
                if (this.hitPoints <= 0 && this.isActive)
                {
                    kandar.scorePoints += 8000 * (kandar.hasQuadrifoglio == true ? 2 : 1);
                    this.isDying = true;
                    hitDieAnim = a.bulletHitAnimation;
                    foreach (Weapon w in this.Bullet) w.isActive = false;
                }
            }
        }

        /// <summary>
        /// Ends the fight at once. It uses the same death animation, 120-pixel lift and flags as
        /// the end of Dies, but skips the dying delay and the achievement.
        /// </summary>
        public void Deactivate(Cinemation cine)
        {
            cine.Add(this.deathAnimation, this.position, this.sprite, this.facing,
                                this.scale, this.deathColor, 0);
            this.position.Y -= 120;
            this.isActive = false;
            this.isDead = true;
            this.isBossBeaten = true;
        }

        /// <summary>
        /// Leaves the hover state. With isWaitingForPlayer false and isDashing false,
        /// SetCatmullPoints builds the arena loop, which starts and ends at the current spot.
        /// </summary>
        public void StartFight()
        {
            this.isWaitingForPlayer = false;
            this.isFlying = true;
            posStartWait = position;
            this.SetCatmullPoints();
        }

        /// <summary>
        /// Per-frame driver. Facing is set toward the player first, with a 70-pixel bias, and again
        /// at the end because the boss has moved. In combat, player bullets are ignored while
        /// kandar.armourWear is 9, and contact with either box flags the player as hit. The armored
        /// boss counts toward its next dash, and the unarmored one toward its next volley every 1.5
        /// seconds.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (position.X + 70 < kandar.HitBox.X) facing = 1;
            else facing = -1;
            this.spriteimgView = this.sprite;
            this.posImage.X = this.position.X - 64;
            this.posImage.Y = this.position.Y - 128;
            // Records the current frame at half alpha for the afterimage trail every update,
            // whatever the state.
            this.imgView.Add(this.spriteimgView.Animation, this.Position, this.spriteimgView, this.spriteimgView.FrameIndex, this.facing, this.scale, new Color(255, 255, 255, 128), 0f, 0.1f, 0f);
            this.imgView.Update(gameTime);
            this.isGettinHit = false;
            if (isLosingArmor)
            {
                this.isDashing = false;
                this.isGettinHit = false;
                this.LoseArmor(gameTime, cine, audio);
            }
            else if (this.isDying)
            {
                this.isGettinHit = false;
                this.Dies(cine, audio, gameTime);
            }
            else if (this.isWaitingForPlayer)
            {
                    this.sprite.PlayAnimation(flyAnimation);
                this.Fly();
            }
            else if (this.isTeleporting)
            {

                this.Teleport(gameTime, kandar.cameraPos, kandar.RightFoot);
            }
            else
            {
                if (kandar.armourWear != 9) this.UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                this.UpdateWeapons(gameTime, cine, kandar);
                if (!kandar.isGettingHit) if (this.CollisionBox.Intersects(kandar.HitBox) || CollisionBoxArms.Intersects(kandar.HitBox)) kandar.isGettingHit = true;

                if (!this.hasArmor)
                {
                    if (!isShooting)
                    {
                        timeBeforeShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timeBeforeShot > this.maxTimeBeforeShot)
                        {
                            timeBeforeShot = 0.0f;
                            isShooting = true;
                        }
                    }
                }
                else
                {
                    if (!isDashing)
                    {
                        timeBeforeDash += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // Starts a dash from the current spot toward the player's foot position;
                        // the dash path is built now, and Dash starts following it in this same
                        // update.
                        if (timeBeforeDash > this.maxTimeBeforeDash)
                        {
                            timeBeforeDash = 0.0f;
                            isDashing = true;
                            posStartWait = position;
                            dest = kandar.RightFoot;
                            dashCountCatmull = 0;
                            SetCatmullPoints();
                        }
                    }
                }
                if (isDashing)
                {
                    Dash();
                }
                else
                {
                    if (isFlying && !isShooting)
                    {
                        this.sprite.PlayAnimation(flyAnimation);
                        this.Fly();
                    }
                    // The volley fires once, on the drop animation's fourth frame (FrameIndex 3).
                    // Shooting ends when the animation reports done past frame 6, and Fly keeps
                    // the boss on its loop in the meantime.
                    if (isShooting)
                    {
                        this.sprite.PlayAnimation(dropAnimation);
                        if (this.sprite.FrameIndex == 3)
                        {
                            if (!this.hasShot)
                            {
                                audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound2Instance);
                                this.ShootSphere(gameTime, cine, kandar.Position);
                                this.hasShot = true;
                            }
                        }
                        if (this.sprite.FrameIndex > 6 && this.sprite.bAnimationDone)
                        {
                            isShooting = false;
                            hasShot = false;
                        }
                        this.Fly();
                    }
                }

            
           if (position.X + 70 < kandar.HitBox.X) facing = 1;
            else facing = -1;
             }
        }
        /// <summary>
        /// Advances the boss's spheres. Each one counts down idleBeforeStart by one per update,
        /// then moves. While kandar.FamiglioBlackDemon is active it can destroy a sphere it
        /// touches, and any sphere touching the player flags a hit. A backwards sweep afterwards
        /// returns inactive spheres to the pool so ShootSphere can reuse them.
        /// </summary>
        private void UpdateWeapons(GameTime gameTime, Cinemation cine, Player kandar)
        {
            foreach (Weapon b in this.Bullet)
            {
                if (b.idleBeforeStart > 0) b.idleBeforeStart -= 1;
                else
                {
                    b.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    if (kandar.FamiglioBlackDemon.isActive)
                    {
                        if (b.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            b.isActive = false;
                            cine.Add(b.bulletHitAnimation, b.HitBoxPosition, b.sprite, this.direction, b.scale, Color.White, 0);
                        }
                    }
                    if (b.HitBox.Intersects(kandar.HitBox))
                    {
                        if (!kandar.isGettingHit) kandar.isGettingHit = true;
                    }
                }
            }
            for (int j = this.Bullet.Count - 1; j >= 0; --j)
            {
                if (!this.Bullet[j].isActive)
                {
                    this.offBullet.Add(this.Bullet[j]);
                    this.Bullet.RemoveAt(j);
                }
            }
        }

        /// <summary>
        /// Tells the caller this enemy has sprites for the additive pass, which DrawAdditiveWeapon
        /// draws.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return true;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            foreach (Bullet b in this.Bullet) b.Draw(sb, gameTime, isGameAnimatingSprites);
        }

        /// <summary>
        /// Draws the trail, the spheres and the body. While dying, teleporting or breaking armor,
        /// the body animation is frozen, except during an armor break past 2 seconds. In those
        /// states one draw in four is skipped at random, which makes the body flicker. The tint
        /// comes from status effects: random violet when poisoned, red when flamed, and when
        /// burning a green channel that rises by 18 per draw and wraps past 255 as a byte.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (this.sprite.Animation == null) return;
            if (!isDying && !isTeleporting) this.imgView.Draw(sb, gameTime, isGameAnimatingSprites);
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            Color c = Color.White;
            if (this.isGettinHit) c = this.deathColor;
            c = new Color(0,0,0,188);
            if (this.rockColor == Color.Orange) this.rockColor = Color.White;
            else this.rockColor = Color.Orange;
            foreach (Weapon b in this.Bullet)
            {
                b.Draw(sb, gameTime, isGameAnimatingSprites);
            }
            if (isDying || isTeleporting || isLosingArmor)
            {
                sprite.Animation.mustAnimate = false;
                if (this.isLosingArmor && this.timeToDie > 2.0f) {
                    sprite.Animation.mustAnimate = true;
                }
                c = Color.White;
                if (random.Next(4) == 1) return;
            }
            c = Color.White;
            if (this.isPoisoned)
            {
                deathColor = Color.DarkViolet;
                this.deathColor.R = (byte)random.Next(120, 155);
                this.deathColor.B = (byte)random.Next(180, 245);
                c = this.deathColor;
            }
            if (this.isFlamed) c = Color.Red;
            if (this.isBurning)
            {
                burnColor.G += 18;
                deathColor = this.burnColor;
                c = this.deathColor;
            }
            if (sprite.Animation == flyAnimation && direction != facing) {
                sprite.DrawInverseAnimation(gameTime, sb, position, 0, scale, flip, c, isGameAnimatingSprites);
            } else {
                // Clamps the frame index into 0 to FrameCount - 1 before drawing.
                if (sprite.FrameIndex < 0) sprite.FrameIndex = 0;
                if (sprite.FrameIndex > sprite.Animation.FrameCount - 1) sprite.FrameIndex = sprite.Animation.FrameCount - 1;
                sprite.Draw(gameTime, sb, position, 0, scale, flip, c, isGameAnimatingSprites);
            }

            // Gives the particle systems a camera in screen pixels: the view shifts the world by
            // the camera position, and the orthographic projection maps the viewport with Y
            // pointing down.
            GraphicsDevice graphicsDevice = sb.GraphicsDevice;
            Matrix view = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0f);
            Matrix projection = Matrix.CreateOrthographicOffCenter(0f, (float)graphicsDevice.Viewport.Width, (float)graphicsDevice.Viewport.Height, 0f, 0f, 1000f);
            for (int i = 0; i < fireParticles.Length; i++) fireParticles[i].SetCamera(view, projection);
        }
        /// <summary>
        /// Shared by all instances; it drives teleport spots, dash delays, effect positions and
        /// draw flicker.
        /// </summary>
        static Random random = new Random();
        static Random rnd = new Random();
    }
}
