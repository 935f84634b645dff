/*
 * Sets up an electric projectile that starts exactly at kandarPos with no offset, is drawn
 * additively behind Kandar, and passes through walls and enemies. The constructor loads the
 * animations once. Each StartUp call then resets every flag and number, hands kandarPos to
 * base.StartUp, and only after that loads the path from TraiettoriaH and facing.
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
    class FulmineMartelloEsploso : Weapon
    {
        public FulmineMartelloEsploso(ContentManager cm)
        {
            LoadContent(cm);
        }
        private void LoadContent(ContentManager cm)
        {
            // The hit animation is loaded per instance from the ContentManager, while the miss
            // animation is taken from Art instead.
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/AnelloSaturno"), 0.12f, true);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/SparkHit"), 0.05f, false);
            bulletMissAnimation = Art.CommonBulletMissAnimation;
        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            armourKind = 8;
            nameSound = 6;
            
            isActive = true;
            isAttachedToKandar = false;
            isMagicWeapon = false;

            isBackDrawToKandar = true;
            isDrawOverAlpha = false;

            isRotatingFollowingAim = false;
            isRotatingPerSe = false;
            marginLeft = -32f;
            marginRight = 64f;
            marginTop = -32f;
            marginBottom = 64f;
            mustGoOverGround = 0;
            isWallPassable = true;
            isEnemyPassable = true;
            isEnemyBlockPassable = false;
            mustDrawMissWhenEndsPath = false;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = true;
            mustBurn = false;
            mustBleed = false;
            mustDrawMissWhenEndsTTL = false;
            isBouncing = false;
            // timeToLive 1 with speed 20 and damage 1. Every field is reassigned here, so values
            // left over from a previous shot do not carry into the next one.
            timeToLive = 1f;
            damage = 1f;
            speed = 20f;
            scale = 1f;

            name = 84;

            scale = 1f;
            mustDrawAdditive = true;
            // The path is 10 along X and -1000 along Y, so it is almost entirely vertical. It is
            // passed with facing and 0 to loadTraiettoria, which runs after base.StartUp.
            TraiettoriaH.X = 10f;
            TraiettoriaH.Y = -1000f;
            base.StartUp(kandarPos);
            loadTraiettoria(TraiettoriaH, facing, 0);
        }
    }
}
