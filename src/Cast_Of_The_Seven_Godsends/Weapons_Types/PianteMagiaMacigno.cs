/*
 * Defines a spinning boulder that appears above and beside Kandar, moves at speed 8 with
 * acceleration 0.015, and passes through walls and enemies. StartUp resets the sprite frame, sets
 * the flags and a rotation signed by facing, and picks a start offset from facing. It then calls
 * base.StartUp with that position. Misses use Art.EmptyAnimation, and a separate bulletAnimation2
 * is loaded next to the creation animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;


namespace Cast_Of_The_Seven_Godsends
{
    class PianteMagiaMacigno : Weapon
    {
        public PianteMagiaMacigno(ContentManager cm)
        {
            LoadContent(cm);
            isActive = false;
        }
        private void LoadContent(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/AttaccomassoCreation"), 0.1f, false);
            bulletAnimation2 = new Animation(cm.Load<Texture2D>("Graphics/Weapons/AttaccomassoFreez"), 0.1f, true);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/HitMacigno"), 0.05f, false);
            bulletMissAnimation = Art.EmptyAnimation;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            name = 44;
            origin.X = bulletMissAnimation.FrameWidth / 2;
            origin.Y = bulletMissAnimation.FrameWidth / 2;
            isMagicWeapon = true;
            isAttachedToKandar = false;
            scale = 2.01f;

            // Resets the sprite to its first frame so a reused instance starts its animation from
            // the beginning.
            sprite.FrameIndex = 0;
            isActive = true;

            speed = 8f;
            damage = 5f;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            mustDrawMissWhenEndsPath = true;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustBurn = false;
            mustBleed = false;
            mustDrawMissWhenEndsTTL = false;
            isRotatingFollowingAim = false;
            isRotatingPerSe = true;
            // rotation starts at 0.15 whatever the facing, while rotationDegree is 0.15 times
            // facing, so facing -1 gives -0.15.
            rotation = 0.15f;
            rotationDegree = 0.15f * facing;
            acceleration = 0.015f;

            // The ducking offsets equal the standing ones, so the isDucking branches below give
            // the same point as standing.
            offsetStartPosStandLeftX = 35f;
            offsetStartPosStandLeftY = -90f;
            offsetStartPosDuckLeftX = 35f;
            offsetStartPosDuckLeftY = -90f;
            offsetStartPosStandRightX = 15f;
            offsetStartPosStandRightY = -70f;
            offsetStartPosDuckRightX = 15f;
            offsetStartPosDuckRightY = -70f;

            this.facing = facing;
            mustDrawAdditive = false;

            isBackDrawToKandar = false;
            isBouncing = false;
            // Negative facing uses the Right offsets and any other value uses the Left ones.
            // Example: kandarPos (100, 200) gives (135, 110) for facing 1 and (115, 130) for
            // facing -1.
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

            // The margins are square, -60 to 120 on both axes, and are set just before
            // base.StartUp receives the computed position.
            firstHitFrame = 0;
            marginLeft = -60;
            marginRight = 120;
            marginTop = -60;
            marginBottom = 120;
            base.StartUp(position);


        }
    }
}
