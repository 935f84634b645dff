/*
 * Plain int effect codes from 0 (NONE) to 10; being consts rather than an enum, their values are
 * copied into calling code at compile time.
 */
namespace Cast_Of_The_Seven_Godsends
{
    public static class FXConst
    {
        public const int NONE = 0;
        public const int BLUR = 1;
        public const int HUE_UP = 2;
        public const int HUE_DOWN = 3;
        public const int SATURATION_UP = 4;
        public const int SATURATION_DOWN = 5;
        public const int DISTORTER = 6;
        public const int BLACK_WHITE = 7;
        public const int VORTEX = 8;
        public const int SETTED = 9;
        public const int LIGHT_EDGE = 10;

    } // end FXConst class
} // end namespace
