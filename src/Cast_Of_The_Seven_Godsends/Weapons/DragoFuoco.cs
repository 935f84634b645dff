/*
 * Sets up one piece of the fire dragon. The constructor loads the tail, body and head animations
 * once. StartUp(posStart) fills every shot setting and then hands the start point to base.StartUp.
 * Unlike the weapons fired from Kandar's hand, it takes a ready position instead of working one
 * out from facing, and it loads no path itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    // The fire dragon magic (Armi.MAGIA_FIRE_DRAGO): 18 pieces (tail, body, head) following one path one after the other.
    class DragoFuoco : Weapon
    {
        /// <summary>
        /// All three animations loop at 0.08 s per frame, but the constructor makes only the body
        /// one the bulletAnimation.
        /// </summary>
        public Animation dragoCodaAnimation;
        public Animation dragoCorpoAnimation;
        public Animation dragoTestaAnimation;

        public DragoFuoco(ContentManager cm)
        {
            dragoCodaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FIRE_Drago_Coda"), 0.08f, true);
            dragoCorpoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FIRE_Drago_Corpo"), 0.08f, true);
            dragoTestaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FIRE_Drago_Testa"), 0.08f, true);
            bulletAnimation = dragoCorpoAnimation;
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.05f, false);
            bulletMissAnimation = Art.EmptyAnimation;
        }

        public override void StartUp(Vector2 posStart)
        {
            name = (int)Armi.MAGIA_FIRE_DRAGO;
            nameSound = (int)WeaponAudioData.Fuoco;
            // The armour kind is fixed at 3 instead of coming from the wearer, because this
            // StartUp overload has no armourWear parameter.
            armourKind = 3;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isBackDrawToKandar = false;
            isDrawOverAlpha = false;
            mustDrawAdditive = true;
            isActive = true;
            scale = 1.01f;
            speed = 18;
            acceleration = 0;
            timeToLive = 0;
            damage = 4;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            isRotatingFollowingAim = true;
            isRotatingPerSe = false;
            isBouncing = false;
            mustFlame = true;
            // Both flame and burn are switched on here, and the other four effect flags are
            // cleared on the next line.
            mustBurn = true;
            mustPoison = mustFreeze = mustElectric = mustBleed = false;
            mustDrawMissWhenEndsPath = false;
            mustDrawMissWhenEndsTTL = false;
            marginLeft = -48;
            marginTop = -48;
            marginRight = 96;
            marginBottom = 96;
            // Called last, after every field above is assigned.
            base.StartUp(posStart);
        }
    }
}
