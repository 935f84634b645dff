/*
 * Controls a flying enemy that spawns at a random point ahead of the player, drifts left while
 * bobbing up and down, and dies from player bullets or familiar hits. Each frame, Update runs
 * exactly one of three movement modes: a pull toward a black hole, a wind push, or normal flight.
 * Normal flight covers the freeze countdown, honey ball tracking, the shot timer, bullet
 * collision, walking, contact damage and despawn. LoadContent must run before Draw, since it
 * starts the sprite's animation. Draw then reads the flags that Update and the collision methods
 * leave behind to pick tint, spin and scale.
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
    class Ape : Enemy
    {
        /// <summary>
        /// Rebuilt from the current position on every read, so the shared field is always
        /// overwritten. For example, position (100,200) gives a 50x60 box spanning X 140..190 and Y
        /// 240..300.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {

                collisionBox.X = (int)position.X + 40;
                collisionBox.Y = (int)position.Y + 40;
                collisionBox.Width = 50;
                collisionBox.Height = 60;

                return collisionBox;
            }
        }

        /// <summary>
        /// Body animation; LoadContent starts it on the fly animation, and Draw does nothing while
        /// it has no animation.
        /// </summary>
        AnimationPlayer sprite;

        public Animation flyAnimation;
        public Animation deathAnimation;
        /// <summary>
        /// Sign of vertical motion; Walk flips it each time the vertical speed passes 5, and
        /// StartUp sets it to -1 on about half of spawns.
        /// </summary>
        int directionY = 1;
        /// <summary>
        /// Used only by Draw: the spin angle while blown or pulled, and the shrink factor while
        /// pulled into a black hole.
        /// </summary>
        float rotation = 0;
        float scale = 1; bool isInVolc = false;
        /// <summary>
        /// Grows by 0.001 per Walk call and drops back to 0 past 2.5 or when the vertical direction
        /// flips.
        /// </summary>
        float accelerY = 0;


        /// <summary>
        /// The honey ball's active state from the previous Update, so the frame on which it turns
        /// inactive can be detected.
        /// </summary>
        bool wasShotActive = false;
        public Weapon honeyBall = new Weapon();
        Vector2 dest;
        Weapon honeyPoud = new Weapon();
        /// <summary>
        /// StartUp replaces the shot delay with a whole number of seconds from 5 to 9 on each
        /// spawn.
        /// </summary>
        float maxTimeBeforeShot = 5, maxTimeToEndurePoud = 3;
        float timeBeforeShot, timeToEndurePoud;

        Rectangle collisionBox;



        /// <summary>
        /// Update negates these during the last third of a freeze, nudging X by vFrz.
        /// </summary>
        float vFrz = 0, sFrz = 0;


        /// <summary>
        /// Where the death animation is placed, offset (94,52) from position.
        /// </summary>
        Vector2 posDeath = Vector2.Zero;
        /// <summary>
        /// Pivot passed to the rotated and scaled draw calls.
        /// </summary>
        Vector2 origin = new Vector2(61, 58);


        //ANIMATIONS
        Animation honeyBallAnimation, honeyBallHitAnimation, honeyPoudAnimation, honeyPoudDeathAnimation;




        public Ape()
        {

        }



        public void LoadContent(ContentManager cm, Game game)
        {
            LoadAnimations(cm);

            flyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Ape/ApeFly"), 0.08f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Ape/Ape_Death"), 0.08f, false);

            honeyBallAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Ape/PallaDiMiele"), 0.08f, true);
            honeyBallHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Ape/MielePlof"), 0.08f, true);


            honeyPoudAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Ape/ApeFly"), 0.08f, true);
            honeyPoudDeathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Ape/ApeFly"), 0.08f, true);

            honeyBall.isActive = false;
       

            // The looping fly animation is the only body animation ever played on the sprite.
            sprite.PlayAnimation(flyAnimation);

            isInCycle = true;
        }

        public override void Unloadcontent(Game game)
        {
        }



        /// <summary>
        /// A single Random shared by every instance supplies spawn offsets, vertical direction,
        /// speed and shot delay.
        /// </summary>
        static Random n = new Random();
        /// <summary>
        /// Resets one enemy for reuse. X lands in pos.X+600..899 and Y in pos.Y-200..299, because
        /// Next(n) returns 0..n-1. Speed is 80..449 px/s, and every status effect is cleared.
        /// </summary>
        public void StartUp(GameTime gt, Vector2 pos, bool isInVolcano)
        {
            StartUp();
            isBoss = false; isMidBoss = false; isBossBeaten = false;
            isFreezed = false;
            rotation = 0; scale = 1;
            position.X = pos.X + 600 + (float)n.Next(300);
            position.Y = pos.Y - 200 + (float)n.Next(500);
            hitPoints = 1;
            facing = -1;
            direction = -1;
            if (n.Next(2) == 1)
                directionY = -1;
            speed = n.Next(80, 450);


            maxTimeBeforeShot = n.Next(5, 10);

            isInVolc = isInVolcano;

            honeyBall.isActive = false;

            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
        }

        /// <summary>
        /// Familiar hits subtract damage and show the current sHit text without rebuilding it.
        /// Unlike bullet hits, they award no score.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {






            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;

                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1, Color.White, 0);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);

                if (hitPoints <= 0)
                {
                    // The isActive guard keeps repeated hits on an already dead enemy from queuing
                    // more death animations.
                    if (isActive)
                    {
                        isActive = false;

                        posDeath.X = position.X + 94;
                        posDeath.Y = position.Y + 52;


                        cine.Add(deathAnimation, posDeath, sprite, facing, 1, deathColor, 0);
                    }
                }
            }






        }





        /// <summary>
        /// Tests every active bullet against the body box, so several bullets can land on the same
        /// frame. Non-passable bullets are spent on contact, while passable ones keep going.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isGettinHit = false;
            foreach (Weapon a in lb)
            {
                if (a.isActiveAndReady() && a.HitBox.Intersects(CollisionBox))
                {
                    hitPoints -= a.damage;
                    isGettinHit = true;


                    if (a.damage > 0)
                    {
                        sHit.Clear();
                        // The shown number is damage times ten, truncated; a bullet with damage
                        // 0.5 shows "-5".
                        sHit.Append("-" + (int)(a.damage * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(a.Position.X + a.directionX * 100, a.Position.Y - 20), 5, Color.Red, true, a.facing, true);
                    }

                    if (!a.isEnemyPassable) a.isActive = false;



                    cine.Add(a.bulletHitAnimation, a.Position, a.sprite, facing, 1, Color.White, 0);

                    if (a.isEnemyPassable) { if (a.hitPassableSoundInstance != null) audio.PlaySound(a.hitPassableSoundInstance); }
                    else a.PlayHitSound(audio);

                    deathColor = Color.White;
                    // Armour 3 tints hits and the death animation cyan.
                    if (kandar.armourWear == 3) deathColor = Color.Cyan;

                    if (hitPoints <= 0)
                    {
                        if (isActive)
                        {
                            // 10 points per kill, or 20 with the clover flag set.
                            kandar.scorePoints += 10 * ((kandar.hasQuadrifoglio) ? 2 : 1);
                            isActive = false;

                            posDeath.X = position.X + 94;
                            posDeath.Y = position.Y + 52;


                            cine.Add(deathAnimation, posDeath, sprite, facing, 1, deathColor, 0);
                        }

                    }


                    // The red tint is set after a death on the same hit has already been queued,
                    // so it affects only later draws.
                    if (a.mustFlame)
                    {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    if (a.mustFreeze)
                    {
                        // Freezing only starts when not already frozen, so repeat hits neither
                        // restart nor extend the timer.
                        if (!isFreezed)
                        {
                            isFreezed = true;
                            freezeTime = MaxFreezeTime;

                            blinkFreezeTimer = MaxBlinkFreezeTime;

                            strEffect.Clear(); strEffect.Append("FROZEN!");
                            txtToDraw.Add(strEffect, 1f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, a.Position.Y - 40), 20, Color.Blue, true, a.facing, true);

                        }

                    }




                }
            }
        }

        public override void ShutSounds()
        {
            
        }


        /// <summary>
        /// The black hole takes priority over wind, and wind over normal flight. A pulled or blown
        /// enemy neither shoots nor checks bullets.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isBlackHoled)
            {
                // Moves along the straight line through the current position and the hole. From
                // (0,0) toward (100,50), m=0.5 and q=0, so one step gives X=10 and Y=5.
                float m = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                float q = -position.X * m + position.Y;

                int sign = -1;
                if (kandar.blackHolePos.X > position.X) sign = 1;

                position.X += 10 * sign;
                position.Y = m * position.X + q;
                // Snaps onto the hole once the 10 px step overshoots it in X.
                if ((kandar.blackHolePos.X - position.X) * sign <= 0) position = kandar.blackHolePos;
                if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - position.X) < 50)
                    isActive = false;
            }
            else if (isWinded)
            {
                // Fixed per-frame drift: 20 px in the facing direction and 10 px up. It despawns
                // once 1500 px horizontally or 800 px vertically from the player.
                position.X += 20 * facing;
                position.Y += -10;

                honeyBall.isActive = false;

                if (Math.Abs(kandar.Position.X - position.X) > 1500 ||Math.Abs(kandar.Position.Y - position.Y) >800)
                    isActive = false;

            }else
            {


                if (isFreezed)
                {
                    // Only the final third of the freeze runs the jitter step.
                    if (freezeTime < MaxFreezeTime / 3)
                    {
                        if (sFrz <= 0f)
                        {
                            vFrz = -vFrz;
                            position.X += vFrz;
                        }


                        sFrz = -sFrz;



                    }


                    // Counts down in seconds, clamped at zero, and the freeze ends when it reaches
                    // zero.
                    if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                    if (freezeTime <= 0) isFreezed = false;
                }

                if (!honeyBall.isActive)
                {

                    // Plays the splat once, on the frame the ball goes from active to inactive, at
                    // its last position.
                    if (wasShotActive)
                    {
                        cine.Add(honeyBallHitAnimation, honeyBall.Position, honeyBall.sprite, facing, 1, Color.White, 0);
                    }

                }
                wasShotActive = honeyBall.isActive;


                if (honeyBall.isActive)
                    honeyBall.Move((float)gameTime.ElapsedGameTime.TotalSeconds, cine);


                // A ball that reaches the player is stopped at the player's box, just 20 px left
                // of it, and flags the player as hit.
                if (honeyBall.isActive && honeyBall.HitBox.Intersects(kandar.HitBox))
                {
                    honeyBall.isActive = false;
                    honeyBall.position.X = kandar.HitBox.X - 20;
                    honeyBall.position.Y = kandar.HitBox.Y;
                    kandar.isGettingHit = true;
                    cine.Add(honeyBallHitAnimation, honeyBall.Position, honeyBall.sprite, direction, 1, Color.White, 0);
                }


                // The shot timer only advances while no ball is in flight.
                if (!honeyBall.isActive)
                {
                    timeBeforeShot += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (timeBeforeShot > maxTimeBeforeShot)
                    {
                        timeBeforeShot = 0;
                        dest.X = kandar.HitBox.Center.X;
                        // Aim point is 30 px above the centre of the player's box.
                        dest.Y = kandar.HitBox.Center.Y - 30;
                        // Shoot is called only when the player is more than 250 px away
                        // horizontally and more than 120 px away vertically.
                        if (Math.Abs(kandar.Position.X - position.X) > 250 && Math.Abs(kandar.Position.Y - position.Y) > 120)
                            Shoot(kandar, gameTime,cine);

                    }
                }
             



                // Clears the hit tint and hit flag so Draw reflects only this frame's hits.
                deathColor = Color.White;
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);


                if (!isFreezed)
                    Walk(gameTime);






                // A frozen enemy does not hurt the player on contact.
                if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed)
                {

                    kandar.isGettingHit = true;
                }


                // Deactivated once the player is more than 800 px to its right.
                if (kandar.Position.X - position.X > 800)
                    isActive = false;
            }
        }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        /// <summary>
        /// Horizontal motion is time-scaled, at speed px/s times direction. Vertical speed grows by
        /// 0.001+accelerY on each call, uncapped by frame time; after about 99 calls it passes 5,
        /// flips direction and restarts, which produces the bobbing.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

          
            accelerY += 0.001f;

            if (accelerY > 2.5) accelerY = 0f;
           

            velocity.Y += 0.001f + accelerY;

            if (velocity.Y > 5.0f) { directionY *= -1;accelerY = 0f;velocity.Y = 0.0f; }


            position.X += velocity.X * direction;
            position.Y += directionY * velocity.Y;
        }

        public override void Attack()
        {
        }
        public void Shoot(Player kandar, GameTime gameTime,Cinemation cine)
        {
        }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }
        /// <summary>
        /// A frozen enemy is drawn still, on a paused animation frame and without its honey ball. A
        /// pulled enemy spins one unit per draw and shrinks by 0.005 per draw while scale is
        /// positive. A blown enemy spins at full size.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null) return;


            SpriteEffects sefx = SpriteEffects.None;
            if (facing < 0) sefx = SpriteEffects.FlipHorizontally;
            else if (facing > 0) sefx = SpriteEffects.None;

            Color c = Color.White;
            // The hit and freeze tint comes from deathColor, which the collision code sets to
            // white, cyan or red.
            if (isGettinHit || isFreezed) c = deathColor;



            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0, sefx, c,isGameAnimatingSprites);

            }
            else
            {
                sprite.Animation.mustAnimate = true;
                if (honeyBall.isActive)
                    honeyBall.Draw(sb, gameTime, isGameAnimatingSprites);

                if (isBlackHoled)
                {
                    if (scale > 0) scale -= 0.005f;
                    rotation += 1;
                    sprite.Draw(gameTime, sb, position, origin, rotation, scale, sefx, c, isGameAnimatingSprites);

                }
                else
                {
                    if (isWinded)
                    {
                        rotation += 1;
                        sprite.Draw(gameTime, sb, position, origin, rotation, 1, sefx, c, isGameAnimatingSprites);
                    }
                    else
                        sprite.Draw(gameTime, sb, position, 0, sefx, c, isGameAnimatingSprites);
                }


            }
        }
    }
}
