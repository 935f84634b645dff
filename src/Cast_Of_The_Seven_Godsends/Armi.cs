/*
 * Weapon and magic identifiers plus two rune codings; Armi values are set explicitly in number
 * groups (1–3, 20–24, 30–36, 99, 100), so a new member needs an unused number.
 */
namespace Cast_Of_The_Seven_Godsends
{
    using System;

    public enum Armi
    {
        BRANDISTOCCO = 1,
        LAMAROTANTE = 2,
        SPADA = 3,

        MAGIA_PIAGHE_TSUNAMI = 20,
        MAGIA_PIAGHE_INSETTI = 21,
        MAGIA_PIAGHE_OMBRA = 22,
        MAGIA_PIAGHE_TENTACOLI = 23,
        MAGIA_PIAGHE_SPETTRO = 24,

        MAGIA_FIRE_DRAGO = 30,
        MAGIA_FIRE_TEMPESTA = 31,
        MAGIA_FIRE_COLONNA = 32,
        MAGIA_FIRE_DEMONE = 33,
        FIRE_THREEWAY = 34,
        MAGIA_FIRE_BARRIERA = 35,
        FUOCO_SPADA_ESPLOSO = 36,

        FALCETTA = 99,
        PALLA_DRAGHETTO = 100,
    }
    #region StoneRune Definitions
    public enum Rune
    {
        PIAGHE = 0x01,
        FUOCO = 0x02,
    }

    /// <summary>
    /// Uses the same names as Rune but with the values swapped, so casting a Rune to int does not
    /// give the same-named constant here.
    /// </summary>
    public static class StoneRune
    {
        public const Int32 FUOCO = 0x01;
        public const Int32 PIAGHE = 0x02;
    }
    #endregion
}
