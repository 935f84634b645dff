/*
 * Configures the Mazzafrusto weapon as a projectile whose look and behaviour depend on the
 * armourWear passed to StartUp. The constructor loads every texture once through LoadContent.
 * StartUp resets the shared Weapon state, picks start offsets from the vertical aim, then applies
 * one if/else chain keyed on armourWear. It then places the shot next to kandarPos, passes that
 * position to base.StartUp, and chooses a trajectory by aim direction and armour. The origin is
 * finally centred on the bullet animation's frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class Mazzafrusto : Weapon
    {
        Animation normalBulletAnimation;
        Animation normalHitAnimation;
        Animation normalMissAnimation;

        /// <summary>
        /// Defaults only. StartUp rewrites speed, margins and the passability and status flags for
        /// every shot.
        /// </summary>
        public Mazzafrusto(ContentManager cm)
            : base()
        {
            LoadContent(cm);

            name = 4;

            offsetStartPosStandLeftX = 65;
            offsetStartPosStandLeftY = 40;
            offsetStartPosDuckLeftX = 65;
            offsetStartPosDuckLeftY = 60;
            offsetStartPosStandRightX = 65;
            offsetStartPosStandRightY = 40;
            offsetStartPosDuckRightX = 65;
            offsetStartPosDuckRightY = 60;
            marginLeft = 0;
            marginRight = 32;
            marginTop = 0;
            marginBottom = 32;
            idleBeforeStart = 0;
            firstHitFrame = 0;
            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = false;
            mustDrawMissWhenEndsPath = true;

            mustPoison = false;
            mustFlame = false;
            mustElectric = false;
            mustFreeze = false;
            mustDrawMissWhenEndsTTL = true;
            speed = 20;
            isActive = false;
            mustGoOverGround = 0;
            isRotatingFollowingAim = true;
        }


        /// <summary>
        /// Each armour gets its own bullet animation. Several reuse the common Art hit or miss
        /// animations instead of loading their own, and ghiaccio, piaghe and piante are built with
        /// false as the third Animation argument.
        /// </summary>
        private void LoadContent(ContentManager cm)
        {
            normalBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/MazzaFrusto"), 0.08f, true);
            normalHitAnimation = Art.CommonBulletHitAnimation;
            normalMissAnimation = Art.CommonBulletMissAnimation;

            ghiaccioAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/MazzaFrusto_Ghiaccio"), 0.04f, false);
            ghiaccioHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Hit_ICE_Condensa"), 0.05f, false);
            ghiaccioMissAnimation = normalMissAnimation;

            piagheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/MazzaFrusto_Piaghe"), 0.04f, false);
            piagheHitAnimation = normalHitAnimation;
            piagheMissAnimation = normalMissAnimation;

            pianteAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Bocciolo"), 0.04f, false);
            pianteHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PlantBulletExplode"), 0.04f, false);
            pianteMissAnimation = normalMissAnimation;

            fuocoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SferadiFuoco2"), 0.04f, true);
            fuocoHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.08f, false);
            fuocoMissAnimation = normalMissAnimation;

            ventoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Shuriken"), 0.08f, true);
            ventoHitAnimation = normalHitAnimation;
            ventoMissAnimation = normalMissAnimation;

            elettroAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/ElettroSphere"), 0.08f, true);
            elettroHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SparkHit"), 0.07f, false);
            elettroMissAnimation = normalMissAnimation;

            blackAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/BlackMazzafrusto"), 0.08f, true);
            blackHitAnimation = normalHitAnimation;
            blackMissAnimation = normalMissAnimation;
        }


        /// <summary>
        /// Unlike Martello, there is a single armour chain with a final else. Armours outside 3–9
        /// get the normal animations, and only armours 4, 6, 7 and 8 change the default speed 20.
        /// </summary>
        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref System.Collections.Generic.List<Vector2> traiettoriaLoadedH, ref System.Collections.Generic.List<Vector2> traiettoriaLoadedD)
        {
            isActive = true;
            this.facing = facing;

            name = 4;
            nameSound = 1;
            armourKind = armourWear;

            isMagicWeapon = false;
            isAttachedToKandar = false;
            isBackDrawToKandar = true;
            isDrawOverAlpha = false;

            offsetStartPosStandLeftX = 45;
            offsetStartPosStandLeftY = 40;
            offsetStartPosDuckLeftX = 45;
            offsetStartPosDuckLeftY = 70;
            offsetStartPosStandRightX = 45;
            offsetStartPosStandRightY = 40;
            offsetStartPosDuckRightX = 45;
            offsetStartPosDuckRightY = 70;

            // Upward shots use different left and right X offsets (95 vs 35), so facing changes
            // where they start. Level shots use 45 and downward shots 65 for both sides. Armours 3
            // and 4 replace these offsets later.
            if (verticalShotDirection < 0)
            {
                offsetStartPosStandLeftX = 95;
                offsetStartPosStandLeftY = 40;
                offsetStartPosDuckLeftX = 95;
                offsetStartPosDuckLeftY = 60;
                offsetStartPosStandRightX = 35;
                offsetStartPosStandRightY = 40;
                offsetStartPosDuckRightX = 35;
                offsetStartPosDuckRightY = 60;
            }
            if (verticalShotDirection > 0)
            {
                offsetStartPosStandLeftX = 65;
                offsetStartPosStandLeftY = 40;
                offsetStartPosDuckLeftX = 65;
                offsetStartPosDuckLeftY = 60;
                offsetStartPosStandRightX = 65;
                offsetStartPosStandRightY = 40;
                offsetStartPosDuckRightX = 65;
                offsetStartPosDuckRightY = 60;
            }

            marginLeft = -32;
            marginRight = 64;
            marginTop = -32;
            marginBottom = 64;

            // Every armour above 3 starts from the smaller box (-28/54). Armours 3, 4 and 9 then
            // set their own margins in the chain below.
            if (armourWear > 3)
            {
                marginLeft = -28;
                marginTop = -28;
                marginRight = 54;
                marginBottom = 54;
            }
            idleBeforeStart = 0;
            firstHitFrame = 0;

            sprite.FrameIndex = 0;

            isBouncing = false;

            // The common defaults follow. Each branch below changes only what it names, so an
            // unlisted field keeps these values.
            speed = 20;
            damage = 12;

            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = false;
            mustDrawMissWhenEndsPath = false;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustBurn = false;
            mustElectric = false;
            mustBleed = false;

            mustDrawMissWhenEndsTTL = false;
            mustDrawAdditive = false;
            scale = 1.0f;

            explodesOnEnemies = false;
            explodesOnGround = false;
            explodesOnEndPath = false;

            mustGoOverGround = 0;

            feelsGravity = false;
            isRotatingFollowingAim = true;
            isRotatingPerSe = false;
            rotation = 0;
            color = Color.White;

            // Armour 3 replaces all eight start offsets regardless of aim, and it explodes on
            // enemies for 8 damage.
            if (armourWear == 3)
            {
                nameSound = 5;

                scale = 1;
                explodesOnEnemies = true;
                bulletAnimation = ghiaccioAnimation;
                bulletHitAnimation = ghiaccioHitAnimation;
                bulletMissAnimation = ghiaccioMissAnimation;
                if (verticalShotDirection != 0)
                {
                    offsetStartPosStandRightX = 0;
                    offsetStartPosDuckRightX = 0;
                }
                marginLeft = -16;
                marginTop = -16;
                marginRight = 32;
                marginBottom = 32;
                damage = 8;
                speed = 20;
                offsetStartPosStandLeftX = 85;
                offsetStartPosStandLeftY = 40;
                offsetStartPosDuckLeftX = 85;
                offsetStartPosDuckLeftY = 70;
                offsetStartPosStandRightX = 40;
                offsetStartPosStandRightY = 40;
                offsetStartPosDuckRightX = 40;
                offsetStartPosDuckRightY = 70;
                isRotatingFollowingAim = false;
            }
            else if (armourWear == 5)
            {
                bulletAnimation = fuocoAnimation;
                bulletHitAnimation = fuocoHitAnimation;
                bulletMissAnimation = fuocoMissAnimation;
            }
            else if (armourWear == 4)
            {
                bulletAnimation = ventoAnimation;
                bulletHitAnimation = ventoHitAnimation;
                bulletMissAnimation = ventoMissAnimation;

                isWallPassable = false;
                isEnemyPassable = false;
                damage = 16;
                speed = 22;
                scale = 1.5f;
                mustDrawAdditive = false;

                isRotatingFollowingAim = false;
                isRotatingPerSe = true;

                rotation = 1.0f;
                rotationDegree = 1.0f;
                isBackDrawToKandar = false;

                marginLeft = -16;
                marginTop = -16;
                marginRight = 32;
                marginBottom = 32;

                isDrawOverAlpha = true;
                offsetStartPosStandLeftX = 45;
                offsetStartPosStandLeftY = 80;
                offsetStartPosDuckLeftX = 45;
                offsetStartPosDuckLeftY = 100;
                offsetStartPosStandRightX = 45;
                offsetStartPosStandRightY = 80;
                offsetStartPosDuckRightX = 45;
                offsetStartPosDuckRightY = 100;
            }
            else if (armourWear == 7)
            {
                bulletAnimation = piagheAnimation;
                bulletHitAnimation = piagheHitAnimation;
                bulletMissAnimation = piagheMissAnimation;

                scale = 1.0f;
                speed = 22;
                damage = 5;

                isRotatingFollowingAim = true;
                isRotatingPerSe = false;
            }
            else if (armourWear == 6)
            {
                bulletAnimation = pianteAnimation;
                bulletHitAnimation = pianteHitAnimation;
                bulletMissAnimation = pianteMissAnimation;

                isWallPassable = false;
                explodesOnGround = true;
                mustGoOverGround = 2;
                margintToKeepGroundUp = 10;
                margintToKeepGroundDown = 20;
                marginToKeepLeftFootFollowGroundUp = 20;
                marginToKeepLeftFootFollowGroundDown = 80;

                scale = 1.2f;
                speed = 22;
                damage = 10;
            }
            else if (armourWear == 8)
            {
                nameSound = 6;

                bulletAnimation = elettroAnimation;
                bulletHitAnimation = elettroHitAnimation;
                bulletMissAnimation = elettroMissAnimation;

                scale = 1.5f;
                mustElectric = true;
                mustDrawAdditive = true;
                isBackDrawToKandar = true;
                color = Color.LightBlue;
            }
            else if (armourWear == 9)
            {
                bulletAnimation = blackAnimation;
                bulletHitAnimation = blackHitAnimation;
                bulletMissAnimation = blackMissAnimation;

                offsetStartPosStandLeftY = 20;
                offsetStartPosDuckLeftY = 50;
                offsetStartPosStandRightY = 20;
                offsetStartPosDuckRightY = 50;

                damage = 30;

                scale = 1;
                isRotatingPerSe = true;
                isRotatingFollowingAim = false;
                rotation = -0.35f;
                rotationDegree = -0.35f;

                marginLeft = -64;
                marginRight = 128;
                marginTop = -64;
                marginBottom = 128;
            }
            else
            {
                bulletAnimation = normalBulletAnimation;
                bulletHitAnimation = normalHitAnimation;
                bulletMissAnimation = normalMissAnimation;
            }

            // A negative facing reads the Right offsets, any other value the Left ones. Example:
            // an upward, standing, default shot at kandarPos (100, 200) starts at (135, 240) when
            // facing is negative, and at (195, 240) otherwise.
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

            // TraiettoriaU is -600 here, compared with -400 in Martello. Only upward shots from
            // armours outside 3, 4, 6, 7 and 8 use it.
            TraiettoriaH.X = 1000;
            TraiettoriaH.Y = 0;
            TraiettoriaD.X = 0;
            TraiettoriaD.Y = 700;
            TraiettoriaU.X = 0;
            TraiettoriaU.Y = -600;
            TraiettoriaLoadedH = traiettoriaLoadedH;
            TraiettoriaLoadedD = traiettoriaLoadedD;

            // Position must be final before this call, since base.StartUp receives it. The
            // trajectory is chosen afterward.
            base.StartUp(Position);

            if (verticalShotDirection > 0)
            {
                loadTraiettoria(TraiettoriaD, facing, VerticalShotDir);
            }
            else if (verticalShotDirection < 0)
            {
                // Upward armour 7 loads the caller's list with VerticalShotDir in the second
                // argument instead of facing. Speed is then cut to 8, replacing the 22 set in the
                // chain.
                if (armourWear == 7)
                {
                    loadTraiettoria(ref traiettoriaLoadedD, VerticalShotDir);
                    speed = 8;
                }
                else
                {
                    // Upward armours 3, 4, 6 and 8 follow the caller's loaded list. Armours 5, 9
                    // and the plain case take the straight TraiettoriaU vector.
                    if (armourWear == 6 || armourWear == 3 || armourWear == 4 || armourWear == 8)
                    {
                        loadTraiettoria(ref TraiettoriaLoadedD, facing);
                    }
                    else loadTraiettoria(TraiettoriaU, facing, VerticalShotDir);
                }
            }
            else
            {
                // Every level shot follows the caller's horizontal list, whatever the armour.
                loadTraiettoria(ref traiettoriaLoadedH, facing);
            }

            // The origin centres on the bullet animation's frame, not the hit frame as in
            // Martello. For example, a 64-pixel frame gives origin (32, 32).
            origin.X = bulletAnimation.FrameWidth / 2;
            origin.Y = bulletAnimation.FrameHeight / 2;
        }
    }
}
