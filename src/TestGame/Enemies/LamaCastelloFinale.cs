/*
 * A hazard that works in one of two modes, set by the constructor flag: a blade swinging like a
 * pendulum about its start point, or a spike that drops 300 pixels, pauses, then slowly rises
 * back. LoadContent picks the texture for the mode, and StartUp must run after position is set,
 * because it copies position into initPos as the pivot or rest point. Each Update moves the blade
 * or spike, then sets the player's isGettingHit when CollisionBox overlaps the player's HitBox,
 * unless this enemy is frozen or armourWear is 5. Draw rotates the sprite by the same rotation
 * about the fixed SourcePos origin.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Cast_Of_The_Seven_Godsends;

namespace Cast_Of_The_Seven_Godsends
{
    class LamaCastelloFinale : Enemy
    {
        //generi
        Animation idleAnimation;
        /// <summary>
        /// Pivot for the swing and top rest point for the spike, captured in StartUp.
        /// </summary>
        Vector2 initPos;
        AnimationPlayer sprite;

        //nmeici
        Vector2 sourcePos;
        float rotation = 0.0f;
        float scale = 1.0f;
        public float rotationSpeed = 0.05f;
        /// <summary>
        /// Per-frame easing added to rotationSpeed, reset to 0.01 by StartUp and to 0 at each swing
        /// reversal.
        /// </summary>
        float internalRotSpeed = 0.05f;
        private static Random n = new Random();
        public bool isRotating = true;
        public int maxMoves = 55;
        float timeToStayDown = 0;
        /// <summary>
        /// Stays 0 in this class, so the spike turns back on the first frame at the bottom with
        /// positive elapsed time.
        /// </summary>
        float maxTimeToStayDown = 0;
        public int moves = 0;

        //unici
        public Vector2 SourcePos{
            // Fixed texture point (92, 5) that Draw uses as the rotation origin, so the sprite
            // pivots there.
            get{
                sourcePos.X = 92;
                sourcePos.Y = 5;
                return (sourcePos);
            }
        }
        Rectangle collisionBox = new Rectangle();
        public override Rectangle CollisionBox
        {
            get
            {
                // The blade box starts 520 pixels below the pivot, its top-left corner is rotated
                // about initPos, then moved 40 left; at rotation 0 it sits at (initPos.X - 40,
                // initPos.Y + 520).
                if (isRotating)
                {
                    collisionBox.X = (int)initPos.X;
                    collisionBox.Y = (int)initPos.Y + 520;
                    collisionBox.Width = 90;
                    collisionBox.Height = 30;
                    v.X = collisionBox.X;
                    v.Y = collisionBox.Y;
                    p.X = initPos.X;
                    p.Y = initPos.Y;
                    v = RotateAboutOrigin(v, p, rotation);
                    collisionBox.X = (int)v.X - 40;
                    collisionBox.Y = (int)v.Y;
                }
                else
                {
                    // The spike box is a 45 by 120 strip, 400 to 520 pixels below the current
                    // position.
                    collisionBox.X = (int)position.X-25;
                    collisionBox.Y = (int)position.Y + 400;
                    collisionBox.Width = 45;
                    collisionBox.Height = 120;
                }
                return (collisionBox);
            }
        }

        /// <summary>
        /// Scratch vectors overwritten on every CollisionBox read.
        /// </summary>
        Vector2 v = new Vector2();
        Vector2 p = new Vector2();
 
 public LamaCastelloFinale(bool isPendolo)
        {
            isRotating = isPendolo;
        }

        public void LoadContent(Game game, ContentManager cm)
        {
            if (isRotating)
                idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LameCastelloFinale/falceRevi"), 0.08f, false);
            else
                idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/LameCastelloFinale/puntaRevi"), 0.08f, false);
            sprite.PlayAnimation(idleAnimation);
        }

        public override void Unloadcontent(Game game){}
        public override void ShutSounds(){}

        public void StartUp()
        {
            base.StartUp();
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            isBleeding = false;
            isBurning = false;
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            rotation = 0.0f;
            moves = 0;

            initPos = position;

            direction = 1;

            isOstacolo = true;
            velocity.Y = 0;
            scale = 1.0f;
            // Random.Next excludes the upper bound, so speed is 15 to 24.
            speed = n.Next(15, 25);
            internalRotSpeed = 0.01f;
        }

       /// <summary>
       /// Rotates the offset from o by q, then subtracts the absolute original offset from the
       /// result; for p (10, 0), o (0, 0) and q = π/2 the result is about (-10, 10).
       /// </summary>
       public static Vector2 rotate2dPointAboutOriginOnZaxis(Vector2 p, Vector2 o, double q)
{
    float xdiff = p.X - o.X;
    float ydiff = p.Y - o.Y;
    float xadd = (float)(xdiff * Math.Cos(q) - ydiff * Math.Sin(q));
    float yadd = (float)(xdiff * Math.Sin(q) + ydiff * Math.Cos(q));

    if (xdiff < 0)
    {
        xdiff *= -1;
    }

    if (ydiff < 0)
    {
        ydiff *= -1;
    }

    p.X = xadd + o.X - xdiff;
    p.Y = yadd + o.Y - ydiff;

    return p;
}

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio) { }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio) { }

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            if (isRotating)
            {
                // Speed builds while the blade swings toward the bottom and drains while it climbs
                // away, 0.0005 per frame, giving a pendulum-like ease.
                if (direction == 1 && rotation > 0.0f)
                    internalRotSpeed -= 0.0005f;
                else if (direction == 1 && rotation <= 0.0f)
                    internalRotSpeed += 0.0005f;
                else if (direction == -1 && rotation<0.0f)
                    internalRotSpeed += 0.0005f;
                else if (direction == -1 && rotation >= 0.0f)
                    internalRotSpeed -= 0.0005f;

                rotation += (rotationSpeed+internalRotSpeed) * direction;
                // Rotates the current position, not initPos, so each frame's turn compounds on the
                // last.
                position = RotateAboutOrigin(position, initPos, rotation);

                // The limit is 65.5 degrees, about 1.143 radians; past it the direction flips and
                // one step is taken back so the next frame does not flip again.
                if (rotation > 65.5 / 180 * Math.PI || rotation < -65.5 / 180 * Math.PI)
                {
                    direction *= -1;
                    rotation += (rotationSpeed + internalRotSpeed) * direction;
                    internalRotSpeed = 0.0f;
                }
            }
            else
            {
                if (direction == 1)
                {
                    // Drops speed pixels per frame until at least 300 pixels below initPos.
                    if (position.Y < initPos.Y + 300)
                        position.Y += (speed);
                    else
                    {
                        timeToStayDown += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (timeToStayDown > maxTimeToStayDown)
                        {
                            timeToStayDown = 0;
                            direction *= -1;
                        }
                    }
                }
                else
                {
                    // Rises at a quarter of speed, for example 5 pixels per frame at speed 20, and
                    // starts down again once back at initPos.Y.
                    if (position.Y > initPos.Y)
                        position.Y -= speed / 4f;
                    else
                        direction *= -1;
                }
            }

            if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed && kandar.armourWear != 5)
                kandar.isGettingHit = true;
             
                 
        }

        public override void Walk(GameTime gameTime)
        { }

        public Vector2 RotateAboutOrigin(Vector2 point, Vector2 origin, float rotation)
        {
            // Standard rotation of the offset from origin by rotation radians about Z, added back
            // to origin.
            return Vector2.Transform(point - origin, Matrix.CreateRotationZ(rotation)) + origin;
        }

        private Vector2 PointOnCircle(float xL, float yL)
        {
            // The angle depends only on speed, giving a point 2 units from (xL, yL); speed 20
            // gives 20π, so about (xL + 2, yL).
            double angle = speed * Math.PI;
            float x = (float)Math.Cos(angle);
            float y = (float)Math.Sin(angle);
            return new Vector2(xL + x * 2, yL + y * 2);
        }

        public override void Attack()
        { }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        { }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Nothing can be drawn before LoadContent has given the sprite an animation.
            if (sprite.Animation == null)
            {
                return;
            }

            SpriteEffects flip = SpriteEffects.None;
            if (facing < 0)
            {
                flip = SpriteEffects.FlipHorizontally;
            }
            else if (facing > 0)
            {
                flip = SpriteEffects.None;
            }
            Color color = Color.White;
            sprite.Animation.mustAnimate = false;

            // Draws at position with rotation about SourcePos, scale 1 and layer depth 1.
            sb.Draw(sprite.Animation.Texture, position, null, color, rotation, SourcePos, 1.0f, SpriteEffects.None, 1f);

        }
    }
}
