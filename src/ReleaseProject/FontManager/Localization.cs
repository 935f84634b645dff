/*
 * Holds an empty Localization class whose constructor does nothing and which has no other members.
 */
using Cast_Of_The_Seven_Godsends;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Cast_Of_The_Seven_Godsends
{
    class Localization
    {


        public Localization()
        {

        }
    }
}
