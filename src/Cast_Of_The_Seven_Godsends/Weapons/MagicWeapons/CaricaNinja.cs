/*
 * A wind magic projectile that loads its animations when constructed. StartUp configures it as a
 * damage-2 shot that passes through enemies and walls and rotates with the aim. Move then speeds
 * it up on every call, and it shows a fade-out animation when its path ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class CaricaNinja : Weapon
    {
        public Animation attack1Animation;
        public Animation attack2Animation;
        public Animation attack3Animation;
        public Animation attack4Animation;
        public Animation attackSu1Animation;
        public Animation attackSu2Animation;

        public CaricaNinja(ContentManager cm)
        {
            LoadContent(cm);
        }

        private void LoadContent(ContentManager cm)
        {
            // Only this looping animation becomes the bullet image in StartUp; the other attack
            // animations are only loaded into public fields.
            attack1Animation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_WIND_Ninja"), 0.04f, true);
            attack2Animation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/VentoSpadaAttack2"), 0.04f, false);
            attack3Animation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/VentoSpadaAttack3"), 0.05f, false);
            attack4Animation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/VentoSpadaAttack4"), 0.06f, false);
            attackSu1Animation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/VentoSpadaUpAttack"), 0.16f, false);
            attackSu2Animation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/VentoSpadaUpAttack2"), 0.16f, false);
            // Takes the common hit animation from Art instead of loading its own texture.
            bulletHitAnimation = Art.CommonBulletHitAnimation;
            bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/ninjaFadeOut"), 0.05f, false);
        }

        public override void StartUp(Vector2 posStart)
        {
            // Every field is assigned before base.StartUp, so reusing an instance starts from the
            // same settings.
            name = 50;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isDrawOverAlpha = true;
            isBackDrawToKandar = false;
            scale = 1.01f;
            isActive = true;
            speed = 10f;

            // Diavoletto shows damage 2 as "-20", and it is enough to kill that one-hit-point
            // enemy.
            damage = 2;

            // Being enemy-passable, the shot keeps flying after a hit, and Diavoletto plays
            // hitPassableSoundInstance for it instead of PlayHitSound; this class never sets that
            // sound itself.
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            isRotatingFollowingAim = true;
            mustDrawMissWhenEndsPath = true;

            mustFreeze = false;
            mustFlame = false;
            mustBurn = false;
            mustBleed = false;
            mustElectric = false;
            mustPoison = false;
            
            mustDrawMissWhenEndsTTL = false;
            isBouncing = false;

            bulletAnimation = attack1Animation;
            // An alpha of 200 draws the shot slightly see-through.
            color = new Color(255, 255, 255, 200);
            marginLeft = -32;
            marginRight = 64;
            marginTop = -52;
            marginBottom = 128;
            mustDrawAdditive = false;
            base.StartUp(posStart);
        }

        /// <summary>
        /// Speed is raised after base.Move, so each step uses the previous speed. Starting from 10,
        /// it reaches 30 after 40 calls.
        /// </summary>
        public override void Move(float elapsed, Cinemation cine)
        {
            base.Move(elapsed, cine);
            speed += 0.5f;
        }
    }
}
