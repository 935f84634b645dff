/*
 * Lapillo is a hazard that waits out a countdown and then rises straight up from its start point
 * for a fixed number of frames before snapping back and waiting again. Walk owns this cycle,
 * Update drives it and adds particles, sound and player damage, and Draw renders the sprite and
 * passes the camera to the particles. StartUp captures the current position as the return point,
 * so position and maxTimeToSpawnAgain must be set before it is called. LoadContent must run before
 * Update, because Update feeds both particle systems on every active frame.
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
    class Lapillo : Enemy
    {
        //variabili Note globali
        static Random n = new Random();
        /// <summary>
        /// Update sets this to 3.1 radians every frame, just under a half turn, so the sprite is
        /// drawn nearly upside down.
        /// </summary>
        float rotation = 0f;
        public float scale = 1f;
        AnimationPlayer sprite;

        #region weapons-related
        /// <summary>
        /// These systems are registered in game.Components by LoadContent, so the game drives them;
        /// this class only adds particles and sets their camera.
        /// </summary>
        MassoArmourParticleSystem[] fireParticles = new MassoArmourParticleSystem[2];
        Vector3 posParticle;
        #endregion

        #region spawn-related
        /// <summary>
        /// Counts down in seconds. Rising starts once it reaches zero or below, and it keeps
        /// falling during the rise until Walk resets it.
        /// </summary>
        public float timeToSpawnAgain;
        public float maxTimeToSpawnAgain;
        /// <summary>
        /// This counts frames, not distance. At 60 fps each frame moves about 850 × 0.0167 ≈ 14 px,
        /// so a full rise is roughly 780 px.
        /// </summary>
        public int maxMoves = 55;
        #endregion

        #region colors and draw items
        Rectangle collisionBox;
        public override Rectangle CollisionBox
        {
            get
            {
                // The box is a thin column left of position. For position (1000, 600) it spans x
                // 925–940 and y 500–920, which covers the particle column at x 930.
                collisionBox.X = (int)position.X - 75;
                collisionBox.Y = (int)position.Y - 100;
                collisionBox.Width = 15;
                collisionBox.Height = 420;
                return collisionBox;
            }
        }
        #endregion

        #region carica
        public Animation idleAnimation;
        #endregion

        #region sounds-related
        SoundEffect flameSound;
        SoundEffectInstance flameSoundInstance;
        #endregion

        #region Start-up
        public void LoadContent(Microsoft.Xna.Framework.Game game, ContentManager cm)
        {
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Lapilli/Lapilli"), 0.08f, true);
            flameSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/LapilliVulcano");
            // A single instance is kept so Update can pass the same sound to the audio manager on
            // every frame that calls for it.
            flameSoundInstance = flameSound.CreateInstance();

            #region Load Weapon-related components
            for (int i = 0; i < fireParticles.Length; i++)
            {
                fireParticles[i] = new MassoArmourParticleSystem(game, cm);
                fireParticles[i].Initialize();
                game.Components.Add(fireParticles[i]);
            }
            #endregion
        }
        public override void Unloadcontent(Microsoft.Xna.Framework.Game game)
        {
            #region unLoad Weapon-related components
            // Each system is removed from the component list before it is unloaded and disposed,
            // so the game does not update a disposed component.
            for (int i = 0; i < fireParticles.Length; i++)
            {
                game.Components.Remove(fireParticles[i]);
                fireParticles[i].unLoadParticleEffect();
                fireParticles[i].Dispose();
            }
            #endregion
        }
        public override void ShutSounds() { }
        public void StartUp()
        {
            base.StartUp();
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;

            #region spawn
            moves = 0;
            // n.Next(2) returns 0 or 1, so the first wait is either the full maximum or one second
            // shorter. Later waits, set in Walk, always use the full maximum.
            timeToSpawnAgain = maxTimeToSpawnAgain - n.Next(2);
            initPos = position;
            isSpawning = true;
            #endregion

            velocity.Y = 0;
            hitPoints = 20;
            // A negative facing makes Draw flip the sprite horizontally.
            facing = -1;
            direction = -1;
            speed = 850f;
        }
        #endregion

        #region game functions
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
        }
        #region timers-related
        Vector2 initPos;
        public int moves;
        #endregion
        public override void UpdateBulletCollision(List<Weapon> lb,  ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)  {}
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isWinded = false;
            // When the player is far right or far above or below, nothing runs: no movement,
            // particles, sound or damage.
            if (kandar.Position.X > 5000 || System.Math.Abs(kandar.Position.Y - position.Y) > 1200) return;

            #region flame-effects [weapon]
            for (int i = 0; i < fireParticles.Length; i++)
            {
                // Each system gets three particles stacked 30 px apart, at Y−140, Y−110 and Y−80,
                // which keeps the flames on the moving column.
                posParticle.X = position.X - 70;
                posParticle.Y = position.Y - 140;
                fireParticles[i].AddParticle(posParticle, Vector3.Zero);
                posParticle.Y += 30;
                fireParticles[i].AddParticle(posParticle, Vector3.Zero);
                posParticle.Y += 30;
                fireParticles[i].AddParticle(posParticle, Vector3.Zero);
            }
            rotation = 3.1f;
            #endregion

            #region init values
            deathColor = Color.White;
            isGettinHit = false;
            #endregion
            Walk(gameTime);

            // Walk has already incremented moves this frame, so this matches moves 1 to 4, the
            // first four frames of a rise. It only fires when the player is within 500 px on both
            // axes.
            if (timeToSpawnAgain <= 0 && moves < 5)
                if (System.Math.Abs(kandar.Position.X - position.X) < 500 && System.Math.Abs(kandar.Position.Y - position.Y) < 500) audio.PlaySound(flameSoundInstance);

            // Freezing the enemy, or armourWear 5 on the player, cancels contact damage.
            if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed && kandar.armourWear != 5) kandar.isGettingHit = true;
        }
        #endregion

        #region gameplay functions
        public override void Walk(GameTime gameTime)
        {
            // This also gives sprite its animation, and Draw skips drawing until that has
            // happened.
            sprite.PlayAnimation(idleAnimation);
            velocity.Y = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            timeToSpawnAgain -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            if(timeToSpawnAgain <= 0)
            {
                position.Y -= velocity.Y;
                moves++;
            }

            if(moves >= maxMoves)
            {
                // Once the rise lasts maxMoves frames, the enemy returns to the position captured
                // in StartUp and the full wait starts again.
                position = initPos;
                moves = 0;
                timeToSpawnAgain = maxTimeToSpawnAgain;
            }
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
            // This is null until the first Walk call, for example when Update has returned early
            // since start-up.
            if (sprite.Animation == null) return;
            SpriteEffects flip = SpriteEffects.None;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;
            Color col = Color.White;
            if (isGettinHit || isFreezed) col = deathColor;
            // A frozen enemy is drawn at scale 1 with its animation stopped, and the particle
            // cameras are not updated on those frames.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, rotation, 1f, flip, col, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = true;
                sprite.Draw(gameTime, sb, position, rotation, scale, flip, col, isGameAnimatingSprites);

               
                //parte relativa alle particles-effects
                GraphicsDevice graphicsDevice = sb.GraphicsDevice;
                Matrix cameraPositionM = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0.0f);
                // With the top at 0 and the bottom at the viewport height, particle coordinates
                // map like sprite screen space. The translation then shifts world positions by the
                // camera.
                Matrix projection = Matrix.CreateOrthographicOffCenter
                    (
                        0, graphicsDevice.Viewport.Width,
                        graphicsDevice.Viewport.Height, 0, 0, 1000
                    );
                for (int i = 0; i < fireParticles.Length; i++) fireParticles[i].SetCamera(cameraPositionM, projection);
            }
            
        }
        #endregion
        
    }
}
