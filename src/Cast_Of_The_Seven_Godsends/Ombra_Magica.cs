/*
 * Replays a recorded list of player actions as a half-transparent shadow that also fires weapons
 * from a fixed pool. Update waits 0.4 s after creation or Reset, then each call consumes the first
 * action in the shared list and copies its animation, position, facing and posture. After 7 s of
 * life it calls Deactivate. The constructor fills a pool of 30 inactive weapons. Shoot asks the
 * WeaponManager for new weapons and AddWeapon moves each one from the pool into the active list.
 * UpdateWeapons and the two weapon draw methods then work on that active list.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
#endregion

namespace Cast_Of_The_Seven_Godsends
{
    class OmbraMagica
    {
        #region BrandistoccoType
        const int BRANDISTOCCO = 1;
        #endregion

        #region MagieType
        const int MAGIA_ICE_SQUALO = 10;
        const int MAGIA_ICE_SPUNTONI = 11;
        #endregion

        /// <summary>
        /// Both timers are in seconds and are advanced in Update; timeToLive is cleared only by
        /// Deactivate.
        /// </summary>
        public float timeBeforeStartMoving = 0.0f;
        public bool isActive = false;
        public float maxTimeBeforeStartMoving = 0.4f;
        public float timeToLive = 0.0f;
        public float maxTimeToLive = 7.0f;

        public AnimationPlayer sprite;
        public AnimationPlayer sprite2;
        public AnimationPlayer sprite3;
        private SpriteEffects flip = SpriteEffects.None;

        /// <summary>
        /// Draw skips the sprite while blinkTimer is above zero. With MaxBlinkTime at 0 the timer
        /// stays at 0, so the sprite draws every frame.
        /// </summary>
        private float blinkTimer = 0;
        private float MaxBlinkTime = 0;

        public int direction = 1;
        public int facing = 1;


        public bool isOnGround = false;

        

        #region weaponVariabiles
        public WeaponManager weaponManager;
        public List<Weapon> weapons;
        public List<Weapon> offWeapons;

        public int weaponToLaunch;
        private int MAX_WEAP_ON_SCREEN;
        public int verticalShotDirection = 0;

        public bool isShooting = false;
        public bool isDucking = false;

        public List<Weapon> Arma;

        #region traiettorie


        List<Vector2> traiettoriaLoadedH;
        List<Vector2> traiettoriaLoadedU;
        List<Vector2> traiettoriaLoadedD;
        Vector2 traiettoriaH;
        Vector2 traiettoriaU;
        Vector2 traiettoriaD;

        #endregion

        #region Animations

        Animation ArmaAnimation;
        Animation ArmaHitAnimation;
        Animation ArmaHitMissAnimation;

        Animation BrandistoccoAnimation;
        Animation BrandistoccoHitAnimation;
        Animation BrandistoccoHitMissAnimation;

        Animation normalBrandistoccoAnimation;
        Animation normalBrandistoccoHitAnimation;
        Animation normalBrandistoccoHitMissAnimation;

        Animation ghiaccioBrandistoccoAnimation;
        Animation ghiaccioBrandistoccoHitAnimation;
        Animation ghiaccioBrandistoccoHitMissAnimation;

        Animation Magia_ICE_SqualoAnimation;
        Animation Magia_ICE_SpuntoneAnimation;

        #endregion

        #region sounds

        SoundEffect killedSound;
        SoundEffect jumpSound;
        SoundEffect fallSound;

        #endregion

        #endregion

        #region position
        public int directionY = 0;
        public int kandarWidth = 128;
        public int kandarHeight = 128;
        private float margin;
        public Vector2 position = new Vector2();
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        private Vector2 leftFoot;
        /// <summary>
        /// 45 px right of the position and 128 px below it, the bottom of a 128 px tall frame.
        /// </summary>
        public Vector2 LeftFoot
        {
            get
            {
                leftFoot.X = this.Position.X + 45;
                leftFoot.Y = this.Position.Y + 128;
                return leftFoot;
            }
        }
        #endregion

      

        /// <summary>
        /// Reset runs before the pool is built because the pooled weapons take the Brandistocco
        /// animations that Reset assigns. The shadow starts inactive.
        /// </summary>
        public OmbraMagica(ContentManager cm, Vector2 position, WeaponManager wm)
        {

            direction = 1;
            directionY = 0;

            LoadContent(cm);

            Reset(position);
            weaponManager = new WeaponManager();
            weaponManager = wm;
            weapons = new List<Weapon>();
            offWeapons = new List<Weapon>();
            // A fixed pool of 30 weapons; AddWeapon takes from index 0, so each shot shrinks the
            // pool by one.
            for (int a = 0; a < 30; a++)
            {
                Weapon armaDaLanciare = new Weapon(new Vector2(0, 0), BrandistoccoAnimation, BrandistoccoHitAnimation, BrandistoccoHitMissAnimation);
                armaDaLanciare.isActive = false;
                offWeapons.Add(armaDaLanciare);
            }

            // The argument is only an initial capacity of 10; Shoot replaces this list through its
            // out parameter.
            Arma = new List<Weapon>(MAGIA_ICE_SQUALO);

            traiettoriaH = Vector2.Zero;
            traiettoriaD = Vector2.Zero;
            traiettoriaU = Vector2.Zero;

            MAX_WEAP_ON_SCREEN = 2;

            weaponToLaunch = 22;

            isActive = false;
        }

        /// <summary>
        /// Parks every active weapon at the origin before handing both lists to the WeaponManager.
        /// </summary>
        public void Deactivate()
        {
            timeToLive = 0;
            isActive = false;
            foreach (Weapon weap in weapons)
            {
                weap.isActive = false;
                weap.position.X = 0;
                weap.position.Y = 0;
            }
            weaponManager.Update(offWeapons, weapons);
        }

        public void LoadContent(ContentManager cm)
        {
        }

        /// <summary>
        /// Leaves timeToLive untouched, so a reused shadow keeps its remaining lifetime.
        /// </summary>
        public void Reset(Vector2 position)
        {
            Position = position;
            timeBeforeStartMoving = 0;
            BrandistoccoAnimation = normalBrandistoccoAnimation;
            BrandistoccoHitAnimation = normalBrandistoccoHitAnimation;
            BrandistoccoHitMissAnimation = normalBrandistoccoHitMissAnimation;
        }

        /// <summary>
        /// At 60 fps the 0.4 s delay is about 24 frames. After that exactly one action is consumed
        /// per call, and the caller's list shrinks as it goes.
        /// </summary>
        public void Update(GameTime gameTime, List<Action> Actions)
        {
            blinkTimer = Math.Max(0, blinkTimer - (float)gameTime.ElapsedGameTime.TotalSeconds);
            timeToLive += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (timeToLive > maxTimeToLive)
            {
                Deactivate();
                return;
            }
            timeBeforeStartMoving += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Clamped at the maximum so the float cannot keep growing once replay has begun.
            if (timeBeforeStartMoving < maxTimeBeforeStartMoving)
                return;
            else
                timeBeforeStartMoving = maxTimeBeforeStartMoving;

            if (Actions.Count == 0)//non ci sono più azioni
                return;

            sprite.PlayAnimation(Actions[0].animation);

            Position = Actions[0].position;
            // Drawn 25 px above the recorded position.
            position.Y -= 25;

            facing = Actions[0].facing;
            direction = Actions[0].direction;
            isOnGround = Actions[0].isOnGround;
            isDucking = Actions[0].isDucking;

            // Drops the consumed action so the next call plays the following one.
            Actions.Remove(Actions[0]);
            
        }

        /// <summary>
        /// Throttles fire: if the newest weapon is still within 200 px horizontally and 100 px
        /// vertically of the shadow, no new shot is made.
        /// </summary>
        public void Shoot(int VerticalShotDir)
        {
            if (weapons.Count > 0)
            {
                if (Math.Abs(weapons[weapons.Count - 1].Position.X - position.X) < 200 && Math.Abs(weapons[weapons.Count - 1].Position.Y - position.Y) < 100)
                    return;
            }
            Arma.Clear();
            // The out parameter replaces Arma with the weapons created for this shot; each is then
            // activated through AddWeapon.
            weaponManager.Add(false, Position, Vector2.Zero, 1.0f, facing, 22, 7, isDucking, false, verticalShotDirection, VerticalShotDir, out Arma);
            for (int a = 0; a < Arma.Count; a++)
                AddWeapon(Arma[a]);
        }



        /// <summary>
        /// offWeapons must not be empty, or indexing slot 0 throws. The given weapon overwrites
        /// slot 0, is added to weapons, and the slot is removed.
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
            Color color = Color.White;

            if (facing < 0) flip = SpriteEffects.FlipHorizontally;
            else if (facing > 0) flip = SpriteEffects.None;

            // Alpha 128 draws the shadow half transparent.
            color = new Color(255, 255, 255, 128);

            if (blinkTimer <= 0){
                sprite.Draw(gameTime, spriteBatch, Position, 0, flip, color, isGameAnimatingSprites);
                blinkTimer = MaxBlinkTime;
            }
        }

        /// <summary>
        /// Draws only weapons whose start delay has run out and that are not additive;
        /// DrawAdditiveWeapons draws the rest.
        /// </summary>
        public void DrawWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            foreach (Weapon weap in weapons)
            {
                if (weap.idleBeforeStart == 0 && !weap.mustDrawAdditive)
                    weap.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }

        public void DrawAdditiveWeapons(GameTime gameTime, SpriteBatch sb, bool isGameAnimatingSprites)
        {
            foreach (Weapon weap in weapons)
            {
                if (weap.idleBeforeStart == 0 && weap.mustDrawAdditive)
                    weap.Draw(sb, gameTime, isGameAnimatingSprites);
            }
        }

        public void UpdateWeapons(GameTime gameTime, float maxCameraPositionY, Cinemation cine)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Weapon weap in weapons)
            {
                // idleBeforeStart counts frames, not seconds; a weapon neither animates nor moves
                // until it reaches zero.
                if (weap.idleBeforeStart > 0)
                    weap.idleBeforeStart--;
                else
                {
                    weap.sprite.PlayAnimation(weap.bulletAnimation);
                    weap.Move(elapsed, cine);
                }
            }
            weaponManager.Update(offWeapons, weapons);
        }

        private List<Vector2> loadWeaponTraiettoria(string fileTraiet, ContentManager cm)
        {
            List<Vector2> traj = new List<Vector2>();
            // Reads an embedded resource named under the traiettorie namespace. Each line must
            // hold at least two comma-separated numbers, parsed with the current culture.
            TextReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Cast_Of_The_Seven_Godsends.traiettorie." + fileTraiet));
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                String[] values = line.Split(',');

                float x = float.Parse(values[0]);
                float y = float.Parse(values[1]);

                traj.Add(new Vector2(x, y));
            }
            reader.Close();
            reader.Dispose();
            return traj;
        }
    }
}
