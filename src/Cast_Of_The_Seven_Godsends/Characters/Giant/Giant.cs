/*
 * Declares two action enums: Actions fixes its four values 0 to 3 explicitly, while ActionsG
 * numbers its members implicitly from zero.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Cast_Of_The_Seven_Godsends
{
    enum Actions
    {
        LANCIA_SPUNTONI = 0,
        CALCIO = 1,
        TRASFORMA_ROCCIA = 2,
        SALTO = 3
    }
    enum ActionsG
    {
        SLASH_AVANTI,
        LANCIA_BOMBE,
        LANCIA_SLASH,
        NUVOLE
    }
}
