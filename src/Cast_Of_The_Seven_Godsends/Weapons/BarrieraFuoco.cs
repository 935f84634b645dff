/*
 * Sets up the fire barrier spell. The constructor loads its animations once. StartUp resets every
 * property for a new cast, places the barrier ahead of Kandar and loads the horizontal trajectory
 * in the facing direction.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    // The fire barrier magic (Armi.MAGIA_FIRE_BARRIERA): a wall of fire rising in front of Kandar.
    class BarrieraFuoco : Weapon
    {
        public BarrieraFuoco(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_FIRE_Barriera"), 0.08f, true);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Fuoco_Hit"), 0.05f, false);
            // Nothing is shown on a miss.
            bulletMissAnimation = Art.EmptyAnimation;
            isActive = false;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir,
            bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            isActive = true;
            this.facing = facing;
            name = (int)Armi.MAGIA_FIRE_BARRIERA;
            nameSound = (int)WeaponAudioData.Fuoco;
            armourKind = armourWear;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isBackDrawToKandar = false;
            isDrawOverAlpha = false;
            mustDrawAdditive = true;
            // It passes through enemies, enemy blocks and walls, and carries both the flame and
            // burn effects.
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            isRotatingFollowingAim = false;
            isRotatingPerSe = false;
            isBouncing = false;
            mustFlame = true;
            mustBurn = true;
            mustPoison = mustFreeze = mustElectric = mustBleed = false;
            mustDrawMissWhenEndsPath = false;
            mustDrawMissWhenEndsTTL = false;
            idleBeforeStart = 0;
            timeToLive = 0;
            acceleration = 0;
            speed = 6;
            damage = 4;
            scale = 1.01f;
            color = Color.White;
            marginLeft = -64;
            marginTop = -128;
            marginRight = 128;
            marginBottom = 256;

            // It starts 200 px ahead along the facing and 60 px below Kandar's position: facing -1
            // at (500, 300) gives (300, 360).
            position = new Vector2(kandarPos.X + 200 * facing, kandarPos.Y + 60);
            verticalDirection = verticalShotDirection;
            base.StartUp(position);
            // The horizontal preset trajectory is followed whatever the vertical direction is.
            loadTraiettoria(ref traiettoriaLoadedH, facing);
        }
    }
}
