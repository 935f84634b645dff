/*
 * Defines a slow poison spore bullet with a random spread. StartUp copies the spore animations
 * into the bullet slots and randomises the start offsets, speed and trajectory for each shot. It
 * calls base.StartUp with kandarPos before loading the trajectory.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace Cast_Of_The_Seven_Godsends
{
    class FungoBullet : Weapon
    {
        static Random n = new Random();


        #region Costruttore

        /// <summary>
        /// This overload loads no content. Only the ContentManager overload assigns the spore
        /// animations that StartUp copies into the bullet slots.
        /// </summary>
        public FungoBullet() : base()
        {
            name = 46;
        }

        public FungoBullet(ContentManager cm) : base()
        {
            name = 46;

            LoadContent(cm);
        }

        void LoadContent(ContentManager cm)
        {
            // The spore frames loop; the explosion used as the hit animation plays once.
            pianteAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SporaFungo"), 0.06f, true);
            pianteHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SporaFungoExplode"), 0.06f, false);
            pianteMissAnimation = Cast_Of_The_Seven_Godsends.Art.CommonBulletMissAnimation;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            name = 46;

            isActive = true;

            bulletAnimation = pianteAnimation;
            bulletHitAnimation = pianteHitAnimation;
            bulletMissAnimation = pianteMissAnimation;

            // Random.Next(-20, 20) returns -20 to 19. The X offsets therefore range from 45 to 84,
            // and the Y offsets from 20 to 59 standing and 60 to 99 ducking.
            offsetStartPosStandLeftX = 65 + n.Next(-20, 20);
            offsetStartPosStandLeftY = 40 + n.Next(-20, 20);
            offsetStartPosDuckLeftX = 65 + n.Next(-20, 20);
            offsetStartPosDuckLeftY = 80 + n.Next(-20, 20);
            offsetStartPosStandRightX = 65 + n.Next(-20, 20);
            offsetStartPosStandRightY = 40 + n.Next(-20, 20);
            offsetStartPosDuckRightX = 65 + n.Next(-20, 20);
            offsetStartPosDuckRightY = 80 + n.Next(-20, 20);

            marginLeft = -28f;
            marginRight = 52f;
            marginTop = -28f;
            marginBottom = 52f;

            idleBeforeStart = 0;
            firstHitFrame = 0;

            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;

            mustDrawMissWhenEndsPath = true;

            mustPoison = true;
            mustFlame = false;
            mustFreeze = false;
            mustBurn = false;
            mustElectric = false;
            mustBleed = false;
            mustBurn = false;

            mustDrawMissWhenEndsTTL = true;
            timeToLive = 6;

            // Speed is 3 to 7, because the upper bound is exclusive.
            speed = n.Next(3,8);
            damage = 1;

            mustGoOverGround = 0;

            isRotatingFollowingAim = true;

            base.StartUp(kandarPos);

            // Picks X in -1500..1499 and Y in -400..399 for each shot, so spores can head either
            // way horizontally and up or down. loadTraiettoria then receives this vector together
            // with facing.
            TraiettoriaH.X = n.Next(-1500,1500);
            TraiettoriaH.Y = n.Next(-400,400);
            loadTraiettoria(TraiettoriaH, facing, 0);

            // The origin of 32,32 is set last, after base.StartUp and the trajectory load.
            origin.X = 32;
            origin.Y = 32;
        }
        #endregion
    }
}
