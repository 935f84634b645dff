/*
 * Shared game types: a rune-to-armature pairing, dialog scene ids, the fixed 1280x720 resolution,
 * a character's action state, and screen transition states.
 */
namespace Cast_Of_The_Seven_Godsends
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public struct RuneToArmature
    {
        public Int32 Runa, Armatura;
    }

    /// <summary>
    /// Only the first member is numbered, so the rest count up from 0; inserting a member shifts
    /// every later value.
    /// </summary>
    public enum DialogSceneNumber
    {
        BOSS_CINGHIALE = 0,
        BOSS_ANTIRAD_1,
        BOSS_ANTIRAD_1_END,
        BOSS_GHIACCIO,
        BOSS_ANTIRAD_2,
        BOSS_ANTIRAD_2_END,
        BOSS_DRAGO,
        BOSS_ANTIRAD_3_END,
        BOSS_SACERDOTE_BEFORE,
        BOSS_SACERDOTE_END,
        BOSS_EMPEROR,

        DIO_DOPO_MAGO_LIVELLO_1,
        DIO_DOPO_CINGHIALE,
        DIO_DOPO_GOLEM_GHIACCIO,
        LORD_DAEMON,
        DRAGO,
        BLACK_ARMOR
    }

    /// <summary>
    /// Read by casting, e.g. (int)GameRes.WIDTH gives 1280; the two values form a 16:9 frame.
    /// </summary>
    public enum GameRes { WIDTH = 1280, HEIGHT = 720 }

    public struct Action {
        public Animation animation;
        public int direction, facing;
        public bool isShooting;
        public Vector2 position;
        public bool isDucking;
        public bool isOnGround;
        public int verticalShotDirection;
        public int VerticalShotDir;
    }

    public enum ScreenState { 
        TransitionOn, 
        Active, 
        TransitionOff, 
        Hidden 
    }
}
