/*
 * Armour bonus: LoadContent loads the three icons that StartUp needs. Each StartUp picks the icon
 * and tint for the armour value, then the base StartUp places the icon and starts its animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Armour icon (effect 3): effectValue is the armour (1 silver, 2 Piaghe, 3 Fuoco) or a prism (101 ruby, 102 emerald).
    /// </summary>
    class BonusArmature : Bonus
    {
        Animation armourAnimation, rubinoAnimation, smeraldoAnimation;

        public void LoadContent(ContentManager cm)
        {
            armourAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Icona_Armatura"), 0.1f, true);
            rubinoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Sfera_Armature"), 0.1f, true);
            smeraldoAnimation = new Animation(cm.Load<Texture2D>("Graphics/Bonus/Sfera_Armature2"), 0.1f, true);
            stareAnimation = armourAnimation;
        }

        public void StartUp(int armour, Vector2 pos)
        {
            effect = 3;
            effectValue = armour;
            // Reset first, so a tint from an earlier StartUp on this instance does not carry over
            // to a prism.
            color = Color.White;
            if (armour == 101) stareAnimation = rubinoAnimation;
            else if (armour == 102) stareAnimation = smeraldoAnimation;
            else
            {
                stareAnimation = armourAnimation;
                // Plain armours share one icon and differ only by tint; any value other than
                // PIAGHE and FUOCO shows silver.
                if (armour == (int)Armature.PIAGHE) color = Color.MediumPurple;
                else if (armour == (int)Armature.FUOCO) color = Color.OrangeRed;
                else color = Color.Silver;
            }
            StartUp(pos);
        }
    }
}
