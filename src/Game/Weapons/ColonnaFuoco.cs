using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class ColonnaFuoco : Weapon
    {
        //Creature Attack Animations
        public Animation colonnaCimaAnimation;
        public Animation colonnaCorpoAnimation;
        public Animation colonnaFondoAnimation;

        public ColonnaFuoco(ContentManager cm)
        {
            LoadContent(cm);
        }
        private void LoadContent(ContentManager cm)
        {
            //Attack
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FIRE_Arco"), 0.09f, true);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.05f, false);
            bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/hit_miss_normal"), 0.05f, false);
        }
        public override void StartUp(Vector2 posStart)
        {
            isAttachedToKandar = false;
            name = (int)Armi.MAGIA_FIRE_COLONNA;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isActive = true;
            speed = 16f;
            damage = 5f;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            isRotatingFollowingAim = false;
            mustDrawMissWhenEndsPath = false; 
            mustPoison = false;
            mustFlame = true;
            mustFreeze = false;
            mustElectric = false;
            mustBurn = true;
            mustBleed = false;

            mustDrawMissWhenEndsTTL = false;
            mustGoOverGround = 0;

            marginLeft = -32;
            marginRight = 64;
            marginTop = -64;
            marginBottom = 128;

            //attributi locali
            mustDrawAdditive = true;
            isBackDrawToKandar = false;

            scale = (float)1.01;

            //base
            base.StartUp(posStart);
        }
    }
}
