/*
 * Configures an electric magic weapon that deals damage without moving. The constructor loads its
 * art once. StartUp writes the shared Weapon fields and then passes the start position to the base
 * StartUp, so every setting has to be assigned before that last call. Speed and spd are both zero.
 * Enemies, enemy blocks and walls are all passable. Move only defers to the base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Cast_Of_The_Seven_Godsends
{
    class MagiaElettroFulmini : Weapon
    {
        public MagiaElettroFulmini(ContentManager cm)
        {
            LoadContent(cm);
        }

        void LoadContent(ContentManager cm)
        {
            // Only the hit uses a real texture, a spark strip at 0.05 per frame; the flying and
            // miss visuals are the shared empty animation.
            bulletAnimation = Art.EmptyAnimation;             
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SparkHit"), 0.05f, false);            
            bulletMissAnimation = Art.EmptyAnimation; 
        }

        public override void StartUp(Vector2 posStart)
        {
            this.name = 61;            
            this.nameSound = 6;
            this.hitPassableSoundInstance = WeaponAudioManager.ElecBulletHitSoundInstance;            
            this.armourKind = 8;
            this.isAttachedToKandar = false;
            this.isMagicWeapon = true;
            this.isDrawOverAlpha = false;
            this.isBackDrawToKandar = false;

            // With both speeds at zero, the one-unit timeToLive rather than travel decides how
            // long the weapon stays active.
            this.timeToLive = 1f;
            this.spd = 0f;
            this.scale = 1.01f;
            this.isActive = true;
            this.speed = 0f;
            this.damage = 1.5f;
            this.isEnemyPassable = true;
            this.isEnemyBlockPassable = true;
            this.isWallPassable = true;            
            this.isRotatingFollowingAim = false;
            this.mustDrawMissWhenEndsPath = false;
            this.mustPoison = false;
            this.mustFlame = false;
            this.mustFreeze = false;
            this.mustElectric = true;
            this.mustBleed = false;
            this.mustBurn = false;
            this.mustDrawMissWhenEndsTTL = false;            
            this.isBouncing = false;

            this.color = new Color(255, 255, 255,200);
            this.marginLeft = -16f;
            this.marginRight = 55f;
            this.marginTop = -52f;
            this.marginBottom = 670f;

            this.mustDrawAdditive = false;
            
            // This must stay last so the base works from the values set above.
            base.StartUp(posStart);
        }        

        public override void Move(float elapsed, Cinemation cine)
        {
            base.Move(elapsed, cine);
        }        
    }
}
