/*
 * A spiked-ball obstacle that spins its sprite around a fixed pivot and flags the player as hit
 * when the ball's end of the swing touches them. StartUp stores the current position as the pivot
 * and resets the status flags. Update advances the shared rotation on every active frame. Once the
 * player's X reaches 8000, Update also tests the rotated collision box against the player's hit
 * boxes. CollisionBox and Draw both use that rotation, so the drawn ball and its hit area turn
 * together.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    class PallaChiodoRotante :Enemy
    {
        /// <summary>
        /// Angle in radians, shared by CollisionBox and Draw; reset to 0 once its magnitude passes
        /// 2π.
        /// </summary>
        float rotation = 0;
        public float scale = 1.0f;
        /// <summary>
        /// Radians added per active Update; at 0.05 the angle passes 2π and wraps on the 126th
        /// step.
        /// </summary>
        public float rotationSpeed = 0.05f;

        /// <summary>
        /// Textures and Animations
        /// </summary>
        AnimationPlayer sprite = new AnimationPlayer();
        public Animation idleAnimation;

        public float timeToSpawnAgain;
        public float maxTimeToSpawnAgain;

        /// <summary>
        /// Pivot for the collision rotation, copied from position in StartUp, so position must be
        /// set before StartUp runs.
        /// </summary>
        private Vector2 initPos;

        public int moves;
        public int maxMoves=55;

        private Vector2 sourcePos = new Vector2();

        /// <summary>
        /// Drawing origin: texture pixel (40,188) is placed at position, and the sprite rotates
        /// about it; every read rewrites the backing field.
        /// </summary>
        public Vector2 SourcePos
        {
            get
            {
                sourcePos.X = 40;
                sourcePos.Y = 188;
                return sourcePos;
            }
        }

        /// <summary>
        /// Scratch vectors reused by CollisionBox on each read.
        /// </summary>
        private Vector2 v = new Vector2();
        private Vector2 p = new Vector2();


        private Rectangle collisionBox = new Rectangle();
        /// <summary>
        /// Takes the point 160*scale above the pivot, which is the ball at angle 0. It rotates that
        /// point by rotation around initPos and centres a 40x30 box on it. Example: pivot
        /// (100,500), scale 1, rotation π/2: offset (0,-160) becomes (160,0), giving point
        /// (260,500) and box (240,485,40,30).
        /// </summary>
        public override Rectangle CollisionBox
        {
            get
            {
                collisionBox.X = (int)initPos.X;
                collisionBox.Y = (int)(initPos.Y - (160 * scale));
                collisionBox.Width = 5;
                collisionBox.Height = 5;
                v.X = collisionBox.X;
                v.Y = collisionBox.Y;
                p.X = initPos.X;
                p.Y = initPos.Y;
                v = RotateAboutOrigin(v, p, rotation);
                collisionBox.X = (int)v.X - 20;
                collisionBox.Y = (int)v.Y - 15;
                collisionBox.Width = 40;
                collisionBox.Height = 30;
               
                return collisionBox;
            }
        }

        public void LoadContent(Game game, ContentManager cm)
        {
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/PallaChiodoRotante/PallaChiodata"), 0.08f, false);
            sprite.PlayAnimation(idleAnimation);
        }

        public override void Unloadcontent(Game game)
        { }

        public override void ShutSounds()
        { }

        public void StartUp()
        {
            base.StartUp();

            isBoss = false; 
            isMidBoss = false;
            isBossBeaten = false;
            isOstacolo = true;
            rotation = 0;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            moves = 0;

            timeToSpawnAgain = maxTimeToSpawnAgain;
            
            // Fixes the pivot here; later changes to position move the drawing but not the hit
            // area.
            initPos = position;

            isSpawning = true;

            velocity.Y = 0;

            hitPoints = 20;

            facing = -1;
            direction = -1;
            scale = 1;

            speed = 5;
        }

        public static Vector2 rotate2dPointAboutOriginOnZaxis(Vector2 p, Vector2 o, double q)
        {
            float x = p.X - o.X;
            float y = p.Y - o.Y;
            float nx = (float)((x) * Math.Cos(q) - (y) * Math.Sin(q));
            float ny = (float)((x) * Math.Sin(q) + (y) * Math.Cos(q));
            if (x < 0) x *= -1;
            if (y < 0) y *= -1;
            p.X = nx + o.X - x;
            p.Y = ny + o.Y - y;

            return p;
        }
        
        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        { }

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (!isActive) return;
            isWinded = false;

            // The angle keeps growing even while the player is far away, so the ball is already
            // spinning when they arrive; Math.Abs also covers a negative rotationSpeed.
            rotation += rotationSpeed;
            if (Math.Abs(rotation) > 2 * Math.PI)
                rotation = 0;
            
            // Below X 8000 the ball only spins: status resets and collision are skipped.
            if (kandar.Position.X < 8000) return;

            deathColor = Color.White;
            isGettinHit = false;
            
            Walk(gameTime);

            // A frozen ball does no harm; otherwise this only sets the player's flag, and the
            // player reacts to it.
            if ((CollisionBox.Intersects(kandar.HeadHitBox) || CollisionBox.Intersects(kandar.HitBox)) && !isFreezed)
                kandar.isGettingHit = true;
        }

        public override void Walk(GameTime gameTime)
        {
           
           
        }

        /// <summary>
        /// Translates to the origin, rotates, and translates back; with screen Y pointing down, a
        /// positive angle turns clockwise, the same sense SpriteBatch uses in Draw.
        /// </summary>
        public Vector2 RotateAboutOrigin(Vector2 point, Vector2 origin, float rotation)
        {
            return Vector2.Transform(point - origin, Matrix.CreateRotationZ(rotation)) +
            origin;
        }

        /// <summary>
        /// The angle is speed*π, so with speed 5 (5π) it returns roughly (xL-2, yL).
        /// </summary>
        private Vector2 PointOnCircle(float xL, float yL)
        {
            double radians = speed * Math.PI;

            // get x and y value on the circle for the specified angle
            float x = (float)Math.Cos(radians);
            float y = (float)Math.Sin(radians);

            return new Vector2(xL + (x * 2), yL + (y * 2));
        }

        public override void Attack()
        { }

        public override bool hasAdditiveWeapons()
        { return false; }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        { }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (!isActive) return;
            if (sprite.Animation == null) return;
            
            SpriteEffects flip = SpriteEffects.None;
            if (facing < 0)
                flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0)
                flip = SpriteEffects.None;

            Color d = Color.White;

            // Stops frame advancing; the whole texture is drawn below, not an animation frame.
            sprite.Animation.mustAnimate = false;
                // Rotating by the shared angle about SourcePos keeps texture point (40,188) fixed
                // at position while the ball swings around it, matching CollisionBox as long as
                // position equals initPos.
                sb.Draw(sprite.Animation.Texture, position, null, d, rotation, SourcePos, scale, SpriteEffects.None, 1.0f);
        }
    }
}
