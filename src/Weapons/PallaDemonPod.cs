/*
 * Sets up a weapon's bullet that flies horizontally, deals electric damage and starts at an offset
 * from Kandar's position. The constructor loads the animations and sets initial values. StartUp
 * runs for each shot: it resets almost every property, places the bullet by facing and ducking,
 * then hands off to the base Weapon start-up and to the trajectory loader. The animation fields
 * persist between shots and are copied into the inherited bullet fields each time.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;


namespace Cast_Of_The_Seven_Godsends
{
    class PallaDemonPod : Weapon
    {

        /// <summary>
        /// Built once in LoadContent from this weapon's own texture, then copied into
        /// bulletAnimation on every shot.
        /// </summary>
        private Animation normalBulletAnimation;

        /// <summary>
        /// Shared references taken from Art rather than loaded by this weapon.
        /// </summary>
        private Animation normalHitAnimation;
        private Animation normalMissAnimation;

        private Animation ghiaccioUpAnimation;

        /// <summary>
        /// Loads content before anything else so the animation fields exist. Many values set here
        /// (offsets, margins, speed, rotation) are overwritten by StartUp, so editing them here
        /// alone does not change a fired shot.
        /// </summary>
        public PallaDemonPod(ContentManager cm)
        {
            LoadContent(cm);
            isBouncing = false;
            isAttachedToKandar = false;
            isMagicWeapon = false;
            isDrawOverAlpha = false;
            isBackDrawToKandar = true;
            name = 102;
            offsetStartPosStandLeftX = 65.0f;
            offsetStartPosStandLeftY = 40.0f;
            offsetStartPosDuckLeftX = 65.0f;
            offsetStartPosDuckLeftY = 80.0f;
            offsetStartPosStandRightX = 65.0f;
            offsetStartPosStandRightY = 40.0f;
            offsetStartPosDuckRightX = 65.0f;
            offsetStartPosDuckRightY = 80.0f;
            marginLeft = 0.0f;
            marginRight = 64;
            marginTop = 0.0f;
            marginBottom = 64;
            idleBeforeStart = 0;
            firstHitFrame = 0;
            isEnemyPassable = false;
            speed = 10.0f;
            isActive = false;
            mustGoOverGround = 0;
            isWallPassable = false;
            isRotatingPerSe = true;
            rotationDegree = 0.1f;
        }

        /// <summary>
        /// Also copies the three animations into the inherited bullet fields, so they are set even
        /// before the first StartUp.
        /// </summary>
        private void LoadContent(ContentManager cm)
        {
            // Load animations.
            normalBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Famiglio_Elettro_3way"), 0.06f, true);

            normalHitAnimation = Art.CommonBulletHitAnimation;
            normalMissAnimation = Art.CommonBulletMissAnimation;

            bulletAnimation = normalBulletAnimation;
            bulletHitAnimation = normalHitAnimation;
            bulletMissAnimation = normalMissAnimation;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing,
            bool isDucking, int verticalShotDirection, int VerticalShotDir,
            bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            // Start the bullet flying.
            isActive = true;
            // Restores this weapon's animations on each shot, whatever the inherited fields held
            // beforehand.
            bulletAnimation = normalBulletAnimation;
            bulletHitAnimation = normalHitAnimation;
            bulletMissAnimation = normalMissAnimation;

            name = 102;
            isAttachedToKandar = false;

            armourKind = armourWear;

            acceleration = 0.0f;
            // These replace the constructor's offsets: Y becomes 60 standing and 100 ducking,
            // instead of 40 and 80.
            offsetStartPosStandLeftX = 65.0f;
            offsetStartPosStandLeftY = 60.0f;
            offsetStartPosDuckLeftX = 65.0f;
            offsetStartPosDuckLeftY = 100.0f;
            offsetStartPosStandRightX = 65.0f;
            offsetStartPosStandRightY = 60.0f;
            offsetStartPosDuckRightX = 65.0f;
            offsetStartPosDuckRightY = 100.0f;
            // Gives the same 64-unit span as the constructor's 0 to 64, shifted 20 toward the
            // top-left.
            marginLeft = -20.0f;
            marginRight = 44;
            marginTop = -20.0f;
            marginBottom = 44;
            idleBeforeStart = 0;
            firstHitFrame = 0;
            isEnemyPassable = false;
            isEnemyBlockPassable = false ;
            isWallPassable = false;
            speed = 28.0f;
            damage = 10.0f; 
            timeToLive = 0.0f;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            // Electric is the only status effect this shot turns on.
            mustElectric = true;
            mustBurn = false ;
            mustBleed = false;
            mustDrawAdditive = false;

            isRotatingPerSe = false;
            isRotatingFollowingAim = false;
            rotationDegree = 0.0f;
            scale = 1.0f;

            velocityY = 0.0f;
            color = Color.Cyan;

            // Negative facing uses the Right offsets and any other value uses the Left ones. All X
            // offsets are 65, so X is always kandarPos.X + 65. For example, kandarPos (100, 200)
            // while ducking gives (165, 300).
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

            // A trajectory of 1500 horizontally with no vertical part. loadTraiettoria receives it
            // together with facing.
            TraiettoriaH.X = 1500.0f;
            TraiettoriaH.Y = 0.0f;

            // The position must be set before this call because it is passed in. The trajectory is
            // loaded only after the base start-up.
            base.StartUp(Position);

            loadTraiettoria(TraiettoriaH, facing, 0);
        }
    }
}
