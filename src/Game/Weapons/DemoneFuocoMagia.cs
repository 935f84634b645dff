using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class DemoneFuocoMagia : Weapon
    {
        public DemoneFuocoMagia(ContentManager cm)
        {
            LoadContent(cm);
            isActive = false;
        }
        private void LoadContent(ContentManager cm)
        {
            //Attack
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FIRE_Demone"), (float)0.12, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.05f, false);
            bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/hit_miss_normal"), 0.05f, false);
        }
        //STARTUP
        public override void StartUp(Vector2 kandarPos, int armourWear,int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            name = (int)Armi.MAGIA_FIRE_DEMONE;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isDrawOverAlpha = false;
            isBackDrawToKandar = false;
            scale = (float)1.01;

            //Base Characteristic
            sprite.FrameIndex = 0;
            isActive = true;
            speed = 10f;
            damage = 5f;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            isRotatingFollowingAim = false;
            mustDrawMissWhenEndsPath = false; 
            
            mustPoison = false;
            mustFlame = true;
            mustFreeze = false;
            mustElectric = false;
            mustBurn = true;
            mustBleed = false;
            
            mustDrawMissWhenEndsTTL = false;

            offsetStartPosStandLeftX = 30;
            offsetStartPosStandLeftY = 20;

            offsetStartPosDuckLeftX = 30;
            offsetStartPosDuckLeftY = 20;

            offsetStartPosStandRightX = 30;
            offsetStartPosStandRightY = 0;

            offsetStartPosDuckRightX = 30;
            offsetStartPosDuckRightY = 0;
            //Local Characteristic
            mustDrawAdditive = true;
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

            //first hit frame
            firstHitFrame = 0;

            marginLeft = -64;
            marginRight = 128;
            marginTop = -64;
            marginBottom = 128;
            
            base.StartUp(position);
            //AFTER BASE OPERATIONS
            TraiettoriaH = new Vector2(0, -800);
            loadTraiettoria(TraiettoriaH, facing, VerticalShotDir);
        }
    }
}
