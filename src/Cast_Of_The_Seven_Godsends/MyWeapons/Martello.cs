/*
 * Configures the Martello weapon as a projectile whose size, speed, damage, physics flags, sounds
 * and animations depend on the armourWear value passed to StartUp. The constructor loads every
 * texture once through LoadContent and sets starting defaults. Each later StartUp call then resets
 * the shared Weapon state, applies two if/else chains keyed on armourWear, and places the shot
 * relative to kandarPos. It then hands the position to base.StartUp, picks a trajectory, and
 * finally sets the sprite origin. The first chain mainly sets movement and hit-box values. The
 * second mainly swaps animations and applies per-armour overrides on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cast_Of_The_Seven_Godsends
{
    class Martello : Weapon
    {
        /// <summary>
        /// Plain-armour animations kept by this class. The per-armour sets (ghiaccio, piaghe,
        /// piante, fuoco, vento, elettro, black) are inherited fields that LoadContent fills in.
        /// </summary>
        Animation normalBulletAnimation;
        Animation normalHitAnimation;
        Animation normalMissAnimation;
        Animation ghiaccioUpAnimation;

        /// <summary>
        /// LoadContent runs first so all animations exist before any shot. The values set after it
        /// are only defaults: StartUp reassigns most of them on every shot.
        /// </summary>
        public Martello(ContentManager cm)
            : base()
        {
            LoadContent(cm);

            name = 3;

            offsetStartPosStandLeftX = 65;
            offsetStartPosStandLeftY = 40;
            offsetStartPosDuckLeftX = 65;
            offsetStartPosDuckLeftY = 80;
            offsetStartPosStandRightX = 65;
            offsetStartPosStandRightY = 40;
            offsetStartPosDuckRightX = 65;
            offsetStartPosDuckRightY = 80;
            marginLeft = 0;
            marginRight = 64;
            marginTop = 0;
            marginBottom = 64;
            idleBeforeStart = 0;
            firstHitFrame = 0;
            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = false;
            isBouncing = false;
            mustDrawMissWhenEndsPath = false;

            mustPoison = false;
            mustFlame = false;
            mustElectric = false;
            mustFreeze = false;
            mustDrawMissWhenEndsTTL = false;
            isBackDrawToKandar = false;
            speed = 10;
            isActive = false;
            mustGoOverGround = 0;
            isRotatingPerSe = true;
            rotationDegree = 0.1f;
        }

        /// <summary>
        /// Several armours fall back to normalHitAnimation and normalMissAnimation, which come from
        /// Art instead of a texture loaded here. piagheMissAnimation reuses piagheHitAnimation.
        /// Each Animation gets its own frame time, from 0.04 to 0.14.
        /// </summary>
        private void LoadContent(ContentManager cm)
        {
            normalBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Martello"), 0.12f, true);
            normalHitAnimation = Art.CommonBulletHitAnimation;
            normalMissAnimation = Art.CommonBulletMissAnimation;

            ghiaccioAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Martello_Ghiaccio"), 0.12f, true);
            ghiaccioHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Ghiaccio_hit"), 0.05f, false);
            ghiaccioMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Martello_Ghiaccio_Off"), 0.05f, false);

            piagheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Martello_Piaghe"), 0.12f, true);
            piagheHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/RospoExplosion"), 0.05f, false);
            piagheMissAnimation = piagheHitAnimation;

            pianteAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Macigno"), 0.12f, true);
            pianteHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/HitMacigno"), 0.12f, true);
            pianteMissAnimation = normalMissAnimation;

            fuocoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SferaFuoco"), 0.04f, true);
            fuocoHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.08f, false);
            fuocoMissAnimation = normalMissAnimation;

            ventoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Tornado"), 0.08f, true);
            ventoHitAnimation = normalHitAnimation;
            ventoMissAnimation = normalMissAnimation;

            elettroAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Saturno"), 0.06f, true);
            elettroHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SparkHit"), 0.07f, false);
            elettroMissAnimation = normalMissAnimation;

            blackAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/BlackHammer"), 0.08f, true);
            blackHitAnimation = normalHitAnimation;
            blackMissAnimation = normalMissAnimation;

            ghiaccioUpAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Martello_Ghiaccio_Up"), 0.14f, false);

            Magia_ICE_SqualoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PiagheCalabrone"), 0.09f, true);
        }

        /// <summary>
        /// Most flags are written again on every call. A few fields are set only in some branches:
        /// acceleration (4), bounceY (5), hitPassableSoundInstance (3), wantsToKeepDistance (4) and
        /// distanceToKeepOverGround (3/7/8/4). Other armours keep whatever value those fields
        /// already held.
        /// </summary>
        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref System.Collections.Generic.List<Vector2> traiettoriaLoadedH, ref System.Collections.Generic.List<Vector2> traiettoriaLoadedD)
        {
            isActive = true;
            this.facing = facing;
            name = 3;
            nameSound = 1;
            armourKind = armourWear;
            isAttachedToKandar = false;

            isMagicWeapon = false;
            isBackDrawToKandar = true;
            isDrawOverAlpha = false;

            offsetStartPosStandLeftX = 65;
            offsetStartPosStandLeftY = 40;
            offsetStartPosDuckLeftX = 65;
            offsetStartPosDuckLeftY = 80;
            offsetStartPosStandRightX = 65;
            offsetStartPosStandRightY = 40;
            offsetStartPosDuckRightX = 65;
            offsetStartPosDuckRightY = 80;

            bulletAnimation = normalBulletAnimation;
            bulletHitAnimation = normalHitAnimation;
            bulletMissAnimation = normalMissAnimation;
            marginLeft = -30;
            marginRight = 64;
            marginTop = -30;
            marginBottom = 64;
            idleBeforeStart = 0;
            firstHitFrame = 0;
            // Baseline speed is 16, raised to 20 when verticalShotDirection is positive. Later
            // armour branches may replace it.
            speed = 16;
            if (verticalShotDirection > 0) speed = 20;
            damage = 18;
            timeToLive = 0;
            mustDrawAdditive = false;
            mustGoOverGround = 0;
            isRotatingPerSe = true;
            isRotatingFollowingAim = false;
            feelsGravity = false;
            // The sign of facing sets the spin direction, so facing -1 gives -0.2 per step and
            // facing 1 gives 0.2.
            rotationDegree = 0.2f * facing;
            scale = 1.01f;
            velocityY = 0;

            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            explodesOnEnemies = false;
            explodesOnGround = false;
            explodesOnEndPath = false;

            isWallPassable = false;
            isBouncing = false;
            mustDrawMissWhenEndsPath = true;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustBurn = false;
            mustBleed = false;
            mustDrawMissWhenEndsTTL = true;

            // The first chain sets movement and hit-box values. Armours 3, 7 and 8 share this
            // ground-following block, then 8 and 7 refine it. Armour 5, armour 9 and any unlisted
            // value fall to the final else, which turns gravity off.
            if (armourWear == 3 || armourWear == 7 || armourWear == 8)
            {
                mustDrawAdditive = false;
                scale = 1.01f;
                marginLeft = -40;
                marginRight = 74;
                marginTop = -50;
                marginBottom = 120;
                mustDrawMissWhenEndsPath = true;
                mustDrawMissWhenEndsTTL = true;

                offsetStartPosStandLeftX = 65;
                offsetStartPosStandLeftY = -10;
                offsetStartPosDuckLeftX = 65;
                offsetStartPosDuckLeftY = 30;
                offsetStartPosStandRightX = 65;
                offsetStartPosStandRightY = -10;
                offsetStartPosDuckRightX = 65;
                offsetStartPosDuckRightY = 30;
                // Gravity is on only when the shot is level or aimed down. A negative
                // verticalShotDirection leaves feelsGravity false.
                if (verticalShotDirection >= 0) feelsGravity = true;
                mustGoOverGround = 2;
                distanceToKeepOverGround = 40;
                margintToKeepGroundUp = 10;
                margintToKeepGroundDown = 20;
                marginToKeepLeftFootFollowGroundUp = 60;
                marginToKeepLeftFootFollowGroundDown = 30;
                velocityY = 0;
                speed = 8;
                // This test uses VerticalShotDir, not verticalShotDirection. Armour 3 aimed with
                // VerticalShotDir -1 moves at 13 instead of 8.
                if (VerticalShotDir == -1) speed = 13;
                damage = 5;
                isEnemyPassable = true;
                timeToLive = 1.2f;
                isRotatingPerSe = false;
                rotationDegree = 0;
                angle = 0;
                // Worked case for armour 8: the shared block sets speed 8 and damage 5, then this
                // block sets speed 15, damage 15 and scale 1.25. The second chain then adds
                // nameSound 6 and the elettro animations.
                if (armourWear == 8)
                {
                    mustDrawMissWhenEndsPath = true;
                    mustElectric = true;
                    isEnemyPassable = false;
                    isWallPassable = false;
                    explodesOnEnemies = true;
                    distanceToKeepOverGround = 70;
                    margintToKeepGroundUp = 70;
                    margintToKeepGroundDown = 120;
                    marginToKeepLeftFootFollowGroundUp = 70;
                    marginToKeepLeftFootFollowGroundDown = 70;
                    velocityY = 0;
                    marginLeft = -40;
                    marginRight = 74;
                    marginTop = -20;
                    marginBottom = 70;
                    feelsGravity = true;
                    mustGoOverGround = 2;
                    speed = 15;
                    damage = 15;
                    scale = 1.25f;
                }
                else if (armourWear == 7)
                {
                    nameSound = 4;
                    speed = 8;
                    damage = 20;
                    distanceToKeepOverGround = 50;
                    isRotatingFollowingAim = true;
                    isBackDrawToKandar = true;
                    timeToLive = 2.2f;
                    marginLeft = -40;
                    marginRight = 74;
                    marginTop = -50;
                    marginBottom = 120;
                    margintToKeepGroundUp = 180;
                    margintToKeepGroundDown = 30;
                    isEnemyPassable = false;
                    marginToKeepLeftFootFollowGroundUp = 130;
                    marginToKeepLeftFootFollowGroundDown = 30;
                }
                idleBeforeStart = 0;
                firstHitFrame = 0;
                mustDrawAdditive = false;
                velocityY = 0;
            }
            else if (armourWear == 6)
            {
                explodesOnGround = true;
                mustGoOverGround = 2;
                speed = 15;
                margintToKeepGroundUp = 10;
                margintToKeepGroundDown = 20;
                marginToKeepLeftFootFollowGroundUp = 80;
                marginToKeepLeftFootFollowGroundDown = 80;
            }
            else if (armourWear == 4)
            {
                marginLeft = -70;
                marginRight = 110;
                marginTop = -80;
                marginBottom = 200;
            }
            else
            {
                feelsGravity = false;
                mustGoOverGround = 0;
            }

            // The second chain chooses animations and overrides. It runs after the first chain, so
            // any value it sets wins, and its branches are independent of those above. Armourwear
            // 0–2 match nothing here and keep the normal animations set earlier.
            if (armourWear == 3)
            {
                nameSound = 5;
                hitPassableSoundInstance = WeaponAudioManager.IceBulletHitSoundInstance;
                bulletAnimation = ghiaccioAnimation;
                bulletHitAnimation = ghiaccioHitAnimation;
                bulletMissAnimation = ghiaccioMissAnimation;
                mustDrawMissWhenEndsPath = true;
                sprite.FrameIndex = 0;
                isWallPassable = false;
                isEnemyBlockPassable = false;
            }
            else if (armourWear == 4)
            {
                mustDrawMissWhenEndsPath = true;

                mustElectric = false;
                distanceToKeepOverGround = 120;
                margintToKeepGroundUp = 120;
                margintToKeepGroundDown = 60;
                marginToKeepLeftFootFollowGroundUp = 120;
                marginToKeepLeftFootFollowGroundDown = 60;

                feelsGravity = true;
                // Armour 4 falls under gravity only when VerticalShotDir is 0. Any aimed shot
                // flies without it.
                if (VerticalShotDir != 0) feelsGravity = false;
                mustGoOverGround = 4;
                acceleration = 0;

                bulletAnimation = ventoAnimation;
                bulletHitAnimation = ventoHitAnimation;
                bulletMissAnimation = ventoMissAnimation;

                isWallPassable = true;
                isEnemyPassable = true;
                damage = 4;
                speed = 26;
                scale = 1.2f;
                mustDrawAdditive = false;

                isRotatingFollowingAim = false;
                isRotatingPerSe = false;
                isBackDrawToKandar = false;

                isDrawOverAlpha = true;
                timeToLive = 0;
            }
            else if (armourWear == 5)
            {
                mustFlame = true;

                bulletAnimation = fuocoAnimation;
                bulletHitAnimation = fuocoHitAnimation;
                bulletMissAnimation = fuocoMissAnimation;

                marginLeft = -25;
                marginRight = 50;
                marginTop = -25;
                marginBottom = 50;
                scale = 1.5f;
                // Armour 5 bounces only on level shots. Gravity is on for all of its shots, with a
                // 3 second timeToLive.
                if (VerticalShotDir == 0) isBouncing = true;
                timeToLive = 3;
                velocityY = 0;
                mustGoOverGround = 0;
                bounceY = 1;
                feelsGravity = true;

                speed = 12;

                nameSound = 3;
            }
            else if (armourWear == 7)
            {
                bulletAnimation = piagheAnimation;
                bulletHitAnimation = piagheHitAnimation;
                bulletMissAnimation = piagheMissAnimation;

                // For aimed armour 7 shots, the bullet animation is swapped and the box enlarged,
                // while the piaghe hit and miss animations stay.
                if (verticalShotDirection != 0)
                {
                    bulletAnimation = Magia_ICE_SqualoAnimation;
                    marginLeft = -50;
                    marginRight = 100;
                    marginTop = -50;
                    marginBottom = 100;
                    scale = 1.01f;
                    isRotatingFollowingAim = false;
                    speed = 12;
                    mustGoOverGround = 0;
                }

                sprite.FrameIndex = 0;
                isWallPassable = false;
            }
            else if (armourWear == 6)
            {
                nameSound = 14;

                bulletAnimation = pianteAnimation;
                bulletHitAnimation = pianteHitAnimation;
                bulletMissAnimation = pianteMissAnimation;
                if (verticalShotDirection != 0) bulletAnimation = pianteAnimation;

                sprite.FrameIndex = 0;
            }
            else if (armourWear == 8)
            {
                nameSound = 6;

                bulletAnimation = elettroAnimation;
                bulletHitAnimation = elettroHitAnimation;
                bulletMissAnimation = elettroMissAnimation;

                sprite.FrameIndex = 0;
            }
            else if (armourWear == 9)
            {
                // Armour 9 changes only the Y offsets, so with kandarPos (100, 200) a standing
                // shot starts at (165, 170). Damage is 35, the highest in this method.
                bulletAnimation = blackAnimation;
                bulletHitAnimation = blackHitAnimation;
                bulletMissAnimation = blackMissAnimation;

                offsetStartPosStandLeftY = -30;
                offsetStartPosDuckLeftY = 10;
                offsetStartPosStandRightY = -30;
                offsetStartPosDuckRightY = 10;
                scale = 1.5f;

                damage = 35;
            }

            // A negative facing reads the Right offsets, any other value reads the Left ones, and
            // ducking replaces both coordinates. Martello's left and right offsets are always
            // equal, so facing never moves the start point. Example: default armour, standing,
            // kandarPos (100, 200) gives (165, 240).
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

            // These vectors are reset on every call. The caller's preloaded lists are stored in
            // the fields so the upward branch can pass TraiettoriaLoadedD by ref.
            TraiettoriaH.X = 1000;
            TraiettoriaH.Y = 0;
            TraiettoriaD.X = 0;
            TraiettoriaD.Y = 700;
            TraiettoriaU.X = 0;
            TraiettoriaU.Y = -400;
            TraiettoriaLoadedH = traiettoriaLoadedH;
            TraiettoriaLoadedD = traiettoriaLoadedD;

            // base.StartUp receives the position computed above, so the offset step must come
            // before it. The trajectory is chosen only after this call.
            base.StartUp(Position);

            // Downward shots always follow the TraiettoriaD vector (0, 700). Upward shots follow
            // the caller's loaded list. Level shots from armours 7, 5, 4 and 8 take the straight
            // TraiettoriaH vector; every other armour uses the loaded horizontal list.
            if (verticalShotDirection > 0)
            {
                loadTraiettoria(TraiettoriaD, facing, VerticalShotDir);
            }
            else if (verticalShotDirection < 0)
            {
                loadTraiettoria(ref TraiettoriaLoadedD, facing);
            }
            else
            {
                if (armourWear == 7 || armourWear == 5 || armourWear == 4 || armourWear == 8)
                    loadTraiettoria(TraiettoriaH, facing, VerticalShotDir);
                else loadTraiettoria(ref traiettoriaLoadedH, facing);
            }

            // The origin centres on the hit animation's frame, not the bullet's. For example, a
            // 128-pixel-wide hit frame gives origin.X 64. Armours 3 and 8 are then pinned to (64,
            // 64), and armour 4 to (70, 70).
            origin.X = bulletHitAnimation.FrameWidth / 2;
            origin.Y = bulletHitAnimation.FrameHeight / 2;
            if (armourWear == 3 || armourWear == 8)
            {
                origin.X = 64;
                origin.Y = 64;
            }
            if (armourWear == 4)
            {
                wantsToKeepDistance = false;
                origin.X = 70;
                origin.Y = 70;
            }
        }
    }
}
