/*
 * Sets up one insect swarm. The constructor loads the looping swarm animation and the insect hit
 * animation once. StartUp(posStart) fills the shot settings, with a fixed armour kind of 2, and
 * then passes the ready start point to base.StartUp.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    // The insect swarm magic (Armi.MAGIA_PIAGHE_INSETTI): five swarms swoop down across the screen.
    class SciameInsetti : Weapon
    {
        public Animation sciameBackAnimation;

        public SciameInsetti(ContentManager cm)
        {
            sciameBackAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIAGHE_Sciame"), 0.06f, true);
            bulletAnimation = sciameBackAnimation;
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Insetti_Hit"), 0.08f, false);
            bulletMissAnimation = Art.EmptyAnimation;
        }

        public override void StartUp(Vector2 posStart)
        {
            name = (int)Armi.MAGIA_PIAGHE_INSETTI;
            nameSound = (int)WeaponAudioData.Piaghe;
            armourKind = 2;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isBackDrawToKandar = false;
            isDrawOverAlpha = false;
            mustDrawAdditive = false;
            isActive = true;
            scale = 1.01f;
            // speed is not assigned in this StartUp, so a swarm keeps the speed value the object
            // already holds.
            acceleration = 0;
            damage = 3;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            isRotatingFollowingAim = true;
            isRotatingPerSe = false;
            isBouncing = false;
            // Poison is the only effect switched on, and the other five flags are cleared in one
            // chained assignment.
            mustPoison = true;
            mustFlame = mustFreeze = mustElectric = mustBleed = mustBurn = false;
            mustDrawMissWhenEndsPath = false;
            mustDrawMissWhenEndsTTL = false;
            marginLeft = -100;
            marginTop = -100;
            marginRight = 200;
            marginBottom = 200;
            // Called last, after every field above is set.
            base.StartUp(posStart);
        }
    }
}
