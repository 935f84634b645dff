/*
 * Sets up a fire-magic projectile. The constructor loads a looping flight animation plus one-shot
 * hit and miss animations. StartUp fills in damage, speed, the fire and burn effects and the
 * pass-through flags, then hands the start position to Weapon.StartUp. StartUp relies on the
 * animations the constructor loaded.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class TempestaDiFuoco : Weapon
    {
        public TempestaDiFuoco(ContentManager cm)
        {
            LoadContent(cm);
        }

        private void LoadContent(ContentManager cm)
        {
            // The flight animation loops at 0.08 s per frame, while the hit and miss animations
            // play once at 0.05 s per frame.
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Flamer"), 0.08f, true);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.05f, false);
            bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/hit_miss_normal"), 0.05f, false);            
        }

        public override void StartUp(Vector2 kandarPos,
            int armourWear,
            int facing,
            bool isDucking,
            int verticalShotDirection,
            int VerticalShotDir,
            bool hasGiroscopio,
            ref List<Vector2> traiettoriaLoadedH,
            ref List<Vector2> traiettoriaLoadedD)
        {
            name = (int)Armi.MAGIA_FIRE_TEMPESTA;

            isAttachedToKandar = false;
            isMagicWeapon = true;
            isBackDrawToKandar = false;
            isDrawOverAlpha = false;
            scale = 0.7f;
            isActive = true;
            speed = 28;
            damage = 4;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isRotatingFollowingAim = true;
            isWallPassable = true;
            mustDrawMissWhenEndsPath = false;
            mustPoison = false;
            mustFlame = true;
            mustBurn = true;
            mustFreeze = false;
            mustElectric = false;
            mustBleed = false;
            mustDrawMissWhenEndsTTL = false;
            isBouncing = false;

            firstHitFrame = 0;

            marginLeft = 0;
            marginRight = 64;
            marginTop = 0;
            marginBottom = 64;

            // Called only after every field above is set, so the base setup sees these values.
            base.StartUp(kandarPos);

            // These three are assigned again after base.StartUp, so they keep these values
            // whatever the base call wrote to them.
            mustFreeze = false;
            mustDrawAdditive = false;
            isBackDrawToKandar = false;
        }
    }
}
