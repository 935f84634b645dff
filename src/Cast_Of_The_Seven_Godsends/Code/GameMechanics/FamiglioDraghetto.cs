/*
 * Keeps a companion attached to a position given each frame, bobbing above and below it, and fires
 * pooled projectiles through a shared WeaponManager. The constructor loads the animations and
 * fills offWeapons with 15 inactive placeholders. Shoot gets new weapons from the manager, and
 * AddWeapon moves each one into the live weapons list, using up one placeholder. UpdateWeapons and
 * Deactivate pass both lists to the manager.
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
    class FamiglioDraghetto
    {
        // Fields
        public bool isActive = false;
        /// <summary>
        /// Offset of the companion above the owner from the previous frame (pos.Y minus drawn Y);
        /// Update subtracts it again so the bob builds up relative to the owner.
        /// </summary>
        private float oldY;
        private float startY = 0;
        /// <summary>
        /// accelY is the per-frame step of the bob and dirFloatY its sign: at -1 each step lifts
        /// the companion (smaller Y), at +1 lowers it; accelY restarts from startY after each
        /// half-cycle.
        /// </summary>
        private float accelY = 0; //aggiunge ad ogni frame
        private float dirFloatY = -1;
        int facing;
        SpriteEffects flip;
        public AnimationPlayer sprite;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        Vector2 traiettoriaH;
        Vector2 posShot = Vector2.Zero;
        public List<Weapon> Arma ;
        public WeaponManager weaponManager ;
        public List<Weapon> weapons;
        public List<Weapon> offWeapons;
        public Animation AppearAnimation;
        Animation DisappearAnimation;
        Animation BreatheAnimation;
        Animation ShotAnimation;

        Vector2 position;

        public void Update(Vector2 pos, int fac, GameTime gt)
        {
            position.X = pos.X;
            position.Y = pos.Y - oldY + dirFloatY * accelY;
            oldY = pos.Y - position.Y;
            // The step grows by half the frame time plus a quarter of itself: at 1/60 s it runs
            // 0.0083, 0.0188, 0.0318 and passes 5 after about 23 frames, about 27 pixels of rise.
            // Reversing then retraces roughly the same distance, so the offset oscillates.
            accelY += (float)gt.ElapsedGameTime.TotalSeconds / 2f + accelY / 4f;
            if (accelY > 5f)
            {
                accelY = startY;
                dirFloatY *= -1;
            }
            // Once the shot animation leaves its first frame, breathing resumes.
            if (sprite.Animation == this.ShotAnimation && sprite.FrameIndex > 0) sprite.PlayAnimation(this.BreatheAnimation);
            facing = fac;
        }

        public FamiglioDraghetto(ContentManager cm, Vector2 pos, WeaponManager wm)
        {
            // Must run first: BreatheAnimation is played next and the placeholders are built from
            // AppearAnimation.
            LoadContent(cm);
            position.X = pos.X;
            position.Y = pos.Y;
            sprite.PlayAnimation(BreatheAnimation);
            weaponManager = new WeaponManager();
            weaponManager = wm;
            weapons = new List<Weapon>(15);
            offWeapons = new List<Weapon>(15);
            Arma = new List<Weapon>(1);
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
            AppearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/FamiglioDraghettoFadeIN"), 0.12f, false);
            DisappearAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/FamiglioMorte_Disappear"), 0.05f, false);
            BreatheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/FamiglioDraghetto"), 0.1f, true);
            ShotAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/DraghettoFire"), 0.05f, false);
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
                // Fires only if the newest shot in the passed list is at least 250 pixels away
                // horizontally or 100 vertically; a shot 240 right and 50 below blocks it.
                if (Math.Abs(weapons[weapons.Count - 1].Position.X - this.position.X) < 250
                    && Math.Abs(weapons[weapons.Count - 1].Position.Y - this.position.Y) <100)
                    return;
            }
            Arma.Clear();
            posShot.X = this.Position.X;
            posShot.Y = this.Position.Y - 20;
            // The out argument replaces Arma with the manager's new weapons, each of which is
            // launched below.
            weaponManager.Add(true, posShot, Vector2.Zero, 1f, facing, (int)Armi.PALLA_DRAGHETTO, 3, false, false, 0, VerticalShotDir, out Arma);
            sprite.PlayAnimation(ShotAnimation);               
            for (int i = 0; i < Arma.Count; i++)
                AddWeapon(Arma[i]);
        }

        /// <summary>
        /// Takes over the first free slot, so offWeapons must be non-empty or the index throws;
        /// these shots go to the additive pass.
        /// </summary>
        public void AddWeapon(Weapon armaDaLanciare)
        {
            armaDaLanciare.sprite.PlayAnimation(armaDaLanciare.bulletAnimation);
            armaDaLanciare.Shoot(armaDaLanciare.Position, facing, armaDaLanciare.verticalDirection);
            offWeapons[0] = armaDaLanciare;
            offWeapons[0].mustDrawAdditive = true;
            weapons.Add(offWeapons[0]);
            offWeapons.RemoveAt(0);
        }
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool isGameAnimatingSprites)
        {
            float mult =1 ;
            Color tinta = Color.White;

             // A facing of 0 keeps the previous flip.
             if (facing < 0) flip = SpriteEffects.FlipHorizontally;
                else if (facing > 0) flip = SpriteEffects.None;

            sprite.Draw(gameTime, spriteBatch, position, 0f, mult, flip, tinta, isGameAnimatingSprites);
        }
        public void DrawWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            foreach (Weapon w in weapons)
            {
                // Only shots whose start delay has run out are drawn; this pass and
                // DrawAdditiveWeapons split them on mustDrawAdditive, so each is drawn once.
                if (w.idleBeforeStart == 0 && w.mustDrawAdditive ==false)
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
                // Counts down one per call, not by elapsed time.
                if (w.idleBeforeStart > 0)
                {
                    w.idleBeforeStart--;
                }
                else
                {
                    w.sprite.PlayAnimation(w.bulletAnimation);
                    w.Move(frameTime ,cine );
                }
            }
            // Runs after the loop so list changes cannot disturb the foreach.
            weaponManager.Update(offWeapons, weapons);
        }
    }
}
