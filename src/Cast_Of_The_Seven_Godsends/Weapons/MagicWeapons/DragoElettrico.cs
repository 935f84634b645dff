/*
 * A lightning-dragon magic projectile whose constructor loads head, body and tail animations,
 * along with the bullet, spark-hit and miss animations. StartUp configures it as a fast, damage-1,
 * electric shot that passes through enemies and walls, rotates with the aim and is drawn
 * additively.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class DragoElettrico : Weapon
    {
        public Animation dragoTestaAnimation;
        public Animation dragoCorpoAnimation;
        public Animation dragoCodaAnimation;
        public DragoElettrico(ContentManager cm)
        {
            LoadContent(cm);
        }

        private void LoadContent(ContentManager cm)
        {
            // The head, body and tail animations all loop and are kept in public fields; StartUp
            // does not assign them as the bullet animation.
            dragoTestaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FULMINE_Drago_Testa"), 0.08f, true);
            dragoCorpoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FULMINE_Drago_Corpo"), 0.05f, true);
            dragoCodaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FULMINE_Drago_Coda"), 0.05f, true);
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FIRE_Drago_Corpo"), 0.08f, true);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SparkHit"), 0.05f, false);
            bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/hit_miss_normal"), 0.05f, false);
        }

        public override void StartUp(Vector2 posStart)
        {
            // Every setting is assigned before base.StartUp, so a reused instance starts from the
            // same values.
            isAttachedToKandar = false;
            name = 62;
            nameSound = 6;
            // Diavoletto plays this sound when a pass-through weapon hits it, instead of calling
            // PlayHitSound.
            hitPassableSoundInstance = WeaponAudioManager.ElecBulletHitSoundInstance;
            
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isDrawOverAlpha = false;
            isActive = true;
            speed = 38f;

            // Against Diavoletto this shows as "-10" and kills it, since it has one hit point.
            damage = 1;

            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            isRotatingFollowingAim = true;
            mustDrawMissWhenEndsPath = false;

            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            // Diavoletto's collision code checks only mustFlame and mustFreeze, so this flag has
            // no effect on that enemy.
            mustElectric = true;
            mustBleed = false;
            mustBurn = false;
            mustDrawMissWhenEndsTTL = false;
            
            marginLeft = -32;
            marginRight = 64;
            marginTop = -32;
            marginBottom = 64;
            // When no hit or miss is shown at the end, the shot is drawn with additive blending.
            mustDrawAdditive = true;

            isBackDrawToKandar = false;
            scale = 1.1f;

            base.StartUp(posStart);
        }
    }
}
