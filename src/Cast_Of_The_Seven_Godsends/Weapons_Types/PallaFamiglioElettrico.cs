/*
 * Defines a cyan electric ball fired horizontally from an offset beside Kandar. The constructor
 * loads the animations and sets first defaults. StartUp reassigns most of those defaults (offsets,
 * margins, speed, rotation mode), so the constructor values only hold until the first shot.
 * StartUp works out the start point from facing and ducking and stores it in position. It then
 * calls base.StartUp with Position and finally loads a 1500-long horizontal path.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;


namespace Cast_Of_The_Seven_Godsends
{
    class PallaFamiglioElettrico : Weapon
    {
        /// <summary>
        /// These keep the loaded animations; LoadContent copies them into the active
        /// bulletAnimation, bulletHitAnimation and bulletMissAnimation slots.
        /// </summary>
        Animation normalBulletAnimation;
        Animation normalHitAnimation;
        Animation normalMissAnimation;
        Animation ghiaccioUpAnimation;

        public PallaFamiglioElettrico(ContentManager cm)
        {
            LoadContent(cm);
            isBouncing = false;
            isAttachedToKandar = false;
            isMagicWeapon = false;
            isDrawOverAlpha = false;
            isBackDrawToKandar = true;
            name = 101;

            // StartUp overwrites these offsets and margins: Y goes from 40/80 to 60/100 and the
            // margins become -20/44. Editing them here has no effect once StartUp has run.
            offsetStartPosStandLeftX = 65f;
            offsetStartPosStandLeftY = 40f;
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
            // speed 10 and isRotatingPerSe true also last only until StartUp, which sets speed 22
            // and switches to isRotatingFollowingAim.
            speed = 10;
            isActive = false;
            mustGoOverGround = 0;
            isWallPassable = false;
            isRotatingPerSe = true;
            rotationDegree = 0.1f;
        }
        private void LoadContent(ContentManager cm)
        {
            normalBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Famiglio_Elettro_3way"), 0.06f, true);
            normalHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SparkHit"), 0.05f, false);
            normalMissAnimation = Art.CommonBulletMissAnimation;

            // After loading, the active slots point at the normal animations.
            bulletAnimation = normalBulletAnimation;
            bulletHitAnimation = normalHitAnimation;
            bulletMissAnimation = normalMissAnimation;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            isActive = true;
            name = 101;
            nameSound = 6;
            
            isAttachedToKandar = false;

            offsetStartPosStandLeftX = 65f;
            offsetStartPosStandLeftY = 60f;
            offsetStartPosDuckLeftX = 65f;
            offsetStartPosDuckLeftY = 100f;
            offsetStartPosStandRightX = 65f;
            offsetStartPosStandRightY = 60f;
            offsetStartPosDuckRightX = 65f;
            offsetStartPosDuckRightY = 100f;
            marginLeft = -20f;
            marginRight = 44f;
            marginTop = -20f;
            marginBottom = 44f;
            idleBeforeStart = 0;
            firstHitFrame = 0;
            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = false;
            speed = 22;
            damage = 35;
            timeToLive = 0f;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = true;
            mustBurn = false;
            mustBleed = false;
            mustDrawAdditive = false;
            isRotatingPerSe = false;
            isRotatingFollowingAim = true;
            // The rotation step takes the sign of facing: 0.7 * 0.5 = 0.35, so facing 1 gives 0.35
            // and facing -1 gives -0.35.
            rotationDegree = 0.7f * 0.5f * facing;
            scale = 2.9f;
            velocityY = 0;
            color = Color.Cyan;
            // Negative facing picks the Right offsets and any other value picks the Left ones.
            // Both sides use X 65 and the same Y values, so only ducking changes the result.
            // Example: kandarPos (300, 400) gives (365, 460) when standing and (365, 500) when
            // ducking.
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
            // The vertical aim is taken from verticalShotDirection before the base setup and the
            // path load.
            verticalDirection = verticalShotDirection;
            TraiettoriaH.X = 1500;
            TraiettoriaH.Y = 0;
            // base.StartUp receives Position rather than kandarPos, after position has been filled
            // with the offset start point above.
            base.StartUp(Position);
            loadTraiettoria(TraiettoriaH, facing, 0);
        }
    }
}
