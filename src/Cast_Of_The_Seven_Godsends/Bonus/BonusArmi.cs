/*
 * Weapon bonus: LoadContent loads the three weapon icons in weapon order, and StartUp maps the
 * weapon number to its icon before the base StartUp places it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Weapon icon (effect 4): effectValue is the weapon Kandar launches (1 Brandistocco, 2 Lamarotante, 3 Spada).
    /// </summary>
    class BonusArmi : Bonus
    {
        Animation[] weaponAnimations;

        public void LoadContent(ContentManager cm)
        {
            weaponAnimations = new Animation[]
            {
                new Animation(cm.Load<Texture2D>("Graphics/Bonus/Icona_Arma_Brandistocco"), 0.1f, true),
                new Animation(cm.Load<Texture2D>("Graphics/Bonus/Icona_Arma_LamaRotante"), 0.1f, true),
                new Animation(cm.Load<Texture2D>("Graphics/Bonus/Icona_Arma_Spada"), 0.1f, true)
            };
            stareAnimation = weaponAnimations[0];
        }

        public void StartUp(int weapon, Vector2 pos)
        {
            effect = 4;
            effectValue = weapon;
            // Weapons 1..3 map to indexes 0..2; out-of-range numbers are clamped for the icon
            // only, so weapon 7 shows the Spada icon while effectValue stays 7.
            stareAnimation = weaponAnimations[MathHelper.Clamp(weapon, 1, 3) - 1];
            StartUp(pos);
        }
    }
}
