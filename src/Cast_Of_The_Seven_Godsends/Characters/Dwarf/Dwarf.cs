/*
 * Declares two action enums for characters; members take implicit values from zero in declaration
 * order, and the file holds nothing else.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Cast_Of_The_Seven_Godsends
{
    enum Actions_LORD
    {
        SPARA_BASSO,
        SPARA_ALTO,
        PIOMBA_ALTO,
        DIFENDE
    }
    enum Actions_SACERDOTE
    {
        CARICA,
        SPARA
    }
}
