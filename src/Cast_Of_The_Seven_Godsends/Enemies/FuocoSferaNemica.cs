/*
 * Runs a fire-sphere enemy that circles a fixed centre point, spins its sprite and trails fire
 * particles. LoadContent has to run first, because it builds the animation and the two particle
 * systems that Update and Draw use. StartUp then takes the current position as the orbit centre
 * and lifts the sphere 80 pixels above it. Each Update near the player advances the orbit through
 * Walk, feeds one particle to each system and flags the player as hit on contact. Draw renders the
 * sprite and hands the camera matrices to the particle systems.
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
    class FuocoSferaNemica : Enemy
    {
        /// <summary>
        /// A 48 by 48 box centred on position, written into one shared rectangle on each read. For
        /// example, position (200, 300) gives X 176 to 224 and Y 276 to 324.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)position.X - 24;
                collisionBox.Y = (int)position.Y - 24;
                collisionBox.Width = 48;
                collisionBox.Height = 48;
                return collisionBox;
            }
        }

        /// <summary>
        /// Grows by one on each Update call, including calls that return early, and is passed as
        /// the sprite's draw rotation. The spin is separate from the orbit.
        /// </summary>
        float rotation = 0f;
        public float scale = 1f;

        /// <summary>
        /// Angle in radians that Walk turns the sphere about initPos on each call. At 0.05, one
        /// full lap takes about 126 updates.
        /// </summary>
        public float rotationSpeed = 0.05f;

        public float timeToSpawnAgain;
        public float maxTimeToSpawnAgain;

        private AnimationPlayer sprite = new AnimationPlayer();
        public Animation idleAnimation;
        /// <summary>
        /// Both entries stay null until LoadContent fills them, so Update and Draw depend on it
        /// having run.
        /// </summary>
        private MassoArmourParticleSystem[] fireParticles = new MassoArmourParticleSystem[2];
        private Vector3 posParticle = new Vector3();
        /// <summary>
        /// Centre of the orbit, copied from position in StartUp.
        /// </summary>
        Vector2 initPos;
        public int moves = 0;
        public int maxMoves = 55;
        private Rectangle collisionBox = new Rectangle();

        /// <summary>
        /// Adds each particle system to game.Components so the game updates and draws it, and
        /// starts the idle animation so Draw does not return early.
        /// </summary>
        public void LoadContent(Game game, ContentManager cm)
        {
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Mariofiamma/Marioflame"), 0.08f, true);
            for (int i = 0; i < fireParticles.Length; ++i)
            {
                fireParticles[i] = new MassoArmourParticleSystem(game, cm);
                fireParticles[i].Initialize();
                game.Components.Add(fireParticles[i]);
            }
            sprite.PlayAnimation(idleAnimation);
        }
        /// <summary>
        /// Takes each system out of the component list before unloading and disposing it, so the
        /// game does not call a disposed component afterwards.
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

        public FuocoSferaNemica() { }

        /// <summary>
        /// Call this after position is set. Position becomes the orbit centre and the sphere starts
        /// 80 pixels above it, so the orbit radius is 80.
        /// </summary>
        public void StartUp()
        {            
            this.isBoss = false;
            this.isMidBoss = false;
            this.isBossBeaten = false;
            this.moves = 0;

            this.timeToSpawnAgain = maxTimeToSpawnAgain;
            initPos = this.position;
            position.Y = initPos.Y - 80;
            isSpawning = true;
            velocity.Y = 0;

            hitPoints = 20.0f; // 20  - 100
            facing = -1; // (int)FaceDirection.LEFT; start up looking left
            direction = -1; // (int)FaceDirection.LEFT;already moving left       
            scale = 1.5f; // 140 x 140          
            speed = 50; // 70 
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio) { }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds,  Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) {  }
        
        /// <summary>
        /// Everything after the distance check, including particles, movement and contact damage,
        /// is skipped while the player is out of range.
        /// </summary>
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            rotation += 1;           

            isWinded = false;
            // For example, a player at X 5001 or 1201 pixels above or below the sphere freezes it
            // in place.
            if (kandar.Position.X > 5000 || Math.Abs(kandar.Position.Y - position.Y) > 1200) return;

            // Each of the two systems gets one particle per update at the sphere's centre, so the
            // trail follows the orbit.
            for (int i = 0; i < fireParticles.Length; ++i)
            {              
                posParticle.X = position.X;
                posParticle.Y = position.Y;

                fireParticles[i].AddParticle(posParticle, Vector3.Zero);
            }          

            deathColor = Color.White;
            isGettinHit = false;
            Walk(gameTime);

            // it attacks
            if ((CollisionBox.Intersects(kandar.HeadHitBox) || CollisionBox.Intersects(kandar.HitBox)) && !isFreezed && kandar.armourWear != 5)
                kandar.isGettingHit = true;
        }

        /// <summary>
        /// A rotation about initPos keeps the distance to it, so the radius set in StartUp is kept
        /// from step to step.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            position = RotateAboutOrigin(position, initPos, rotationSpeed);
        }

        /// <summary>
        /// Moves the point so the origin sits at zero, rotates it about Z and moves it back. With
        /// origin (0, 0), point (0, -80) and a quarter turn, the result is (80, 0). In screen
        /// coordinates, where y grows downward, that is a clockwise step.
        /// </summary>
        public Vector2 RotateAboutOrigin(Vector2 point, Vector2 origin, float rotation)
        {
            return Vector2.Transform(point - origin, Matrix.CreateRotationZ(rotation)) + origin;
        }

        /// <summary>
        /// Takes speed times pi as the angle and returns a point 10 pixels from (xL, yL). With
        /// speed 50 the angle is 50 pi, so the result is about (xL + 10, yL).
        /// </summary>
        private Vector2 PointOnCircle(float xL, float yL)
        {
            double angle = speed * Math.PI;
            float x = (float)Math.Cos(angle);
            float y = (float)Math.Sin(angle);
            return new Vector2(xL + x * 10, yL + y * 10);
        }

        public override void Attack()
        {
        }

        public override bool hasAdditiveWeapons() { return false; }
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }

        /// <summary>
        /// The particle systems draw themselves as game components. The sprite pass only refreshes
        /// their camera matrices, so the particles stay in step with scrolling.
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

            sprite.Animation.mustAnimate = true;
            sprite.Draw(gameTime, sb, position, rotation, scale, flip, opacity, isGameAnimatingSprites);

            GraphicsDevice graphicsDevice = sb.GraphicsDevice;
            // The view moves world positions by the negative camera position. The projection maps
            // 0 to viewport width and height to 0, so y grows downward as it does in SpriteBatch.
            Matrix View = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, -0.0f);
            Matrix projection = Matrix.CreateOrthographicOffCenter(0, graphicsDevice.Viewport.Width, graphicsDevice.Viewport.Height, 0, 0, 1000);
            for (int i = 0; i < fireParticles.Length; ++i)
            {
                fireParticles[i].SetCamera(View, projection);
            }
        }
    }
}
