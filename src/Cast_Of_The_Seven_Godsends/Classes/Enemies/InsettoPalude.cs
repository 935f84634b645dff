/*
 * Defines a one-hit-point flying enemy that spawns ahead of a given position, drifts left at a
 * random speed and zigzags vertically. LoadContent must run first to build and start the
 * animations, and StartUp resets the per-spawn state. Update then runs one of three exclusive
 * modes each frame: black-hole pull, wind push, or normal play with bullet hits, movement or
 * freezing. The flags isBlackHoled, isWinded, isFreezed and isFlamed set by Update also pick the
 * tint, rotation and scale in Draw. Touching the player through the narrower inner box sets
 * kandar.isGettingHit.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    class InsettoPalude : Enemy
    {
        //variabili Note globali
        static Random n = new Random();
        AnimationPlayer sprite;
        /// <summary>
        /// Sign of the vertical motion: randomized at StartUp and flipped by Walk each time the
        /// vertical speed passes 5.
        /// </summary>
        int directionY = 1;
        float rotation = 0f;
        float scale = 1f;
        /// <summary>
        /// Pivot used only by the winded draw path, so the spinning sprite turns around this point.
        /// </summary>
        Vector2 origin = new Vector2(16f, 16f);

        // Collision box
        #region colors and draw items
        Rectangle collisionBox;
        public override Rectangle CollisionBox
        {
            get
            {
                // Box used for incoming hits (bullets and the check box in
                // UpdateFamiglioCollision): 44x64, shifted 10 px right of position.
                collisionBox.X = (int)position.X + 10;
                collisionBox.Y = (int)position.Y;
                collisionBox.Width = 44;
                collisionBox.Height = 64;
                return collisionBox;
            }
        }
        #endregion

        #region collision & aggro
        Rectangle collisionBoxCheHitta;
        private Rectangle CollisionBoxCheHitta
        {
            get
            {
                // Narrower 14x54 box starting 30 px right of position; Update uses it to hit the
                // player, so the player is touched on a thinner band than the one weapons can hit.
                collisionBoxCheHitta.X = (int)position.X + 30;
                collisionBoxCheHitta.Y = (int)position.Y;
                collisionBoxCheHitta.Width = 14;
                collisionBoxCheHitta.Height = 54;
                return collisionBoxCheHitta;
            }
        }
        #endregion

        #region carica
        public Animation flyAnimation;
        public Animation deathAnimation;
        #endregion

        #region Start-up
        public void LoadContent(ContentManager cm) 
        {
            LoadAnimations(cm);
            // The fly animation loops and the death animation plays once, both at 0.08 per frame;
            // the death one is only handed to cine when hit points run out.
            flyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/InsettoPalude/Insetto_Palude"), 0.08f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/InsettoPalude/Insetto_Palude_Die"), 0.08f, false);
            sprite.PlayAnimation(flyAnimation);
            isInCycle = true;
        }
        public override void Unloadcontent(Microsoft.Xna.Framework.Game game) {}
        public void StartUp(GameTime gt, Vector2 pos, int level)
        {
            StartUp();
            isEnemyActive = true;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;

            rotation = 0f;
            scale = 1f;
            // Spawns 1000 to 1799 px to the right of pos, since Next(800) gives 0..799; e.g. pos.X
            // = 200 and a roll of 300 give X = 1500.
            position.X = pos.X + 1000f + n.Next(800);
            // Level 2 uses a fixed band of 500..599; other levels use pos.Y - 500 plus 0..799.
            if(level == 2) position.Y = n.Next(500, 600);
            else position.Y = pos.Y - 500f + n.Next(800);
            
            hitPoints = 1;
            facing = -1;
            direction = -1;
            if (n.Next(2) == 1) directionY = -1;
            // Pixels per second, 80..449, because the upper bound of Next is exclusive.
            speed = n.Next(80, 450);

            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;

            #region init
            // Shake state for the end of a freeze, reset so each spawn starts the wobble from the
            // same phase.
            vFrz = -4;
            sFrz = -1;
            #endregion
        }
        public override void ShutSounds() { }
        #endregion

        #region game functions
        /// <summary>
        /// Single-box hit, e.g. from a companion attack: subtracts damage, shows the current sHit
        /// text and plays the hit sound. Unlike the bullet path it awards no score. The isActive
        /// check queues the death animation only once.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            if (isDying) return;
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;

                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1.0f, Color.White, 0.0f);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5f, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                if (hitPoints <= 0 && isActive)
                {
                    isActive = false;
                    cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1.0f, deathColor, 0.0f);
                }
            }
        }
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds,  Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Cleared every call, so the red flame tint lasts only for frames in which a flaming
            // weapon actually hits.
            isFlamed = false;
            foreach (Weapon a in lb)
            {
                if (a.isActiveAndReady() && a.HitBox.Intersects(CollisionBox))
                {
                    hitPoints -= a.damage;
                    if (a.damage > 0)
                    {
                        sHit.Clear();
                        // The number shown is the damage times 10, so a damage of 1 shows "-10".
                        sHit.Append("-" + ((int)a.damage * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(a.Position.X + a.directionX * 100, a.Position.Y - 20), 5f, Color.Red, true, a.facing, true);
                    }


                    // Passable weapons keep flying through the enemy; all others are spent on this
                    // hit.
                    if (!a.isEnemyPassable) a.isActive = false;
                    //facciamo reazioni
                    cine.Add(a.bulletHitAnimation, a.Position, a.sprite, facing, 1.0f, Color.White, 0.0f);
                    if (a.isEnemyPassable) { if (a.hitPassableSoundInstance != null) audio.PlaySound(a.hitPassableSoundInstance); }
                    else a.PlayHitSound(audio);

                    deathColor = Color.White;
                    if (kandar.armourWear == 3) deathColor = Color.Cyan;
                    if (hitPoints <= 0 && isActive)
                    {
                        // Kill is worth 10 points, or 20 when the player has hasQuadrifoglio.
                        kandar.scorePoints += 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                        isActive = false;
                        cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1.0f, deathColor, 0.0f);
                    }
                    if (a.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    // Only a hit on an unfrozen enemy starts a freeze, so further freezing hits do
                    // not extend the timer.
                    if (a.mustFreeze && !isFreezed)
                    {
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;

                        strEffect.Clear();
                        strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width/2, a.Position.Y - 40f), 20f, Color.Blue, true, a.facing, true);
                    }
                }
            }
        }
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            #region init values
            deathColor = Color.White;
            isGettinHit = false;
            #endregion

            if(isBlackHoled)
            {
                isGettinHit = false;
                // Moves along the straight line from the enemy to the black hole: slope m and
                // intercept q, then 10 px in x toward the hole and y recomputed on that line. E.g.
                // from (0,0) toward (100,50): m = 0.5, q = 0, next position (10,5).
                float m = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                float q = -position.X * m + position.Y;
                int xdir = -1;
                if (kandar.blackHolePos.X > position.X) xdir = 1;
                position.X += 10 * xdir;
                position.Y = m * position.X + q;
                // Snaps onto the hole once the x step passes it, so the enemy does not oscillate
                // around it.
                if ((kandar.blackHolePos.X - position.X) * xdir <= 0) position = kandar.blackHolePos;
                // Deactivated once within 50 px horizontally and 80 px vertically of the hole.
                if (System.Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && System.Math.Abs(kandar.blackHolePos.X - position.X) < 50) isActive = false;
            }
            else if(isWinded)
            {
                // Blown 10 px per frame in the facing direction and 5 px up, with no bullet
                // checks, until 1500 px away from the player on either axis.
                position.X += 10 * facing;
                position.Y -= 5;
                if (System.Math.Abs(kandar.Position.X - position.X) > 1500 || System.Math.Abs(kandar.Position.Y - position.Y) > 1500) isActive = false;
            }
            else
            {
                // Bullet hits are only checked in normal mode; pulled or blown enemies cannot be
                // shot.
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);            //prime cose: collisione con proiettili

                if (!isFreezed)
                {
                    Walk(gameTime);
                }
                else
                {
                    #region freezing
                    // During the last third of a freeze, sFrz flips sign every frame and vFrz
                    // flips and moves X on every other frame. From vFrz = -4, sFrz = -1 the
                    // sequence is +4, 0, -4, 0, a shake with no net drift.
                    if (freezeTime < MaxFreezeTime / 3)
                    {
                        if (sFrz <= 0) { vFrz *= -1; position.X += vFrz; }
                        sFrz *= -1;
                    }
                    // Both timers count down in seconds and are clamped at 0; the freeze ends on
                    // the frame freezeTime reaches 0.
                    if (freezeTime > 0f) freezeTime = Math.Max(0f, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0f, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0f) { isFreezed = false; }
                    #endregion
                }

                // A frozen enemy cannot hurt the player.
                if (CollisionBoxCheHitta.Intersects(kandar.HitBox) && !isFreezed) kandar.isGettingHit = true;
                // Removed once the player is more than 800 px to its right, i.e. when it has been
                // left behind.
                if (kandar.Position.X - position.X > 800) isActive = false;
            }
        }

        /// <summary>
        /// Ramp added to the vertical speed on each Walk call.
        /// </summary>
        float accelerY = 0f;
        float vSpd = 0f;
        float hSpd = 0f;

        #region freeze-related
        float vFrz;
        float sFrz;
        #endregion
        #endregion

        #region gameplay functions
        public override void Walk(GameTime gameTime)
        {
            // Horizontal step is scaled by elapsed time; e.g. speed 200 at 1/60 s moves about 3.33
            // px per frame.
            velocity.X = speed*(float)gameTime.ElapsedGameTime.TotalSeconds;
            // The vertical part is per call, not per second. After k calls accelerY is 0.001k and
            // velocity.Y is about 0.001k(k+1)/2 + 0.001k, which first passes 5 at k = 99. The
            // motion therefore speeds up for about 99 frames, then stops and reverses, making the
            // zigzag; the 2.5 reset is not reached before that.
            accelerY += 0.001f;
            if (accelerY > 2.5) accelerY = 0f;
            velocity.Y += 0.001f + accelerY;
            if (velocity.Y > 5)
            {
                directionY *= -1;
                accelerY = 0f;
                velocity.Y = 0;
            }

            // direction is -1 from StartUp, so the enemy travels left toward the player.
            position.X += velocity.X * direction;
            position.Y += directionY * velocity.Y;
        }
        public override void Attack()
        {
        }
        #endregion

        #region sceneries-related
        public override bool hasAdditiveWeapons()
        {
            return false;
        }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) {}
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Nothing is drawn until LoadContent has started an animation.
            if (sprite.Animation == null) return;
            SpriteEffects flip = SpriteEffects.None;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            Color col = Color.White;
            if (isGettinHit) col = deathColor;
            // Frozen: the animation is paused and tinted blue; the pause flag is set back to true
            // on the first unfrozen draw.
            if(isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                col = Color.Blue;

                sprite.Draw(gameTime, sb, position, 0f, flip, col, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if(isBlackHoled)
                {
                    // Under a black hole the sprite shrinks by 0.005 per frame until the scale
                    // stops being positive and spins 1.0 per frame.
                    if (scale > 0) scale -= 0.005f;
                    rotation += 1.0f;

                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, col, isGameAnimatingSprites);
                }
                else
                {
                    if (isFlamed) col = Color.Red;
                    if (isWinded)
                    {
                        // When blown, the sprite spins 0.75 per frame around origin at full scale.
                        rotation += 0.75f;
                        sprite.Draw(gameTime, sb, position, origin, rotation, 1.0f, flip, col, isGameAnimatingSprites);
                    }
                    else
                        sprite.Draw(gameTime, sb, position, 0f, flip, col, isGameAnimatingSprites);
                }
            }
        }
        #endregion
    }
}
