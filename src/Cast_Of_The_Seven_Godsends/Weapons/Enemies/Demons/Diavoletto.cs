/*
 * A small flying demon enemy that appears off to one side of an anchor point, flies vertically
 * past the player while swaying left and right, and switches itself off once it is far enough
 * away. LoadContent loads the animations and StartUp resets every status flag and places the
 * enemy. Each frame Update picks one of three modes. A black-hole pull or a wind push moves it on
 * its own. Otherwise it takes weapon hits, then calls Walk. Draw reads the same flags, plus the
 * rotation and scale Update leaves, to choose how to render. Weapon and familiar hits subtract
 * from one hit point, and the death animation is queued only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class Diavoletto : Enemy
    {
        /// <summary>
        /// Plays the flying loop; the familiar-hit path also passes this player to the death
        /// animation it queues.
        /// </summary>
        private AnimationPlayer sprite = new AnimationPlayer();
        private Animation flyAnimation, deathAnimation;
        private int directionY = 1;
        /// <summary>
        /// Picks both the spawn side and the sign of vertical motion. False spawns above the anchor
        /// and moves toward larger Y, which is downward in XNA screen space. True spawns below the
        /// anchor and moves up.
        /// </summary>
        public bool goUp = false;
        /// <summary>
        /// Sway ramp that Walk raises by 0.001 per call; it is reset to zero whenever the sway
        /// reverses.
        /// </summary>
        private float accelerX;
        /// <summary>
        /// Draw adds to this during the black-hole and wind effects, and StartUp sets it back to 0
        /// so a restarted enemy is drawn upright.
        /// </summary>
        private float rotation = 0;
        /// <summary>
        /// Draw shrinks this during a black-hole pull; StartUp sets it back to 1.
        /// </summary>
        private float scale = 1;

        /// <summary>
        /// vFrz is the sideways jitter step and sFrz is the phase toggle that makes the jitter move
        /// only on every other frame near the end of a freeze.
        /// </summary>
        private float vFrz, sFrz;
        /// <summary>
        /// One generator shared by all instances for spawn offsets and speeds.
        /// </summary>
        private static Random n = new Random();

        private float timeToBurn, maxTimeToBurn;
        private int dim = 160;
        private GroundTile[] groundLocal;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Vector2 rightFoot = new Vector2();
        public Vector2 leftFoot = new Vector2();

        /// <summary>
        /// Recomputed from position on every read: 70 px right and dim (160) px below the top-left.
        /// With position (100,200) it gives (170,360), and RightFoot gives (186,360). Vector2 is a
        /// struct, so callers get a copy and not the field.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                leftFoot.X = position.X + 70f;
                leftFoot.Y = position.Y + dim;
                return leftFoot;
            }
        }
        public Vector2 RightFoot
        {
            get
            {
                rightFoot.X = position.X + 70f + 16;
                rightFoot.Y = position.Y + dim;
                return rightFoot;
            }
        }
        /// <summary>
        /// Fixed at 160, the same value dim starts with.
        /// </summary>
        public int Height { get { return 160; } }

        
        Rectangle collisionBox = new Rectangle();
        /// <summary>
        /// Pivot used only by the wind-spin draw call.
        /// </summary>
        private Vector2 origin = new Vector2(54f, 54f);
        /// <summary>
        /// A 40×40 box that starts 30 px right of and below position. With position (100,200) it
        /// covers X 130–170 and Y 230–270. The field is reused on each read, and since Rectangle is
        /// a struct, callers receive a copy.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 30;
                collisionBox.Y = (int)position.Y + 30;
                collisionBox.Width = 40;
                collisionBox.Height = 40;
                return collisionBox;
            }
        }
        /// <summary>
        /// Must run before StartUp and Draw, because Draw returns early while the sprite has no
        /// animation.
        /// </summary>
        public void LoadContent(ContentManager cm, ref GroundTile[] ground, Game game)
        {
            LoadAnimations(cm);
            flyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Demonietto/DemoniettoFly"), 0.08f, true);
            deathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Demonietto/DemonietteoExplode"), 0.08f, false);

            sprite.PlayAnimation(flyAnimation);
            isInCycle = true;
            // Keeps, in a separate array, only the ground tiles whose pointB.X is at least 13000;
            // the caller's array is left as it was.
            groundLocal = ground.Where(i => i.pointB.X >= 13000).ToArray();
        }

        /// <summary>
        /// Clears every effect flag so that a reused instance carries no freeze, burn or black-hole
        /// state over from its previous run.
        /// </summary>
        public void StartUp(GameTime gt, Vector2 pos, bool mustGoUp)
        {
            StartUp();

            isGettinHit = false;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            goUp = mustGoUp;

            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            isInCycle = true;
            mustReleaseBonus = false;
            bonusFactor = 10;
            zorder = 1;
            rotation = 0;
            scale = 1;

            // X lands 500–1299 px right of the anchor. Y lands 600–799 px above it, or 600–799 px
            // below when mustGoUp is set. Each direction therefore starts on the side it flies
            // away from.
            position.X = 0.0f + (pos.X + 500 + n.Next(800));
            position.Y = 0.0f + (pos.Y - 600 - n.Next(200));
            if (mustGoUp) position.Y = 0.0f + (pos.Y + 600 + n.Next(200));
            // One hit point, so any single weapon hit with damage of 1 or more kills it.
            hitPoints = 1f;
            facing = -1;
            direction = -1;
            directionY = 1;
            vFrz = -4f;
            sFrz = -1f;
            // Vertical speed is 80–349 px per second, since Next's upper bound is exclusive. At
            // 1/60 s per frame, a speed of 120 moves it 2 px per frame.
            speed = n.Next(80, 350);

        }

       
        public override void Unloadcontent(Game game)
        {
        }
        // Verifica se il Famiglio colpisce il diavoletto
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
            // Familiar hits subtract damage, play the hit effects and queue the death animation,
            // but they award no score and do not set mustReleaseBonus.
            if (CollisionCheckBox.Intersects(CollisionBox))
            {
                isGettinHit = true;
                hitPoints -= damage;
                cine.Add(hitAnimation, new Vector2(CollisionCheckBox.X, CollisionCheckBox.Y), fsprite, facing, 1f, Color.White, 0f);
                txtToDraw.Add(sHit, 1.5f, new Vector2((float)CollisionCheckBox.X, (float)CollisionCheckBox.Y), 5f, Color.Red,true,1,true);
                audio.PlaySound(hitSoundI);
                // The isActive check means the death animation is queued only once, even if
                // several hits land after the kill.
                if (hitPoints <= 0 && isActive)
                {
                    isActive = false;
                    cine.Add(deathAnimation, position, sprite, facing, 1f, deathColor, 0f);
                }
            }
        }
        public override void ShutSounds()
        {
        }
        // Verifica se le armi colpiscono il diavoletto
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Reset each call, so the Draw tint shows only for frames in which a weapon actually
            // connected.
            isGettinHit = false;
            foreach (Weapon w in lb)
            {
                // Every active weapon is checked, so several weapons can hit in the same frame.
                if (w.isActiveAndReady() && w.HitBox.Intersects(CollisionBox))
                {
                    hitPoints -= w.damage;
                    isGettinHit = true;
                    if (w.damage > 0)
                    {
                        // The shown number is the damage times ten, so a damage-2 weapon displays
                        // "-20".
                        sHit.Clear(); sHit.Append("-" + ((int)w.damage * 10));
                        txtToDraw.Add(sHit, 1.5f, new Vector2(w.Position.X + w.directionX * 100,w.Position.Y-20), 5f, Color.Red,true,w.facing,true);
                    }
                    // Pass-through weapons stay alive and play their own hitPassableSoundInstance
                    // if one is set; other weapons are switched off and play their normal hit
                    // sound.
                    if (!w.isEnemyPassable) w.isActive = false;

                    cine.Add(w.bulletHitAnimation, w.Position, w.sprite, facing, 1f, Color.White, 0f);

                    if (w.isEnemyPassable)
                    {
                        if (w.hitPassableSoundInstance != null) audio.PlaySound(w.hitPassableSoundInstance);
                    }
                    else w.PlayHitSound(audio);
                    deathColor = Color.White;
                    // The cyan tint chosen for armourWear 3 is what the death animation below is
                    // queued with.
                    if (kandar.armourWear == 3) deathColor = Color.Cyan;
                    if (hitPoints <= 0 && isActive)
                    {
                        // Awards 10 points, or 20 with hasQuadrifoglio. The isActive guard keeps a
                        // second hit in the same loop from scoring again.
                        kandar.scorePoints += 10 * (kandar.hasQuadrifoglio ? 2 : 1);
                        isActive = false;
                        cine.Add(deathAnimation, this.position, Vector2.Zero, sprite, facing, 1f, deathColor, 0f);
                        mustReleaseBonus = true;
                    }
                    if (w.mustFlame)
                    {
                        // This runs after the death animation is queued, so the red colour only
                        // tints the hit flash in Draw.
                        isFlamed = true;
                        deathColor = Color.Red;

                    }
                    // An enemy that is already frozen is skipped, so repeated freeze hits do not
                    // restart the freeze timer.
                    if (w.mustFreeze && !isFreezed)
                    {
                        isFreezed = true;

                        freezeTime = MaxFreezeTime;
                        blinkFreezeTimer = MaxBlinkFreezeTime;
                        strEffect.Clear();
                        strEffect.Append("FROZEN!");
                        txtToDraw.Add(strEffect, 1f, new Vector2((float)(CollisionBox.X + CollisionBox.Width / 2), w.Position.Y - 40), 20f, Color.Blue, true, w.facing, true);
                    }
                }
            }
        }
        // Movimenti del diavoletto (e.g. spostamenti x è y)
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Pulls the enemy along the straight line from its position to the black hole. Weapon
            // collisions and contact damage are skipped while this happens.
            if (this.isBlackHoled)
            {
                // angAlfa is the line's slope and bBeta its intercept. From (0,0) toward a hole at
                // (100,50), the slope is 0.5, so one step moves X to 10 and Y to 5.
                float angAlfa = (kandar.blackHolePos.Y - this.Position.Y) / (kandar.blackHolePos.X - this.Position.X);
                float bBeta = -(this.Position.X) * angAlfa + this.Position.Y;
                int xOption = (-1);
                if (kandar.blackHolePos.X > this.Position.X)
                    xOption = 1;
                this.position.X = this.position.X + 10 * xOption;
                this.position.Y = angAlfa * this.Position.X + bBeta;
                // If the 10 px step passes the hole, the enemy snaps onto it instead of
                // overshooting.
                if ((kandar.blackHolePos.X - this.position.X) * xOption <= 0) this.position = kandar.blackHolePos;

                // The enemy is consumed once it is within 50 px horizontally and 80 px vertically
                // of the hole.
                if (Math.Abs((kandar.blackHolePos.Y - this.Position.Y)) < 80f && Math.Abs((kandar.blackHolePos.X - this.Position.X)) < 50f)
                {
                    isActive = false;
                }

            }
            else
                if (isWinded)
                {
                    // Blown 20 px per update in the facing direction and 10 px up. It is removed
                    // only when it is more than 1500 px horizontally or 800 px vertically from the
                    // player.
                    this.position.X += 20 * facing;
                    this.position.Y -= 10;
                    if (Math.Abs(kandar.Position.X - position.X) > 1500 || Math.Abs(kandar.Position.Y - position.Y) > 800)
                    {
                        this.isActive = false;
                    }
                }
                else
                {
                    if (isFreezed)
                    {
                        // In the last third of the freeze it jitters. With vFrz −4 and sFrz −1, X
                        // shifts +4, 0, −4, 0 over four frames, so the net drift is zero.
                        if (freezeTime < MaxFreezeTime / 3.0f)
                        {
                            if (sFrz <= 0) { vFrz *= -1f; this.position.X += vFrz; }
                            sFrz *= -1;
                        }
                        // Time counts down in seconds and is clamped at zero, and the freeze lifts
                        // on the frame it reaches zero.
                        if (freezeTime > 0) freezeTime = Math.Max(0, freezeTime - (float)gameTime.ElapsedGameTime.TotalSeconds);
                        blinkFreezeTimer = Math.Max(0, blinkFreezeTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);

                        if (freezeTime <= 0) isFreezed = false;
                    }
                    // Clearing the colour and hit flag before the collision pass means only this
                    // frame's hits set the tint.
                    this.deathColor = Color.White;
                    isGettinHit = false;
                    this.UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
                    // A frozen enemy neither moves nor damages the player on contact.
                    if (!isFreezed) this.Walk(gameTime);
                    if (this.CollisionBox.Intersects(kandar.HitBox) && !isFreezed) kandar.isGettingHit = true;
                    // It is dropped once the player is more than 800 px to its right.
                    if (kandar.Position.X - position.X > 800) isActive = false;

                    // It is removed once it has flown 800 px past the player's height in its own
                    // direction of travel.
                    if (goUp)
                    {
                        if (position.Y < kandar.Position.Y - 800) isActive = false;
                    }
                    else
                    {
                        if (position.Y > kandar.Position.Y + 800) isActive = false;
                    }
                }
        }


        // Movimento verticale del diavoletto e oscillazione sinistra/destra
        public override void Walk(GameTime gameTime)
        {
            // Vertical motion scales with frame time, while the sideways sway grows by a fixed
            // amount per call. The sway therefore depends on the frame rate and the vertical
            // motion does not.
            this.velocity.Y = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (goUp) velocity.Y *= -1;
            accelerX += 0.001f;
            if (accelerX > 2.5) accelerX = 0;
            // Each call, velocity.X grows by 0.001 plus the ramp, so the sway speeds up
            // quadratically. Starting from zero, velocity.X reaches about 5.049 on the 99th call.
            velocity.X += (0.0f + 0.001f + accelerX);
            // Passing 5 reverses the horizontal direction and restarts both the ramp and the
            // speed. This produces the left-right swing.
            if (velocity.X > 5.0f)
            {
                direction *= -1;
                accelerX = (0.0f);

                velocity.X = (0.0f);
            }
            this.position.X += velocity.X * direction;
            this.position.Y += (velocity.Y);
        }
        public override void Attack()
        {
        }

        
        // Verifica se il diavoletto ha delle armi aggiuntive
        public override bool hasAdditiveWeapons() { return false; }
        // Disegna le eventuali armi aggiuntive
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            
        }


        // Funzione di disegno del diavoletto
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
           
            // This guard returns early until LoadContent has started an animation.
            if (sprite.Animation == null) return;
            SpriteEffects effect = SpriteEffects.None;
            if (this.facing < 0) effect = SpriteEffects.FlipHorizontally;
            else if (this.facing > 0) effect = SpriteEffects.None;
            Color dColor = Color.White; if (isGettinHit) dColor = deathColor;
            // A frozen enemy is drawn cyan on a paused frame. Returning early skips the effects
            // below, and mustAnimate is turned back on on the first unfrozen draw.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, 0, effect, Color.Cyan, isGameAnimatingSprites);
                return;
            }
            sprite.Animation.mustAnimate = true;
            if (this.isBlackHoled)
            {
                // The enemy shrinks by 0.005 per draw, so starting from scale 1 it reaches 0 after
                // 200 draws, while it spins.
                if (scale > 0) scale -= 0.005f;
                rotation += 1;
                sprite.Draw(gameTime,sb, position, rotation, scale, effect, dColor, isGameAnimatingSprites);
            }
            else if (this.isWinded)
            {
                // Spins around the origin field at full scale.
                rotation += 1;
                sprite.Draw(gameTime,sb, position, origin, rotation, 1f, effect, dColor, isGameAnimatingSprites);
            }
            else  sprite.Draw(gameTime,sb, position,rotation, effect, dColor, isGameAnimatingSprites);

        }
    }
}
