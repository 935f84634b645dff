/*
 * A floor tile of spikes that acts as a stationary enemy: the frame its animation is on decides
 * how wide its damage strip is and whether it hurts at all. Draw turns the placement point into a
 * top-left drawing point, and CollisionBox measures from that same point, so the hit area only
 * follows the tile once Draw has run. Update sets the facing from the frame, keeps the animation
 * playing and raises the player's hit flag on contact. startUp sets a random starting frame and
 * facing, and LoadContent gives it its animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Cast_Of_The_Seven_Godsends
{
    class PiastrellaPunteCastello : Enemy
    {
        public Animation slideAnimation;
        AnimationPlayer sprite;

        public override Rectangle CollisionBox
        {
            get
            {
                // Frames 0 and 3 cover 143 pixels, frame 1 covers 49 and frame 2 covers 104, all
                // starting 73 right and 162 below the drawing point. With position (400,300), the
                // drawing point is (250,150) and frame 1 gives (323,312,49,13).
                switch (sprite.FrameIndex)
                {
                    case 0:
                        return new Rectangle((int)pos.X+73,(int)pos.Y +162, 143, 13);
                    case 1:
                        return new Rectangle((int)pos.X +73, (int)pos.Y +162, 49, 13);
                    case 2:
                        return new Rectangle((int)pos.X +73, (int)pos.Y +162, 104, 13);
                    case 3:
                        return new Rectangle((int)pos.X +73, (int)pos.Y +162, 143, 13);

                    default:
                        return new Rectangle((int)pos.X + 15, (int)pos.Y + 60, 140, 40);

                }
            }
        }

        /// <summary>
        /// A value of 1 draws the sprite normally. Any other value draws it mirrored.
        /// </summary>
        private int sense = 1;
        Vector2 origin = new Vector2();
        /// <summary>
        /// Set only in Draw, and also read by CollisionBox.
        /// </summary>
        Vector2 pos = new Vector2();
        

        public PiastrellaPunteCastello()
        {
            sprite = new AnimationPlayer();

            isInCycle = true;
            isGettinHit = false;
        }

        public void startUp(Vector2 Position, Difficulty difficult)
        {
            StartUp();

            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;

            position = Position;
            // Next(0, 3) returns 0, 1 or 2, so a tile never starts on frame 3.
            sprite.FrameIndex = n.Next(0, 3);
            sense = 1;
            if (n.Next(2) == 1)
                sense = -1;
        }

        public void LoadContent(ContentManager cm, float rndAnimTime)
        {
            slideAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/PiastrellaPunte/PiastrellaPunte"), rndAnimTime, true);
            sprite.PlayAnimation(slideAnimation);
        }

        public override void Unloadcontent(Game game)
        {
        }

        public override void Walk(GameTime gameTime)
        {
           
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation, AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, Microsoft.Xna.Framework.Audio.SoundEffectInstance hitSoundI, AudioManager audio)
        {

        }

        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            
        }

        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            isWinded = false;

            // Only frames 0 and 2 change the facing. On frames 1 and 3 the previous facing stays.
            if (sprite.FrameIndex == 0)
                sense = 1;
            if (sprite.FrameIndex == 2)
                sense = -1;

            sprite.PlayAnimation(slideAnimation);

            // Frame 0 never hurts, even though CollisionBox gives it a full-width box.
            if (sprite.FrameIndex != 0)
            {
                if (CollisionBox.Intersects(kandar.HitBox))
                    if (!kandar.isGettingHit)
                    {
                        kandar.isGettingHit = true;                        
                    }
                
            }

        }

        public override void ShutSounds()
        {
            
        }

        public override void Attack()
        {
            
        }

        public override bool hasAdditiveWeapons()
        {return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
          
        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            // Without LoadContent there is no animation, so nothing is drawn and pos stays at its
            // last value.
            if (sprite.Animation == null)
                return;

            Color tint = Color.White;

            // The 150,150 offset places the sprite so that its centre area sits on the placement
            // point.
            origin.X = 150;
            origin.Y = 150;

            pos.X = position.X - origin.X;
            pos.Y = position.Y - origin.Y;
            if (sense == 1)
                sprite.Draw(gameTime, sb, pos, 0, SpriteEffects.None, tint, isGameAnimatingSprites);
            else
                sprite.DrawInverseAnimation(gameTime, sb, pos, 0, 1, SpriteEffects.None, tint, isGameAnimatingSprites);
        }

        /// <summary>
        /// A single generator shared by every tile, used for the starting frame and the facing.
        /// </summary>
        private static Random n = new Random();
    }
}
