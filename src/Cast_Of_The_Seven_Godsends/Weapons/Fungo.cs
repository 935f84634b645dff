/*
 * Sets up a stationary magic mushroom weapon. The ContentManager constructor loads its birth,
 * idle, pressed and dying animations and leaves it inactive. StartUp then sets its weapon flags
 * and lifetime, places it offset from the player and passes that position on to the base
 * Weapon.StartUp.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace Cast_Of_The_Seven_Godsends
{
    class Fungo : Weapon
    {
        public Animation piantaAnimation;
        public Animation piantaBreathAnimation;   
     
        /// <summary>
        /// Loads no content, so StartUp would set null animations when reached through this
        /// constructor.
        /// </summary>
        public Fungo() { }

        /// <summary>
        /// Loads the four animations once, then stays inactive until StartUp fires it.
        /// </summary>
        public Fungo(ContentManager cm) : base()
        {
            LoadContent(cm);
            this.isActive = false;
        }

        private void LoadContent(ContentManager cm)
        {
            piantaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIANTE_Fungo_Born"), 0.06f, false);
            piantaBreathAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIANTE_Fungo"), 0.1f, true);
            pianteHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIANTE_Fungo_Pressed"), 0.1f, false);
            pianteMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIANTE_Fungo_Die"), 0.1f, false);
            bulletHitAnimation = Art.CommonBulletHitAnimation;
            // The dying animation also serves as the miss animation, so a mushroom that runs out
            // its time plays the same effect.
            bulletMissAnimation = pianteMissAnimation;               
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int fac, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            // setting up weapon animation
            name = (int)WeaponName.Magia_PIANTE_Fungo; // identify type of weapon
            facing = fac;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            // kandarPos is a struct passed by value, so only the local copy moves 90 pixels right
            // and 60 up. The offset is the same whichever way fac points.
            kandarPos.X = kandarPos.X + 90;
            kandarPos.Y = kandarPos.Y - 60;

            scale = 1.0f; // like bullets
            // set up bullet parameters
            isActive = true;
            // With no speed, the mushroom stays where it is placed for its whole life.
            speed = 0; // velocity removed           
            damage = 1;
            timeToLive = 4f; // durata utile colpo
            // The lifetime is 4 seconds, or 6 when hasGiroscopio is set.
            if (hasGiroscopio) timeToLive = 6f;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            mustDrawMissWhenEndsPath = true;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustDrawMissWhenEndsTTL = true;

            this.isBouncing = false;
            this.isDrawOverAlpha = false;
            this.isBackDrawToKandar = true;
            this.mustDrawAdditive = false;            
            this.mustGoOverGround = 3;

            // control saved last moves before walls and if must strick on gruond
            prevMovX = 0;
            prevMovY = 0;            
            savedGroundZoll = null;

            // settings for safe wall slide
            this.distanceToKeepOverGround = 176;
            this.margintToKeepGroundUp = 50;
            this.margintToKeepGroundDown = 50;
            this.marginToKeepLeftFootFollowGroundUp = 100;
            this.marginToKeepLeftFootFollowGroundDown = 50;
            this.isRotatingFollowingAim = false;

            this.origin.X = 175;
            this.origin.Y = 195;

            // The birth animation runs once and the looping idle animation is set as the second
            // animation.
            this.bulletAnimation = piantaAnimation;
            this.bulletAnimation2 = piantaBreathAnimation;            

            // sample for a weapon with a single animation
            marginLeft = 0 - 60;
            marginRight = 0 + 120;
            marginTop = 0 - 188;
            marginBottom = 370;

            // start it up at the first firing frame
            base.StartUp(kandarPos);
        }
    }
}
