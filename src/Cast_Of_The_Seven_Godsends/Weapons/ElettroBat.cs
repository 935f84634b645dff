/*
 * Defines an electric magic projectile that derives from Weapon. The constructor loads its
 * animations once and sets defaults for an inactive weapon. StartUp runs for each shot and
 * overwrites nearly all of those defaults with the in-flight values. It then places the shot
 * beside kandarPos according to facing and ducking, sets a straight horizontal trajectory and
 * passes the computed start position to base.StartUp. StartUp reassigns the three cached
 * animations every time, so each shot begins with the normal bullet, hit and miss animations.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    class ElettroBat : Weapon
    {
        #region Costruttore et inizializzazione

        #region common fields
        /// <summary>
        /// Cached by LoadContent so that StartUp can restore the bullet, hit and miss animations on
        /// every shot without loading the textures again.
        /// </summary>
        Animation normalBulletAnimation;
        Animation normalHitAnimation;
        Animation normalMissAnimation;
        #endregion

        #region animations fields
        Animation ghiaccioUpAnimation;
        #endregion

        /// <summary>
        /// The values set here are only defaults for an idle weapon. StartUp replaces speed,
        /// offsets, margins and passability: speed 10 becomes 14, and the X offsets of 65 become 95
        /// and 15. Changes to how a shot behaves therefore belong in StartUp.
        /// </summary>
        public ElettroBat(ContentManager cm)
            : base()
        {
            LoadContent(cm);

            isBouncing = false;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isDrawOverAlpha = false;
            mustDrawAdditive = true;
            isBackDrawToKandar = false;

            name = 63;

            hitPassableSoundInstance = Cast_Of_The_Seven_Godsends.WeaponAudioManager.ElecBulletHitSoundInstance;

            offsetStartPosStandLeftX = 65;
            offsetStartPosStandLeftY = 40;
            offsetStartPosDuckLeftX = 65f;
            offsetStartPosDuckLeftY = 80f;
            offsetStartPosStandRightX = 65f;
            offsetStartPosStandRightY = 40f;
            offsetStartPosDuckRightX = 65f;
            offsetStartPosDuckRightY = 80f;

            marginLeft = 0f;
            marginRight = 64f;
            marginTop = 0f;
            marginBottom = 64f;

            idleBeforeStart = 0;
            firstHitFrame = 0;

            isEnemyPassable = false;

            speed = 10f;

            isActive = false;

            mustGoOverGround = 0; // volanti e proiettili passano sotto il terreno, qualunque cosa sopra, a terra e sotto
            isWallPassable = false;

            mustFreeze = false;
            mustFlame = false;
            mustBurn = false;
            mustBleed = false;
            mustElectric = true;
            mustPoison = false;

            isRotatingPerSe = false;
            rotationDegree = 0.1f;
        }

        /// <summary>
        /// Loads the bullet frames, which loop at 0.06 s each, and the spark hit, which plays once
        /// at 0.05 s per frame. The miss uses the shared empty animation, so a missed shot shows
        /// nothing.
        /// </summary>
        void LoadContent(ContentManager cm)
        {
            normalBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/ElettroBat"), 0.06f, true);
            normalHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SparkHit"), 0.05f, false);
            normalMissAnimation = Cast_Of_The_Seven_Godsends.Art.EmptyAnimation;

            bulletAnimation = normalBulletAnimation;
            bulletHitAnimation = normalHitAnimation;
            bulletMissAnimation = normalMissAnimation;
        }
        #endregion

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection,
            int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            // Marks this pooled instance live again before its fields are reset for the new shot.
            isActive = true;

            name = 63;
            armourKind = 8;

            hitPassableSoundInstance = Cast_Of_The_Seven_Godsends.WeaponAudioManager.ElecBulletHitSoundInstance;

            isAttachedToKandar = false;

            bulletAnimation = normalBulletAnimation;
            bulletHitAnimation = normalHitAnimation;
            bulletMissAnimation = normalMissAnimation;

            idleBeforeStart = 0;
            firstHitFrame = 0;

            // Reverses the constructor defaults, so the shot is flagged to pass enemies, enemy
            // blocks and walls.
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;

            speed = 14f;
            damage = 1;
            timeToLive = 0f;

            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = true;

            mustDrawAdditive = true;
            isBackDrawToKandar = false;

            isDrawOverAlpha = false;

            isRotatingPerSe = false;
            isRotatingFollowingAim = false;
            rotationDegree = 0;
            velocityY = 0;

            scale = 2.5f;

            offsetStartPosStandLeftX = 95f;
            offsetStartPosStandLeftY = 40f;
            offsetStartPosDuckLeftX = 95f;
            offsetStartPosDuckLeftY = 80f;
            offsetStartPosStandRightX = 15f;
            offsetStartPosStandRightY = 40f;
            offsetStartPosDuckRightX = 15f;
            offsetStartPosDuckRightY = 80f;

            isRotatingFollowingAim = false;
            isRotatingPerSe = false;

            marginLeft = -16f;
            marginRight = 32f;
            marginTop = -12f;
            marginBottom = 24f;

            // A facing below zero uses the Right offsets (X 15), and any other facing uses the
            // Left offsets (X 95). Ducking keeps the same X and moves Y from 40 to 80. Example:
            // kandarPos (100, 200) with facing 1 while standing gives position (195, 240).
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

            verticalDirection = verticalShotDirection;

            // Flat horizontal trajectory of 1500 on X and 0 on Y, set before base.StartUp runs.
            TraiettoriaH.X = 1500;
            TraiettoriaH.Y = 0;

            // Passes the offset Position computed above as the start point, not kandarPos.
            base.StartUp(Position);
        }

        #region UPDATE and DRAW
        #endregion
    }
}
