/*
 * Ice spike obstacle that either hangs still until the player comes near and then drops, or bobs
 * up and down on a short repeating cycle. StartUp(bool) chooses the mode and should run before
 * Update. Each Update decides whether to move, calls Walk to advance the position, then tests the
 * mode-dependent CollisionBox against the player's hit box. Bullet and familiar collisions do
 * nothing, so the spike can hurt the player but cannot be hurt. A falling spike deactivates itself
 * once its move counter fills.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    class SpuntGhiaccioNemico : Enemy
    {
        #region Fields      
        Vector2 initPos;
        float rotation = 0;
        public float scale = 1;       
        AnimationPlayer sprite;
        bool isFalling = false;
        float accel = 0;
        public Animation idleAnimation;
        public float maxMoves = 20;
        public float moves = 0;
        public float timeToSpawnAgain;
        public float maxTimeToSpawnAgain;
        public Rectangle collisionBox;
        #endregion

        #region Properties    
        /// <summary>
        /// Each read rewrites the shared collisionBox field, so the result always matches the
        /// current mode and position. Falling uses a 35x220 box starting 140 left of and 240 above
        /// position; bobbing uses a 30x240 box starting 90 right of and 10 below it.
        /// </summary>
        public override Rectangle CollisionBox
        {
            get { 
                if (isFalling)
                {
                    collisionBox.X = (int)position.X - 140;
                    collisionBox.Y = (int)position.Y - 240;
                    collisionBox.Width = 35;
                    collisionBox.Height = 220;
                }
                else
                {
                    collisionBox.X = (int)position.X + 90;
                    collisionBox.Y = (int)position.Y + 10;
                    collisionBox.Width = 30;
                    collisionBox.Height = 240;
                }
                return collisionBox; 
            }
        }
        #endregion 

        #region Inherited methods
       
        public void LoadContent(Game game, ContentManager cm)
        {	
            idleAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/SpuntGhiaccioNemico/SpuntGhiaccioNemico"), 0.08f, true);
        }
        public override void Unloadcontent(Game game)
        {      
        }
        public override void ShutSounds()
        {
        }

        /// <summary>
        /// Calls the base StartUp first and then overwrites its flags, so the order matters.
        /// Falling mode uses speed 8, maxMoves 20 and rotation 3 radians; bobbing uses speed 4,
        /// maxMoves 1.5 and no rotation. velocity.Y is zeroed so that a falling spike waits for the
        /// player in Update.
        /// </summary>
        public void StartUp(bool falling)
        {
            StartUp();
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            isOstacolo = true;
            isFalling = falling;
            moves = 0;
            initPos = position;
            velocity.Y = 0;
            facing = -1;
            direction = 1;
            speed = 4;
            if (isFalling)
            {
                maxMoves = 20;
                rotation = 3;
                facing = 1;
                speed = 8;
            }
            else { rotation = 0; maxMoves = 1.5f; }
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine,TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio)
        {           
        }
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {            
        }
        static Random n = new Random();
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine,TextPointDraw txtToDraw, AudioManager audio)
        {
            deathColor = Color.White;   
            isGettinHit = false;
            // A falling spike starts only when the player is within 450 horizontally and 400
            // vertically. After its first Walk, velocity.Y equals speed, so the last test keeps it
            // falling even if the player moves away.
            if (!isFalling || (isFalling && Math.Abs(kandar.Position.X - position.X) < 450 && Math.Abs(kandar.Position.Y - position.Y) < 400) || velocity.Y != 0)
                Walk(gameTime);
            // This only sets the player's isGettingHit flag; no damage value is passed from here.
            if (CollisionBox.Intersects(kandar.HitBox))
                kandar.isGettingHit = true;
        }

        public override void Walk(GameTime gameTime)
        {
            // In this class the animation is assigned only here, so Draw skips the spike until
            // Walk has run.
            sprite.PlayAnimation(idleAnimation);
            velocity.Y = speed;
            // moves grows by 0.02 per call. Bobbing (maxMoves 1.5) therefore flips direction after
            // about 75 calls, and falling (maxMoves 20) deactivates after about 1000.
            moves += 0.02f;
            if (moves >= maxMoves)
            {
                accel = 0; moves = 0;
                if (!isFalling)
                    direction *= -1;
                else
                    isActive = false;
            }
            // Bobbing trace with speed 4: accel goes 0.1, 0.2 and so on, so the steps are 3.9, 3.8
            // and so on. After about 40 calls accel hits the cap of 4, and the spike rests until
            // the cycle ends and accel resets.
            accel += 0.1f;
            if (accel > velocity.Y)
                accel = velocity.Y;

            // Falling adds moves*5 on top of speed 8, so the fall speeds up: at moves 1 the step
            // is 13 pixels per call.
            if (isFalling) position.Y += moves * 5 + velocity.Y * direction;
            else position.Y += (velocity.Y - accel) * direction;
        }

        public override void Attack()
        {
        }

        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
        }
        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            if (sprite.Animation == null)
                return;

            SpriteEffects s = SpriteEffects.None;
            sprite.Animation.mustAnimate = false;
            sprite.Draw(gameTime, sb, position, rotation, scale, s, Color.White, isGameAnimatingSprites);    
        }

        #endregion

    }
}
