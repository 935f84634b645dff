/*
 * Runs a golden gear that appears ahead of the player and rolls left while bouncing up and down
 * between a floor height, which depends on X, and a ceiling. Update advances the wind timer, plays
 * the bonk sound near the player, hurts the player on contact, absorbs non-passable bullets
 * without taking damage, calls Walk for motion, and removes the gear once it falls behind or below
 * set limits. Walk and Update both change acceleration, so the vertical speed comes from both.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class RuoteDorate : Enemy
    {
        Animation hisAnimation;
        AnimationPlayer sprite;
        /// <summary>
        /// acceleration is the vertical step in pixels per frame; dirY is 1 when moving down and -1
        /// when moving up.
        /// </summary>
        float acceleration, dirY = -1, rotation;
        /// <summary>
        /// Set once the gear reaches its floor and left set, so after the first landing Update
        /// plays the bonk whenever the player is within 300 px.
        /// </summary>
        bool mustDing = false;
        SoundEffect bonkSound;
        SoundEffectInstance bonkSoundInstance;
        static Random n = new Random();
        /// <summary>
        /// A 100x80 box centred on position.
        /// </summary>
        public override Rectangle CollisionBox { get { return new Rectangle((int)position.X - 50, (int)position.Y - 40, 100, 80); } }

        public RuoteDorate()
        {
            isInCycle = true;
            isGettinHit = false;
        }

        /// <summary>
        /// Places the gear 800 to 1199 px right of and 80 to 199 px above the given position,
        /// moving left and downward at speed 50.
        /// </summary>
        public void StartUp(Vector2 Position, Difficulty difficult)
        {
            StartUp();
            isBoss = false;
            isMidBoss = false;
            isBossBeaten = false;
            dirY = 1;
            direction = -1;
            isFreezed = false;
            isFlamed = false;
            isWinded = false;
            isPoisoned = false;
            hitPoints = 1;
            position.Y = Position.Y - n.Next(80, 200);
            position.X = Position.X + n.Next(800, 1200);
            acceleration = 5;
            speed = 50;
        }

        public void LoadContent(ContentManager cm)
        {
            hisAnimation = new Animation(cm.Load<Texture2D>("Graphics/Enemies/RuotaDentata/RuotaDentata"), 0.05f, true);
            bonkSound = cm.Load<SoundEffect>("Sounds/Enemies/Vari/RuotaDentata");
            bonkSoundInstance = bonkSound.CreateInstance();
        }
        public override void Unloadcontent(Game game) { }

        public override void ShutSounds() { }

        int min, max;
        /// <summary>
        /// The floor is Y -5358, raised to -5328 below X 8200 and to -5258 below X 7200; the
        /// ceiling is -5400. Acceleration is capped at 30 going down and 15 going up.
        /// </summary>
        public override void Walk(GameTime gameTime)
        {
            if(!isWinded)
            {
                min = -5358;
                max = -5400;
                position.X += speed * (float)gameTime.ElapsedGameTime.TotalSeconds * direction;

                if (position.X < 8200)
                    min = -5328;
                if (position.X < 7200)
                    min = -5258;

                if (acceleration > 30 && dirY == 1)
                    acceleration = 30;
                if (acceleration > 15 && dirY == -1)
                    acceleration = 15;

                // Direction reverses when the box top reaches the floor, or when it is rising
                // above the ceiling with acceleration below 1. On a bounce upward the gear gets a
                // new horizontal speed of 100 to 499 and is lifted 40 px clear of the floor.
                if (CollisionBox.Y >= min || (dirY == -1 && CollisionBox.Y < max && acceleration < 1))
                {
                    if (CollisionBox.Y >= min)
                        mustDing = true;
                    dirY *= -1;
                    if (dirY == -1)
                    {
                        speed = n.Next(100, 500);
                        position.Y -= 40;
                    }
                }

                // Acceleration changes by 30 per second in the direction of dirY; going up this
                // slows the rise, while Update's extra 0.06 per frame keeps adding.
                acceleration += dirY * (float)gameTime.ElapsedGameTime.TotalSeconds * 30;
                position.Y += dirY * acceleration;
            }

            // The spin continues even while winded, when the gear does not move.
            rotation -= 0.2f;
        }

        public override void UpdateFamiglioCollision(Rectangle CollisionCheckBox, int damage, Animation hitAnimation,
            AnimationPlayer fsprite, Cinemation cine, TextPointDraw txtToDraw, SoundEffectInstance hitSoundI, AudioManager audio) { }

        /// <summary>
        /// Non-passable bullets are stopped with a miss effect; the gear takes no damage.
        /// </summary>
        public override void UpdateBulletCollision(List<Weapon> lb, ref GroundTile[] grounds, Player kandar, Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            foreach (Weapon l in lb)
            {
                if (l.isActiveAndReady() && !l.isEnemyPassable && l.HitBox.Intersects(CollisionBox))
                {
                    cine.Add(l.bulletMissAnimation, l.position, l.sprite, facing, l.scale, Color.White, 0f);
                    l.PlayMissSound(audio);
                    l.isActive = false;
                }
            }
        }
        public override void Update(GameTime gameTime, List<Weapon> lb, ref GroundTile[] grounds, ref GroundTile[] groundsWalls, ref Player kandar,
             Cinemation cine, TextPointDraw txtToDraw, AudioManager audio)
        {
            // Wind only pauses movement for maxTimeToBeWinded seconds, then the gear carries on.
            if (isWinded)
            {
                timeToBeWinded += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if(timeToBeWinded > maxTimeToBeWinded)
                {
                    timeToBeWinded = 0;
                    isWinded = false;
                }
            }

            sprite.PlayAnimation(hisAnimation);
            if (mustDing && Math.Abs(kandar.Position.X - position.X) < 300)
                audio.PlaySound(bonkSoundInstance);
            acceleration += 0.06f;
            if (position.Y > kandar.Position.Y + 700)
                isActive = false;
            if (CollisionBox.Intersects(kandar.HitBox) && !isFreezed && !kandar.isGettingHit)
                kandar.isGettingHit = true;
            if (position.X < kandar.Position.X - 1000)
                isActive = false;

            UpdateBulletCollision(lb, ref grounds, kandar, cine, txtToDraw, audio);
            Walk(gameTime);

            // The gear is removed once it is 800 px behind the player or its Y rises above -4200.
            if (position.X < kandar.Position.X - 800 | position.Y > -4200)
                isActive = false;
        }

        public override void Attack() { }
        public override bool hasAdditiveWeapons()
        {
            return false;
        }

        public override void DrawAdditiveWeapon(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {

        }

        public override void Draw(SpriteBatch sb, GameTime gameTime, Vector2 cameraPosition, bool isGameAnimatingSprites)
        {
            Color c = Color.White;

            // Frame animation is turned off; the motion shown comes from rotation, drawn at scale
            // 1.1.
            sprite.Animation.mustAnimate = false;
            sprite.Draw(gameTime, sb, position, rotation, 1.1f, SpriteEffects.None, c, isGameAnimatingSprites);
        }
    }

}
