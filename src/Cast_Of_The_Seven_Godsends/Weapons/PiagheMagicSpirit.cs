/*
 * Casts the spectre. The constructor loads its looping animation, takes a blood-spray hit
 * animation from Art and uses an empty miss animation. StartUp sets the settings and places the
 * spectre ahead of Kandar at his own height. It then calls base.StartUp and loads the horizontal
 * path for the facing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    // "Agonia spettrale" (Armi.MAGIA_PIAGHE_SPETTRO): a spectre floats ahead of Kandar, through the enemies.
    class PiagheMagicSpirit : Weapon
    {
        public PiagheMagicSpirit(ContentManager cm)
        {
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/Magia_PIAGHE_Spettro"), 0.08f, true);
            // Fetched through a call instead of a shared field, unlike the common animations the
            // other weapons take from Art.
            bulletHitAnimation = Art.GetFiottoSangueAnimation();
            bulletMissAnimation = Art.EmptyAnimation;
            // name stays unset until StartUp runs.
            isActive = false;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir,
            bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            isActive = true;
            this.facing = facing;
            name = (int)Armi.MAGIA_PIAGHE_SPETTRO;
            nameSound = (int)WeaponAudioData.Piaghe;
            armourKind = armourWear;
            isAttachedToKandar = false;
            isMagicWeapon = true;
            isBackDrawToKandar = false;
            isDrawOverAlpha = false;
            mustDrawAdditive = true;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            isRotatingFollowingAim = false;
            isRotatingPerSe = false;
            isBouncing = false;
            mustBleed = true;
            mustPoison = mustFlame = mustFreeze = mustElectric = mustBurn = false;
            mustDrawMissWhenEndsPath = false;
            mustDrawMissWhenEndsTTL = false;
            idleBeforeStart = 0;
            timeToLive = 0;
            acceleration = 0;
            speed = 12;
            damage = 5;
            scale = 1.01f;
            color = Color.White;
            // These are the widest margins here: -100 and -120 on the left and top, 200 and 240 on
            // the right and bottom, against -24 and 48 for the sickle.
            marginLeft = -100;
            marginTop = -120;
            marginRight = 200;
            marginBottom = 240;

            // The spectre starts 60 px ahead in the facing direction with no vertical offset, so
            // kandarPos (400, 300) with facing -1 gives (340, 300).
            position = new Vector2(kandarPos.X + 60 * facing, kandarPos.Y);
            verticalDirection = verticalShotDirection;
            base.StartUp(position);
            loadTraiettoria(ref traiettoriaLoadedH, facing);
        }
    }
}
