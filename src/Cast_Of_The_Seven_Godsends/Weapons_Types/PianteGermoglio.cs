/*
 * Defines a sprout that grows at a start point chosen by the caller and follows the ground
 * (mustGoOverGround 1, distanceToKeepOverGround 70). It deals damage 2.5 over a short timeToLive
 * of 0.8. Unlike the other weapons here, it overrides the single-argument StartUp(Vector2), so the
 * caller passes the position directly rather than Kandar's state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Cast_Of_The_Seven_Godsends
{
    class PiantaGermoglio : Weapon
    {
        public PiantaGermoglio(ContentManager cm)
        {
            LoadContent(cm);
        }
        private void LoadContent(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/GermoglioCresce"), 0.12f, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PlantBulletExplode"), 0.05f, false);
            bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/hit_miss_normal"), 0.05f, false);
        }

        public override void StartUp(Vector2 posStart)
        {
            // firstHitFrame is 1 here, where the other weapons shown use 0.
            firstHitFrame = 1;
            isAttachedToKandar = false;
            isMagicWeapon = false;
            marginTop = -75;
            marginBottom = 140;
            marginLeft = -30;
            marginRight = 35;

            isBackDrawToKandar = true;
            isDrawOverAlpha = false;

            mustGoOverGround = 1;
            isWallPassable = true;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            mustDrawMissWhenEndsPath = false;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustBurn = false;
            mustBleed = false;
            mustDrawMissWhenEndsTTL = false;
            isBouncing = false;

            name = 82;

            // All four ground-follow margins are 100, so the upward and downward tolerances are
            // equal. The plant turret, by contrast, uses 50 up and 200 down.
            distanceToKeepOverGround = 70f;
            margintToKeepGroundUp = 100f;
            margintToKeepGroundDown = 100f;
            marginToKeepLeftFootFollowGroundUp = 100f;
            marginToKeepLeftFootFollowGroundDown = 100;
            damage = 2.5f;
            scale = 1.2f;
            timeToLive = 0.80f;
            mustDrawAdditive = false;
            // posStart is forwarded unchanged, with no offset applied.
            base.StartUp(posStart);
            

        }    
    }
}
