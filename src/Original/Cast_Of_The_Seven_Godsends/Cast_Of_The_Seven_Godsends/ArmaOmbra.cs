/*
 * Sets up a projectile weapon that flies along a preloaded trajectory and rotates to follow the
 * aim. The constructor loads the bullet animation and sets first defaults. StartUp runs for each
 * shot: it resets damage, status effects and animations, and puts the bullet at an offset from the
 * player's position chosen by facing and ducking. It then hands that position to the base StartUp
 * and loads a horizontal or diagonal trajectory based on the vertical shot direction.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class ArmaOmbra : Weapon
    {
        #region FIELDS ARMA OMBRA - PIAGHE MAZZA FRUSTO

        /// <summary>
        /// The bullet animation is built once per weapon instance and reused on every shot, while
        /// the hit and miss animations come from the shared ones in Art.
        /// </summary>
        private Animation normalBulletAnimation;
        private Animation normalHitAnimation;
        private Animation normalMissAnimation;
        private Animation ghiaccioUpAnimation;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// StartUp reassigns the offsets, margins and speed set here, so these values only hold
        /// before the first shot; the right-hand X offsets, for example, become 5 instead of 65.
        /// </summary>
        public ArmaOmbra(ContentManager cm) : base()
        {
            LoadContent(cm);

            this.name = (int)Armi.MAGIA_PIAGHE_OMBRA;

            offsetStartPosStandLeftX = 65;
            offsetStartPosStandLeftY = 40;
            offsetStartPosDuckLeftX = 65;
            offsetStartPosDuckLeftY = 80;

            offsetStartPosStandRightX = 65;
            offsetStartPosStandRightY = 40;
            offsetStartPosDuckRightX = 65;
            offsetStartPosDuckRightY = 80;

            marginLeft = 0;
            marginRight = 32;
            marginTop = 0;
            marginBottom = 32;

            idleBeforeStart = 0;
            firstHitFrame = 0;

            this.isDrawOverAlpha = false;
            this.isBackDrawToKandar = true;

            this.isEnemyPassable = false;
            this.isEnemyBlockPassable = false;
            this.isWallPassable = false;

            this.mustDrawMissWhenEndsPath = false;

            this.mustPoison = false;
            this.mustFlame = false;
            this.mustFreeze = false;
            this.mustElectric = false;

            this.mustDrawMissWhenEndsTTL = false;

            this.speed = 20;

            this.isActive = false;
            this.mustGoOverGround = 0;
            this.isRotatingFollowingAim = true;
        }

        private void LoadContent(ContentManager cm)
        {
            // Each frame lasts 0.08 seconds and the animation loops while the bullet is in flight.
            normalBulletAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Weapons/MazzaFrusto_Piaghe"), 0.08f, true);
            normalHitAnimation = Art.CommonBulletHitAnimation;
            normalMissAnimation = Art.CommonBulletMissAnimation;
        }

        #endregion

        #region STARTUP
        /// <summary>
        /// Expects LoadContent to have run in the constructor, because the bullet, hit and miss
        /// animations assigned below come from the fields it fills.
        /// </summary>
        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            this.isActive = true;
            this.facing = facing;
            this.name = (int)Armi.MAGIA_PIAGHE_OMBRA;

            this.isAttachedToKandar = false;
            this.isMagicWeapon = false;
            this.isAttachedToKandar = false;

            offsetStartPosStandLeftX = 65;
            offsetStartPosStandLeftY = 40;
            offsetStartPosDuckLeftX = 65;
            offsetStartPosDuckLeftY = 80;

            offsetStartPosStandRightX = 5;
            offsetStartPosStandRightY = 40;
            offsetStartPosDuckRightX = 5;
            offsetStartPosDuckRightY = 80;

            marginLeft = 0;
            marginRight = 64;
            marginTop = 0;
            marginBottom = 64;

            idleBeforeStart = 0;
            firstHitFrame = 0;

            sprite.FrameIndex = 0;

            this.isEnemyPassable = false;

            this.speed = 20;
            this.damage = 15;

            this.mustFreeze = false;
            this.mustFlame = false;
            this.mustBurn = false;
            this.mustBleed = false;
            this.mustElectric = false;
            this.mustPoison = false;

            this.mustDrawAdditive = false;
            this.scale = 1.0f;
            this.explodesOnEnemies = false;

            this.mustGoOverGround = 0;
            this.feelsGravity = false;
            this.isRotatingFollowingAim = true;

            this.color = Color.White;

            this.bulletAnimation = normalBulletAnimation;
            this.bulletHitAnimation = normalHitAnimation;
            this.bulletMissAnimation = normalMissAnimation;

            // A negative facing uses the "Right" offsets; for example, kandarPos (1000, 300) gives
            // (1005, 340) standing or (1005, 380) ducking, while any other facing gives (1065,
            // 340) or (1065, 380).
            if (facing < 0)
            {
                position.X = kandarPos.X + offsetStartPosStandRightX;
                position.Y = kandarPos.Y + offsetStartPosStandRightY;
                if (isDucking)
                {
                    position.X = kandarPos.X + offsetStartPosDuckRightX;
                    position.Y = kandarPos.Y + offsetStartPosDuckRightY;
                }
            }
            else
            {
                position.X = kandarPos.X + offsetStartPosStandLeftX;
                position.Y = kandarPos.Y + offsetStartPosStandLeftY;
                if (isDucking)
                {
                    position.X = kandarPos.X + offsetStartPosDuckLeftX;
                    position.Y = kandarPos.Y + offsetStartPosDuckLeftY;
                }
            }

            this.verticalDirection = verticalShotDirection;

            this.TraiettoriaLoadedH = traiettoriaLoadedH;
            this.TraiettoriaLoadedD = traiettoriaLoadedD;

            // Runs only after the spawn position is chosen, because it receives that Position as
            // the bullet's start.
            base.StartUp(Position);

            // A positive vertical direction loads TraiettoriaD by facing and vertical direction, a
            // negative one the loaded D list, and zero the loaded H list by facing.
            if (verticalShotDirection > 0)
                loadTraiettoria(TraiettoriaD, facing, VerticalShotDir);
            else
                if (verticalShotDirection < 0)
                {
                    loadTraiettoria(ref traiettoriaLoadedD, VerticalShotDir);
                    // Set after the trajectory is loaded and overrides the speed of 20 set above;
                    // the next StartUp restores 20.
                    speed = 8;
                }
                else
                    loadTraiettoria(ref traiettoriaLoadedH, facing);
        }
        #endregion
    }
}
