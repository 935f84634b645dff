/*
 * A fixed enemy that hurts the player on contact while it stands up. When its hit points run out,
 * it sinks, waits low for a while, then rises again with full hit points instead of being removed
 * here. Update runs a state machine over the isLow, isRising, isStaring and isRetreating flags,
 * and the collision methods damage it only while it is neither low nor retreating. Draw picks the
 * animation and tint from those flags and the status effects. LoadContent must run before Update
 * or Draw, because both use its animations, and StartUp(difficulty) resets the state for a new
 * run.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Cast_Of_The_Seven_Godsends
{
    class PiantaBuco : Enemy
    {
        /// <summary>
        /// A single player shows both animations; which one plays depends on the state flags.
        /// </summary>
        AnimationPlayer sprite = new AnimationPlayer();
        Animation riseAnimation;
        Animation mainAnimation;

        /// <summary>
        /// Each flag is one phase of the cycle: low (hidden, timing), rising, staring (upright,
        /// looping) and retreating (sinking back down).
        /// </summary>
        bool isRising;
        bool isStaring;
        bool isLow;
        bool isRetreating;
        float timerToStayLow;
        /// <summary>
        /// StartUp overwrites this with a value that depends on difficulty.
        /// </summary>
        float maxTimerToStayLow = 1f;
        float moves;

        /// <summary>
        /// vFrz and sFrz drive the shake while frozen: vFrz is the pixel step, and the sign of sFrz
        /// decides on which frames a step happens.
        /// </summary>
        float vFrz;
        float sFrz;

        /// <summary>
        /// The same Rectangle is mutated and returned on every get; for example, position (100,200)
        /// gives a box at (165,210), 25 wide and 130 tall.
        /// </summary>
        public Rectangle collisionBox = new Rectangle();
        public override Rectangle CollisionBox 
        {
            get
            {
                collisionBox.X = (int)position.X + 65;
                collisionBox.Y = (int)position.Y + 10;
                collisionBox.Width = 25;
                collisionBox.Height = 130;
                return collisionBox; 
            }
        }
        public float maxMoves = 640;


        public void LoadContent(ContentManager cm)
        {

            // The rise animation does not loop, so its frame index can mark when rising has
            // finished; in reverse it also serves for sinking.
            riseAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/PiantaBuco/Pianta_Born"), 0.1f, false);
            mainAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/PiantaBuco/Pianta_Swing"), 0.1f, true);
        }

        public override void Unloadcontent(Game game)
        {

        }

        public override void Attack()
        {
            
        }

        /// <summary>
        /// The base StartUp runs first, so the resets below override anything it sets.
        /// </summary>
        public void StartUp(Difficulty difficulty)
        {
            StartUp();

            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            canBeChased = false;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            hitPoints = 100;

            isRetreating = false;

            isLow = false;
            isRising = false;
            isStaring = true;

            // These start values give the shake its first move of +4 pixels (see Update).
            vFrz = -4;
            sFrz = -1;

            // Below Normal it stays hidden for 1.6 seconds; at Normal and above, for 1 second.
            maxTimerToStayLow = 1.6f;
            if (difficulty >= Difficulty.Normal)
            {
                maxTimerToStayLow = 1f;
            }
        }

        public override void ShutSounds()
        {

        }
        static Random n = new Random();
        /// <summary>
        /// Per-frame hit and wind flags are cleared before bullets are checked, so they reflect
        /// only this frame's hits. After that, either the freeze is processed or the state machine
        /// runs.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar,
                                    Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isWinded = false;
            deathColor = Color.White;
            isGettinHit = false;
            UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);

            if (isFreezed)
            {
                // In the last third of the freeze it shakes. sFrz flips sign every frame, and only
                // when it was negative does vFrz flip and move X. Trace from -4/-1: X+4, then no
                // move, then X-4, then no move, which nets zero every four frames.
                if (freezeTime < MaxFreezeTime / 3.0f)
                {
                    if (sFrz <= 0f)
                    {
                        vFrz = vFrz * -1;
                        position.X += vFrz;
                    }
                    sFrz = sFrz * -1;
                }
                if (freezeTime > 0)
                {
                    freezeTime = Math.Max(0f, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                }
                blinkFreezeTimer = Math.Max(0f, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                // Draw stops the animation while frozen, so thawing must restart it.
                if (freezeTime <= 0)
                {
                    isFreezed = false;
                    sprite.Animation.mustAnimate = true;
                }
            }
            else
            {
                // Contact damage applies only while it is above ground.
                if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed && !isLow)
                {
                    kandar.isGettingHit = true;
                }

                // While low it stays on frame 0 and accumulates time; once the time passes the
                // limit, it starts rising.
                if (isLow == true)
                {
                    sprite.FrameIndex = 0;
                    riseAnimation.mustAnimate = false;
                    timerToStayLow += (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (timerToStayLow > maxTimerToStayLow)
                    {
                        timerToStayLow = 0;
                        isLow = false;
                        isRising = true;
                        sprite.PlayAnimation(riseAnimation);
                    }
                }

                if (isRising == true)
                {
                    sprite.PlayAnimation(riseAnimation);
                    riseAnimation.mustAnimate = true;
                    // Frame 3 of the rise animation ends the rise; staring then makes Draw switch
                    // to the looping animation.
                    if (sprite.FrameIndex >= 3)
                    {
                        isRising = false;
                        isStaring = true;
                    }
                    
                }

                // Defeat awards 100 points, or 200 with hasQuadrifoglio, and restores hit points.
                // It then starts retreating from frame 3 of the rise animation.
                if (hitPoints <= 0)
                {
                    kandar.scorePoints += 100 * (kandar.hasQuadrifoglio ? 2 : 1);
                    hitPoints = 100;
                    isStaring = false;
                    isRetreating = true;
                    isRising =  false;
                    isLow = false;

                    sprite.PlayAnimation(riseAnimation);
                    sprite.FrameIndex = 3;
                }
                // This follows the defeat check so the retreat begins on the same frame. Draw
                // plays the animation in reverse, and reaching frame 0 means it has fully sunk.
                if (isRetreating)
                {
                    sprite.PlayAnimation(riseAnimation);
                    if (sprite.FrameIndex <= 0)
                    {
                        isLow = true;
                        isRetreating = false;
                    }
                }
            }
        }
        


        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine,
                                                     TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // It cannot be hit while hidden or sinking.
            if (isLow || isRetreating)
                return;

            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0f);

                sHit.Clear();
                // The floating number shows damage multiplied by 10.
                sHit.Append("-" + (damage * 10));
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y),
                              5f, Color.Red, true, 1, true);

                audio.PlaySound(hitSoundI);
            }
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine,
                                                     TextPointDraw txtToDraw, AudioManager audio)
        {
            // This is cleared before the early return, so the flame tint lasts only on frames when
            // a flaming weapon hits.
            isFlamed = false;
            if (isLow || isRetreating)
                return;

            foreach (Weapon w in lb)
            {
                if (w.isActiveAndReady() && w.HitBox.Intersects(CollisionBox))
                {
                    // Passable weapons stay active and keep travelling after the hit.
                    if (!w.isEnemyPassable)
                        w.isActive = false;

                    isGettinHit = true;
                    hitPoints -= w.damage;
                    cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing, 1f, Color.White, 0f);

                    // Passable weapons play their own sound only if one is set; others use their
                    // standard hit sound.
                    if (w.isEnemyPassable)
                    {
                        if (w.hitPassableSoundInstance != null)
                            audio.PlaySound(w.hitPassableSoundInstance);
                    }
                    else
                        w.PlayHitSound(audio);

                    if (w.damage > 0)
                    {
                        sHit.Clear();
                        sHit.Append("-" + ((int)w.damage * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 20),
                                      5f, Color.Red, true, w.facing, true);
                    }
                    deathColor = Color.White;

                    // With armourWear 3, the hit tint becomes a light cyan.
                    if (kandar.armourWear == 3)
                    {
                        deathColor.R = 50;
                        deathColor.G = 250;
                        deathColor.B = 250;
                    }
                    // Check effects of weapon
                    if (w.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    // The "BURNING!" text shows only on the first burning hit, but the burn and
                    // flame flags are set on every burning hit.
                    if (w.mustBurn)
                    {
                        if (!isBurning)
                        {
                            strEffect.Clear();
                            strEffect.Append("BURNING!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40),
                                               20f, Color.Red, true, w.facing, true);
                        }
                        isBurning = true;
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    if (w.mustPoison && !isPoisoned)
                    {
                        if (!isPoisoned)
                        {
                            strEffect.Clear();
                            strEffect.Append("POISONED!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40),
                                               20f, Color.Violet, true, w.facing, true);
                        }
                        isPoisoned = true;
                    }
                    // An enemy that is already frozen is skipped, so repeated freezing hits do not
                    // restart freezeTime.
                    if (w.mustFreeze && !isFreezed)
                    {
                        isFreezed = true;

                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;

                        strEffect.Clear();
                        strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40),
                                           20f, Color.Blue, true, w.facing, true);
                    }
                }
            }
        }
        public override void Walk(GameTime gameTime)
        {
            
        }

        /// <summary>
        /// It has no extra weapons, so DrawAdditiveWeapon is left empty.
        /// </summary>
        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            
            Color drawColor = Color.White;
            // While frozen it is drawn cyan with the animation stopped; Update restarts the
            // animation on thaw.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0.0f, 1.0f, SpriteEffects.None, Color.Cyan, isGameAnimatingSprites);
                
            }
            else
            {
                // The poison tint randomises red and blue on every draw, which makes it flicker.
                if (isPoisoned)
                {
                    deathColor = Color.DarkViolet;
                    deathColor.R = (byte)n.Next(120, 155);
                    deathColor.B = (byte)n.Next(180, 245);
                    drawColor = deathColor;
                }

                if (isFlamed)
                    drawColor = Color.Red;

                // Checks run in order, so burning overrides the flame tint, which overrides
                // poison. Green rises by 18 on each drawn frame, so the burn tint keeps changing.
                if (isBurning)
                {
                    burnColor.G += 18;
                    deathColor = burnColor;
                    drawColor = deathColor;
                }
                // Setting the looping animation here completes the switch from rise to stare.
                if (isStaring)
                    sprite.PlayAnimation(mainAnimation);

                // Retreating plays the rise animation backwards, which makes it look like it is
                // sinking.
                if (isRetreating)
                    sprite.DrawInverseAnimation(gameTime, sb, position, 0.0f, 1.0f, SpriteEffects.None, drawColor, isGameAnimatingSprites);
                else
                    sprite.Draw(gameTime, sb, position, 0.0f, SpriteEffects.None, drawColor, isGameAnimatingSprites);
            }
        }
    }
}
