/*
 * Defines a short-lived plant projectile that loads a one-shot burst sprite and an explode hit
 * animation at construction, then waits inactive until StartUp. StartUp copies the wearer's armour
 * kind, sets passability and a 0.32 lifetime, places the shot beside the player, and runs the base
 * Weapon setup with that position. Only after the base setup returns does it set the trajectory
 * vector and a centred sprite origin.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    class RosaEsplosa : Weapon
    {
        public RosaEsplosa(ContentManager cm)
        {
            LoadContent(cm);
            isActive = false;

        }

        private void LoadContent(ContentManager cm)
        {

            // The burst sprite plays once at 0.04 seconds per frame, while the hit explosion loops
            // at 0.08.
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/RosaEsplosa"), 0.04f, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PlantBulletExplode"), 0.08f, true);

            bulletMissAnimation = Art.CommonBulletMissAnimation;

    }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            name = 80;
            armourKind = armourWear + 0;
            isAttachedToKandar = false;
            isMagicWeapon = false;
         isDrawOverAlpha = false;
            //settando il pos e la dir dello sparo

            isBackDrawToKandar = true;
            scale = 1.01f;
            // Resetting the frame index makes the non-looping burst restart from its first frame
            // on each shot.
            sprite.FrameIndex = 0;
            isActive = true;

            speed = 0.01f;
            damage = 1;
         isEnemyPassable = true;
         isEnemyBlockPassable =false;
         isWallPassable = true;
         isBouncing = false;

         isRotatingFollowingAim = false;
         isRotatingPerSe = false;
         mustDrawMissWhenEndsPath = false;
         mustPoison = false;
         mustFlame = false;
         mustFreeze = false;
         mustElectric = false;
         mustBleed = false;
         mustBurn = false;
         mustDrawMissWhenEndsTTL = false;
            timeToLive = 0.32f;

            offsetStartPosStandLeftX = 25;
            offsetStartPosStandLeftY = 0f;
            offsetStartPosDuckLeftX =25;
            offsetStartPosDuckLeftY = 0f;
            offsetStartPosStandRightX = 15;
            offsetStartPosStandRightY = 0f;
            offsetStartPosDuckRightX =15f;
            offsetStartPosDuckRightY = 0f;
         mustDrawAdditive = false;
         // This overrides the true set earlier in StartUp, so false is the value in effect.
         isBackDrawToKandar = false;

            // Facing below zero uses the Right offsets, giving player X + 15; any other facing
            // gives player X + 25. Y is unchanged either way, and ducking changes nothing because
            // its offsets equal the standing ones.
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
         marginLeft = -60f;
         marginRight = 120f;
         marginTop = -60f;
         marginBottom = 120f;


            // The computed shot position is passed here. The trajectory (1, -10) and the origin
            // are assigned only after the base setup returns.
            base.StartUp(position);

            TraiettoriaH.X = 1;
            TraiettoriaH.Y = -10;

            loadTraiettoria(TraiettoriaH, facing, 0);
            // An origin of (64, 64) makes that pixel the sprite's pivot for drawing and scaling.
            origin.X = 64;
            origin.Y = 64;
        }
        static Random n = new Random();

    }
}
