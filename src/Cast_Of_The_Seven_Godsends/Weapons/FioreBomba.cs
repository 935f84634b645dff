/*
 * Defines a stationary area-effect magic bullet. The constructor loads a flower animation that
 * plays once, plus empty hit and miss animations. StartUp sets every shot value, places the bullet
 * at kandarPos plus the Right stand offsets, and passes kandarPos to base.StartUp.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cast_Of_The_Seven_Godsends
{
    class FioreBomba : Weapon
    {
        #region Costruttore et inizializzazione

        public Animation fioreBombaAnimation;

        public FioreBomba(ContentManager cm) : base()
        {
            LoadContent(cm);

            isActive = false;
        }

        void LoadContent(ContentManager cm)
        {
            fioreBombaAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/MagiaGarden"), 0.06f, false);

            bulletHitAnimation = Cast_Of_The_Seven_Godsends.Art.EmptyAnimation;
            bulletMissAnimation = Cast_Of_The_Seven_Godsends.Art.EmptyAnimation;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            name = 40;

            isAttachedToKandar = false;
            isMagicWeapon = true;
            isDrawOverAlpha = false;
            isBackDrawToKandar = false;

            // Uses the Right stand offsets whatever the values of facing and isDucking; this class
            // never assigns those offsets.
            position.X = kandarPos.X + offsetStartPosStandRightX;
            position.Y = kandarPos.Y + offsetStartPosStandRightY;

            scale = 2.01f;

            isActive = true;
            // A speed of 0.01 keeps the bullet almost in place for its 0.8-second timeToLive.
            speed = 0.01f;
            damage = 2;
            timeToLive = 0.8f;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;

            isRotatingPerSe = false;
            isRotatingFollowingAim = false;

            mustDrawMissWhenEndsPath = false;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustBurn = false;
            mustBleed = false;

            mustDrawMissWhenEndsTTL = false;

            bulletAnimation = fioreBombaAnimation;

            // Margins of -120 and 240 on both axes, against 0 and 64 for the single-target bullets
            // here.
            marginLeft = -120f;
            marginRight = 240f;
            marginTop = -120f;
            marginBottom = 240f;

            mustDrawAdditive = false;

            // Passes kandarPos, not the offset position, to base.StartUp.
            base.StartUp(kandarPos);
        }
        #endregion
        #region UPDATE and DRAW
        #endregion
    }
}
