/*
 * Runs a translucent demon companion that follows a position handed in on every Update and picks
 * one body animation per frame, in order of priority: slash, flame throw, jump, fly, walk and
 * breathe. Two timers count up in seconds. timeToStay switches the demon off after maxTimeToStay,
 * and timeToShoot gives it a chance to start a flame attack every maxTimeToShoot. While the demon
 * is shooting, Update places posShot, which both the flame sprite and CollisionBoxFlame read. Draw
 * mirrors both sprites by the last facing value.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    class FamiglioBlackDemon
	{
		float oldY;
        public bool isActive = false;
        public bool isShooting = false;
        public float timeToStay;
        public float timeToShoot;
		float startY = 0f;
		float accelY = 0f;
		float dirFloatY = -1f;
		
		public float maxTimeToStay = 7.0f;
		public float maxTimeToShoot = 1.5f;
		
		int facing;
		SpriteEffects flip;
        public AnimationPlayer sprite;
        public AnimationPlayer spriteFiamma;
        public bool isSlashingBullets = false;
		
		Vector2 posShot = Vector2.Zero;
		Vector2 traiettoriaH;
		
		Animation BreatheAnimation;
        Animation FlameThrowAnimation;
        Animation FlyAnimation;
        Animation JumpAnimation;
        Animation SlashAnimation;
        Animation WalkAnimation;
        Animation FlameAnimation;

        Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
		
		Rectangle collisionBox;
        public Rectangle HitBox
        {
            get
            {
                // The offset depends on facing. At position (100, 200) and facing -1 the box is
                // (170, 230, 170, 240); facing right it starts at X 145.
                collisionBox.X = (int)position.X+45;
                if (facing == -1)
                    collisionBox.X = (int)position.X + 70;
                collisionBox.Y = (int)position.Y+30;
                collisionBox.Width = 170;
                collisionBox.Height = 240;
                return collisionBox;
            }
        } 
	
		Rectangle collisionBoxFlame;
        public Rectangle CollisionBoxFlame
        {
            get
            {
                // posShot is only moved while shooting. Facing right it sits at Position.X + 170,
                // so the box runs from Position.X + 250 to + 650. Facing -1 it sits at Position.X
                // - 400, so the box runs from Position.X - 340 to + 60. Its top is Position.Y + 60
                // in both cases.
                collisionBoxFlame.X = (int)posShot.X+80;
                if (facing == -1)
                    collisionBoxFlame.X = (int)posShot.X + 60;
                collisionBoxFlame.Y = (int)posShot.Y + 230;
                collisionBoxFlame.Width = 400;
                collisionBoxFlame.Height = 280;
                return collisionBoxFlame;
            }
        } 
		
		public int damage = 1; 
		public int flameDamage = 1; 
		
		public SoundEffectInstance flameHitSoundInstance = null;
        SoundEffect blackDemonSound;
        SoundEffectInstance blackDemonSoundInstance;
        public SoundEffectInstance hitSoundInstance;

        public FamiglioBlackDemon(ContentManager cm, Vector2 pos, WeaponManager wm)
        {
            LoadContent(cm);
            position.X = pos.X; position.Y = pos.Y;
            spriteFiamma = new AnimationPlayer();
			traiettoriaH = Vector2.Zero;
            isActive = false;
        }

        private void LoadContent(ContentManager cm)
        {
            BreatheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/BlackDemon/KandarDemonsBreath"), 0.09f, true);
            FlameThrowAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/BlackDemon/KandarDemonsFlamer"), 0.09f, false);
            FlyAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/BlackDemon/KandarDemonsFly"), 0.05f, true);
            JumpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/BlackDemon/KandarDemonsJump"), 0.02f, false);
            SlashAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/BlackDemon/KandarDemonsSlash"), 0.02f, false);
            WalkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/BlackDemon/KandarDemonWalk"), 0.08f, true);
            FlameAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/BlackDemon/FiammataKandarDemon"), 0.09f, true);
			
			blackDemonSound = cm.Load<SoundEffect>("Sounds/Weapons/blackDemon");
			blackDemonSoundInstance = blackDemonSound.CreateInstance();
        }

		public void SetUp(Vector2 pos)
        {
            Position = pos;
            sprite.PlayAnimation(BreatheAnimation);
            sprite.FrameIndex = 0;
            isSlashingBullets = false;
        }

        public void Deactivate()
        {
            isActive = false;
        }

        public void Shoot(ref List<Weapon> weapons, int VerticalShotDir)
        {
        }

        /// <summary>
        /// Static, so every demon instance draws from one shared generator.
        /// </summary>
        static Random n = new Random();
        public void Update(Vector2 pos, int fac, bool isWalking, bool isJumping, bool isOnGround, GameTime gt, AudioManager audio)
        {
			position = pos;
			facing = fac;
            // Both timers keep counting during every action, shooting included.
            timeToStay += (float)gt.ElapsedGameTime.TotalSeconds;
			timeToShoot += (float)gt.ElapsedGameTime.TotalSeconds;
			if (timeToStay >= maxTimeToStay)
			{
                // Deactivate only clears isActive. The timer is reset here so the next activation
                // gets a full maxTimeToStay.
                Deactivate();
                timeToStay = 0f;
            }
			
			if (timeToShoot > maxTimeToShoot)
			{
				timeToShoot = 0f;
				// Next(3) yields 0, 1 or 2, so two rolls in three start a flame. The timer resets
				// even when the roll fails.
				if (n.Next(3) > 0)
					isShooting = true;
			}
			
			// A slash outranks the flame. It clears isShooting, which cuts off a flame already in
			// progress.
			if (isSlashingBullets)
			{
				isShooting = false;
				SlashBullets();
			}
			else
			if (isShooting)
            {
                sprite.PlayAnimation(FlameThrowAnimation);
                // The flame sprite only starts once the body reaches frame 3 of the throw, the
                // same gate Draw uses.
                if (sprite.FrameIndex>=3)
                    spriteFiamma.PlayAnimation(FlameAnimation);
                // The sound request repeats on every frame while the flame is active.
                audio.PlaySound(blackDemonSoundInstance);
                posShot.Y = Position.Y - 170;
				if (facing == -1)
					posShot.X = Position.X - 400;
				else
					posShot.X = Position.X + 170;
				// The flame ends only when the frame index has reached 13 and the player reports
				// the non-looping animation as finished.
				if (sprite.FrameIndex >= 13 && sprite.bAnimationDone)
					isShooting = false;
            }
			else
			if (isJumping)
			{
				sprite.PlayAnimation(JumpAnimation);
			}
			else
			if (!isOnGround && !isShooting && !isSlashingBullets)
			{
				sprite.PlayAnimation(FlyAnimation);
			}
			else	
			if (isWalking)
			{
				sprite.PlayAnimation(WalkAnimation);
			}
			else
			sprite.PlayAnimation(BreatheAnimation);

        }
		
		void SlashBullets()
		{
            sprite.PlayAnimation(SlashAnimation);
			// isSlashingBullets is set from outside. This clears it once the five-plus-frame slash
			// has finished, and control returns to the normal priority chain.
			if (sprite.FrameIndex >= 5 && sprite.bAnimationDone)
			{
				isSlashingBullets = false;
			}
		}
		
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isGameAnimatingSprites)
        {
            Color color = Color.White;
			// An alpha of 180 makes both the body and the flame partly see-through.
			color.A = 180;
			// A facing of 0 leaves the previous flip unchanged.
			if (facing < 0)
				flip = SpriteEffects.FlipHorizontally;
			else
			if (facing > 0)
				flip = SpriteEffects.None;
				
            sprite.Draw(gameTime, spriteBatch, position, 0f, 1f, flip, color, isGameAnimatingSprites);
			if (isShooting)
			if (sprite.FrameIndex>=3)
				spriteFiamma.Draw(gameTime, spriteBatch, posShot, 0f, 1f, flip, color, isGameAnimatingSprites);
        }

        public void DrawWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
        }

        public void DrawAdditiveWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
        }

        public void UpdateWeapons(GameTime gameTime, float maxCameraPositionY, Cinemation cine)
        {
        }
		
    }
}
