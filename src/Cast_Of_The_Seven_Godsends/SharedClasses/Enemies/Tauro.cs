/*
 * Runs one ground enemy that drops in from above, patrols sloped ground segments, turns around now
 * and then or when struck from behind, swings at the player inside a short horizontal window and
 * blocks projectiles that come at it head-on. Update is the per-frame entry point and works in a
 * fixed order: black-hole pull, dying, combo timer, freeze shake, attack and block progress,
 * projectile hits through UpdateBulletCollision, ground snapping through HandleCollisions,
 * flipping, then falling or walking. Flags such as isHitting, isBlocking, isFlipping and
 * comboActive, and the running total bottePrese, are shared by Update, the two hit handlers and
 * Draw. The same frame's flags therefore decide movement, hit boxes and tint together. LoadContent
 * must run before Update, because Update reads the walk sound instance and HandleCollisions reads
 * groundLocal without checking them. startUp resets the state for each new spawn.
 */
#region Using Statements
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using System.Linq;
#endregion

namespace Cast_Of_The_Seven_Godsends
{
    class Tauro : Enemy
    {
        /// <summary>
        /// Frame durations and looping are set in LoadContent. Hit, block, flip and death play
        /// once, and checkForStopAnimation uses the hit and block frame counts to decide when
        /// isHitting and isBlocking end.
        /// </summary>
        public Animation idleAnimation;
        public Animation walkAnimation;
        public Animation hitAnimation;
        public Animation blockAnimation;
        public Animation deathAnimation;
        public Animation flipAnimation;

        /// <summary>
        /// HandleCollisions uses this 256-pixel frame height to move position, the sprite's
        /// top-left corner, so that the feet rest on a segment.
        /// </summary>
        public int Height
        {
            get { return dim; }
        }

        /// <summary>
        /// Holds the hit animation of the blow that killed this enemy, whether from a familiar or a
        /// projectile. Dies keeps re-spawning it at random points on the body.
        /// </summary>
        Animation hitDieAnim;

        /// <summary>
        /// Every body animation goes through this one player. FrameIndex, read by CollisionBox, by
        /// the attack sound cues and by checkForStopAnimation, refers to whichever animation was
        /// played on it last.
        /// </summary>
        public AnimationPlayer sprite;

        AnimationPlayer shadowSprite;

        /// <summary>
        /// The walk instance is set to loop in LoadContent. Because it never ends by itself, it is
        /// stopped wherever walking stops: blocking, being hit, black hole, death, or the player
        /// being far away or dead.
        /// </summary>
        public SoundEffect tauroWalkSound;
        public SoundEffectInstance tauroWalkSoundInstance;
        public SoundEffect tauroAttack1Sound;
        public SoundEffectInstance tauroAttack1SoundInstance;
        public SoundEffect tauroAttack2Sound;
        public SoundEffectInstance tauroAttack2SoundInstance;
        public SoundEffect tauroHitDiesSound;
        public SoundEffectInstance tauroHitDiesSoundInstance;
        public SoundEffect tauroDeathSound;
        public SoundEffectInstance tauroDeathSoundInstance;

        /// <summary>
        /// Counts Walk calls that actually move. Walk checks the count before adding to it, so
        /// starting from 0 the flip starts on the 302nd moving call and the count goes back to 0.
        /// </summary>
        int maxMoves;

        bool isFlipping = false;
        float timeToDie = 0f; //used to put sprites and sounds times with each other
        float maxTimeToDie = 0.8f; //used to put sprites and sounds times with each other
        /// <summary>
        /// While dying, a hit animation is spawned each time more than 0.025 s has built up. At
        /// about 1/60 s per frame that takes two frames, so roughly 24 bursts fit in the 0.8 s
        /// death window.
        /// </summary>
        float timeToPutHitDieAnim = 0f; //used to put sprites and sounds times with each other
        float maxTimeToPutHitDieAnim = 0.025f; //used to put sprites and sounds times with each other
        Vector2 posHitDie = new Vector2();

        /// <summary>
        /// HandleCollisions sets this to true on landing and to false at the steep ends of first
        /// and last segments. Draw only draws the shadow while it is true.
        /// </summary>
        bool hasShadow = true;
        bool drawShadow = true;

        Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        Vector2 shadowPos = Vector2.Zero;

        /// <summary>
        /// Draw derives this from facing. A facing of 0 keeps the previous value.
        /// </summary>
        SpriteEffects flip;

        /// <summary>
        /// These change only while black-holed, when Draw spins the sprite by 1 per draw and
        /// shrinks it by 0.005. startUp restores them.
        /// </summary>
        float rotation = 0f;
        float scale = 1f;

        int dim = 256;

        /// <summary>
        /// bottePrese sums projectile damage during a combo. The combo opens on the first
        /// projectile hit, and timerCombo measures 0.5 s from that moment; further hits add damage
        /// but do not restart the timer. When the window ends, Update shows CRITICAL if the total
        /// is above 55, then clears it. A kill during the window with more than 80 shows FATAL
        /// instead.
        /// </summary>
        float bottePrese = 0f;
        float maxTimerCombo = 0.5f; //used to put sprites and sounds times with each other
        float timerCombo = 0f; //used to put sprites and sounds times with each other
        bool comboActive = false;

        /// <summary>
        /// The offsets depend on facing because the sprite is mirrored. Y is the bottom of the
        /// 256-pixel frame. For example, position (1000, 200) gives (1105, 456) facing right and
        /// (1120, 456) facing left. The getter writes into the field and returns a copy, since
        /// Vector2 is a struct.
        /// </summary>
        Vector2 leftFoot = new Vector2();
        public Vector2 LeftFoot
        {
            get
            {
                if (this.facing == 1)
                    leftFoot.X = position.X + 105;
                else
                    leftFoot.X = position.X + 120;
                leftFoot.Y = position.Y+dim;
                return leftFoot;
            }
        }

        /// <summary>
        /// A square whose corner is the left foot and whose side is the foot span: 45 pixels facing
        /// right (150 - 105) and 50 pixels facing left (170 - 120).
        /// </summary>
        public Rectangle HeadFoot
        {
            get
            {
                return new Rectangle((int)LeftFoot.X, (int)LeftFoot.Y, (int)(RightFoot.X - LeftFoot.X), (int)(RightFoot.X - LeftFoot.X));
            }
        }

        /// <summary>
        /// The same bottom edge as LeftFoot. Together the two feet give the horizontal span that
        /// HandleCollisions matches against ground segments.
        /// </summary>
        Vector2 rightFoot = new Vector2();
        public Vector2 RightFoot
        {
            get
            {
                if (this.facing == 1)
                    rightFoot.X = position.X + 150;
                else
                    rightFoot.X = position.X + 170;
                rightFoot.Y = position.Y + dim;
                return rightFoot;
            }
        }

        Rectangle collisionBox = new Rectangle();
        /// <summary>
        /// One box does two jobs: it is where projectiles and familiars hit this enemy, and in
        /// Update it is the area that sets the player's isGettingHit flag. Its shape follows the
        /// attack animation frame. The single field is reused and returned by value, so each caller
        /// gets a snapshot.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                // Past frame 7 of the swing the box reaches forward. Facing right it spans
                // position.X+70 to +220, and facing left it spans +20 to +80.
                if (isHitting && sprite.FrameIndex > 7)
                {
                    if (this.facing == -1)
                    {
                        collisionBox.X = (int)position.X + 20;
                        collisionBox.Y = (int)position.Y + 64;
                        collisionBox.Width = 60;
                        collisionBox.Height = 180;
                    }
                    else
                    {
                        collisionBox.X = (int)position.X + 70;
                        collisionBox.Y = (int)position.Y + 64;
                        collisionBox.Width = 150;
                        collisionBox.Height = 180;
                    }
                }
                else
                    if (isHitting && sprite.FrameIndex <= 7)
                    {
                        // Up to frame 7 the box sits nearer the body: +120 to +180 facing left,
                        // +60 to +140 facing right.
                        if (this.facing == -1)
                        {
                            collisionBox.X = (int)position.X + 120;
                            collisionBox.Y = (int)position.Y + 64;
                            collisionBox.Width = 60;
                            collisionBox.Height = 180;
                        }
                        else
                        {
                            collisionBox.X = (int)position.X + 60;
                            collisionBox.Y = (int)position.Y + 64;
                            collisionBox.Width = 80;
                            collisionBox.Height = 180;
                        }
                    }
                    else
                    {
                        // When not attacking, the box is the same 70-pixel-wide body column (+70
                        // to +140) in either facing.
                        collisionBox.X = (int)position.X + 70;
                        collisionBox.Y = (int)position.Y + 64;
                        collisionBox.Width = 70;
                        collisionBox.Height = 180;

                    }
                    
                return collisionBox;
            }
        }

        Vector2 rightHead = new Vector2();
        /// <summary>
        /// The head points are the top-left corner and a top point at the left foot's X. Neither is
        /// read in this class.
        /// </summary>
        public Vector2 LeftHead
        {
            get
            {
                return position;
            }
        }

        public Vector2 RightHead
        {
            get
            {
                rightHead.X = LeftFoot.X;
                rightHead.Y = position.Y;
                return rightHead;
            }
        }

        /// <summary>
        /// LoadContent replaces this array, either with a filtered copy or with the caller's array
        /// itself.
        /// </summary>
        public GroundTile[] groundLocal = new GroundTile[10]; //VODOO


        /// <summary>
        /// Only the body AnimationPlayer is created here. Textures, sounds and ground come from
        /// LoadContent, and position and stats come from startUp.
        /// </summary>
        public Tauro()
        {
            sprite = new AnimationPlayer();
            isInCycle = false;
        }

        public void LoadContent(ContentManager cm,int level,ref GroundTile[] ground)
        {
            // The base class's LoadAnimations runs first, and then this enemy's own animations and
            // sounds are loaded.
            LoadAnimations(cm);
            idleAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Tauro/Tauro_Breath"), 0.15f, true);
            walkAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Tauro/Tauro_Walk"), 0.15f, true);
            hitAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Tauro/Tauro_Hit"), 0.07f, false);
            blockAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Tauro/Tauro_Parata"), 0.1f, false);
            flipAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Tauro/Tauro_Flip"), 0.1f, false);
            deathAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Enemies/Tauro/Tauro_Death"), 0.1f, false);

            tauroWalkSound = cm.Load<SoundEffect>(@"Sounds/Enemies/Tauro/Tauro_Walk_Sound");
            tauroWalkSoundInstance = tauroWalkSound.CreateInstance();
            // Looping keeps the footsteps going for as long as the enemy walks. Every stopping
            // path has to call Stop explicitly.
            tauroWalkSoundInstance.IsLooped = true;


            tauroHitDiesSound = cm.Load<SoundEffect>(@"Sounds/Enemies/Common/BigMonsterDieHitSound");
            tauroHitDiesSoundInstance = tauroHitDiesSound.CreateInstance();

            tauroDeathSound = cm.Load<SoundEffect>(@"Sounds/Enemies/Tauro/Tauro_Death_Sound");
            tauroDeathSoundInstance = tauroDeathSound.CreateInstance();

            tauroAttack1Sound = cm.Load<SoundEffect>(@"Sounds/Enemies/Tauro/Tauro_Attack_1_Sound");
            tauroAttack1SoundInstance = tauroAttack1Sound.CreateInstance();

            tauroAttack2Sound = cm.Load<SoundEffect>(@"Sounds/Enemies/Tauro/Tauro_Attack_2_Sound");
            tauroAttack2SoundInstance = tauroAttack2Sound.CreateInstance();

            // For level 3, only segments ending before X 4000 and not vertical are kept. Dropping
            // vertical segments keeps HandleCollisions from dividing by a zero width when it
            // computes the slope. Other levels share the caller's array, since arrays are
            // references.
            if(level==3) //Se prendo il terreno del mid level, devo filtrarlo perche' bisogna prendere solo i primi circa 30 segmenti (GIA' FILTRATI)
                groundLocal = ground.Where(u=>u.pointB.X < 4000 && u.pointA.X!=u.pointB.X).ToArray(); 
            else
                groundLocal = ground; //Sennò va benissimo l'originale 

        }

        /// <summary>
        /// Only the looping walk sound needs stopping, and only when its instance is still
        /// undisposed and playing. The one-shot instances are left alone.
        /// </summary>
        public override void Unloadcontent(Game game)
        {
            if (!tauroWalkSoundInstance.IsDisposed)
                if (tauroWalkSoundInstance.State == SoundState.Playing)
                    tauroWalkSoundInstance.Stop();
        }

        public override void ShutSounds()
        {
            if (tauroWalkSoundInstance.State == SoundState.Playing)
                tauroWalkSoundInstance.Stop();
        }

        /// <summary>
        /// Called every frame while isFlipping. It is skipped while winded and cancelled if an
        /// attack is under way. Otherwise it keeps the flip animation playing until it has passed
        /// frame 3 and finished. Then it reverses direction and facing, drops 5 pixels and shifts
        /// 20 pixels toward the new walking direction: with direction -1, X gains 20 and direction
        /// becomes 1.
        /// </summary>
        void Flip()
        {
            if (isWinded)
                return;
            if (isHitting)
            {
                isFlipping = false;
                return;
            }
            sprite.PlayAnimation(flipAnimation);
            
            if (sprite.FrameIndex > 3 && sprite.bAnimationDone)
            {
                isFlipping = false; 
                isWalking = true;
                position.Y += 5;
                position.X -= 20*direction;
                direction *= -1;
                facing *= -1;
            }
        }

        /// <summary>
        /// Prepares the enemy for a new spawn after the base StartUp. Every combo, status and dying
        /// timer is cleared so nothing carries over from the previous life.
        /// </summary>
        public void startUp(Difficulty diff)
        {
            StartUp();
            rotation = 0f;
            scale = 1f;

            isDying = false;

            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            comboActive = false;
            isFlipping = false;
            timerCombo = 0;
            bottePrese = 0;
            isKandarClose = false;
            hasTouchGroundOnce = false;

             
            // Spawning well above the level makes the enemy fall 5 pixels a frame until
            // HandleCollisions finds ground. hasTouchGroundOnce being false keeps that check
            // running even while the player is far away.
            position.Y = -700;
            // The generator is seeded from the clock and its first value is discarded. X is then
            // drawn from 8240 up to, but not including, 13536.
            Random ran = new Random((int)DateTime.Now.Ticks);
            ran.Next();
            position = new Vector2(ran.Next(8240, 13536), position.Y);
            facing = -1;
            direction = -1; 

            // 100 hit points, halved to 50 on Easy.
            hitPoints = 100; 

            if (diff == Difficulty.Easy)
                hitPoints /= 2;

            isHitting = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;

            isPoisoned = false;
            isBleeding = false;
            isBurning = false;

            // Restores the freeze shake to its starting phase so a new freeze begins with the same
            // jitter pattern.
            vFrz = -4;
            sFrz = -1;

            timeToDie = 0f; //used to put sprites and sounds times with each other
            timeToPutHitDieAnim = 0f; //used to put sprites and sounds times with each other
        }

        /// <summary>
        /// One generator shared by all instances. It supplies the hit-spark offsets in Dies and the
        /// dying flicker and poison tint in Draw.
        /// </summary>
        static Random n = new Random();

        /// <summary>
        /// Freeze shake state: vFrz is the step in pixels and sFrz toggles each frame to choose
        /// whether to step.
        /// </summary>
        float vFrz = -4;
        float sFrz = -1;

        /// <summary>
        /// Moves along direction at 50 pixels per second, or 20 while poisoned, scaled by frame
        /// time; at 60 fps that is about 0.83 pixels a frame. It also starts the periodic
        /// turnaround.
        /// </summary>
        public override void Walk( GameTime gameTime)
        {
            if (!this.isWinded) //Se viene ventirato non si puo' muovere
            {
                // If the player is not close, the method returns before playing the walk
                // animation. A winded enemy skips the movement but still shows the walk animation
                // in place.
                if (!isKandarClose) return;

                // After more than 300 moving calls the enemy turns around, even with nothing in
                // its way.
                if (this.maxMoves > 300)
                {
                    if (!isFlipping) isFlipping = true;
                    maxMoves = 0;
                }
                maxMoves++;
                velocity.X = 50 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (isPoisoned) velocity.X = 20 * (float)gameTime.ElapsedGameTime.TotalSeconds;

                position.X += velocity.X * direction;
            }
            sprite.PlayAnimation(walkAnimation);
        }

        /// <summary>
        /// Only switches the animation. isHitting is set and cleared by Update.
        /// </summary>
        public override void Attack()
        {
            sprite.PlayAnimation(this.hitAnimation);
        }

        /// <summary>
        /// Called from Update on every frame while isDying. During the first 0.8 s it scatters hit
        /// sparks and sounds over the body. After that it queues the death animation in the
        /// Cinemation with the current deathColor and deactivates the enemy.
        /// </summary>
        void Dies(Cinemation cine, AudioManager audio, GameTime gt) //Questo ci stava dentro Cinemation
        {
            // Cleared so that Draw's flamed-hit tint does not apply during the death sequence.
            isGettinHit = false;

            timeToDie += (float)gt.ElapsedGameTime.TotalSeconds;

            if (timeToDie < maxTimeToDie)
            {
                timeToPutHitDieAnim += (float)gt.ElapsedGameTime.TotalSeconds;
                if (timeToPutHitDieAnim > maxTimeToPutHitDieAnim)
                {
                    timeToPutHitDieAnim = 0f;

                    // The offsets fall inside the 256-pixel frame: 50 to 179 across and 10 to 229
                    // down from the top-left corner.
                    posHitDie.X = position.X + n.Next(50, 180);
                    posHitDie.Y = position.Y + n.Next(10, 230);

                    cine.Add(hitDieAnim, posHitDie, Vector2.Zero, sprite, facing, 1f, Color.White, 0f);
                    audio.PlaySound(tauroHitDiesSoundInstance);
                }
                
            }
            else
            {
                // The death animation is handed to the Cinemation at the enemy's last position.
                // All the still-running sounds are stopped so that only the death sound is heard.
                cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1f, deathColor, 0f);
                if (tauroWalkSoundInstance.State == SoundState.Playing)//Non arrivano anche gli altri suoni
                    tauroWalkSoundInstance.Stop();
                if (tauroHitDiesSoundInstance != null)
                    if (tauroHitDiesSoundInstance.State == SoundState.Playing)
                        tauroHitDiesSoundInstance.Stop();
                audio.PlaySound(tauroDeathSoundInstance);


                // The timer is reset and isActive cleared in the same step, so the death animation
                // is queued just once.
                timeToDie = 0f; 
                this.isActive = false; 
            }
        }

        /// <summary>
        /// Handles a hit from another attacker's box, such as a familiar. There is no block check
        /// and no isGettinHit guard, so damage lands on every call while the boxes overlap. The
        /// floating text shows damage × 10. This path adds nothing to bottePrese or the score, so
        /// FATAL appears only if a projectile combo above 80 is already open.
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
                sHit.Append("-" + (damage*10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);

                // The isActive check keeps an enemy that has already finished dying from starting
                // the death sequence again.
                if (hitPoints <= 0 && this.isActive) //Fatal hit
                {
                    if (comboActive)
                    {
                        if (bottePrese > 80)
                        {
                            sFatal.Clear();
                            sFatal.Append("FATAL !!\n  -" + bottePrese);
                            txtToDraw.Add(sFatal, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                        }
                    }
                    isDying = true;
                    hitDieAnim = hitAnimation;
                }
                
            }
        }

        /// <summary>
        /// Checks every weapon in the list. checkForBlock reports overlap and also starts a
        /// turnaround when the shot comes from behind. An overlapping shot is then either blocked
        /// or applied as damage.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isDying) return;
            foreach (Weapon b in lb)
            {
                if (checkForBlock(b))
                {
                    // The impact effect is placed at the middle of the hit box for right-facing
                    // shots and at its left edge otherwise.
                    if (b.facing == 1)
                        posAnimBullet.X = b.HitBox.X + b.HitBox.Width / 2;
                    else
                        posAnimBullet.X = b.HitBox.X;

                    posAnimBullet.Y = b.HitBox.Y;

                    // A block needs all of these at once: the enemy is not winded, poisoned,
                    // frozen, flipping or attacking, the weapon is not block-passable, and the
                    // weapon's directionX differs from the enemy's direction, meaning the shot is
                    // head-on.
                    if (!isWinded && !isPoisoned && !isFreezed && !b.isEnemyBlockPassable && !isFlipping && !isHitting && b.directionX != this.direction) //Tauro BLOCKS it, Poisoned and Freezed can't 
                    {
                        this.isBlocking = true;
                        sprite.PlayAnimation(blockAnimation);
                        cine.Add(b.bulletMissAnimation, posAnimBullet, b.sprite, facing, b.scale, Color.White, 0f);
                        b.PlayMissSound(audio);
                        if (tauroWalkSoundInstance.State == SoundState.Playing)//Non arrivano anche gli altri suoni
                            tauroWalkSoundInstance.Stop();
                        b.isActive = false;
                    }
                    else
                        if (!isGettinHit)
                        {
                            // Update clears isGettinHit right before calling this method, and the
                            // first damaging hit sets it. So at most one projectile deals damage
                            // per call. Passable weapons stay active and go on through.
                            if (!b.isEnemyPassable) b.isActive = false;
                            this.isGettinHit = true;
                            hitPoints -= b.damage;
                            cine.Add(b.bulletHitAnimation, posAnimBullet, b.sprite, facing, b.scale, Color.White, 0f);
                            if (tauroWalkSoundInstance.State == SoundState.Playing)//Non arrivano anche gli altri suoni
                                tauroWalkSoundInstance.Stop();
                            if (b.isEnemyPassable)
                            {
                                if (b.hitPassableSoundInstance != null)
                                    audio.PlaySound(b.hitPassableSoundInstance);
                            }
                            else
                                b.PlayHitSound(audio);
                            if (tauroWalkSoundInstance.State == SoundState.Playing)//Non arrivano anche gli altri suoni
                                tauroWalkSoundInstance.Stop();

                            if (b.damage > 0)
                            {
                                // Damage is cast to int before scaling, and the result is doubled
                                // with hasQuadrifoglio. For example, damage 2.7 becomes 2, which
                                // gives 20 points, or 40 doubled.
                                kandar.scorePoints += (int)b.damage * 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                                sHit.Clear();
                                sHit.Append("-" + ((int)b.damage * 10));
                                txtToDraw.Add(sHit, 1.5f, new Vector2(b.Position.X + b.directionX * 100f, b.Position.Y - 20), 5f, Color.Red, true, b.facing, true);
                            }


                            // The first hit opens the combo window. Both branches add the damage,
                            // so the opening hit counts toward the total.
                            if (comboActive)
                            {
                                bottePrese += b.damage;
                            }
                            else
                            {
                                comboActive = true;
                                bottePrese += b.damage;
                            }

                            // The death tint is worked out again on each hit, so the latest weapon
                            // decides it. Flame and burn set red. Electric sets light blue and is
                            // applied again further down, so it wins when a weapon has both.
                            deathColor = Color.White;
                            if (b.mustElectric)
                                deathColor = Color.LightBlue;

                            // isFlamed is reset first, so a non-flame hit removes the red
                            // flamed-hit flash that Draw shows.
                            isFlamed = false;
                            if (b.mustFlame)
                            {
                                isFlamed = true;
                                deathColor = Color.Red;
                            }

                            // The status text shows only on the first application. Bleeding and
                            // burning are never cleared in this class, so later hits just keep
                            // them set.
                            if (b.mustBleed)
                            {
                                if (!isBleeding)
                                {
                                    strEffect.Clear();
                                    strEffect.Append("BLEEDS!");
                                    txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, CollisionBox.Y - 10), 20f, Color.Red, true, b.facing, true);
                                }
                                isBleeding = true;
                            }

                            if (b.mustBurn)
                            {
                                if (!isBurning)
                                {
                                    strEffect.Clear();
                                    strEffect.Append("BURNING!");
                                    txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20f, Color.Red, true, b.facing, true);
                                }
                                isBurning = true;
                                isFlamed = true;
                                deathColor = Color.Red;
                            }

                            // Poison starts only once. While poisoned, the enemy walks slower,
                            // cannot block and does not attack.
                            if (b.mustPoison && !isPoisoned)
                            {
                                if (!isPoisoned)
                                {
                                    strEffect.Clear();
                                    strEffect.Append("POISONED!");
                                    txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20f, Color.Violet, true, b.facing, true);
                                }
                                isPoisoned = true;
                            }

                            if (b.mustElectric) deathColor = Color.LightBlue;

                            // A kill gives 200 bonus points, or 400 with hasQuadrifoglio, and
                            // shows FATAL if the combo total is above 80. The !isDying check stops
                            // the bonus from being paid twice.
                            if (hitPoints <= 0 && this.isActive)
                            {
                                if (!isDying)
                                { 
                                    isDying = true;
                                    hitDieAnim = b.bulletHitAnimation;
                                    kandar.scorePoints += 200 * (kandar.hasQuadrifoglio ? 2 : 1);

                                    if (comboActive)
                                    {
                                        if (bottePrese > 80)
                                        {
                                            sFatal.Clear();
                                            sFatal.Append("FATAL !!\n  -" + bottePrese);
                                            txtToDraw.Add(sFatal, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                                        }
                                    }
                                }

                            }
                            // A freeze only starts when the enemy is not already frozen, so
                            // repeated freeze hits do not extend it. The timer and blink counter
                            // start at their maximums.
                            if (b.mustFreeze)
                            {
                                if (!isFreezed)
                                {
                                    strEffect.Clear();
                                    strEffect.Append("FROZEN!");
                                    txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, b.Position.Y - 40), 20f, Color.Blue, true, b.facing, true);
                                    isFreezed = true;
                                    freezeTime = MaxFreezeTime;
                                    blinkFreezeTimer = MaxBlinkFreezeTime; 
                                }
                            }
                        }
                }
            }
        }
        
        /// <summary>
        /// Per-frame entry point. Later steps rely on flags set by earlier ones in the same frame,
        /// so changing the order changes behaviour.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // When the player is dead, only the footsteps are stopped. The rest of the update
            // carries on.
            if (!kandar.IsAlive)
            {
                if (this.isActive)
                    if (tauroWalkSoundInstance.State == SoundState.Playing)
                        tauroWalkSoundInstance.Stop();
                //Continua
            }

            // Being winded wears off once the accumulated time passes maxTimeToBeWinded. While it
            // lasts, Walk does not move the enemy, blocking is off, and Flip and the airborne Walk
            // call are skipped.
            if (isWinded)
            {
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (timeToBeWinded > maxTimeToBeWinded)
                {
                    timeToBeWinded = 0f;
                    isWinded = false;
                    //Continua
                }
            }

            // The enemy is pulled along the straight line from itself to the hole: 10 pixels in X
            // per frame, with Y taken from the line. For example, from (0, 0) toward (100, 50) the
            // slope is 0.5, so each step moves +10 in X and +5 in Y. The return skips every other
            // behaviour while it is pulled.
            if (this.isBlackHoled) 
            {
                if (tauroWalkSoundInstance.State == SoundState.Playing)
                    tauroWalkSoundInstance.Stop();
                this.isOnGround = false;
                this.isGettinHit = false;

                float m = (kandar.blackHolePos.Y - this.position.Y) / (kandar.blackHolePos.X - this.position.X);
                float c = -this.position.X * m + this.position.Y;
                int rif = -1;
                if (kandar.blackHolePos.X > this.position.X)
                    rif = 1;
                position.X += 10 * rif;
                position.Y = m * position.X + c;
                // If a step overshoots the hole in X, the position snaps onto the hole itself.
                // Once it is within 50 pixels across and 80 down, the enemy is deactivated.
                if ((kandar.blackHolePos.X - position.X) * rif <= 0) position = kandar.blackHolePos;

                if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && (Math.Abs(kandar.blackHolePos.X - position.X) < 50))
                    this.isActive = false;

                return;
            }


            if (isDying)
            {
                Dies(cine, audio, gameTime);
            }
            else
            {
                //Se Kandar non e' vicino il Tauro non deve attaccarlo o bloccarlo
                isKandarClose = false;
                // The player counts as close when either distance is in range: under 1500 pixels
                // in X or under 1000 in Y. isKandarClose gates walking, projectile checks, ground
                // checks and drawing the body.
                if (Math.Abs(kandar.Position.X - Position.X) < 1500 || Math.Abs(kandar.Position.Y - Position.Y) < 1000)
                    isKandarClose = true;

                shadowSprite.PlayAnimation(Art.ShadowAnimation);

                // When the 0.5 s combo window runs out, a CRITICAL label appears if the total is
                // above 55, and then the combo is cleared.
                if (comboActive)
                {
                    timerCombo += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerCombo >= maxTimerCombo)
                    {
                        if (bottePrese > 55)
                        {
                            sCritical.Clear();
                            sCritical.Append("CRITICAL\n  -" + bottePrese);
                            txtToDraw.Add(sCritical, 1.2f, new Vector2(CollisionBox.X, CollisionBox.Y - 10), 20f, Color.Orange, true, facing, true);
                        }
                        timerCombo = 0;
                        comboActive = false;
                        bottePrese = 0;
                    }
                }

                // During the last third of the freeze, the enemy jitters. sFrz alternates between
                // -1 and 1 each frame, and on the -1 frames vFrz flips sign and is added to X.
                // Starting from -4, X moves +4, then stays, then moves -4, so it returns to its
                // place.
                if (isFreezed)
                {
                    if (freezeTime < MaxFreezeTime / 3f) //Sta ghiacciando
                    {
                        if (sFrz <= 0) //1 o 0
                        {
                            vFrz *= -1;
                            position.X += vFrz;
                        }
                        sFrz *= -1; //1 o -1

                    }
                    // Both timers count down by frame time and never go below 0. The freeze ends
                    // on the frame freezeTime reaches 0.
                    if (freezeTime > 0) freezeTime = Math.Max(0f, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0f, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0f) isFreezed = false;
                }

                // Poisoned, frozen or flipping enemies neither start nor continue attacks and do
                // not hurt the player on contact.
                if (!isPoisoned && !isFreezed && !isFlipping)
                {
                    // The attack starts when the player is on the side being walked toward. Facing
                    // left, the player's X must be 0 to 50 pixels less than the enemy's. Facing
                    // right, it must be 0 to 160 pixels more. In both cases the vertical gap must
                    // be within 250 pixels.
                    if ((direction == -1 && position.X - kandar.Position.X <= 50 && position.X > kandar.Position.X //Se nella direzione sto guardando, Kandar e' vicino, e se sono a destra verso kandar
                        && Math.Abs(position.Y - kandar.Position.Y) <= 250) ||
                    (direction == 1 && position.X - kandar.Position.X >= -160 && position.X < kandar.Position.X
                        && Math.Abs(position.Y - kandar.Position.Y) <= 250))
                    {
                        isHitting = true;
                        Attack();
                        // Frame 1 cues the wind-up sound and frame 9 cues the swing. The audio
                        // manager is asked to play these while the frame matches.
                        if (sprite.FrameIndex == 1)
                        {
                            audio.PlaySound(tauroAttack1SoundInstance);
                        }
                        audio.PlaySound(tauroWalkSoundInstance);
                    }

                    if (isHitting)
                    {
                        Attack();
                        // The attack lasts until the sprite reaches the last frame of the hit
                        // animation. Flip checks isHitting, so a turnaround cannot cut into a
                        // swing.
                        isHitting = !checkForStopAnimation(hitAnimation);
                        if (sprite.FrameIndex == 9)
                        {
                            audio.PlaySound(tauroAttack2SoundInstance);
                        }
                    }

                    // A block lasts until the block animation's last frame.
                    if (isBlocking)
                        isBlocking = !checkForStopAnimation(blockAnimation);

                    // Touching the player during any phase, not only the swing, sets the player's
                    // hit flag. The box's size depends on the attack frame.
                    if (this.CollisionBox.Intersects(kandar.HitBox))
                        kandar.isGettingHit = true;
                }
                // Cleared right before the projectile checks, so each frame allows one fresh
                // damaging hit.
                isGettinHit = false;
                if (isKandarClose)
                    UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                // An enemy that has fallen out of the level is deactivated.
                if (position.Y > 10000)
                {
                    this.isActive = false;
                }

                if ((Math.Abs(kandar.Position.X - position.X) > 1000 || Math.Abs(kandar.Position.Y - position.Y) > 300)) 
                    if (tauroWalkSoundInstance.State == SoundState.Playing)
                        tauroWalkSoundInstance.Stop();

                // Once landed, the ground check runs only while the player is close. Far away,
                // isOnGround keeps its last value.
                if (isKandarClose || !hasTouchGroundOnce)
                    HandleCollisions(grounds);

                if (isFlipping)
                {
                    Flip();
                    isBlocking = false;
                }

                // While airborne, the enemy moves down 5 pixels and reverses direction every
                // frame. X alternates between +20 and -20, so the enemy zigzags in place as it
                // falls. The return skips the landed branch.
                if (!isOnGround)
                {
                    position.Y += 5;
                    position.X -= 20 * direction;
                    direction *= -1;
                    facing *= -1;

                    if (!isFlipping && !isHitting && !isBlocking && !isWinded) Walk(gameTime); //Continua a muoversi
                    return;
                }
                else
                {
                    // Recorded on the first landing. From then on, HandleCollisions runs only
                    // while the player is close.
                    hasTouchGroundOnce = true;
                    if (!isHitting && !isFreezed && !isFlipping) //Se sta attaccando, se e' ghiacciato, o se sta lampeggiando per il flip sta fermo.
                    {
                        // Walking also requires the player to be no more than 2000 pixels to the
                        // left. A player to the right always allows walking.
                        if (!isFlipping && !isHitting && !isBlocking) if (kandar.Position.X > this.Position.X-2000) Walk(gameTime);

                        // The footsteps start only when sound is on and the player is within 1000
                        // pixels across and 300 down. The earlier distance check stops them
                        // outside that range.
                        if (Math.Abs(kandar.Position.X - position.X) <= 1000 && Math.Abs(kandar.Position.Y - position.Y) <= 300)
                            if (audio.soundOn)
                                if (this.isActive && tauroWalkSoundInstance.State != SoundState.Playing) tauroWalkSoundInstance.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Reused spot where the impact or miss effect of the current projectile is drawn.
        /// </summary>
        Vector2 posAnimBullet = Vector2.Zero;

        /// <summary>
        /// Returns whether it's been blocked or not 
        /// </summary>
        public bool checkForBlock(Weapon b)
        {
            // Returns true for any ready weapon whose hit box overlaps this enemy. Whether the
            // shot is blocked is decided afterwards in UpdateBulletCollision.
            if (b.isActiveAndReady() && b.HitBox.Intersects(CollisionBox))
            {

                // A shot travelling the same way the enemy walks comes from behind, so the enemy
                // starts turning to face it. The flag is set before returning so the turn begins
                // on the next Update.
                if (this.direction == b.directionX) //Lo dico prima del return cosi non lo fa piu' ciclare su Update
                {
                    if (!isFlipping) isFlipping = true;
                }

                return true;
            }
            else return false;
        }

        /// <summary>
        /// True once the sprite's frame index equals the last index of the given animation; for a
        /// 12-frame animation that is index 11. It does not check which animation the sprite is
        /// actually playing.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;//stop the animation
            }

            return false;//go on with the animation
        }
        

        bool isKandarClose = false; //Se kandar e' vicino al Tuaro.
        /// <summary>
        /// Keeps HandleCollisions running after a spawn until the first landing, even when the
        /// player is far away.
        /// </summary>
        bool hasTouchGroundOnce = false; //Se era gia' andato verso Kandar
        //Prende il GroundTile su cui sta per atterrare il Tauro
        List<GroundTile> grToCheck = new List<GroundTile>(20); //VODOO
        /// <summary>
        /// The left foot captured at the start of the latest ground check. Draw also reads it to
        /// place the shadow, so the shadow follows the last ground pass.
        /// </summary>
        Vector2 lFoot = new Vector2();
        /// <summary>
        /// Marks the enemy as standing on the first suitable segment under its feet and moves it
        /// onto that segment's line. Segments are assumed to run from pointA on the left to pointB
        /// on the right.
        /// </summary>
        public void HandleCollisions(GroundTile[] ground) 
        {
            lFoot = LeftFoot;

            isOnGround = false;
            for (int ttt = 0; ttt < grToCheck.Count; ttt++)
            {
                grToCheck[ttt] = null; //VODOO
            }
            grToCheck.Clear();
            isOnGround = false;
            // A segment is a candidate when its left end lies between the feet, when it spans both
            // feet, or when its right end lies between the feet.
            for (int i = 0; i < groundLocal.Length; i++)
            {
                GroundTile g = groundLocal[i];
                if ((g.pointA.X >= lFoot.X && g.pointA.X <= RightFoot.X) ||
                    (g.pointA.X <= lFoot.X && g.pointB.X >= RightFoot.X) ||
                    (g.pointB.X <= RightFoot.X && g.pointB.X >= lFoot.X)) grToCheck.Add(g);
                g = null; //VODOO
            }

            float sloap;
            foreach (GroundTile gr in grToCheck)
            {
                // Segments flagged isKillingPlayer are never stood on, so the enemy falls through
                // them.
                if (gr.isKillingPlayer == true) continue;
                sloap = (gr.pointB.Y - gr.pointA.Y) / (gr.pointB.X - gr.pointA.X);
                // The left foot must be within 35 pixels above or below the segment's line at the
                // foot's X, after rounding. This tolerance lets the enemy catch a slope while
                // walking or falling.
                if ((lFoot.Y >= (float)Math.Round(gr.pointA.Y + sloap * (lFoot.X - gr.pointA.X)) && lFoot.Y <= (float)Math.Round(gr.pointA.Y + sloap * (lFoot.X - gr.pointA.X)) + 35) ||
                    (lFoot.Y <= (float)Math.Round(gr.pointA.Y + sloap * (lFoot.X - gr.pointA.X)) && lFoot.Y >= (float)Math.Round(gr.pointA.Y + sloap * (lFoot.X - gr.pointA.X)) - 35))
                {
                    // A segment is accepted in one of three ways: it begins between the feet and
                    // is shallow (slope magnitude at most 0.5); the left foot is on it and the
                    // right foot is past its end; or both feet are within it.
                    if ((lFoot.X < gr.pointA.X && Math.Abs(sloap) <= 0.5f && RightFoot.X > gr.pointA.X && RightFoot.X <= gr.pointB.X) ||
                        (lFoot.X >= gr.pointA.X && lFoot.X <= gr.pointB.X && RightFoot.X >= gr.pointB.X) ||
                        (lFoot.X >= gr.pointA.X && RightFoot.X <= gr.pointB.X))
                    {
                        this.Velocity = new Vector2(velocity.X, 0);
                        // Places the top so the left foot sits exactly on the line. For example,
                        // on (0, 500)–(200, 600) with the left foot at X 100, the slope is 0.5,
                        // the line is at 550, and position.Y becomes 294. Flat segments take
                        // pointA.Y directly, so no rounding from the slope term creeps in.
                        this.Position = new Vector2(Position.X, (gr.pointA.Y + sloap * (lFoot.X - gr.pointA.X) - Height));
                        if (gr.pointA.Y == gr.pointB.Y) position.Y = gr.pointA.Y - Height;
                        this.isOnGround = true;
                        this.hasShadow = true;
                        // Standing on the steep start of a first segment or the steep end of a
                        // last segment hides the shadow.
                        if ((gr.isFirstSegment && LeftFoot.X > gr.pointA.X && Math.Abs(sloap) >= 0.5f && RightFoot.X > gr.pointA.X && RightFoot.X <= gr.pointB.X) ||
                            (gr.isLastSegment && (LeftFoot.X >= gr.pointA.X && Math.Abs(sloap) >= 0.5f && RightFoot.X >= gr.pointB.X - 10)))
                            hasShadow = false;
                        // The first matching segment wins and the rest are ignored.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This enemy fires nothing, so DrawAdditiveWeapon has nothing to draw.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            //NULL
            return;
        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Nothing is drawn until some animation has been played on the body sprite.
            if (sprite.Animation == null)
                return;

            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            // Later assignments override earlier ones. From low to high priority: frozen tint, red
            // flamed-hit flash, death tint, poison shimmer, burn colour.
            Color c = Color.White;

            if (isFreezed && !isGettinHit)
            {
                c = deathColor;
            }

            if (isFlamed && this.isGettinHit)
            {
                c = Color.Red;
            }

            // A frozen sprite is paused and drawn with neither shadow nor the poison and burn
            // tints.
            if (this.isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0f, flip, c, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;

                // Each draw shrinks the sprite by 0.005 and spins it by 1, so it takes about 200
                // draws to shrink from full size to nothing.
                if (this.isBlackHoled)
                {
                    if (scale > 0f)
                        scale -= 0.005f;
                    rotation += 1f;
                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, c, isGameAnimatingSprites);
                    return;
                }

                if (this.isDying)
                {
                    sprite.Animation.mustAnimate = false;
                    c = deathColor;
                    // Next(4) returns 0 to 3, so about one draw in four is skipped, which makes
                    // the dying body flicker.
                    if (n.Next(4) == 1) return;
                }

                float s = 1f;
                // The shadow sits 80 pixels right of position when walking left and 40 when
                // walking right, and 70 pixels above the last recorded foot line.
                shadowPos.X = position.X + 60 + -20 * direction;
                shadowPos.Y = lFoot.Y - 70;

                if (hasShadow)
                {
                    shadowSprite.Animation.mustAnimate = true;
                    if (!isBlackHoled)
                        shadowSprite.Draw(gameTime, sb, shadowPos, 0f, s, SpriteEffects.None, Color.White, isGameAnimatingSprites);
                }

                // Poison chooses fresh red and blue values on every draw: red from 120 to 154 and
                // blue from 180 to 244. This makes the tint shimmer.
                if (isPoisoned)
                {
                    deathColor = Color.DarkViolet;
                    deathColor.R = (byte)n.Next(120, 155);
                    deathColor.B = (byte)n.Next(180, 245);
                    c = deathColor;
                }

                if (isBurning)
                {
                    // Green rises by 18 on each draw. In C#'s default unchecked context the byte
                    // wraps past 255, so the burn colour cycles.
                    burnColor.G += 18;
                    deathColor = burnColor;
                    c = deathColor;
                }

                // The body is drawn only while the player is close, but the shadow above is drawn
                // either way.
                if (isKandarClose)
                    sprite.Draw(gameTime, sb, Position, 0f, flip, c, isGameAnimatingSprites);
            }
        }
    }
}
