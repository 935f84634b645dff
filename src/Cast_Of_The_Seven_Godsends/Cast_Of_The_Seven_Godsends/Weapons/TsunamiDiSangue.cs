/*
 * Builds a blood-tsunami magic weapon. The constructor loads a looping head animation and a
 * looping body animation. StartUp then sets the projectile up as a bleeding, additively drawn shot
 * that passes through enemies, enemy blocks and walls. Finally it hands off to the base Weapon
 * startup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Cast_Of_The_Seven_Godsends
{
    class TsunamiDiSangue:Weapon
    {
        /// <summary>
        /// Loading content here means both animation fields exist before StartUp assigns the head
        /// animation to bulletAnimation.
        /// </summary>
        public TsunamiDiSangue(ContentManager cm)
        {
            LoadContent(cm);
        }

        private void LoadContent(ContentManager cm)
        {
            tsunamiTestaAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Weapons/Magia_PIAGHE_Tsunami_Testa"),
                0.1f, true);
            tsunamiCorpoAnimation = new Animation(cm.Load<Texture2D>(@"Graphics/Weapons/Magia_PIAGHE_Tsunami_Corpo"),
                0.1f, true);

            // Until StartUp runs, the bullet shows the body animation and has empty hit and miss
            // effects.
            bulletAnimation = tsunamiCorpoAnimation;
            bulletHitAnimation = Art.EmptyAnimation;
            bulletMissAnimation = Art.EmptyAnimation;

            
        }
        public override void StartUp(Vector2 posStart)
        {
            isAttachedToKandar = false;
            name = (int)THANATOS_NAMES.TSUNAMI_DI_SANGUE;
            isBackDrawToKandar = false;

            isAttachedToKandar = false;
            
            
            isMagicWeapon = true;
            isDrawOverAlpha = false;
            scale = 2.01f;
            isActive = true;
            speed = 18;
            damage = 3;
            isEnemyPassable = true;
            isEnemyBlockPassable = true;
            isWallPassable = true;
            mustDrawMissWhenEndsPath = false;
            mustDrawAdditive = true;
            mustPoison = false;
            mustFlame = false;
            mustFreeze = false;
            mustElectric = false;
            mustBleed =true;
            mustBurn = false;
            mustDrawMissWhenEndsTTL = false;
                        isBouncing = false;
            // This replaces the body animation chosen in LoadContent with the head animation for
            // the shot itself.
            bulletAnimation = tsunamiTestaAnimation;
            // On hit, the shot plays a blood-spurt animation in place of the empty one set in
            // LoadContent.
            bulletHitAnimation = Art.GetFiottoSangueAnimation();


            marginLeft = -100f;
            marginRight = 312f;
            marginTop = -80f;
            marginBottom = 612f;
            isBackDrawToKandar = false;

            // The base call comes last, so the base startup runs with every field above already
            // assigned.
            base.StartUp(posStart);
        }

        public Animation tsunamiTestaAnimation;
        public Animation tsunamiCorpoAnimation;
    }
}
