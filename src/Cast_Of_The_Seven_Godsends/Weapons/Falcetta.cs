/*
 * Throws the sickle. The constructor loads its looping animation and shares the common hit and
 * miss animations. StartUp sets the shot's settings and places it beside Kandar. It then calls
 * base.StartUp and loads the horizontal path for the facing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    // The sickle FamiglioMorte throws (Armi.FALCETTA): spins ahead along the straight path.
    class Falcetta : Weapon
    {
        public Falcetta(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Falcetta"), 0.05f, true);
            bulletHitAnimation = Art.CommonBulletHitAnimation;
            bulletMissAnimation = Art.CommonBulletMissAnimation;
            name = (int)Armi.FALCETTA;
            isActive = false;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir,
            bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            isActive = true;
            this.facing = facing;
            name = (int)Armi.FALCETTA;
            // 1 is the Brandistocco key of WeaponAudioData.
            nameSound = 1;
            armourKind = armourWear;
            isAttachedToKandar = false;
            isMagicWeapon = false;
            isBackDrawToKandar = false;
            mustDrawAdditive = false;
            isDrawOverAlpha = false;
            isEnemyPassable = true;
            isEnemyBlockPassable = false;
            isWallPassable = true;
            isRotatingPerSe = true;
            isRotatingFollowingAim = false;
            // This is the spin step for the self-rotation switched on above, since aim-following
            // rotation is off.
            rotationDegree = 0.3f;
            mustBleed = true;
            mustPoison = mustFlame = mustFreeze = mustElectric = mustBurn = false;
            mustDrawMissWhenEndsPath = true;
            mustDrawMissWhenEndsTTL = false;
            idleBeforeStart = 0;
            timeToLive = 0;
            acceleration = 0;
            speed = 16;
            damage = 6;
            scale = 1f;
            color = Color.White;
            marginLeft = -24;
            marginTop = -24;
            marginRight = 48;
            marginBottom = 48;

            // The start point is 40 px ahead in the facing direction and 30 px below kandarPos, so
            // kandarPos (100, 200) with facing -1 gives (60, 230).
            position = new Vector2(kandarPos.X + 40 * facing, kandarPos.Y + 30);
            verticalDirection = verticalShotDirection;
            base.StartUp(position);
            // Runs after base.StartUp, and only the horizontal path list is loaded, with facing
            // passed on.
            loadTraiettoria(ref traiettoriaLoadedH, facing);

            // Puts the origin at the frame centre, so a 48 by 48 frame gives (24, 24) and the
            // sickle spins about its middle.
            origin.X = bulletAnimation.FrameWidth / 2;
            origin.Y = bulletAnimation.FrameHeight / 2;
        }
    }
}
