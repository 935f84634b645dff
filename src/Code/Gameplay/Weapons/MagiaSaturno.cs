/*
 * Defines a magic electric projectile that loads its looping sprite once at construction and stays
 * inactive until StartUp configures it for a shot. StartUp sets fixed combat flags, damage and
 * lifetime, places the shot relative to the player position it receives, and then hands off to the
 * base Weapon setup. Move defers to the base motion and adds a steady spin on top.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class MagiaSaturno : Weapon
    {
        /// <summary>
        /// Content is loaded here so each shot reuses the same textures; isActive stays false until
        /// StartUp runs.
        /// </summary>
        public MagiaSaturno(ContentManager cm)
        {
            LoadContent(cm);
            isActive = false;
        }

        private void LoadContent(ContentManager cm)
        {
            // The projectile sprite advances every 0.06 seconds and loops for as long as the shot
            // lives.
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SaturnMega"), 0.06f, true);
            bulletHitAnimation = Art.CommonBulletHitAnimation;
            bulletMissAnimation = Art.CommonBulletMissAnimation;

        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            name = 643;
            nameSound = 6; // magia

            hitPassableSoundInstance = WeaponAudioManager.ElecBulletHitSoundInstance;
            armourKind = 8;
            rotationDegree = 0;
            isAttachedToKandar = false;
            isMagicWeapon = true;
         isDrawOverAlpha = false;

            //settando il pos e la dir dello sparo
            kandarPos.X += 60;
            // The position is shifted before the offsets below are added. Every offset is 320/65,
            // so the shot starts at the original position plus (380, 85) whichever way the player
            // faces and whether or not they are ducking.
            kandarPos.Y += 20;
            isBackDrawToKandar = false;
            scale = 1.51f;
         isActive = true;
            speed = 0.01f;
            damage = 2;
         timeToLive = 5;
            // The lifetime rises from 5 to 8 when hasGiroscopio is set.
            if (hasGiroscopio) timeToLive = 8;
         isEnemyPassable = true;
         isEnemyBlockPassable = true;
         isWallPassable = true;
         isAttachedToKandar = true;
         isRotatingFollowingAim = false;
         isRotatingPerSe = false;
         mustDrawMissWhenEndsPath = false;
         mustPoison = false;
         mustFlame = false;
         mustBurn = false;
         mustFreeze = false;
         mustElectric = true;
         mustBleed = false;
         mustDrawMissWhenEndsTTL = false;
         // isAttachedToKandar was set to true just above, so these margins take the first operand
         // each time: -60, 120, -25 and 50.
         marginLeft = isAttachedToKandar ? -60f : -30;
         marginRight = isAttachedToKandar ? 120f : 30;
         marginTop = isAttachedToKandar ? -25f :-10f;
         marginBottom = isAttachedToKandar ? 50f :20.0f;
         mustDrawAdditive = true;

            offsetStartPosStandLeftX = 320;
            offsetStartPosStandLeftY = 65;
            offsetStartPosDuckLeftX = 320;
            offsetStartPosDuckLeftY = 65;
            offsetStartPosStandRightX = 320;
            offsetStartPosStandRightY = 65;
            offsetStartPosDuckRightX = 320;
            offsetStartPosDuckRightY = 65;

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
            // The base setup receives the shifted player position, not the computed shot position.
            base.StartUp(kandarPos);

        }

        private float rotationOnKandar = 0;

        public override void Move(float elapsed, Cinemation cine)
        {
            base.Move(elapsed,cine);
            // The spin grows by 0.1 per call regardless of elapsed, so how fast it turns follows
            // the frame rate.
            rotationDegree += 0.1f;

        }

    }
}
