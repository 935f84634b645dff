/*
 * An obstacle that stands upright until the player passes a set X position, then plays a sound and
 * tips over with accelerating rotation, hurting the player it touches while falling.
 * StartUp(float) must run before Update, because it sets the trigger position and resets the
 * timers and flags. Each frame, Update drives Walk while the fall lasts, and Walk ends the fall at
 * -1.5 radians and emits snow particles. LoadContent registers the particle system as a game
 * component and Unloadcontent removes and disposes it, so the two calls belong together.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;



namespace Cast_Of_The_Seven_Godsends
{
    class AlberoCadente : Enemy
    {
        /// <summary>
        /// Seconds left before rotation starts. Walk counts it down, and StartUp resets it to
        /// maxTimeToFall.
        /// </summary>
        public float timeToFall;
        /// <summary>
        /// Rotation in radians. It starts at 0 and only decreases, and reaching -1.5 ends the fall.
        /// </summary>
        private float rotation = 0;
        public bool isFallen = false;
        public float scale = 1;
        public float maxTimeToFall = 0.2f;
        private float posxToFall;//a che data posizione parte la cascata
        /// <summary>
        /// Grows by 0.003 on every Walk call, even during the delay, so rotation starts already
        /// fast.
        /// </summary>
        private float rotAccelFactor;//fattore di accelerazione della rotazione
        
        private AnimationPlayer sprite;
        public Animation idleAnimation;

        /// <summary>
        /// The loops below handle every element, so adding more systems needs no other change.
        /// </summary>
        private NeveParticleSystem[] neveParticles = new NeveParticleSystem[1];
        private Vector3 posParticle = new Vector3();

        SoundEffect fallSound;
        SoundEffectInstance fallSoundInstance;


        public int maxMoves = 55;
        private Vector2 initPos;
        public int moves = 0;

        private Rectangle collisionBox = new Rectangle();
        public override Rectangle CollisionBox { get 
        {
            // The box stays upright but slides left as the tree tips. At rotation -0.5 the shift
            // is 140, so X = position.X - 80. At -1.5 it is 420, so X = position.X - 360.
            collisionBox.X = (int)(position.X + 60 - (int)(-rotation * 280));
            collisionBox.Y = (int)(position.Y - 330);
            collisionBox.Width = 25;   
            collisionBox.Height = 300;  
            return collisionBox; 
        } }

        /// <summary>
        /// Pivot handed to DrawRotating in the non-frozen branch of Draw.
        /// </summary>
        Vector2 posDraw = new Vector2(200,400);

        public void LoadContent(Game game, ContentManager cm)
        {
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/AlberoCadente/AlberoCadente"), 0.08f, true);

            // The sound instance comes from the shared weapon audio manager, not from this class's
            // content.
            fallSoundInstance = WeaponAudioManager.IceFrozenSoundInstance;

            //elementi per creare effetto neve--------
            for (int a = 0; a < neveParticles.Length; a++)
            {
                neveParticles[a] = new NeveParticleSystem(game, cm);
                neveParticles[a].Initialize();
                // Once added to Components, the game updates and draws the particles itself, which
                // is why Unloadcontent must remove them.
                game.Components.Add(neveParticles[a]);
            }
        }
        public override void Unloadcontent(Game game)
        {
            for (int a = 0; a < neveParticles.Length; a++)
            {
                game.Components.Remove(neveParticles[a]);
                neveParticles[a].unLoadParticleEffect();
                neveParticles[a].Dispose();
            }
        }
        public override void ShutSounds()
        {        
        }

        public void StartUp(float xToStartFall)//chiamata per inizializzare le variabili della struttura
        {
            // The base reset runs first, so the flag values below override it.
            StartUp();
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isOstacolo = true;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;

            posxToFall = xToStartFall;
            moves = 0;
            rotAccelFactor = 0f;
            timeToFall = maxTimeToFall;
            // Captures the current position, so position must be set before StartUp is called.
            initPos = position;
            isFalling = false;
            isFallen = false;
            isSpawning = true;
            velocity.Y = 0; 
           
            hitPoints = 20;
            facing = -1;
            direction = -1;
            rotation = 0;
            speed = 850;//accelerazione
        }

        /// <summary>
        /// Familiar hits have no effect on this obstacle.
        /// </summary>
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, 
            int damage, Animation hitAnimation, AnimationPlayer fsprite, 
            Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
        }
        
        /// <summary>
        /// Bullets have no effect either, so the tree cannot be damaged.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar,
            Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
        }

        public override bool hasAdditiveWeapons(){ return false; }

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls,
            ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isWinded = false;
            sprite.PlayAnimation(idleAnimation);

            if (isFalling)
            {
                deathColor = Color.White;
                isGettinHit = false;

                // Walk advances the rotation and decides when the fall ends.
                Walk(gameTime);

                // Only sets the player's hit flag. While frozen the falling tree hurts no one.
                if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed) kandar.isGettingHit = true;
            }

            // isFallen stops a retrigger after the fall, and the sound plays once, at the trigger.
            if (kandar.Position.X >= posxToFall && !isFalling && !isFallen)
            {            
                audio.PlaySound(fallSoundInstance);            
                isFalling = true;
            }
        }

        public override void Walk(GameTime gameTime)
        {
            timeToFall -= (float) gameTime.ElapsedGameTime.TotalSeconds;
            // With a 1/60 s step, the 0.2 s delay lasts about 12 calls, so rotAccelFactor is near
            // 0.036 when rotation begins.
            if (timeToFall <= 0) rotation -= 0.001f + rotAccelFactor;
            rotAccelFactor += 0.003f;//factor con cui la rotazione accelera

            // Clearing isFalling stops Update from calling Walk, so the three particles are added
            // only once, 30 px apart.
            if (rotation <= -1.5f)
            {
                isFalling = false;
                isFallen = true;

                for (int a = 0; a < neveParticles.Length; a++)
                {
                    posParticle.X = position.X - 270;
                    posParticle.Y = position.Y - 180;
                    neveParticles[a].AddParticle(posParticle, Vector3.Zero);
                    posParticle.Y += 30;
                    neveParticles[a].AddParticle(posParticle, Vector3.Zero);
                    posParticle.Y += 30;
                    neveParticles[a].AddParticle(posParticle, Vector3.Zero);
                }
            }
        }

        public override void Attack(){}

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Nothing is drawn until Update has played an animation.
            if (sprite.Animation == null) return;
           
            SpriteEffects flip = SpriteEffects.None;
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            Color drawColor = Color.SaddleBrown;
            if (isGettinHit || isFreezed) drawColor = deathColor;

            // A frozen tree is drawn without the pivot and skips the particle camera update.
            if (isFreezed)
            {
                sprite.Animation.mustAnimate = false;
                sprite.Draw(gameTime, sb, position, rotation, 1f, flip, drawColor, isGameAnimatingSprites);
            }
            else
            {
                sprite.Animation.mustAnimate = false;
                sprite.DrawRotating(gameTime, sb, position, posDraw, rotation, 1f, flip, drawColor, isGameAnimatingSprites);
              
                GraphicsDevice device = sb.GraphicsDevice;
                // The world matrix shifts by the camera, and the projection maps pixels with Y
                // pointing down, matching sprite coordinates.
                Matrix world = Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Y, (float)(0));
                Matrix projection = Matrix.CreateOrthographicOffCenter(0, device.Viewport.Width, (float)device.Viewport.Height, 0, 0, 1000);
                
                //particellare-------------
                for (int a = 0; a < neveParticles.Length; a++)
                {
                    neveParticles[a].SetCamera(world, projection);//utile per disegnare tp
                }
            }
        }

        /// <summary>
        /// Empty, as hasAdditiveWeapons reports false.
        /// </summary>
        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }
    }
}
