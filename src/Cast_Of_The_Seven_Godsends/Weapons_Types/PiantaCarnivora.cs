/*
 * Places a stationary plant turret just ahead of Kandar, with timeToLive 5, or 8 when
 * hasGiroscopio is set. StartUp shifts its copy of kandarPos by facing and sets ground-following
 * and collision values. For negative facing it also changes the margins and origin, then passes
 * the shifted point to base.StartUp. On every StartUp the two public animations are put into
 * bulletAnimation and bulletAnimation2.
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
    class PiantaCarnivora : Weapon
    {
        /// <summary>
        /// Loaded once in the constructor and reassigned to bulletAnimation and bulletAnimation2 on
        /// every StartUp.
        /// </summary>
        public Animation piantaAnimation;
        public Animation piantaBreathAnimation;
        public PiantaCarnivora(ContentManager cm)
        {
            LoadContent(cm);
            isActive = false;
        }
        private void LoadContent(ContentManager cm)
        {
            piantaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIANTE_Torretta"), 0.06f, false);
            piantaBreathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIANTE_Torretta_Shot"), 0.1f, true);
            bulletHitAnimation = Art.CommonBulletHitAnimation;
            bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIANTE_Torretta_Miss"), 0.05f, false);
        }
        public override void StartUp(Vector2 kandarPos, int armourWear, int fac, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            name = 41;
            // facing is stored from fac first, so the margin check further down reads this shot's
            // direction.
            facing = fac;
            isAttachedToKandar = false;
            isMagicWeapon = true;

            isBackDrawToKandar = true;
            isDrawOverAlpha = false;

            // kandarPos is a Vector2 struct passed by value, so these shifts change only the local
            // copy. Only fac equal to 1 adds 130; any other value subtracts 20, and Y always drops
            // by 10. Example: (500, 300) becomes (630, 290) with fac 1 and (480, 290) with fac -1.
            if (fac == 1)
                kandarPos.X = kandarPos.X + 130f;
            else
                kandarPos.X = kandarPos.X - 20f;

            kandarPos.Y = kandarPos.Y - 10f;

            scale = 1f;
            isActive = true;

            speed = 0f;
            damage = 3f;
            timeToLive = 5f;
            if(hasGiroscopio)
                timeToLive = 8f;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            mustDrawMissWhenEndsPath = true;
            mustGoOverGround = 3;
            // prevMovX, prevMovY and savedGroundZoll are cleared so that values left by an earlier
            // StartUp of this instance are not reused.
            prevMovX = 0f;
            prevMovY = 0f;
            savedGroundZoll = null;
            distanceToKeepOverGround = 146f;
            margintToKeepGroundUp = 50f;
            margintToKeepGroundDown =200f;
            marginToKeepLeftFootFollowGroundUp = 50f;
            marginToKeepLeftFootFollowGroundDown = 200f;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustDrawMissWhenEndsTTL = true;
            isBouncing = false;
            isRotatingFollowingAim = false;
            origin.X = 50f;
            origin.Y = 200f;

            bulletAnimation = piantaAnimation;
            bulletAnimation2 = piantaBreathAnimation;

            marginLeft = -85f;
            marginRight = 30f;
            marginTop = -40f;
            marginBottom =190f;
            // For negative facing the left margin becomes 65 instead of -85 and origin.X becomes
            // 200 instead of 50. The other margins stay as set above.
            if(facing < 0)
            {
                marginLeft = 65f;
                origin.X = 200f;
            }
            mustDrawAdditive = false;
            base.StartUp(kandarPos);
        }


        
    }
}
