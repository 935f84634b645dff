/*
 * Configures the halberd projectile. The constructor loads the normal, fire and bleeding variants
 * once. Each StartUp resets all flags, picks the variant and damage from the worn armour, sets the
 * start point from facing and ducking, and loads a trajectory by vertical aim. The projectile
 * stops on enemies, blocks and walls and rotates to follow its aim.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    // The halberd, Kandar's first weapon (Armi.BRANDISTOCCO): thrown straight ahead, up or down.
    class Brandistocco : Weapon
    {
        Animation normalBulletAnimation;

        public Brandistocco(ContentManager cm)
        {
            // Loading every variant here lets StartUp switch between them by reference for each
            // throw.
            LoadContent(cm);
            name = (int)Armi.BRANDISTOCCO;
            isActive = false;
        }

        private void LoadContent(ContentManager cm)
        {
            normalBulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Brandistocco"), 0.06f, true);
            piagheAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Brandistocco_Piaghe"), 0.06f, true);
            piagheHitAnimation = Art.GetFiottoSangueAnimation();
            piagheMissAnimation = Art.CommonBulletMissAnimation;
            fuocoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Flamer"), 0.05f, true);
            fuocoHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.05f, false);
            fuocoMissAnimation = Art.CommonBulletMissAnimation;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir,
            bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            isActive = true;
            this.facing = facing;
            name = (int)Armi.BRANDISTOCCO;
            nameSound = (int)WeaponAudioData.Brandistocco;
            armourKind = armourWear;
            isAttachedToKandar = false;
            isMagicWeapon = false;
            isBackDrawToKandar = false;
            isDrawOverAlpha = false;
            mustDrawAdditive = false;
            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = false;
            isBouncing = false;
            isRotatingFollowingAim = true;
            isRotatingPerSe = false;
            explodesOnEnemies = explodesOnGround = explodesOnEndPath = false;
            mustPoison = mustFlame = mustFreeze = mustElectric = mustBleed = mustBurn = false;
            mustDrawMissWhenEndsPath = false;
            mustDrawMissWhenEndsTTL = false;
            mustGoOverGround = 0;
            idleBeforeStart = 0;
            firstHitFrame = 0;
            timeToLive = 0;
            acceleration = 0;
            speed = 22;
            damage = 10;
            scale = 1f;
            color = Color.White;
            // Each throw's animation starts at its first frame.
            sprite.FrameIndex = 0;

            offsetStartPosStandLeftX = 95;
            offsetStartPosStandLeftY = 40;
            offsetStartPosDuckLeftX = 95;
            offsetStartPosDuckLeftY = 80;
            offsetStartPosStandRightX = 15;
            offsetStartPosStandRightY = 40;
            offsetStartPosDuckRightX = 15;
            offsetStartPosDuckRightY = 80;

            marginLeft = -32;
            marginTop = -16;
            marginRight = 64;
            marginBottom = 32;

            // Demon_Of_Flame gives a fire halberd, drawn additively with mustFlame, for 8 damage;
            // Spirit_Of_Time_Space gives a bleeding one for 12; any other armour keeps the plain
            // halberd at 10.
            if (armourWear == (int)KandarArmor.Demon_Of_Flame)
            {
                nameSound = (int)WeaponAudioData.Fuoco;
                bulletAnimation = fuocoAnimation;
                bulletHitAnimation = fuocoHitAnimation;
                bulletMissAnimation = fuocoMissAnimation;
                mustFlame = true;
                mustDrawAdditive = true;
                damage = 8;
            }
            else if (armourWear == (int)KandarArmor.Spirit_Of_Time_Space)
            {
                nameSound = (int)WeaponAudioData.Piaghe;
                bulletAnimation = piagheAnimation;
                bulletHitAnimation = piagheHitAnimation;
                bulletMissAnimation = piagheMissAnimation;
                mustBleed = true;
                damage = 12;
            }
            else
            {
                bulletAnimation = normalBulletAnimation;
                bulletHitAnimation = Art.CommonBulletHitAnimation;
                bulletMissAnimation = Art.CommonBulletMissAnimation;
            }

            // facing < 0 uses the Right offsets (x 15) and any other facing uses the Left ones (x
            // 95). Ducking lowers the start by 40 px: facing 1, ducking, at (100, 200) starts at
            // (195, 280).
            if (facing < 0)
                position = kandarPos + (isDucking ? new Vector2(offsetStartPosDuckRightX, offsetStartPosDuckRightY) : new Vector2(offsetStartPosStandRightX, offsetStartPosStandRightY));
            else
                position = kandarPos + (isDucking ? new Vector2(offsetStartPosDuckLeftX, offsetStartPosDuckLeftY) : new Vector2(offsetStartPosStandLeftX, offsetStartPosStandLeftY));

            verticalDirection = verticalShotDirection;
            TraiettoriaH = new Vector2(1400, 0);
            TraiettoriaU = new Vector2(0, -800);
            TraiettoriaD = new Vector2(0, 900);
            // The preset lists come in by reference from the caller and are kept on the weapon
            // before one is loaded.
            TraiettoriaLoadedH = traiettoriaLoadedH;
            TraiettoriaLoadedD = traiettoriaLoadedD;

            base.StartUp(Position);
            // Positive vertical aim follows the downward preset list, negative aim the straight-up
            // vector (0, -800) with VerticalShotDir, and zero the horizontal preset list.
            if (verticalShotDirection > 0)
                loadTraiettoria(ref TraiettoriaLoadedD, facing);
            else if (verticalShotDirection < 0)
                loadTraiettoria(TraiettoriaU, facing, VerticalShotDir);
            else
                loadTraiettoria(ref TraiettoriaLoadedH, facing);

            // The origin is set after the armour branch because each variant's animation can have
            // its own frame size; it centres rotation and drawing on the frame's middle.
            origin.X = bulletAnimation.FrameWidth / 2;
            origin.Y = bulletAnimation.FrameHeight / 2;
        }
    }
}
