/*
 * Ice dragon magic weapon: the constructor loads its textures once, and StartUp sets a new shot's
 * stats and flags before passing the start position to the base Weapon setup. The head, body and
 * tail animations are kept as separate fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    class DragoGhiaccio : Weapon
    {
        public Animation dragoTestaAnimation;
        public Animation dragoCorpoAnimation;
        public Animation dragoCodaAnimation;

        public DragoGhiaccio(ContentManager cm)
        {
            LoadContent(cm);
        }

        private void LoadContent(ContentManager cm)
        {
            dragoTestaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Drago_Testa"), .08f, false);
            dragoCorpoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Drago_Corpo"), .05f, false);
            dragoCodaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Drago_Coda"), .05f, false);
            // Loaded with the body texture, but every StartUp call replaces this with
            // dragoTestaAnimation, so a launched shot uses the head.
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Drago_Corpo"), .08f, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Ghiaccio_hit"), .05f, false);

            // The miss animation is shared from Art instead of being loaded here.
            bulletMissAnimation = Art.CommonBulletMissAnimation;
        }

        public override void StartUp(Vector2 posStart)
        {
            name = 12;
            armourKind = 3;
            nameSound = 5;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isBackDrawToKandar = false;
            isDrawOverAlpha = false;
            scale = 1.01f;
            isActive = true;


            speed = 18;
            damage = 2;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isRotatingFollowingAim = true;
            isWallPassable = true;


            // All fields are assigned before base.StartUp, which is called last.
            bulletAnimation = dragoTestaAnimation;
            mustDrawMissWhenEndsPath = false;

            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustBleed = false;

            mustDrawMissWhenEndsTTL = false;

            marginLeft = -32;
            marginRight = 64;
            marginTop = -32;
            marginBottom = 64;
            mustDrawAdditive = true;
            // Replaces the 1.01 assigned earlier, so 1.5 is the scale when base.StartUp runs.
            scale = 1.5f;

            base.StartUp(posStart);
        }
    }
}
