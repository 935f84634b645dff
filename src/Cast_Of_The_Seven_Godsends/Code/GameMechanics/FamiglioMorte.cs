/*
 * Companion that sits exactly on a position given each frame and throws pooled projectiles through
 * a shared WeaponManager. The constructor loads its animations and fills offWeapons with 15
 * inactive placeholders. Shoot gets weapons from the manager and AddWeapon moves each one from the
 * free pool to the live list. UpdateWeapons counts down start delays and moves shots, then passes
 * both lists to the manager. Draw renders the companion and its non-additive shots in one call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class FamiglioMorte
    {
        // Fields
        public bool isActive = false;
        int facing;
        SpriteEffects flip;
        public AnimationPlayer sprite;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        Vector2 traiettoriaH;
        public List<Weapon> Arma;
        public WeaponManager weaponManager;
        public List<Weapon> weapons;
        public List<Weapon> offWeapons;
        public Animation AppearAnimation;
        Animation DisappearAnimation;
        Animation BreatheAnimation;
        Animation ShotAnimation;

        Vector2 position;

        public void Update(Vector2 pos, int fac)
        {
            // Unlike the dragon companion there is no bobbing: the drawn position is the given
            // one.
            this.position = pos;
            // When the attack animation is past its first frame, the breathing loop takes over
            // again.
            if (sprite.Animation == this.ShotAnimation && sprite.FrameIndex > 0) sprite.PlayAnimation(this.BreatheAnimation);
            facing = fac;
        }

        public FamiglioMorte(ContentManager cm, Vector2 position, WeaponManager wm)
        {
            // Loaded first, since BreatheAnimation is played and AppearAnimation seeds the
            // placeholders right after.
            LoadContent(cm);
            this.Position = position;
            sprite.PlayAnimation(BreatheAnimation);
            weaponManager = new WeaponManager();
            weaponManager = wm;
            weapons = new List<Weapon>(15);
            offWeapons = new List<Weapon>(15);
            Arma = new List<Weapon>(1);
            // Fifteen placeholders form the free pool; each launched shot uses up one.
            for (int i = 0; i < 15; i++)
            {
                Weapon temp = new Weapon(new Vector2(0, 0), AppearAnimation, AppearAnimation, AppearAnimation);
                temp.isActive = false;
                this.offWeapons.Add(temp);
            }
            traiettoriaH = Vector2.Zero;
            isActive = false;
        }

        private void LoadContent(ContentManager cm)
        {
            AppearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/FamiglioMorte_Appear"), 0.12f, false);
            DisappearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/FamiglioMorte_Disappear"), 0.05f, false);
            BreatheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/FamiglioMorte"), 0.1f, true);
            ShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/famigliomorte_attacca"), 0.05f, false);
        }

        public void Deactivate()
        {
            this.isActive = false;
            foreach (Weapon w in this.weapons) w.isActive = false;
            weaponManager.Update(offWeapons, weapons);
        }
        public void Shoot(ref List<Weapon> weapons, int VerticalShotDir)
        {
            if (weapons.Count > 0)
            {
                // Blocks a new throw while the newest shot is within 200 pixels horizontally and
                // 100 vertically; at 210 pixels away the throw goes ahead.
                if (Math.Abs(weapons[weapons.Count - 1].Position.X - this.position.X) < 200
                    && Math.Abs(weapons[weapons.Count - 1].Position.Y - this.position.Y) < 100)
                    return;
            }
            Arma.Clear();
            // Spawns at the companion's own position; the out argument replaces Arma with the
            // returned weapons.
            this.weaponManager.Add(true, this.Position, Vector2.Zero, 1f, facing, (int)Armi.FALCETTA, 2, false, false, 0, VerticalShotDir, out Arma);
            this.sprite.PlayAnimation(this.ShotAnimation);               
            for (int i = 0; i < Arma.Count; i++)
                this.AddWeapon(Arma[i]);
        }

        /// <summary>
        /// Needs at least one entry in offWeapons or the index throws; mustDrawAdditive is left as
        /// the weapon already has it.
        /// </summary>
        public void AddWeapon(Weapon armaDaLanciare)
        {
            armaDaLanciare.sprite.PlayAnimation(armaDaLanciare.bulletAnimation);
            armaDaLanciare.Shoot(armaDaLanciare.Position, facing, armaDaLanciare.verticalDirection);
            offWeapons[0] = armaDaLanciare;
            weapons.Add(offWeapons[0]);
            offWeapons.RemoveAt(0);
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isGameAnimatingSprites)
        {
            Color tinta = Color.White;

            // Facing 0 keeps whichever flip was set last.
            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            sprite.Draw(gameTime, spriteBatch, position, 0f, flip, tinta, isGameAnimatingSprites);
            // Non-additive shots are drawn in the same batch right after the companion; additive
            // ones still need DrawAdditiveWeapons.
            this.DrawWeapons(gameTime, spriteBatch, isGameAnimatingSprites);
        }
        public void DrawWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            foreach (Weapon w in weapons)
            {
                // Shots still waiting out idleBeforeStart are skipped here and in the additive
                // pass.
                if (w.idleBeforeStart == 0 && w.mustDrawAdditive == false)
                    w.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }
        public void DrawAdditiveWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            foreach (Weapon w in weapons)
            {
                if (w.idleBeforeStart == 0 && w.mustDrawAdditive)
                    w.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }

        public void UpdateWeapons(GameTime gameTime, float maxCameraPositionY, Cinemation cine)
        {

            float frameTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Weapon w in weapons)
            {
                // The delay drops by one per call, so it is measured in frames.
                if (w.idleBeforeStart > 0)
                {
                    w.idleBeforeStart--;
                }
                else
                {
                    w.sprite.PlayAnimation(w.bulletAnimation);
                    w.Move(frameTime, cine  );
                }
            }
            // Called after the foreach so any list changes by the manager cannot affect the
            // enumeration.
            weaponManager.Update(offWeapons, weapons);
        }
    }
}
