/*
 * Fires the dragon familiar's fireball. The constructor loads its looping animation and the fire
 * hit animation and shares the common miss animation. StartUp sets the shot's settings and places
 * it beside the shooter. It then calls base.StartUp and loads the horizontal path for the facing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    // The fireball of FamiglioDraghetto, the dragon familiar (Armi.PALLA_DRAGHETTO).
    class PallaDraghetto : Weapon
    {
        public PallaDraghetto(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PallaDraghetto"), 0.05f, true);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.05f, false);
            bulletMissAnimation = Art.CommonBulletMissAnimation;
            name = (int)Armi.PALLA_DRAGHETTO;
            isActive = false;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir,
            bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            isActive = true;
            this.facing = facing;
            name = (int)Armi.PALLA_DRAGHETTO;
            nameSound = (int)WeaponAudioData.Fuoco;
            armourKind = armourWear;
            isAttachedToKandar = false;
            isMagicWeapon = false;
            isBackDrawToKandar = false;
            mustDrawAdditive = true;
            isDrawOverAlpha = false;
            // Unlike the sickle, the fireball does not pass through enemies.
            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = true;
            isRotatingFollowingAim = true;
            isRotatingPerSe = false;
            mustFlame = true;
            mustPoison = mustFreeze = mustElectric = mustBleed = mustBurn = false;
            mustDrawMissWhenEndsPath = true;
            mustDrawMissWhenEndsTTL = false;
            idleBeforeStart = 0;
            timeToLive = 0;
            // This is the only weapon here that accelerates: it starts at speed 8 with
            // acceleration 0.5.
            acceleration = 0.5f;
            speed = 8;
            damage = 8;
            scale = 1f;
            color = Color.White;
            marginLeft = -24;
            marginTop = -24;
            marginRight = 48;
            marginBottom = 48;

            // The start point is 60 px ahead in the facing direction and 20 px down, so kandarPos
            // (500, 300) with facing 1 gives (560, 320).
            position = new Vector2(kandarPos.X + 60 * facing, kandarPos.Y + 20);
            verticalDirection = verticalShotDirection;
            base.StartUp(position);
            // Runs after base.StartUp and loads from the horizontal list only.
            loadTraiettoria(ref traiettoriaLoadedH, facing);

            // Puts the origin at the frame centre, the point the aim-following rotation turns the
            // ball about.
            origin.X = bulletAnimation.FrameWidth / 2;
            origin.Y = bulletAnimation.FrameHeight / 2;
        }
    }
}
