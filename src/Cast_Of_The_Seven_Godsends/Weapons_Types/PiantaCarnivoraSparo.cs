/*
 * Defines the bullet fired by the plant turret; name 42 is set in both constructors and again in
 * StartUp. The parameterless constructor loads no animations, so only instances built with a
 * ContentManager have bullet graphics. StartUp sets the collision and damage values and calls
 * base.StartUp with kandarPos. It then sets a 1000-long horizontal path and a 32,32 origin before
 * calling loadTraiettoria.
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
    class PiantaCarnivoraSparo : Weapon
    {
        public PiantaCarnivoraSparo()
        {
            name = 42;
        }
        public PiantaCarnivoraSparo(ContentManager cm)
        {
            name = 42;
            LoadContent(cm);
        }
        private void LoadContent(ContentManager cm)
        {
            // Hit and miss both load PlantBulletExplode, so a hit and a miss show the same burst,
            // each as its own Animation instance.
            bulletAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PlantBullet"), 0.05f, false);
            bulletHitAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PlantBulletExplode"), 0.05f, false);
            bulletMissAnimation = new Animation(cm.Load<Texture2D>("Graphics/Weapons/PlantBulletExplode"), 0.05f, false);

        }

        public override void StartUp(Vector2 kandarPos, int armourWear, int facing, bool isDucking, int verticalShotDirection, int VerticalShotDir, bool hasGiroscopio, ref List<Vector2> traiettoriaLoadedH, ref List<Vector2> traiettoriaLoadedD)
        {
            name = 42;
            isActive = true;
            // The Left and Right offsets are identical, so facing does not change them; only
            // ducking does, moving Y from 40 to 80.
            offsetStartPosStandLeftX = 65f;
            offsetStartPosStandLeftY = 40f;
            offsetStartPosDuckLeftX = 65f;
            offsetStartPosDuckLeftY = 80f;
            offsetStartPosStandRightX = 65f;
            offsetStartPosStandRightY = 40f;
            offsetStartPosDuckRightX = 65f;
            offsetStartPosDuckRightY = 80f;
            marginLeft = -76f;
            marginRight = 80f;
            marginTop = -100f;
            marginBottom =212f;
            idleBeforeStart = 0;
            firstHitFrame = 0;
            isEnemyPassable = false;
            isEnemyBlockPassable = false;
            isWallPassable = false;
            mustDrawMissWhenEndsPath = false;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustDrawMissWhenEndsTTL = false;
            // timeToLive 0 with speed 20 and damage 40. The bullet is stopped by walls, enemies
            // and enemy blocks.
            timeToLive = 0f;
            speed = 20;
            damage = 40;
            mustGoOverGround = 0;

            isRotatingFollowingAim = true;
            isMagicWeapon = true;
            isDrawOverAlpha = false;
            isBackDrawToKandar = true;

            // Path and origin are set after base.StartUp, so these values replace anything the
            // base call put into TraiettoriaH or origin.
            base.StartUp(kandarPos);

            TraiettoriaH.X = 1000;
            TraiettoriaH.Y = 0;
            origin.X = 32f;
            origin.Y = 32f;

            loadTraiettoria(TraiettoriaH, facing, 0);
        }
    }
}
