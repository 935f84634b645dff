/*
 * Runs one bat enemy that spawns ahead of a given point and drifts sideways with a wavering
 * vertical motion. It can be frozen, blown away by wind, or pulled into a black hole. LoadContent
 * must run before Draw can show anything, and StartUp resets the per-spawn state. Each frame,
 * Update picks the black-hole, wind or normal branch. Only the normal branch handles freezing,
 * weapon hits, movement and contact damage to the player, while Draw reads the same flags to
 * choose tint, pause, rotation and scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;

namespace Cast_Of_The_Seven_Godsends {
    class Bat : Enemy {
        AnimationPlayer sprite = new AnimationPlayer();
        Animation flyAnimation;
        Animation deathAnimation;
        float accelerY;
        int directionY = 1;
        float rotation = 0;
        float scale = 1.0f;
        Rectangle collisionBox;
        Vector2 origin = new Vector2(54f, 54f);
        /// <summary>
        /// Static, so every bat draws spawn offsets and speeds from one shared generator.
        /// </summary>
        static Random n = new Random();
        /// <summary>
        /// Drive the frozen shiver. sFrz flips sign every frame, and vFrz flips and is applied only
        /// when sFrz is not positive. From the reset values -4 and -1, X moves +4, then nothing,
        /// then -4, then nothing, and so on.
        /// </summary>
        float vFrz, sFrz;

        public Bat() {
        }

        /// <summary>
        /// Rebuilt from position on every read: a 40x40 box offset by 20 on both axes. For example,
        /// position (100, 200) gives (120, 220, 40, 40).
        /// </summary>
        public override Rectangle CollisionBox {
            get {
                collisionBox.X = (int)position.X + 20;
                collisionBox.Y = (int)position.Y + 20;
                collisionBox.Width = 40;
                collisionBox.Height = 40;
                return collisionBox;
            }
        }

        public void LoadContent(ContentManager cm, Game game) {
            LoadAnimations(cm);
            // The two animations share texture folder and frame time and differ only in their last
            // argument.
            flyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Bat/Bat_Fly"), 0.08f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Bat/Bat_Death"), 0.08f, false);
            sprite.PlayAnimation(flyAnimation);
            isInCycle = true;
        }

        /// <summary>
        /// Clears every status flag so a bat that is spawned again carries no effects from an
        /// earlier spawn.
        /// </summary>
        public void StartUp(GameTime gt, Vector2 pos, int level) {
            StartUp();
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
            mustReleaseBonus = false;

            zorder = 1;
            // n.Next(800) yields 0 to 799, so the bat appears 1000 to 1799 px to the right of
            // pos.X.
            position.X = pos.X + 1000 + n.Next(800);
            // On level 5 the bat starts 100 to 299 px below pos.Y; on other levels it starts 201
            // to 400 px above it.
            if (level == 5)
                position.Y = pos.Y + 100 + n.Next(200);
            else position.Y = pos.Y - 400 + n.Next(200);
            hitPoints = 1;
            facing = -1;
            direction = -1;
            directionY = 1;
            // Speed is 80 to 449 px per second. The level 5 branch below replaces it with 80 to
            // 249 and draws Y again from the same range.
            speed = n.Next(80, 450);
            if (level == 5) {
                position.Y = pos.Y + 100 + n.Next(200);
                speed = n.Next(80, 250);
            } else position.Y = pos.Y - 400 + n.Next(200);
            rotation = 0;
            scale = 1.0f;
            // Restores the shiver phase so every freeze begins with the same +4 step.
            vFrz = -4;
            sFrz = -1;
        }

        public override void Unloadcontent(Game game) {
        }

        public override void ShutSounds() {
        }

        /// <summary>
        /// Applies a hit from the given check box: damage, hit effect, the current sHit text and a
        /// sound. A kill here adds no score and sets no bonus release.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio) {
            if (CollisionCheckBox.Intersects(CollisionBox)) {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1.0f, Color.White, 0);
                txtToDraw.Add(sHit, 1.5f, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), 5, Color.Red, true, 1, true);
                audio.PlaySound(hitSoundI);
                if (hitPoints <= 0 && isActive) {
                    isActive = false;
                    cine.Add(deathAnimation, position, sprite, facing, 1.0f, deathColor, 0.0f);
                }
            }
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) {
            foreach (Weapon w in lb) {
                // Reset at the start of each weapon, so after the loop the flag reflects only the
                // last weapon in the list.
                isGettinHit = false;
                if (w.isActiveAndReady() && w.HitBox.Intersects(CollisionBox)) {
                    hitPoints -= w.damage;
                    isGettinHit = true;
                    if (w.damage > 0) {
                        sHit.Clear();
                        // The cast binds before the multiply, so damage 1.5 shows as "-10".
                        sHit.Append("-" + ((int)w.damage * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(w.Position.X + w.directionX * 100, w.Position.Y - 20), 5, Color.Red, true, w.facing, true);
                    }
                    // Passable weapons stay active and play their own passable sound if one is
                    // set; others are consumed and play their normal hit sound.
                    if (!w.isEnemyPassable) w.isActive = false;
                    cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing, 1.0f, Color.White, 0);
                    if (w.isEnemyPassable) {
                        if (w.hitPassableSoundInstance != null) audio.PlaySound(w.hitPassableSoundInstance);
                    } else w.PlayHitSound(audio);

                    // Tint chosen per hit: white by default, cyan when armourWear is 3, and red if
                    // the weapon also flames, since that check comes later.
                    deathColor = Color.White;
                    if (kandar.armourWear == 3) deathColor = Color.Cyan;

                    // The isActive check makes sure the score and bonus are granted only once. The
                    // award is 10 points, or 20 with hasQuadrifoglio.
                    if (hitPoints <= 0 && isActive) {
                        kandar.scorePoints += 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                        isActive = false;
                        cine.Add(deathAnimation, position, Vector2.Zero, sprite, facing, 1.0f, deathColor, 0.0f);
                        mustReleaseBonus = true;
                        bonusFactor = 15;
                    }
                    if (w.mustFlame) {
                        isFlamed = true;
                        deathColor = Color.Red;
                    }
                    // A bat that is already frozen is not frozen again, so repeated freezing hits
                    // do not extend the timer.
                    if (w.mustFreeze && !isFreezed) {
                        isFreezed = true;
                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                        strEffect.Clear();
                        strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1.0f, new Vector2(CollisionBox.X + CollisionBox.Width / 2, w.Position.Y - 40), 20, Color.Blue, true, w.facing, true);
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) {
            if (isBlackHoled) {
                // Moves along the straight line through the bat and the hole, with slope m and
                // intercept B. Bat (0, 0) and hole (100, 50) give m = 0.5 and B = 0, so one step
                // lands at (10, 5).
                float m = (kandar.blackHolePos.Y - position.Y) / (kandar.blackHolePos.X - position.X);
                float B = -position.X * m + position.Y;
                int blackHoleFacing = -1;
                if (kandar.blackHolePos.X > position.X) blackHoleFacing = 1;
                position.X += 10 * blackHoleFacing;
                position.Y = m * position.X + B;
                // Snaps onto the hole once a step passes it in X.
                if ((kandar.blackHolePos.X - position.X) * blackHoleFacing <= 0) position = kandar.blackHolePos;
                // Removed once within 50 px horizontally and 80 px vertically of the hole.
                if (Math.Abs(kandar.blackHolePos.Y - position.Y) < 80 && Math.Abs(kandar.blackHolePos.X - position.X) < 50) isActive = false;
            } else if (isWinded) {
                // Wind carries the bat 10 px along its facing and 5 px up every frame until it is
                // 1500 px (X) or 800 px (Y) from the player.
                position.X += 10 * facing;
                position.Y -= 5;
                if (Math.Abs(kandar.Position.X - position.X) > 1500 || Math.Abs(kandar.Position.Y - position.Y) > 800) isActive = false;
            } else {
                if (isFreezed) {
                    // Shivers only during the last third of the freeze.
                    if (freezeTime < MaxFreezeTime / 3) {
                        if (sFrz <= 0) {
                            vFrz *= -1;
                            position.X += vFrz;
                        }
                        sFrz *= -1;
                    }
                    // Both timers count down in seconds and are clamped at zero; the freeze ends
                    // when freezeTime reaches zero.
                    if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (freezeTime <= 0) isFreezed = false;
                }
                deathColor = Color.White;
                isGettinHit = false;
                UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                // A frozen bat neither moves nor hurts the player.
                if (!isFreezed) Walk(gameTime);
                if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed) kandar.isGettingHit = true;
                // Removed once the player is more than 800 px to its right.
                if (kandar.Position.X - position.X > 800) isActive = false;
            }
        }

        public override void Walk(GameTime gameTime) {
            velocity.X = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // accelerY grows by 0.001 per frame and wraps to 0 above 2.5. velocity.Y grows by
            // 0.001 plus accelerY, and once it passes 5 the vertical direction flips and both
            // values reset.
            accelerY += 0.001f;
            if (accelerY > 2.5)
                accelerY = 0;
            velocity.Y += (0.001f + accelerY);
            if (velocity.Y > 5) {
                directionY *= -1;
                accelerY = 0;
                velocity.Y = 0;
            }
            // For any Y greater than -6000, directionY is forced back to -1, so the step below
            // subtracts velocity.Y from Y.
            if (position.Y > -6000 && directionY != -1) directionY = -1;
            position.X += velocity.X * (float)direction;
            position.Y += directionY * velocity.Y;
        }

        public override void Attack() {
        }

        public override bool hasAdditiveWeapons() {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) {
        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites) {
            // Nothing is drawn until LoadContent has started an animation.
            if (sprite.Animation == null) return;
            SpriteEffects flip = SpriteEffects.None;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            Color drawColor = Color.White;
            // Hit frames take the tint chosen by the last weapon hit.
            if (isGettinHit) drawColor = deathColor;
            // A frozen bat pauses its animation, is tinted cyan and drawn without rotation.
            if (isFreezed) {
                sprite.Animation.mustAnimate = false;
                drawColor = Color.Cyan;
                sprite.Draw(gameTime, sb, position, 0.0f, flip, drawColor, isGameAnimatingSprites);
            } else {
                sprite.Animation.mustAnimate = true;
                if (isBlackHoled) {
                    // Under the black hole the bat spins and shrinks by 0.005 per frame until
                    // scale is no longer positive.
                    if (scale > 0) scale -= 0.005f;
                    rotation++;
                    sprite.Draw(gameTime, sb, position, rotation, scale, flip, drawColor, isGameAnimatingSprites);
                } else if (isWinded) {
                    rotation++;
                    // Wind spins the sprite around the fixed origin (54, 54) at full scale.
                    sprite.Draw(gameTime, sb, position, origin, rotation, 1.0f, flip, drawColor, isGameAnimatingSprites);
                } else sprite.Draw(gameTime, sb, position, rotation, flip, drawColor, isGameAnimatingSprites);
            }
        }
    }
}
