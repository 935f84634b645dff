namespace Cast_Of_The_Seven_Godsends
{
    // Code names some weapon and enemy files use in place of the numbers of Armi/Armature.
    enum KandarArmor { Spirit_Of_Time_Space = 2, Demon_Of_Flame = 3 }
    enum kArmourName { Stingers = 2, Death = 3 }
    enum kWeaponName { Lamarotante = 2, lanciafiamme = 3 }
    enum THANATOS_NAMES { TSUNAMI_DI_SANGUE = 20 }
    enum WeaponName { Magia_PIANTE_Fungo = 45 }
    enum weapon_list { SlashingWave = 5, Fire = 32, Axe = 33, Lance = 35, SlashingWaveNormalStyle = 643 }
    enum ArmourKind { Mounted2 = 4, Mounted1 = 5, Kite = 7, CounterAttack = 8 }
    static class Armours { public const int ESTRIALIS = 4, AMEUGHIUM = 5, IMBEILLUT = 7, SIHIUM_BPOINT = 8; }
    class Giant_Obstacle { public enum OverType { FOLLOW_LEFT_FOOT = 1 } }

    // Keys of the WeaponAudioManager pools (the SuoniArmi codes a weapon's nameSound takes).
    enum WeaponAudioData { Brandistocco = 1, Common = 2, Fuoco = 3, Piaghe = 4 }
}
