/*
 * Defines a spinning-blade projectile weapon built on Weapon. The constructor loads three
 * animation sets once. Each call to StartUp then does the following in order: it resets the firing
 * parameters, and if the armour worn is Death or Stingers it swaps in the fire or insect animation
 * set and changes damage, lifetime, start offsets and rotation mode. It next places the shot
 * relative to the given position by facing and ducking, passes that position to the base StartUp,
 * and picks a trajectory from the vertical shot direction. The bullet origin comes last because it
 * depends on the chosen animation's frame size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    class Lamarotante : Weapon
    {
        // Random number generator
        static Random n = new Random();
        /// <summary>
        /// The default animation set used when no special armour applies. Its hit and miss entries
        /// reuse the shared animations from Art instead of loading textures.
        /// </summary>
        Animation normalBulletAnimation;
        Animation normalHitAnimation;
        Animation normalMissAnimation;

        // **** Costruttore della classe Lamarotante ***
        public Lamarotante(ContentManager cm)
        {
            // Loads the animations first so that StartUp can choose among them. Most values set
            // below are overwritten again by StartUp on every shot.
            LoadContent(cm);

            name = (int)kWeaponName.Lamarotante;

            isAttachedToKandar = false;
            isMagicWeapon = false;
            isDrawOverAlpha = false;
            isBackDrawToKandar = true;

            // Standing and ducking offsets differ only in Y (40 against 80), so a ducking shot
            // starts 40 pixels lower. Left and right share the same X of 65 in the default case.
            offsetStartPosStandLeftX = 65;
            offsetStartPosStandLeftY = 40;

            offsetStartPosDuckLeftX = 65;
            offsetStartPosDuckLeftY = 80;

            offsetStartPosStandRightX = 65;
            offsetStartPosStandRightY = 40;

            offsetStartPosDuckRightX = 65;
            offsetStartPosDuckRightY = 80;

            marginLeft = -30;
            marginRight = 64;
            marginTop = -30;
            marginBottom = 64;

            idleBeforeStart = 0;
            firstHitFrame = 0;

            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = false;

            mustDrawMissWhenEndsPath = true;

            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;

            mustBleed = false;
            mustBurn = false;

            mustDrawMissWhenEndsTTL = true;

            speed = 20;
            isActive = false;

            mustGoOverGround = 0;

            isRotatingPerSe = true;
            rotationDegree = 0.5f;
        }

        // **** Metodo: LoadContent ***
        private void LoadContent(ContentManager cm)
        {
            // Three textures are loaded here: the normal blade, the insects and the fire ring.
            // Every miss animation is the shared common one.
            normalBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/LamaRotante"), 0.01f, true);
            normalHitAnimation = Art.CommonBulletHitAnimation;
            normalMissAnimation = Art.CommonBulletMissAnimation;

            piagheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Insetti"), 0.04f, true);
            piagheHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Insetti_Hit"), 0.08f, false);
            piagheMissAnimation = Art.CommonBulletMissAnimation;

            fuocoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/FireRing"), 0.04f, true);
            fuocoHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.08f, false);
            fuocoMissAnimation = Art.CommonBulletMissAnimation;

        }

        // **** Metodo: StartUp ***
        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, 
            int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, 
            ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            // Every parameter is reassigned on each shot because the Death and Stingers branches
            // below change offsets, damage, lifetime and rotation mode. Without this reset, a shot
            // fired after one with special armour would keep those values.
            isActive = true;
           
            this.facing = facing;
            name = (int)kWeaponName.Lamarotante;
            nameSound = 1;
            armourKind = armourWear;
            isAttachedToKandar = false;
            isBackDrawToKandar = true;

            offsetStartPosStandLeftX = 65;
            offsetStartPosStandLeftY = 40;

            offsetStartPosDuckLeftX = 65;
            offsetStartPosDuckLeftY = 80;

            offsetStartPosStandRightX = 65;
            offsetStartPosStandRightY = 40;

            offsetStartPosDuckRightX = 65;
            offsetStartPosDuckRightY = 80;

            scale = 1f;

            marginLeft = -30;
            marginRight = 64;
            marginTop = -30;
            marginBottom = 64;

            idleBeforeStart = 0;
            firstHitFrame = 0;
            timeToLive = 0;

            isBouncing = false;
            isEnemyPassable = false;
            isWallPassable = false;
            isRotatingPerSe = true;
            isRotatingFollowingAim = false;
            explodesOnEnemies = false;
            explodesOnGround = false;
            explodesOnEndPath = false;
            speed = 20;
            damage = 15;
            mustGoOverGround = 0;
            rotationDegree = 0.4f;
            // This second assignment is the scale that the normal and Stingers cases keep. The
            // Death case raises it to 1.5.
            scale = 1.01f;

            damage = 15;
            color = Color.White;

            mustBurn = false;
            mustFlame = false;
            mustPoison = false;
            mustFreeze = false;
            mustElectric = false;
            mustDrawAdditive = false;

 	        // Death armour turns the blade into a fire ring. It uses the flamethrower sound, flame
 	        // effect, less damage (10 instead of 15), a larger scale, higher speed, a 2 second
 	        // time to live, and rotation that follows the aim instead of spinning.
 	        if (armourWear == (int)kArmourName.Death )
            {
                nameSound = (int)kWeaponName.lanciafiamme;
                bulletAnimation = fuocoAnimation;
                bulletHitAnimation = fuocoHitAnimation;
                bulletMissAnimation = fuocoMissAnimation;
                
                damage = 10f;
                scale = 1.5f;
                speed = 25f;
                mustFlame = true;
                mustDrawAdditive = false;
                timeToLive = 2f;
                // From here the two sides differ. With facing < 0 the shot starts 15 pixels from
                // kandarPos.X; with any other facing it starts 95 pixels away.
                offsetStartPosStandLeftX = 95;
                offsetStartPosStandLeftY = 40;
                offsetStartPosDuckLeftX = 95;
                offsetStartPosDuckLeftY = 80;
                offsetStartPosStandRightX = 15;
                offsetStartPosStandRightY = 40;
                offsetStartPosDuckRightX = 15;
                offsetStartPosDuckRightY = 80;
                isRotatingFollowingAim = true;
                isRotatingPerSe = false;
            }
            else if (armourWear == (int)kArmourName.Stingers)
            {
                bulletAnimation = piagheAnimation; 
                bulletHitAnimation = piagheHitAnimation;
                bulletMissAnimation = piagheMissAnimation;

                damage = 10f;
                mustDrawAdditive = false;
                timeToLive = 2f;
                offsetStartPosStandLeftX = 95;
                offsetStartPosStandLeftY = 40;
                offsetStartPosDuckLeftX = 95;
                offsetStartPosDuckLeftY = 80;
                offsetStartPosStandRightX = 15;
                offsetStartPosStandRightY = 40;
                offsetStartPosDuckRightX = 15;
                offsetStartPosDuckRightY = 80;
                isRotatingFollowingAim = true;
                isRotatingPerSe = false;

            }
            else
            {
                bulletAnimation = normalBulletAnimation;
                bulletHitAnimation = normalHitAnimation;
                bulletMissAnimation = normalMissAnimation;
            }

            // A negative facing uses the Right offsets; zero or positive uses the Left ones.
            // Ducking then overrides both coordinates. Example under Death armour with kandarPos
            // (100, 200): facing -1 while standing gives (115, 240), and facing 1 while ducking
            // gives (195, 280).
            if (facing < 0)
            {
                position.X = kandarPos.X + offsetStartPosStandRightX;
                position.Y = kandarPos.Y + offsetStartPosStandRightY;
                
                if (isDucking)
                {
                    position.X = kandarPos.X + offsetStartPosDuckRightX;
                    position.Y = kandarPos.Y + offsetStartPosDuckRightY;
                }
            }
            else
            {
                position.X = kandarPos.X + offsetStartPosStandLeftX;
                position.Y = kandarPos.Y + offsetStartPosStandLeftY;

                if (isDucking)
                {
                    position.X = kandarPos.X + offsetStartPosDuckLeftX;
                    position.Y = kandarPos.Y + offsetStartPosDuckLeftY;
                }
            }

            verticalDirection = verticalShotDirection;
            // Fixed vectors for horizontal (1000, 0), down (0, 700) and up (0, -600). The caller's
            // preloaded horizontal and down lists are stored alongside them.
            TraiettoriaH.X = 1000;
            TraiettoriaH.Y = 0;
            TraiettoriaD.X = 0;
            TraiettoriaD.Y = 700;
            TraiettoriaU.X = 0;
            TraiettoriaU.Y = -600;
            TraiettoriaLoadedH = traiettoriaLoadedH;
            TraiettoriaLoadedD = traiettoriaLoadedD;

            // The base receives the position only after the offsets have been applied, and the
            // trajectory is loaded only after the base call.
            base.StartUp(Position);
            // A positive vertical direction always uses the down vector. A negative one uses the
            // up vector only under Stingers armour; otherwise it uses the preloaded down list.
            // Zero uses the preloaded horizontal list.
            if (verticalShotDirection > 0)
            {
                loadTraiettoria(TraiettoriaD, facing, VerticalShotDir); 
            }
            else if (verticalShotDirection < 0)
            {
                if (armourWear == (int)kArmourName.Stingers) 
                    loadTraiettoria(TraiettoriaU, facing, VerticalShotDir); //versoAssoluto

                else loadTraiettoria(ref TraiettoriaLoadedD, facing); //versoAssoluto
            }
            else
            {
                // Passes the parameter itself, which is the same list just stored in
                // TraiettoriaLoadedH.
                loadTraiettoria(ref traiettoriaLoadedH, facing); //versoAssoluto
            }

            // Now that we know the Texture we set the bullet's origin:
            origin.X = bulletAnimation.FrameWidth /2 ;
            // The origin is placed at the centre of the chosen animation's frame. It can only be
            // set once bulletAnimation has been picked, because the three sets have different
            // textures.
            origin.Y = bulletAnimation.FrameHeight /2 ;
        }

    }
}
