/*
 * Defines a fast cutting-leaf magic bullet. The constructor only loads animations. StartUp sets
 * every flight value, restarts the sprite at frame 0, places the leaf beside kandarPos by facing,
 * and calls base.StartUp. It then loads a horizontal trajectory of 1000 for that facing into the
 * shared list passed by reference.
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
    class FogliaTempesta : Weapon
    {
        /// <summary>
        /// Static, so all leaves share one generator instead of each instance creating its own.
        /// </summary>
        static Random n = new Random();

        #region Costruttore et inizializzazione

        public FogliaTempesta(ContentManager cm) : base()
        {
            LoadContent(cm);

            isActive = false;
        }

        void LoadContent(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/FogliaTagliente"), 0.06f, true);

            bulletHitAnimation = Cast_Of_The_Seven_Godsends.Art.CommonBulletHitAnimation;
            bulletMissAnimation = Cast_Of_The_Seven_Godsends.Art.CommonBulletMissAnimation;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            name = 43;

            isAttachedToKandar = false;
            isMagicWeapon = true;
            isDrawOverAlpha = false;
            isBackDrawToKandar = true;

            // Random.Next excludes its upper bound, so Next(2, 3) always returns 2.
            scale = n.Next(2, 3);

            // Restarts the animation when this instance is reused for a new shot.
            sprite.FrameIndex = 0;

            isActive = true;
            speed = 23;
            damage = 3;
            isEnemyPassable = true;

            isBouncing = false;

            isEnemyBlockPassable = true;
            isWallPassable = true;

            isRotatingFollowingAim = true;

            mustDrawMissWhenEndsPath = false;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustBleed = false;
            mustBurn = false;

            mustDrawMissWhenEndsTTL = false;

            // Ducking uses the same offsets as standing, so isDucking does not change the start
            // point. Example: kandarPos (100, 200) gives (205, 220) with facing 1 and (115, 200)
            // with facing -1.
            offsetStartPosStandLeftX = 105;
            offsetStartPosStandLeftY = 20;
            offsetStartPosDuckLeftX = 105f;
            offsetStartPosDuckLeftY = 20;
            offsetStartPosStandRightX = 15;
            offsetStartPosStandRightY = 0;
            offsetStartPosDuckRightX = 15;
            offsetStartPosDuckRightY = 0;

            mustDrawAdditive = false;
            isBackDrawToKandar = false;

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

            firstHitFrame = 0;

            marginLeft = 0f;
            marginRight = 64f;
            marginTop = 0f;
            marginBottom = 64f;

            // Here the trajectory is set and loaded after base.StartUp, the reverse of ElettroBat,
            // which sets TraiettoriaH first.
            base.StartUp(position);

            TraiettoriaH.X = 1000;
            TraiettoriaH.Y = 0;
            loadTraiettoria(ref traiettoriaLoadedH, facing);
        }
        #endregion
    }
}
