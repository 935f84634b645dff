/*
 * Sets up a poison-magic tentacle projectile. It holds two animations of its own, a one-shot head
 * and a looping body, and takes its hit and miss animations from Art. StartUp makes the head the
 * bullet animation, sets damage, speed, poison and pass-through flags, then calls Weapon.StartUp.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class TentacoliMagici : Weapon
    {
        /// <summary>
        /// Both are loaded once per instance in LoadContent and stay public on the object.
        /// </summary>
        public Animation tentacoloTestaAnimation;
        public Animation tentacoloCorpoAnimation;

        public TentacoliMagici(ContentManager cm)
        {
            LoadContent(cm);
        }

        private void LoadContent(ContentManager cm)
        {
            // The head plays once at 0.12 s per frame, and the body loops at 0.06 s per frame.
            tentacoloTestaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_Piaghe_Tentacoli_Testa"), 0.12f, false);
            tentacoloCorpoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIAGHE_Tentacoli"), 0.06f, true);
            // These come from Art instead of being loaded from content here.
            bulletHitAnimation = Art.PoisonAnimation;
            bulletMissAnimation = Art.CommonBulletMissAnimation;
        }

        public override void StartUp(Vector2 posStart)
        {
            name = (int)Armi.MAGIA_PIAGHE_TENTACOLI;
            
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isDrawOverAlpha = false;
            isBackDrawToKandar = true;
            scale = 1.01f;
            isActive = true;
            speed = 10;
            damage = 6;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            isRotatingFollowingAim = true;
            mustDrawMissWhenEndsPath = false;
            mustPoison = true;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustBurn = false;
            mustBleed = false;
            mustDrawMissWhenEndsTTL = false;
            isBouncing = false;
            // bulletAnimation is pointed at the head animation on every StartUp, so the projectile
            // starts with the head animation.
            bulletAnimation = tentacoloTestaAnimation;

            marginLeft = -32;
            marginRight = 64;
            marginTop = -32;
            marginBottom = 64;

            // mustDrawAdditive is set before base.StartUp, so the base call sees false; the fire
            // weapon sets it only afterwards.
            mustDrawAdditive = false;
            base.StartUp(posStart);
        }
    }
}
