/*
 * A ground-dwelling enemy that waits a random time, emerges from the floor, then patrols on sloped
 * ground tiles, thrusts an extending arm at a nearby player and takes damage from weapons and a
 * familiar. The constructor fills the arm-reach table, LoadContent loads art, sound and the local
 * ground, and startUp resets the per-spawn state before each reuse. Each frame Update picks one
 * mode: black-hole pull, wind drift, the Spawn sequence, or live behaviour (freeze shake, attack
 * trigger, hit checks, ground snapping, walking, wall bounce). Draw reads the same flags
 * (isSpawning, canDraw, isHitting, attackPhase, isFreezed and the rest) to choose tint, pose and
 * whether the arm and shadow appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    class Driade : Enemy
    {
        /// <summary>
        /// Used by HandleCollisions to place the sprite's top so its feet sit on the ground line;
        /// it holds the same value as dim, which the foot points use.
        /// </summary>
        public Int32 Height => 187;
        public Animation spawnAnimation;
        public Animation walkAnimation;
        public Animation fallAnimation;
        public Animation attackAnimation;
        public Animation attackAnimation2;
        public Animation attackAnimation3;
        public Animation upAnimation;
        public Animation deathAnimation;
        public Animation attackBraccioAnimation;
        /// <summary>
        /// sprite plays the body, spriteBullet plays the extending arm; HitBoxArm reads
        /// spriteBullet's frame, not the body's.
        /// </summary>
        public AnimationPlayer sprite, spriteBullet;
        /// <summary>
        /// Draw adds elapsed seconds to timeBeforeDrawSpawn while spawning and skips one frame each
        /// time it reaches this value, which makes the emerging body flicker.
        /// </summary>
        private float maxTimeBeforeDrawSpawn = 0.1f;
        private float timeBeforeDrawSpawn;
        /// <summary>
        /// Stays false until Spawn's waiting period ends; Draw renders nothing before then.
        /// </summary>
        private bool canDraw = false;
        private bool isAttacking = false;
        /// <summary>
        /// Set when the born sound plays near the player or when the spawn sequence finishes;
        /// UpdateFamiglioCollision ignores hits until it is true.
        /// </summary>
        private bool hasPlayedSpawn = false;
        /// <summary>
        /// Horizontal reach in pixels of the arm for each spriteBullet frame, indexed by
        /// FrameIndex.
        /// </summary>
        public float[] frameArmWidth;
        /// <summary>
        /// Seconds spent underground so far; Spawn compares it with RandomGen.
        /// </summary>
        public float timeToSpawn;
        /// <summary>
        /// Counted down in Update once spawning has finished and redrawn from GenerateNextSpawn.
        /// </summary>
        public float timeToNextSpawn;

        public SoundEffect driadeBornSound,driadeAttackSound;
        public SoundEffectInstance driadeBornSoundInstance,driadeAttackInstance;

        /// <summary>
        /// Vertical offset from position to the feet.
        /// </summary>
        private int dim = 187;
        private SpriteEffects flip;
        /// <summary>
        /// Counts Walk calls; past 300 the patrol direction reverses.
        /// </summary>
        private Int32 maxMoves;

        public Int32 spawnPointNumber;

        private Single rotation = 0.0f, scale = 1.0f;
        private Vector2 shadowPos = Vector2.Zero;
        /// <summary>
        /// Seconds to wait before emerging, drawn in startUp.
        /// </summary>
        private float RandomGen;
        private float vSpd;
        private float hSpd;
        private AnimationPlayer shadowSprite;
        /// <summary>
        /// vFrz is the shake step in pixels and sFrz an on/off toggle, both used for the freeze
        /// jitter in Update.
        /// </summary>
        private float vFrz;
        private float sFrz;
        /// <summary>
        /// Only tiles whose pointA.X is below 19150; HandleCollisions uses this list instead of the
        /// ground passed to Update.
        /// </summary>
        public GroundTile[] groundLocal;
        /// <summary>
        /// A strip 26 px tall, 70 px below PositionArm, as wide as the current arm frame. With
        /// direction 1 and Position.X 1000, PositionArm.X is 1190, so at frame 6 (235 px) it spans
        /// 1110 to 1345; with direction -1, PositionArm.X is 850 and the right edge stays at 1090
        /// while the strip grows leftward to 855.
        /// </summary>
        public Rectangle HitBoxArm
        {
            get
            {
                if (direction == 1)
                {
                    hitBoxArm.X = (int)PositionArm.X - 80;
                    hitBoxArm.Y = (int)PositionArm.Y + 70;
                    hitBoxArm.Width = (int)frameArmWidth[spriteBullet.FrameIndex];
                    hitBoxArm.Height = 26;
                }
                else
                {
                    hitBoxArm.X = (int)PositionArm.X + 240 - (int)frameArmWidth[spriteBullet.FrameIndex];
                    hitBoxArm.Y = (int)PositionArm.Y + 70;
                    hitBoxArm.Width = (int)frameArmWidth[spriteBullet.FrameIndex];
                    hitBoxArm.Height = 26;
                }
                return hitBoxArm;
            }
        }
        public Vector2 Position { get => position; set => position = value; }
        /// <summary>
        /// Where spriteBullet is drawn: 190 px to the right of the body when facing right, 150 px
        /// to the left otherwise, 10 px down.
        /// </summary>
        public Vector2 PositionArm
        {
            get
            {
                if (direction == 1)
                {
                    positionArm.X = Position.X + 190;
                    positionArm.Y = Position.Y + 10;
                }
                else
                {
                    positionArm.X = Position.X-150;
                    positionArm.Y = Position.Y + 10;
                }
                return positionArm;
            }
        }
        /// <summary>
        /// Foot points at the bottom of the sprite (position.Y + dim); HandleCollisions uses both
        /// to pick tiles and test height. Facing right at X 1000 the feet are 1110 and 1186; facing
        /// left they are 1080 and 1126.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                if (direction == 1)
                {
                    leftFoot.X = position.X + 110;
                    leftFoot.Y = position.Y + dim;
                }
                else
                {
                    leftFoot.X = position.X + 80;
                    leftFoot.Y = position.Y + dim;
                }
                return leftFoot;
            }
        }
        public Vector2 RightFoot
        {
            get
            {
                if (direction == 1)
                {
                    rightFoot.X = position.X  + 140 + 46; //140 + width
                    rightFoot.Y = position.Y + dim;
                }
                else
                {
                    rightFoot.X = position.X + 80 + 46;
                    rightFoot.Y = position.Y + dim;
                }
                return rightFoot;
            }
        }
        /// <summary>
        /// A fixed 46 by 145 box offset 80, 45 from position, independent of direction; used for
        /// weapon hits, wall tests and body contact with the player.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 80;
                collisionBox.Y = (int)position.Y + 45;
                collisionBox.Width = 46;
                collisionBox.Height = 145;
                return collisionBox;
            }
        }
        public Vector2 LeftHead => position;
        /// <summary>
        /// The top-right corner depends on the width of the current body animation frame.
        /// </summary>
        public Vector2 RightHead
        {
            get
            {
                rightHead.X = position.X + sprite.Animation.RealFrameWidth;
                rightHead.Y = position.Y;
                return rightHead;
            }
        }
        /// <summary>
        /// Backing values reused by the property getters, which overwrite them and return them by
        /// value.
        /// </summary>
        private Rectangle hitBoxArm = new Rectangle();
        private Vector2 positionArm = new Vector2();
        private Vector2 leftFoot = new Vector2();
        private Vector2 rightFoot = new Vector2();
        private Rectangle collisionBox = new Rectangle();
        private Vector2 rightHead = new Vector2();

        /// <summary>
        /// Step of the three-phase Attack sequence; startUp resets it, and so does Attack when the
        /// sequence finishes.
        /// </summary>
        private Int32 attackPhase = 0;
        /// <summary>
        /// Where a weapon's hit animation is spawned, at the weapon's leading edge.
        /// </summary>
        private Vector2 posAnimBullet = Vector2.Zero;

        /// <summary>
        /// Scratch list of candidate tiles, rebuilt on every HandleCollisions call.
        /// </summary>
        private List<GroundTile> grToCheck = new List<GroundTile>(10);
        /// <summary>
        /// Pivot used when the body spins while winded.
        /// </summary>
        private Vector2 origin = new Vector2(94f, 109f);

        public Driade()
        {
            sprite = new AnimationPlayer();
            spriteBullet = new AnimationPlayer();
            isInCycle = true;
            // Reach rises from 0 to 235 at frame 6 and falls back to 0 at frame 11, so the arm
            // hits nothing at the start and end of the thrust.
            frameArmWidth = new float[12];
            frameArmWidth[0] = 0;
            frameArmWidth[1] = 128;
            frameArmWidth[2] = 150;
            frameArmWidth[3] = 165;
            frameArmWidth[4] = 185;
            frameArmWidth[5] = 220;
            frameArmWidth[6] = 235;
            frameArmWidth[7] = 220;
            frameArmWidth[8] = 185;
            frameArmWidth[9] = 165;
            frameArmWidth[10] = 150;
            frameArmWidth[11] = 0;
            spawnPointNumber = -1;
            timeToNextSpawn = 2;
        }
        /// <summary>
        /// Must run before Update or Draw, since those use the animations, sound instances, shadow
        /// and groundLocal set here.
        /// </summary>
        public void LoadContent(ContentManager cm, ref GroundTile[] ground)
        {
            LoadAnimations(cm);
            spawnAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Driade/Driade_New_Spawn"), 0.15f, false);
            upAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Driade/Driade_Up"), 0.06f, false);
            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Driade/Driade_Walk"), 0.15f, true);
            fallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Driade/Driade_Fall"), 0.2f, true);
            attackAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Driade/Driade_Attack"), 0.18f, false);
            attackAnimation2 = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Driade/Driade_Attack2"), 0.08f, false);
            attackAnimation3 = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Driade/Driade_Attack3"), 0.08f, false);
            attackBraccioAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Driade/Driade_Attack_Braccio"), 0.08f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Driade/Driade_Death"), 0.1f, false);
            driadeBornSound = cm.Load<SoundEffect>("Sounds/Enemies/Driade/Driade_Born_Sound");
            driadeAttackSound = cm.Load<SoundEffect>("Sounds/Enemies/Driade/Driade_Attack_Sound");
            // Single instances are kept so that checkForStopAnimation can query and stop the same
            // playing sound.
            driadeBornSoundInstance = driadeBornSound.CreateInstance();
            driadeAttackInstance = driadeAttackSound.CreateInstance();

            shadowSprite.Animation = Art.ShadowAnimation;

            // The ground array is only read here; the filtered copy is what HandleCollisions
            // checks.
            groundLocal = ground
                .Where(item => item.pointA.X < 19150).ToArray();
        }
        public override void Unloadcontent(Game game)
        {
        }

        /// <summary>
        /// Resets all per-spawn state so one object can be reused. zorder is 0 or 1 with even odds,
        /// since n.Next(2) returns 0 or 1. Hit points are 30, lowered to 20 on Easy, raised to 40
        /// on Hard and above. RandomGen and timeToNextSpawn are drawn separately, so they usually
        /// differ.
        /// </summary>
        public void startUp(Difficulty difficulty)
        {
            StartUp();
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            timeBeforeDrawSpawn = 0f;
            zorder = 0;
            if (n.Next(2) == 0)
                zorder = 1;
            scale = 1.0f;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            attackPhase = 0;
            bonusFactor = 4;
            vFrz = -4f;
            sFrz = -1f;
            facing = direction;
            rotation = 0;
            hitPoints = 30;
            if (difficulty == Difficulty.Easy) hitPoints = 20;
            if (difficulty >= Difficulty.Hard) hitPoints = 40;
            isHitting = false;
            isOnGround = false;
            isSpawning = true;
            sprite.FrameIndex = 0;
            spriteBullet.FrameIndex = 0;
            RandomGen = GenerateNextSpawn(difficulty);
            timeToSpawn = 0;
            timeToNextSpawn = GenerateNextSpawn(difficulty);
            canDraw = false;
            hasPlayedSpawn = false;
        }
        /// <summary>
        /// Moves by Velocity.X times direction times elapsed seconds; poison forces 50 px/s, so at
        /// 60 fps a poisoned Driade moves about 0.83 px per frame. After the first cycle, maxMoves
        /// reaches 301 once every 301 calls, and that call flips both direction and facing.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if (maxMoves > 300)
            {
                direction *= -1;
                facing *= -1;
                maxMoves = 0;
            }
            maxMoves++;
            Single v = isPoisoned == false ? Velocity.X : 50f;
            position.X += v * direction * (Single)gameTime.ElapsedGameTime.TotalSeconds;
            sprite.PlayAnimation(walkAnimation);
        }
        /// <summary>
        /// One generator shared by every Driade, seeded from the clock.
        /// </summary>
        private static Random n = new Random((Int32)DateTime.Now.Ticks);
        /// <summary>
        /// Random.Next excludes its upper bound, so Normal yields whole seconds 3 to 7, Easy 4 to 9
        /// and Hard 1 to 2; any difficulty above Hard gets the Normal range.
        /// </summary>
        public float GenerateNextSpawn(Difficulty diff)
        {
            float v = n.Next(3, 8);
            if (diff == Difficulty.Easy) v = n.Next(4, 10);
            if (diff == Difficulty.Hard) v = n.Next(1, 3);
            return v;
        }
        /// <summary>
        /// While timeToSpawn is below RandomGen, the body is held on frame 0 of spawnAnimation and
        /// stays undrawn. After that, canDraw is set and spawnAnimation runs until frame 6, then
        /// upAnimation takes over. When upAnimation reaches frame 11, spawning ends. With RandomGen
        /// 5, the Driade stays hidden for about five seconds of game time.
        /// </summary>
        public void Spawn(GameTime gm, Difficulty difficulty)
        {
            if(timeToSpawn < RandomGen)
            {
                timeToSpawn += (Single)gm.ElapsedGameTime.TotalSeconds;
                sprite.Animation = spawnAnimation;
                sprite.FrameIndex = 0;
            }
            else
            {
                canDraw = true;
                if(sprite.Animation == spawnAnimation && sprite.FrameIndex >= 6)
                {
                    sprite.PlayAnimation(upAnimation);
                }
                if(sprite.Animation == upAnimation && sprite.FrameIndex >= 11)
                {
                    isSpawning = false;
                    hasPlayedSpawn = true;
                    timeToNextSpawn = GenerateNextSpawn(difficulty);
                }
                else if(sprite.Animation != upAnimation)
                    sprite.PlayAnimation(spawnAnimation);
            }
        }
        public override void ShutSounds()
        {
        }
        /// <summary>
        /// Called every frame while isHitting. Phase 0 plays attackAnimation until the body is on
        /// its last frame (and at least frame 3), then starts the arm on spriteBullet from frame 0.
        /// Phase 1 holds attackAnimation2 while the arm extends until arm frame 11, whose reach is
        /// 0. Phase 2 replays attackAnimation to frame 2, then clears isHitting so Update lets the
        /// Driade walk again.
        /// </summary>
        public override void Attack()
        {
            //1° PHASE: FIRST ARM ANIMATION, SECOND "CLOSED MOUTH" ARM OUT
            if (attackPhase == 0)
            {
                sprite.PlayAnimation(attackAnimation);
                if (sprite.FrameIndex >= 3 && checkForStopAnimation(attackAnimation))
                {
                    spriteBullet.FrameIndex = 0;
                    spriteBullet.PlayAnimation(attackBraccioAnimation);
                    attackPhase++;
                }
            }
            else if (attackPhase == 1)
            {
                sprite.PlayAnimation(attackAnimation2);
                // Draw shows the arm only during phase 1, so the thrust is visible exactly while
                // this phase runs.
                if (spriteBullet.FrameIndex >= 11)
                {
                    spriteBullet.FrameIndex = 0;
                    attackPhase++;
                }
            }
            else if (attackPhase == 2)
            {
                sprite.PlayAnimation(attackAnimation);
                if (sprite.FrameIndex >= 2)
                {
                    attackPhase = 0;
                    isHitting = false;
                }
            }
        }
        /// <summary>
        /// Hits from the familiar are ignored while inactive, spawning or before hasPlayedSpawn.
        /// The shown number is damage times 10, so damage 3 displays "-30". A kill here plays the
        /// death animation and deactivates without score or bonus.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, Int32 damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isActive == false || isSpawning == true || hasPlayedSpawn == false)
                return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {

                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0.0f);
                // The shared text buffer is cleared and refilled on each hit.
                sHit.Clear();
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                if (hitPoints <= 0)
                {
                    cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1, Color.White, 0);
                    isActive = false;
                }
            }
        }
        /// <summary>
        /// Weapons can hit once spawning has passed body frame 5 or spawning is over. Each active,
        /// ready weapon overlapping CollisionBox deals its damage, doubled for armourKind 3. Score
        /// is the truncated damage times 10, doubled with hasQuadrifoglio: damage 1.5 gives 10
        /// points, or 20 with the bonus.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Cleared on every call, so the flame tint lasts only on frames with a flaming hit.
            isFlamed = false;
            if (isSpawning == false || (isSpawning == true && sprite.FrameIndex > 5))
            #region
            {
                foreach (Weapon b in lb)
                {
                    posAnimBullet.X = b.HitBox.X;
                    posAnimBullet.Y = b.HitBox.Y;
                    // A weapon facing right puts the hit animation on the right edge of its box.
                    if (b.facing == 1)
                        posAnimBullet.X += b.HitBox.Width;
                    if (b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox))
                    {
                        // Non-passable weapons are consumed by the hit; passable ones keep going
                        // and can hit other enemies.
                        if (b.isEnemyPassable == false) b.isActive = false;
                        isGettinHit = true;
                        float actualDamage = b.damage;
                        if (b.armourKind == 3)
                        {
                            actualDamage *= 2f;
                        }
                        hitPoints -= actualDamage;
                        cine.Add(b.bulletHitAnimation, posAnimBullet, b.sprite, facing, b.scale, Color.White, 0f);
                        if (b.isEnemyPassable == true)
                        {
                            if (b.hitPassableSoundInstance != null)
                                audio.PlaySound(b.hitPassableSoundInstance);
                        }
                        else
                            b.PlayHitSound(audio);
                        if (b.damage > 0)
                        {
                            kandar.scorePoints += (Int32)actualDamage * 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                            sHit.Clear();
                            sHit.Append("-" + ((Int32)actualDamage * 10));
                            txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), b.Position.Y - 20), 5f, Color.Red, true, b.facing, true);
                        }

                        // Later effects overwrite this colour, so poison wins over burn, and burn
                        // over flame, for the death tint.
                        deathColor = Color.White;
                        if (b.mustFlame == true)
                        {
                            isFlamed = true;
                            deathColor = Color.Red;
                        }
                        if(b.mustBurn==true)
                        {
                            if (isBurning == false)
                            {
                                strEffect.Clear();
                                strEffect.Append("BURNING!");
                                txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), b.Position.Y - 40), 20f, Color.Red, true, b.facing, true);
                            }
                            isFlamed = true;
                            isBurning = true;
                            deathColor = Color.Red;
                        }
                        // The status text and tint are applied only on the first poisoning.
                        if (b.mustPoison == true && isPoisoned == false)
                        {
                            if (isPoisoned == false)
                            {
                                strEffect.Clear();
                                strEffect.Append("POISONED!");
                                txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), b.Position.Y - 40), 20f, Color.Violet, true, b.facing, true);
                            }
                            isPoisoned = true;
                            deathColor = Color.DarkViolet;
                        }
                        // The isActive check stops a second weapon in the same loop from scoring a
                        // second kill; a kill grants 100 points (doubled with the bonus) and a
                        // bonus drop.
                        if (hitPoints <= 0 && isActive == true)
                        {
                            cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1, deathColor, 0);
                            mustReleaseBonus = true;
                            isActive = false;
                            kandar.scorePoints += 100 * (kandar.hasQuadrifoglio ? 2 : 1);
                        }
                        // Freezing starts the full freeze and blink timers and shows the status
                        // text only when not already frozen.
                        if (b.mustFreeze == true && isFreezed == false)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;
                            blinkFreezeTimer = MaxBlinkFreezeTime;
                            strEffect.Clear();
                            strEffect.Append("FROZEN!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + (CollisionBox.Width / 2), b.Position.Y - 40), 20f, Color.Blue, true, b.facing, true);
                        }
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Modes are exclusive and checked in order: black hole, wind, spawning, then live
        /// behaviour. Only the live branch handles freeze, attacks, weapon hits, ground and walls.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            shadowSprite.PlayAnimation(Art.ShadowAnimation);
            if (isPoisoned || isBurning)
                zorder = 0;
            if (isBlackHoled)
            {
                isGettinHit = false;
                // Moves along the line through the Driade and the hole: x steps 10 px toward it
                // and y follows the line. From (0,0) toward (100,50), m is 0.5, so one step lands
                // on (10,5). Overshooting snaps onto the hole; within 50 px across and 80 px down
                // it disappears.
                float m = (kandar.blackHolePos.Y - this.Position.Y) / (kandar.blackHolePos.X - this.Position.X);
                float q = -this.Position.X * m + this.Position.Y;
                int way = -1;
                if (kandar.blackHolePos.X > this.Position.X)
                    way = 1;
                position.X += 10 * way;
                position.Y = m * this.Position.X + q;
                if ((kandar.blackHolePos.X - position.X) * way <= 0) position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - this.Position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - this.Position.X) < 50)
                    isActive = false;
            }
            else if (isWinded)
            {
                // Drifts 10 px per frame in the facing direction and 5 px up until it is more than
                // 1500 px across or 800 px vertically from the player.
                position.X += 10 * facing;
                position.Y -= 5;
                if (Math.Abs(kandar.Position.X - this.position.X) > 1500 || Math.Abs(kandar.Position.Y - this.position.Y) > 800)
                    isActive = false;
            }
            else
            {
                if (isSpawning)
                {
                    Spawn(gameTime, Difficulty.Normal);
                    // A Driade emerging inside a wall is removed.
                    foreach (GroundTile gr in groundsWalls)
                    {
                        if (gr.hitWallBox.Intersects(CollisionBox))
                        {
                            this.isActive = false;
                            break;
                        }
                    }
                    // The born sound plays once, from body frame 2 on, if the player is within 800
                    // px across and 500 px vertically; this also enables familiar hits.
                    if (sprite.FrameIndex >= 2)
                        if (Math.Abs(kandar.Position.X - this.position.X) < 800 && Math.Abs(kandar.Position.Y - this.position.Y) < 500)
                            if (!hasPlayedSpawn)
                            {
                                hasPlayedSpawn = true;
                                audio.PlaySound(driadeBornSoundInstance);
                            }
                }
                else
                {
                    if (timeToNextSpawn > 0)
                        timeToNextSpawn -= (Single)gameTime.ElapsedGameTime.TotalSeconds;
                    if (isFreezed)
                    {
                        // In the last third of the freeze, sFrz flips every frame and on every
                        // other frame vFrz flips sign and moves X: +4, then -4, so the body
                        // jitters between two positions.
                        if (freezeTime < MaxFreezeTime / 3.0f)
                        {
                            if (sFrz <= 0)
                            {
                                vFrz *= -1;
                                position.X += vFrz;
                            }
                            sFrz *= -1;
                        }
                        // Both timers are clamped at zero; the freeze ends when freezeTime reaches
                        // it.
                        if (freezeTime > 0)
                            freezeTime = Math.Max(0, freezeTime - (Single)gameTime.ElapsedGameTime.TotalSeconds);
                        blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (Single)gameTime.ElapsedGameTime.TotalSeconds);
                        if (freezeTime <= 0)
                            isFreezed = false;
                    }
                    if (isFreezed == false)
                    {
                        // Attack range: facing left, X lies between the player's X and X+190;
                        // facing right, between X-270 and X; in both cases within 120 px
                        // vertically.
                        if (((direction == -1 && (this.position.X < kandar.Position.X + 190) && (this.position.X > kandar.Position.X) && Math.Abs(this.position.Y - kandar.Position.Y) <= 120) ||
                            (direction == 1 && (this.position.X > kandar.Position.X - 270) && (this.position.X < kandar.Position.X) && Math.Abs(this.position.Y - kandar.Position.Y) <= 120)
                            ))
                        {
                            if (isPoisoned == false)
                                if (isHitting == false)
                                {
                                    // n.Next(30) returns 0 to 29, so only 29 passes: about a 1 in
                                    // 30 chance per frame while in range and not poisoned.
                                    if (n.Next(30) > 28)
                                    {
                                        isHitting = true;
                                        sprite.FrameIndex = 0;
                                    }
                                }
                        }
                        if (isHitting)
                        {
                            // The arm is tested before Attack advances the phase for this frame.
                            if (kandar.HitBox.Intersects(HitBoxArm)) kandar.isGettingHit = true;
                            Attack();
                        }
                    }
                    if (isSpawning == false || (isSpawning == true && sprite.FrameIndex > 5))
                    {
                        // Body contact hurts the player only when the Driade is neither frozen nor
                        // poisoned.
                        if (CollisionBox.Intersects(kandar.HitBox) && isSpawning == false && isFreezed == false && isPoisoned == false)
                            kandar.isGettingHit = true;
                        // Cleared before the weapon check, so the hit state lasts only for the
                        // frame of a hit.
                        isGettinHit = false;
                        UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                    }

                    // Falling below y 1000 or straying 2000 px from the player removes it without
                    // a bonus.
                    if (this.position.Y > 1000)
                    {
                        this.mustReleaseBonus = false;
                        this.isActive = false;
                    }
                    if (this.position.X < kandar.Position.X - 2000 || this.position.X > kandar.Position.X + 2000)
                    {
                        this.mustReleaseBonus = false;
                        this.isActive = false;
                    }
                    HandleCollisions(groundLocal);
                    // With no ground under the feet it drops 5 px, reverses and jumps 50 px in the
                    // new direction, which pushes it back from an edge; fallAnimation is set after
                    // Walk so it replaces the walk animation.
                    if (isOnGround == false)
                    {
                        position.Y += 5;
                        direction *= -1;
                        facing *= -1;
                        position.X += 50 * direction;
                        Walk(gameTime);
                        sprite.PlayAnimation(fallAnimation);
                    }
                    else
                    {
                        // Attacking or frozen Driades hold still.
                        if (isHitting == false && isFreezed == false)
                            Walk(gameTime);
                    }
                    // On touching a wall it reverses and steps speed + 5 px away, then stops
                    // checking further walls.
                    foreach (GroundTile gr in groundsWalls)
                    {
                        if (gr.hitWallBox.Intersects(CollisionBox))
                        {
                            direction *= -1;
                            facing = direction;
                            position.X += (speed + 5) * direction;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True when the body sprite is on the last frame of the given animation; for the arm
        /// animation it also stops the attack sound if it is playing.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                if (chosenAnimation == attackBraccioAnimation)
                {
                    if (driadeAttackInstance.State == SoundState.Playing)
                        driadeAttackInstance.Stop();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Picks tiles whose span overlaps the feet: pointA between the feet, the tile spanning
        /// both, or pointB between them, with pointA taken as the left end. For each candidate, the
        /// line height under the left foot is compared within 55 px above or below. Feet straddling
        /// pointA on a slope of at most 0.5, straddling pointB, or fully inside then snap
        /// position.Y so the feet sit on the line. The first match wins.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground)
        {
            isOnGround = false;
            int g;
            // Entries are nulled before Clear; the list keeps its capacity for the next call.
            for(g=0;g<grToCheck.Count;g++)
            {
                grToCheck[g] = null;
            }
            grToCheck.Clear();
            for (int i = 0; i < ground.Length; i++)
            {
                GroundTile gr = ground[i];
                if ((gr.pointA.X >= LeftFoot.X && gr.pointA.X <= RightFoot.X) ||
                    (gr.pointA.X <= LeftFoot.X && gr.pointB.X >= RightFoot.X) ||
                    (gr.pointB.X <= RightFoot.X && gr.pointB.X >= LeftFoot.X))
                    grToCheck.Add(gr);
                gr = null;
            }
            foreach (GroundTile gr in grToCheck)
            {
                // For A(1000,600), B(1400,400), m is -0.5; a left foot at 1110 gives a line height
                // of 545, so position.Y becomes 545 - 187 = 358.
                float m = (gr.pointB.Y - gr.pointA.Y) / (gr.pointB.X - gr.pointA.X);
                if ((this.LeftFoot.Y >= (float)Math.Round(gr.pointA.Y + m * (this.LeftFoot.X - gr.pointA.X)) &&
                    this.LeftFoot.Y <= (float)Math.Round(gr.pointA.Y + m * (this.LeftFoot.X - gr.pointA.X)) + 55f) ||
                    (this.LeftFoot.Y <= (float)Math.Round(gr.pointA.Y + m * (this.LeftFoot.X - gr.pointA.X)) &&
                    this.LeftFoot.Y >= (float)Math.Round(gr.pointA.Y + m * (this.LeftFoot.X - gr.pointA.X)) - 55f))
                {
                    if ((this.LeftFoot.X < gr.pointA.X && Math.Abs(m) <= 0.5f && this.RightFoot.X > gr.pointA.X && this.RightFoot.X <= gr.pointB.X) ||
                        (this.LeftFoot.X >= gr.pointA.X && this.LeftFoot.X <= gr.pointB.X && this.RightFoot.X >= gr.pointB.X) ||
                        (this.LeftFoot.X >= gr.pointA.X && this.RightFoot.X <= gr.pointB.X))
                    {
                        Velocity = new Vector2(velocity.X, 0);
                        Position = new Vector2(this.Position.X, gr.pointA.Y + m * (this.LeftFoot.X - gr.pointA.X) - this.Height);
                        // Flat tiles use pointA.Y directly.
                        if (gr.pointA.Y == gr.pointB.Y)
                            position.Y = gr.pointA.Y - Height;
                        isOnGround = true;
                        break;
                    }
                }
            }
        }
        public override bool hasAdditiveWeapons()
        {
            return (false);
        }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            return;
        }
        /// <summary>
        /// While spawning, one frame is skipped each time the accumulated time reaches 0.1 s.
        /// Nothing is drawn until canDraw. A facing of 0 keeps the previous flip. The tint starts
        /// white, then frozen and not hit uses deathColor, flaming and hit uses red, and poison
        /// uses a random violet, each overriding the last.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (isSpawning)
            {
                timeBeforeDrawSpawn += (Single)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeBeforeDrawSpawn >= maxTimeBeforeDrawSpawn)
                {
                    timeBeforeDrawSpawn = 0;
                    return;
                }
            }
            if (canDraw)
            {
                Color c;
                if (facing < 0)
                    flip = SpriteEffects.FlipHorizontally;
                else if (facing > 0)
                    flip = SpriteEffects.None;
                c = Color.White;
                if (isFreezed && !isGettinHit)
                {
                    c = deathColor;
                }
                if (isFlamed && isGettinHit)
                {
                    c = Color.Red;
                }
                if (isPoisoned)
                {
                    deathColor = Color.DarkViolet;
                    // Red is picked from 120 to 154 and blue from 180 to 244 every frame, so the
                    // poison tint flickers.
                    deathColor.R = (byte)n.Next(120, 155);
                    deathColor.B = (byte)n.Next(180, 245);
                    c = deathColor;
                }
                if (isFreezed)
                {
                    // A frozen body stops animating and is tinted cyan, with no shadow.
                    sprite.Animation.mustAnimate = false;
                    sprite.Draw(gameTime, sb, position, 0, flip, Color.Cyan, isGameAnimatingSprites);
                }
                else
                {
                    shadowSprite.Animation.mustAnimate = true;
                    sprite.Animation.mustAnimate = true;
                    // Shadow X is position.X + 40 - 5 × direction, so 35 px right of position when
                    // facing right; it is drawn at 0.8 by 0.5 scale.
                    shadowPos.X = position.X + 70 + (-5 * direction)-30;
                    shadowPos.Y = LeftFoot.Y-30;
                    if (!isSpawning && !isWinded && !isBlackHoled)
                        shadowSprite.Draw(gameTime, sb, shadowPos, Vector2.Zero, 0f, new Vector2(1f - 0.2f, 1f - 0.5f), SpriteEffects.None, Color.White, isGameAnimatingSprites);
                    if (isBlackHoled)
                    {
                        // Each frame in a black hole shrinks the sprite by 0.005 and adds 1 to its
                        // rotation.
                        if (scale > 0)
                            scale -= 0.005f;
                        rotation++;
                        sprite.Draw(gameTime, sb, position, rotation, scale, flip, c, isGameAnimatingSprites);
                    }
                    else
                    {
                        if (isBurning)
                        {
                            // The green channel rises by 8 per frame and resets to 0 once it
                            // passes 100, cycling the burn tint.
                            burnColor.G += 8;
                            if (burnColor.G > 100)
                                burnColor.G = 0;
                            deathColor = burnColor;
                            c = deathColor;
                        }
                        if (isHitting && attackPhase == 1 && !isWinded && !isBlackHoled)
                            spriteBullet.Draw(gameTime, sb, PositionArm, 0, flip, c, isGameAnimatingSprites);
                        if (isWinded)
                        {
                            // While winded, the body spins by 0.75 per frame around origin.
                            rotation += 0.75f;
                            sprite.Draw(gameTime, sb, position, origin, rotation, 1f, flip, c, isGameAnimatingSprites);
                        }
                        else
                            sprite.Draw(gameTime, sb, position, rotation, flip, c, isGameAnimatingSprites);
                    }
                }
            }
        }
    }
}
