/*
 * Each line is one white pixel, rotated to the line's angle and stretched to its length and
 * thickness.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cast_Of_The_Seven_Godsends
{
    /// <summary>
    /// Draws straight lines with SpriteBatch, by stretching a white pixel (lightning, debug circles).
    /// </summary>
    static class Lines
    {
        static Texture2D pixel;

        public static void Draw(SpriteBatch spriteBatch, Vector2 from, Vector2 to, Color color, float thickness)
        {
            // The pixel is shared by every caller and remade when missing, disposed or made on
            // another GraphicsDevice.
            if (pixel == null || pixel.IsDisposed || pixel.GraphicsDevice != spriteBatch.GraphicsDevice)
            {
                pixel = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                pixel.SetData(new[] { Color.White });
            }
            Vector2 d = to - from;
            // Origin (0, 0.5) centres the thickness on the line; (0,0) to (0,10) gives angle π/2
            // and length 10.
            spriteBatch.Draw(pixel, from, null, color, (float)Math.Atan2(d.Y, d.X), new Vector2(0, 0.5f),
                new Vector2(d.Length(), thickness), SpriteEffects.None, 0);
        }
    }
}
