/*
 * Builds an ice-magic weapon whose constructor loads its animations and leaves it inactive.
 * StartUp then sets the inherited fields for a ground-following projectile that feels gravity and
 * passes walls and enemies. StartUp reads the animations filled by LoadContent, so it relies on
 * construction having run. It places the spawn point from kandarPos, facing and ducking, hands
 * that point to the base StartUp, and finally loads the trajectory for the given facing.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Cast_Of_The_Seven_Godsends
{
    class YetiMagico : Weapon
    {
        /// <summary>
        /// StartUp assigns these to bulletAnimation and bulletAnimation2, so the birth animation
        /// plays first and the walking one follows.
        /// </summary>
        public Animation yetiAnimation;
        public Animation yetiWalkAnimation;

        /// <summary>
        /// Leaves the weapon inactive, so it stays idle until StartUp sets isActive true.
        /// </summary>
        public YetiMagico(ContentManager cm)
        {
            LoadContent(cm);
            this.isActive = false;
        }
        void LoadContent(ContentManager cm)
        {
            this.yetiAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Yeti_Born"), 0.06f, false);
            this.yetiWalkAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Yeti_Walk"), 0.13f, true);
            // The hit and melt animations go into inherited fields, and StartUp also uses the melt
            // animation to size the origin.
            this.bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Ghiaccio_hit"), 0.05f, false);
            this.bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Yeti_Scioglie"), 0.05f, false);
        }
        public override void StartUp
		(
			Vector2 kandarPos, 
			int armourWear,
			int facing,
			bool isDucking,
			int verticalShotDirection,
			int VerticalShotDir,
			bool hasGiroscopio,
			ref List<Vector2> traiettoriaLoadedH,
			ref List<Vector2> traiettoriaLoadedD
		)
		{
            this.name = (int)(Weapon.Name.YETI_ASFALTATORE);
            this.armourKind = (int)Weapon.AkName.SAFETY;
            this.nameSound = 5;

            this.isAttachedToKandar = false;
            this.isMagicWeapon = true;
            // kandarPos is a struct copy, so this 60-pixel shift only moves the spawn point: with
            // kandarPos.X at 200, the base becomes 260 before the facing offset is added.
            kandarPos.X += 60;
            this.isBackDrawToKandar = true;
            this.isDrawOverAlpha = false;
            this.feelsGravity = true;
            this.mustGoOverGround = (int)Giant_Obstacle.OverType.FOLLOW_LEFT_FOOT;
            this.distanceToKeepOverGround = 120;
            this.margintToKeepGroundUp = 60f;
            this.margintToKeepGroundDown = 60f;
            this.marginToKeepLeftFootFollowGroundUp = 120f;
            this.marginToKeepLeftFootFollowGroundDown = 120f;
            this.velocityY = 0;
            this.isBouncing = false;
            this.scale = 1.25f;
            this.isActive = true;
            this.speed = 5;
            this.damage = 5;
            this.timeToLive = 8;
            this.isEnemyPassable = true;
            this.isEnemyBlockPassable = true;
            this.isWallPassable = true;
            this.isRotatingFollowingAim = false;
            // Set on every call, so each StartUp begins with the birth animation followed by the
            // walk.
            this.bulletAnimation = this.yetiAnimation;
            this.bulletAnimation2 = this.yetiWalkAnimation;
            // Both axes use half the melt animation's frame width, so a 200-pixel frame gives an
            // origin of (100, 100).
            this.origin.X = this.bulletMissAnimation.FrameWidth / 2;
            this.origin.Y = this.bulletMissAnimation.FrameWidth / 2;

            this.marginLeft = -52;
            this.marginRight = 84;
            this.marginTop = -108;
            this.marginBottom = 236;
            this.mustDrawAdditive = false;
            this.mustDrawMissWhenEndsPath = true;

            // All status effects are off, and the melt animation shows whether the path ends or
            // timeToLive runs out.
            this.mustPoison = false;
            this.mustFlame = false;
            this.mustFreeze = false;
            this.mustElectric = false;
            this.mustBurn = false;
            this.mustBleed = false;
            this.mustDrawMissWhenEndsTTL = true;

            // Negative facing picks the Right offsets and zero or positive picks the Left ones;
            // ducking then replaces both coordinates, so facing -1 while ducking gives kandarPos.X
            // + 60 + offsetStartPosDuckRightX.
            if (facing < 0)
            {
                this.position.X = kandarPos.X + this.offsetStartPosStandRightX;
                this.position.Y = kandarPos.Y + this.offsetStartPosStandRightY;
                if (isDucking)
                {
                    this.position.X = kandarPos.X + this.offsetStartPosDuckRightX;
                    this.position.Y = kandarPos.Y + this.offsetStartPosDuckRightY;
                }
            }
            else
            {
                this.position.X = kandarPos.X + this.offsetStartPosStandLeftX;
                this.position.Y = kandarPos.Y + this.offsetStartPosStandLeftY;
                if (isDucking)
                {
                    this.position.X = kandarPos.X + this.offsetStartPosDuckLeftX;
                    this.position.Y = kandarPos.Y + this.offsetStartPosDuckLeftY;
                }
            }

            this.verticalDirection = verticalShotDirection;

            // Runs after the position is set, so the base receives the computed spawn point.
            base.StartUp(this.Position);

            // Cleared after the base call, so this value holds whatever the base assigns.
            this.wantsToKeepDistance = false;

            // Loads the path from the horizontal list, passed by reference together with facing.
            this.loadTraiettoria(ref traiettoriaLoadedH, facing);
        }
    }
}
