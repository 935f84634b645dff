using Microsoft.Xna.Framework;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Named world positions of the levels (L[level][sub-level]_[place]): where the lanterns (checkpoints) stand,
    /// top-left of the lantern, standing on the ground, and where events trigger.
    /// Level 1 is read from Content/Levels/Livello1/Livello1.xml; levels 2-6 have no map in this demo, so their places are zero.
    /// </summary>
    static class LevelPosVectors
    {
        #region Livello 1

        public static readonly Vector2 L1A_LANTERNA_DOPO_CATACOMBE = new Vector2(5000, 413);  // ground y 541
        public static readonly Vector2 L1A_PRIMA_TORRE = new Vector2(11000, 505);              // ground y 633
        public static readonly Vector2 L1A_PRIMA_DI_MAGO = new Vector2(18600, -548);           // ground y -420, before the Mago arena
        public static readonly Vector2 L1B_CIMA_COLLINA = new Vector2(21800, -1608);           // ground y -1480, hill top
        public static readonly Vector2 L1B_PRIMA_DI_BOSS = new Vector2(25000, -1358);          // ground y -1230, before the boss arena

        #endregion

        #region Livelli 2-6 (no map in the demo)

        public static readonly Vector2 L2A_TORRE_BASE = Vector2.Zero;
        public static readonly Vector2 L2A_TORRE_MEDIA = Vector2.Zero;
        public static readonly Vector2 L2A_TORRE_ALTA = Vector2.Zero;
        public static readonly Vector2 L2C_MONTE_META = Vector2.Zero;
        public static readonly Vector2 L2C_MONTE_FINE = Vector2.Zero;

        public static readonly Vector2 L3A_VULCANO_META = Vector2.Zero;
        public static readonly Vector2 L3A_VULCANO_META_2 = Vector2.Zero;
        public static readonly Vector2 L3A_VULCANO_FONDO = Vector2.Zero;
        public static readonly Vector2 L3B_LANDA = Vector2.Zero;
        public static readonly Vector2 L3B_GROTTA_INIZIO = Vector2.Zero;
        public static readonly Vector2 L3B_GROTTA_FINE = Vector2.Zero;

        public static readonly Vector2 L4A_GARDEN_META = Vector2.Zero;
        public static readonly Vector2 L4A_GARDEN_ALTO = Vector2.Zero;
        public static readonly Vector2 L4B_TEMPIO_META = Vector2.Zero;
        public static readonly Vector2 L4B_TEMPIO_META_2 = Vector2.Zero;
        public static readonly Vector2 L4B_TEMPIO_FINE = Vector2.Zero;

        public static readonly Vector2 L5A_DOPO_DRAGO = Vector2.Zero;
        public static readonly Vector2 L5B_FINE = Vector2.Zero;

        public static readonly Vector2 L6A_PIANO_1 = Vector2.Zero;
        public static readonly Vector2 L6A_PIANO_2 = Vector2.Zero;
        public static readonly Vector2 L6A_PIANO_3 = Vector2.Zero;
        public static readonly Vector2 L6A_PIANO_4 = Vector2.Zero;
        public static readonly Vector2 L6A_ANTIRAD = Vector2.Zero;
        public static readonly Vector2 L6A_MAGO = Vector2.Zero;
        public static readonly Vector2 L6B_SECONDA_ALA_1 = Vector2.Zero;
        public static readonly Vector2 L6B_SECONDA_ALA_2 = Vector2.Zero;
        public static readonly Vector2 L6B_SECONDA_ALA_3 = Vector2.Zero;
        public static readonly Vector2 L6B_TAPPETO = Vector2.Zero;
        public static readonly Vector2 L6B_SACERDOTE = Vector2.Zero;

        #endregion
    }
}
