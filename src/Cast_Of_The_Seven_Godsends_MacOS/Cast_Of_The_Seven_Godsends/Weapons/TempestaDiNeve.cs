/*
 * Defines a weapon that loads its animations once from the content manager when it is constructed.
 * On each StartUp it fills the inherited Weapon fields with fixed values for a magic projectile
 * that passes enemies and walls and freezes, then hands the position to the base StartUp.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace Cast_Of_The_Seven_Godsends
{
    class TempestaDiNeve : Weapon
    {
        /// <summary>
        /// Loading happens only here, so repeated StartUp calls reuse the animations built once.
        /// </summary>
        public TempestaDiNeve(ContentManager cm)
        {
            LoadContent(cm);
        }
        /// <summary>
        /// Two sets are built; their travel and miss textures are identical, and only the hit
        /// textures differ.
        /// </summary>
        void LoadContent(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Drago_Coda"), 0.08f, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Ghiaccio_hit"), 0.05f, false);
            bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/hit_miss_normal"), 0.05f, false);

            ghiaccioAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_ICE_Drago_Coda"), 0.08f, false);
            ghiaccioHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Hit_ICE_Condensa"), 0.05f, false);
            ghiaccioMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/hit_miss_normal"), 0.05f, false);
        }
        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            this.name = 13;
            this.armourKind = 3;
            this.nameSound = 5;
            hitPassableSoundInstance = WeaponAudioManager.IceFrozenSoundInstance;

            isAttachedToKandar = false;
            isMagicWeapon = true;
            isBackDrawToKandar = false;
            isDrawOverAlpha = false;

            scale = 1.01f;
            isActive = true;
            speed = 28.00f;
            // Direct damage is zero, and freeze is the only status effect set true among poison,
            // flame, freeze, electric, bleed and burn.
            damage = 0.00f;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isRotatingFollowingAim = true;
            isWallPassable = true;
            mustDrawMissWhenEndsPath = false;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = true;
            mustElectric = false;
            mustBleed = false;
            mustBurn = false;
            mustDrawMissWhenEndsTTL = false;
            isBouncing = false;
            firstHitFrame = 0;

            marginLeft = -32.0f;
            marginRight = 64.0f;
            marginTop = -32.0f;
            marginBottom = 64.0f;

            // Fields are assigned before this call so the base StartUp sees them; the three lines
            // after it set values again so they hold whatever the base call changes.
            base.StartUp(kandarPos);
            mustFreeze = true;
            mustDrawAdditive = true;
            isBackDrawToKandar = false;
        }
    }
}
