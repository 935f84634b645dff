/*
 * Runs a ground enemy that patrols ledges, charges and claws the player at close range, and fires
 * one aimed projectile from mid range. Update is the per-frame entry. It moves the projectile and
 * checks its collisions, then handles black-hole pull, death and freeze. Next it applies player
 * weapon hits through UpdateBulletCollision and snaps to the ground through HandleCollisions.
 * Last, it chooses among charge, claw, shoot and walk through the isCharging, isHitting and
 * isShooting flags. LoadContent must run before startUp and Update, because it creates the
 * animations, sounds and the groundLocal tiles that HandleCollisions reads. Draw reads the same
 * flags and colour fields that Update sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    class Lupo : Enemy
    {
        /// <summary>
        /// Body animations, all assigned in LoadContent; the AnimationPlayer in sprite switches
        /// among them as the behaviour flags change.
        /// </summary>
        Animation normalWalkAnimation;
        Animation fireSpitAnimation;
        Animation clawAnimation;
        Animation fallAnimation;
        Animation deathAnimation;
        AnimationPlayer sprite;
        SoundEffect hitDiesSound;
        SoundEffectInstance hitDiesSoundInstance;
        /// <summary>
        /// Recomputed on every Draw from position and LeftFoot, so its stored value only matters
        /// within a single draw.
        /// </summary>
        Vector2 shadowPos = Vector2.Zero;

        AnimationPlayer shadowSprite;
        bool drawShadow;

        Animation spitAnimation;
        Animation spitHitAnimation;
        Animation spitMissAnimation;

        /// <summary>
        /// Behaviour timers in seconds, each compared against its max counterpart further down and
        /// reset to 0 when it fires.
        /// </summary>
        float timeBeforeShot = 0.0f;
        float timeBeforeCharge = 0.0f;
        float timeForCharge = 0.0f;
        /// <summary>
        /// Ground tiles kept by LoadContent, only those whose pointB.X lies in 6800..15300, so
        /// HandleCollisions scans just this stretch of the level.
        /// </summary>
        GroundTile[] groundLocal;

        /// <summary>
        /// vFrz and sFrz drive the shake near the end of a freeze. From startUp (-4, -1): on frame
        /// 1 vFrz becomes 4 and X moves +4, then sFrz becomes 1; frame 2 skips the move and sFrz
        /// returns to -1; frame 3 moves -4. The enemy jitters 4 px every other frame.
        /// </summary>
        float vFrz;
        float sFrz;

        SpriteEffects flip;

        int maxMoves;

        /// <summary>
        /// nowFall and prevFall detect the first airborne frame, which turns the enemy around in
        /// Update.
        /// </summary>
        bool nowFall = false;
        bool prevFall = false;

        /// <summary>
        /// At most one of these is set by Update's own transitions: starting a shot clears
        /// isCharging, and a charge only starts when isShooting is false.
        /// </summary>
        bool isCharging = false;
        bool isShooting = false;

        SoundEffect screamSound;
        SoundEffectInstance screamSoundInstance;

        /// <summary>
        /// A single reused projectile, so only one shot can be in flight; Shoot fires only while it
        /// is inactive.
        /// </summary>
        public Weapon spit = new Weapon();

        /// <summary>
        /// Durations in seconds: the interval between range checks for a shot, the wind-up before a
        /// charge, and how long a claw lasts.
        /// </summary>
        private float maxTimeBeforeShot = 2.0f;
        private float maxTimeBeforeCharge = 0.5f;
        private float maxTimeForCharge = 2.0f;

        private float rotation = 0;
        private float scale = 1;

        private bool wasShotActive = false;

        /// <summary>
        /// Scratch vector for Shoot, reused first as the aim offset and then as the muzzle point.
        /// </summary>
        Vector2 dest = new Vector2();

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector2 leftFoot = new Vector2();
        /// <summary>
        /// Feet sit at the bottom of the 200-px-tall frame, and their X offsets depend on facing.
        /// For position (1000,500) facing 1, the left foot is (1080,700) and the right is
        /// (1150,700); facing -1 gives (1060,700) and (1110,700). HandleCollisions uses this span
        /// to find ground.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                if (facing == 1)
                {
                    leftFoot.X = position.X + 80;
                    leftFoot.Y = position.Y + dim;
                    return leftFoot;
                }
                else
                {
                    leftFoot.X = position.X + 60;
                    leftFoot.Y = position.Y + dim;
                    return leftFoot;
                }
            }
        }

        public Vector2 rightFoot = new Vector2();
        public Vector2 RightFoot
        {
            get
            {
                if (facing == 1)
                {
                    rightFoot.X = position.X + 150;
                    rightFoot.Y = position.Y + dim;
                    return rightFoot;
                }
                else
                {
                    rightFoot.X = position.X + 110;
                    rightFoot.Y = position.Y + dim;
                    return rightFoot;
                }
            }
        }

        /// <summary>
        /// Vertical offset from position to the feet, matching Height.
        /// </summary>
        int dim = 200;
        public int Height
        {
            get { return 200; }
        }

        public Rectangle CollisionBoxToCompare
        {
            get { return CollisionBox; }
        }

        public Rectangle collisionBox = new Rectangle();
        /// <summary>
        /// A 120x200 box offset (34,27) from position, used for weapon hits, contact with the
        /// player and status-text placement.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 34;
                collisionBox.Y = (int)position.Y + 27;
                collisionBox.Width = 120;
                collisionBox.Height = 200;
                return collisionBox;
            }
        }

        /// <summary>
        /// A thin 120x10 strip starting 140 px below position.
        /// </summary>
        public Rectangle LowCollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 40;
                collisionBox.Y = (int)position.Y + 140;
                collisionBox.Width = 120;
                collisionBox.Height = 10;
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

        public Vector2 RightHead
        {
            get
            {
                // Width comes from the current animation's frame, so it changes with whichever
                // animation is playing.
                return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y);
            }
        }

        public Lupo()
        {
            sprite = new AnimationPlayer();
            sprite.PlayAnimation(normalWalkAnimation);
        }

        /// <summary>
        /// Both animation and sound creation happen here, so this must be called before Update or
        /// Draw. The miss animation is the same object as the hit animation, so a projectile shows
        /// the same break effect whether it hits or runs out.
        /// </summary>
        public void LoadContent(ContentManager cm, List<GroundTile> ground, Microsoft.Xna.Framework.Game game)
        {
            LoadAnimations(cm);

            normalWalkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Lupo/LupoWalk"), 0.1f, true);
            fallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Lupo/LupoFall"), 0.06f, true);
            fireSpitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Lupo/LupoRangeAttack"), 0.12f, true);
            clawAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Lupo/LupoAttack"), 0.08f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Lupo/LupoDeath"), 0.05f, false);

            spitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Lupo/Freccia"), 0.08f, true);
            spitHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Lupo/FrecciaRotta"), 0.08f, false);
            spitMissAnimation = spitHitAnimation;


            spit.isActive = false;

            sprite.PlayAnimation(normalWalkAnimation);

            hitDiesSound = cm.Load<SoundEffect>(@"Sounds/Enemies/Common/BigMonsterDieHitSound");
            hitDiesSoundInstance = hitDiesSound.CreateInstance();
            screamSound = cm.Load<SoundEffect>(@"Sounds/Enemies/Vari/Wolf");
            screamSoundInstance = screamSound.CreateInstance();

            // Tiles outside the 6800..15300 range are ignored for landing, so the enemy falls if
            // it leaves that stretch.
            groundLocal = ground.Where(i => i.pointB.X >= 6800 && i.pointB.X <= 15300).ToArray();
        }

        public override void Unloadcontent(Microsoft.Xna.Framework.Game game)
        {

        }

        public override void ShutSounds()
        {
            
        }

        /// <summary>
        /// Resets this enemy for a fresh spawn after the base StartUp call, which lets these values
        /// override whatever the base sets. It starts facing right with 100 hit points and a walk
        /// speed of 60 px per second, airborne until HandleCollisions finds ground.
        /// </summary>
        public void startUp()
        {
            StartUp();
            isEnemyActive = true;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            timeBeforeCharge = 0;
            timeForCharge = 0;
            rotation = 0;
            scale = 1;

            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            
            isEnemyActive = true;
            isDying = false;
            timeToDie = 0;
            timeToPutHitDieAnim = 0;
            isGettinHit = false;
            isFreezed = false;
            direction = 1;
            facing = direction;
            hitPoints = 100;
            isHitting = false;
            isOnGround = false;
            isSpawning = true;
            sprite.FrameIndex = 0;
            speed = 60;
            vFrz = -4;
            sFrz = -1;
            
        }

        /// <summary>
        /// Movement is frame-rate independent: at 1/60 s, 60 px/s moves 1 px, and poison halves
        /// that to 0.5 px. Wind multiplies the step by 0, but the walk animation still plays. Claw
        /// and charge own movement, so Walk returns without acting during either.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (isHitting || isCharging) return;
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (isPoisoned) velocity.X /= 2;
            position.X += velocity.X * direction * (isWinded ? 0 : 1);
            sprite.PlayAnimation(normalWalkAnimation);
        }

        public override void Attack()
        {
            sprite.PlayAnimation(clawAnimation);
        }

        /// <summary>
        /// The local speed of 240 px/s shadows the walk speed, and poison halves it to 120. The
        /// charge ends once the player is more than 600 px away. Within 300 px it switches to a
        /// claw if the player is left of X+140. For example, at X 1000 a player at 1100 triggers
        /// it, but one at 1200 does not.
        /// </summary>
        public void Charge(Player kandar, GameTime gameTime)
        {
            int speed = 240;
            if (isPoisoned) speed /= 2;
            position.X += (isWinded?0:1) * speed * direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Math.Abs(kandar.Position.X - Position.X) > 600)
                isCharging = false;
            if(Math.Abs(kandar.Position.X - Position.X) < 300)
                if(kandar.Position.X < Position.X + 140 && !isHitting)
                {
                    sprite.FrameIndex = 0;
                    isHitting = true;
                }
        }

        /// <summary>
        /// Shows ten times the raw damage as text. Killing requires isActive rather than
        /// isEnemyActive, unlike UpdateBulletCollision.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying) return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0f);
                sHit.Clear();
                sHit.Append("-" + damage*10);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                
                audio.PlaySound(hitSoundI);

                if (hitPoints <= 0 && isActive)
                {
                    isDying = true;
                    hitDieAnim = hitAnimation;
                }
            }
        }

        /// <summary>
        /// Tests every player weapon against CollisionBox. A non-passable weapon is spent on
        /// contact. Damage lands unless the enemy is clawing and the weapon faces the other way;
        /// block-passable and magic weapons always land. Otherwise the shot counts as blocked.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isDying) return;
            isFlamed = false;
            float damagePerFrame;
            foreach (Weapon w in lb)
            {
                if (w.isActiveAndReady() && w.HitBox.Intersects(CollisionBox))
                {
                    if(!w.isEnemyPassable)
                        w.isActive = false;
                    if (!isHitting || (isHitting && w.facing == facing) || w.isEnemyBlockPassable || w.isMagicWeapon)
                    {
                        isGettinHit = true;
                        damagePerFrame = w.damage;
                        // Damage is doubled for this armour kind before hit points are reduced.
                        if (w.armourKind == 7 /*veleno */) damagePerFrame *= 2f;
                        hitPoints -= damagePerFrame;
                        cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing, 1f, Color.White, 0f);
                        if (w.isEnemyPassable)
                        {
                            if (w.hitPassableSoundInstance != null)
                                audio.PlaySound(w.hitPassableSoundInstance);
                        }
                        else w.PlayHitSound(audio);

                        // The cast happens before the multiply, so 2.5 damage scores and shows 20,
                        // or 40 with hasQuadrifoglio.
                        if (damagePerFrame > 0f) { kandar.scorePoints += (int)damagePerFrame * 10 * (kandar.hasQuadrifoglio ? 2 : 1); sHit.Clear(); sHit.Append("-"+((int)damagePerFrame*10)); txtToDraw.Add(sHit, 1.5f, new Vector2(w.Position.X + w.directionX * 100, w.Position.Y - 20), 5f, Color.Red, true, w.facing, true); }
                        // The tint is rebuilt per hit, and later checks override earlier ones:
                        // flame or burn red beats electric light blue, which beats the armourWear
                        // 3 colour.
                        deathColor = Color.White;
                        if (w.mustElectric)
                            deathColor = Color.LightBlue;
                        if (kandar.armourWear == 3)
                        {
                            deathColor.R = 50;
                            deathColor.G = 250;
                            deathColor.B = 250;
                        }
                        isFlamed = false;
                        if (w.mustFlame)
                        {
                            isFlamed = true;
                            deathColor = Color.Red;
                        }
                        if (w.mustElectric)
                            deathColor = Color.LightBlue;
                        if (w.mustFlame)
                        {
                            isFlamed = true;
                            deathColor = Color.Red;
                        }
                        if (w.mustBurn)
                        {
                            // Status labels appear only when the status is newly applied, so
                            // repeated hits do not stack text.
                            if (!isBurning) { strEffect.Clear(); strEffect.Append("BURNING!"); txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width/2, w.Position.Y-40), 20, Color.Red, true, w.facing, true); }
                            isBurning = true;
                            isFlamed = true;
                            deathColor = Color.Red;
                        }
                        if (w.mustBleed)
                        {
                            if (!isBleeding) { strEffect.Clear(); strEffect.Append("BLEEDS!"); txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width/2, w.Position.Y-40), 20, Color.Red, true, w.facing, true); }
                            isBleeding = true;
                        }
                        if (w.mustPoison && !isPoisoned)
                        {
                            if (!isPoisoned) { strEffect.Clear(); strEffect.Append("POISONED!"); txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width/2, w.Position.Y-40), 20, Color.Violet, true, w.facing, true); }
                            isPoisoned = true;
                        }
                        // A freeze is not refreshed while already frozen, so repeated freezing
                        // hits do not extend it.
                        if (w.mustFreeze && !isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;
                            strEffect.Clear(); strEffect.Append("FROZEN!"); txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width/2, w.Position.Y-40), 20, Color.Blue, true, w.facing, true);
                        }
                        // The 500-point kill bonus is granted here, and this weapon's hit
                        // animation is kept for the death bursts in Dies.
                        if (hitPoints <= 0 && isEnemyActive)
                        {
                            kandar.scorePoints += 500 * (kandar.hasQuadrifoglio ? 2 : 1);
                            isDying = true;
                            hitDieAnim = w.bulletHitAnimation;
                        }
                    }
                    else
                    {
                        // Blocked shot: only weapons that were just spent show a miss effect, and
                        // passable ones pass through silently.
                        if (!w.isEnemyPassable)
                        {
                            cine.Add(w.bulletMissAnimation, w.Position, w.sprite, facing, 1f, Color.White, 0f);
                            if (w.isEnemyPassable)
                            {
                                w.PlayHitSound(audio);
                            }
                            else w.PlayMissSound(audio);
                        }
                    }

                }
            }
        }

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // The spawn flag lasts until the first Update after startUp.
            isSpawning = false;

            // Wind dissolves an in-flight projectile and lasts maxTimeToBeWinded seconds. This and
            // the proximity scream below run even when the player is before X 6800.
            if (isWinded)
            {
                if (spit.isActive)
                {
                    spit.isActive = false;
                    cine.Add(spit.bulletHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0f);
                }
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded)
                {
                    timeToBeWinded = 0;
                    isWinded = false;
                }
            }

            // The sound is requested on every frame while the player is within 100 px horizontally
            // and 250 px vertically.
            if (Math.Abs(kandar.HitBox.X - CollisionBox.X) < 100 && Math.Abs(kandar.HitBox.Y - CollisionBox.Y) < 250) audio.PlaySound(screamSoundInstance);

            // Every step below, including the projectile, stays idle until the player reaches X
            // 6800, the start of the groundLocal range.
            if (kandar.Position.X < 6800) return;
            // The projectile advances first, then can be removed in turn by the
            // FamiglioBlackDemon, by touching the player, or by a qualifying player weapon.
            // Touching the player only sets isGettingHit here.
            if (spit.isActive)
            {
                spit.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                if (spit.isActive && spit.bulletAnimation != null)
                {
                    if (kandar.FamiglioBlackDemon.isActive)
                    {
                        if (spit.HitBox.Intersects(kandar.FamiglioBlackDemon.HitBox))
                        {
                            kandar.FamiglioBlackDemon.isSlashingBullets = true;
                            spit.isActive = false;
                            cine.Add(spit.bulletHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0f);
                        }
                    }
                }
                if (spit.isActive)
                {
                    if (spit.HitBox.Intersects(kandar.HitBox) || spit.HitBox.Intersects(kandar.HeadHitBox))
                    {
                        spit.isActive = false;
                        kandar.isGettingHit = true;
                        cine.Add(spitHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0f);
                    }
                    foreach (Weapon w in lb)
                    {
                        // Only the listed weapon names and kinds can shoot the projectile down.
                        // When isMagiaVentoSpazzaExecuted is set, any weapon entry clears it
                        // without overlap.
                        if (kandar.isMagiaVentoSpazzaExecuted || (w.name == 5 && w.armourKind != 7 && w.armourKind != 5 && w.armourKind != 4 && w.armourKind != 8) || (w.name == 35/*s-sogno*/ || w.name == 33/*p-polvere*/ || w.name == 32/*m-meteora*/ || w.name == 40/*v-vita*/) || w.name == 643)
                        {
                            if (kandar.isMagiaVentoSpazzaExecuted || spit.HitBox.Intersects(w.HitBox))
                            {
                                spit.isActive = false;
                                cine.Add(spitHitAnimation, spit.HitBoxPosition, spit.sprite, direction, spit.scale, Color.White, 0f);
                            }
                        }
                    }
                }
            }

            // The object stays active until both the body and its projectile are gone, so a shot
            // in flight outlives its shooter.
            if (!isEnemyActive && !spit.isActive) isActive = false;

            // Pull toward blackHolePos along the straight line through both points: X steps 10 px
            // per frame and Y follows the line. For (0,0) toward (100,50), a is 0.5 and the next
            // position is (10,5). Overshoot snaps to the hole, and getting within 50 px
            // horizontally and 80 px vertically removes the enemy.
            if (isBlackHoled)
            {
                isGettinHit = false;
                float a = (kandar.blackHolePos.Y - Position.Y) / (kandar.blackHolePos.X - Position.X);
                float b = -Position.X * a + Position.Y;
                int d = -1;
                if (kandar.blackHolePos.X > Position.X) d = 1;
                position.X += 10 * d;
                position.Y = a * Position.X + b;
                if ((kandar.blackHolePos.X - position.X) * d <= 0) position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - Position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - Position.X) < 50)
                    isEnemyActive = false;
            }
            else
            {
                if (!isEnemyActive) return;

                if (isDying)
                {
                    Dies(cine, audio, gameTime);
                }
                else
                {
                    // The shake runs only in the last third of the freeze. The countdown is
                    // clamped at 0, and reaching 0 ends the freeze.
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
                        blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        if (freezeTime <= 0)
                            isFreezed = false;
                    }
                    // Hit colour and flag are cleared before collisions so they reflect only this
                    // frame's hits.
                    deathColor = Color.White;
                    isGettinHit = false;
                    UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                    // Body contact hurts the player unless the enemy is frozen or the player is
                    // invincible.
                    if (CollisionBoxToCompare.Intersects(kandar.HitBox) && !isFreezed && !kandar.isInvincible)
                    {
                        kandar.isGettingHit = true;
                    }
                    // Falling below Y 6400 removes the enemy.
                    if (position.Y > 6400)
                        isActive = false;
                    HandleCollisions(groundLocal);
                    if (!isFreezed)
                    {
                        // The shot timer only counts while the enemy is idle of projectile, claw,
                        // wind and poison. Every 2 s it checks range: 180..500 px horizontally and
                        // under 450 px vertically. A shot then takes priority over a charge.
                        if (!spit.isActive && !isHitting && !isWinded && !isPoisoned)
                        {
                            timeBeforeShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                            if (timeBeforeShot > maxTimeBeforeShot)
                            {
                                timeBeforeShot = 0;
                                if (Math.Abs(kandar.Position.X - position.X) > 180 && Math.Abs(kandar.Position.X - position.X) < 500 && Math.Abs(kandar.Position.Y - position.Y) < 450)
                                    if (!isShooting)
                                    {
                                        isCharging = false;
                                        isShooting = true;
                                    }
                            }
                        }
                        // Airborne: drops 5 px per frame using the walk animation on the first
                        // frame and the fall animation afterwards. On that first frame it also
                        // steps back 10 px and reverses, so walking off a ledge turns it around
                        // instead of falling, as long as the step lands back on ground.
                        if (!isOnGround)
                        {
                            nowFall = true;
                            position.Y += 5f;
                            sprite.PlayAnimation(normalWalkAnimation);
                            if (prevFall) sprite.PlayAnimation(fallAnimation);
                            if (prevFall != nowFall)
                            {
                                position.X -= 10 * direction;
                                direction *= -1;
                                facing *= -1;
                            }
                            prevFall = nowFall;
                        }
                        else
                        {
                            nowFall = false;
                            prevFall = nowFall;
                            // Wind-up: once the player is within 400 px horizontally and 280 px
                            // vertically of an idle enemy for over 0.5 s, it charges toward the
                            // player's side.
                            if (Math.Abs(kandar.Position.X - Position.X) <= 400 && Math.Abs(kandar.HitBox.Y - CollisionBox.Y) < 280 && !isHitting && !isCharging && !isShooting)
                            {
                                timeBeforeCharge += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                if (timeBeforeCharge > maxTimeBeforeCharge)
                                {
                                    isCharging = true;
                                    timeBeforeCharge = 0;
                                    direction = 1;
                                    if (kandar.Position.X < position.X) direction = -1;
                                    facing = direction;
                                }
                            }
                            if (isCharging)
                                Charge(kandar, gameTime);
                            // The claw lasts just over 2 s, counted by timeForCharge, then both
                            // claw and charge end together, returning to walking.
                            if (isHitting)
                            {
                                Attack();
                                timeForCharge += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                if (timeForCharge > maxTimeForCharge)
                                {
                                    timeForCharge = 0;
                                    isHitting = false;
                                    isCharging = false;
                                }
                            }
                            // Shooting can span several frames, because Shoot waits for the fire
                            // animation to pass frame 9 and only then clears isShooting.
                            if (isShooting)
                                Shoot(kandar, gameTime, cine, audio);
                            if (!isCharging && !isHitting && !isShooting)
                                Walk(gameTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns toward the player and plays the fire animation, launching only after frame index 9
        /// so the projectile leaves mid-animation. The aim is the player's hitbox centre shifted by
        /// (-60,-90), taken relative to the projectile's hitbox (plus 40 vertically). Signs become
        /// directionX and directionY, and both axes are scaled by 3. For a hitbox at (1000,500) and
        /// a player centre at (1400,700), dest is (340,70) and becomes (1020,210).
        /// </summary>
        public void Shoot(Player kandar, GameTime gameTime, Cinemation cine, AudioManager audio)
        {
            direction = 1;
            if (kandar.Position.X < position.X) direction = -1;
            facing = direction;
            sprite.PlayAnimation(fireSpitAnimation);
            if (sprite.FrameIndex > 9)
            {
                if (!spit.isActive)
                {
                    sprite.FrameIndex = 0;
                    spit.bulletAnimation = spitAnimation;
                    spit.bulletHitAnimation = spitHitAnimation;
                    spit.bulletMissAnimation = spitMissAnimation;
                    spit.mustDrawMissWhenEndsPath = true;
                    spit.mustDrawMissWhenEndsTTL = true;
                    spit.StartUp(position);
                    spit.speed = 16f;
                    spit.scale = 1.21f;
                    spit.isRotatingFollowingAim = true;
                    spit.isRotatingPerSe = false;
                    spit.marginLeft = -10;
                    spit.marginTop = -10;
                    spit.marginRight = 20;
                    spit.marginBottom = 20;
                    spit.rotationDegree = 0.2f;
                    dest.X = kandar.HitBox.Center.X - 60;
                    dest.Y = kandar.HitBox.Center.Y - 90;
                    dest.X -= spit.HitBox.X;
                    dest.Y -= spit.HitBox.Y + 40;
                    if (dest.X < 0) spit.directionX = -1; else spit.directionX = 1;
                    if (dest.Y < 0) spit.directionY = -1; else spit.directionY = 1;
                    dest.X = Math.Abs(dest.X) * 3;
                    dest.Y *= 3;
                    spit.loadTraiettoria(dest, spit.directionX, 0);
                    spit.isActive = true;
                    spit.sprite.PlayAnimation(spitAnimation);
                    // Launch point is 100 px right and 80 px down from the enemy's position,
                    // whichever way it faces.
                    dest.X = position.X + 100;
                    dest.Y = position.Y + 80;
                    spit.Shoot(dest, direction, 0);
                    spit.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);
                    isShooting = false;
                    audio.PlaySound(WeaponAudioManager.CommonEnemyBulletSound3Instance);
                }
            }
        }

        /// <summary>
        /// Strict overlap test: rectangles that only share an edge do not collide.
        /// </summary>
        bool collide(Rectangle r1, Rectangle r2)
        {
            return r1.X < r2.X + r2.Width && r2.X < r1.X + r1.Width && r1.Y < r2.Y + r2.Height && r2.Y < r1.Y + r1.Height;
        }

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
        /// Reset isOnGround first, so a frame with no matching tile leaves the enemy falling.
        /// Candidate tiles overlap the feet horizontally. For each, the slope line is evaluated at
        /// LeftFoot.X, and the feet must be within 50 px above or below it. The position is then
        /// snapped so the feet rest on the line, stopping at the first landing.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            isOnGround = false;
            var validGT = ground.Where(u => u.pointA.X >= LeftFoot.X && u.pointA.X <= RightFoot.X || u.pointA.X <= LeftFoot.X && u.pointB.X >= RightFoot.X || u.pointB.X <= RightFoot.X && u.pointB.X >= LeftFoot.X);
            foreach (GroundTile gt in validGT)
            {
                float m = (gt.pointB.Y - gt.pointA.Y) / (gt.pointB.X - gt.pointA.X);
                if (LeftFoot.Y >= (float)Math.Round(gt.pointA.Y + m * (LeftFoot.X - gt.pointA.X)) && LeftFoot.Y <= (float)Math.Round(gt.pointA.Y + m * (LeftFoot.X - gt.pointA.X)) + 50 || 
                    LeftFoot.Y <= (float)Math.Round(gt.pointA.Y + m * (LeftFoot.X - gt.pointA.X)) && LeftFoot.Y >= (float)Math.Round(gt.pointA.Y + m * (LeftFoot.X - gt.pointA.X) - 50))
                {
                    // Accepted placements: feet entirely on the tile, feet running off its right
                    // end, or feet hanging past its left end onto a gentle slope (|m| at most
                    // 0.5).
                    if (LeftFoot.X < gt.pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > gt.pointA.X && RightFoot.X <= gt.pointB.X ||
                        LeftFoot.X >= gt.pointA.X && LeftFoot.X <= gt.pointB.X && RightFoot.X >= gt.pointB.X || LeftFoot.X >= gt.pointA.X && RightFoot.X <= gt.pointB.X)
                    {
                        Velocity = new Vector2(velocity.X, 0);
                        drawShadow = true;
                        // The shadow is hidden when the feet overhang the open end of a first or
                        // last segment, or when the tile disables shadows.
                        if (gt.isFirstSegment && LeftFoot.X < gt.pointA.X && Math.Abs(m) <= 0.5f && RightFoot.X > gt.pointA.X && RightFoot.X <= gt.pointB.X ||
                            gt.isLastSegment && (LeftFoot.X >= gt.pointA.X && LeftFoot.X <= gt.pointB.X && RightFoot.X >= gt.pointB.X)) drawShadow = false;
                        if (!gt.drawShadow) drawShadow = false;
                        // Steep short segments (rise over 200, run under 150) are never landed on,
                        // so the loop moves on to the next tile.
                        if (gt.pointB.Y - gt.pointA.Y > 200 && gt.pointB.X - gt.pointA.X < 150);
                        else
                        {
                            // Example: tile (0,700)-(400,700), position (100,480) facing 1 puts
                            // LeftFoot at (180,680). That is within 50 px of 700, so Y snaps to
                            // 700-200=500. Flat tiles use pointA.Y directly, avoiding rounding
                            // drift.
                            Position = new Vector2(Position.X, gt.pointA.Y + m * (LeftFoot.X - gt.pointA.X) - Height);
                            if (gt.pointA.Y == gt.pointB.Y) position.Y = gt.pointA.Y - Height;
                            isOnGround = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all instances for death-burst placement and the draw blink.
        /// </summary>
        static Random n = new Random();
        Vector2 posHitDie = new Vector2();
        Animation hitDieAnim;
        float timeToDie;
        float timeToPutHitDieAnim;
        float maxTimeToDie = 0.8f;
        float maxTimeToPutHitDieAnim = 0.025f;
        /// <summary>
        /// For 0.8 s, bursts of the killing hit animation appear every 0.025 s at random offsets (X
        /// -50..139, Y -10..229), each with the hit sound. At 60 fps the timer passes 0.025 every
        /// second frame, giving about 24 bursts. After that, the death animation plays and the
        /// enemy deactivates, releasing a bonus with factor 5.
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
                    posHitDie.X = position.X + n.Next(-50, 140);
                    posHitDie.Y = position.Y + n.Next(-10, 230);
                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1f, Color.White, 0f);
                    audio.PlaySound(hitDiesSoundInstance);
                }
            }
            else
            {
                cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1f, deathColor, 0f);
                isEnemyActive = false;
                mustReleaseBonus = true; bonusFactor = 5;
                timeToDie = 0;
            }
        }

        public override bool hasAdditiveWeapons() { return false; }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) { }

        /// <summary>
        /// Draws the shadow at 30% height in translucent black (alpha 88), then the body tinted by
        /// state. While dying, the animation is frozen in place and each frame has a 1-in-4 chance
        /// of being skipped, producing a blink.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            Color c = new Color(0, 0, 0, 88);
            Rectangle r = new Rectangle(sprite.FrameIndex * sprite.Animation.Texture.Height, 0, sprite.Animation.Texture.Height, sprite.Animation.Texture.Height);
            bool mustDraw = true;

            if (isEnemyActive)
            {
                if (isDying) { sprite.Animation.mustAnimate = false; c = deathColor; if ((n.Next(4) == 1)) mustDraw = false; }

                if (mustDraw)
                {
                    shadowPos.X = position.X + 50 - 10 * direction;
                    shadowPos.Y = LeftFoot.Y - 20;
                    shadowSprite.PlayAnimation(Art.ShadowAnimation);
                    shadowSprite.Animation.mustAnimate = true;
                    if (drawShadow) if (!isBlackHoled) shadowSprite.Draw(gameTime, sb, shadowPos, Vector2.Zero, 0.0f, new Vector2(1f, 0.3f), SpriteEffects.None, c, isGameAnimatingSprites);

                    c = Color.White;

                    if (isGettinHit || isFreezed)
                        c = deathColor;
                    // Frozen enemies are drawn cyan on a paused frame and the method returns here.
                    if (isFreezed) { sprite.Animation.mustAnimate = false; sprite.Draw(gameTime, sb, position, 0f, 1f, flip, Color.Cyan, isGameAnimatingSprites); return; }
                }

                if (!isDying)
                    sprite.Animation.mustAnimate = true;

                if (spit.isActive)
                    spit.Draw(sb, gameTime, isGameAnimatingSprites);

                // Black-hole pull shrinks the sprite by 0.005 per draw and spins it one radian per
                // draw.
                if (isBlackHoled)
                {
                    if (scale > 0) scale -= 0.005f;
                    rotation++;
                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, c, isGameAnimatingSprites);
                }
                else
                {
                    // Later tints win: burning over flamed over poisoned. Poison picks a fresh
                    // random violet each frame, while burning raises burnColor's green byte by 18
                    // per draw, wrapping past 255.
                    if (isPoisoned)
                    {
                        deathColor = Color.DarkViolet;
                        deathColor.R = (byte)(n.Next(120, 155));
                        deathColor.B = (byte)(n.Next(180, 245));
                        c = deathColor;
                    }
                    if (isFlamed) c = Color.Red;
                    if (isBurning)
                    {
                        burnColor.G += 18;
                        deathColor = burnColor;
                        c = deathColor;
                    }
                    sprite.Draw(gameTime, sb, position, 0f, 1f, flip, c, isGameAnimatingSprites);
                }
            }
        }
    }
}
