/*
 * Declares enums for graphics quality, difficulty, armour kinds and weapon sound keys.
 */
namespace Cast_Of_The_Seven_Godsends
{
    public enum GFXquality { Maximum, Mild, None}
    /// <summary>
    /// Values step by two, so an int cast gives 0, 2, 4 or 6.
    /// </summary>
    public enum Difficulty { Easy = 0, Normal = 2, Hard = 4, Retrogamer = 6 }
    public enum Armature { CUOIO, SILVER, PIAGHE, FUOCO }

    public enum SuoniArmi
    {
        /// <summary>
        /// NO_NAME is 0, the default of any unset SuoniArmi.
        /// </summary>
        NO_NAME,
        COMMON_HIT,
        COMMON_MISS,
        COMMON_FIRE_HIT,
        COMMON_PIAGHE_HIT,

        BRANDISTOCCO_HIT,
        BRANDISTOCCO_MISS,

        MAZZAFRUSTO_HIT,
        MAZZAFRUSTO_MISS,

        LAMAROTANTE_HIT,
        LAMAROTANTE_MISS,
    }
}
