/*
 * Sets up the sword weapon's shot, which changes with the armour worn. The constructor loads the
 * animations once and sets starting defaults. StartUp runs for each shot in a fixed order. It
 * resets the flags, offsets and margins, then lets armourWear pick one of three setups: 3 gives a
 * fire orb, 2 gives a randomly chosen slash effect attached to the wielder, and any other value
 * gives the plain sword sprite. From the chosen offsets it computes the spawn position relative to
 * kandarPos, calls base.StartUp, and only then resets the margins for vertical shots and loads the
 * trajectory. The setup reads fields that earlier steps wrote, so reordering its steps changes the
 * result.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Sword weapon that fills the shot fields it inherits from Weapon (offsets, margins, effect
    /// flags, trajectories) according to the armour worn.
    /// </summary>
    class Spada : Weapon
    {
        /// <summary>
        /// Sprite for the base armour's shot.
        /// </summary>
        Animation normalBulletAnimation;

        /// <summary>
        /// Taken from Art's common hit and miss animations instead of loaded here; the slash and
        /// fire setups reuse them as well.
        /// </summary>
        Animation normalHitAnimation;
        Animation normalMissAnimation;

        /// <summary>
        /// Three slash variants, of which StartUp picks one at random for armour 2.
        /// </summary>
        Animation piaghe1Animation;
        Animation piaghe2Animation;
        Animation piaghe3Animation;


        /// <summary>
        /// LoadContent runs first so the animation fields exist before any StartUp call. The values
        /// set below are only defaults: StartUp overwrites most of them on each shot, for example
        /// speed goes from 20 here to 1 there.
        /// </summary>
        public Spada(ContentManager cm) {
            LoadContent(cm);

            name = (int)Armi.SPADA;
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
            marginLeft = 0f;
            marginRight = 32f;
            marginTop = 0f;
            marginBottom = 32f;
            idleBeforeStart = 0;
            firstHitFrame = 0;

            mustDrawMissWhenEndsPath = false;

            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustBleed = false;
            mustBurn = false;
            mustDrawMissWhenEndsTTL = false;
            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = true;
            speed = 20f;
            isActive = false;
            mustGoOverGround = 0;
            isRotatingFollowingAim = true;
        }


        /// <summary>
        /// Loads textures through the given ContentManager. Only the weapon's own sprites come from
        /// disk; hit and miss visuals reuse the common ones except the fire hit.
        /// </summary>
        private void LoadContent(ContentManager cm) {
            normalBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Spada"), 0.06f, true);

            normalHitAnimation = Art.CommonBulletHitAnimation;
            normalMissAnimation = Art.CommonBulletMissAnimation;

            piaghe1Animation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PiagheSword"), 0.09f, false);
            piaghe2Animation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PiagheSword2"), 0.09f, false);
            piaghe3Animation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PiagheSword3"), 0.09f, false);

            // The slash setup has no dedicated hit or miss visuals and falls back to the common
            // ones.
            piagheHitAnimation = normalHitAnimation;
            piagheMissAnimation = normalMissAnimation;

            fuocoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SferadiFuoco2"), 0.04f, true);
            fuocoHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.05f, false);
            fuocoMissAnimation = normalMissAnimation;
        }


        /// <summary>
        /// Static, so all Spada instances draw from one generator; it is used only to pick the
        /// slash variant.
        /// </summary>
        static Random n = new Random();



        /// <summary>
        /// Prepares one shot. traiettoriaLoadedH and traiettoriaLoadedD are stored for later use,
        /// and only the horizontal fire shot passes the H list to loadTraiettoria.
        /// verticalShotDirection chooses the branch by its sign, while VerticalShotDir is only
        /// passed on to loadTraiettoria.
        /// </summary>
        public override void StartUp(
            Vector2 kandarPos,
            int armourWear,
            int facing,
            bool isDucking,
            int verticalShotDirection,
            int VerticalShotDir,
            Boolean hasGiroscopio,
            ref List<Vector2> traiettoriaLoadedH,
            ref List<Vector2> traiettoriaLoadedD) {

            // Reset on each call because only the armour 2 branch sets isAttachedToKandar to true;
            // without this, a base shot fired after a slash would stay attached.
            isAttachedToKandar = false;
            isMagicWeapon = false;
            isActive = true;
            this.facing = facing;
            acceleration = 0.2f;
            name = (int)Armi.SPADA;

            // indossatura base
            nameSound = 1;

            armourKind = armourWear;
            firstHitFrame = 0;
            mustDrawMissWhenEndsPath = false;
            explodesOnEnemies = false;
            explodesOnGround = false;
            explodesOnEndPath = false;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustBurn = false;
            mustElectric = false;
            mustDrawMissWhenEndsTTL = false;
            isBouncing = false;
            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = true;
            explodesOnGround = false;

            // Base armour spawn offsets. Standing right uses X 40, while the other three cases use
            // X 80.
            offsetStartPosStandLeftX = 80;
            offsetStartPosStandLeftY = 50;

            offsetStartPosDuckLeftX = 80;
            offsetStartPosDuckLeftY = 90;

            offsetStartPosStandRightX = 40;
            offsetStartPosStandRightY = 50;

            offsetStartPosDuckRightX = 80;
            offsetStartPosDuckRightY = 90;

            // Base margins, which the armour branches and the vertical-shot block below may
            // replace.
            marginLeft = -24f;
            marginRight = 128f;
            marginTop = -104f;
            marginBottom = 198f;

            idleBeforeStart = 0;
            firstHitFrame = 0;

            isEnemyPassable = false;
            speed = 1f;
            damage = 23;
            timeToLive = 0f;
            mustGoOverGround = 0;
            isRotatingFollowingAim = true;
            mustDrawAdditive = false;
            scale = 0.9f;

            sprite.FrameIndex = 0;
            color = Color.White;

            // Default trajectory vectors: 200 horizontally, 500 down, 300 up. Armour 2 and 3
            // change D and U after the position is computed but before loadTraiettoria reads them.
            TraiettoriaH.X = 200f;
            TraiettoriaH.Y = 0f;

            TraiettoriaD.X = 0f;
            TraiettoriaD.Y = 500f;

            TraiettoriaU.X = 0f;
            TraiettoriaU.Y = -300f;

            // Fire setup: an exploding, flaming orb with its own speed, damage, smaller margins
            // and spawn offsets. Unlike the other setups, it is drawn in front of the wielder.
            if (armourWear == 3)
            {
                nameSound = (int)WeaponAudioData.Fuoco;

                bulletAnimation = fuocoAnimation;
                bulletHitAnimation = fuocoHitAnimation;
                bulletMissAnimation = fuocoMissAnimation;
                explodesOnEnemies = true;
                explodesOnGround = true;
                explodesOnEndPath = true;
                isRotatingFollowingAim = true;
                mustDrawAdditive = true;
                isEnemyPassable = false;
                mustFlame = true;
                mustBurn = false;

                damage = 10;
                speed = 12f;
                marginLeft = -30f;
                marginRight = 60f;
                marginTop = -30f;
                marginBottom = 60f;

                isBackDrawToKandar = false;

                offsetStartPosStandLeftX = 85;
                offsetStartPosStandLeftY = 40;

                offsetStartPosDuckLeftX = 85;
                offsetStartPosDuckLeftY = 50;

                offsetStartPosStandRightX = 40;
                offsetStartPosStandRightY = 40;

                offsetStartPosDuckRightX = 40;
                offsetStartPosDuckRightY = 50;
            }

            else if (armourWear == 2)
            {
                // Slash setup: the shot is attached to the wielder and expires after timeToLive,
                // using wide margins and offsets that place it well ahead of the body.
                isBackDrawToKandar = true;
                isAttachedToKandar = true;

                scale = 0.8f;

                timeToLive = 0.5f;
                mustDrawMissWhenEndsTTL = false;

                piagheAnimation = piaghe1Animation;
                // Next(3) returns 0, 1 or 2 with equal chance. 0 keeps piaghe1, 1 picks piaghe2
                // and 2 picks piaghe3.
                int piagheAnim = n.Next(3);
                if (piagheAnim == 1) piagheAnimation = piaghe2Animation;
                if (piagheAnim == 2) piagheAnimation = piaghe3Animation;

                offsetStartPosStandLeftX = 180;
                offsetStartPosStandLeftY = 50;

                offsetStartPosDuckLeftX = 160;
                offsetStartPosDuckLeftY = 90;

                offsetStartPosStandRightX = -40;
                offsetStartPosStandRightY = 50;

                offsetStartPosDuckRightX = -40;
                offsetStartPosDuckRightY = 90;
                // Vertical slashes replace only the standing offsets, so a ducking vertical slash
                // keeps the duck offsets above. Up uses X 60 and Y -40 for both facings; down then
                // overrides these with X 80 or 40 and Y 180.
                if (verticalShotDirection != 0)
                {
                    offsetStartPosStandLeftX = 60;
                    offsetStartPosStandRightX = 60;
                    offsetStartPosStandLeftY = -40;
                    offsetStartPosStandRightY = -40;
                    if (verticalShotDirection > 0)
                    {
                        offsetStartPosStandLeftX = 80;
                        offsetStartPosStandRightX = 40;
                        offsetStartPosStandLeftY = 180;
                        offsetStartPosStandRightY = 180;
                    }
                }


                bulletAnimation = piagheAnimation;
                bulletHitAnimation = piagheHitAnimation;
                bulletMissAnimation = piagheMissAnimation;
                damage = 20;
                mustDrawAdditive = true;
                marginLeft = -120;
                // 250 in total.
                marginRight = 110+140;
                marginTop = -90;
                marginBottom = 150;
            }
            else    // indossatura base 
            {
                // Only the animations are assigned here; every other value keeps the defaults set
                // above.
                bulletAnimation = normalBulletAnimation;
                bulletHitAnimation = normalHitAnimation;
                bulletMissAnimation = normalMissAnimation;
            }


            // A negative facing uses the "Right" offsets. Example: kandarPos (100,200), base
            // armour, standing gives (140,250) and ducking gives (180,290). With facing 1 and
            // armour 2 standing, the "Left" offsets give (280,250).
            if (facing < 0)  // direction left to right
            {
                position.X = kandarPos.X + offsetStartPosStandRightX;
                position.Y = kandarPos.Y + offsetStartPosStandRightY;

                if (isDucking)
                {
                    position.X = kandarPos.X + offsetStartPosDuckRightX;
                    position.Y = kandarPos.Y + offsetStartPosDuckRightY;
                }
            }
            else     // direction right to left
            {
                position.X = kandarPos.X + offsetStartPosStandLeftX;
                position.Y = kandarPos.Y + offsetStartPosStandLeftY;

                if (isDucking)
                {
                    position.X = kandarPos.X + offsetStartPosDuckLeftX;
                    position.Y = kandarPos.Y + offsetStartPosDuckLeftY;
                }
            }


            // Stores the stick's vertical direction; a positive value is treated as down and a
            // negative one as up, as the margin block below shows.
            verticalDirection = verticalShotDirection;  // stick direction

            // Slashes reach 400 both up and down, and the fire orb goes 600 down; the up vector
            // stays at -300 for the fire orb and the base sword.
            if (armourWear == 2)
            {
                TraiettoriaU.Y = -400f;
                TraiettoriaD.Y = 400;
            }
            if (armourWear == 3)
                TraiettoriaD.Y = 600;

            // The caller's precomputed lists are stored before base.StartUp runs.
            TraiettoriaLoadedH = traiettoriaLoadedH;
            TraiettoriaLoadedD = traiettoriaLoadedD;
            base.StartUp(
            Position
            );
            // The margins are reassigned after base.StartUp. The general vertical values come
            // first, then armour 3 or 2 replaces them. Down uses marginBottom 118 and up uses 128
            // for the base sword.
            if (verticalShotDirection > 0)
            {
                marginLeft = -100f;
                marginRight = 200f;
                marginTop = 0f;
                marginBottom = 98f+20;
                if (armourWear == 3)
                {
                    marginLeft = -30f;
                    marginRight = 60f;
                    marginTop = -30f;
                    marginBottom = 60f;
                }
                if (armourWear == 2)
                {
                    marginLeft = -120f;
                    marginRight = 120f+110;
                    marginTop = -120f;
                    marginBottom = 200f;
                }
                loadTraiettoria(TraiettoriaD, facing, VerticalShotDir);
            }
            else if (verticalShotDirection < 0)
            {
                marginLeft = -100f;
                marginRight = 200f;
                marginTop = -100f;
                marginBottom = 108f+20;
                if (armourWear == 3)
                {
                    marginLeft = -30f;
                    marginRight = 60f;
                    marginTop = -30f;
                    marginBottom = 60f;
                }
                if (armourWear == 2)
                {
                    marginLeft = -120f;
                    marginRight = 120f+110;
                    marginTop = -120f;
                    marginBottom = 200f;
                }
                loadTraiettoria(TraiettoriaU, facing, VerticalShotDir);
            }
            else
            {
                // Only the horizontal fire orb follows the preloaded horizontal path; other
                // horizontal shots use TraiettoriaH.
                if (armourWear == 3)
                {
                    loadTraiettoria(ref TraiettoriaLoadedH, facing);
                }
                else
                    loadTraiettoria(TraiettoriaH, facing, VerticalShotDir);
            }

            // Centres the origin on a frame. Every armour branch sets bulletAnimation, so it is
            // never left unset here. Integer division drops halves, for example a width of 65
            // gives 32.
            origin.X = bulletAnimation.FrameWidth / 2;
            origin.Y = bulletAnimation.FrameHeight / 2;
        }
    }
}
