/*
 * An enemy that walks back and forth, reversing every few seconds, and takes damage from player
 * weapons and companion strikes. When its hit points run out or it is winded, Update moves it
 * through a cycle of flags: isDecomposing plays the break-apart animation, isKO keeps it on the
 * ground for five seconds, and isRecomposing plays the reassembly and restores full health. While
 * it is frozen, it shakes in place and does not walk. Draw picks the flip and a tint from the
 * status flags. LoadContent and startUp must both run before the first Update, because they create
 * the animations and set the speed, health and shake values.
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
    class Pupazzo : Enemy
    {
        public Animation walkAnimation;
        public Animation decomposeAnimation;
        public Animation composeAnimation;
        public Animation groundAnimation;
        public Animation vibeAnimation;

        public AnimationPlayer sprite;

        public SoundEffect chuckleSound;
        public SoundEffectInstance chuckleSoundEffectInstance;

        /// <summary>
        /// Holds only the tiles passed to LoadContent whose pointA.X is at least 6100 and whose
        /// pointB.X is below 12000.
        /// </summary>
        GroundTile[] groundLocal;
        /// <summary>
        /// State for the freeze shake. vFrz is the pixel step and sFrz a sign toggle; startUp sets
        /// them to -4 and -1.
        /// </summary>
        float vFrz,sFrz;

        SpriteEffects flip; 

        /// <summary>
        /// dim is the vertical offset from position down to the feet. maxMoves is only reset in
        /// startUp.
        /// </summary>
        int dim = 50, maxMoves;
        float maxTimeForStayGround = 5f;
        float timeForStayGround, timeChangeDirection, maxTimeToChangeDirection=3f;
        /// <summary>
        /// The hit handlers ignore all damage while any of these three flags is set. Decompose, the
        /// KO timer in Update and Recompose hand the state from one flag to the next.
        /// </summary>
        bool isDecomposing = false, isRecomposing = false,isKO=false;

        public Vector2 rightFoot = new Vector2();
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        /// <summary>
        /// Each read rewrites the public leftFoot field and returns it. Because Vector2 is a
        /// struct, the caller gets a copy, not the field.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                leftFoot.X = position.X + 10;
                leftFoot.Y = position.Y + dim;
                return leftFoot;
            }
        }
        /// <summary>
        /// The feet sit 10 and 30 pixels right of position and dim (50) pixels below it.
        /// </summary>
        public Vector2 RightFoot
        {
            get
            {
                rightFoot.X = position.X + 30;
                rightFoot.Y = position.Y + dim;
                return rightFoot;
            }
        }
        /// <summary>
        /// A fixed 60, independent of dim and of the collision box height.
        /// </summary>
        public int Height
        {
            get { return 60; }
        }
        public Vector2 leftFoot = new Vector2();
        public Rectangle collisionBox = new Rectangle();
        public Rectangle CollisionBoxToCompare
        {
            get {return CollisionBox;}            
        }

        /// <summary>
        /// The box is recomputed into the shared field on every read. With position (100,200) it
        /// spans X 85 to 105 and Y 165 to 255.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X - 15;
                collisionBox.Y = (int)position.Y - 35;
                collisionBox.Width = 20;
                collisionBox.Height = 90;
                return collisionBox;
            }
        }
        
        public Vector2 LeftHead
        {
            get { return new Vector2(position.X, position.Y); }
        }
        public Vector2 RightHead
        {
            // Depends on sprite.Animation being set, because it reads the current animation's
            // RealFrameWidth.
            get { return new Vector2(position.X + sprite.Animation.RealFrameWidth, position.Y); }
        }

        /// <summary>
        /// LoadContent creates the animations and plays walkAnimation again, so this constructor
        /// only prepares the player object.
        /// </summary>
        public Pupazzo()
        {
            sprite = new AnimationPlayer();
            sprite.PlayAnimation(walkAnimation);
        }

        /// <summary>
        /// Creates every animation and the sound used by Update and Draw. The ground array is only
        /// read, to fill groundLocal.
        /// </summary>
        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game)
        {
            LoadAnimations(cm);

            walkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Pupazzo/PupazzoWalk"), 0.05f, true);
            decomposeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Pupazzo/PupazzoExplode"), 0.08f, false);
            composeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Pupazzo/PupazzoRicompone"), 0.08f, false);
            groundAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Pupazzo/PupazzoATerra"), 0.05f, true);
            vibeAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Pupazzo/PupazzoVibra"), 0.05f, true);

            // Draw sets mustAnimate on whichever animation is playing (false while frozen, true
            // otherwise). So this value lasts only until groundAnimation is first drawn unfrozen.
            groundAnimation.mustAnimate = false;
            sprite.PlayAnimation(walkAnimation);
            
            chuckleSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/pupazzo");
            chuckleSoundEffectInstance = chuckleSound.CreateInstance();

            groundLocal = ground.Where(i => i.pointA.X >= 6100 && i.pointB.X < 12000).ToArray();
        }

        public override void Unloadcontent(Game game)
        {
        }

        public override void ShutSounds()
        {

        }

        /// <summary>
        /// Resets all status flags and restores the starting values: 120 hit points, speed 200,
        /// facing right, and the shake step and sign.
        /// </summary>
        public void startUp()
        {
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false; isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            isGettinHit = false;
            isFreezed = false;
            direction = 1;
            facing = direction;
            hitPoints = 120;
            isHitting = false;
            isOnGround = false;
            isSpawning = true;
            sprite.FrameIndex = 0;
            speed = 200;
            maxMoves = 0;
            timeChangeDirection = 0;
            vFrz = -4f;
            sFrz = -1;
        }

        /// <summary>
        /// timeChangeDirection adds up frame time, and the direction flips once it passes 3
        /// seconds. The step is speed times the frame time: at 200 and 1/60 s that is about 3.33
        /// pixels, applied in the current direction.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            timeChangeDirection += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (timeChangeDirection > maxTimeToChangeDirection)
            {
                direction *= -1;
                facing = direction;
                timeChangeDirection = 0f;
            }

            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            position.X += velocity.X * direction;

            sprite.PlayAnimation(walkAnimation);
        }

        public override void Attack()
        {

        }

        /// <summary>
        /// Handles a companion strike. It deducts damage and shows a floating number of damage
        /// times 10, but unlike bullets it awards no score.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isKO || isDecomposing || isRecomposing)
                return;

            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;

                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0f);

                
                { sHit.Clear(); sHit.Append("-" + (damage * 10)); txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true); }
                audio.PlaySound(hitSoundI);
            }
        }
        /// <summary>
        /// Tests each weapon against the collision box. isFlamed is cleared first, so the flame
        /// tint lasts only for frames with a new flaming hit, unless burning sets it again.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isKO || isDecomposing || isRecomposing) 
                return;

            isFlamed = false;

            foreach (Weapon w in lb)
            {
                if (w.isActiveAndReady() && w.HitBox.Intersects(CollisionBox))
                {
                    // A weapon that is not enemy-passable is deactivated here, so it lands only
                    // once. A passable weapon stays active and can hit again on later frames.
                    if (!w.isEnemyPassable)
                        w.isActive = false;

                    isGettinHit = true;
                    hitPoints -= w.damage;


                    cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing, 1f, Color.White, 0.0f);

                    if (w.isEnemyPassable)
                    {
                        if (w.hitPassableSoundInstance != null)
                            audio.PlaySound(w.hitPassableSoundInstance);
                    }
                    else
                        w.PlayHitSound(audio);

                    if (w.damage > 0)
                    {
                        // The score is damage times 10, doubled when the player has
                        // hasQuadrifoglio. For example, a damage of 3 gives 30, or 60 with the
                        // flag.
                        kandar.scorePoints += (int)w.damage * 10 * (kandar.hasQuadrifoglio ? 2 : 1);

                        { sHit.Clear(); sHit.Append("-" + (int)w.damage * 10); txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 20), 5f, Color.Red, true, w.facing, true); }
                    }


                    deathColor = Color.White;
                    // When armourWear is 3, the hit tint becomes R50 G250 B250 instead of white,
                    // unless a flame or burn effect then sets it to red.
                    if (kandar.armourWear == 3)
                    {
                        deathColor.R = 50;
                        deathColor.G = 250;
                        deathColor.B = 250;
                    }

                    if (w.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }

                    if (w.mustBurn)
                    {
                        // The text appears only when burning starts. isBurning is never cleared in
                        // this class, so the burn tint stays from then on.
                        if (!isBurning)
                        { strEffect.Clear(); strEffect.Append("BURNING!"); txtToDraw.Add(strEffect, 1.0f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40), 20f, Color.Red, true, w.facing, true); }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    if (w.mustPoison && !isPoisoned)
                    {
                        if (!isPoisoned)
                        { strEffect.Clear(); strEffect.Append("POISONED!"); txtToDraw.Add(strEffect, 1.0f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40), 20f, Color.Violet, true, w.facing, true); }
                        isPoisoned = true;
                    }

                    // Freezing sets both timers to their maximums. A frozen enemy skips Walk, and
                    // Update counts freezeTime down.
                    if (w.mustFreeze && !isFreezed)
                    {
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;

                        { strEffect.Clear(); strEffect.Append("FROZEN!"); txtToDraw.Add(strEffect, 1.0f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40), 20f, Color.Blue, true, w.facing, true); }
                    }
                }
            }

        }

        /// <summary>
        /// Runs every frame while isDecomposing is set. Once the animation's frame index reaches 7,
        /// the state switches to KO and the ground timer starts from zero.
        /// </summary>
        private void Decompose()
        {
            sprite.PlayAnimation(decomposeAnimation);

            if(sprite.FrameIndex>=  7)
            {
                isDecomposing = false;
                isKO = true;
                timeForStayGround = 0f;
            }
        }
        /// <summary>
        /// Once frame index 6 is reached, all three state flags are cleared and hit points return
        /// to 120, so the enemy walks again on the next frame.
        /// </summary>
        private void Recompose()
        {
            sprite.PlayAnimation(composeAnimation);

            if (sprite.FrameIndex >= 6)
            {
                isRecomposing = false;
                isDecomposing = false;
                isKO = false;
                timeForStayGround = 0f;
                hitPoints = 120;
            }
        }
        /// <summary>
        /// Runs every frame in a fixed order: freeze handling, then the KO, decompose and recompose
        /// states, then the normal walking state. Only the walking state checks hits, contact with
        /// the player, defeat and Walk.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isSpawning = false;

            if (isFreezed)
            {
                // In the final third of the freeze, the shake runs. Starting from vFrz -4 and sFrz
                // -1, X moves +4 on one frame, nothing on the next, then -4, which nets zero over
                // four frames.
                if (freezeTime < MaxFreezeTime / 3.0f)
                {
                    if (sFrz <= 0)
                    {
                        vFrz *= -1;
                        position.X += vFrz;
                    }

                    sFrz *= -1;
                }

                // Math.Max clamps the timers at zero, so a long frame cannot push them negative
                // before the unfreeze check below.
                if (freezeTime > 0)
                    freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                if (freezeTime <= 0)
                    isFreezed = false;
            }
            else
            {
                // The chuckle sound is played on every unfrozen frame while the player is within
                // 250 pixels horizontally and 100 vertically.
                if(Math.Abs(Position.X-kandar.Position.X)<=250 && Math.Abs(Position.Y - kandar.Position.Y) <= 100)
                {
                    audio.PlaySound(chuckleSoundEffectInstance);
                }
            }



            if (isKO)
            {
              isWinded = false;
                
                // The ground stay lasts 5 seconds. After 3 seconds (5 minus 2) the vibrate
                // animation replaces the ground animation.
                if (timeForStayGround > maxTimeForStayGround-2.0f)                  
                    sprite.PlayAnimation(vibeAnimation);
               else
                    sprite.PlayAnimation(groundAnimation);

               isGettinHit = false;
                timeForStayGround += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Once the stay passes 5 seconds, control moves to the recompose state. isKO is
                // cleared here, so the next frame goes to Recompose.
                if (timeForStayGround > maxTimeForStayGround)
                {
                    timeForStayGround = 0f;
                    isRecomposing = true;
                    isKO = false;
                }

            }
            else
            {
                if (isDecomposing)
                {
                    isGettinHit = false;
                    Decompose();
                }
                else
                {
                    if (isRecomposing)
                    {
                        
                        Recompose();
                    }
                    else
                    {
                        // Resets the hit tint before bullet collisions so that a hit in this frame
                        // can set it again.
                        deathColor = Color.White;

                        isGettinHit = false;

                        UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

                        // Contact marks the player as hit unless this enemy is frozen or the
                        // player is invincible. The other three flags are always false in this
                        // branch.
                        if (CollisionBoxToCompare.Intersects(kandar.HitBox))
                            if (!isFreezed && !kandar.isInvincible && !isDecomposing && !isRecomposing && !isKO)
                            {
                                kandar.isGettingHit = true; 
                            }

                        // Each defeat awards 200 points, or 400 with hasQuadrifoglio. The enemy
                        // reassembles afterwards, so it can be defeated and scored again. Being
                        // winded starts the same break-apart cycle.
                        if (hitPoints <= 0 || isWinded)
                        {
                            kandar.scorePoints += 200 * (kandar.hasQuadrifoglio ? 2 : 1);

                            isDecomposing = true;
                            isFreezed = false;
                            isKO = false;
                            timeForStayGround = 0f;
                        }

                        // While winded, timeToBeWinded counts up, and isWinded clears once it
                        // passes maxTimeToBeWinded. The KO branch also clears isWinded.
                        if (isWinded)
                        {
                            timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (timeToBeWinded > maxTimeToBeWinded)
                            {
                                timeToBeWinded = 0;
                                isWinded = false;
                            }
                        }

                        
                            // Falling below Y 6400 deactivates the enemy.
                            if (position.Y > 6400)
                                isActive = false;

                        if (!isFreezed)
                        {
                            // If defeat was detected earlier in this frame, isDecomposing is
                            // already set, so the enemy does not walk.
                            if (!isKO && !isDecomposing && !isRecomposing)
                                Walk(gameTime);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only on the last frame of the given animation.
        /// </summary>
        private bool checkForStopAnimation(Animation chosenAnimation)
        {
            if (sprite.FrameIndex == chosenAnimation.FrameCount - 1)
            {
                return true;
            }
            else
                return false;


        }

        public void HandleCollisions(GroundTile[] ground)
        {
        }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // A facing of 0 leaves the previous flip unchanged.
            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else
                if (facing > 0)
                flip = SpriteEffects.None;

            // The tint is chosen in order, with later rules winning: the hit colour, then a random
            // poison colour, then flame red, then the burn colour.
            Color tint = Color.White;

            if (isGettinHit)
                tint = deathColor;

            
            // While frozen, the current animation is paused and drawn cyan at scale 1.2, and the
            // other tints are ignored.
            if (isFreezed)
            {
                
                    sprite.Animation.mustAnimate = false;

                sprite.Draw(gameTime, sb, position, 0f, 1.2f, flip, Color.Cyan, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;

                if (isPoisoned)
                {

                    deathColor = Color.DarkViolet;
                    // The random red and blue values make the poison colour flicker from frame to
                    // frame.
                    deathColor.R = (byte)(n.Next(120, 155));
                    deathColor.B = (byte)(n.Next(180, 245));

                    tint = deathColor;
                }



                if (isFlamed)
                    tint = Color.Red;



                if (isBurning)
                {
                    // The sums are cast to byte, which wraps past 255 in the default unchecked
                    // context, so the burn colour cycles over time.
                    burnColor.G = (byte)(burnColor.G + 18);
                    burnColor.R = (byte)(burnColor.R + 1);

                    deathColor = burnColor;

                    tint = deathColor;
                }
                
                  sprite.Draw(gameTime, sb, position, 0f, 1.2f, flip, tint, isGameAnimatingSprites);
            }
        }

        /// <summary>
        /// A shared generator used only for the poison flicker.
        /// </summary>
        private static Random n = new Random();
    }
}
