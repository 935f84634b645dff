/*
 * Ice spike magic projectile. The constructor loads its animations, and StartUp fills in every
 * behaviour field before handing the start position to the base Weapon.StartUp. The spike passes
 * through walls, enemies and enemy blocks, ignores gravity, applies no status effect, and lasts
 * 1.2 seconds with 10 damage.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class SpuntoneGhiaccio : Weapon
    {
        #region Constructor
        /// <summary>
        /// Constructor. Loads the graphics content.
        /// </summary>
        public SpuntoneGhiaccio(ContentManager cm) : base()
        {         
            LoadContent(cm);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Loads the graphics content.
        /// </summary>
        private void LoadContent(ContentManager cm)
        {        
            // The spike and hit animations do not loop. The miss animation is the shared common
            // one rather than a texture loaded for this weapon.
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Spuntone"), 0.09f, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Ghiaccio_hit"), 0.05f, false);
            bulletMissAnimation = Art.CommonBulletMissAnimation;          
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Activates the bullet from the given position.
        /// </summary>
        public override void StartUp(Vector2 posStart)
        {
            // All margins and ground-keeping distances are set before base.StartUp activates the
            // bullet at posStart.
            marginTop = -80;
            marginBottom = 200;
            marginLeft = -20;
            marginRight = 60;           
            name = 11;
            armourKind = 3;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isBackDrawToKandar = true;
            isDrawOverAlpha = false;
            isAttachedToKandar = false;
            isBouncing = false;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;          
            mustDrawMissWhenEndsPath = false;
            // Every status effect flag is cleared, so a hit deals only the plain damage set below.
            mustPoison = false; mustFlame = false; mustFreeze = false; mustElectric = false; mustBleed = false; mustBurn = false;
            mustDrawMissWhenEndsTTL = false;
            mustGoOverGround = 1;
            feelsGravity = false;
            distanceToKeepOverGround = 100;
            margintToKeepGroundUp = 200;
            margintToKeepGroundDown = 200;
            marginToKeepLeftFootFollowGroundUp = 200;
            marginToKeepLeftFootFollowGroundDown = 200;
            damage = 10;
            timeToLive = 1.2f;
            mustDrawAdditive = true;
            base.StartUp(posStart);
        }
        #endregion
    }
}
