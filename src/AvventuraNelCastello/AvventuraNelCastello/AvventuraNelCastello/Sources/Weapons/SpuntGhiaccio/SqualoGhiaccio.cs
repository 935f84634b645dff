/*
 * Ice shark magic projectile fired from the player. The constructor loads five animations and
 * leaves the bullet inactive. StartUp activates it, places it beside the player and gives it a
 * horizontal trajectory. It passes through walls and enemies, deals 4 damage at speed 10, freezes
 * what it hits and rotates to follow its aim. Two looping spray animations are kept in the
 * fuocoAnimation and pianteAnimation fields.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class SqualoGhiaccio : Weapon
    {
        #region Constructor
        /// <summary>
        /// Constructor. Loads the graphics content.
        /// </summary>
        public SqualoGhiaccio(ContentManager cm)
            : base() 
        {
            LoadContent(cm);
            // The bullet stays inactive until StartUp sets isActive.
            isActive = false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Loads the graphics content.
        /// </summary>
        private void LoadContent(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Squalo"), 0.16f, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Ghiaccio_hit"), 0.05f, false);
            // The miss slot reuses the common hit animation.
            bulletMissAnimation = Art.CommonBulletHitAnimation;       
            fuocoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Squalo_Spruzzo1"), 0.05f, true);
            pianteAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Squalo_Spruzzo2"), 0.07f, true);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Activates the bullet from the given position.
        /// </summary>
        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {            
            name = 10;
            armourKind = 3;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isBackDrawToKandar = false;
            scale = 1.01f;
            sprite.FrameIndex = 0;
            isActive = true;
            speed = 10;
            damage = 4;
            isEnemyPassable = true; isBouncing = false;
            isEnemyBlockPassable = true;
            isWallPassable = true; 
            isRotatingFollowingAim = true;
            mustDrawMissWhenEndsPath = false;
            mustPoison = false; mustFlame = false; mustFreeze = true; mustElectric = false; mustBleed = false; mustBurn = false;
            mustDrawMissWhenEndsTTL = false;
            
            offsetStartPosStandLeftX = 105; offsetStartPosStandLeftY = 20;
            offsetStartPosDuckLeftX = 105; offsetStartPosDuckLeftY = 20;
            offsetStartPosStandRightX = 15; offsetStartPosStandRightY = 0;
            offsetStartPosDuckRightX = 15; offsetStartPosDuckRightY = 0; 
            mustDrawAdditive = true;

            isBackDrawToKandar = false;
            // A facing below zero uses the Right offsets (15, 0); any other facing uses the Left
            // ones (105, 20). Example: a player at (200, 300) gives (215, 300) or (305, 320). The
            // duck offsets equal the stand ones, so ducking does not change the start.
            if (facing < 0)
            {
                position.X = kandarPos.X + offsetStartPosStandRightX;
                position.Y = kandarPos.Y + offsetStartPosStandRightY;
                if (isDucking) { position.X = kandarPos.X + offsetStartPosDuckRightX; position.Y = kandarPos.Y + offsetStartPosDuckRightY; }

            }
            else
            {
                position.X = kandarPos.X + offsetStartPosStandLeftX;
                position.Y = kandarPos.Y + offsetStartPosStandLeftY;
                if (isDucking) { position.X = kandarPos.X + offsetStartPosDuckLeftX; position.Y = kandarPos.Y + offsetStartPosDuckLeftY; }
            }
          
            firstHitFrame = 0;

            marginLeft = -32;
            marginRight = 128;
            marginTop = -32;
            marginBottom = 128;

            // base.StartUp receives the position just computed, after all fields are set.
            base.StartUp(position);
            // The horizontal target (1000, 0) is set after base.StartUp. loadTraiettoria then
            // builds the path from it, facing and VerticalShotDir.
            TraiettoriaH.X = 1000;
            TraiettoriaH.Y = 0;
           
            loadTraiettoria(TraiettoriaH, facing, VerticalShotDir);         
        }
        #endregion
    }
}
