/*
 * Sets up a fire-sword burst weapon that launches a short-lived flame from Kandar's position. The
 * constructor loads the flame and hit animations and leaves the weapon inactive. Each shot then
 * calls StartUp, which resets every behaviour flag, picks the spawn point from facing and ducking,
 * and passes it to the base StartUp. It then loads a fixed trajectory. The miss animation comes
 * from Art instead of being loaded here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class FuocoSpadaEsploso: Weapon
    {
        /// <summary>
        /// Loads the animations once per instance; the weapon stays inactive until StartUp marks it
        /// active.
        /// </summary>
        public FuocoSpadaEsploso(ContentManager cm){
            LoadContent(cm);
            isActive = false;
        }

        void LoadContent(ContentManager cm){
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/FiammataSword"), 0.04f, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.08f, false);
            bulletMissAnimation = Art.CommonBulletMissAnimation;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, Boolean isDucking, int verticalShotDirection, int VerticalShotDir, Boolean hasGiroscopio,
                                ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD){
        
            name = (int)Armi.FUOCO_SPADA_ESPLOSO;
            nameSound = (int)WeaponAudioData.Fuoco;

            armourKind = armourWear;
            isAttachedToKandar = false;
            isMagicWeapon = false;
            isDrawOverAlpha = false;
            isBackDrawToKandar = true;
            scale = 1.01f;
            sprite.FrameIndex = 0;
            isActive = true;
            speed = 0.01f;
            damage = 1f;
            isEnemyPassable = true;
            isEnemyBlockPassable = false;
            isWallPassable = true;
            isBouncing = false;
            isRotatingFollowingAim = false;
            isRotatingPerSe = false;
            mustDrawMissWhenEndsPath = false;
            mustPoison = false;
            // Flame and burn effects are on, and the flame passes through enemies and walls until
            // its 0.4 time to live runs out.
            mustFlame = true;
            mustFreeze = false;
            mustElectric = false;
            mustBurn = true;
            mustBleed = false;
            mustDrawMissWhenEndsTTL = false;
            timeToLive = 0.4f;

            offsetStartPosStandLeftX = 25f;
            offsetStartPosStandLeftY = 0f;
            offsetStartPosDuckLeftX = 25f;
            offsetStartPosDuckLeftY = 0f;
            offsetStartPosStandRightX = 15f;
            offsetStartPosStandRightY = 0f;
            offsetStartPosDuckRightX = 15f;
            offsetStartPosDuckRightY = 0f;
            mustDrawAdditive = false;
            isBackDrawToKandar = false;

            // A negative facing uses the Right offsets, otherwise the Left ones: kandarPos.X = 100
            // gives X = 115 for facing -1 and X = 125 for facing 1. The ducking offsets equal the
            // standing ones, so ducking leaves the spawn point unchanged.
            if (facing < 0) {
                position.X = kandarPos.X + offsetStartPosStandRightX;
                position.Y = kandarPos.Y + offsetStartPosStandRightY;

                if (isDucking) {
                    position.X = kandarPos.X + offsetStartPosDuckRightX;
                    position.Y = kandarPos.Y + offsetStartPosDuckRightY;
                }
            } else {
                position.X = kandarPos.X + offsetStartPosStandLeftX;
                position.Y = kandarPos.Y + offsetStartPosStandLeftY;

                if (isDucking) {
                    position.X = kandarPos.X + offsetStartPosDuckLeftX;
                    position.Y = kandarPos.Y + offsetStartPosDuckLeftY;
                }
            }

            firstHitFrame = 0;
            marginLeft = -60;
            marginRight = 120;
            marginTop = -60;
            marginBottom = 120;

            // The base setup receives the position computed above, so the offsets must be applied
            // before this call.
            base.StartUp(position);

                // A fixed vector of 1 along X and -10 along Y is loaded as the path, whatever the
                // facing.
                TraiettoriaH.X = 1.0f;
                TraiettoriaH.Y = -10.0f;

                loadTraiettoria(TraiettoriaH, 1, 0);



            origin.X = 64;
            origin.Y = 64;

        }   
        
        static Random n = new Random();
    }
}
