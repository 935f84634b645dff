/*
 * Defines an electric blade projectile that is not flagged as a magic weapon. The constructor
 * loads a looping dagger animation, a one-shot spark hit and the shared miss animation, and sets
 * defaults. StartUp runs for each shot and overwrites most of those defaults. It starts the blade
 * exactly at kandarPos with a flat trajectory of 1500, calls base.StartUp, and then sets the draw
 * origin.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    class FulmineLamaRotanteEsplosa : Weapon
    {
        #region Costruttore et inizializzazione

        #region common fields
        /// <summary>
        /// Cached by LoadContent so that each StartUp can restore them without reloading.
        /// </summary>
        Animation normalBulletAnimation;
        Animation normalHitAnimation;
        Animation normalMissAnimation;
        #endregion

        /// <summary>
        /// Defaults only. StartUp changes passability, speed (18 to 35), timeToLive (1 to 2) and
        /// the margins.
        /// </summary>
        public FulmineLamaRotanteEsplosa(ContentManager cm): base()
        {
            LoadContent(cm);

            isBouncing = false;
            isAttachedToKandar = false;
            isMagicWeapon = false;
            isDrawOverAlpha = false;
            mustDrawAdditive = true;
            isBackDrawToKandar = false;

            name = 85;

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

            speed = 18f;

            isActive = false;

            mustGoOverGround = 0; // volanti e proiettili passano sotto il terreno, qualunque cosa sopra, a terra e sotto
            isWallPassable = true;
            timeToLive = 1;

            isEnemyPassable = true;

            isRotatingPerSe = false;
            isRotatingFollowingAim = true;
            rotationDegree = 0;

            mustFreeze = false;
            mustFlame = false;
            mustBurn = false;
            mustBleed = false;
            mustElectric = true;
            mustPoison = false;
        }

        /// <summary>
        /// The dagger frames loop at 0.06 s each. The spark hit plays once at 0.05 s per frame and
        /// uses the same texture as ElettroBat.
        /// </summary>
        void LoadContent(ContentManager cm)
        {
            normalBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/ElettroDagger"), 0.06f, true);
            normalHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SparkHit"), 0.05f, false);
            normalMissAnimation = Cast_Of_The_Seven_Godsends.Art.CommonBulletMissAnimation;

            bulletAnimation = normalBulletAnimation;
            bulletHitAnimation = normalHitAnimation;
            bulletMissAnimation = normalMissAnimation;
        }
        #endregion

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, 
            int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            isActive = true;

            name = 85;
            nameSound = 6;
            armourKind = 8;

            isAttachedToKandar = false;

            bulletAnimation = normalBulletAnimation;
            bulletHitAnimation = normalHitAnimation;
            bulletMissAnimation = normalMissAnimation;

            idleBeforeStart = 0;
            firstHitFrame = 0;

            // The shot is flagged not to pass enemies, enemy blocks or walls, whereas the
            // constructor set enemy and wall passability to true.
            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = false;

            speed = 35;
            damage = 1;
            timeToLive = 2;

            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = true;

            mustDrawAdditive = true;
            isBackDrawToKandar = false;

            isDrawOverAlpha = false;

            scale = 2;
            rotationDegree = 0;
            isRotatingPerSe = false;
            isRotatingFollowingAim = true;
            
            velocityY = 0;

            marginLeft = -10f;
            marginRight = 32f;
            marginTop = -12f;
            marginBottom = 10f;

            verticalDirection = verticalShotDirection;

            TraiettoriaH.X = 1500;
            TraiettoriaH.Y = 0;

            // No facing or ducking offset is applied: the start point is kandarPos itself, so the
            // offset fields set in the constructor play no part in placement here.
            position = kandarPos;

            base.StartUp(Position);

            // The origin of 16,16 is written after base.StartUp.
            origin.X = 16;
            origin.Y = 16;
        }

        #region UPDATE and DRAW
        #endregion
    }
}
