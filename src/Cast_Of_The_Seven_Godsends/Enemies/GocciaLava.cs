/*
 * Runs a lava-drop hazard that falls again and again from a fixed spout at initPos. While inactive
 * it counts down timeToSpawnAgain. Once the timer reaches zero, the spout animation plays, and
 * when its last frame ends the drop becomes active just below the spout. An active drop falls at
 * speed pixels per second, emits particles and hurts the player on contact. After more than
 * maxMoves steps it splashes through the Cinemation, becomes inactive and resets the timer. Draw
 * shows the spout at initPos and, while active, the falling drop at position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace Cast_Of_The_Seven_Godsends
{
    class GocciaLava : Enemy
    {
        /// <summary>
        /// A 35 by 30 box offset (30, 20) from position, reusing one rectangle field. Update tests
        /// it only while the drop is active.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X + 30;
                collisionBox.Y = (int)position.Y + 20;
                collisionBox.Width = 35;
                collisionBox.Height = 30;
                return collisionBox;
            }
        }


        Animation idleAnimation;
        Animation dropAnimation;
        Animation hitGroundAnimation;
        private AnimationPlayer sprite = new AnimationPlayer();
        private AnimationPlayer spriteDrop = new AnimationPlayer();        

        float rotation = 0f;
        public float scale = 1f;

        /// <summary>
        /// Seconds left before the spout animates again. Update reduces it only while the drop is
        /// inactive.
        /// </summary>
        public float timeToSpawnAgain = 0;
        /// <summary>
        /// With the default of 0, the spout starts animating on the first update after a splash.
        /// </summary>
        public float maxTimeToSpawnAgain = 0f; // reappering time after it dies
        /// <summary>
        /// True while the drop is falling. It gates movement, particles, drop drawing and contact
        /// damage.
        /// </summary>
        bool isGocciaActive = false;
        private MassoArmourParticleSystem[] fireParticles = new MassoArmourParticleSystem[2];
        private Vector3 posParticle = new Vector3();

        public Vector2 initPos;
        /// <summary>
        /// Counts Walk calls since activation. Update resets it to 0 after the splash.
        /// </summary>
        public int moves = 0; // moves before hit stuff
        public int maxMoves = 55;
        /// <summary>
        /// Half a splash frame's width and height, set in LoadContent.
        /// </summary>
        Vector2 origin;
        private Rectangle collisionBox = new Rectangle();

        /// <summary>
        /// The spout animation does not loop and shows each frame for 0.4 s. The falling-drop
        /// animation loops, and the splash plays once.
        /// </summary>
        public void LoadContent(Game game, ContentManager cm)
        {            
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GocciaLava/ColataGocciaAlta"), 0.4f, false);            
            dropAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GocciaLava/ColataGoccia"), 0.08f, true);
            hitGroundAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/GocciaLava/ColataGocciaSplash"), 0.08f, false);

            for (int i = 0; i < fireParticles.Length; ++i)
            {
                fireParticles[i] = new MassoArmourParticleSystem(game, cm);
                fireParticles[i].Initialize();
                game.Components.Add(fireParticles[i]);
            }

            spriteDrop.PlayAnimation(dropAnimation);
            sprite.PlayAnimation(idleAnimation);
            origin.X = hitGroundAnimation.FrameWidth / 2;
            origin.Y = hitGroundAnimation.FrameHeight / 2;
        }
        /// <summary>
        /// Removes each particle system from the game's components before unloading and disposing
        /// it, so the game does not call a disposed component afterwards.
        /// </summary>
        public override void Unloadcontent(Game game)
        {
            for (int i = 0; i < fireParticles.Length; ++i)
            {
                game.Components.Remove(fireParticles[i]);
                fireParticles[i].unLoadParticleEffect();
                fireParticles[i].Dispose();
            }
        }
        public override void ShutSounds() // UnLoad sounds loaded and played in Loadcontent
        {
        }

        public GocciaLava() { }

        /// <summary>
        /// Resets the status flags, the timer and the active state. It leaves initPos untouched, so
        /// that field must hold the spout point before the first Update, because both activation
        /// and Draw read it.
        /// </summary>
        public void StartUp()
        {
            this.isBoss = false;
            this.isMidBoss = false;
            this.isBossBeaten = false;
            this.isOstacolo = true;
            this.isFreezed = false;
            this.isFlamed = false;
            this.isWinded = false;
            this.isPoisoned = false;
            this.moves = 0;

            this.timeToSpawnAgain = maxTimeToSpawnAgain;
            this.isGocciaActive = false;
            isSpawning = true;
            velocity.Y = 0;

            hitPoints = 20.0f; // 20  - 100
            facing = -1; // (int)FaceDirection.LEFT; start up looking left
            direction = -1; // (int)FaceDirection.LEFT;already moving left                   
            // Walk multiplies this by the elapsed seconds, so the drop falls 500 pixels per second
            // whatever the frame rate.
            speed = 500; // 70         
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio) { }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds,  Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) { }

        /// <summary>
        /// The steps run in a set order. The spawn countdown and spout animation come first, then
        /// activation, particles, falling and splash, and contact damage last.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {            
            isWinded = false;

            if (kandar.Position.X > 5000 || Math.Abs(kandar.Position.Y - position.Y) > 1200) return;

            // The timer is frozen while a drop is falling, so the wait is measured from the
            // splash.
            if (!isGocciaActive)  
                timeToSpawnAgain -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Cleared on every update, so the spout holds its frame unless the timer has expired
            // and no drop is falling.
            sprite.Animation.mustAnimate = false;
            if (timeToSpawnAgain <= 0 && !isGocciaActive)
            {
                sprite.Animation.mustAnimate = true;
            }
                        
            // The spout animation does not loop, so it stops on frame 3. That end point is what
            // releases a new drop.
            if (sprite.FrameIndex >= 3 && sprite.bAnimationDone) // last frame is 3
            {
                isGocciaActive = true; // activate it                
                // The drop starts 5 pixels left of and 40 pixels below the spout point.
                this.position.X = initPos.X - 5; // move it toward left because of the drop animation
                this.position.Y = initPos.Y + 40;                
                timeToSpawnAgain = maxTimeToSpawnAgain;
                // Rewinds the spout so the next cycle plays from its first frame.
                sprite.FrameIndex = 0;
            }         

            if (isGocciaActive)
            {
                for (int i = 0; i < fireParticles.Length; ++i)
                {
                    // Both systems get a particle 50 pixels right of and 20 pixels below the
                    // drop's position, inside the sprite rather than at its corner.
                    posParticle.X = position.X + 50;
                    posParticle.Y = position.Y + 20;

                    fireParticles[i].AddParticle(posParticle, Vector3.Zero);
                }
            }

            deathColor = Color.White;
            isGettinHit = false;
            if (isGocciaActive)
            {
                Walk(gameTime);

                // Triggers on the 56th step. At 1/60 s per update, each step falls about 8.33
                // pixels, so the drop falls about 467 pixels before it splashes.
                if (moves > maxMoves)
                {
                    moves = 0;
                    isGocciaActive = false; // desactivate it                    
                    // The splash is played at the drop's last position, and the drop itself stops
                    // drawing from now on.
                    cine.Add(hitGroundAnimation, position, Vector2.Zero, spriteDrop, facing, scale, Color.White, 0); // splash to hit the ground
                    timeToSpawnAgain = maxTimeToSpawnAgain;
                }
            }

            // it attacks
            if (isGocciaActive &&  (CollisionBox.Intersects(kandar.HitBox)) && !isFreezed && kandar.armourWear != 5)
                kandar.isGettingHit = true;
        }

        /// <summary>
        /// Sets the fall for this step from speed and elapsed time and counts the step toward
        /// maxMoves.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            sprite.PlayAnimation(idleAnimation);
            velocity.Y =  speed  * (float)gameTime.ElapsedGameTime.TotalSeconds;
            position.Y += velocity.Y;
            moves++;
        }

        public override void Attack()
        {
        }

        public override bool hasAdditiveWeapons() { return false; }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }

        /// <summary>
        /// A frozen hazard shows only the drop at its current position, with the spout frozen and
        /// no camera update for the particles. Otherwise the spout is drawn at initPos and the drop
        /// at position while active.
        /// </summary>
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null)
                return;

            SpriteEffects flip = SpriteEffects.None;
            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;

            Color opacity = Color.White;
            if (isGettinHit || isFreezed)
                opacity = deathColor;
            
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                spriteDrop.Draw(gameTime, sb, position, 0f, 1f, flip, opacity, isGameAnimatingSprites);
            }
            else
            {
                sprite.Draw(gameTime, sb, initPos, 0f, scale, flip, opacity, isGameAnimatingSprites);
                if (isGocciaActive)
                {
                    spriteDrop.Draw(gameTime, sb, position, 0f, 1f, flip, opacity, isGameAnimatingSprites);
                }

                GraphicsDevice graphicsDevice = sb.GraphicsDevice;
                Matrix View = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0.0f);
                Matrix projection = Matrix.CreateOrthographicOffCenter(0, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, 0, 0, 1000);
                for (int i = 0; i < fireParticles.Length; ++i)
                {
                    fireParticles[i].SetCamera(View, projection);
                }
            }            
        }
    }
}
