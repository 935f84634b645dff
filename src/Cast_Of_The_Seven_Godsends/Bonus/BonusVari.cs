/*
 * Miscellaneous bonus: LoadContent loads every icon once. StartUp turns the requested kind and
 * Kandar's state (lives, clover, familiars) into an effect code, an effectValue, an icon and a
 * tint, then calls the base StartUp to place it. Kinds without their own case take effect kind +
 * 3, and GetAnimation finds their icon from that code.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Miscellaneous icons. The kind LevelBonusManager asks for gives the effect:
    /// 0 mask (points), 1 scroll (points), 2 extra life (points once Kandar has MaxLives), 4 a familiar
    /// (Draghetto, or Gazza when Draghetto is already out), 5 an armour plate (HP+) or, when isPoints, small points;
    /// any other kind k gives effect k + 3 (6 Talismano, 7-9 gold/silver/bronze shield, 10-12 red/cyan/green ring,
    /// 15 belt, 16 gyroscope, 18 four-leaf clover: points if Kandar has it).
    /// </summary>
    class BonusVari : Bonus
    {
        public const int MaxLives = 9;

        Animation puntiAnimation, vitaAnimation, armaturaAnimation, draghettoAnimation, gazzaAnimation,
                  talismanoAnimation, scudoOroAnimation, scudoArgentoAnimation, scudoBronzoAnimation,
                  anelloRossoAnimation, anelloCianoAnimation, anelloVerdeAnimation,
                  cinturaAnimation, giroscopioAnimation, quadrifoglioAnimation, cornucopiaAnimation;

        /// <summary>
        /// Every icon here loops at 0.1 seconds a frame.
        /// </summary>
        Animation Load(ContentManager cm, string asset)
        {
            return new Animation(cm.Load<Texture2D>("Graphics/Bonus/" + asset), 0.1f, true);
        }

        public void LoadContent(ContentManager cm)
        {
            puntiAnimation = Load(cm, "Icona_Punti");
            vitaAnimation = Load(cm, "Icona_1UP");
            armaturaAnimation = Load(cm, "Icona_Armatura");
            draghettoAnimation = Load(cm, "FamiglioDraghetto");
            gazzaAnimation = Load(cm, "GazzaLadra");
            talismanoAnimation = Load(cm, "TalsmanoMagieIcona");
            scudoOroAnimation = Load(cm, "ScudoOroIcona");
            scudoArgentoAnimation = Load(cm, "ScudoArgentoIcona");
            scudoBronzoAnimation = Load(cm, "ScudoBronzoIcona");
            anelloRossoAnimation = Load(cm, "MaglioIcon");
            anelloCianoAnimation = Load(cm, "StivaliIcona");
            anelloVerdeAnimation = Load(cm, "ElmoIcona");
            cinturaAnimation = Load(cm, "CinturaIcona");
            giroscopioAnimation = Load(cm, "powerExtenderIcon");
            quadrifoglioAnimation = Load(cm, "QuadrifoglioIcona");
            cornucopiaAnimation = Load(cm, "Cornucopia");
            // Gives stareAnimation a value before any StartUp picks one.
            stareAnimation = puntiAnimation;
        }

        public void StartUp(int kind, Vector2 pos, bool hasQuadrifoglio, bool isDraghettoActive, bool isGazzaActive, bool isPoints, int lives)
        {
            // Both are reset because only some branches set them: an extra life or a default kind
            // keeps effectValue 0 and a white tint.
            color = Color.White;
            effectValue = 0;

            // Rerouted kinds become gold 2000-point scrolls: with lives at 9 an extra life becomes
            // kind 1, and so does a clover Kandar already has.
            if (kind == 2 && lives >= MaxLives) kind = 1;
            if (kind == 18 && hasQuadrifoglio) kind = 1;

            switch (kind)
            {
                case 0: effect = 5; effectValue = 1000; stareAnimation = puntiAnimation; break;
                case 1: effect = 5; effectValue = 2000; stareAnimation = puntiAnimation; color = Color.Gold; break;
                case 2: effect = 7; stareAnimation = vitaAnimation; break;
                case 4:
                    effectValue = 5000;
                    // Gazza only when Draghetto is out and Gazza is not; with both out, or
                    // neither, the icon is Draghetto. Both familiars carry 5000 in effectValue.
                    if (isDraghettoActive && !isGazzaActive) { effect = 16; stareAnimation = gazzaAnimation; }
                    else { effect = 6; stareAnimation = draghettoAnimation; }
                    break;
                case 5:
                    // isPoints swaps the armour plate for a 500-point icon tinted light gray.
                    if (isPoints) { effect = 5; effectValue = 500; stareAnimation = puntiAnimation; color = Color.LightGray; }
                    else { effect = 8; stareAnimation = armaturaAnimation; }
                    break;
                default:
                    // Example: kind 7 gives effect 10, the gold shield; kind 15 gives 18, the
                    // belt.
                    effect = kind + 3;
                    stareAnimation = GetAnimation(effect);
                    break;
            }
            StartUp(pos);
        }

        /// <summary>
        /// Keyed by effect code, not kind; any code without a case, such as 20 from kind 17, falls
        /// back to the points icon.
        /// </summary>
        Animation GetAnimation(int effect)
        {
            switch (effect)
            {
                case 9: return talismanoAnimation;
                case 10: return scudoOroAnimation;
                case 11: return scudoArgentoAnimation;
                case 12: return scudoBronzoAnimation;
                case 13: return anelloRossoAnimation;
                case 14: return anelloCianoAnimation;
                case 15: return anelloVerdeAnimation;
                case 18: return cinturaAnimation;
                case 19: return giroscopioAnimation;
                case 21: return quadrifoglioAnimation;
                case 24: return cornucopiaAnimation;
                default: return puntiAnimation;
            }
        }
    }
}
