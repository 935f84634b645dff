/*
 * Spawns an ice projectile next to the character and gives it a randomised trajectory. The
 * constructor loads the art and leaves the weapon inactive until StartUp runs. StartUp sets the
 * shared Weapon fields and picks a start point from the facing sign. It calls the base StartUp,
 * then rolls the trajectory from one Random shared by all instances, and finally hands the
 * trajectory to loadTraiettoria.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Cast_Of_The_Seven_Godsends
{   
    class MazzafrustoGhiaccioEsploso : Weapon
    {
        public MazzafrustoGhiaccioEsploso(ContentManager cm)
        {
            LoadContent(cm);
            this.isActive = false;
        }
        void LoadContent(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/MazzaFrusto_Ghiaccio"), 0.08f, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Ghiaccio_hit"), 0.05f, false);
            bulletMissAnimation = Art.CommonBulletMissAnimation;            
        }

        /// <summary>
        /// Static so every instance draws from one sequence; separate Random objects created at the
        /// same moment could produce the same rolls.
        /// </summary>
        static Random n = new Random();


        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            this.name = 83;
            this.isAttachedToKandar = false;
            this.isMagicWeapon = false;
            this.isDrawOverAlpha = false;
            this.isBackDrawToKandar = true;
            this.scale = 0.5f;
            // Resets the sprite to its first frame so a reused instance does not resume a finished
            // animation.
            this.sprite.FrameIndex = 0;
            this.isActive = true;
            this.speed = 25f;
            this.damage = 2f;
            this.isEnemyPassable = true;
            this.isEnemyBlockPassable = false;
            this.isRotatingFollowingAim = true;
            this.mustGoOverGround = 0;
            this.feelsGravity = false;
            this.mustDrawMissWhenEndsPath = false;
            this.mustPoison = false;
            this.mustFlame = false;
            this.mustFreeze = false;
            this.mustElectric = false;
            this.mustBurn = false;
            this.mustBleed = false;
            this.mustDrawMissWhenEndsTTL = false;

            this.offsetStartPosStandLeftX = 105;
            this.offsetStartPosStandLeftY = 20;
            this.offsetStartPosDuckLeftX = 105;
            this.offsetStartPosDuckLeftY = 20;
            this.offsetStartPosStandRightX = 15;
            this.offsetStartPosStandRightY = 0;
            this.offsetStartPosDuckRightX = 15;
            this.offsetStartPosDuckRightY = 0;
            this.timeToLive = 1f;

            this.mustDrawAdditive = false;

            // This later assignment overrides the true set above, so the projectile ends up not
            // drawn behind the character.
            this.isBackDrawToKandar = false;

            // A negative facing takes the Right offsets, anything else the Left ones; duck offsets
            // equal stand offsets here, so ducking changes nothing, e.g. kandarPos (200,300) gives
            // (215,300) for facing -1 and (305,320) for facing 1.
            if (facing < 0)
            {
                position.X = kandarPos.X + this.offsetStartPosStandRightX;
                position.Y = kandarPos.Y + this.offsetStartPosStandRightY;

                if (isDucking)
                {
                    position.X = kandarPos.X + this.offsetStartPosDuckRightX;
                    position.Y = kandarPos.Y + this.offsetStartPosDuckRightY;
                }
            }
            else
            {
                position.X = kandarPos.X + this.offsetStartPosStandLeftX;
                position.Y = kandarPos.Y + this.offsetStartPosStandLeftY;

                if (isDucking)
                {
                    position.X = kandarPos.X + this.offsetStartPosDuckLeftX;
                    position.Y = kandarPos.Y + this.offsetStartPosDuckLeftY;
                }
            }

            this.firstHitFrame = 0;
            this.marginLeft = 0f;
            this.marginRight = 64f;
            this.marginTop = 0f;
            this.marginBottom = 64f;

            // The base receives the position before the vertical-shot shift below, so that shift
            // only reaches the local field.
            base.StartUp(position);

            // Next excludes its upper bound, so X falls in -400..399, and the negated Y in
            // -499..100.
            TraiettoriaH.X = n.Next(-400, 400);            
            TraiettoriaH.Y = n.Next(-100, 500) * -1;            

            // For a vertical shot, Y is rerolled as -100..499 times the direction, e.g. direction
            // -1 gives -499..100.
            if (verticalShotDirection != 0)
            {
                position.X -= 100;
                TraiettoriaH.Y = n.Next(-100, 500) * verticalShotDirection;
            }

            // Passes VerticalShotDir, a separate parameter from the verticalShotDirection tested
            // above.
            loadTraiettoria(TraiettoriaH, facing, VerticalShotDir);
        }
    }
}
