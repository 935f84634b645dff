/*
 * Reports whether any touch location in the collection is pressed or moving.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace Cast_Of_The_Seven_Godsends
{
    public static class TouchCollectionExtensions
    {
        public static bool AnyTouch(this TouchCollection touchState)
        {
            foreach (TouchLocation tl in touchState)
            {
                // Released or invalid touches are ignored; an empty collection yields false.
                if (tl.State == TouchLocationState.Pressed || tl.State == TouchLocationState.Moved)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
