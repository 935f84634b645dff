/*
 * Runs a pod companion that fires projectiles from its own pool of Weapon objects. Fifteen
 * inactive placeholders are built into offWeapons. Shoot asks the WeaponManager for new
 * projectiles, and AddWeapon launches each one by moving it from offWeapons into weapons.
 * UpdateWeapons counts down each weapon's start delay, then moves it, and passes both lists to the
 * manager. The pod lives 7 seconds, or 12 when set up with hasGiroscopio, and Deactivate marks
 * every live weapon inactive before syncing the lists.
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
    class FamiglioDemonPod
	{
        public bool isActive = false;
        public float timeToStay;
        public float maxTimeToStay = 7.0f; 
		bool isSpawning = false;
		bool isShooting = false;
        public float radius;
        public float angle;
        
		public Vector2 posShot = Vector2.Zero;
		Vector2 traiettoriaH;
		
		int facing;
		
		SpriteEffects flip;
        public AnimationPlayer sprite;
		public List<Weapon> Arma;
		public WeaponManager weaponManager;
		public List<Weapon> weapons;
		public List<Weapon> offWeapons;
		
		public Animation AppearAnimation;
        Animation DisappearAnimation;
        Animation BreatheAnimation;
        Animation ShotAnimation;

        public Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public FamiglioDemonPod(ContentManager cm, Vector2 pos, WeaponManager wm)
        {
            LoadContent(cm);
            position.X = pos.X; position.Y = pos.Y;
			weaponManager = new WeaponManager();
			weaponManager = wm;
			weapons = new List<Weapon>(15);
			offWeapons = new List<Weapon>(15);
			Arma = new List<Weapon>(1);
			for (int i = 0; i < 15; i++)
			{
				// Placeholders use AppearAnimation in all three animation slots. AddWeapon
				// replaces them with real projectiles from the manager.
				Weapon w = new Weapon(new Vector2(0,0), AppearAnimation, AppearAnimation, AppearAnimation); 
				w.isActive = false;
				offWeapons.Add(w);
			}
			traiettoriaH = Vector2.Zero;
            isActive = false;
        }

        private void LoadContent(ContentManager cm)
        {
            // All three animations share one texture and differ only in frame time and looping.
            AppearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/FamiglioDemonPodBreath"), 0.02f, false);
            BreatheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/FamiglioDemonPodBreath"), 0.065f, true);
            ShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/FamiglioDemonPodBreath"), 0.02f, false);
        }

        public void SetUp(Vector2 pos, bool hasGiroscopio)
        {
            Position = pos;
            sprite.PlayAnimation(AppearAnimation);
			isSpawning = false;
			isShooting = false;
            sprite.FrameIndex = 0;
            radius = 100f;
            maxTimeToStay = 7f;
            // hasGiroscopio extends the lifetime to 12 seconds. SetUp resets the limit each time,
            // so an earlier bonus does not carry over.
            if (hasGiroscopio)
            	maxTimeToStay = 12f;
        }

        public void Deactivate()
        {
            isActive = false;
            foreach (Weapon w in weapons)
                w.isActive = false;
            weaponManager.Update(offWeapons, weapons);
        }

        static Random n = new Random();
        public void Update(Vector2 pos, int fac, GameTime gt)
        {
			position = pos;
			facing = fac;
            timeToStay += (float)gt.ElapsedGameTime.TotalSeconds;
            if (timeToStay >= maxTimeToStay)
            {
                Deactivate();
                timeToStay = 0f;
            }
			sprite.PlayAnimation(BreatheAnimation);

        }

        public void Shoot(ref List<Weapon> weapons, int VerticalShotDir)
        {
            // Spacing rule on the list passed in, not the pod's own field. A new shot is refused
            // while the newest weapon in that list is within 200 px horizontally and 50 px
            // vertically. With the pod at (500, 300) and the last bullet at (650, 320), dx is 150
            // and dy is 20, so Shoot returns.
            if (weapons.Count > 0)
            {
                if (Math.Abs(weapons[weapons.Count - 1].Position.X - position.X) < 200)
                if (Math.Abs(weapons[weapons.Count - 1].Position.Y - position.Y) < 50)
                return;
            }
			Arma.Clear();
			posShot.X = Position.X;
			// The -70 and +60 net to -10. Next(-10, 10) excludes 10, so the shot's Y falls between
			// Position.Y - 20 and Position.Y - 1.
			posShot.Y = Position.Y - 70 + n.Next(-10, 10) + 60;
            // The created projectiles come back through Arma, which was cleared above so that only
            // this shot's weapons are launched.
            weaponManager.Add(true, posShot, Vector2.Zero, 1.0f, facing, 102, 9, false, false, 0, VerticalShotDir, out Arma);
            sprite.PlayAnimation(ShotAnimation);
            for (int i = 0; i < Arma.Count; i++)
                AddWeapon(Arma[i]);
        }

        public void AddWeapon(Weapon armaDaLanciare)
        {
            armaDaLanciare.sprite.PlayAnimation(armaDaLanciare.bulletAnimation);
            armaDaLanciare.Shoot(armaDaLanciare.Position, facing, armaDaLanciare.verticalDirection);
            // The incoming weapon is written over the first pooled slot and then removed. Each
            // launch shrinks offWeapons by one, and the call needs at least one entry there.
            offWeapons[0] = armaDaLanciare;
            offWeapons[0].color = Color.Cyan;
            // A cyan tint with alpha 150 marks pod projectiles.
            offWeapons[0].color.A = 150;
            weapons.Add(offWeapons[0]);
            offWeapons.RemoveAt(0);
        }
        
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isGameAnimatingSprites)
        {
            Color color = Color.White;
			if (facing < 0)
				flip = SpriteEffects.FlipHorizontally;
			else
			if (facing > 0)
				flip = SpriteEffects.None;
				
            sprite.Draw(gameTime, spriteBatch, position,0f,1f,flip, color, isGameAnimatingSprites);

        }

        public void DrawWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            foreach (Weapon weapon in weapons)
            {
                // Weapons still waiting out idleBeforeStart are not drawn. mustDrawAdditive splits
                // the weapons between the two draw passes, so each drawn weapon appears in exactly
                // one of them.
                if (weapon.idleBeforeStart == 0)
                if (!weapon.mustDrawAdditive)
                weapon.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }

        public void DrawAdditiveWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            foreach (Weapon weapon in weapons)
            {
                if (weapon.idleBeforeStart == 0)
                if (weapon.mustDrawAdditive)
                weapon.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }

        public void UpdateWeapons(GameTime gameTime, float maxCameraPositionY, Cinemation cine)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach (Weapon weapon in weapons)
            {
                // idleBeforeStart drops by one on each call, so it counts updates, not seconds.
                if (weapon.idleBeforeStart > 0)
                    weapon.idleBeforeStart--;
                else
                {
                    weapon.sprite.PlayAnimation(weapon.bulletAnimation);
                    weapon.Move(elapsed, cine);
                }
            }
            weaponManager.Update(offWeapons, weapons);
        }
		
    }
}
