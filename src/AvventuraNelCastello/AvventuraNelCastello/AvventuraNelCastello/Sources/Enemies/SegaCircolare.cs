/*
 * A saw-blade obstacle that slides back and forth, either horizontally or along a fixed angle. It
 * plays its sound while the player is near and flags the player as hit on contact. LoadContent has
 * to run before StartUp, because StartUp chooses between the animations that LoadContent creates;
 * StartUp also resets the status flags and sets the shape and movement mode. Each Update calls
 * Walk to move the saw and then tests contact: a full saw checks player points against a circle,
 * while a half saw intersects rectangles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
 
namespace Cast_Of_The_Seven_Godsends
{
    class SegaCircolare : Enemy
    {
        #region Fields   
        /// <summary>
        /// When true, Walk moves the saw along angleMove instead of horizontally.
        /// </summary>
        bool isPolarMovement = false;
        bool isFullSaw = false;
        /// <summary>
        /// Angle in radians, fed to Math.Cos and Math.Sin in Walk.
        /// </summary>
        float angleMove = 0;
        float maxPolarMoves = 0;
        int dirPolar = 1;
        /// <summary>
        /// Position the saw snaps back to each time a movement cycle restarts, which cancels drift
        /// caused by uneven frame times.
        /// </summary>
        public Vector2 originalPos = Vector2.Zero;    
        Animation mainAnimation;
        Animation halfSawAnimation;
        Animation fullSawAnimation;
        AnimationPlayer sprite;
        Circle hitCircle;
        SoundEffect segaSound;
        SoundEffectInstance segaSoundEffectInstance;
        public Rectangle collisionBox;
        /// <summary>
        /// The moves counter grows by 600 per second, so 300 gives half a second per leg; at speed
        /// 800 that is about 400 pixels.
        /// </summary>
        public float maxMoves = 300;
        private float moves;

        Color color = Color.Yellow;
        #endregion 

        #region Properties                  
        /// <summary>
        /// Recentres the stored circle on position plus (64, 64) on every read, so Draw shows the
        /// centre from the last read.
        /// </summary>
        public Circle HitCircle
        {
            get {
                hitCircle.X = position.X + 64;
                hitCircle.Y = position.Y + 64;
                return hitCircle;
            }
        }

        /// <summary>
        /// A half saw uses a low, wide box (110x60, starting 70 pixels down), and a full saw uses a
        /// taller, narrower one (80x85); both are rebuilt from the current position on every read.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get {
                if (!isFullSaw)
                {
                    collisionBox.X = (int)position.X + 10;
                    collisionBox.Y = (int)position.Y + 70;
                    collisionBox.Width = 110;
                    collisionBox.Height = 60;
                }
                else
                {
                    collisionBox.X = (int)position.X + 25;
                    collisionBox.Y = (int)position.Y + 20;
                    collisionBox.Width = 80;
                    collisionBox.Height = 85;
                }
                return collisionBox; 
            }
        }
        #endregion

        #region Inherited Methods
        public void LoadContent(ContentManager cm, Difficulty diff)
        {
            isSpawning = true;
            direction = 1;
            speed = 800;
            mainAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sega/mezza_sega_circolare"), 0.05f, true);
            halfSawAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sega/mezza_sega_circolare"), 0.05f, true);
            fullSawAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/Sega/sega_circolare"), 0.05f, true);
            segaSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/segaCircolare");
            segaSoundEffectInstance = segaSound.CreateInstance();
            // The radius is 40, or 50 at Hard difficulty and above.
            hitCircle = new Circle(0, 0, 40, Color.Blue);
            if (diff >= Difficulty.Hard)
                hitCircle = new Circle(0, 0, 50, Color.Blue);
        }

        public override void Unloadcontent(Game game)
        {     
        }
        public override void ShutSounds()
        {          
        }
        /// <summary>
        /// Resets all status flags and both movement counters so a reused saw starts a fresh cycle,
        /// then records the shape and movement parameters.
        /// </summary>
        public void StartUp(bool isFull, bool isPolar, float angle, float maxPolarMovs)
        {
            StartUp();
            isOstacolo = true;
            moves = 0;
            isBlackHoled = false;
            isGettinHit = false;
            isFreezed = false; isFlamed = false; isWinded = false; isPoisoned = false; isBleeding = false; isBurning = false;
            direction = 1;
            dirPolar = 1;
            isPolarMovement = isPolar;
            isFullSaw = isFull;
            angleMove = angle;
            polarMoves = 0;
            maxPolarMoves = maxPolarMovs;
            // Replaces the animation built in LoadContent, so LoadContent must have run first.
            if(isFullSaw) mainAnimation = fullSawAnimation;
            else mainAnimation = halfSawAnimation;

        }
        public override void Attack()
        {       
        }
        float polarMoves = 0;
        /// <summary>
        /// A point on the boundary counts as inside; for example, with centre (100,100) and radius
        /// 40, the point (124,132) lies exactly 40 away and returns true.
        /// </summary>
        public bool hitCircleContains(Circle circle, Vector2 point)
        {
            Vector2 circleCenter = new Vector2(circle.X, circle.Y);
            Vector2 rectanglePoint = point - circleCenter;
            float distance = rectanglePoint.Length();
            if (distance <= circle.Radius)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Static, so every saw shares the same colour-cycling state, and each saw's Walk advances
        /// it again.
        /// </summary>
        static byte clr = 254;
        static int dirClr = -1;
        static float iclr = 254;
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine,TextPointDraw txtToDraw, AudioManager audio)
        {
            Walk(gameTime);

            // Compares the collision box corner with the player position, within 200 pixels on
            // each axis.
            if (Math.Abs(CollisionBox.X - kandar.Position.X) <= 200 && Math.Abs(CollisionBox.Y - kandar.Position.Y) <= 200)
            { audio.PlaySound(segaSoundEffectInstance); }
                            
            // Skips the contact tests while the player is already being hit.
            if (!kandar.isGettingHit)
            {               
                if (isFullSaw)
                {
                    // Tests eight points (both feet, both head points and the four head hit box
                    // corners) against the circle.
                    if (hitCircleContains(HitCircle, kandar.LeftFoot) || hitCircleContains(HitCircle, kandar.LeftHead) || hitCircleContains(HitCircle, kandar.RightFoot) || hitCircleContains(HitCircle, kandar.RightHead) ||
                        hitCircleContains(HitCircle, new Vector2(kandar.HeadHitBox.Left, kandar.HeadHitBox.Top)) || hitCircleContains(HitCircle, new Vector2(kandar.HeadHitBox.Right, kandar.HeadHitBox.Top)) ||
                        hitCircleContains(HitCircle, new Vector2(kandar.HeadHitBox.Left, kandar.HeadHitBox.Bottom)) || hitCircleContains(HitCircle, new Vector2(kandar.HeadHitBox.Right, kandar.HeadHitBox.Bottom))
                        )
                        kandar.isGettingHit = true;
                }
                else
                {
                    if (kandar.HitBox.Intersects(CollisionBox) || kandar.HeadHitBox.Intersects(CollisionBox))
                        kandar.isGettingHit = true;
                }
            }
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine,TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {
        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine,TextPointDraw txtToDraw, AudioManager audio)
        {            
        }
        public override void Walk(GameTime gameTime)
        {
            // Swap color.
            if (iclr < 250 || iclr > 255)
                dirClr *= -1;

            iclr += dirClr * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The cast truncates, so clr only changes when iclr crosses a whole number.
            clr = (byte)iclr;
            if (!isPolarMovement)
            {
                position.X += speed * direction * (float)gameTime.ElapsedGameTime.TotalSeconds;
                moves += 600 * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // At the end of each leg the direction flips; when it flips back to 1, the saw
                // resets to originalPos.
                if (moves > maxMoves)
                {
                    direction *= -1; moves = 0;
                    if (direction == 1)
                        position = originalPos;
                }
            }
            else
            {
                // polarMoves grows by 1.3 per second, so a maxPolarMoves of 2.6 gives two seconds
                // per leg.
                polarMoves += 1.3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Negating dirPolar makes the first leg run against the angle's vector; with angle
                // 0 the saw first moves left.
                position.X += speed * (float)Math.Cos(angleMove) * -dirPolar * (float)gameTime.ElapsedGameTime.TotalSeconds;
                position.Y += speed * (float)Math.Sin(angleMove) * -dirPolar * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (polarMoves > maxPolarMoves)
                {
                    polarMoves = 0; dirPolar *= -1;
                    if (dirPolar == 1)
                        position = originalPos;
                }
            }
        }

        public override bool hasAdditiveWeapons()
        {
            return false;  
        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // The saw is drawn with the yellow colour field, and the circle is drawn at its last
            // computed centre.
            sprite.PlayAnimation(mainAnimation);
            sprite.Draw(gameTime, sb, position, 0, SpriteEffects.None, color, isGameAnimatingSprites);
            hitCircle.Draw(sb);
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }
        #endregion
    }
}
